/*
 * Cycles through the template images stored for one document type, returning one per GetNextDima
 * call and wrapping back to the first after the last.
 */
#nullable disable
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Repositories;
using System.Collections.Generic;

namespace EldaTia.App.Core.ViewModels;

public class RecruitmentScannerViewModel : JustViewModelBase
{
  private int _currDimaIndex;

  public List<ReclutamentiTipoDocumentoDime> ReclutamentiTipoDocumentoDime { get; private set; }

  public RecruitmentScannerViewModel()
  {
  }

  /// <summary>
  /// Must run before GetNextDima or HasMoreThanOneDima, which read the list. A null result becomes
  /// an empty list, and the index restarts at zero.
  /// </summary>
  public void Init(string CodDocumentoTipo)
  {
    IEnumerable<ReclutamentiTipoDocumentoDime> items = DBRepository.DBReclutamentiTipoDocumentoDimaRepo.GetItems(CodDocumentoTipo);
    this.ReclutamentiTipoDocumentoDime = items == null ? new List<ReclutamentiTipoDocumentoDime>() : new List<ReclutamentiTipoDocumentoDime>(items);
    this._currDimaIndex = 0;
  }

  /// <summary>
  /// With 3 templates, successive calls return indexes 0, 1, 2, 0; with none, it returns an empty
  /// array.
  /// </summary>
  public byte[] GetNextDima()
  {
    byte[] nextDima = new byte[0];
    if (this.ReclutamentiTipoDocumentoDime.Count > 0)
    {
      if (this._currDimaIndex >= this.ReclutamentiTipoDocumentoDime.Count)
        this._currDimaIndex = 0;
      nextDima = this.ReclutamentiTipoDocumentoDime[this._currDimaIndex].BUFFER;
      ++this._currDimaIndex;
    }
    return nextDima;
  }

  public bool HasMoreThanOneDima() => this.ReclutamentiTipoDocumentoDime.Count > 1;
}
