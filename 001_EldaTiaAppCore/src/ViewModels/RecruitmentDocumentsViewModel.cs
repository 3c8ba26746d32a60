/*
 * Shows and edits the documents of one recruitment, which is passed in through Paramters. Activate
 * loads the document types ordered by ORDINAMENTO and subscribes to token-validity messages, and
 * Dispose removes that subscription. Refresh rebuilds DocumentsItems by pairing each type with its
 * locally saved document. For editable recruitments that already have COD_INC_RECL, Refresh also
 * fetches rejection states from the server before raising OnSyncEnd. Single saves write one
 * document and clear COD_INC_RECL on the recruitment. Full saves first require every mandatory
 * document to have an image and none to be rejected. DeleteRecruitment removes the image files and
 * the recruitment row.
 */
#nullable disable
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace EldaTia.App.Core.ViewModels;

public class RecruitmentDocumentsViewModel : JustViewModelBase<RecruitmentDocumentsViewModel.Paramters>
{
  private List<ReclutamentiDocumento> _documentsItems;
  /// <summary>
  /// Document types cached at Activate, used for the empty-table check in Refresh and for image
  /// sizes.
  /// </summary>
  private List<ReclutamentiTipoDocumento> _listaTipiDocumenti;

  public List<ReclutamentiDocumento> DocumentsItems
  {
    get => this._documentsItems;
    private set => this._documentsItems = value;
  }

  public bool IsRecruitmentNotSynced { get; private set; }

  public bool IsRecruitmentEditable { get; private set; }

  /// <summary>
  /// When true, Refresh only updates IsRecruitmentEditable and skips reloading; Activate resets it
  /// to false.
  /// </summary>
  public bool AvoidRefresh { get; set; }

  public RecruitmentDocumentsViewModel()
  {
  }

  public override void Activate()
  {
    base.Activate();
    this.AvoidRefresh = false;
    AppManager.Instance.WebApiHelper.OnTokenValidityMessage += HandleTokenValidityMessage;
    this._listaTipiDocumenti = DBRepository.DBReclutamentiTipoDocumentoRepo.GetItems().OrderBy(p => p.ORDINAMENTO).ToList();
    this.DocumentsItems = new List<ReclutamentiDocumento>();
    // Ensures the recruitments folder exists before images are stored under it.
    AppManager.Instance.FileHelper.CreateIfNotExistDirectory("recruitments");
  }

  public override void Dispose()
  {
    base.Dispose();
    // Removes the handler added in Activate so the helper stops calling this instance.
    AppManager.Instance.WebApiHelper.OnTokenValidityMessage -= HandleTokenValidityMessage;
  }

  public override void Refresh()
  {
    base.Refresh();
    // Computed before the AvoidRefresh check so editability stays current even when reloading is
    // skipped.
    this.IsRecruitmentEditable = this.Parameters._reclutamento.CanEdit();
    if (this.AvoidRefresh)
      return;
    // With no document types synced, the user is told and sent back by the OK action, but loading
    // still continues below.
    if (this._listaTipiDocumenti.Count == 0)
      OnDefaultMessage?.Invoke(AppResources.JustViewModelBase_Attenzione, AppResources.RecruitmentDocumentsViewModel_ContextTablesNotSynced, AppResources.GenericMultiFile_Ok, null, new Action(this.GoBack), null);
    this.ReloadDocuments();
    this.IsThereSomeToSync(true, false);
    // Server states are fetched only for recruitments that have a COD_INC_RECL value and can be
    // edited; otherwise OnSyncEnd is raised here, so both paths end with that event.
    if (!string.IsNullOrEmpty(this.Parameters._reclutamento.COD_INC_RECL) && this.IsRecruitmentEditable)
      this.GetStatoDocumenti();
    else
      OnSyncEnd?.Invoke();
  }

  /// <summary>
  /// Builds a unique .jpg path in the recruitments folder from a new GUID; nothing is written here.
  /// </summary>
  public string GetRecruitmentFolderPathForCurrentImage()
  {
    return System.IO.Path.Combine(AppManager.Instance.FileHelper.GetRecruitmentsPath(), $"{Guid.NewGuid().ToString()}.jpg");
  }

  /// <summary>
  /// Returns width and height from the matching document type, falling back to 768 by 1024 when
  /// either dimension is missing. For example, WIDTH_DOC 600 with no HEIGHT_DOC gives 768 x 1024.
  /// </summary>
  public Tuple<int, int> GetRecruitmentImageSize(ReclutamentiDocumento item)
  {
    ReclutamentiTipoDocumento reclutamentiTipoDocumento = this._listaTipiDocumenti.Where(p => p.COD_DOCUMENTO == item.COD_TIPO_DOCUMENTO).FirstOrDefault();
    int width;
    int height;
    if (!reclutamentiTipoDocumento.WIDTH_DOC.HasValue || !reclutamentiTipoDocumento.HEIGHT_DOC.HasValue)
    {
      width = 768;
      height = 1024;
    }
    else
    {
      width = reclutamentiTipoDocumento.WIDTH_DOC.Value;
      height = reclutamentiTipoDocumento.HEIGHT_DOC.Value;
    }
    return new Tuple<int, int>(width, height);
  }

  /// <summary>
  /// Stores one captured image. An existing row for the same company, recruitment and type gets the
  /// new path, a cleared rejection state and IsSync reset to false; otherwise a new unsynced row is
  /// built from the item's fields.
  /// </summary>
  public void SaveRecruitmentDocumentsSingle(ReclutamentiDocumento item)
  {
    ReclutamentiDocumento reclutamentiDocumento = DBRepository.DBReclutamentiDocumentoRepo.GetItem(item.COD_AZI, item.GUID_RECLUTAMENTO, item.COD_TIPO_DOCUMENTO);
    if (reclutamentiDocumento != null)
    {
      reclutamentiDocumento.PATH_IMAGE = item.PATH_IMAGE;
      reclutamentiDocumento.IsScartato = null;
      reclutamentiDocumento.IsSync = false;
      DBRepository.DBReclutamentiDocumentoRepo.SaveItem(reclutamentiDocumento);
    }
    else
    {
      ReclutamentiDocumento entity = new ReclutamentiDocumento()
      {
        COD_AZI = item.COD_AZI,
        COD_DOCUMENTO = item.COD_DOCUMENTO,
        COD_TIPO_DOCUMENTO = item.COD_TIPO_DOCUMENTO,
        DESCRIZIONE_DOCUMENTO = item.DESCRIZIONE_DOCUMENTO,
        DIRECTORY_NAME = item.DIRECTORY_NAME,
        DISPONIBILE_APP = item.DISPONIBILE_APP,
        GUID_RECLUTAMENTO = item.GUID_RECLUTAMENTO,
        OPZIONALE = item.OPZIONALE,
        PATH_IMAGE = item.PATH_IMAGE,
        TIPO_USO = item.TIPO_USO,
        IsScartato = null,
        IsSync = false
      };
      DBRepository.DBReclutamentiDocumentoRepo.SaveItem(entity);
      reclutamentiDocumento = entity;
    }
    // Clearing COD_INC_RECL means the next Refresh skips the server state fetch for this
    // recruitment.
    this.Parameters._reclutamento.COD_INC_RECL = null;
    // The key returned by SaveItem is written back onto the parameter.
    this.Parameters._reclutamento.GUID_RECLUTAMENTO = DBRepository.DBReclutamentoRepo.SaveItem(this.Parameters._reclutamento);
  }

  public void SaveRecruitmentDocuments()
  {
    // Saving goes ahead only when IsPossibleToSave passes; SyncPrevData(true) then takes over.
    if (!this.IsPossibleToSave())
    {
      OnAlertMessage?.Invoke(AppResources.JustViewModelBase_Attenzione, AppResources.RecruitmentDocumentsViewModel_CheckFieldsDocumentsBeforeSave, LanguageKeys.MessageType.Error, null, null, null);
    }
    else
    {
      this.SyncPrevData(true);
    }
  }

  /// <summary>
  /// PATH_IMAGE is treated as a file name under the app folder's recruitments directory.
  /// </summary>
  private string GetSavedImagePath(string fileName)
  {
    return AppManager.Instance.FileHelper.GetAppFolderPath() + "/recruitments/" + fileName;
  }

  /// <summary>
  /// Deletes the image file of every document that has a PATH_IMAGE, then the recruitment row. A
  /// delete count above zero shows success with GoBack as the OK action. Errors show an alert and
  /// are tracked. The loading state is cleared after success, failure or a caught exception,
  /// because it sits outside the try.
  /// </summary>
  public async Task DeleteRecruitment()
  {
    this.IsLoading = true;
    OnLoadingStart?.Invoke();
    try
    {
      foreach (ReclutamentiDocumento reclutamentiDocumento in this.GetImagesToUpload())
        AppManager.Instance.FileHelper.Delete(this.GetSavedImagePath(reclutamentiDocumento.PATH_IMAGE));
      if (DBRepository.DBReclutamentoRepo.DeleteItem(this.Parameters._reclutamento) > 0)
      {
        OnDefaultMessage?.Invoke(AppResources.RecruitmentDocumentsViewModel_Successo, AppResources.RecruitmentDocumentsViewModel_DeleteRecruitmentPhotoSuccess, AppResources.GenericMultiFile_Ok, null, new Action(this.GoBack), null);
      }
      else
      {
        OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, AppResources.RecruitmentDocumentsViewModel_DeleteRecruitmentPhotoError, LanguageKeys.MessageType.Error, null, null, null);
      }
    }
    catch (Exception ex)
    {
      OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, AppResources.RecruitmentDocumentsViewModel_DeleteRecruitmentPhotoError, LanguageKeys.MessageType.Error, null, null, null);
      Analytics.Track(ex.Message, ex.Source, ex.StackTrace);
    }
    this.IsLoading = false;
    OnLoadingEnd?.Invoke();
    await Task.FromResult<int>(0);
  }

  /// <summary>
  /// Fails on the first document that has no image and is not optional, or whose IsScartato is
  /// true. A null IsScartato counts as not rejected, and an empty list passes.
  /// </summary>
  private bool IsPossibleToSave()
  {
    foreach (ReclutamentiDocumento documentsItem in this.DocumentsItems)
    {
      if (string.IsNullOrEmpty(documentsItem.PATH_IMAGE) && !documentsItem.OPZIONALE)
        return false;
      bool? isScartato = documentsItem.IsScartato;
      if (isScartato.HasValue)
      {
        isScartato = documentsItem.IsScartato;
        if (isScartato.Value)
          return false;
      }
    }
    return true;
  }

  /// <summary>
  /// Documents with a non-empty PATH_IMAGE, in DocumentsItems order.
  /// </summary>
  private List<ReclutamentiDocumento> GetImagesToUpload()
  {
    List<ReclutamentiDocumento> imagesToUpload = new List<ReclutamentiDocumento>();
    foreach (ReclutamentiDocumento documentsItem in this.DocumentsItems)
    {
      if (!string.IsNullOrEmpty(documentsItem.PATH_IMAGE))
        imagesToUpload.Add(documentsItem);
    }
    return imagesToUpload;
  }

  /// <summary>
  /// Runs the server call through AttachLoading, and a non-empty Item2 is the error text shown to
  /// the user. Otherwise each returned state is matched to a document by GUID_RECLUTAMENTO and type
  /// code. Matched documents get IsScartato and MotivoScarto set and saved, and unmatched entries
  /// are ignored.
  /// </summary>
  private async void GetStatoDocumenti()
  {
    Tuple<List<ReclutamentoDocumentoConStatoReclutamentoModel>, string> documentiConStatoReclutamento = await this.AttachLoading<Tuple<List<ReclutamentoDocumentoConStatoReclutamentoModel>, string>>(() => AppManager.Instance.SyncAllData.RecuperaDocumentiReclutamento(this.Parameters._reclutamento.GUID_RECLUTAMENTO));
    if (!string.IsNullOrEmpty(documentiConStatoReclutamento.Item2))
    {
      OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, documentiConStatoReclutamento.Item2, LanguageKeys.MessageType.Error, null, null, null);
    }
    else
    {
      using (List<ReclutamentoDocumentoConStatoReclutamentoModel>.Enumerator enumerator = documentiConStatoReclutamento.Item1.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          ReclutamentoDocumentoConStatoReclutamentoModel i = enumerator.Current;
          ReclutamentiDocumento DocumentsItem = this.DocumentsItems.Where(p => p.GUID_RECLUTAMENTO == i.GUID_RECLUTAMENTO && p.COD_TIPO_DOCUMENTO == i.COD_TIPO_DOC).FirstOrDefault();
          if (DocumentsItem != null)
          {
            DocumentsItem.IsScartato = new bool?(i.SCARTATO);
            DocumentsItem.MotivoScarto = i.MOTIVO_SCARTO;
            DBRepository.DBReclutamentiDocumentoRepo.SaveItem(DocumentsItem);
          }
        }
      }
    }
    // Raised after either outcome, ending the sync that Refresh started.
    OnSyncEnd?.Invoke();
  }

  /// <summary>
  /// Builds one entry per document type in ORDINAMENTO order. Each entry is either a field-by-field
  /// copy of the saved document for that type, or a blank document carrying the type's description,
  /// flags and order. For example, 3 types with 1 saved document give 1 copy and 2 blanks.
  /// </summary>
  private void ReloadDocuments()
  {
    List<ReclutamentiTipoDocumento> tipiDocumento = DBRepository.DBReclutamentiTipoDocumentoRepo.GetItems().OrderBy(p => p.ORDINAMENTO).ToList();
    List<ReclutamentiDocumento> documentiSalvati = DBRepository.DBReclutamentiDocumentoRepo.GetItems(this.Parameters._reclutamento.COD_AZI, this.Parameters._reclutamento.GUID_RECLUTAMENTO).ToList();
    List<ReclutamentiDocumento> DocumentsItems = new List<ReclutamentiDocumento>();
    foreach (ReclutamentiTipoDocumento tipo in tipiDocumento)
    {
      ReclutamentiDocumento existing = documentiSalvati.Find(x => x.COD_TIPO_DOCUMENTO == tipo.COD_DOCUMENTO);
      if (existing != null)
      {
        ReclutamentiDocumento copy = new ReclutamentiDocumento();
        copy.COD_DOCUMENTO = existing.COD_DOCUMENTO;
        copy.COD_TIPO_DOCUMENTO = existing.COD_TIPO_DOCUMENTO;
        copy.COD_AZI = existing.COD_AZI;
        copy.GUID_RECLUTAMENTO = existing.GUID_RECLUTAMENTO;
        copy.DESCRIZIONE_DOCUMENTO = existing.DESCRIZIONE_DOCUMENTO;
        copy.DISPONIBILE_APP = existing.DISPONIBILE_APP;
        copy.DIRECTORY_NAME = existing.DIRECTORY_NAME;
        copy.TIPO_USO = existing.TIPO_USO;
        copy.OPZIONALE = existing.OPZIONALE;
        copy.ORDINAMENTO = existing.ORDINAMENTO;
        copy.PATH_IMAGE = existing.PATH_IMAGE;
        copy.IsSync = existing.IsSync;
        copy.IsScartato = existing.IsScartato;
        copy.MotivoScarto = existing.MotivoScarto;
        DocumentsItems.Add(copy);
      }
      else
      {
        ReclutamentiDocumento newDocument = new ReclutamentiDocumento();
        newDocument.COD_TIPO_DOCUMENTO = tipo.COD_DOCUMENTO;
        newDocument.COD_AZI = this.Parameters._reclutamento.COD_AZI;
        newDocument.GUID_RECLUTAMENTO = this.Parameters._reclutamento.GUID_RECLUTAMENTO;
        newDocument.DESCRIZIONE_DOCUMENTO = tipo.DESCRIZIONE_DOCUMENTO;
        newDocument.DISPONIBILE_APP = tipo.DISPONIBILE_APP;
        newDocument.OPZIONALE = tipo.OPZIONALE;
        newDocument.ORDINAMENTO = tipo.ORDINAMENTO;
        DocumentsItems.Add(newDocument);
      }
    }
    // With no types the previous list is kept, which after Activate is empty.
    if (DocumentsItems.Count() > 0)
      this.DocumentsItems = DocumentsItems;
    // The recruitment counts as not synced unless at least one document has IsSync set.
    this.IsRecruitmentNotSynced = true;
    foreach (ReclutamentiDocumento reclutamentiDocumento in DocumentsItems)
    {
      if (reclutamentiDocumento.IsSync)
      {
        this.IsRecruitmentNotSynced = false;
        break;
      }
    }
  }

  private void GoBack() => this.Close(this);

  /// <summary>
  /// Navigation parameter carrying the recruitment record; RecruitmentDataViewModel fills it after
  /// saving a new record.
  /// </summary>
  public class Paramters : VQMvxParams
  {
    public Reclutamento _reclutamento { get; set; }
  }
}
