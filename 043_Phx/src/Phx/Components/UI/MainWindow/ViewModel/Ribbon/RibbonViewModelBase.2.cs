/*
 * Builds the ribbon's command objects for the main window view model. InitCommands first runs
 * InitBasicCommands and then assigns each command property a new ActionRibbonCommand. Each command
 * gets an execute handler, sometimes a can-execute handler, and presentation data: label and
 * screen-tip translation keys, small and large image keys, and for some a hotkey or help topic.
 * Every generic command taking an IToolWindowViewModel is routed to the same
 * OnToggleToolWindowCommandExecute handler, so the window it acts on comes from the parameter it
 * is executed with. Hotkeys, the IsLite tooltip switch and the two labels that include the current
 * pattern name are all evaluated once, while this method runs.
 */
#nullable disable
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon
{
    /// <summary>
    /// Base class for Ribbon view models
    /// </summary>
    public abstract partial class RibbonViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Initializes the commands.
        /// </summary>
        protected virtual void InitCommands()
        {
            #region Commands

            // Runs before any command in this method is built. An override of InitCommands that
            // does not call the base version also skips this call and every assignment below.
            this.InitBasicCommands();

            // Only a description screen tip is given here, with no header key. Its small and large
            // images come from the 16 and 32 pixel help resources.
            this.ShowToolWindowHelpCommand = new ActionRibbonCommand( OnShowToolWindowHelpCommandExecute )
            {
                LabelTranslationKey              = "Help",
                ScreenTipDescriptionTranslationKey = "HelpTooltip",
                ImageSourceSmallKey              = MainWindowImages.Help16,
                ImageSourceLargeKey              = MainWindowImages.Help32
            };

            // Both image keys point at the same 16 pixel resource, so the large ribbon button
            // shows the small icon rather than a 32 pixel variant.
            this.ShowToolTipConfigurationCommand = new ActionRibbonCommand( OnShowToolTipConfigurationCommandExecute )
            {
                LabelTranslationKey              = "ShowToolTipConfiguration",
                ScreenTipDescriptionTranslationKey = "ShowToolTipConfigurationDescription",
                ScreenTipHeaderTranslationKey      = "ShowToolTipConfigurationHeader",
                ImageSourceLargeKey              = MainWindowImages.ToolTipConfig16,
                ImageSourceSmallKey              = MainWindowImages.ToolTipConfig16
            };

            // Generic command: the handler receives the IToolWindowViewModel passed at execution.
            // The toggle logic is shared by every generic command here, so a change to
            // OnToggleToolWindowCommandExecute changes how all of them behave.
            this.ShowSinglePatternManagementCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey              = "Commands_PatternManagementRibbonCommand",
                ScreenTipDescriptionTranslationKey = "Commands_PatternManagementRibbonCommandTooltip",
                ImageSourceSmallKey              = MainWindowImages.Order16,
                ImageSourceLargeKey              = MainWindowImages.Order32
            };

            // Non-generic command bound to its own parameterless handler. It has label, header and
            // description keys plus both image sizes.
            this.ImportImageCommand = new ActionRibbonCommand( OnImportImageCommandExecute )
            {
                LabelTranslationKey                = "ImportImage",
                ScreenTipDescriptionTranslationKey = "ImportImageTooltip",
                ScreenTipHeaderTranslationKey      = "ImportImageTooltipHeader",
                ImageSourceSmallKey                = MainWindowImages.ImageImport16,
                ImageSourceLargeKey                = MainWindowImages.ImageImport32
            };

            // The hotkey is looked up once, here, from HotkeyConfiguration for the KnitExplor
            // action. The lookup is scoped by the IHotkeyConfigurationMainWindowViewModel type,
            // the same scope used for every hotkey lookup in this method. The result is stored on
            // the command when it is built, so a later lookup would only happen if InitCommands
            // ran again.
            this.DatabaseExplorerCommand = new ActionRibbonCommand( OnDatabaseExplorerCommandExecute )
            {
                LabelTranslationKey                = "KnitExplorStartRibbonCommand",
                ScreenTipDescriptionTranslationKey = "KnitExplorStartRibbonCommandTooltip",
                ScreenTipHeaderTranslationKey      = "KnitExplorStartRibbonCommandTooltipHeader",
                ImageSourceSmallKey                = MainWindowImages.KnitExplorerApplication16,
                ImageSourceLargeKey                = MainWindowImages.KnitExplorerApplication32,
                HotKey                             = HotkeyConfiguration.GetHotKeyForCommand( HotkeyActions.KnitExplor, typeof( IHotkeyConfigurationMainWindowViewModel ) )
            };

            // Uses its own execute handler rather than the shared tool window toggle. It carries a
            // hotkey resolved for the ShowDiagramm action.
            this.ShowTableStitchLengthCommand = new ActionRibbonCommand( OnShowTableStitchLengthCommandExecute )
            {
                LabelTranslationKey                = "ShowStitchlengthColorsRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowStitchlengthColorsRibbonCommandTooltip",
                ImageSourceSmallKey                = MainWindowImages.StitchLength16,
                ImageSourceLargeKey                = MainWindowImages.StitchLength32,
                HotKey                             = HotkeyConfiguration.GetHotKeyForCommand( HotkeyActions.ShowDiagramm, typeof( IHotkeyConfigurationMainWindowViewModel ) )
            };

            // Uses the same translation keys and image keys as ShowYarnToColorAssignmentCommand
            // further down. The two buttons therefore look and read alike, and both toggle through
            // the shared handler. Which window each one opens depends only on the parameter each
            // is executed with.
            this.ShowTableYarnToColorAssignmentCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey              = "ShowTableYarnToColorAssignment",
                ScreenTipDescriptionTranslationKey = "ShowTableYarnToColorAssignmentTooltip",
                ScreenTipHeaderTranslationKey      = "ShowTableYarnToColorAssignmentTooltipHeader",
                ImageSourceSmallKey              = MainWindowImages.ShowYarnToColorTable16,
                ImageSourceLargeKey              = MainWindowImages.ShowYarnToColorTable32
            };

            // Shares its label, tooltip and image keys with ShowYarnDefinitionCommand further
            // down. Both are generic toggle commands, so they differ only by where they are placed
            // and what parameter they receive.
            this.ShowTableYarnDefinitionCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey              = "ShowShapeMeasureYarns",
                ScreenTipDescriptionTranslationKey = "ShowShapeMeasureYarnsTooltip",
                ScreenTipHeaderTranslationKey      = "ShowShapeMeasureYarnsTooltipHeader",
                ImageSourceSmallKey              = MainWindowImages.ShowYarnTable16,
                ImageSourceLargeKey              = MainWindowImages.ShowYarnTable32
            };

            // Parameterless command with its own handler. It has no screen-tip header key, so only
            // the description text appears in its tooltip.
            this.ShowTableSintralPrintCommand = new ActionRibbonCommand( OnShowTableSintralPrintCommandExecute )
            {
                LabelTranslationKey                = "ShowTableSintralPrintRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowTableSintralPrintRibbonCommandTooltip",
                ImageSourceSmallKey                = MainWindowImages.SintralPrint16,
                ImageSourceLargeKey                = MainWindowImages.SintralPrint32
            };

            // Built the same way as the print table command above: its own handler, label and
            // description keys, and 16 and 32 pixel images.
            this.ShowTableSintralFunctionCallCommand = new ActionRibbonCommand( OnShowTableSintralFunctionCallCommandExecute )
            {
                LabelTranslationKey                = "ShowTableSintralFunctionsCallRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowTableSintralFunctionsCallRibbonCommandTooltip",
                ImageSourceSmallKey                = MainWindowImages.SintralFunction16,
                ImageSourceLargeKey                = MainWindowImages.SintralFunction32
            };

            // Uses the same Jacquard16 and Jacquard32 image keys as
            // ShowCreateJacquardDialogCommand. Here they front a tool window toggle rather than a
            // dialog.
            this.ShowTableJacquardCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ShowTableJacquardRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowTableJacquardRibbonCommandTooltip",
                ImageSourceSmallKey                = MainWindowImages.Jacquard16,
                ImageSourceLargeKey                = MainWindowImages.Jacquard32
            };

            // Toggle command for the shapes window. It uses the shared handler and has no header
            // key.
            this.ShowShapesCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ShowShapeToolwin",
                ScreenTipDescriptionTranslationKey = "ShowShapeToolwinTooltip",
                ImageSourceSmallKey                = MainWindowImages.ShapeCollection16,
                ImageSourceLargeKey                = MainWindowImages.ShapeCollection32
            };

            // Its label key reuses a shape editor tab title rather than a key named after this
            // command. The header and description keys are specific to the mark properties
            // command.
            this.ShowShapeMarkPropertiesCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "MarkingsTabTitle_ShapeEditor",
                ScreenTipDescriptionTranslationKey = "ShowShapeMarkPropertiesTooltip",
                ScreenTipHeaderTranslationKey      = "ShowShapeMarkPropertiesTooltipHeader",
                ImageSourceSmallKey = MainWindowImages.MarkingPointProperties16,
                ImageSourceLargeKey = MainWindowImages.MarkingPointProperties32
            };

            // The description key here is a dialog title key. The label key comes from a shape
            // editor type name entry, so both texts are shared with other parts of the interface.
            this.ShowShapeElementPropertiesCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "TypeNameShapeEditorTextBoxDrop",
                ScreenTipDescriptionTranslationKey = "ShapeElementPropertiesDialog_Title",
                ImageSourceSmallKey                = MainWindowImages.DartShapeElement16,
                ImageSourceLargeKey                = MainWindowImages.DartShapeElement32
            };

            // Both image sizes use the 16 pixel resource, so large and small ribbon presentations
            // show the same icon.
            this.ShowPatternColorsCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ShowTablePatternColorRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowTablePatternColorRibbonCommandTooltip",
                ImageSourceSmallKey                = MainWindowImages.YarnColors16,
                ImageSourceLargeKey                = MainWindowImages.YarnColors16
            };

            // Same pattern as the pattern colors command: a toggle through the shared handler,
            // with a 16 pixel icon for both sizes.
            this.ShowColorsCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ShowTableColorRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowTableColorRibbonCommandTooltip",
                ImageSourceSmallKey                = MainWindowImages.PatternColor16,
                ImageSourceLargeKey                = MainWindowImages.PatternColor16
            };

            // Besides the hotkey for the Symbol2Pattern action, this command also sets HelpTopic
            // to Symbol2Pattern, so the help topic and hotkey refer to the same action. The header
            // and label both use the JacquardDialog_Title key.
            this.ShowCreateJacquardDialogCommand = new ActionRibbonCommand( OnShowCreateJacquardDialogCommand_Executed )
            {
                ImageSourceSmallKey                = MainWindowImages.Jacquard16,
                ImageSourceLargeKey                = MainWindowImages.Jacquard32,
                ScreenTipHeaderTranslationKey      = "JacquardDialog_Title",
                ScreenTipDescriptionTranslationKey = "SymbolView_ContextMenu_OpenJacquardDialog_ToolTip",
                LabelTranslationKey                = "JacquardDialog_Title",
                HelpTopic                          = HelpTopicId.Symbol2Pattern,
                HotKey                             = HotkeyConfiguration.GetHotKeyForCommand( HotkeyActions.Symbol2Pattern, typeof( IHotkeyConfigurationMainWindowViewModel ) )
            };

            // Toggle command whose hotkey is resolved for the Preview action. Both image sizes use
            // the 16 pixel fabric piece icon.
            this.ShowOverviewWindowCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "Ribbon_ShowOverviewWindow_Label",
                ScreenTipDescriptionTranslationKey = "Ribbon_ShowOverviewWindow_ScreenTipDescription",
                ImageSourceSmallKey                = MainWindowImages.ShowFabricPiece16,
                ImageSourceLargeKey                = MainWindowImages.ShowFabricPiece16,
                HotKey                             = HotkeyConfiguration.GetHotKeyForCommand( HotkeyActions.Preview, typeof( IHotkeyConfigurationMainWindowViewModel ) )
            };

            // Toggle command for the comment window. It has no hotkey and no header key.
            this.ShowCommentWindowCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "Ribbon_ShowCommentWindow_Label",
                ScreenTipDescriptionTranslationKey = "Ribbon_ShowCommentWindow_ScreenTipDescription",
                ImageSourceSmallKey                = MainWindowImages.ShowComments16,
                ImageSourceLargeKey                = MainWindowImages.ShowComments16
            };

            // Uses the 16 and 32 pixel needle action icons through the shared toggle handler.
            this.ShowNeedleActionsCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ShowNeedleActionsRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowNeedleActionsRibbonCommandTooltip",
                ImageSourceSmallKey                = MainWindowImages.NeedleActionToolwindow16,
                ImageSourceLargeKey                = MainWindowImages.NeedleActionToolwindow32
            };

            // Small and large images both use the 16 pixel shape icon.
            this.ShowShapeAttributesCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ShowShapeAttributeRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowShapeAttributeRibbonCommandTooltip",
                ImageSourceSmallKey                = MainWindowImages.Shape16,
                ImageSourceLargeKey                = MainWindowImages.Shape16
            };

            // One of the toggle commands that has distinct 16 and 32 pixel images.
            this.ShowPatternElementsCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ShowPatternElementRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowPatternElementRibbonCommandTooltip",
                ImageSourceSmallKey                = MainWindowImages.PatternElement16,
                ImageSourceLargeKey                = MainWindowImages.PatternElement32
            };

            // Both image sizes use the 16 pixel module icon.
            this.ShowKnittingElementsCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ShowKnittingElementsRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowKnittingElementsRibbonCommandTooltip",
                ImageSourceSmallKey                = MainWindowImages.Module16,
                ImageSourceLargeKey                = MainWindowImages.Module16
            };

            // No image keys are assigned, so this command carries only text: label, description
            // and header keys.
            this.ShowFileReportCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ShowFileReportRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowFileReportRibbonCommandTooltip",
                ScreenTipHeaderTranslationKey      = "ShowFileReportRibbonCommandTooltipHeader"

            };

            // The second delegate, OnOpenNewWindowCommandCanExecute, is passed as the can-execute
            // handler. Whether this button is enabled depends on that method rather than on
            // anything set in this initializer.
            this.OpenNewWindowCommand = new ActionRibbonCommand( OnOpenNewWindowCommandExecute, OnOpenNewWindowCommandCanExecute )
            {
                LabelTranslationKey                = "OpenNewWindow_ViewRibbon",
                ScreenTipDescriptionTranslationKey = "OpenNewWindow_ViewRibbonTooltip",
                ScreenTipHeaderTranslationKey      = "OpenNewWindow_ViewRibbonTooltipHeader",
                ImageSourceSmallKey                = MainWindowImages.NewWindow16,
                ImageSourceLargeKey                = MainWindowImages.NewWindow32
            };


            // Text-only command: no image keys are set. Its keys name a border processing popup
            // button, and execution goes to its own handler.
            this.OpenBorderPopupButtonCommand = new ActionRibbonCommand( OnOpenBorderPopupButtonCommandExecute )
            {
                LabelTranslationKey                = "Ribbon_PopupButton_BorderProcessing_Label",
                ScreenTipDescriptionTranslationKey = "Ribbon_PopupButton_BorderProcessing_ScreenTipDescription",
                ScreenTipHeaderTranslationKey      = "Ribbon_PopupButton_BorderProcessing_ScreenTipHeader"
            };

            // The label and header share the JacquardBorderBlockDialog_Title key, so the button
            // text and tooltip header read the same.
            this.ShowJacquardBorderBlockDialogCommand = new ActionRibbonCommand( OnShowJacquardBorderBlockDialogCommandExecute )
            {
                LabelTranslationKey                 = "JacquardBorderBlockDialog_Title",
                ScreenTipHeaderTranslationKey      = "JacquardBorderBlockDialog_Title",
                ScreenTipDescriptionTranslationKey = "ShowJacquardBorderBlockDialogCommandTooltip"
            };

            // Mirrors the block dialog command above. The label and header share
            // JacquardBorderDialog_Title, and it has its own description key.
            this.ShowJacquardBorderIntarsiaDialogCommand = new ActionRibbonCommand( OnShowJacquardBorderIntarsiaDialogCommandExecute )
            {
                LabelTranslationKey                 = "JacquardBorderDialog_Title",
                ScreenTipHeaderTranslationKey      = "JacquardBorderDialog_Title",
                ScreenTipDescriptionTranslationKey = "ShowJacquardBorderDialogCommandTooltip"
            };

            // Only a label and a header key are set. There are no images and no description key,
            // so the tooltip has a header without body text.
            this.ShowPlatingBorderDialogCommand = new ActionRibbonCommand( OnShowPlatingBorderDialogCommandExecute )
            {
                LabelTranslationKey                 = "SymbolView_ContextMenu_OpenPlatingBorderDialog",
                ScreenTipHeaderTranslationKey      = "PlatingBorderDialog_Title"
            };

            // The image keys are given as a string literal rather than a MainWindowImages member,
            // and both sizes use the same 16 pixel name. The hotkey comes from the Search action.
            this.ShowSearchAndReplaceCommand = new ActionRibbonCommand( OnShowSearchAndReplaceCommandExecute )
            {
                LabelTranslationKey                = "SearchAndSelectRibbonCommand",
                ScreenTipDescriptionTranslationKey = "SearchAndSelectRibbonCommandTooltip",
                ScreenTipHeaderTranslationKey      = "SearchAndSelectRibbonCommandTooltipHeader",
                ImageSourceSmallKey                = "SearchAndSelect16",
                ImageSourceLargeKey                = "SearchAndSelect16",
                HotKey                             = HotkeyConfiguration.GetHotKeyForCommand( HotkeyActions.Search, typeof( IHotkeyConfigurationMainWindowViewModel ) )
            };

            #region ShapeLine

            // Shares its small and large image keys with ShowShapeLineAttributesCommand below, so
            // both shape line buttons show the same icons.
            this.ShowShapeLinePropertiesCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ShowShapeLineProperties",
                ScreenTipDescriptionTranslationKey = "ShowShapeLinePropertiesTooltip",
                ScreenTipHeaderTranslationKey      = "ShowShapeLinePropertiesTooltipHeader",
                ImageSourceSmallKey                = MainWindowImages.ShapeLineProperties16,
                ImageSourceLargeKey                = MainWindowImages.ShapeLineProperties32
            };

            // The label and description use the same translation key, so the tooltip body repeats
            // the button text.
            this.ShowShapeLineDetailsViewCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ShowShapeLineDetailsViewCommand",
                ScreenTipDescriptionTranslationKey = "ShowShapeLineDetailsViewCommand",
                ImageSourceSmallKey                = MainWindowImages.ShapeLineDetailView16,
                ImageSourceLargeKey                = MainWindowImages.ShapeLineDetailView32
            };

            // The only command in the shape line group that is not a generic toggle. It runs its
            // own parameterless handler, OnShowShapeLineTableExecuted, and takes no
            // IToolWindowViewModel parameter.
            this.ShowShapeLineTableCommand = new ActionRibbonCommand( OnShowShapeLineTableExecuted )
            {
                LabelTranslationKey                = "ToolWindowLineShapeTable",
                ScreenTipDescriptionTranslationKey = "ToolWindowLineShapeTable",
                ImageSourceSmallKey                = MainWindowImages.ShapeLineTable16,
                ImageSourceLargeKey                = MainWindowImages.ShapeLineTable32
            };

            // Its label and description share one key, and it uses the same ShapeLineProperties
            // images as ShowShapeLinePropertiesCommand.
            this.ShowShapeLineAttributesCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ToolWindowShapeLineAttributes",
                ScreenTipDescriptionTranslationKey = "ToolWindowShapeLineAttributes",
                ImageSourceSmallKey                = MainWindowImages.ShapeLineProperties16,
                ImageSourceLargeKey                = MainWindowImages.ShapeLineProperties32
            };

            #endregion

            // Toggle command whose label key matches the property name. Both sizes use the 16
            // pixel yarn icon.
            this.ShowYarnElementsCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ShowYarnElementsCommand",
                ScreenTipDescriptionTranslationKey = "ShowYarnElementsCommandTooltip",
                ImageSourceSmallKey                = MainWindowImages.Yarn16,
                ImageSourceLargeKey                = MainWindowImages.Yarn16
            };

            // Parameterless command with its own handler for the stitch density table. It has
            // distinct 16 and 32 pixel images.
            this.ShowTableStitchDensityCommand = new ActionRibbonCommand( OnShowTableStitchDensityCommandExecute )
            {
                LabelTranslationKey                = "ShowShapeMeasureStitchDensity",
                ScreenTipDescriptionTranslationKey = "ShowShapeMeasureStitchDensityTooltip",
                ScreenTipHeaderTranslationKey      = "ShowShapeMeasureStitchDensityTooltipHeader",
                ImageSourceSmallKey                = MainWindowImages.ShowStitchDensityTable16,
                ImageSourceLargeKey                = MainWindowImages.ShowStitchDensityTable32
            };

            // Has the same three translation keys as ShowKnittingRangeQuickAccessCommand below.
            // Only the image keys differ, ShowKnittingKindTable versus
            // ShowShapeMeasureKnittingKindTable.
            this.ShowKnittingRangeCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ShowShapeMeasureKnittingKind",
                ScreenTipDescriptionTranslationKey = "ShowShapeMeasureKnittingKindTooltip",
                ScreenTipHeaderTranslationKey      = "ShowShapeMeasureKnittingKindTooltipHeader",
                ImageSourceSmallKey                = MainWindowImages.ShowKnittingKindTable16,
                ImageSourceLargeKey                = MainWindowImages.ShowKnittingKindTable32
            };

            // A second knitting-range toggle with the same text as the one above. Both route
            // through the shared toggle handler, so they differ only in icon, placement and the
            // parameter they are executed with.
            this.ShowKnittingRangeQuickAccessCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ShowShapeMeasureKnittingKind",
                ScreenTipDescriptionTranslationKey = "ShowShapeMeasureKnittingKindTooltip",
                ScreenTipHeaderTranslationKey      = "ShowShapeMeasureKnittingKindTooltipHeader",
                ImageSourceSmallKey                = MainWindowImages.ShowShapeMeasureKnittingKindTable16,
                ImageSourceLargeKey                = MainWindowImages.ShowShapeMeasureKnittingKindTable32
            };

            // Toggle command for shape data configuration, using the general Configuration images
            // in both sizes.
            this.ShowShapeDataConfigurationCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ToolWindowShapeConfiguration",
                ScreenTipDescriptionTranslationKey = "ToolWindowShapeConfigurationScreenTip",
                ImageSourceSmallKey                = MainWindowImages.Configuration16,
                ImageSourceLargeKey                = MainWindowImages.Configuration32
            };

            // Built with the standard tooltip description key. The IsLite check that follows can
            // replace that key, so it must run after this object exists.
            this.ImportShapeCommand = new ActionRibbonCommand( OnImportShapeCommandExecute )
            {
                ImageSourceSmallKey  = MainWindowImages.LoadShapeFile16,
                ImageSourceLargeKey  = MainWindowImages.LoadShapeFile16,
                LabelTranslationKey  = "ApplicationMenu_ImportShape_Label",
                ScreenTipHeaderTranslationKey  = "ApplicationMenu_ImportShape_Title",
                ScreenTipDescriptionTranslationKey = "ApplicationMenu_ImportShape_ToolTip"
            };

            // When IsLite is true, only the description key is swapped. The label, header and
            // images set above stay unchanged.
            if( IsLite )
            {
                this.ImportShapeCommand.ScreenTipDescriptionTranslationKey = "ApplicationMenu_ImportShape_ToolTipBasic";
            }

            // The DXF import command has no header key; its tooltip shows only the description.
            this.ImportDxfCommand = new ActionRibbonCommand( OnImportDxfCommandExecute )
            {
                ImageSourceSmallKey  = MainWindowImages.DxfImport16,
                ImageSourceLargeKey  = MainWindowImages.DxfImport16,
                LabelTranslationKey  = "ApplicationMenu_ImportDxf_Label",
                ScreenTipDescriptionTranslationKey = "ApplicationMenu_ImportDxf_ToolTip"
            };

            // Repeats the keys and images of ShowTableYarnDefinitionCommand, creating a second
            // command object that toggles through the same handler.
            this.ShowYarnDefinitionCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ShowShapeMeasureYarns",
                ScreenTipDescriptionTranslationKey = "ShowShapeMeasureYarnsTooltip",
                ScreenTipHeaderTranslationKey      = "ShowShapeMeasureYarnsTooltipHeader",
                ImageSourceSmallKey                = MainWindowImages.ShowYarnTable16,
                ImageSourceLargeKey                = MainWindowImages.ShowYarnTable32
            };

            // Repeats the keys and images of ShowTableYarnToColorAssignmentCommand. Keeping the
            // two visually consistent means changing both sets of keys together.
            this.ShowYarnToColorAssignmentCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ShowTableYarnToColorAssignment",
                ScreenTipDescriptionTranslationKey = "ShowTableYarnToColorAssignmentTooltip",
                ScreenTipHeaderTranslationKey      = "ShowTableYarnToColorAssignmentTooltipHeader",
                ImageSourceSmallKey                = MainWindowImages.ShowYarnToColorTable16,
                ImageSourceLargeKey                = MainWindowImages.ShowYarnToColorTable32
            };

            // Both sizes use the 16 pixel plating color icon.
            this.ShowPlatingColorsSelectionCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ShowTablePlatingColorRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowTablePlatingColorRibbonCommandTooltip",
                ImageSourceSmallKey                = MainWindowImages.PlatingColorBase16,
                ImageSourceLargeKey                = MainWindowImages.PlatingColorBase16
            };

            // Only a small image and a description key are set. There is no label key and no large
            // image, so the button appears as an icon with a tooltip.
            this.ShowLayoutDialogCommand = new ActionRibbonCommand( OnShowLayoutDialogCommandExecute )
            {
                ImageSourceSmallKey                = MainWindowImages.LayoutSettings16,
                ScreenTipDescriptionTranslationKey = "MainWindow_LayoutManagementDialog_Button_ToolTip"
            };

            // Label and header share the pattern parameter title key, and the hotkey is resolved
            // for the SetupEditor action.
            this.ShowSetupToolWindowCommand = new ActionRibbonCommand( OnShowSetupToolWindowCommandExecute )
            {
                LabelTranslationKey = "MainWindow_ToolwindowPatternParameter_Title",
                ImageSourceSmallKey = MainWindowImages.SetupEditor16,
                ImageSourceLargeKey = MainWindowImages.SetupEditor32,
                ScreenTipHeaderTranslationKey = "MainWindow_ToolwindowPatternParameter_Title",
                ScreenTipDescriptionTranslationKey = "MainWindow_ToolwindowPatternParameter_ToolTip",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand( HotkeyActions.SetupEditor, typeof( IHotkeyConfigurationMainWindowViewModel ) )
            };

            // Toggle command for color arrangements, showing the 16 pixel row bar icon at both
            // sizes.
            this.ShowColorArrangementsCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ShowColorArrangementCommand",
                ScreenTipDescriptionTranslationKey = "ShowColorArrangementCommandTooltip",
                ScreenTipHeaderTranslationKey      = "ShowColorArrangementCommandTooltipHeader",
                ImageSourceSmallKey                = MainWindowImages.CaCdSubContextRowBar16,
                ImageSourceLargeKey                = MainWindowImages.CaCdSubContextRowBar16
            };

            // Built like the color arrangements command above, but with its own keys and the Ka
            // row bar icon.
            this.ShowModuleArrangementsCommand = new ActionRibbonCommand<IToolWindowViewModel>( this.OnToggleToolWindowCommandExecute )
            {
                LabelTranslationKey                = "ShowModuleArrangementCommand",
                ScreenTipDescriptionTranslationKey = "ShowModuleArrangementCommandTooltip",
                ScreenTipHeaderTranslationKey      = "ShowModuleArrangementCommandTooltipHeader",
                ImageSourceSmallKey                = MainWindowImages.KaCdSubContextRowBar16,
                ImageSourceLargeKey                = MainWindowImages.KaCdSubContextRowBar16
            };

            // The three document layout commands (horizontal, vertical, overlapped) each have
            // their own handler, a label and description key, and a single 16 pixel icon.
            this.ShowDocumentsHorizontallyCommand = new ActionRibbonCommand( OnShowDocumentsHorizontallyCommandExecute )
            {
                LabelTranslationKey                = "ShowDocumentsHorizontallyCommand_Label",
                ImageSourceSmallKey                = MainWindowImages.WindowsSplitHorizontal16,
                ImageSourceLargeKey                = MainWindowImages.WindowsSplitHorizontal16,
                ScreenTipDescriptionTranslationKey = "ShowDocumentsHorizontallyCommand_ScreenTip"
            };

            // Same layout as the horizontal command, using the vertical split icon.
            this.ShowDocumentsVerticallyCommand = new ActionRibbonCommand( OnShowDocumentsVerticallyCommandExecute )
            {
                LabelTranslationKey                = "ShowDocumentsVerticallyCommand_Label",
                ImageSourceSmallKey                = MainWindowImages.WindowsSplitVertical16,
                ImageSourceLargeKey                = MainWindowImages.WindowsSplitVertical16,
                ScreenTipDescriptionTranslationKey = "ShowDocumentsVerticallyCommand_ScreenTip"
            };

            // Overlapped arrangement reuses the general Toolwindows16 icon rather than a dedicated
            // one.
            this.ShowDocumentsOverlappedCommand = new ActionRibbonCommand( OnShowDocumentsOverlappedCommandExecute )
            {
                LabelTranslationKey                = "ShowDocumentsOverlappedCommand_Label",
                ImageSourceSmallKey                = MainWindowImages.Toolwindows16,
                ImageSourceLargeKey                = MainWindowImages.Toolwindows16,
                ScreenTipDescriptionTranslationKey = "ShowDocumentsOverlappedCommand_ScreenTip"
            };

            // OnChangeYarnCarrierColorsCommand_CanExecute decides when this command is enabled.
            // The execute handler runs only through the command, so its preconditions sit in that
            // can-execute method.
            this.ChangeYarnCarrierColorsCommand = new ActionRibbonCommand( OnChangeYarnCarrierColorsCommandExecute,
                                                                           OnChangeYarnCarrierColorsCommand_CanExecute )
            {
                ImageSourceSmallKey                = MainWindowImages.ExchangeYarnCarrierColors16,
                ImageSourceLargeKey                = MainWindowImages.ExchangeYarnCarrierColors16,
                LabelTranslationKey                = "MainWindow_Ribbon_ChangeYarnCarrierColors_Label",
                ScreenTipDescriptionTranslationKey = "MainWindow_Ribbon_ChangeYarnCarrierColors_ToolTipContent",
                ScreenTipHeaderTranslationKey      = "MainWindow_Ribbon_ChangeYarnCarrierColors_ToolTipHeader"
            };

            // Command for the carrier assignment dialog, with its own handler and full label,
            // header and description keys.
            this.ShowCaAssignmentDialogCommand = new ActionRibbonCommand( OnShowCaAssignmentDialogCommandExecute )
            {
                ImageSourceSmallKey = MainWindowImages.AssignCaAuto16,
                ImageSourceLargeKey = MainWindowImages.AssignCaAuto16,
                LabelTranslationKey = "MainWindow_Ribbon_ShowCaAssignmentDialog_Label",
                ScreenTipDescriptionTranslationKey = "MainWindow_Ribbon_ShowCaAssignmentDialog_ScreenTipDescription",
                ScreenTipHeaderTranslationKey = "MainWindow_Ribbon_ShowCaAssignmentDialog_ScreenTipHeader"
            };

            // Label is set as finished text rather than a translation key: the translated title,
            // then " - ", then the current pattern name. With title "T" and pattern "P" it reads
            // "T - P". If the pattern collection or current pattern is null, the null-conditional
            // chain yields null and the label ends in " - ". ParentViewModel and
            // PatternProjectDataViewModel are dereferenced without a null check, so they must be
            // set before InitCommands runs.
            this.ShowTableFormBorderColorCommand = new ActionRibbonCommand( OnShowTableFormBorderColorCommandExecute,
                                                                            OnShowFormMarksOrFormBorderCommandCanExecute )
            {
                ImageSourceSmallKey = MainWindowImages.FormBorderColors16,
                ImageSourceLargeKey = MainWindowImages.FormBorderColors16,
                Label = Translation["FormBorderColor_ToolWindowTitle"].ToString() + " - " + ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel?.Name
            };

            // Uses the same can-execute handler as the form border command, so both are enabled or
            // disabled together. Its label is also fixed text built when this line runs, in the
            // same title-dash-pattern-name form. It does not follow a later change of the current
            // pattern unless the label is rebuilt.
            this.ShowTableFormMarksCommand = new ActionRibbonCommand( OnShowTableFormMarksCommandExecute,
                                                                      OnShowFormMarksOrFormBorderCommandCanExecute )
            {
                ImageSourceSmallKey = MainWindowImages.ShapeMarkings16,
                ImageSourceLargeKey = MainWindowImages.ShapeMarkings16,
                Label = Translation["FormMarks_ToolWindowTitle"].ToString() + " - " + ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel?.Name
            };

            // Enabled through OnCreateAndLocalizePatternElementFromSelectionCommandCanExecute.
            // Both image sizes use the same 16 pixel resource.
            this.CreateAndLocalizePatternElementFromSelectionCommand =
               new ActionRibbonCommand( OnCreateAndLocalizePatternElementFromSelectionCommandExecute,
                                        OnCreateAndLocalizePatternElementFromSelectionCommandCanExecute )
               {
                  LabelTranslationKey                = "SymbolView_ContextMenu_CreatePatternElementFromSelection",
                  ScreenTipDescriptionTranslationKey = "CreatePatternElementFromSelectionCommand_Description",
                  ScreenTipHeaderTranslationKey      = "CreatePatternElementFromSelectionCommand_Header",
                  ImageSourceLargeKey                = MainWindowImages.CreatePatternElementFromSelection16,
                  ImageSourceSmallKey                = MainWindowImages.CreatePatternElementFromSelection16
               };

            // Argyle dialog command. It has no can-execute handler and uses the 16 pixel icon for
            // both sizes.
            this.OpenArgyleDialogCommand = new ActionRibbonCommand( OnOpenArgyleDialogCommand_Executed )
            {
                ImageSourceSmallKey = MainWindowImages.Argyle16,
                ImageSourceLargeKey = MainWindowImages.Argyle16,
                LabelTranslationKey = "MainWindow_Ribbon_OpenArgyleDialog_Label",
                ScreenTipDescriptionTranslationKey = "MainWindow_Ribbon_OpenArgyleDialog_TooltipContent",
                ScreenTipHeaderTranslationKey = "MainWindow_Ribbon_OpenArgyleDialog_TooltipHeader"
            };

            // Go-to command with a label and description but no header key.
            this.OpenGoToLineDialogCommand =
                new ActionRibbonCommand( OnOpenGoToLineDialogCommandExecute )
                {
                    LabelTranslationKey                = "MainWindow_Ribbon_GoTo_Label",
                    ScreenTipDescriptionTranslationKey =
                        "OpenGoToLineDialogCommand_Description",
                    ImageSourceLargeKey                = MainWindowImages.GoTo16,
                    ImageSourceSmallKey                = MainWindowImages.GoTo16
                };

            // OnOpenStatisticDialogCommandCanExecute controls enablement. The label, description
            // and icon follow the same layout as the go-to command.
            this.OpenStatisticDialogCommand = new ActionRibbonCommand( OnOpenStatisticDialogCommandExecute,
                                                                       OnOpenStatisticDialogCommandCanExecute )
            {
                LabelTranslationKey                = "MainWindow_Ribbon_Statistic_Label",
                ScreenTipDescriptionTranslationKey = "OpenStatisticDialogCommand_Description",
                ImageSourceLargeKey                = MainWindowImages.Statistics16,
                ImageSourceSmallKey = MainWindowImages.Statistics16
            };


            // Only an execute handler is supplied. The text comes from a label key and a
            // description key, with the Cycle16 image at both sizes.
            this.OpenMultipleSwitchableCycleCommand = new ActionRibbonCommand(OnOpenMultipleSwitchableCycleCommandExecute)
            {
                LabelTranslationKey = "MainWindow_Ribbon_MultiSwitchCycle_Label",
                ScreenTipDescriptionTranslationKey = "OpenMultipleSwitchableCycleCommand_Description",
                ImageSourceLargeKey = MainWindowImages.Cycle16,
                ImageSourceSmallKey = MainWindowImages.Cycle16

            };
            // The final command built here. It imports a setup editor template through
            // OnImportSetupEditorTemplateCommand and has label, header and description keys with a
            // 16 pixel icon.
            this.ImportSetupEditorTemplateCommand = new ActionRibbonCommand(OnImportSetupEditorTemplateCommand)
            {
                ImageSourceSmallKey = MainWindowImages.ImportSetup16,
                ImageSourceLargeKey = MainWindowImages.ImportSetup16,
                LabelTranslationKey = "MainWindow_Ribbon_ImportSetupTemplate_Label",
                ScreenTipDescriptionTranslationKey = "MainWindow_Ribbon_ImportSetupTemplate_ScreenTipDescription",
                ScreenTipHeaderTranslationKey = "MainWindow_Ribbon_ImportSetupTemplate_ScreenTipHeader"
            };

            #endregion
        }

    }
}
