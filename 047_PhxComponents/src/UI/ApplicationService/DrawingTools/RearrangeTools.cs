/*
 * Exposes four WPF commands that move the selected objects one step forward, to the front, one
 * step back or to the back of the stacking order, plus a hotkey handler that runs the same
 * actions. Each command is built lazily by its property getter, gets icon and label keys from a
 * static Init method, and gets its hotkey from HotkeyConfiguration. All four share one CanExecute
 * rule, IsAnyItemSelectedToRearrange. Each execute handler opens a z-index transaction and hands
 * the work to the rearrange business of the shaping service, which is resolved when the instance
 * is created.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Action = System.Action;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace Phx.Components.UI.ApplicationService.DrawingTools;

/// <summary>
///     Provides the commands to change the stacking order of the selected objects.
/// </summary>
public class RearrangeTools : IRearrangeTools, IHotkeyConfigurationRearrangeDrawingTools
{
    /// <summary>
    /// Resolved once when the instance is constructed. If no IApplicationService is registered, the
    /// null-conditional makes the whole chain null, and every execute handler then opens and closes
    /// its transaction without changing anything.
    /// </summary>
    private readonly IShapingBase _shapingBusiness = DependencyInjectionFactory.GetInstance<IApplicationService>()?.ShapeService.ShapingBase;

    #region ArrangeObjectBringForwardCommand

    /// <summary>
    ///     Backing field for ArrangeObjectBringForwardCommand
    /// </summary>
    private ActionRibbonCommand arrangeObjectBringForwardCommand;

    /// <summary>
    ///     The 'ArrangeObjectBringForwardCommand' command.
    /// </summary>
    public System.Windows.Input.ICommand ArrangeObjectBringForwardCommand
    {
        get
        {
            // The command is created on first read and cached in the backing field, so bindings
            // and later reads share one instance and the hotkey lookup runs only once.
            if (this.arrangeObjectBringForwardCommand == null)
            {
                this.arrangeObjectBringForwardCommand = new ActionRibbonCommand(ArrangeObjectBringForwardCommand_Executed, ArrangeObjectBringForwardCommand_CanExecute);

                InitAsArrangeObjectBringForwardCommand(this.arrangeObjectBringForwardCommand);
                // Set hotkey
                this.arrangeObjectBringForwardCommand.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.RearrangeBringForward, typeof(IHotkeyConfigurationRearrangeDrawingTools));
            }
            return this.arrangeObjectBringForwardCommand;
        }
    }

    /// <summary>
    /// Sets only appearance: the same image key for the small and large icon, and the translation
    /// key of the label. It does not touch the handlers or the hotkey.
    /// </summary>
    internal static void InitAsArrangeObjectBringForwardCommand(ActionRibbonCommand command)
    {
        command.ImageSourceSmallKey = "LayerSelectOneToFront16";
        command.ImageSourceLargeKey = "LayerSelectOneToFront16";
        command.LabelTranslationKey = "SingleShapeBox_ArrangeObjectBringForwardCommand";
    }

    /// <summary>
    /// Passed to ActionRibbonCommand as the CanExecute predicate. The parameter is ignored, and the
    /// result depends only on the current selection.
    /// </summary>
    private bool ArrangeObjectBringForwardCommand_CanExecute(object obj)
    {
        return IsAnyItemSelectedToRearrange();
    }

    private void ArrangeObjectBringForwardCommand_Executed()
    {
        // The using block closes the SingleShape_ZIndexOfObjectChanged transaction after
        // BringForward returns, and also when it throws.
        using (TransactionUnit _ = new TransactionUnit(TransactionId.SingleShape_ZIndexOfObjectChanged))
        {
            _shapingBusiness?.RearrangeBusiness.BringForward();
        }
    }

    #endregion ArrangeObjectBringForwardCommand

    #region ArrangeObjectBringToFrontCommand

    /// <summary>
    ///     Backing field for ArrangeObjectBringToFrontCommand
    /// </summary>
    private ActionRibbonCommand arrangeObjectBringToFrontCommand;

    /// <summary>
    ///     The 'ArrangeObjectBringToFrontCommand' command.
    /// </summary>
    public System.Windows.Input.ICommand ArrangeObjectBringToFrontCommand
    {
        get
        {
            // Same lazy create-and-cache pattern as the bring-forward command, with the
            // RearrangeBringToFront hotkey.
            if (this.arrangeObjectBringToFrontCommand == null)
            {
                this.arrangeObjectBringToFrontCommand = new ActionRibbonCommand(ArrangeObjectBringToFrontCommand_Executed, ArrangeObjectBringToFrontCommand_CanExecute);

                InitAsArrangeObjectBringToFrontCommand(this.arrangeObjectBringToFrontCommand);
                // Set hotkey
                this.arrangeObjectBringToFrontCommand.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.RearrangeBringToFront, typeof(IHotkeyConfigurationRearrangeDrawingTools));
            }
            return this.arrangeObjectBringToFrontCommand;
        }
    }

    internal static void InitAsArrangeObjectBringToFrontCommand(ActionRibbonCommand command)
    {
        command.ImageSourceSmallKey = "LayerSelectForeground16";
        command.ImageSourceLargeKey = "LayerSelectForeground16";
        command.LabelTranslationKey = "SingleShapeBox_ArrangeObjectBringToFrontCommand";
    }

    private bool ArrangeObjectBringToFrontCommand_CanExecute(object obj)
    {
        return IsAnyItemSelectedToRearrange();
    }

    private void ArrangeObjectBringToFrontCommand_Executed()
    {
        // Same transaction wrapping as bring-forward, delegating to BringToFront.
        using (TransactionUnit _ = new TransactionUnit(TransactionId.SingleShape_ZIndexOfObjectChanged))
        {
            _shapingBusiness?.RearrangeBusiness.BringToFront();
        }
    }

    #endregion ArrangeObjectBringToFrontCommand

    #region ArrangeObjectSendBackwardCommand

    /// <summary>
    ///     Backing field for ArrangeObjectSendBackwardCommand
    /// </summary>
    private ActionRibbonCommand arrangeObjectSendBackwardCommand;

    /// <summary>
    ///     The 'ArrangeObjectSendBackwardCommand' command.
    /// </summary>
    public System.Windows.Input.ICommand ArrangeObjectSendBackwardCommand
    {
        get
        {
            // Same lazy pattern, with the RearrangeSendBackward hotkey.
            if (this.arrangeObjectSendBackwardCommand == null)
            {
                this.arrangeObjectSendBackwardCommand = new ActionRibbonCommand(ArrangeObjectSendBackwardCommand_Executed, ArrangeObjectSendBackwardCommand_CanExecute);

                InitAsArrangeObjectSendBackwardCommand(this.arrangeObjectSendBackwardCommand);
                // Set hotkey
                this.arrangeObjectSendBackwardCommand.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.RearrangeSendBackward, typeof(IHotkeyConfigurationRearrangeDrawingTools));
            }
            return this.arrangeObjectSendBackwardCommand;
        }
    }

    internal static void InitAsArrangeObjectSendBackwardCommand(ActionRibbonCommand command)
    {
        command.ImageSourceSmallKey = "LayerSelectOneToBack16";
        command.ImageSourceLargeKey = "LayerSelectOneToBack16";
        command.LabelTranslationKey = "SingleShapeBox_ArrangeObjectSendBackwardCommand";
    }

    private bool ArrangeObjectSendBackwardCommand_CanExecute(object obj)
    {
        return IsAnyItemSelectedToRearrange();
    }

    private void ArrangeObjectSendBackwardCommand_Executed()
    {
        using (TransactionUnit _ = new TransactionUnit(TransactionId.SingleShape_ZIndexOfObjectChanged))
        {
            _shapingBusiness?.RearrangeBusiness.SendBackward();
        }
    }

    #endregion ArrangeObjectSendBackwardCommand

    #region ArrangeObjectSendToBackCommand

    /// <summary>
    ///     Backing field for ArrangeObjectSendToBackCommand
    /// </summary>
    private ActionRibbonCommand arrangeObjectSendToBackCommand;

    /// <summary>
    ///     The 'ArrangeObjectSendToBackCommand' command.
    /// </summary>
    public System.Windows.Input.ICommand ArrangeObjectSendToBackCommand
    {
        get
        {
            // Same lazy pattern, with the RearrangeSendToBack hotkey.
            if (this.arrangeObjectSendToBackCommand == null)
            {
                this.arrangeObjectSendToBackCommand = new ActionRibbonCommand(ArrangeObjectSendToBackCommand_Executed, ArrangeObjectSendToBackCommand_CanExecute);

                InitAsArrangeObjectSendToBackCommand(this.arrangeObjectSendToBackCommand);
                // Set hotkey
                this.arrangeObjectSendToBackCommand.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.RearrangeSendToBack, typeof(IHotkeyConfigurationRearrangeDrawingTools));
            }
            return this.arrangeObjectSendToBackCommand;
        }
    }

    internal static void InitAsArrangeObjectSendToBackCommand(ActionRibbonCommand command)
    {
        command.ImageSourceSmallKey = "LayerSelectBackground16";
        command.ImageSourceLargeKey = "LayerSelectBackground16";
        command.LabelTranslationKey = "SingleShapeBox_ArrangeObjectSendToBackCommand";
    }

    private bool ArrangeObjectSendToBackCommand_CanExecute(object obj)
    {
        return IsAnyItemSelectedToRearrange();
    }

    private void ArrangeObjectSendToBackCommand_Executed()
    {
        // Same transaction wrapping as the other handlers. SentToBack is the business method's
        // name as it stands, and it backs both the send-to-back command and its hotkey.
        using (TransactionUnit _ = new TransactionUnit(TransactionId.SingleShape_ZIndexOfObjectChanged))
        {
            _shapingBusiness?.RearrangeBusiness.SentToBack();
        }
    }

    #endregion ArrangeObjectSendToBackCommand

    /// <summary>
    /// Resolves the selection service on every call, so the result reflects the selection at that
    /// moment. It returns true as soon as any one of the knitting range placement, shape element or
    /// origin/free shape mark selections holds an item; the || stops at the first non-empty one.
    /// </summary>
    private bool IsAnyItemSelectedToRearrange()
    {
        ISelectionService selectionService = DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService;
        return selectionService.SelectedKnittingRangePlacementDataViewModels.SelectedItems.Any() ||
               selectionService.SelectedShapeElementViewModels.SelectedItems.Any() ||
               selectionService.SelectedOriginOrFreeShapeMarkViewModels.SelectedItems.Any();
    }

    /// <summary>
    /// Maps the key event to a HotkeyActions value for this instance's hotkey configuration and
    /// calls the matching execute handler directly, without consulting the CanExecute rule. It
    /// returns true when one of the four rearrange actions matched and false for any other key, so
    /// the caller can pass the event on.
    /// </summary>
    public bool HandleHotKey(KeyEventArgs keyEventArgs)
    {
        switch (HotkeyConfiguration.GetHotKeyAction(this, keyEventArgs))
        {
            case HotkeyActions.RearrangeBringForward:
                ArrangeObjectBringForwardCommand_Executed();
                return true;
            case HotkeyActions.RearrangeBringToFront:
                ArrangeObjectBringToFrontCommand_Executed();
                return true;
            case HotkeyActions.RearrangeSendBackward:
                ArrangeObjectSendBackwardCommand_Executed();
                return true;
            case HotkeyActions.RearrangeSendToBack:
                ArrangeObjectSendToBackCommand_Executed();
                return true;
        }
        return false; // Means not handled here
    }
}
