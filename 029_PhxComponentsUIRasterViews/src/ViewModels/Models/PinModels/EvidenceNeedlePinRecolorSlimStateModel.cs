/*
 * Evidence pin whose needle position is a Position<int>, unlike the Position<uint> used by
 * EvidenceNeedlePinModel. The position is fixed at construction, and the other arguments go
 * unchanged to EvidencePinModelBase.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;

public class EvidenceNeedlePinRecolorSlimStateModel : EvidencePinModelBase
{
  public EvidenceNeedlePinRecolorSlimStateModel(Position<int> stateNeedlePositionByIndex, PinClassificationKind pinClassification, string comment, IEvidenceMessageDataBackReferenceRectangles evidenceMessageDataBackReferenceRectangles = null) : base(pinClassification, comment, evidenceMessageDataBackReferenceRectangles)
  {
    this.StateNeedlePositionByIndex = stateNeedlePositionByIndex;
  }

  public Position<int> StateNeedlePositionByIndex { get; }


}
