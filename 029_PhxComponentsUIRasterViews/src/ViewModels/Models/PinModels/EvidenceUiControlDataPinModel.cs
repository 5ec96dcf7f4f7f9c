/*
 * Extends EvidenceControlDataPinModel with a UI row position, so an evidence control-data pin
 * carries the same fields as ControlDataPinModel. Only that UI row is settable; the state row and
 * kind stay fixed.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Native;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;

public class EvidenceUiControlDataPinModel : EvidenceControlDataPinModel
{
  public EvidenceUiControlDataPinModel(int uiRowPosition, uint stateRowPositionById, PinClassificationKind pinClassification, string comment, RasterImageControlDataKind rasterImageControlDataKind, IEvidenceMessageDataBackReferenceRectangles evidenceMessageDataBackReferenceRectangles = null) : base(stateRowPositionById, pinClassification, comment, rasterImageControlDataKind, evidenceMessageDataBackReferenceRectangles)
  {
    this.UiRowPosition = uiRowPosition;
  }

  public int UiRowPosition { get; set; }
}
