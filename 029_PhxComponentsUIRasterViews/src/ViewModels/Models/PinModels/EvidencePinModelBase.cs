/*
 * Adds no state and forwards every constructor argument unchanged to PinModelBase. Its constructor
 * is public, whereas the PinModelBase constructor is internal.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;

public class EvidencePinModelBase : PinModelBase
{
  public EvidencePinModelBase(PinClassificationKind pinClassification, string comment, IEvidenceMessageDataBackReferenceRectangles evidenceMessageDataBackReferenceRectangles = null) : base(pinClassification, comment, evidenceMessageDataBackReferenceRectangles)
  {
  }
}
