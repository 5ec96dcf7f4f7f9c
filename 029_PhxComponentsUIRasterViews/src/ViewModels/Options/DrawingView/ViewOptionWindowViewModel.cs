using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;

namespace Phx.Components.UI.RasterViews.ViewModels.Options.DrawingView;

/// <summary>
///   The drawing view option viewModel.
/// </summary>
/// <seealso cref="Phx.Components.UI.BasicControls.BaseClasses.PopupViewModelBase" />
public class ViewOptionWindowViewModel : PopupViewModelBase
{
    /// <summary>
    ///   The closed weak event
    /// </summary>
    private readonly WeakEvent closedWeakEvent = new();
    /// <summary>
    ///   The show drawing tool distance control
    /// </summary>
    private bool showDrawingToolDistanceControl = true;
    /// <summary>
    ///   The show drawing tool distance control command
    /// </summary>
    private ActionRibbonCommand? showDrawingToolDistanceControlCommand;

    /// <summary>
    ///   Initializes a new instance of the <see cref="ViewOptionWindowViewModel" /> class.
    /// </summary>
    /// <param name="optionViewModel">The option view model.</param>
    /// <param name="isPatternKw">if set to <c>true</c> [is pattern kw].</param>
	public ViewOptionWindowViewModel(IVmfRasterViewBaseOptionsViewModel optionViewModel, bool isPatternKw)
    {
        // The cases are checked in order and the first matching interface wins. An object
        // implementing several of these interfaces gets the earliest case. An object matching none
        // leaves DrawingViewOptionsControlViewModel null.
        switch (optionViewModel)
        {
            case IVmfKnittingElementViewOptionsViewModel vmfKnittingElementViewOptionsViewModel:
                DrawingViewOptionsControlViewModel = new KnittingElementViewOptionControlViewModel(vmfKnittingElementViewOptionsViewModel, isPatternKw);
                break;
            case IVmfPatternElementViewOptionsViewModel vmfPatternElementViewOptionsViewModel:
                DrawingViewOptionsControlViewModel = new PatternElementOptionViewOptionControlViewModel(vmfPatternElementViewOptionsViewModel, isPatternKw);
                break;
            // This is the only subview built without isPatternKw, so its IsKw keeps the default
            // false.
            case IVmfJacquardViewOptionsViewModel vmfJacquardViewOptionsViewModel:
                DrawingViewOptionsControlViewModel = new JacquardOptionViewOptionControlViewModel(vmfJacquardViewOptionsViewModel);
                break;
            // Both design variants map to the same control view model, which accepts their common
            // base options interface.
            case IVmfDesignViewOptionsViewModel vmfDesignViewOptionsViewModel:
                DrawingViewOptionsControlViewModel = new DesignViewOptionControlViewModel(vmfDesignViewOptionsViewModel, isPatternKw);
                break;
            case IVmfDesignKwViewOptionsViewModel vmfDesignKwViewOptionsViewModel:
                DrawingViewOptionsControlViewModel = new DesignViewOptionControlViewModel(vmfDesignKwViewOptionsViewModel, isPatternKw);
                break;
            case IVmfExpandedViewOptionsViewModel vmfExpandedViewOptionsViewModel:
                DrawingViewOptionsControlViewModel = new ExpandedViewOptionControlViewModel(vmfExpandedViewOptionsViewModel, isPatternKw);
                break;
            case IVmfPartlyExpandedViewOptionsViewModel vmfPartlyExpandedViewOptionsViewModel:
                DrawingViewOptionsControlViewModel = new PartlyExpandedViewOptionControlViewModel(vmfPartlyExpandedViewOptionsViewModel, isPatternKw);
                break;
            case IVmfTechnicViewOptionsViewModel vmfTechnicViewOptionsViewModel:
                DrawingViewOptionsControlViewModel = new TechnicViewOptionControlViewModel(vmfTechnicViewOptionsViewModel, isPatternKw);
                break;
        }

        // The command only raises Closed. Closing the window and cleaning up are left to whoever
        // handles that event.
        CloseCommand = new ActionCommand(Close);
    }

    /// <summary>
    ///   Gets the close command.
    /// </summary>
    /// <value>The close command.</value>
    public ActionCommand CloseCommand { get; }

    /// <summary>
    ///   Gets the drawing view option controlViewModel.
    /// </summary>
    /// <value>The drawing view option controlViewModel.</value>
    public ViewOptionsControlViewModel? DrawingViewOptionsControlViewModel { get; }

    /// <summary>
    ///   Gets or sets a value indicating whether [show drawing tool distance control].
    /// </summary>
    /// <value><c>true</c> if [show drawing tool distance control]; otherwise, <c>false</c>.</value>
    public bool ShowDrawingToolDistanceControl
    {
        get => showDrawingToolDistanceControl;
        set
        {
            if (showDrawingToolDistanceControl == value)
            {
                return;
            }

            showDrawingToolDistanceControl = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    ///   Gets the show drawing tool distance control command.
    /// </summary>
    /// <value>The show drawing tool distance control command.</value>
    public ActionRibbonCommand ShowDrawingToolDistanceControlCommand =>
        showDrawingToolDistanceControlCommand ??= new ActionRibbonCommand(() => ShowDrawingToolDistanceControl = !ShowDrawingToolDistanceControl)
                                                  {
                                                      LabelTranslationKey = "SymbolView_ContextMenu_NeedleAreaShowNdTooltipWithKePreview"
                                                  };

    /// <summary>
    ///   Cleanups this instance.
    /// </summary>
    public override void Cleanup()
    {
        // The subview is cleaned first so its colour handlers are detached before base cleanup. A
        // null subview is skipped.
        DrawingViewOptionsControlViewModel?.Cleanup();
        base.Cleanup();
    }

    /// <summary>Handles the language changed event.</summary>
    public override void OnLanguageChanged()
    {
        DrawingViewOptionsControlViewModel.OnLanguageChanged();
        base.OnLanguageChanged();
    }

    /// <summary>
    ///   Occurs when [closed event].
    /// </summary>
    public event EventHandler<EventArgs> Closed
    {
        add => closedWeakEvent.Add(value);
        remove => closedWeakEvent.Remove(value);
    }

    /// <summary>
    ///   Closes this instance.
    /// </summary>
    private void Close()
    {
        // This only reports the close request. The window stays open until a Closed handler closes
        // it.
        closedWeakEvent.FireEvent(this, EventArgs.Empty);
    }
}
