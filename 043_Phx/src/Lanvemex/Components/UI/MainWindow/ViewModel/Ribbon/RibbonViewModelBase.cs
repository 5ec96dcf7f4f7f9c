/*
 * Builds every basic ribbon command of the main window's view model and stores each one in a
 * property of this partial class. One protected method does all the work: it creates an
 * ActionRibbonCommand bound to an execute handler, sometimes with a can-execute handler, and sets
 * its translation keys, icon keys and hotkey through an object initializer. Most commands set
 * their labels and images inline, but the selection commands get theirs from
 * ActionRibbonCommandInitializer helpers. Hotkeys are looked up in HotkeyConfiguration by a
 * HotkeyActions value together with an interface type that picks the configuration scope. Nothing
 * here runs a command; the handlers run only when the ribbon invokes them.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.ApplicationService.Services;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon
{
    public abstract partial class RibbonViewModelBase : ViewModelBase
    {
        #region Methods

        /// <summary>
        /// Creates and assigns all command instances in one pass, so a derived view model must call
        /// it before the ribbon reads these properties. Each call builds new objects and overwrites
        /// the properties, so anything already bound to an earlier instance keeps that older
        /// object. Hotkeys are read from HotkeyConfiguration only while this runs and stored on
        /// each command, so a later change to the hotkey configuration is not picked up until this
        /// method runs again.
        /// </summary>
        protected void InitBasicCommands()
        {
            #region NewPatternCommand

            // The main ribbon button for a new pattern. Only translation keys are stored, not
            // text, so the visible label and screen tip come from whatever resolves these keys.
            // The hotkey is looked up under the main window view model's hotkey scope.
            this.NewPatternCommand = new ActionRibbonCommand(this.OnNewPatternCommandExecute)
            {
                LabelTranslationKey = "CreateNewPattern",
                ScreenTipDescriptionTranslationKey = "CreateNewPatternTooltip",
                ScreenTipHeaderTranslationKey = "CreateNewPatternTooltipHeader",
                ImageSourceSmallKey = "PatternRed16",
                ImageSourceLargeKey = "PatternRed32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.NewPatternCommand, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            // A second command for the quick access toolbar that calls the same
            // OnNewPatternCommandExecute handler as NewPatternCommand. Only the image keys differ,
            // so the ribbon and the toolbar can show different icons while doing the same work.
            // Because the two are separate objects, a change to one command's properties does not
            // affect the other.
            this.NewPatternQuickAccessCommand = new ActionRibbonCommand(this.OnNewPatternCommandExecute)
            {
                LabelTranslationKey = "CreateNewPattern",
                ScreenTipDescriptionTranslationKey = "CreateNewPatternTooltip",
                ScreenTipHeaderTranslationKey = "CreateNewPatternTooltipHeader",
                ImageSourceSmallKey = "Pattern16",
                ImageSourceLargeKey = "Pattern32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.NewPatternCommand, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            #endregion NewPatternCommand

            #region NewDesignPatternCommand

            // Ribbon entry that starts a new design pattern through
            // OnNewDesignPatternCommandExecute. Its quick access counterpart is created further
            // down, after the Kw pattern commands, and shares this handler and these translation
            // keys.
            this.NewDesignPatternCommand = new ActionRibbonCommand(this.OnNewDesignPatternCommandExecute)
            {
                LabelTranslationKey = "NewDesignPatternCommand_Label",
                ScreenTipDescriptionTranslationKey = "NewDesignPatternCommand_Tooltip",
                ScreenTipHeaderTranslationKey = "NewDesignPatternCommand_ScreenTipHeader",
                ImageSourceLargeKey = "DesignPatternRed32",
                ImageSourceSmallKey = "DesignPatternRed16",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.NewPatternCommand, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            #endregion NewDesignPatternCommand

            #region NewKwPatternCommand

            // Ribbon entry for a new Kw pattern, wired to OnNewKwPatternCommandExecute and given
            // the same hotkey lookup as the other new-document commands.
            this.NewKwPatternCommand = new ActionRibbonCommand(this.OnNewKwPatternCommandExecute)
            {
                LabelTranslationKey = "NewKwPatternCommand_Label",
                ScreenTipDescriptionTranslationKey = "NewKwPatternCommand_Tooltip",
                ScreenTipHeaderTranslationKey = "NewKwPatternCommand_ScreenTipHeader",
                ImageSourceLargeKey = "KWRed32",
                ImageSourceSmallKey = "KWRed16",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.NewPatternCommand, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            // Quick access twin of NewKwPatternCommand. It uses the same handler, translation keys
            // and image keys, so it looks the same as the ribbon button but is still a separate
            // command object.
            this.NewKwPatternQuickAccessCommand = new ActionRibbonCommand(this.OnNewKwPatternCommandExecute)
            {
                LabelTranslationKey = "NewKwPatternCommand_Label",
                ScreenTipDescriptionTranslationKey = "NewKwPatternCommand_Tooltip",
                ScreenTipHeaderTranslationKey = "NewKwPatternCommand_ScreenTipHeader",
                ImageSourceLargeKey = "KWRed32",
                ImageSourceSmallKey = "KWRed16",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.NewPatternCommand, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            #endregion NewKwPatternCommand

            #region NewDesignPatternQuickAccessCommand

            // Quick access version of NewDesignPatternCommand. It shares that command's handler
            // and translation keys and swaps the image keys for the ones without the colour
            // suffix.
            this.NewDesignPatternQuickAccessCommand = new ActionRibbonCommand(this.OnNewDesignPatternCommandExecute)
            {
                LabelTranslationKey = "NewDesignPatternCommand_Label",
                ScreenTipDescriptionTranslationKey = "NewDesignPatternCommand_Tooltip",
                ScreenTipHeaderTranslationKey = "NewDesignPatternCommand_ScreenTipHeader",
                ImageSourceLargeKey = "DesignPattern32",
                ImageSourceSmallKey = "DesignPattern16",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.NewPatternCommand, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            #endregion NewDesignPatternQuickAccessCommand

            #region NewMcJacquardCommand

            // Ribbon entry for a new McJacquard pattern, wired to OnNewMcJacquardCommandExecute.
            // No quick access variant is created for it in this method.
            this.NewMcJacquardCommand = new ActionRibbonCommand(this.OnNewMcJacquardCommandExecute)
            {
                LabelTranslationKey = "NewMcJacquardCommand_Label",
                ScreenTipDescriptionTranslationKey = "NewMcJacquardCommand_Tooltip",
                ScreenTipHeaderTranslationKey = "NewMcJacquardCommand_ScreenTipHeader",
                ImageSourceLargeKey = "McJacquardPattern32",
                ImageSourceSmallKey = "McJacquardPattern16",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.NewPatternCommand, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            #endregion NewMcJacquardCommand

            #region NewKnittingElementCommand

            // Ribbon entry for a new knitting element. Like the other new-document entries, it has
            // labels and tooltips by key and a hotkey looked up in the main window scope.
            this.NewKnittingElementCommand = new ActionRibbonCommand(this.OnNewKnittingElementCommandExecute)
            {
                LabelTranslationKey = "CreateNewKnittingElement",
                ScreenTipDescriptionTranslationKey = "CreateNewKnittingElementTooltip",
                ScreenTipHeaderTranslationKey = "CreateNewKnittingElementTooltipHeader",
                ImageSourceSmallKey = "KnittingElementBlue16",
                ImageSourceLargeKey = "KnittingElementBlue32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.NewPatternCommand, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            // Quick access counterpart of NewKnittingElementCommand. It runs the same
            // OnNewKnittingElementCommandExecute handler, and only its image keys differ.
            this.NewKnittingElementQuickAccessCommand = new ActionRibbonCommand(this.OnNewKnittingElementCommandExecute)
            {
                LabelTranslationKey = "CreateNewKnittingElement",
                ScreenTipDescriptionTranslationKey = "CreateNewKnittingElementTooltip",
                ScreenTipHeaderTranslationKey = "CreateNewKnittingElementTooltipHeader",
                ImageSourceSmallKey = "KnittingElement16",
                ImageSourceLargeKey = "KnittingElement32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.NewPatternCommand, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            #endregion NewKnittingElementCommand

            #region NewShapeCommand

            // Ribbon entry for a new shape, handled by OnNewShapeCommandExecute. Its Kw variant
            // below has its own handler, keys and icons.
            this.NewShapeCommand = new ActionRibbonCommand(this.OnNewShapeCommandExecute)
            {
                LabelTranslationKey = "CreateNewShape",
                ScreenTipDescriptionTranslationKey = "CreateNewShapeTooltip",
                ScreenTipHeaderTranslationKey = "CreateNewShapeTooltipHeader",
                ImageSourceSmallKey = "LineShapeGreen16",
                ImageSourceLargeKey = "LineShapeGreen32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.NewPatternCommand, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            // Kw variant of the new-shape command. It is bound to OnNewShapeKwCommandExecute
            // instead of the plain shape handler, so the two shape commands can lead to different
            // actions.
            this.NewShapeKwCommand = new ActionRibbonCommand(this.OnNewShapeKwCommandExecute)
            {
                LabelTranslationKey = "CreateNewShapeKw",
                ScreenTipDescriptionTranslationKey = "CreateNewShapeKwTooltip",
                ScreenTipHeaderTranslationKey = "CreateNewShapeKwTooltipHeader",
                ImageSourceSmallKey = "KwLineShapeGreen16",
                ImageSourceLargeKey = "KwLineShapeGreen32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.NewPatternCommand, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            // Quick access twin of NewShapeCommand. It uses the same handler and translation keys
            // but different image keys.
            this.NewShapeQuickAccessCommand = new ActionRibbonCommand(this.OnNewShapeCommandExecute)
            {
                LabelTranslationKey = "CreateNewShape",
                ScreenTipDescriptionTranslationKey = "CreateNewShapeTooltip",
                ScreenTipHeaderTranslationKey = "CreateNewShapeTooltipHeader",
                ImageSourceSmallKey = "LineShape16",
                ImageSourceLargeKey = "LineShape32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.NewPatternCommand, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            // Quick access twin of NewShapeKwCommand. It shares OnNewShapeKwCommandExecute and the
            // Kw translation keys and has its own icons.
            this.NewShapeKwQuickAccessCommand = new ActionRibbonCommand(this.OnNewShapeKwCommandExecute)
            {
                LabelTranslationKey = "CreateNewShapeKw",
                ScreenTipDescriptionTranslationKey = "CreateNewShapeKwTooltip",
                ScreenTipHeaderTranslationKey = "CreateNewShapeKwTooltipHeader",
                ImageSourceSmallKey = "KwLineShape16",
                ImageSourceLargeKey = "KwLineShape32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.NewPatternCommand, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            #endregion NewShapeCommand

            #region NewGradingShapeCommand

            // Ribbon entry for a new grading shape, handled by OnNewGradingShapeCommandExecute.
            this.NewGradingShapeCommand = new ActionRibbonCommand(this.OnNewGradingShapeCommandExecute)
            {
                LabelTranslationKey = "CreateNewGradingShape",
                ScreenTipDescriptionTranslationKey = "CreateNewGradingShapeTooltip",
                ScreenTipHeaderTranslationKey = "CreateNewGradingShapeTooltipHeader",
                ImageSourceSmallKey = "FormularShapeGreen16",
                ImageSourceLargeKey = "FormularShapeGreen32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.NewPatternCommand, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            // Quick access twin of NewGradingShapeCommand. It has the same handler and translation
            // keys and its own image keys.
            this.NewGradingShapeQuickAccessCommand = new ActionRibbonCommand(this.OnNewGradingShapeCommandExecute)
            {
                LabelTranslationKey = "CreateNewGradingShape",
                ScreenTipDescriptionTranslationKey = "CreateNewGradingShapeTooltip",
                ScreenTipHeaderTranslationKey = "CreateNewGradingShapeTooltipHeader",
                ImageSourceSmallKey = "FormularShape16",
                ImageSourceLargeKey = "FormularShape32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.NewPatternCommand, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            #endregion NewGradingShapeCommand


            #region OpenCommand

            // Opens a document. Unlike the new-document commands, it sets no screen tip header
            // key. Its hotkey comes from the OpenCommand action in the main window scope.
            this.OpenCommand = new ActionRibbonCommand(this.OnOpenCommandExecute)
            {
                LabelTranslationKey = "OpenDocument",
                ScreenTipDescriptionTranslationKey = "OpenDocumentTooltip",
                ImageSourceSmallKey = "FileOpen16",
                ImageSourceLargeKey = "FileOpen32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.OpenCommand, typeof(IHotkeyConfigurationMainWindowViewModel))
            };

            #endregion OpenCommand

            #region SaveCommand

            // Save is the first command here with a can-execute handler. Its enabled state is
            // decided by OnSaveCommandCanExecute, while the execute handler runs only when the
            // command is invoked.
            this.SaveCommand = new ActionRibbonCommand(this.OnSaveCommandExecute, this.OnSaveCommandCanExecute)
            {
                LabelTranslationKey = "Save",
                ScreenTipDescriptionTranslationKey = "SaveTooltip",
                ImageSourceSmallKey = "FileSave16",
                ImageSourceLargeKey = "FileSave32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.SaveCommand, typeof(IHotkeyConfigurationMainWindowViewModel))
            };

            #endregion SaveCommand

            #region SaveAsCommand

            // Save As has no can-execute handler, so the command itself never disables it. Any
            // check for whether there is something to save has to happen inside
            // OnSaveAsCommandExecute.
            this.SaveAsCommand = new ActionRibbonCommand(this.OnSaveAsCommandExecute)
            {
                LabelTranslationKey = "SaveAs",
                ScreenTipDescriptionTranslationKey = "SaveAsTooltip",
                ImageSourceSmallKey = "FileSaveAs16",
                ImageSourceLargeKey = "FileSaveAs32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.SaveAsCommand, typeof(IHotkeyConfigurationMainWindowViewModel))
            };

            #endregion SaveAsCommand

            #region UndoCommand

            // Undo is gated by OnUndoCommandCanExecute, so whether the button is enabled follows
            // that handler's answer rather than anything set in this initializer.
            this.UndoCommand = new ActionRibbonCommand(this.OnUndoCommandExecute, this.OnUndoCommandCanExecute)
            {
                LabelTranslationKey = "Undo",
                ScreenTipDescriptionTranslationKey = "UndoTooltip",
                ImageSourceSmallKey = "Undo16",
                ImageSourceLargeKey = "Undo32",
                HotKey= HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.UndoCommand, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            #endregion UndoCommand

            #region RedoCommand

            // Redo mirrors Undo: it has its own can-execute handler and its own hotkey action from
            // the main window scope.
            this.RedoCommand = new ActionRibbonCommand(this.OnRedoCommandExecute, this.OnRedoCommandCanExecute)
            {
                LabelTranslationKey = "Redo",
                ScreenTipDescriptionTranslationKey = "RedoTooltip",
                ImageSourceSmallKey = "Redo16",
                ImageSourceLargeKey = "Redo32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.RedoCommand, typeof(IHotkeyConfigurationMainWindowViewModel))

            };

            #endregion RedoCommand

            #region OptionsCommand

            // Options sets no HotKey, so no shortcut is attached to it here. It is always
            // invokable because it has no can-execute handler.
            this.OptionsCommand = new ActionRibbonCommand(this.OnOptionsCommandExecute)
            {
                LabelTranslationKey = "Options",
                ScreenTipDescriptionTranslationKey = "OptionsTooltip",
                ImageSourceSmallKey = "Options16",
                ImageSourceLargeKey = "Options32",
            };

            #endregion OptionsCommand

            #region ExitCommand

            // Exit, like Options, has no hotkey and no can-execute handler.
            this.ExitCommand = new ActionRibbonCommand(this.OnExitCommandExecute)
            {
                LabelTranslationKey = "Exit",
                ScreenTipDescriptionTranslationKey = "ExitTooltip",
                ImageSourceSmallKey = "FileCloseRed16",
                ImageSourceLargeKey = "FileCloseRed32",
            };

            #endregion ExitCommand

            #region CopyCommand

            // Clipboard commands look up their hotkeys under IHotkeyConfigurationTableControlBase
            // instead of the main window scope, so their shortcuts come from the table control's
            // hotkey configuration. Each command is gated by its own can-execute handler.
            this.CopyCommand = new ActionRibbonCommand(this.OnCopyCommandExecute, this.OnCopyCommandCanExecute)
            {
                LabelTranslationKey = "CopyStartRibbonCommand",
                ScreenTipDescriptionTranslationKey = "CopyStartRibbonCommandTooltip",
                ScreenTipHeaderTranslationKey = "CopyStartRibbonCommandTooltipHeader",
                ImageSourceSmallKey = "Copy16",
                ImageSourceLargeKey = "Copy16",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.CopyCommand, typeof(IHotkeyConfigurationTableControlBase)),
            };

            #endregion CopyCommand

            #region CutCommand

            // Cut follows the same pattern as Copy: it has a table control hotkey scope and the
            // OnCutCommandCanExecute gate.
            this.CutCommand = new ActionRibbonCommand(this.OnCutCommandExecute, this.OnCutCommandCanExecute)
            {
                LabelTranslationKey = "CutStartRibbonCommand",
                ScreenTipDescriptionTranslationKey = "CutStartRibbonCommandTooltip",
                ScreenTipHeaderTranslationKey = "CutStartRibbonCommandTooltipHeader",
                ImageSourceSmallKey = "Cut16",
                ImageSourceLargeKey = "Cut32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.CutCommand, typeof(IHotkeyConfigurationTableControlBase)),
            };

            #endregion CutCommand

            #region PasteCommand

            // Paste completes the clipboard set, using the table control hotkey scope and the
            // OnPasteCommandCanExecute gate.
            this.PasteCommand = new ActionRibbonCommand(this.OnPasteCommandExecute, this.OnPasteCommandCanExecute)
            {
                LabelTranslationKey = "PasteStartRibbonCommand",
                ScreenTipDescriptionTranslationKey = "PasteStartRibbonCommandTooltip",
                ScreenTipHeaderTranslationKey = "PasteStartRibbonCommandTooltipHeader",
                ImageSourceSmallKey = "Paste16",
                ImageSourceLargeKey = "Paste32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.PasteCommand, typeof(IHotkeyConfigurationTableControlBase))
            };

            #endregion PasteCommand

            #region ResetDrawingSettingsCommand

            // Resets the drawing settings and is enabled only when
            // OnResetDrawingSettingsCommandCanExecute allows it. It has no hotkey. Both image keys
            // use the 16 pixel resource.
            this.ResetDrawingSettingsCommand = new ActionRibbonCommand(this.OnResetDrawingSettingsCommandExecute, this.OnResetDrawingSettingsCommandCanExecute)
            {
                LabelTranslationKey = "ResetGlobalSettings_Tooloption",
                ScreenTipDescriptionTranslationKey = "ResetGlobalSettings_TooloptionTooltip",
                ScreenTipHeaderTranslationKey = "ResetGlobalSettings_TooloptionTooltipHeader",
                ImageSourceSmallKey = "ResetToolOption16_Colored",
                ImageSourceLargeKey = "ResetToolOption16_Colored",
            };
            #endregion ResetDrawingSettingsCommand

            #region SelectionCommands

            // The selection commands are created with only their handlers. Their labels, icons and
            // any hotkeys are applied afterwards by the matching ActionRibbonCommandInitializer
            // method, so each creation must be followed by its Init call, or the command stays
            // without that setup.
            this.SelectAllCommand = new ActionRibbonCommand(this.OnSelectAllCommandExecute);
            // Select All has no can-execute handler, so unlike the gated selection commands that
            // follow, it stays enabled whether or not anything is selected.
            ActionRibbonCommandInitializer.InitSelectAllCommand(this.SelectAllCommand);

            // These commands are gated by a can-execute lambda. The
            // lambda ignores its parameter and depends only on
            // IsStateDataOfCurrentActiveDocumentWindowSelected, so they are usable only while the
            // active document window reports a selection.
            this.DeselectAllCommand = new ActionRibbonCommand(
                actionHandler: this.OnDeselectAllCommandExecute,
                canExecuteHandler: _ => this.IsStateDataOfCurrentActiveDocumentWindowSelected);
            ActionRibbonCommandInitializer.InitDeselectAllCommand(this.DeselectAllCommand);

            // Invert Selection is also ungated, so it can run with no selection in the active
            // document window.
            this.InvertSelectionCommand = new ActionRibbonCommand(this.OnInvertSelectionCommandExecute);
            ActionRibbonCommandInitializer.InitInvertSelectionCommand(this.InvertSelectionCommand);

            // Uses the same selection gate as DeselectAllCommand, so Go To Selection is disabled
            // until the active window reports a selection.
            this.GoToSelectionCommand = new ActionRibbonCommand(
                actionHandler: this.OnGoToSelectionCommandExecute,
                canExecuteHandler: _ => this.IsStateDataOfCurrentActiveDocumentWindowSelected);
            ActionRibbonCommandInitializer.InitGoToSelectionCommand(this.GoToSelectionCommand);

            this.SelectPartlySelectedModulesCommand = new ActionRibbonCommand(
                actionHandler: this.OnSelectPartlySelectedModulesCommandExecute,
                canExecuteHandler: _ => this.IsStateDataOfCurrentActiveDocumentWindowSelected);
            ActionRibbonCommandInitializer.InitSelectPartlySelectedModulesCommand(this.SelectPartlySelectedModulesCommand);

            this.DeselectPartlySelectedModulesCommand = new ActionRibbonCommand(
                actionHandler: this.OnDeselectPartlySelectedModulesCommandExecute,
                canExecuteHandler: _ => this.IsStateDataOfCurrentActiveDocumentWindowSelected);
            ActionRibbonCommandInitializer.InitDeselectPartlySelectedModulesCommand(this.DeselectPartlySelectedModulesCommand);

            this.ExtendSelectionToRowCommand = new ActionRibbonCommand(
                actionHandler: this.OnExtendSelectionToRowCommandExecute,
                canExecuteHandler: _ => this.IsStateDataOfCurrentActiveDocumentWindowSelected);
            ActionRibbonCommandInitializer.InitExtendSelectionToRowCommand(this.ExtendSelectionToRowCommand);

            this.ExtendSelectionToColumnCommand = new ActionRibbonCommand(
                actionHandler: this.OnExtendSelectionToColumnCommandExecute,
                canExecuteHandler: _ => this.IsStateDataOfCurrentActiveDocumentWindowSelected);
            ActionRibbonCommandInitializer.InitExtendSelectionToColumnCommand(this.ExtendSelectionToColumnCommand);

            // Delete Selection sets its own keys inline instead of through the initializer helper.
            // Its hotkey comes from the IHotkeyConfigurationDrawingView scope. It has no
            // can-execute handler, so unlike the gated selection commands it is not disabled when
            // nothing is selected.
            this.DeleteSelectionCommand = new ActionRibbonCommand(this.OnDeleteSelectionCommandExecute)
            {
                LabelTranslationKey = "DeleteSelectionCommand",
                ScreenTipDescriptionTranslationKey = "DeleteSelectionCommandTooltip",
                ImageSourceSmallKey = "SelectionDelete16",
                ImageSourceLargeKey = "SelectionDelete32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DeleteSelectionCommand, typeof(IHotkeyConfigurationDrawingView))
            };

            // Insert Selection is bound to OnShowInsertSelectionDialogCommandExecute, and its
            // hotkey is looked up in the drawing view scope, like Delete Selection.
            this.InsertSelectionCommand = new ActionRibbonCommand(this.OnShowInsertSelectionDialogCommandExecute)
            {
                LabelTranslationKey = "InsertSelectionCommand",
                ScreenTipDescriptionTranslationKey = "InsertSelectionCommandTooltip",
                ImageSourceSmallKey = "SelectionAddTo16",
                ImageSourceLargeKey = "SelectionAddTo32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.InsertSelectionCommand, typeof(IHotkeyConfigurationDrawingView))
            };

            #endregion SelectionCommands
            
            #region Popups

            // The two popup commands get only an execute handler. No label, image or hotkey is set
            // on them here.
            this.ShowDrawingToolPopupCommand = new ActionRibbonCommand(this.OnToggleShowDrawingToolPopupCommandExecute);
            this.ShowSteppingPresetOptionsPopupCommand = new ActionRibbonCommand(this.OnShowSteppingPresetOptionsPopupCommandExecute);

            #endregion Popups

            #region ShowDebuggingToolWindowCommand

            // Tool window commands use the generic ActionRibbonCommand typed by
            // IToolWindowViewModel, and all three share OnToggleToolWindowCommandExecute. The
            // window that is toggled therefore arrives as the command parameter rather than being
            // fixed in the command. This one sets Label directly with a literal instead of a
            // translation key.
            this.ShowDebuggingToolWindowCommand = new ActionRibbonCommand<IToolWindowViewModel>(this.OnToggleToolWindowCommandExecute)
            {
                Label = "DebuggingToolWindow",
            };

            #endregion ShowDebuggingToolWindowCommand

            #region ShowOutputMessagesToolWindowCommand

            // Shares the toggle handler with the other tool window commands and sets only a label
            // translation key.
            this.ShowOutputMessagesToolWindowCommand = new ActionRibbonCommand<IToolWindowViewModel>(this.OnToggleToolWindowCommandExecute)
            {
                LabelTranslationKey = "MainWindow_ToolwindowOutputMessages_Title"
            };

            #endregion ShowOutputMessagesToolWindowCommand

            #region ShowGlobalStatusMonitorCommand

            // Shares the toggle handler as well and uses the same key for both the label and the
            // screen tip description.
            this.ShowGlobalStatusMonitorCommand = new ActionRibbonCommand<IToolWindowViewModel>(this.OnToggleToolWindowCommandExecute)
            {
                LabelTranslationKey = "GlobalStatus",
                ScreenTipDescriptionTranslationKey = "GlobalStatus"
            };

            #endregion ShowGlobalStatusMonitorCommand

            #region ShowDebugOutputCommand

            // A plain, ungenerated command for debug output. It is not one of the tool window
            // toggles, so it runs its own handler with no typed parameter.
            this.ShowDebugOutputCommand = new ActionRibbonCommand(this.OnShowDebugOutputCommandExecute)
            {
                LabelTranslationKey = "ShowDebugOutputRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowDebugOutputRibbonCommandTooltip",
            };

            #endregion ShowDebugOutputCommand

            #region ShowStartPageCommand

            // Shows the start page. It is always enabled because no can-execute handler is given,
            // and it has no hotkey.
            this.ShowStartPageCommand = new ActionRibbonCommand(this.OnShowStartPageCommandExecute)
            {
                LabelTranslationKey = "ShowStartPage_ViewRibbon",
                ScreenTipDescriptionTranslationKey = "ShowStartPage_ViewRibbonTooltip",
                ScreenTipHeaderTranslationKey = "ShowStartPage_ViewRibbonTooltipHeader",
                ImageSourceSmallKey = "StartPage16",
                ImageSourceLargeKey = "StartPage32"
            };

            #endregion ShowStartPageCommand
        }
        #endregion Methods
    }
}
