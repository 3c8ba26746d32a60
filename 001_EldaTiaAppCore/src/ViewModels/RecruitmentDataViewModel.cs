/*
 * Collects a candidate's name, surname and telephone, validates them, and creates a new
 * recruitment record unless one with the same three values already exists. CheckData drives the
 * flow: empty fields raise an alert, CheckFieldsValidity reports the first invalid field, and a
 * successful save opens the documents page with the new record as its parameter. Opening that page
 * sets _pageAutoHide, so a later CheckAutoHide call closes this page and raises
 * OnCloseActivityInvoke. Activate clears the flag each time the page activates.
 */
#nullable disable
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.Utilities;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace EldaTia.App.Core.ViewModels;

public class RecruitmentDataViewModel : JustViewModelBase
{
  public Action OnGoBackPressed;
  private IModelsUtilities _modelsUtilities;
  /// <summary>
  /// Set once the documents page has been opened for a saved record; read by CheckAutoHide.
  /// </summary>
  private bool _pageAutoHide;

  public RecruitmentDataViewModel(IModelsUtilities iModelsUtilities)
  {
    this.ModelsUtilities = iModelsUtilities;
  }

  private IModelsUtilities ModelsUtilities
  {
    get => this._modelsUtilities;
    set => this._modelsUtilities = value;
  }

  public override void Activate()
  {
    base.Activate();
    this._pageAutoHide = false;
  }

  public void CheckData(string name, string surname, string telephone)
  {
    if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(surname) && !string.IsNullOrEmpty(telephone))
    {
      if (this.CheckFieldsValidity(name, surname, telephone))
      {
        // The duplicate check is case-insensitive, using ToLower on both sides, and compares the
        // input as typed. Trimming and upper-casing apply only to the values saved below. Any
        // match shows the info alert and saves nothing.
        if (DBRepository.DBReclutamentoRepo.GetItems().Where(rec => rec.COGNOME.ToLower() == surname.ToLower() && rec.NOME.ToLower() == name.ToLower() && rec.CELLULARE.ToLower() == telephone.ToLower()).Count() == 0)
        {
          name = name.Trim();
          surname = surname.Trim();
          Reclutamento entity = new Reclutamento()
          {
            COD_AZI = AppManager.Instance.SyncPropertiesJust.CodAzienda,
            NOME = name.ToUpper(),
            COGNOME = surname.ToUpper(),
            CELLULARE = telephone,
            COD_AG_LANCIO = AppManager.Instance.SyncPropertiesJust.CodIncaricata,
            CREATO_IL = DateTime.Now
          };
          // SaveItem returns the key of the stored row, and it is written back so the documents
          // page works on the persisted record.
          entity.GUID_RECLUTAMENTO = DBRepository.DBReclutamentoRepo.SaveItem(entity);
          this.GoToRecruitmentDocumentsGridPage(entity);
        }
        else
          OnAlertMessage?.Invoke(AppResources.JustViewModelBase_Attenzione, AppResources.RecruitmentDataViewModel_Reclutamento, LanguageKeys.MessageType.Info, null, null, null);
      }
    }
    else
      OnAlertMessage?.Invoke(AppResources.JustViewModelBase_Attenzione, AppResources.RecruitmentDataViewModel_CheckFieldsBeforeSave, LanguageKeys.MessageType.Info, null, null, null);
  }

  public void CheckAutoHide()
  {
    if (!this._pageAutoHide)
      return;
    this.GoBack();
  }

  /// <summary>
  /// Checks name, then surname, then telephone, stopping at the first failure and raising one error
  /// alert for it. Returns true only if all three pass.
  /// </summary>
  private bool CheckFieldsValidity(string name, string surname, string telephone)
  {
    bool validity = false;
    if (this.ModelsUtilities.CheckNameSurname(name))
    {
      if (this.ModelsUtilities.CheckNameSurname(surname))
      {
        if (this.ModelsUtilities.CheckPhoneNumber(telephone))
        {
          validity = true;
        }
        else if (!string.IsNullOrEmpty(telephone))
        {
          // Lengths outside 9 to 11 characters get the length message, so an 8-digit number gets
          // it. A 10-character number that still fails CheckPhoneNumber gets the generic
          // invalid-telephone message. Both alerts pass a 5-second TimeSpan.
          if (telephone.Length < 9 || telephone.Length > 11)
            OnAlertMessage?.Invoke(AppResources.JustViewModelBase_Attenzione, AppResources.RecruitmentDataViewModel_TooLongLenghtTelephone, LanguageKeys.MessageType.Error, new TimeSpan(0, 0, 5), null, null);
          else
            OnAlertMessage?.Invoke(AppResources.JustViewModelBase_Attenzione, AppResources.RecruitmentDataViewModel_NotValidTelephone, LanguageKeys.MessageType.Error, new TimeSpan(0, 0, 5), null, null);
        }
        else
          OnAlertMessage?.Invoke(AppResources.JustViewModelBase_Attenzione, AppResources.RecruitmentDataViewModel_NotValidTelephone, LanguageKeys.MessageType.Error, null, null, null);
      }
      else
        OnAlertMessage?.Invoke(AppResources.JustViewModelBase_Attenzione, AppResources.RecruitmentDataViewModel_NotValidSurname, LanguageKeys.MessageType.Error, null, null, null);
    }
    else
      OnAlertMessage?.Invoke(AppResources.JustViewModelBase_Attenzione, AppResources.RecruitmentDataViewModel_NotValidName, LanguageKeys.MessageType.Error, null, null, null);
    return validity;
  }

  private void GoToRecruitmentDocumentsGridPage(Reclutamento reclutamento)
  {
    RecruitmentDocumentsViewModel.Paramters parameter = new RecruitmentDocumentsViewModel.Paramters()
    {
      _reclutamento = reclutamento
    };
    this.ShowViewModel<RecruitmentDocumentsViewModel, RecruitmentDocumentsViewModel.Paramters>(parameter);
    // The flag is set after navigation so that this page dismisses itself the next time
    // CheckAutoHide runs.
    this._pageAutoHide = true;
  }

  private void GoBack()
  {
    // Closes this view model, then notifies the host through OnCloseActivityInvoke if a handler is
    // attached.
    this.Close(this);
    this.OnCloseActivityInvoke?.Invoke();
  }
}
