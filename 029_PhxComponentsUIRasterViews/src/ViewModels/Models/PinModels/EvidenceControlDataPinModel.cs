/*
 * Evidence counterpart of ControlDataPinModel, without a UI row. It stores the state row position
 * and the control-data kind, both fixed after construction, and hands the other arguments to
 * EvidencePinModelBase, which passes them on to PinModelBase.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Native;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;

public class EvidenceControlDataPinModel : EvidencePinModelBase
{
  public EvidenceControlDataPinModel(uint stateRowPositionById, PinClassificationKind pinClassification, string comment, RasterImageControlDataKind rasterImageControlDataKind, IEvidenceMessageDataBackReferenceRectangles evidenceMessageDataBackReferenceRectangles = null) : base(pinClassification, comment, evidenceMessageDataBackReferenceRectangles)
  {
    this.StateRowPositionById = stateRowPositionById;
    this.RasterImageControlDataKind = rasterImageControlDataKind;
  }

  public uint StateRowPositionById { get; }

  public RasterImageControlDataKind RasterImageControlDataKind { get; }
}
