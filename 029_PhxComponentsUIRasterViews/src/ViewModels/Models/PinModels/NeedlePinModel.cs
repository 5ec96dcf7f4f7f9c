/*
 * Needle pin derived directly from PinModelBase. It stores a settable WPF Point for the screen and
 * a read-only Position<uint> for the state, the same fields as EvidenceUiNeedlePinModel but
 * outside the evidence hierarchy.
 */
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Native;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;

public class NeedlePinModel : PinModelBase
{
  public NeedlePinModel(Point uiNeedlePosition, Position<uint> stateNeedlePositionById, PinClassificationKind pinClassification, string comment, IEvidenceMessageDataBackReferenceRectangles evidenceMessageDataBackReferenceRectangles = null) : base(pinClassification, comment, evidenceMessageDataBackReferenceRectangles)
  {
    this.UiNeedlePosition = uiNeedlePosition;
    this.StateNeedlePositionById = stateNeedlePositionById;
  }

  public Point UiNeedlePosition { get; set; }

  public Position<uint> StateNeedlePositionById { get; }
}
