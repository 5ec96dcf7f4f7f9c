using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

/// <summary>
/// Provides the Viewmodel interface for Horizontal Anchor on a shape element.
/// </summary>
public class AnchorViewModelHorizontal : AnchorViewModelBase
{
    #region public ctor

    /// <summary>Initializes a new instance of the <see cref="AnchorViewModelHorizontal"/> class.</summary>
    /// <param name="gksSingleShapeViewModel">The gks single shape viewmodel.</param>
    /// <param name="additionalShapeElementViewModel">The additional shape element viewmodel.</param>
    /// <param name="gradingPointBaseShapeElement"></param>
    /// <param name="gradingPointAdditionalShapeElement"></param>
    public AnchorViewModelHorizontal(GksSingleShapeViewModel gksSingleShapeViewModel, AdditionalShapeElementViewModel additionalShapeElementViewModel,
                                     IGksGradingPoint gradingPointBaseShapeElement, IGksGradingPoint gradingPointAdditionalShapeElement)
        : base(gksSingleShapeViewModel, additionalShapeElementViewModel, gradingPointBaseShapeElement, gradingPointAdditionalShapeElement)
    {
    }

    #endregion public ctor
}
