using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

/// <summary>
/// Provides the Viewmodel interface for Combined Anchor on a shape element.
/// </summary>
public class AnchorViewModelCombined : AnchorViewModelBase
{
    #region public ctor

    /// <summary>Initializes a new instance of the <see cref="AnchorViewModelCombined"/> class.</summary>
    /// <param name="gksSingleShapeViewModel">The gks single shape viewmodel.</param>
    /// <param name="additionalShapeElementViewModel">The additional shape element viewmodel.</param>
    /// <param name="gradingPointBaseShapeElement"></param>
    /// <param name="gradingPointAdditionalShapeElement"></param>
    public AnchorViewModelCombined(GksSingleShapeViewModel gksSingleShapeViewModel, AdditionalShapeElementViewModel additionalShapeElementViewModel,
                                   IGksGradingPoint gradingPointBaseShapeElement, IGksGradingPoint gradingPointAdditionalShapeElement)
        : base(gksSingleShapeViewModel, additionalShapeElementViewModel, gradingPointBaseShapeElement, gradingPointAdditionalShapeElement)
    {
    }

    #endregion public ctor

    #region internal methods

    /// <summary>Creates the action commands when in NLS mode.</summary>
    /// <returns></returns>
    protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_NLS()
    {
        // The base edit command comes first, then a separator and the split command, so the menu
        // keeps the base order.
        foreach (var command in base.CreateActionCommands_NLS())
        {
            yield return command;
        }

        yield return null;

        var anchorCommand = new ActionRibbonCommand(SplitMe_Executed);
        ActionRibbonCommandInitializer.InitAsSplitCominedShapeElementAnchorsCommand(anchorCommand);
        yield return anchorCommand;
    }

    #endregion internal methods

    #region private methods

    private void SplitMe_Executed()
    {
        // Splitting is done by the owning single shape view model, which replaces this combined
        // anchor, so this instance should not be used after the call.
        GksSingleShapeViewModel.SplitCombinedAnchorViewModel(this);
    }

    #endregion private methods
}
