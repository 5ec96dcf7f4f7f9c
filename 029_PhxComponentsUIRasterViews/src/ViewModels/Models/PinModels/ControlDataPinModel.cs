/*
 * Holds a pin tied to a control-data row. It keeps the row's UI position, its state row position
 * and the control-data kind, and passes the classification, comment and optional back-reference
 * rectangles to PinModelBase.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Native;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;

public class ControlDataPinModel : PinModelBase
{
  public ControlDataPinModel(int uiRowPosition, uint stateRowPositionById, PinClassificationKind pinClassification, string comment, RasterImageControlDataKind rasterImageControlDataKind, IEvidenceMessageDataBackReferenceRectangles evidenceMessageDataBackReferenceRectangles = null) : base(pinClassification, comment, evidenceMessageDataBackReferenceRectangles)
  {
    this.UiRowPosition = uiRowPosition;
    this.StateRowPositionById = stateRowPositionById;
    this.RasterImageControlDataKind = rasterImageControlDataKind;
  }

  /// <summary>
  /// This is the only setter here, so the UI row can be reassigned after construction while the
  /// state row and kind stay fixed.
  /// </summary>
  public int UiRowPosition { get; set; }

  public uint StateRowPositionById { get; }

  public RasterImageControlDataKind RasterImageControlDataKind { get; }

}
