/*
 * Adds an on-screen WPF Point to EvidenceNeedlePinModel, so an evidence needle pin holds both a
 * drawing position and the fixed Position<uint> state position. Only the Point can be reassigned
 * later.
 */
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Native;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;

public class EvidenceUiNeedlePinModel : EvidenceNeedlePinModel
{
  public EvidenceUiNeedlePinModel(Point uiNeedlePosition, Position<uint> stateNeedlePositionById, PinClassificationKind pinClassification, string comment, IEvidenceMessageDataBackReferenceRectangles evidenceMessageDataBackReferenceRectangles = null) : base(stateNeedlePositionById, pinClassification, comment, evidenceMessageDataBackReferenceRectangles)
  {
    this.UiNeedlePosition = uiNeedlePosition;
  }

  public Point UiNeedlePosition { get; set; }
}
