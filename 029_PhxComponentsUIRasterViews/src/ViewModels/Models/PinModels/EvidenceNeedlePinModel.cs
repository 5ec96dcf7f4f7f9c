/*
 * Evidence pin tied to a needle position given as a Position<uint>. That position is read-only
 * after construction, and the classification, comment and optional back-reference rectangles go
 * through EvidencePinModelBase to PinModelBase.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Native;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;

public class EvidenceNeedlePinModel : EvidencePinModelBase
{
  public EvidenceNeedlePinModel(Position<uint> stateNeedlePositionById, PinClassificationKind pinClassification, string comment, IEvidenceMessageDataBackReferenceRectangles evidenceMessageDataBackReferenceRectangles = null) : base(pinClassification, comment, evidenceMessageDataBackReferenceRectangles)
  {
    this.StateNeedlePositionById = stateNeedlePositionById;
  }

  public Position<uint> StateNeedlePositionById { get; }


}
