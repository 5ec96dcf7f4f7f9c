/*
 * Adds no members and passes every argument unchanged to NeedlePinModel, so its runtime type is
 * the only thing that separates it from a plain needle pin.
 */
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Native;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;

public class NeedlePinReferenceMarkModel : NeedlePinModel
{
  public NeedlePinReferenceMarkModel(Point uiNeedlePosition, Position<uint> stateNeedlePositionById, PinClassificationKind pinClassification, string comment, 
    IEvidenceMessageDataBackReferenceRectangles evidenceMessageDataBackReferenceRectangles = null) : base(uiNeedlePosition, stateNeedlePositionById, pinClassification, comment, evidenceMessageDataBackReferenceRectangles)
  {
  }
}
