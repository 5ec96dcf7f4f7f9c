using Phx.Components.Business.SelectionService;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.ShapeElementAnchor;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.UserControls.ShapeShared.PopupWindows.ShapeElementAnchorOffsetEditor;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

/// <summary>Provides the Viewmodel interface for Anchor on a shape element.</summary>
public abstract class AnchorViewModelBase : SingleShapePartViewModel, IGksShapeElementAnchorViewModel
{
    #region protected ctor

    /// <summary>Initializes a new instance of the <see cref="AnchorViewModelBase"/> class.</summary>
    /// <param name="gksSingleShapeViewModel">The gks single shape viewmodel.</param>
    /// <param name="additionalShapeElementViewModel">The additional shape element viewmodel.</param>
    /// <param name="gradingPointBaseShapeElement"></param>
    /// <param name="gradingPointAdditionalShapeElement"></param>
    protected AnchorViewModelBase(GksSingleShapeViewModel gksSingleShapeViewModel, AdditionalShapeElementViewModel additionalShapeElementViewModel,
                                  IGksGradingPoint gradingPointBaseShapeElement, IGksGradingPoint gradingPointAdditionalShapeElement)
        : base(gksSingleShapeViewModel)
    {
        AdditionalShapeElementViewModel = additionalShapeElementViewModel;

        GradingPointBaseShapeElement       = gradingPointBaseShapeElement;
        GradingPointAdditionalShapeElement = gradingPointAdditionalShapeElement;
    }

    #endregion protected ctor

    #region public properties

    /// <summary>Gets the additional shape element viewmodel.</summary>
    public AdditionalShapeElementViewModel AdditionalShapeElementViewModel { get; }

    /// <summary>Gets the grading point additional shape element.</summary>
    public IGksGradingPoint GradingPointAdditionalShapeElement { get; }

    /// <summary>Gets the grading point base shape element.</summary>
    public IGksGradingPoint GradingPointBaseShapeElement { get; }

    /// <summary>Gets the shape element anchor viewmodel data.</summary>
    public IShapeElementAnchorViewModel ShapeElementAnchorViewModel
    {
        // Always read through the additional element, so replacing that element's anchor data is
        // seen here without rebuilding this anchor.
        get { return AdditionalShapeElementViewModel.ShapeElementDataViewModel.ShapeElementAnchorViewModel; }
    }

    #endregion public properties

    #region internal methods

    /// <summary>Creates the action commands when in NLS mode.</summary>
    /// <returns></returns>
    protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_NLS()
    {
        var anchorCommand = new ActionRibbonCommand(EditCommand_Executed);
        ActionRibbonCommandInitializer.InitAsEditCommand(anchorCommand);
        yield return anchorCommand;
    }

    #endregion internal methods

    #region private methods

    /// <summary>Edit Anchor Command executed.</summary>
    private void EditCommand_Executed()
    {
        // The two flags allow horizontal and vertical offset editing: a combined anchor enables
        // both, a horizontal or vertical anchor only its own axis, and any other subclass neither.
        ShapeElementAnchorOffsetEditorController.Show(AdditionalShapeElementViewModel.ShapeElementDataViewModel,
                    ShapeElementAnchorViewModel,
                    this is AnchorViewModelCombined or AnchorViewModelHorizontal,
                    this is AnchorViewModelCombined or AnchorViewModelVertical);
    }

    #endregion private methods
}
