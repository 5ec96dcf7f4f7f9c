/*
 * Backs the pattern ribbon of the main window. The constructor builds every ribbon command with
 * its translation keys, images and hotkeys, and the private handlers carry them out against the
 * collection's current single pattern. They open views through the view manager service or run
 * modal dialogs. Technic processing and Sintral creation form a pipeline whose extra steps
 * (Sintral creation, Sintral check, extraction, saving) are chosen by the ordered
 * TechnicProcessingMode and CreateSintralMode values; these are restored from InterProcessData and
 * written back to it. The flags isStartedExpanding and isTechnicalProcessingRunning are shared
 * between handlers to block re-entry and to disable commands while work runs.
 * InitSinglePatternManagement hooks selection events, and Cleanup detaches the collection-changed
 * and pattern-changed handlers.
 */
using Microsoft.Xaml.Behaviors.Core;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Translation;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.ExportTemplate;
using Phx.Components.UI.Dialogs.Common.PatternReport;
using Phx.Components.UI.Dialogs.Common.PatternReportPreview;
using Phx.Components.UI.Dialogs.Common.ProgressBar;
using Phx.Components.UI.Dialogs.Pattern.CreateSintralSequenceAll;
using Phx.Components.UI.Dialogs.Pattern.SinglePatternSelection;
using Phx.Components.UI.Dialogs.Pattern.TechnicProcess;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.Pattern;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.MainWindow.View.Resources;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.VmControls.Pattern.PatternManagement;
using Phx.Components.UI.VmControls.Pattern.PatternProperties;
using Phx.Components.UI.VmControls.Pattern.SinglePatternGroupManagement;
using Phx.Components.UI.VmControls.Pattern.SinglePatternManagement;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.Status;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter.FabricView2;
using Phx.Components.Technic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.Pattern
{
    /// <summary>
    /// Abstract base for pattern ribbon view models. Commands reach the pattern project, view
    /// manager, tool windows and yarn-carrier definitions through the parent main window view model
    /// passed to the constructor.
    /// </summary>
    public abstract class RibbonPatternViewModelBase : RibbonViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Set while an expanded state is being registered for a fabric or symbol view. The three
        /// expanding handlers return at once while it is true, so a second click during the
        /// registration cannot start a parallel one.
        /// </summary>
        private bool isStartedExpanding;
        /// <summary>
        /// True only while the modal technic process dialog runs inside
        /// OnStartTechnicalProcessCommandExecute. The can-execute handlers for technic start,
        /// Sintral creation, the Yc view and the all-patterns sequence read it to disable
        /// themselves during that time.
        /// </summary>
        private bool isTechnicalProcessingRunning;
        /// <summary>
        /// Starts at TechnicProcessing rather than zero, and the setter maps zero to
        /// TechnicProcessing, so the property never reports zero. If the mode restored in the
        /// constructor equals this value, the setter returns early and StartTechnicalProcessCommand
        /// keeps its constructor label and images.
        /// </summary>
        private TechnicProcessingMode technicProcessingMode = TechnicProcessingMode.TechnicProcessing;
        /// <summary>
        /// Keys of the patterns chosen in the last complete-workflow dialog, used to preselect them
        /// on the next run. It stays null until the dialog has run once; while it is null, all
        /// patterns of the collection are preselected.
        /// </summary>
        private IEnumerable<Key16>? lastSelectedSinglePatternForTechnic;
        /// <summary>
        /// Defaults to CreateSintral, the zero member. As with the technic mode, restoring that
        /// same value in the constructor leaves CreateSintralFromTechnicCommand with its original
        /// label and images.
        /// </summary>
        private CreateSintralMode createSintralMode;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Commands are created in dependency order. Per-mode commands copy header keys, images and
        /// hotkeys from their main button, and the mode properties are assigned last because their
        /// setters read the per-mode commands.
        /// </summary>
        protected RibbonPatternViewModelBase(MainWindowPatternViewModelBase parentViewModel)
            : base(parentViewModel)
        {
            // Detached again in Cleanup. The handler only reacts to the orders and groups
            // switches, which change the reporting command label.
            PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollectionChanged += OnPatternCollectionChanged;
            PatternPropertiesViewModel = new PatternPropertiesViewModel(ParentViewModel.PatternProjectDataViewModel);

            // ShowMachineConfigurationCommand, ShowPatternConfigurationCommand,
            // ShowYarnCarrierCommand and ShowTechnicalProcessingCommand share one toggle handler
            // from the base class. Each receives the tool window to toggle as its typed command
            // parameter.
            ShowMachineConfigurationCommand = new ActionRibbonCommand<IToolWindowViewModel>(OnToggleToolWindowCommandExecute)
            {
                LabelTranslationKey = "ShowMachineConfigurationRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowMachineConfigurationRibbonCommandTooltip",
                ScreenTipHeaderTranslationKey = "ShowMachineConfigurationRibbonCommandTooltipHeader",
                ImageSourceLargeKey = "MachineConfiguration32",
                ImageSourceSmallKey = "MachineConfiguration16",
            };

            ShowPatternConfigurationCommand = new ActionRibbonCommand<IToolWindowViewModel>(OnToggleToolWindowCommandExecute)
            {
                LabelTranslationKey = "ShowPatternConfigurationRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowPatternConfigurationRibbonCommandTooltip",
                ScreenTipHeaderTranslationKey = "ShowPatternConfigurationRibbonCommandTooltipHeader",
                ImageSourceSmallKey = "Configuration16",
                ImageSourceLargeKey = "Configuration32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ToggleMachineConfigurationToolWindow, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            // Import is enabled only while the collection has a current single pattern, the same
            // test HasSelectedSinglePattern applies to several view commands below.
            ImportSetupCommand = new ActionRibbonCommand(OnImportSetupCommandExecute, HasSelectedSinglePattern)
            {
                LabelTranslationKey = "ImportSetup",
                ScreenTipDescriptionTranslationKey = "ImportSetupTooltip",
                ScreenTipHeaderTranslationKey = "ImportSetupTooltipHeader",
                ImageSourceSmallKey = "ImportSetup16",
                ImageSourceLargeKey = "ImportSetup32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ImportSetup, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            CreatePatternReportCommand = new ActionRibbonCommand(OnCreatePatternReportCommandExecute)
            {
                LabelTranslationKey = "CreatePatternReport",
                ScreenTipDescriptionTranslationKey = "CreatePatternReportTooltip",
                ScreenTipHeaderTranslationKey = "CreatePatternReportTooltipHeader",
                ImageSourceSmallKey = "ExportReport16",
                ImageSourceLargeKey = "ExportReport32",
            };

            // The handler is async and guarded by isStartedExpanding. The button itself is enabled
            // whenever a current pattern exists.
            ShowSymbolViewExpandedStateCommand = new ActionRibbonCommand(
                actionHandler: OnShowSymbolViewExpandedStateCommandExecute,
                canExecuteHandler: HasSelectedSinglePattern)
            {
                LabelTranslationKey = "OpenSymbolViewRibbonCommand",
                ScreenTipDescriptionTranslationKey = "OpenSymbolViewRibbonCommandTooltip",
                ScreenTipHeaderTranslationKey = "OpenSymbolViewRibbonCommandTooltipHeader",
                ImageSourceSmallKey = "SymbolViewExp16",
                ImageSourceLargeKey = "SymbolViewExp32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.OpenRasterViewSinglePatternExpand, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            // Enabled by IsCurrentActiveDocumentPartlyExpandable, which repeats the window checks
            // of the execute handler. The button is therefore live only when the handler can find
            // a design view to expand from.
            ShowSymbolViewPartlyExpandedStateCommand = new ActionRibbonCommand(
                actionHandler: OnShowSymbolViewPartlyExpandedStateCommandExecute,
                canExecuteHandler: IsCurrentActiveDocumentPartlyExpandable)
            {
                LabelTranslationKey = "OpenSymbolViewPartlyRibbonCommand",
                ScreenTipDescriptionTranslationKey = "SymbolView_MenuItem_OpenPartlyExpandedView",
                ScreenTipHeaderTranslationKey = "SymbolView_MenuItem_OpenPartlyExpandedView",
                ImageSourceSmallKey = "ExpandPartly16",
                ImageSourceLargeKey = "ExpandPartly16",
            };

            // Enabled only when the current pattern already has a technic state, so the handler
            // can open a technic raster view without running technic first.
            ShowRasterViewTechnicStateCommand = new ActionRibbonCommand(
                actionHandler: OnShowRasterViewTechnicStateCommandExecute,
                canExecuteHandler: HasSelectedSinglePatternTechnicState)
            {
                LabelTranslationKey = "OpenProcessSymbolViewRibbonCommand",
                ScreenTipDescriptionTranslationKey = "OpenProcessSymbolViewRibbonCommandTooltip",
                ScreenTipHeaderTranslationKey = "OpenProcessSymbolViewRibbonCommandTooltipHeader",
                ImageSourceSmallKey = "SymbolViewTech16",
                ImageSourceLargeKey = "SymbolViewTech32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.OpenRasterViewSinglePatternExpand, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            // Has no can-execute handler, so OnShowRasterViewDesignStateCommandExecute checks for
            // a current pattern itself.
            ShowRasterViewDesignStateCommand = new ActionRibbonCommand(OnShowRasterViewDesignStateCommandExecute)
            {
                LabelTranslationKey = "ShowBaseStateViewRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowBaseStateViewRibbonCommandTooltip",
                ImageSourceSmallKey = "BaseState16",
                ImageSourceLargeKey = "BaseState32",
            };

            // Older fabric view entry with a fixed label string instead of a translation key. It
            // is enabled whenever a pattern is selected.
            ShowFabricViewExpandedStateCommand = new ActionRibbonCommand(OnShowFabricViewExpandedStateCommandExecute, HasSelectedSinglePattern, true)
            {
                ScreenTipDescriptionTranslationKey = "OpenFabricViewRibbonCommandTooltip",
                ScreenTipHeaderTranslationKey = "OpenFabricViewRibbonCommandTooltipHeader",
                ImageSourceSmallKey = "FabricViewColExp16",
                ImageSourceLargeKey = "FabricViewColExp32",
                Label = "Alte FabricView"
            };

            // Its can-execute handler forwards to HasSelectedSinglePattern. Execution builds a
            // progress process and registers the expanded state before opening the view.
            ShowFabricView2ExpandedStateCommand = new ActionRibbonCommand(OnShowFabricView2ExpandedStateCommandExecute, OnShowFabricView2ExpandedStateCommandCanExecute, true)
            {
                LabelTranslationKey = "OpenFabricViewRibbonCommand",
                ScreenTipDescriptionTranslationKey = "OpenFabricViewRibbonCommandTooltip",
                ScreenTipHeaderTranslationKey = "OpenFabricViewRibbonCommandTooltipHeader",
                ImageSourceSmallKey = "FabricViewColExp16",
                ImageSourceLargeKey = "FabricViewColExp32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.OpenFabricView2Expand, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            // Developer entry that opens a fabric view from a chosen test file. It has a fixed
            // label and no can-execute handler.
            ShowTestFabricViewCommand = new ActionRibbonCommand(OnShowTestFabricViewCommandExecute)
            {
                Label = "Dev Test FabricView"
            };

            // Enabled only when the current pattern has a technic state, which the handler
            // dereferences with the null-forgiving operator.
            ShowStitchNotationViewTechnicStateCommand = new ActionRibbonCommand(
                actionHandler: OnShowStitchNotationViewTechnicStateCommandExecute,
                canExecuteHandler: HasSelectedSinglePatternTechnicState)
            {
                LabelTranslationKey = "OpenProcessStitchNotationRibbonCommand",
                ScreenTipDescriptionTranslationKey = "OpenProcessStitchNotationRibbonCommandTooltip",
                ImageSourceSmallKey = "StitchNotationViewTech16",
                ImageSourceLargeKey = "StitchNotationViewTech32",
            };

            // Older technic-state fabric view with a fixed label. It is enabled under the same
            // technic-state condition as the other technic views.
            ShowFabricViewTechnicStateCommand = new ActionRibbonCommand(OnShowFabricViewTechnicStateCommandExecute, HasSelectedSinglePatternTechnicState, true)
            {
                ScreenTipDescriptionTranslationKey = "OpenProcessFabricViewRibbonCommandTooltip",
                ScreenTipHeaderTranslationKey = "OpenProcessFabricViewRibbonCommandTooltipHeader",
                ImageSourceSmallKey = "FabricViewColTech16",
                ImageSourceLargeKey = "FabricViewColTech32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.OpenFabricView2Expand, typeof(IHotkeyConfigurationMainWindowViewModel)),
                Label = "Alte FabricView"
            };

            // Its can-execute handler forwards to HasSelectedSinglePatternTechnicState. The view
            // receives both the technic state and the pattern view model.
            ShowFabricView2TechnicStateCommand = new ActionRibbonCommand(OnShowFabricView2TechnicStateCommandExecute, OnShowFabricView2TechnicStateCommandCanExecute, true)
            {
                LabelTranslationKey = "OpenFabricViewRibbonCommand",
                ScreenTipDescriptionTranslationKey = "OpenProcessFabricViewRibbonCommandTooltip",
                ScreenTipHeaderTranslationKey = "OpenProcessFabricViewRibbonCommandTooltipHeader",
                ImageSourceSmallKey = "FabricViewColTech16",
                ImageSourceLargeKey = "FabricViewColTech32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.OpenFabricView2Expand, typeof(IHotkeyConfigurationMainWindowViewModel))
            };

            // Main technic button. The TechnicProcessingMode setter overwrites its label, images
            // and description with those of the matching per-mode command, so the button shows the
            // mode it will run.
            StartTechnicalProcessCommand = new ActionRibbonCommand(
                actionHandler: OnStartTechnicalProcessCommandExecute,
                canExecuteHandler: OnStartTechnicalProcessCommandCanExecute
                /*, incorporateWaitCursor: true - other version: no wait cursor option here */)
            {
                LabelTranslationKey = "StartProcess1RibbonCommand",
                ScreenTipDescriptionTranslationKey = "StartProcess1RibbonCommandTooltip",
                ScreenTipHeaderTranslationKey = "StartProcess1RibbonCommandTooltipHeader",
                ImageSourceSmallKey = "StartProcessingTechColored32",
                ImageSourceLargeKey = "StartProcessingTechColored32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.StartTechnicalProcess, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            // The four per-mode commands share one execute handler and one can-execute handler,
            // and the mode arrives as the typed command parameter. They reuse the main button's
            // header key and hotkey, so they must be created after StartTechnicalProcessCommand.
            StartTechnicalProcessAndSetModeTechnicProcessingCommand = new ActionRibbonCommand<TechnicProcessingMode>(
                actionHandler: OnStartTechnicalProcessAndSetModeCommandExecute,
                canExecuteHandler: OnStartTechnicalProcessAndSetModeCommandCanExecute)
            {
                LabelTranslationKey = "TechnicalProcessMode_TechnicProcessing",
                ScreenTipDescriptionTranslationKey = "StartTechnicalProcessCommand_ToolTip_TechnicalProcessMode_TechnicProcessing",
                ScreenTipHeaderTranslationKey = StartTechnicalProcessCommand.ScreenTipHeaderTranslationKey,
                ImageSourceSmallKey = "StartProcessingTechColored32",
                ImageSourceLargeKey = "StartProcessingTechColored32",
                HotKey = StartTechnicalProcessCommand.HotKey,
            };

            StartTechnicalProcessAndSetModeTechnicProcessingAndCreateSintralCommand = new ActionRibbonCommand<TechnicProcessingMode>(
                actionHandler: OnStartTechnicalProcessAndSetModeCommandExecute,
                canExecuteHandler: OnStartTechnicalProcessAndSetModeCommandCanExecute)
            {
                LabelTranslationKey = "TechnicalProcessMode_TechnicProcessingAndCreateSintral",
                ScreenTipDescriptionTranslationKey = "StartTechnicalProcessCommand_ToolTip_TechnicalProcessMode_TechnicProcessingAndCreateSintral",
                ScreenTipHeaderTranslationKey = StartTechnicalProcessCommand.ScreenTipHeaderTranslationKey,
                ImageSourceSmallKey = "StartProcessingTechAndOthersColored16",
                ImageSourceLargeKey = "StartProcessingTechAndOthersColored32",
                HotKey = StartTechnicalProcessCommand.HotKey,
            };

            StartTechnicalProcessAndSetModeTechnicProcessingAndCreateSintralAndSintralCheckCommand = new ActionRibbonCommand<TechnicProcessingMode>(
                actionHandler: OnStartTechnicalProcessAndSetModeCommandExecute,
                canExecuteHandler: OnStartTechnicalProcessAndSetModeCommandCanExecute)
            {
                LabelTranslationKey = "TechnicalProcessMode_TechnicProcessingAndCreateSintralAndSintralCheck",
                ScreenTipDescriptionTranslationKey = "StartTechnicalProcessCommand_ToolTip_TechnicalProcessMode_TechnicProcessingAndCreateSintralAndSintralCheck",
                ScreenTipHeaderTranslationKey = StartTechnicalProcessCommand.ScreenTipHeaderTranslationKey,
                ImageSourceSmallKey = "StartProcessingTechAndOthersColored16",
                ImageSourceLargeKey = "StartProcessingTechAndOthersColored32",
                HotKey = StartTechnicalProcessCommand.HotKey,
            };

            StartTechnicalProcessAndSetModeTechnicProcessingAndCreateSintralAndSintralCheckAndExtractCommand = new ActionRibbonCommand<TechnicProcessingMode>(
                actionHandler: OnStartTechnicalProcessAndSetModeCommandExecute,
                canExecuteHandler: OnStartTechnicalProcessAndSetModeCommandCanExecute)
            {
                LabelTranslationKey = "TechnicalProcessMode_TechnicProcessingAndCreateSintralAndSintralCheckAndExtract",
                ScreenTipDescriptionTranslationKey = "StartTechnicalProcessCommand_ToolTip_TechnicalProcessMode_TechnicProcessingAndCreateSintralAndSintralCheckAndExtract",
                ScreenTipHeaderTranslationKey = StartTechnicalProcessCommand.ScreenTipHeaderTranslationKey,
                ImageSourceSmallKey = "StartProcessingTechAndOthersColored16",
                ImageSourceLargeKey = "StartProcessingTechAndOthersColored32",
                HotKey = StartTechnicalProcessCommand.HotKey,
            };

            // Opens the complete-workflow selection dialog. It has no can-execute handler; the
            // handler throws if the project has no pattern collection.
            StartCompleteWorkflowCommand = new ActionRibbonCommand(OnStartCompleteWorkflowCommandExecute)
            {
                LabelTranslationKey = "StartCompleteWorkflowCommand",
                ScreenTipDescriptionTranslationKey = "StartCompleteWorkflowCommand_ToolTip",
                ScreenTipHeaderTranslationKey = "StartCompleteWorkflowCommand",
                ImageSourceLargeKey = "StartProcessing32",
                ImageSourceSmallKey = "StartProcessing16",
            };

            // Main Sintral button. The CreateSintralMode setter copies label, images and
            // description from the matching per-mode command onto it.
            CreateSintralFromTechnicCommand = new ActionRibbonCommand(OnCreateSintralFromTechnicCommandExecute, OnCreateSintralFromTechnicCommandCanExecute)
            {
                LabelTranslationKey = "CreateSintralFromTechnicStateRibbonCommand",
                ScreenTipDescriptionTranslationKey = "CreateSintralFromTechnicStateRibbonCommandTooltip",
                ScreenTipHeaderTranslationKey = "CreateSintralFromTechnicStateRibbonCommandTooltipHeader",
                ImageSourceSmallKey = "GenerateSintralFromTechnicStateColored16",
                ImageSourceLargeKey = "GenerateSintralFromTechnicStateColored32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.StartSintralBySelection, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            // This per-mode command copies the header, both images and the hotkey of
            // CreateSintralFromTechnicCommand, so it must be created after that command. The later
            // two per-mode commands copy only the header and the hotkey.
            CreateSintralFromTechnicAndSetModeCreateSintralCommand = new ActionRibbonCommand<CreateSintralMode>(
                actionHandler: OnCreateSintralFromTechnicAndSetModeCommandExecute,
                canExecuteHandler: OnCreateSintralFromTechnicAndSetModeCommandCanExecute)
            {
                LabelTranslationKey = "CreateSintralMode_CreateSintral",
                ScreenTipDescriptionTranslationKey = "CreateSintralFromTechnicCommand_ToolTip_CreateSintralMode_CreateSintral",
                ScreenTipHeaderTranslationKey = CreateSintralFromTechnicCommand.ScreenTipHeaderTranslationKey,
                ImageSourceSmallKey = CreateSintralFromTechnicCommand.ImageSourceSmallKey,
                ImageSourceLargeKey = CreateSintralFromTechnicCommand.ImageSourceLargeKey,
                HotKey = CreateSintralFromTechnicCommand.HotKey,
            };

            CreateSintralFromTechnicAndSetModeCreateSintralAndSintralCheckCommand = new ActionRibbonCommand<CreateSintralMode>(
                actionHandler: OnCreateSintralFromTechnicAndSetModeCommandExecute,
                canExecuteHandler: OnCreateSintralFromTechnicAndSetModeCommandCanExecute)
            {
                LabelTranslationKey = "CreateSintralMode_CreateSintralAndSintralCheck",
                ScreenTipDescriptionTranslationKey = "CreateSintralFromTechnicCommand_ToolTip_CreateSintralMode_CreateSintralAndSintralCheck",
                ScreenTipHeaderTranslationKey = CreateSintralFromTechnicCommand.ScreenTipHeaderTranslationKey,
                ImageSourceSmallKey = "GenerateSintralFromTechAndOthersColored16",
                ImageSourceLargeKey = "GenerateSintralFromTechAndOthersColored32",
                HotKey = CreateSintralFromTechnicCommand.HotKey,
            };

            CreateSintralFromTechnicAndSetModeCreateSintralAndSintralCheckAndExtractCommand = new ActionRibbonCommand<CreateSintralMode>(
                actionHandler: OnCreateSintralFromTechnicAndSetModeCommandExecute,
                canExecuteHandler: OnCreateSintralFromTechnicAndSetModeCommandCanExecute)
            {
                LabelTranslationKey = "CreateSintralMode_CreateSintralAndSintralCheckAndExtract",
                ScreenTipDescriptionTranslationKey = "CreateSintralFromTechnicCommand_ToolTip_CreateSintralMode_CreateSintralAndSintralCheckAndExtract",
                ScreenTipHeaderTranslationKey = CreateSintralFromTechnicCommand.ScreenTipHeaderTranslationKey,
                ImageSourceSmallKey = "GenerateSintralFromTechAndOthersColored16",
                ImageSourceLargeKey = "GenerateSintralFromTechAndOthersColored32",
                HotKey = CreateSintralFromTechnicCommand.HotKey,
            };

            // Enabled when the current pattern has a Sintral file. Its handler runs the machine
            // data export for the current pattern.
            CreateSintralJacquardSetupFilesCommand =
                new ActionRibbonCommand(OnCreateSintralJacquardSetupFilesCommandExecute, OnCreateSintralJacquardSetupFilesCommandCanExecute)
                {
                    LabelTranslationKey = "CreateSinJacSetFile_M1ComponentGroup",
                    ScreenTipDescriptionTranslationKey = "CreateSinJacSetFile_M1ComponentGroupTooltip",
                    ScreenTipHeaderTranslationKey = "CreateSinJacSetFile_M1ComponentGroupTooltipHeader",
                    ImageSourceSmallKey = "FileSaveToMachineColored16",
                    ImageSourceLargeKey = "FileSaveToMachine32",
                };


            // Disabled while technic processing runs or the technical processing tool window is
            // open. This keeps the sequence dialog from overlapping another technic run.
            StartTechnicAndSintralAllSinglePatternsCommand = new ActionRibbonCommand(OnStartTechnicAndSintralAllSinglePatternsCommandExecute, OnStartTechnicAndSintralAllSinglePatternsCommandCanExecute)
            {
                LabelTranslationKey = "StartTechnicAndSintralAllRegions",
                ScreenTipDescriptionTranslationKey = "StartTechnicAndSintralAllRegionsTooltip",
                ImageSourceSmallKey = "GenerateSintralFromTechnicState16",
                ImageSourceLargeKey = "GenerateSintralFromTechnicState32"
            };

            // Shares its execute handler with ShowRasterViewDesignStateCommand but is guarded by
            // HasSelectedSinglePattern.
            ShowRootStateCommand = new ActionRibbonCommand(OnShowRasterViewDesignStateCommandExecute, HasSelectedSinglePattern)
            {
                LabelTranslationKey = "ShowBaseStateViewRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowBaseStateViewRibbonCommandTooltip",
                ImageSourceSmallKey = "BaseState16",
                ImageSourceLargeKey = "BaseState32"
            };

            // Enabled when the current pattern's knit program reports an existing Sintral file.
            OpenSintralCodeCommand = new ActionRibbonCommand(OnOpenSintralCodeCommandExecute, OnOpenSintralCodeCommandCanExecute)
            {
                LabelTranslationKey = "ShowSintralRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowSintralRibbonCommandTooltip",
                ScreenTipHeaderTranslationKey = "ShowSintralRibbonCommandTooltipHeader",
                ImageSourceSmallKey = "ShowSintralCol16",
                ImageSourceLargeKey = "ShowSintralCol32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.OpenSintralCode, typeof(IHotkeyConfigurationMainWindowViewModel)),

            };

            // This command and OpenRasterViewJacquardCommand both require an existing Jacquard
            // file and both call OpenJacquard.
            OpenJacquardCodeCommand = new ActionRibbonCommand(OnOpenJacquardCodeCommandExecute, OnOpenJacquardCodeCommandCanExecute)
            {
                LabelTranslationKey = "OpenJacquardCode_M1ComponentGroup",
                ScreenTipDescriptionTranslationKey = "OpenJacquardCode_M1ComponentGroupTooltip",
                ScreenTipHeaderTranslationKey = "OpenJacquardCode_M1ComponentGroupTooltipHeader",
                ImageSourceSmallKey = "ShowJacquardColored16",
                ImageSourceLargeKey = "ShowJacquard32"
            };

            // Enabled only when the current pattern has a setup file. The handler opens it on a
            // background task.
            OpenAppSetupEditorCommand = new ActionRibbonCommand(OnOpenAppSetupEditorCommandExecute, OnOpenAppSetupEditorCommandCanExecute)
            {
                LabelTranslationKey = "ShowSetupRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowSetupRibbonCommandTooltip",
                ScreenTipHeaderTranslationKey = "ShowSetupRibbonCommandTooltipHeader",
                ImageSourceSmallKey = "ShowSetupColored16",
                ImageSourceLargeKey = "ShowSetup32"
            };

            OpenRasterViewJacquardCommand = new ActionRibbonCommand(OnOpenRasterViewJacquardCommandExecute, OnOpenRasterViewJacquardCommandCanExecute)
            {
                ImageSourceSmallKey = "ShowJacquardColored16",
                ImageSourceLargeKey = "ShowJacquard32",
                LabelTranslationKey = "MainWindowJacquardInRasterView_Title",
                ScreenTipDescriptionTranslationKey = "MainWindowJacquardInRasterView_Tooltip",
                ScreenTipHeaderTranslationKey = "MainWindowJacquardInRasterView_TooltipTitle"
            };

            // Runs the Sintral check for the current pattern and needs an existing Sintral file.
            OpenAppSintralCheckCommand = new ActionRibbonCommand(OnOpenAppSintralCheckCommandExecute, OnOpenAppSintralCheckCommandCanExecute)
            {
                LabelTranslationKey = "CheckSintralRibbonCommand",
                ScreenTipDescriptionTranslationKey = "CheckSintralRibbonCommandTooltip",
                ImageSourceSmallKey = "CheckSintralCol16",
                ImageSourceLargeKey = "CheckSintralCol32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.OpenSintralCheck, typeof(IHotkeyConfigurationMainWindowViewModel)),
            };

            // Starts the Sintral check with no pattern, so it has no can-execute handler.
            OpenAppSintralCheckEmptyCommand = new ActionRibbonCommand(OnOpenAppSintralCheckEmptyCommandExecute)
            {
                LabelTranslationKey = "CheckSintralRibbonCommand",
                ScreenTipDescriptionTranslationKey = "CheckSintralRibbonCommandTooltip",
                ImageSourceSmallKey = "CheckSintralCol16",
                ImageSourceLargeKey = "CheckSintralCol32",
            };

            ShowYarnCarrierCommand = new ActionRibbonCommand<IToolWindowViewModel>(OnToggleToolWindowCommandExecute)
            {
                ImageSourceSmallKey = "Yarncarriers16",
                ImageSourceLargeKey = "Yarncarriers16",
                LabelTranslationKey = "ShowYarnCarrierToolWindow_Title",
                ScreenTipDescriptionTranslationKey = "ShowYarnCarrierToolWindow_Tooltip",
                ScreenTipHeaderTranslationKey = "ShowYarnCarrierToolWindow_TooltipTitle"
            };

            // This command and ShowYcViewQuickAccessCommand share handlers and hotkey and differ
            // only in their images. Both are disabled during technic processing.
            ShowYcViewCommand = new ActionRibbonCommand(OnShowYcViewCommand_Executed, OnShowYcView_CanExecute)
            {
                ImageSourceSmallKey = "YarnCarrierViewColored16",
                ImageSourceLargeKey = "YarnCarrierViewColored32",
                LabelTranslationKey = "MainWindowYcView_Title",
                ScreenTipDescriptionTranslationKey = "MainWindowYcView_ScreenTip",
                ScreenTipHeaderTranslationKey = "MainWindowYcView_ScreenTipHeader",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ShowYcView, typeof(IHotkeyConfigurationMainWindowViewModel))
            };

            ShowYcViewQuickAccessCommand = new ActionRibbonCommand(OnShowYcViewCommand_Executed, OnShowYcView_CanExecute)
            {
                ImageSourceSmallKey = "YarnCarrierView16",
                ImageSourceLargeKey = "YarnCarrierView32",
                LabelTranslationKey = "MainWindowYcView_Title",
                ScreenTipDescriptionTranslationKey = "MainWindowYcView_ScreenTip",
                ScreenTipHeaderTranslationKey = "MainWindowYcView_ScreenTipHeader",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ShowYcView, typeof(IHotkeyConfigurationMainWindowViewModel))
            };

            // Sets the status reporting state to the current view. The following two commands
            // toggle between order and project.
            SetReportingStateCurrentViewCommand = new ActionRibbonCommand(OnSetReportingStateCurrentViewCommandExecute)
            {
                LabelTranslationKey = "MainWindow_Ribbon_Context_Reporting_CurrentView",
                ScreenTipDescriptionTranslationKey = "MainWindow_Ribbon_Context_Reporting_CurrentView_ToolTipContent",
                ScreenTipHeaderTranslationKey = "MainWindow_Ribbon_Context_Reporting_CurrentView_ToolTipHeader"
            };

            // Created without a label key, because UpdateReportingCommandLabel sets its translated
            // label and screen-tip keys from the collection's working mode.
            SetReportingStateOrderCommand = new ActionRibbonCommand(OnSetReportingStateOrderCommandExecute)
            {
                ScreenTipDescriptionTranslationKey = "MainWindow_Ribbon_Context_Reporting_Order_ToolTipContent",
                ScreenTipHeaderTranslationKey = "MainWindow_Ribbon_Context_Reporting_Order_ToolTipHeader"
            };

            // Must run after SetReportingStateOrderCommand exists, since it writes to that
            // command. It runs again on language changes and on order or group switches.
            UpdateReportingCommandLabel();

            // Its handler switches Order to Project and every other state to Order.
            SetReportingStateProjectCommand = new ActionRibbonCommand(OnSetReportingStateProjectCommandExecute)
                { LabelTranslationKey = "MainWindow_Ribbon_Context_Reporting_Project" };

            ShowChangeMachineDialogCommand = new ActionRibbonCommand(OnShowChangeMachineDialogCommandExecute)
            {
                LabelTranslationKey = "ShowChangeMachineDialogCommand_Label",
                ScreenTipDescriptionTranslationKey = "ShowChangeMachineDialogCommand_Description",
                ScreenTipHeaderTranslationKey = "ShowChangeMachineDialogCommand_Header",
                ImageSourceLargeKey = "SelectMachine16",
                ImageSourceSmallKey = "SelectMachine16",
            };

            // The handler toggles the Kw shape tool window for PatternKw projects and the normal
            // shape tool window otherwise.
            ShowShapeConfigurationCommand = new ActionRibbonCommand(OnShowShapeConfigurationCommandExecute)
            {
                LabelTranslationKey = "PatternConfigurationToolWindow_Shape",
                ScreenTipDescriptionTranslationKey = "ToolWindowShapeConfigurationScreenTip",
                ImageSourceSmallKey = "ShapeConfiguration16",
                ImageSourceLargeKey = "ShapeConfiguration16"
            };

            // Enabled when the active document is a drawing view whose view model reports that it
            // can create a colour arrangement from the current selection.
            CreateCaFromSelectionCommand = new ActionRibbonCommand(OnCreateCaFromSelectionCommandExecute, OnCreateCaFromSelectionCommandCanExecute) {
                LabelTranslationKey = "CaSelectCreateViewsContextMenu",  
                ScreenTipDescriptionTranslationKey = "CaSelectCreateViewsContextMenuTooltip",
                ScreenTipHeaderTranslationKey = "CaSelectCreateViewsContextMenuTooltipHeader",
                ImageSourceSmallKey = "CreateCaFromSelection16" ,
                ImageSourceLargeKey = "CreateCaFromSelection16",
            };

            // Unlike the colour arrangement command, this one is only enabled when the drawing
            // view model is a DesignViewViewModel.
            CreateMaFromSelectionCommand = new ActionRibbonCommand(OnCreateMaFromSelectionCommandExecute, OnCreateMaFromSelectionCommandCanExecute) {
                LabelTranslationKey = "MaSelectCreateViewsContextMenu",
                ScreenTipDescriptionTranslationKey = "MaSelectCreateViewsContextMenuTooltip",
                ScreenTipHeaderTranslationKey = "MaSelectCreateViewsContextMenuTooltipHeader",
                ImageSourceSmallKey = "CreateMaFromSelection16",
                ImageSourceLargeKey = "CreateMaFromSelection16"
            };



            // Enabled only with a current pattern, a non-empty machine IP address and an existing
            // Sintral file. The handler needs all three to extract and send.
            SendPatternToMcCommand = new ActionRibbonCommand(OnSendPatternToMcCommandExecute, OnSendPatternToMcCommandCanExecute)
            {
                ImageSourceSmallKey = "SendPatternToMachine16",
                ImageSourceLargeKey = "SendPatternToMachine16",
                LabelTranslationKey = "MainWindowPattern_SendPatternToMachineCommand_Label",
                ScreenTipDescriptionTranslationKey = "MainWindowPattern_SendPatternToMachineCommand_Tooltip",
                ScreenTipHeaderTranslationKey = "MainWindowPattern_SendPatternToMachineCommand_TooltipTitle"
            };

            // Writes the whole pattern project as a configuration template file chosen in a save
            // dialog.
            ExportConfigurationTemplateCommand = new ActionRibbonCommand(OnExportConfigurationTemplateCommandExecute)
            {
                ImageSourceSmallKey = "ExportConfiguration16",
                ImageSourceLargeKey = "ExportConfiguration16",
                LabelTranslationKey = "MainWindow_Ribbon_ExportConfigurationTemplate_Label",
                ScreenTipDescriptionTranslationKey = "MainWindow_Ribbon_ExportConfigurationTemplate_ScreenTipDescription",
                ScreenTipHeaderTranslationKey = "MainWindow_Ribbon_ExportConfigurationTemplate_ScreenTipHeader"
            };

            // A template dialog first picks the setup items and the pattern, then a save dialog
            // picks the file.
            ExportSetupEditorTemplateCommand = new ActionRibbonCommand(OnExportSetupEditorTemplateCommandExecute)
            {
                ImageSourceSmallKey = "ExportSetup16",
                ImageSourceLargeKey = "ExportSetup16",
                LabelTranslationKey = "MainWindow_Ribbon_ExportSetupTemplate_Label",
                ScreenTipDescriptionTranslationKey = "MainWindow_Ribbon_ExportSetupTemplate_ScreenTipDescription",
                ScreenTipHeaderTranslationKey = "MainWindow_Ribbon_ExportSetupTemplate_ScreenTipHeader"
            };
            ShowTechnicalProcessingCommand = new ActionRibbonCommand<IToolWindowViewModel>(OnToggleToolWindowCommandExecute)
            {
                LabelTranslationKey = "ShowTechnicalProcessingControl",
                ScreenTipDescriptionTranslationKey = "ShowTechnicalProcessingControlTooltip",
                ImageSourceSmallKey = "StartProcessing16",
                ImageSourceLargeKey = "StartProcessing32"
            };

            // Restores the ribbon modes persisted in InterProcessData. This is done last because
            // the setters copy keys from the per-mode commands, which are still null before their
            // creation and would leave the main buttons unchanged. A stored zero technic mode
            // becomes TechnicProcessing.
            TechnicProcessingMode = (TechnicProcessingMode)ParentViewModel.InterProcessData.GetRibbonTechnicProcessingMode();
            CreateSintralMode = (CreateSintralMode)ParentViewModel.InterProcessData.GetRibbonCreateSintralMode();
        }

        #endregion Public Constructors

        #region Private Methods

        /// <summary>
        /// Returns true when a design view view model can be found for the active document. Design
        /// and Kw design windows supply it directly; a partly expanded window only does so if a
        /// design window for the same single pattern is still open. Example: a partly expanded view
        /// whose design window was closed yields false.
        /// </summary>
        private bool IsCurrentActiveDocumentPartlyExpandable(object obj)
        {
            if (ParentViewModel.CurrentActiveDocumentWindow is not (DocumentWindowDesignViewViewModel
                or DocumentWindowDesignKwViewViewModel
                or DocumentWindowPartlyExpandedViewViewModel))
            {
                return false;
            }

            DesignViewViewModel? designViewViewModel = null;

            switch (ParentViewModel.CurrentActiveDocumentWindow)
            {
                case DocumentWindowDesignViewViewModel documentWindowDesignViewViewModel:
                    designViewViewModel = documentWindowDesignViewViewModel.DesignViewViewModel;
                    break;
                case DocumentWindowDesignKwViewViewModel documentWindowDesignKwViewViewModel:
                    designViewViewModel = documentWindowDesignKwViewViewModel.DesignKwViewViewModel;
                    break;
                case DocumentWindowPartlyExpandedViewViewModel documentWindowPartlyExpandedViewViewModel:
                    // Interface references are compared by reference, so only the design window
                    // holding the very same pattern view model matches.
                    if (ParentViewModel.GetOpenDocumentWindowViewModels().OfType<DocumentWindowDesignViewViewModel>().FirstOrDefault(itm => itm.SinglePatternDataViewModel == documentWindowPartlyExpandedViewViewModel.SinglePatternDataViewModel) is { } baseViewViewModel)
                    {
                        designViewViewModel = baseViewViewModel.DesignViewViewModel;
                    }

                    break;
            }

            return designViewViewModel is not null;
        }

        #endregion Private Methods

        #region Public Properties

        /// <summary>
        /// Null when the parent is not a MainWindowPatternViewModelBase. Several handlers
        /// dereference it with the null-forgiving operator.
        /// </summary>
        public MainWindowPatternViewModelBase? MainWindowPatternViewModel => ParentViewModel as MainWindowPatternViewModelBase;

        public IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel.PatternProjectDataViewModel;
        /// <summary>
        /// Created in the constructor from the parent's project data. Cleanup and OnLanguageChanged
        /// forward to it.
        /// </summary>
        public PatternPropertiesViewModel PatternPropertiesViewModel { get; }

        public ActionRibbonCommand<IToolWindowViewModel> ShowTechnicalProcessingCommand { get; private set; }
        public ActionRibbonCommand ExportConfigurationTemplateCommand { get; }
        public ActionRibbonCommand ShowShapeConfigurationCommand { get; private set; }
        public ActionRibbonCommand CreateCaFromSelectionCommand { get; }
        public ActionRibbonCommand CreateMaFromSelectionCommand { get; }

        public ActionRibbonCommand CreatePatternReportCommand { get; }
        public ActionRibbonCommand CreateSintralFromTechnicCommand { get; }
        public ActionRibbonCommand<CreateSintralMode> CreateSintralFromTechnicAndSetModeCreateSintralCommand { get; }
        public ActionRibbonCommand<CreateSintralMode> CreateSintralFromTechnicAndSetModeCreateSintralAndSintralCheckCommand { get; }
        public ActionRibbonCommand<CreateSintralMode> CreateSintralFromTechnicAndSetModeCreateSintralAndSintralCheckAndExtractCommand { get; }
        public ActionRibbonCommand CreateSintralJacquardSetupFilesCommand { get; }
        public ActionRibbonCommand ExportSetupEditorTemplateCommand { get; private set; }
        public ActionRibbonCommand ImportSetupCommand { get; }
        public ActionRibbonCommand OpenAppSetupEditorCommand { get; }
        public ActionRibbonCommand OpenAppSintralCheckCommand { get; }
        public ActionRibbonCommand OpenAppSintralCheckEmptyCommand { get; }
        public ActionRibbonCommand OpenJacquardCodeCommand { get; }
        public ActionRibbonCommand OpenRasterViewJacquardCommand { get; }
        public ActionRibbonCommand OpenSintralCodeCommand { get; }
        public ActionRibbonCommand SendPatternToMcCommand { get; }
        public ActionRibbonCommand SetReportingStateCurrentViewCommand { get; }
        public ActionRibbonCommand SetReportingStateOrderCommand { get; }
        public ActionRibbonCommand SetReportingStateProjectCommand { get; }
        public ActionRibbonCommand ShowChangeMachineDialogCommand { get; }

        public ActionRibbonCommand ShowFabricView2ExpandedStateCommand { get; }

        public ActionRibbonCommand ShowTestFabricViewCommand { get; }

        public ActionRibbonCommand ShowFabricView2TechnicStateCommand { get; }




        public ActionRibbonCommand ShowFabricViewExpandedStateCommand { get; }
        public ActionRibbonCommand ShowFabricViewTechnicStateCommand { get; }
        public ActionRibbonCommand<IToolWindowViewModel> ShowMachineConfigurationCommand { get; }
        public ActionRibbonCommand<IToolWindowViewModel> ShowPatternConfigurationCommand { get; }
        public ActionRibbonCommand ShowRasterViewDesignStateCommand { get; }
        public ActionRibbonCommand ShowRasterViewTechnicStateCommand { get; }
        public ActionRibbonCommand ShowRootStateCommand { get; }
        public ActionRibbonCommand ShowStitchNotationViewTechnicStateCommand { get; }
        public ActionRibbonCommand ShowSymbolViewExpandedStateCommand { get; }
        public ActionRibbonCommand ShowSymbolViewPartlyExpandedStateCommand { get; }
        public ActionRibbonCommand<IToolWindowViewModel> ShowYarnCarrierCommand { get; }
        public ActionRibbonCommand ShowYcViewCommand { get; }
        public ActionRibbonCommand ShowYcViewQuickAccessCommand { get; }
        public ActionRibbonCommand StartCompleteWorkflowCommand { get; }
        public ActionRibbonCommand StartTechnicalProcessCommand { get; }
        public ActionRibbonCommand<TechnicProcessingMode> StartTechnicalProcessAndSetModeTechnicProcessingCommand { get; }
        public ActionRibbonCommand<TechnicProcessingMode> StartTechnicalProcessAndSetModeTechnicProcessingAndCreateSintralCommand { get; }
        public ActionRibbonCommand<TechnicProcessingMode> StartTechnicalProcessAndSetModeTechnicProcessingAndCreateSintralAndSintralCheckCommand { get; }
        public ActionRibbonCommand<TechnicProcessingMode> StartTechnicalProcessAndSetModeTechnicProcessingAndCreateSintralAndSintralCheckAndExtractCommand { get; }

        /// <summary>
        /// Selects which steps OnStartTechnicalProcessCommandExecute runs after technic. The value
        /// is compared with &gt;= there, so it relies on the numeric order of the enum members.
        /// </summary>
        public TechnicProcessingMode TechnicProcessingMode
        {
            get => technicProcessingMode;
            set
            {
                // The comparison uses the raw value before zero is mapped. Setting zero while the
                // mode is TechnicProcessing therefore passes, maps to the same value and raises
                // PropertyChanged again.
                if (value == technicProcessingMode)
                {
                    return;
                }

                // Zero is not a member of the enum.
                // OnStartTechnicalProcessAndSetModeCommandExecute treats it as a request for the
                // tool window; here it is stored as TechnicProcessing.
                if (value == default(TechnicProcessingMode))
                {
                    value = TechnicProcessingMode.TechnicProcessing;
                }


                technicProcessingMode = value;
                OnAutoPropertyChanged();

                ActionRibbonCommand<TechnicProcessingMode>? mode = null;

                // Picks the per-mode command for the new mode. An undefined value leaves mode
                // null, and the main button keeps its previous appearance.
                switch (technicProcessingMode)
                {
                    case TechnicProcessingMode.TechnicProcessing:
                        mode = StartTechnicalProcessAndSetModeTechnicProcessingCommand;
                        break;
                    case TechnicProcessingMode.TechnicProcessingAndCreateSintral:
                        mode = StartTechnicalProcessAndSetModeTechnicProcessingAndCreateSintralCommand;
                        break;
                    case TechnicProcessingMode.TechnicProcessingAndCreateSintralAndSintralCheck:
                        mode = StartTechnicalProcessAndSetModeTechnicProcessingAndCreateSintralAndSintralCheckCommand;
                        break;
                    case TechnicProcessingMode.TechnicProcessingAndCreateSintralAndSintralCheckAndExtract:
                        mode = StartTechnicalProcessAndSetModeTechnicProcessingAndCreateSintralAndSintralCheckAndExtractCommand;
                        break;
                }

                if (mode is not null)
                {
                    // Copies appearance only. The header key and hotkey already match, because the
                    // per-mode commands took them from this command in the constructor.
                    StartTechnicalProcessCommand.ImageSourceSmallKey = mode.ImageSourceSmallKey;
                    StartTechnicalProcessCommand.ImageSourceLargeKey = mode.ImageSourceLargeKey;
                    StartTechnicalProcessCommand.LabelTranslationKey = mode.LabelTranslationKey;
                    StartTechnicalProcessCommand.ScreenTipDescriptionTranslationKey = mode.ScreenTipDescriptionTranslationKey;
                }

            }
        }
        /// <summary>
        /// Selects the steps after Sintral creation in OnCreateSintralFromTechnicCommandExecute.
        /// There is no zero mapping, because zero is CreateSintral.
        /// </summary>
        public CreateSintralMode CreateSintralMode
        {
            get => createSintralMode;
            set
            {
                if (value == createSintralMode)
                {
                    return;
                }

                createSintralMode = value;
                OnAutoPropertyChanged();

                ActionRibbonCommand<CreateSintralMode>? mode = null;

                switch (createSintralMode)
                {
                    case CreateSintralMode.CreateSintral:
                        mode = CreateSintralFromTechnicAndSetModeCreateSintralCommand;
                        break;
                    case CreateSintralMode.CreateSintralAndSintralCheck:
                        mode = CreateSintralFromTechnicAndSetModeCreateSintralAndSintralCheckCommand;
                        break;
                    case CreateSintralMode.CreateSintralAndSintralCheckAndExtract:
                        mode = CreateSintralFromTechnicAndSetModeCreateSintralAndSintralCheckAndExtractCommand;
                        break;
                }

                // An undefined value leaves the main Sintral button as it was.
                if (mode is not null)
                {
                    CreateSintralFromTechnicCommand.ImageSourceSmallKey = mode.ImageSourceSmallKey;
                    CreateSintralFromTechnicCommand.ImageSourceLargeKey = mode.ImageSourceLargeKey;
                    CreateSintralFromTechnicCommand.LabelTranslationKey = mode.LabelTranslationKey;
                    CreateSintralFromTechnicCommand.ScreenTipDescriptionTranslationKey = mode.ScreenTipDescriptionTranslationKey;
                }
            }
        }

        #endregion Public Properties

        /// <summary>
        /// The reporting label is stored as translated text rather than as a key, so it must be
        /// rebuilt when the language changes. The base class handles the remaining commands
        /// afterwards.
        /// </summary>
        public override void OnLanguageChanged()
        {
            PatternPropertiesViewModel.ChangeLanguage();
            UpdateReportingCommandLabel();
            base.OnLanguageChanged();
        }

        public void CloseAllYarnCarrierViews()
        {
            // Iterates over a ToList snapshot, so entries may be removed from the dictionary
            // during the loop without breaking the enumeration.
            foreach (KeyValuePair<IOrderDataViewModel, YarnCarrierDefinitionViewModel> yarnCarrierDefinitionViewModelKvp in MainWindowPatternViewModel.YarnCarrierDefinitionViewModels.ToList())
            {
                yarnCarrierDefinitionViewModelKvp.Value.CleanupYarnCarrierDefinitionState();
                yarnCarrierDefinitionViewModelKvp.Value.CloseYcViews();
            }
        }

        public override void Cleanup()
        {
            // The Changed handler is attached to at most the current pattern. Detaching from every
            // pattern covers whichever one holds it, and removing a handler that is not attached
            // has no effect.
            foreach (ISinglePatternDataViewModel singlePatternDataCollectionViewModel in PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection)
            {
                singlePatternDataCollectionViewModel.Changed -= OnCurrentSinglePatternDataViewModelChanged;
            }

            PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollectionChanged -= OnPatternCollectionChanged;
            PatternPropertiesViewModel.Cleanup();
            base.Cleanup();
        }


        /// <summary>
        /// Wires the ribbon to the pattern management tool window. It must be called once the order
        /// tool window exists; the cast throws InvalidCastException if it is of another type.
        /// </summary>
        internal void InitSinglePatternManagement()
        {
            PatternManagementViewModel patternMgtViewModel = ((ToolWindowOrderViewModel)MainWindowPatternViewModel.ToolWindowOrderViewModel).ToolWindowContentViewModel;
            PatternManagementViewModel = patternMgtViewModel;
            SinglePatternManagementViewModel = patternMgtViewModel.SinglePatternManagementViewModel;
            SinglePatternGroupManagementViewModel = patternMgtViewModel.SinglePatternGroupManagementViewModel;
            // Bindings to the management view models were made against null! placeholders, so they
            // are notified explicitly.
            OnPropertyChanged(() => SinglePatternGroupManagementViewModel);
            OnPropertyChanged(() => SinglePatternManagementViewModel);
            PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternChanged += OnCurrentSinglePatternChanged;
            // The selection event does not fire for a pattern that was already current. Its
            // Changed event is therefore hooked here so that form-border changes are seen from the
            // start.
            if (PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel is not null)
            {
                PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel.Changed += OnCurrentSinglePatternDataViewModelChanged;
            }
            OnPropertyChanged(() => SelectedSinglePatternDataViewModel);
        }

        /// <summary>
        /// Asks for a target file and exports the project as a configuration template. A cancelled
        /// dialog exports nothing.
        /// </summary>
        private void OnExportConfigurationTemplateCommandExecute()
        {
            IUserTemplates userTemplates = DependencyInjectionFactory.GetInstance<IUserTemplates>();
            IInterProcessData interProcessData = InterProcessData;
            CommonSaveFileDialog commonSaveFileDialog = new()
            {
                EnsurePathExists = true,
                EnsureValidNames = true,
                Filters = { new CommonFileDialogFilter(TranslationManager.Translation["ConfigurationTemplateExtension_Label"].ToString(), "*.ctpl") },
                AlwaysAppendDefaultExtension = true,
                InitialDirectory = interProcessData.GetLastDirectoryForMachineConfigurations()
            };
            if (commonSaveFileDialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
            {
                return;
            }

            string fileName = commonSaveFileDialog.FileName;
            // Appends the extension only when the name lacks it anywhere. Example: "Knit" becomes
            // "Knit.ctpl", while "Knit.ctpl" stays unchanged.
            if (!fileName.Contains(".ctpl"))
            {
                fileName += ".ctpl";
            }
            // The previous override cursor is kept so that the wait cursor is replaced by it, not
            // by the default, after the export.
            Cursor oldOverrideCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            userTemplates.ExportConfigurationTemplate(ParentViewModel.PatternProjectDataViewModel.PatternProjectData, fileName);
            Mouse.OverrideCursor = oldOverrideCursor;
        }

        /// <summary>
        /// Only form border colour and form mark changes matter here. They alter the labels of the
        /// form border and form mark commands that the base class updates.
        /// </summary>
        private void OnCurrentSinglePatternDataViewModelChanged(object? sender, EventArgs<SinglePatternProperties> e)
        {
            SinglePatternProperties singlePatternProperties = e.Argument;

            if (singlePatternProperties == SinglePatternProperties.FormBorderColorAndFormMarksChanged)
            {
                UpdateLabelFormBorderAndFormMarkCommands();
            }
        }

        private void OnPatternCollectionChanged(object? sender, EventArgs<PatternCollectionProperties> e)
        {
            PatternCollectionProperties patternCollectionProperties = e.Argument;
            // Only the orders and groups switches change which label UpdateReportingCommandLabel
            // picks; other collection changes are ignored.
            switch (patternCollectionProperties)
            {
                case PatternCollectionProperties.IsWorkingWithGroups:
                case PatternCollectionProperties.IsWorkingWithOrders:
                    UpdateReportingCommandLabel();
                    break;
            }
        }

        /// <summary>
        /// Lets the user choose setup items and a pattern, then a target file, and exports a setup
        /// template. The target folder is remembered per project kind. Cancelling either dialog
        /// aborts.
        /// </summary>
        private void OnExportSetupEditorTemplateCommandExecute()
        {
            IUserTemplates userTemplates = DependencyInjectionFactory.GetInstance<IUserTemplates>();
            IInterProcessData interProcessData = InterProcessData;
            IExportTemplateDialog dlg = DependencyInjectionFactory.GetInstance<IExportTemplateDialog>();
            dlg.Init(ParentViewModel.PatternProjectDataViewModel);
            dlg.DoModal(Application.Current.MainWindow);

            if (dlg.ExitState == DialogExitState.Cancel)
            {
                return;
            }


            // Items and pattern are read from the dialog after it closed with a non-cancel result.
            // The chosen pattern's SinglePattern is what the export receives.
            List<SetupTemplateItem> setupTemplateItemToExport = dlg.GetSetupTemplateItemsToExport();
            ISinglePatternDataViewModel singlePatternDataViewModelToExport = dlg.SinglePatternDataViewModel;

            CommonSaveFileDialog commonSaveFileDialog = new()
            {
                EnsurePathExists = true,
                EnsureValidNames = true,
                Filters = { new CommonFileDialogFilter(TranslationManager.Translation["SetupTemplateExtension_Label"].ToString(), "*.tpl") },
                AlwaysAppendDefaultExtension = true
            };


            // Kw projects and other projects keep separate last template folders, so the dialog
            // opens where the same kind was last saved.
            commonSaveFileDialog.InitialDirectory = ParentViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw
                ? interProcessData.GetLastDirectoryForKwTemplates()
                : interProcessData.GetLastDirectoryForTemplates();

            if (commonSaveFileDialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
            {
                return;
            }

            string fileName = commonSaveFileDialog.FileName;
            // Same extension rule as the configuration export. Example: "Setup" is saved as
            // "Setup.tpl".
            if (!fileName.Contains(".tpl"))
            {
                fileName += ".tpl";
            }
            Cursor oldOverrideCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;

            // GetDirectoryName returns null for a root path. In that case the last folder is left
            // unchanged instead of storing null.
            string? directoryName = global::System.IO.Path.GetDirectoryName(fileName);

            if (ParentViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw)
            {
                if (directoryName != null)
                {
                    interProcessData.SetLastDirectoryForKwTemplates(directoryName);
                }
            }
            else
            {
                if (directoryName != null)
                {
                    interProcessData.SetLastDirectoryForTemplates(directoryName);
                }
            }

            userTemplates.ExportSetupDataTemplate(ParentViewModel.PatternProjectDataViewModel.PatternProjectData, setupTemplateItemToExport.ToArray(), fileName, singlePatternDataViewModelToExport.SinglePattern);
            Mouse.OverrideCursor = oldOverrideCursor;
        }

        /// <summary>
        /// Builds the label of SetReportingStateOrderCommand from the collection's working mode.
        /// Example: groups without orders gives the translated "RegionManagement_Column_Group" text
        /// and the group screen tips; neither mode gives the pattern text and tips.
        /// </summary>
        private void UpdateReportingCommandLabel()
        {
            // Guards against a project without a pattern collection, which the later property
            // reads would otherwise dereference.
            if (PatternProjectDataViewModel.PatternCollectionViewModel is null)
            {
                return;
            }

            // The order label is the default. The first branch only refreshes the order screen-tip
            // keys, so that switching back from groups or patterns restores them.
            string label = TranslationManager.Translation["MainWindow_Ribbon_Context_Reporting_Order"].ToString();
            if (PatternProjectDataViewModel.PatternCollectionViewModel.IsWorkingWithOrders)
            {
                SetReportingStateOrderCommand.ScreenTipDescriptionTranslationKey = "MainWindow_Ribbon_Context_Reporting_Order_ToolTipContent";
                SetReportingStateOrderCommand.ScreenTipHeaderTranslationKey = "MainWindow_Ribbon_Context_Reporting_Order_ToolTipHeader";
            }
            else if (!PatternProjectDataViewModel.PatternCollectionViewModel.IsWorkingWithOrders && PatternProjectDataViewModel.PatternCollectionViewModel.IsWorkingWithGroups)
            {
                label = TranslationManager.Translation["RegionManagement_Column_Group"].ToString();
                SetReportingStateOrderCommand.ScreenTipDescriptionTranslationKey = "MainWindow_Ribbon_Context_Reporting_Group_ToolTipContent";
                SetReportingStateOrderCommand.ScreenTipHeaderTranslationKey = "MainWindow_Ribbon_Context_Reporting_Group_ToolTipHeader";
            }
            else if (!PatternProjectDataViewModel.PatternCollectionViewModel.IsWorkingWithOrders && !PatternProjectDataViewModel.PatternCollectionViewModel.IsWorkingWithGroups)
            {
                label = TranslationManager.Translation["RegionManagement_Column_Pattern"].ToString();
                SetReportingStateOrderCommand.ScreenTipDescriptionTranslationKey = "MainWindow_Ribbon_Context_Reporting_Pattern_ToolTipContent";
                SetReportingStateOrderCommand.ScreenTipHeaderTranslationKey = "MainWindow_Ribbon_Context_Reporting_Pattern_ToolTipHeader";
            }

            SetReportingStateOrderCommand.Label = label;
        }

        /// <summary>
        /// PatternKw projects have their own shape configuration tool window. Each call toggles the
        /// matching one open or closed.
        /// </summary>
        private void OnShowShapeConfigurationCommandExecute()
        {
            if (PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw)
            {
                ParentViewModel.ToolWindowShapeKwConfigurationViewModel.Toggle();
            }
            else
            {
                ParentViewModel.ToolWindowShapeConfigurationViewModel.Toggle();
            }
        }

        private void OnImportSetupCommandExecute()
        {
            // The service receives the current selection as it is. The command's can-execute check
            // keeps it non-null when invoked from the ribbon.
            DependencyInjectionFactory.GetInstance<IApplicationService>().SinglePatternService.ImportSetup(SelectedSinglePatternDataViewModel);
        }

        private bool OnOpenAppSetupEditorCommandCanExecute(object obj)
        {
            return SelectedSinglePatternDataViewModel is not null && SelectedSinglePatternDataViewModel.KnitProgramDataViewModel.IsSetupFileExist;
        }

        private void OnOpenAppSetupEditorCommandExecute()
        {
            // Runs OpenSetup on a task-pool task, so the ribbon handler returns without waiting
            // for the editor.
            Task.Factory.StartNew(() => ApplicationService.SinglePatternService.OpenSetup(SelectedSinglePatternDataViewModel!));
        }

        private bool OnOpenAppSintralCheckCommandCanExecute(object obj)
        {
            return SelectedSinglePatternDataViewModel is not null && SelectedSinglePatternDataViewModel.KnitProgramDataViewModel.IsSintralFileExist;
        }

        private void OnOpenAppSintralCheckCommandExecute()
        {
            // The returned task is not awaited, so the handler returns at once. The technic
            // pipeline awaits the same call instead.
            ApplicationService.TechnicService.StartSintralCheck(SelectedSinglePatternDataViewModel, false);
        }

        private void OnOpenAppSintralCheckEmptyCommandExecute()
        {
            // Passing null starts the Sintral check without a pattern.
            ApplicationService.TechnicService.StartSintralCheck(null, false);
        }

        private bool OnOpenJacquardCodeCommandCanExecute(object obj)
        {
            return SelectedSinglePatternDataViewModel is not null && SelectedSinglePatternDataViewModel.KnitProgramDataViewModel.IsJacquardFileExist;
        }

        private void OnOpenJacquardCodeCommandExecute()
        {
            // OpenJacquardCodeCommand and OpenRasterViewJacquardCommand end in the same service
            // call.
            ApplicationService.SinglePatternService.OpenJacquard(SelectedSinglePatternDataViewModel!);
        }

        private bool OnOpenRasterViewJacquardCommandCanExecute(object obj)
        {
            return SelectedSinglePatternDataViewModel is not null && SelectedSinglePatternDataViewModel.KnitProgramDataViewModel.IsJacquardFileExist;
        }

        private void OnOpenRasterViewJacquardCommandExecute()
        {
            ApplicationService.SinglePatternService.OpenJacquard(SelectedSinglePatternDataViewModel!);
        }

        private bool OnOpenSintralCodeCommandCanExecute(object obj)
        {
            return SelectedSinglePatternDataViewModel is not null && SelectedSinglePatternDataViewModel.KnitProgramDataViewModel.IsSintralFileExist;
        }

        private void OnOpenSintralCodeCommandExecute()
        {
            ApplicationService.SinglePatternService.OpenSintral(SelectedSinglePatternDataViewModel!);
        }

        /// <summary>
        /// The IP address read here is the one OnSendPatternToMcCommandExecute passes to the
        /// machine, so an empty address disables the command.
        /// </summary>
        private bool OnSendPatternToMcCommandCanExecute(object obj)
        {
            return SelectedSinglePatternDataViewModel is not null
                && !string.IsNullOrEmpty(PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.Online.IpAddr)
                && SelectedSinglePatternDataViewModel.KnitProgramDataViewModel.IsSintralFileExist;
        }

        private bool OnShowFabricView2ExpandedStateCommandCanExecute(object obj)
            => HasSelectedSinglePattern(obj);
        /// <summary>
        /// Opens FabricView2 for the expanded state. It builds a progress process, registers the
        /// expanded state inside a progress step to obtain an update token, then opens the view
        /// with that token.
        /// </summary>
        private void OnShowFabricView2ExpandedStateCommandExecute()
        {
            if (isStartedExpanding)
            {
                return;
            }

            Process processOpenView = GetOpenFabricViewExpandedProcess();

            IProcessProgressBarDialog dlgProcessProgressBar = ApplicationService.DialogContainerService.ProcessProgressBarDialogService.OpenDialog();
            dlgProcessProgressBar.Init(processOpenView);

            // The pattern and its view model are taken before any work, so the view opens for the
            // pattern that was current when the command ran.
            ISinglePatternData singlePattern = SelectedSinglePatternDataViewModel!.SinglePattern;
            ISinglePatternDataViewModel singlePatternDataViewModel = SelectedSinglePatternDataViewModel;
            // The progress dialog is shown only when no FabricView2 exists yet for this expanded
            // state. A second view of the same state opens without it.
            bool hasViews = ApplicationService.ViewManagerService.GetAllFabric2Views(singlePattern.ExpandedState).Any();

            if (!hasViews)
            {
                dlgProcessProgressBar.DoModal(Application.Current.MainWindow);
            }

            IUpdateExpandedStateRegisterToken? token = null;
            // Runs inside StartProgress under the InitAndReadData sub-process. It blocks on the
            // registration task and stores its result in the captured token.
            Action toDo = () =>
            {
                IUpdateExpandedStateService service = DependencyInjectionFactory.GetInstance<IUpdateExpandedStateService>();
                isStartedExpanding = true;
                var task = service.RegisterExpandedState(singlePattern);
                task.Wait();
                token = task.Result;
            };

            ApplicationService.ProcessProgressBarService.StartProgress(ProcessName.OpenFabricViewExpandedProcess, SubProcesses_OpenFabricView.InitAndReadData, toDo);
            // The view opens only when the action produced a token. The flag is cleared in either
            // case, after any view has been opened.
            if (token is not null)
            {
                ApplicationService.ViewManagerService.OpenView(new OpenFabricView2ExpandedStateParameter
                {
                    StateData = singlePattern.ExpandedState,
                    SinglePatternDataViewModel = singlePatternDataViewModel,
                    UpdateExpandedStateRegisterToken = token
                });
            }

            isStartedExpanding = false;
        }

        private bool OnShowFabricView2TechnicStateCommandCanExecute(object obj)
                   => HasSelectedSinglePatternTechnicState(obj);

        private void OnShowFabricView2TechnicStateCommandExecute()
        {
            ApplicationService.ViewManagerService.OpenView(new OpenFabricView2TechnicStateParameter
            {
                StateData = SelectedSinglePatternDataViewModel!.TechnicState!,
                SinglePatternDataViewModel = SelectedSinglePatternDataViewModel
            });
        }



        /// <summary>
        /// Older fabric view path. It awaits the registration directly, without a progress dialog,
        /// and opens the view with the returned token.
        /// </summary>
        private async void OnShowFabricViewExpandedStateCommandExecute()
        {
            if (isStartedExpanding)
            {
                return;
            }

            ISinglePatternData singlePattern = SelectedSinglePatternDataViewModel!.SinglePattern;
            
            IUpdateExpandedStateService service = DependencyInjectionFactory.GetInstance<IUpdateExpandedStateService>();
            // Set before the await, so repeated clicks during registration are ignored by the
            // check above.
            isStartedExpanding = true;
            IUpdateExpandedStateRegisterToken token = await service.RegisterExpandedState(singlePattern);
            ApplicationService.ViewManagerService.OpenView(new OpenFabricViewExpandedStateParameter
            {
                StateData = singlePattern.ExpandedState,
                UpdateExpandedStateRegisterToken = token
            });
            isStartedExpanding = false;
        }

        private void OnShowFabricViewTechnicStateCommandExecute()
        {
            // The state is dereferenced with the null-forgiving operator. The command's
            // can-execute handler only enables it when a technic state exists.
            ApplicationService.ViewManagerService.OpenView(new OpenFabricViewTechnicStateParameter()
            {
                StateData = SelectedSinglePatternDataViewModel!.TechnicState!
            });
        }

        private void OnShowRasterViewDesignStateCommandExecute()
        {
            // Needed because ShowRasterViewDesignStateCommand has no can-execute handler and may
            // run without a current pattern.
            if (SelectedSinglePatternDataViewModel is not null)
            {
                ISinglePatternData singlePattern = SelectedSinglePatternDataViewModel.SinglePattern;
                ApplicationService.ViewManagerService.OpenView(new OpenRasterViewSinglePatternDesignViewParameter
                {
                    SinglePatternDataViewModel = SelectedSinglePatternDataViewModel,
                    StateData = singlePattern.DesignState
                });
            }
        }

        private void OnShowRasterViewTechnicStateCommandExecute()
        {
            ISinglePatternData singlePattern = SelectedSinglePatternDataViewModel!.SinglePattern;
            // Returns quietly when technic has not been run for the pattern. The can-execute
            // handler normally prevents this case.
            if (singlePattern.TechnicState == null)
            { 
                return;
            }
          
            ApplicationService.ViewManagerService.OpenView(new OpenRasterViewSinglePatternTechnicViewParameter
            {
                SinglePatternDataViewModel = SelectedSinglePatternDataViewModel,
                StateData = singlePattern.TechnicState
            });
        }

        private void OnShowStitchNotationViewTechnicStateCommandExecute()
        {
            ApplicationService.ViewManagerService.OpenView(new OpenStitchNotationViewTechnicStateParameter
            {
                StateData = SelectedSinglePatternDataViewModel!.TechnicState!
            });
        }

        /// <summary>
        /// Registers the expanded state for the current pattern and opens an expanded symbol raster
        /// view bound to the returned update token.
        /// </summary>
        private async void OnShowSymbolViewExpandedStateCommandExecute()
        {
            if (isStartedExpanding)
            {
                return;
            }


            ISinglePatternData singlePatternToShow = SelectedSinglePatternDataViewModel!.SinglePattern;
            ISinglePatternDataViewModel singlePatternDataViewModel = SelectedSinglePatternDataViewModel;

            IUpdateExpandedStateService service = DependencyInjectionFactory.GetInstance<IUpdateExpandedStateService>();
            isStartedExpanding = true;
            IUpdateExpandedStateRegisterToken token = await service.RegisterExpandedState(singlePatternToShow);

            // Registration can complete without an expanded state. The flag is cleared here as
            // well, or every later expanding command would be blocked.
            if (singlePatternToShow.ExpandedState is null)
            {
                isStartedExpanding = false;
                return;
            }

            ApplicationService.ViewManagerService.OpenView(new OpenRasterViewSinglePatternExpandedViewParameter
            {
                StateData = singlePatternToShow.ExpandedState,
                SinglePatternDataViewModel = singlePatternDataViewModel,
                UpdateExpandedStateRegisterToken = token
            });
            isStartedExpanding = false;
        }

        /// <summary>
        /// Expands only part of the design state: the selected rows if any, otherwise the rows
        /// visible in the design view. The result opens as a partly expanded view tied to the
        /// expander service.
        /// </summary>
        private async void OnShowSymbolViewPartlyExpandedStateCommandExecute()
        {

            if (ParentViewModel.CurrentActiveDocumentWindow is not (DocumentWindowDesignViewViewModel
                    or DocumentWindowDesignKwViewViewModel
                    or DocumentWindowPartlyExpandedViewViewModel))
            {
                return;
            }

            DesignViewViewModel? designViewViewModel = null;


            // Design and Kw design windows give their own view model. For a partly expanded
            // window, the design window of the same pattern is looked up in the switch below.
            if (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDesignViewViewModel documentWindowDesignViewViewModel)
            {
                designViewViewModel = documentWindowDesignViewViewModel.DesignViewViewModel;
            }

            if (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDesignKwViewViewModel documentWindowDesignKwViewViewModel)
            {
                designViewViewModel = documentWindowDesignKwViewViewModel.DesignKwViewViewModel;
            }


            switch (ParentViewModel.CurrentActiveDocumentWindow)
            {
                case DocumentWindowPartlyExpandedViewViewModel documentWindowPartlyExpandedViewViewModel:
                    if (ParentViewModel.GetOpenDocumentWindowViewModels().OfType<DocumentWindowDesignViewViewModel>().FirstOrDefault(itm => itm.SinglePatternDataViewModel == documentWindowPartlyExpandedViewViewModel.SinglePatternDataViewModel) is { } baseViewViewModel)
                    {
                        designViewViewModel = baseViewViewModel.DesignViewViewModel;
                    }

                    break;
            }


            // Reached when a partly expanded window has no open design window for its pattern.
            // Nothing is expanded then.
            if (designViewViewModel is null)
            {
                return;
            }

            ISinglePatternDataViewModel singlePatternDataViewModel = designViewViewModel.SinglePatternDataViewModel;
            ISinglePatternData singlePatternData = designViewViewModel.SinglePatternDataViewModel.SinglePattern;



            // A new service instance per call. The opened view keeps it as its
            // PartialExpanderService.
            IPartialExpanderService partialExpanderService = DependencyInjectionFactory.GetInstance<IPartialExpanderService>();

            //check Selection for patterning
            if (designViewViewModel.DesignStateData.Rows.Any(row => row.IsRowSelected))
            {
                // Any selected row switches to selection mode. The visible range is then ignored.
                await partialExpanderService.StartServiceBySelection(singlePatternData.DesignState);
            }
            else
            {
                //calculate top row Id
                int topRowView = (int)(designViewViewModel.VerticalOffsetNdArea / designViewViewModel.ZoomValue);

                // Index 0 is the bottom row. Example: offset 200 at zoom 10 gives topRowView 20;
                // with 100 rows topIndex is 79. A viewport of 300 at zoom 10 gives 30 rows, so
                // bottomIndex is 49.
                int topIndex = designViewViewModel.DesignStateData.NrOfRows - topRowView - 1;

                int viewHeight = (int)(designViewViewModel.ViewportHeightNdArea / designViewViewModel.ZoomValue);

                int bottomIndex = topIndex - viewHeight;
                // Clamped so that a viewport taller than the remaining rows starts at the bottom
                // row instead of a negative index.
                if (bottomIndex < 0) { bottomIndex = 0; }

                // rowIdTop is read at bottomIndex and rowIdBottom at topIndex. With the example
                // above, they come from rows 49 and 79.
                uint rowIdTop = designViewViewModel.DesignStateData.GetRowByIndex(bottomIndex).RowId;
                uint rowIdBottom = designViewViewModel.DesignStateData.GetRowByIndex(topIndex).RowId;

                await partialExpanderService.StartServiceByRange(singlePatternData.DesignState, rowIdTop, rowIdBottom);

            }

            // A null expanded state after the service run means nothing was expanded, so no view
            // is opened.
            if (partialExpanderService.ExpandedState is null)
            {
                return;
            }

            OpenRasterViewSinglePatternPartlyExpandedViewParameter openViewParameter = new()
            {
                SinglePatternDataViewModel = singlePatternDataViewModel,
                PartialExpanderService = partialExpanderService,
                StateData = partialExpanderService.ExpandedState,
            };

            ApplicationService.ViewManagerService.OpenView(openViewParameter);
        }

        private void OnShowTestFabricViewCommandExecute()
        {
            // Accepts exactly one existing file with the ".ga_test" extension. Cancelling opens
            // nothing.
            CommonOpenFileDialog commonOpenFileDialog = new()
            {
                EnsureFileExists = true,
                EnsurePathExists = true,
                EnsureValidNames = true,
                Multiselect = false,
                Filters = { new CommonFileDialogFilter(".ga_test", ".ga_test") }
            };
            if (commonOpenFileDialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
            {
                return;
            }

            ApplicationService.ViewManagerService.OpenView(new OpenTestFabricViewParameter(commonOpenFileDialog.FileName));
        }

        private bool OnShowYcView_CanExecute(object obj)
        {
            // Passes null because HasSelectedSinglePattern ignores its argument. Technic
            // processing blocks the Yc view.
            return HasSelectedSinglePattern(null) && !isTechnicalProcessingRunning;
        }



        /// <summary>
        /// Opens the Yc view for the current pattern's order. An existing recolor slim state or
        /// definition view model is reused; otherwise the state is computed in a progress dialog
        /// and a new definition view model is registered for the order.
        /// </summary>
        private void OnShowYcViewCommand_Executed()
        {
            ISinglePatternDataViewModel singlePattern = SelectedSinglePatternDataViewModel!;
            // A recolor slim state on the order means the areas were already computed. The view
            // opens on it without recalculation.
            if (singlePattern.OrderDataViewModel.RecolorSlimState != null)
            {
                ApplicationService.ViewManagerService.OpenView(new OpenYarnCarrierViewParameter()
                {
                    OrderDataViewModel = singlePattern.OrderDataViewModel,
                    StateData = singlePattern.OrderDataViewModel.RecolorSlimState
                });

                return;
            }

            // An order that already has a definition view model is only reopened. This keeps the
            // Add further down from meeting a duplicate key.
            if (MainWindowPatternViewModel!.YarnCarrierDefinitionViewModels.ContainsKey(singlePattern.OrderDataViewModel))
            {
                ApplicationService.ViewManagerService.OpenView(new OpenYarnCarrierViewParameter()
                {
                    OrderDataViewModel = singlePattern.OrderDataViewModel,
                    StateData = singlePattern.OrderDataViewModel.RecolorSlimState
                });

                return;
            }

            IUpdateRecolorSlimStateService service = DependencyInjectionFactory.GetInstance<IUpdateRecolorSlimStateService>();
            // Starts as true and is cleared only when the task yields a state, so a null task or
            // null result both count as an error.
            bool isFatalErrorInDesignState = true;
            IProgressBarDialog dlgProgress = DependencyInjectionFactory.GetInstance<IProgressBarDialog>();
            dlgProgress.Title = "Calculating YcAreas...";
            dlgProgress.ToDo = () =>
            {
                Task<IRecolorSlimStateData?>? task = service.CreateRecolorSlimState(singlePattern.OrderDataViewModel.OrderData);
                if (task is not null)
                {
                    // Blocks inside the progress dialog's action until the recolor slim state is
                    // created. The result is read afterwards.
                    task.Wait();
                    if (task.Result is not null)
                    {
                        // Copies the service's evidence messages onto the new state before the
                        // transaction client update.
                        task.Result.EvidenceMessages = service.Messages.Select(evidenceMessage => evidenceMessage.Data).ToArray();
                        task.Result.UpdateTransactionClient();
                        isFatalErrorInDesignState = false;
                    }
                    else
                    {
                        // On a null result the service is cleaned up here. The error path below
                        // also removes the order's recolor slim state.
                        service.Cleanup();
                    }
                }
            };
            dlgProgress.DoModal(Application.Current.MainWindow);
            dlgProgress.Cleanup();

            // The async operation flag of the parent is cleared after the dialog, on success and
            // on error alike.
            ParentViewModel.IsAsyncOperationActive = false;
            if (isFatalErrorInDesignState)
            {
                PhxMessageBox.Show("Error during calculation.", MessageBoxButton.OK, MessageBoxImage.Error);
                singlePattern.OrderDataViewModel.OrderData.RemoveRecolorSlimState();
                return;
            }

            // Global drawing attributes and the selected yarn-carrier elements are reset before
            // the new definition view model is created.
            GlobalStatus.DrawingAttributes.Clear();
            GlobalStatus.TableDrawingAttributes.Clear();
            GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = Phx.Components.Business.IDrawingAttribute.TableSpecificDrawingAttribute.None;
            YarnCarrierDefinitionViewModel.ClearYarnCarrierSelectedElements();
            IRecolorSlimStateViewModel? recolorSlimStateViewModel = singlePattern.OrderDataViewModel.RecolorSlimStateViewModel;

            YarnCarrierDefinitionViewModel yarnCarrierDefinitionViewModel = new(MainWindowPatternViewModel!, recolorSlimStateViewModel, service);
            // Keyed by the order view model, so the next call for the same order takes the reuse
            // branch above.
            MainWindowPatternViewModel.YarnCarrierDefinitionViewModels.Add(singlePattern.OrderDataViewModel, yarnCarrierDefinitionViewModel);
            MainWindowPatternViewModel.CurrentYarnCarrierDefinitionViewModel = yarnCarrierDefinitionViewModel;
            // OpenView's result is linked back to the definition view model only when it is a Yc
            // view document window.
            if (ApplicationService.ViewManagerService.OpenView(new OpenYarnCarrierViewParameter()
            {
                OrderDataViewModel = singlePattern.OrderDataViewModel,
                StateData = singlePattern.OrderDataViewModel.RecolorSlimState
            }) is DocumentWindowYcViewViewModel documentWindowYcViewViewModel)
            {
                yarnCarrierDefinitionViewModel.DocumentWindowYarnCarrierViewViewModel = documentWindowYcViewViewModel;
            }

            // Layout settings are loaded after the document window link, whether or not the link
            // was made.
            yarnCarrierDefinitionViewModel.LoadLayoutSettings();
        }


        private bool OnStartTechnicAndSintralAllSinglePatternsCommandCanExecute(object obj)
        {
            IToolWindowTechnicalProcessingViewModel toolWindowTechnicalProcessingViewModel = ApplicationService.ToolWindowManagerService.ToolWindowTechnicalProcessingViewModel;
            return !(isTechnicalProcessingRunning || toolWindowTechnicalProcessingViewModel.IsOpen);
        }

        /// <summary>
        /// Closes every open view of each pattern's expanded state, then runs the modal sequence
        /// dialog for the whole collection. Patterns without an expanded state are skipped.
        /// </summary>
        private void OnStartTechnicAndSintralAllSinglePatternsCommandExecute()
        {
            //close all
            foreach (ISinglePatternDataViewModel singlePatternDataViewModel in PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection)
            {
                if (singlePatternDataViewModel.ExpandedState is not null)
                {
                    ApplicationService.ViewManagerService.CloseAllActiveViews(singlePatternDataViewModel.ExpandedState);
                }
            }

            ICreateSintralSequenceAllDialog dlgToUse =
                DependencyInjectionFactory.GetInstance<ICreateSintralSequenceAllDialog>();
            dlgToUse.Init(PatternProjectDataViewModel.PatternCollectionViewModel);
            dlgToUse.DoModal(Application.Current.MainWindow);
            dlgToUse.Cleanup();
        }

        /// <summary>
        /// Describes the three progress sub-steps for opening FabricView2.
        /// OnShowFabricView2ExpandedStateCommandExecute hands it to the progress dialog and reports
        /// the InitAndReadData step through StartProgress.
        /// </summary>
        private Process GetOpenFabricViewExpandedProcess()
        {
            Process processOpenView = new(ProcessName.OpenFabricViewExpandedProcess)
            {
                DisplayName = TranslationManager.Translation["OpenFabricView_ProgressBar_OpenFabricViewProcess"].ToString(),

                SubProcesses = new List<SubProcess>(3)
                {
                    new SubProcess(SubProcesses_OpenFabricView.InitAndReadData)
                    {
                        DisplayName = TranslationManager.Translation["OpenFabricView_ProgressBar_ExpandProcess"].ToString()
                    },
                    new SubProcess(SubProcesses_OpenFabricView.StartDisplay)
                    {
                        DisplayName = TranslationManager.Translation["OpenFabricView_ProgressBar_InitAndReadDataProcess"].ToString()
                    },
                    new SubProcess(SubProcesses_OpenFabricView.CheckNds)
                    {
                        DisplayName = TranslationManager.Translation["OpenFabricView_ProgressBar_StartDisplayProcess"].ToString()
                    }
                }
            };

            return processOpenView;
        }

        /// <summary>
        /// The argument is ignored. Several commands use this as their can-execute handler, and it
        /// returns true whenever the collection has a current pattern.
        /// </summary>
        private bool HasSelectedSinglePattern(object? obj)
        {
            return SelectedSinglePatternDataViewModel is not null;
        }

        /// <summary>
        /// False both without a current pattern and when the current pattern has no technic state.
        /// </summary>
        private bool HasSelectedSinglePatternTechnicState(object? obj)
        {
            return SelectedSinglePatternDataViewModel?.TechnicState is not null;
        }

        private bool OnCreateCaFromSelectionCommandCanExecute(object obj)
        {
            // The property pattern also requires a non-null drawing view model before asking
            // whether a colour arrangement can be created.
            return (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase { DrawingViewViewModelBase: { } drawingViewViewModelBase } &&
                    drawingViewViewModelBase.CanCreateColorArrangementFromSelection());
        }

        private void OnCreateCaFromSelectionCommandExecute()
        {
            // The var pattern matches even when the drawing view model is null, hence the
            // null-conditional call.
            if (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase { DrawingViewViewModelBase: var drawingViewViewModelBase })
            {
                drawingViewViewModelBase?.CreateColorArrangementFromSelection(true, true);
            }
        }

        private bool OnCreateMaFromSelectionCommandCanExecute(object obj)
        {
            // Restricted to a DesignViewViewModel. Other drawing views cannot create a module
            // arrangement here.
            return (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase { DrawingViewViewModelBase: DesignViewViewModel drawingViewViewModelBase } && drawingViewViewModelBase.CanCreateModuleArrangementFromSelection());
        }

        private bool OnCreateSintralJacquardSetupFilesCommandCanExecute(object obj)
        {
            // Same condition as the Sintral code and Sintral check commands: a current pattern
            // whose knit program has a Sintral file.
            return SelectedSinglePatternDataViewModel is not null && SelectedSinglePatternDataViewModel.KnitProgramDataViewModel.IsSintralFileExist;
        }

        private void OnCreateSintralJacquardSetupFilesCommandExecute()
        {
            ApplicationService.SinglePatternService.ExportMachineData(SelectedSinglePatternDataViewModel);
        }

        /// <summary>
        /// Runs the report item dialog, then a preview dialog for the chosen items based on the
        /// Pattern_Report.repx model. Cancelling the first dialog skips the preview.
        /// </summary>
        private void CreateStatisticPatternReport()
        {
            IPatternReportDialog dlgReportItems = DependencyInjectionFactory.GetInstance<IPatternReportDialog>();
            dlgReportItems.Init(PatternProjectDataViewModel,
                string.Empty, _ => true);
            dlgReportItems.DoModal(Application.Current.MainWindow);
            // Read before the exit state is tested. It is only passed on when the dialog was not
            // cancelled.
            SelectedPatternReportItems selectedItems = dlgReportItems.SelectedItems;
            if (dlgReportItems.ExitState == DialogExitState.Cancel)
            {
                return;
            }

            IPatternReportPreviewDialog dlgPreview = DependencyInjectionFactory.GetInstance<IPatternReportPreviewDialog>();
            // Built by string concatenation, so ReportDirectory must end with a directory
            // separator for the path to resolve.
            string reportModelFileName = ApplicationSettings.Directories.ReportDirectory + "Pattern_Report.repx";
            dlgPreview.Init(ParentViewModel.PatternProjectDataViewModel, reportModelFileName, selectedItems);
            dlgPreview.DoModal(Application.Current.MainWindow);
            dlgPreview.Cleanup();
        }

        /// <summary>
        /// Reads the isTechnicalProcessingRunning flag, so all technic start commands are disabled
        /// while a run is in progress.
        /// </summary>
        private bool OnStartTechnicalProcessCommandCanExecute(object obj)
        {
            return !isTechnicalProcessingRunning && SelectedSinglePatternDataViewModel is not null;
        }

        /// <summary>
        /// Runs technic for the current pattern, then the extra steps chosen by
        /// TechnicProcessingMode, and finally saves according to InterProcessData settings.
        /// Confirmations for a user-modified technic state or an open Yc view may abort before
        /// technic starts.
        /// </summary>
        private async void OnStartTechnicalProcessCommandExecute()
        {
            // Ctrl with the Flag18 right, or a zero mode, shows the technical processing tool
            // window instead of running technic.
            if (TechnicProcessingMode == default(TechnicProcessingMode)
                || (Keyboard.Modifiers == ModifierKeys.Control && AccessSecurity.IsRightGranted(SecurityRights.Flag18)))
            {
                ApplicationService.ToolWindowManagerService.ToolWindowTechnicalProcessingViewModel.Show();
                return;
            }

            // A technic state edited by hand would be replaced by the new run, so the user must
            // confirm with Yes.
            if (SelectedSinglePatternDataViewModel!.TechnicStateViewModel is not null &&
                SelectedSinglePatternDataViewModel.TechnicStateViewModel.IsModifiedByUser)
            {
                string messageBoxCaptionTranslationKey = "MainWindow_StartTechnicProcessingWithModifiedTechnicState_MessageBox_Caption";
                string messageBoxContentTranslationKey = "MainWindow_StartTechnicProcessingWithModifiedTechnicState_MessageBox_Content";
                string caption = TranslationManager
                    .Translation[messageBoxCaptionTranslationKey].ToString();
                if (PhxMessageBox.Show(TranslationManager
                    .Translation[messageBoxContentTranslationKey].ToString(), caption, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    return;
                }
            }


            // These checks apply only when the order's Yc view is open and both the recolor slim
            // state and its view model exist.
            if (SelectedSinglePatternDataViewModel.OrderDataViewModel.IsYcViewOpen && SelectedSinglePatternDataViewModel.OrderDataViewModel.RecolorSlimState != null && SelectedSinglePatternDataViewModel.OrderDataViewModel.RecolorSlimStateViewModel != null)
            {
                IRecolorSlimStateViewModel recolorSlimStateViewModel = SelectedSinglePatternDataViewModel.OrderDataViewModel.RecolorSlimStateViewModel;
                // An out-of-date Yc view stops the run after a warning. There is no option to
                // continue.
                if (recolorSlimStateViewModel.IsOutOfDate)
                {
                    string messageBoxCaptionTranslationKey = "MainWindow_StartTechnicProcessingWithAsyncYcView_MessageBox_Caption";
                    string messageBoxContentTranslationKey = "MainWindow_StartTechnicProcessingWithAsyncYcView_MessageBox_Content";
                    string caption = TranslationManager.Translation[messageBoxCaptionTranslationKey].ToString();
                    PhxMessageBox.Show(TranslationManager.Translation[messageBoxContentTranslationKey].ToString(), caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (recolorSlimStateViewModel.RecolorSlimState.IsModified && true /* other version: recolorSlimStateViewModel.StateInformation != RecolorSlimStateInformation.PatternIsProcessing (no such state information here) */)
                {
                    string messageBoxCaptionTranslationKey = "MainWindow_StartTechnicProcessingWithOpenYcView_MessageBox_Caption";
                    string messageBoxContentTranslationKey = "MainWindow_StartTechnicProcessingWithOpenYcView_MessageBox_Content";
                    string caption = TranslationManager.Translation[messageBoxCaptionTranslationKey].ToString();
                    if (PhxMessageBox.Show(TranslationManager.Translation[messageBoxContentTranslationKey].ToString(), caption, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        return;
                    }

                    //Apply or cancel YCView
                    YarnCarrierDefinitionViewModel ycViewModel = MainWindowPatternViewModel!.YarnCarrierDefinitionViewModels[SelectedSinglePatternDataViewModel.OrderDataViewModel];
                    // Pending Yc changes are applied when the apply command allows it, otherwise
                    // they are cancelled. Technic then runs on a consistent order state.
                    if (ycViewModel.ApplyYcViewCommand.CanExecute(null))
                    {
                        ycViewModel.ApplyYcViewCommand.Execute();
                    }
                    else
                    {
                        ycViewModel.CancelYarnCarrierDefinitionViewCommand.Execute();
                    }
                }
            }

            //Creating Technic(A), creating Sintral(B), testing with SintralCheck(C) and extract Jacquard(D) are separated steps.
            //TechnicProcessingMode.TechnicProcessing: A
            //TechnicProcessingMode.TechnicProcessingAndCreateSintral: A+B
            //TechnicProcessingMode.TechnicProcessingAndCreateSintralAndSintralCheck: A+B+C
            //TechnicProcessingMode.TechnicProcessingAndCreateSintralAndSintralCheckAndExtract: A+B+C+D
            bool isCreateSintralSucceed = true;
            // Each step is enabled by a >= comparison on the enum order. Example:
            // TechnicProcessingAndCreateSintralAndSintralCheck (3) gives Sintral creation (3 >= 2)
            // and check (3 >= 3) but no extract (3 >= 4).
            bool executeCreateSintral = TechnicProcessingMode >= TechnicProcessingMode.TechnicProcessingAndCreateSintral;
            bool executeSintralCheck = TechnicProcessingMode >= TechnicProcessingMode.TechnicProcessingAndCreateSintralAndSintralCheck;
            bool executeExtract = TechnicProcessingMode >= TechnicProcessingMode.TechnicProcessingAndCreateSintralAndSintralCheckAndExtract;


            // Set around the synchronous modal technic run so that can-execute handlers disable
            // the technic, Sintral and Yc commands meanwhile.
            isTechnicalProcessingRunning = true;
            bool isTechnicError = StartTechnicForSinglePattern(this.SelectedSinglePatternDataViewModel, true);
            isTechnicalProcessingRunning = false;

            if (SelectedSinglePatternDataViewModel.TechnicStateViewModel is not null)
            {
                // The & with the negated IsError keeps the flag true only when the dialog ended
                // with OK and the technic state reports no error. A missing technic view model
                // forces false.
                isTechnicError = isTechnicError & !SelectedSinglePatternDataViewModel.TechnicStateViewModel.IsError;
            }
            else
            {
                isTechnicError = false;
            }

            //Processing of technic had errors or was cancled
            if (!isTechnicError)
            {
                // The flag is true only on success, so this return skips Sintral, check, extract
                // and save after a failed or cancelled run.
                return;
            }

            if (executeCreateSintral)
            {
                isCreateSintralSucceed = CreateSintralFromTechnicState(SelectedSinglePatternDataViewModel);
            }

            // Check and extract need a successful Sintral creation. When creation was not
            // requested, isCreateSintralSucceed stays true and does not block them.
            if (executeSintralCheck && isCreateSintralSucceed)
            {
                await ApplicationService.TechnicService.StartSintralCheck(SelectedSinglePatternDataViewModel, false);
            }

            if (executeExtract && isCreateSintralSucceed)
            {
                ApplicationService.SinglePatternService.ExportMachineData(SelectedSinglePatternDataViewModel);
            }

            bool saveAfterTechnic = InterProcessData.GetSaveAfterTechnic();
            bool saveAfterSintral = InterProcessData.GetSaveAfterSintral();

            if (isCreateSintralSucceed)
            {
                // Example: mode TechnicProcessing with saveAfterTechnic off and saveAfterSintral
                // on does not save, because no Sintral was created.
                if (saveAfterTechnic || (saveAfterSintral && executeCreateSintral))
                {
                    SaveCommand.Execute();
                }
            }
        }

        /// <summary>
        /// Creates Sintral from the pattern's technic state inside a modal progress dialog and
        /// returns true only when the service reports Success. On failure it opens the technic view
        /// and publishes a warning message box.
        /// </summary>
        private bool CreateSintralFromTechnicState(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            if (singlePatternDataViewModel.TechnicState is null)
            {
                return false;
            }
            
            // Captured before the modal dialog so focus can be returned to it afterwards.
            Window? currentActiveWindow = GetCurrentWindow();
            bool isCreateSintralSucceed = false;

            IProgressBarDialog dlgProgress = DependencyInjectionFactory.GetInstance<IProgressBarDialog>();

            Action toDo = () =>
            {
                Task<AsynchronousResult> task = ApplicationService.TechnicService.BeginCreateSintral(singlePatternDataViewModel, false);
                // The action blocks on the creation task until it finishes. The result is read
                // synchronously afterwards.
                task.Wait();
                AsynchronousResult result = task.Result;

                isCreateSintralSucceed = result == AsynchronousResult.Success;

                if (result != AsynchronousResult.Success)
                {
                    OpenRasterViewSinglePatternTechnicViewParameter openRasterViewSinglePatternTechnicViewParameter = new()
                    {
                        SinglePatternDataViewModel = singlePatternDataViewModel,
                        StateData = singlePatternDataViewModel.TechnicState!
                    };
                    
                    // The technic view must be opened on the UI thread. When the action runs
                    // elsewhere, the call is marshalled through the UI dispatcher and waits for
                    // completion.
                    if (ApplicationSettings.UIDispatcher == null || ApplicationSettings.UIDispatcher.CheckAccess())
                    {
                        this.ApplicationService.ViewManagerService.OpenOrActivateTechnicView(openRasterViewSinglePatternTechnicViewParameter);
                    }
                    else
                    {
                        ApplicationSettings.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            this.ApplicationService.ViewManagerService.OpenOrActivateTechnicView(openRasterViewSinglePatternTechnicViewParameter);
                        }));
                    }
                    
                    // The warning goes through the event aggregator rather than a direct message
                    // box, with "CreateSintralFromTechnicState" as its identifier.
                    EventAggregator.Publish(new MessageBoxMessage()
                    {
                        Title = TranslationManager.Translation["Error"].ToString(),
                        Text = TranslationManager.Translation["MainWindow_MessageBoxMessage_TextGenerateSintralFailed"].ToString(),
                        Image = MessageBoxMessageImage.Warning
                    }, false, "CreateSintralFromTechnicState");
                }
            };

            dlgProgress.ToDo = toDo;
            dlgProgress.DoModal(Application.Current.MainWindow);
            dlgProgress.Cleanup();

            if (currentActiveWindow != null)
            {
                currentActiveWindow.Focus();  
            }

            // Clears the modified flag of the current selection's knit program after the dialog,
            // whatever the creation result.
            SelectedSinglePatternDataViewModel.KnitProgram.IsKnitProgramModified = false;

            return isCreateSintralSucceed;
        }

        /// <summary>
        /// Remembers where open technic views were centred, runs the modal technic process dialog,
        /// and on OK opens or activates a technic view at the first remembered position. Expanded
        /// and technic views are reactivated in every case, and the return value is true only for
        /// an OK exit.
        /// </summary>
        private bool StartTechnicForSinglePattern(ISinglePatternDataViewModel singlePatternDataViewModel, bool createNewViews)
        {
            // Save Position of open technicState raster views
            List<(OpenViewParameterBase openViewParameter, Position<ushort> centeredVisibleStateDataPositionIndex)> technicRasterViewOpenViewParameterAndCenteredVisibleStateDataPositionIndexList = PrepareSystemForTechnicProcess(singlePatternDataViewModel);


            // Create, init and show the technic process dialog
            ITechnicProcessDialog dlgProgress = DependencyInjectionFactory.GetInstance<ITechnicProcessDialog>();
            // The dialog carries out the whole technic process for the pattern. Its exit state is
            // the only success signal used here.
            dlgProgress.Init(singlePatternDataViewModel);
            dlgProgress.DoModal(Application.Current.MainWindow);
            dlgProgress.Cleanup();

            bool isSucceed = dlgProgress.ExitState == DialogExitState.OK;

            // Open or activate technic raster views
            if (isSucceed)
            {
                if (createNewViews)
                {
                    OpenRasterViewSinglePatternTechnicViewParameter openRasterViewSinglePatternTechnicViewParameter = new()
                    {
                        SinglePatternDataViewModel = singlePatternDataViewModel,
                        StateData = singlePatternDataViewModel.TechnicState!
                    };

                    if (technicRasterViewOpenViewParameterAndCenteredVisibleStateDataPositionIndexList.Any())
                    {
                        // Only the first saved centre is used as the offset. Positions of further
                        // technic views are not restored.
                        openRasterViewSinglePatternTechnicViewParameter.Offset = technicRasterViewOpenViewParameterAndCenteredVisibleStateDataPositionIndexList.FirstOrDefault().Item2;
                    }

                    this.ApplicationService.ViewManagerService.OpenOrActivateTechnicView(openRasterViewSinglePatternTechnicViewParameter);
                }
            }

            // Runs whether or not the dialog succeeded, so views suspended for the run are
            // reactivated after a cancellation too.
            this.ApplicationService.ViewManagerService.ReactivateExpandedViews(singlePatternDataViewModel.SinglePattern);
            this.ApplicationService.ViewManagerService.ReactivateTechnicViews(singlePatternDataViewModel.SinglePattern);

            return isSucceed;
        }



        /// <summary>
        /// Collects, for each initialized technic view of the pattern, its open-view parameter and
        /// the state position at the centre of its visible area. The technic state must be non-null
        /// when this is called.
        /// </summary>
        private List<(OpenViewParameterBase openViewParameter, Position<ushort> centeredVisibleStateDataPositionIndex)> PrepareSystemForTechnicProcess(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            List<DocumentWindowTechnicViewViewModel> technicRasterViewList = ParentViewModel.ViewManagerService.GetAllViews(singlePatternDataViewModel.TechnicState!).OfType<DocumentWindowTechnicViewViewModel>().ToList();

            List<(OpenViewParameterBase openViewParameter, Position<ushort> centeredVisibleStateDataPositionIndex)> technicRasterViewOpenViewParameterAndCenteredVisibleStateDataPositionIndexList = new();
            foreach (DocumentWindowTechnicViewViewModel technicRasterView in technicRasterViewList)
            {
                // Views that are not yet initialized, or have no drawing view model, have no
                // meaningful visible centre and are skipped.
                if (technicRasterView.IsViewInitialized)
                {

                    if (technicRasterView.DrawingViewViewModelBase is {} drawingViewViewModelBase)
                    {
                        Position<int> centeredVisibleStateDataPositionIndex = drawingViewViewModelBase.GetCenteredVisibleStateDataPositionIndex();
                        // The int coordinates are converted to ushort to fit the Offset type of
                        // the open-view parameter.
                        technicRasterViewOpenViewParameterAndCenteredVisibleStateDataPositionIndexList.Add((technicRasterView.OpenViewParameter, new Position<ushort>((ushort)centeredVisibleStateDataPositionIndex.X, (ushort)centeredVisibleStateDataPositionIndex.Y)));
                    }
                }
            }

            return technicRasterViewOpenViewParameterAndCenteredVisibleStateDataPositionIndexList;
        }



        /// <summary>
        /// Sintral needs an existing technic state without error and no technic run in progress. A
        /// null pattern gives false through the null-conditional access.
        /// </summary>
        private bool CanCreateSintral(ISinglePatternDataViewModel? singlePatternDataViewModel)
        {
            return singlePatternDataViewModel?.TechnicState is not null &&
                   !isTechnicalProcessingRunning && !singlePatternDataViewModel.TechnicState.IsError;
        }

        private bool OnCreateSintralFromTechnicCommandCanExecute(object obj)
        {
            return CanCreateSintral(SelectedSinglePatternDataViewModel);
        }

        /// <summary>
        /// Creates Sintral for the current pattern, then runs check and extract according to
        /// CreateSintralMode, and saves if InterProcessData asks for saving after Sintral. Every
        /// follow-up step requires successful creation.
        /// </summary>
        private async void OnCreateSintralFromTechnicCommandExecute()
        {
            if (SelectedSinglePatternDataViewModel!.TechnicState is null)
            {
                return;
            }

            bool isCreateSintralSucceed = CreateSintralFromTechnicState(SelectedSinglePatternDataViewModel);
            // Example: CreateSintralAndSintralCheck (1) runs the check (1 >= 1) but not the
            // extract (1 >= 2).
            bool executeSintralCheck = CreateSintralMode >= CreateSintralMode.CreateSintralAndSintralCheck;
            bool executeExtract = CreateSintralMode >= CreateSintralMode.CreateSintralAndSintralCheckAndExtract;

            if (isCreateSintralSucceed && executeSintralCheck)
            {
                await ApplicationService.TechnicService.StartSintralCheck(SelectedSinglePatternDataViewModel, false);
            }

            if (isCreateSintralSucceed && executeExtract)
            {
                ApplicationService.SinglePatternService.ExportMachineData(SelectedSinglePatternDataViewModel);
            }

            // The InterProcessData accessor of BindingBase is reached through a cast of the
            // parent, as in the mode setters' persistence calls.
            bool saveAfterSintral = ((BindingBase)ParentViewModel).InterProcessData.GetSaveAfterSintral();

            if (isCreateSintralSucceed && saveAfterSintral)
            {
                SaveCommand.Execute();
            }

           
        }

        private bool OnCreateSintralFromTechnicAndSetModeCommandCanExecute(CreateSintralMode mode)
        {
            // The mode is passed as the object argument, which CanCreateSintral never reads.
            return OnCreateSintralFromTechnicCommandCanExecute(mode);
        }

        /// <summary>
        /// Updates the ribbon mode, persists it for the next session, then runs the normal Sintral
        /// command with that mode.
        /// </summary>
        private void OnCreateSintralFromTechnicAndSetModeCommandExecute(CreateSintralMode newCreateSintralMode)
        {
            CreateSintralMode = newCreateSintralMode;
            ((BindingBase)ParentViewModel).InterProcessData.SetRibbonCreateSintralMode((int)newCreateSintralMode);
            OnCreateSintralFromTechnicCommandExecute();
        }

        private bool OnStartTechnicalProcessAndSetModeCommandCanExecute(TechnicProcessingMode obj)
        {
            // Zero stands for the tool-window entry and needs only the Flag18 right. Every defined
            // mode uses the normal technic start condition.
            switch (obj)
            {
                case default(TechnicProcessingMode):
                {
                    return AccessSecurity.IsRightGranted(SecurityRights.Flag18);
                }

                default:
                {
                    return OnStartTechnicalProcessCommandCanExecute(obj);
                }
            }
        }

        /// <summary>
        /// The setter stores zero as TechnicProcessing, while InterProcessData receives the raw
        /// value. A zero parameter then shows the tool window instead of starting technic.
        /// </summary>
        private void OnStartTechnicalProcessAndSetModeCommandExecute(TechnicProcessingMode newTechnicProcessingMode)
        {
            TechnicProcessingMode = newTechnicProcessingMode;
            ((BindingBase)ParentViewModel).InterProcessData.SetRibbonTechnicProcessingMode((int)newTechnicProcessingMode);
            if (newTechnicProcessingMode == default(TechnicProcessingMode))
            {
                ApplicationService.ToolWindowManagerService.ToolWindowTechnicalProcessingViewModel.Show();
                return;
            }

            OnStartTechnicalProcessCommandExecute();
        }

        private void OnCreateMaFromSelectionCommandExecute()
        {
            // The property pattern filters out non-design drawing views, matching the can-execute
            // check.
            if (ParentViewModel.CurrentActiveDocumentWindow is
                DocumentWindowDrawingViewViewModelBase
                {
                    DrawingViewViewModelBase: DesignViewViewModel drawingViewViewModelBase
                })
            {
                drawingViewViewModelBase.CreateModuleArrangementFromSelection(true, true, true);
            }
        }

        private void OnCreatePatternReportCommandExecute()
        {
            CreateStatisticPatternReport();
        }

        /// <summary>
        /// Opens the workflow selection dialog with either all patterns or the patterns chosen last
        /// time preselected, and remembers the new choice afterwards.
        /// </summary>
        private void OnStartCompleteWorkflowCommandExecute()
        {
            if (PatternProjectDataViewModel.PatternCollectionViewModel is null)
            {
                // Thrown as ArgumentException when the project has no pattern collection. No
                // dialog is shown then.
                throw new ArgumentException("No PatternCollection for complete workflow dialog");
            }

            ICompleteWorkflowSinglePatternSelectionDialog dlgToUse = DependencyInjectionFactory.GetInstance<ICompleteWorkflowSinglePatternSelectionDialog>();
            dlgToUse.Init(PatternProjectDataViewModel, TranslationManager.Translation["StartCompleteWorkflowCommand"].ToString(), _ => true);




            // Only the very first run preselects all patterns. An empty remembered list leaves the
            // dialog's own initial selection.
            if (lastSelectedSinglePatternForTechnic == null)
            {
                dlgToUse.SelectedSinglePatternDataViewModels = PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection;
            }

            if (lastSelectedSinglePatternForTechnic is not null && lastSelectedSinglePatternForTechnic.Any())
            {
                List<ISinglePatternDataViewModel> childs = new();
                foreach (Key16 childId in lastSelectedSinglePatternForTechnic)
                {
                    // Keys whose pattern no longer exists in the collection are skipped, so
                    // deleted patterns drop out of the preselection.
                    if (PatternProjectDataViewModel.PatternCollectionViewModel.GetSinglePatternViewModel(childId) is { } child)
                    {
                        childs.Add(child);
                    }
                }

                dlgToUse.SelectedSinglePatternDataViewModels = childs;
            }

            dlgToUse.DoModal(Application.Current.MainWindow, true);

            // Kept as a LINQ projection over the dialog's selection, so the keys are computed when
            // the next run enumerates them.
            lastSelectedSinglePatternForTechnic = dlgToUse.SelectedSinglePatternDataViewModels.Select(itm => itm.Key);


            dlgToUse.Cleanup();
        }

        /// <summary>
        /// Extracts the machine file of the current pattern into the temp directory, then sends it
        /// to the machine's IP address and number from the machine data.
        /// </summary>
        private void OnSendPatternToMcCommandExecute()
        {
            string fileName = ApplicationService.SinglePatternService.GetMachineDataExportName(SelectedSinglePatternDataViewModel, true);
            // Plain concatenation, so TempDirectory must end with a directory separator.
            fileName = ApplicationSettings.Directories.TempDirectory + fileName;

            ISintralExtract sintralExtract = DependencyInjectionFactory.GetInstance<ISintralExtract>();
            sintralExtract.ExtractMcFile(SelectedSinglePatternDataViewModel!.SinglePattern, fileName);

            string ipAddress = PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.Online.IpAddr;
            int selan = (int)PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.Online.SelanNumber;
            ApplicationService.SendPatternToMachine(fileName, ipAddress, selan, false, false);
        }

        private void OnSetReportingStateCurrentViewCommandExecute()
        {
            PatternProjectDataViewModel.StatusViewModel.ReportingState = ReportingState.CurrentView;
        }

        private void OnSetReportingStateOrderCommandExecute()
        {
            // Project becomes Order; any other state, including CurrentView, becomes Project.
            PatternProjectDataViewModel.StatusViewModel.ReportingState = PatternProjectDataViewModel.StatusViewModel.ReportingState == ReportingState.Project ? ReportingState.Order : ReportingState.Project;
        }

        private void OnSetReportingStateProjectCommandExecute()
        {
            // Order becomes Project; any other state, including CurrentView, becomes Order.
            PatternProjectDataViewModel.StatusViewModel.ReportingState = PatternProjectDataViewModel.StatusViewModel.ReportingState == ReportingState.Order ? ReportingState.Project : ReportingState.Order;
        }

        private void OnShowChangeMachineDialogCommandExecute()
        {
            ApplicationService.SinglePatternService.OpenChangeMachineDialog(ParentViewModel.PatternProjectDataViewModel);
        }

        /// <summary>
        /// Refreshes bindings for the new selection, moves the Changed subscription to it, and
        /// updates the form border and form mark command state. When the selection becomes null,
        /// earlier subscriptions stay.
        /// </summary>
        private void OnCurrentSinglePatternChanged(object? sender, EventArgs<ISinglePatternDataViewModel?> e)
        {
            OnPropertyChanged(() => SelectedSinglePatternDataViewModel);


            if (SelectedSinglePatternDataViewModel is not null)
            {
                foreach (ISinglePatternDataViewModel singlePatternDataViewModel in PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection)
                {
                    // Removing from every pattern first guarantees the handler is attached only
                    // once, even if the same pattern is selected again.
                    singlePatternDataViewModel.Changed -= OnCurrentSinglePatternDataViewModelChanged;
                }
                SelectedSinglePatternDataViewModel.Changed += OnCurrentSinglePatternDataViewModelChanged;
            }
            OnPropertyChanged(() => IsToolWindowFormBorderColorOpen);
            OnPropertyChanged(() => IsToolWindowFormMarksOpen);
            UpdateLabelFormBorderAndFormMarkCommands();
        }

        /// <summary>
        /// Reads the collection's current pattern directly, so it is null whenever the collection
        /// has none.
        /// </summary>
        public ISinglePatternDataViewModel? SelectedSinglePatternDataViewModel
        {
            get => PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel;
            // Makes the value current and opens its design raster view. The value is dereferenced
            // for its design state, so callers must pass a non-null pattern.
            set
            {
                PatternProjectDataViewModel.PatternCollectionViewModel.SetCurrentSinglePattern(value);
                ApplicationService.ViewManagerService.OpenView(new OpenRasterViewSinglePatternDesignViewParameter
                {
                    SinglePatternDataViewModel = value,
                    StateData = value!.DesignState
                });
                OnAutoPropertyChanged();
                OnPropertyChanged(() => IsToolWindowFormBorderColorOpen);
                OnPropertyChanged(() => IsToolWindowFormMarksOpen);
                UpdateLabelFormBorderAndFormMarkCommands();
            }
        }

        #region Properties
        /// <summary>
        /// Initialized with null! and assigned in InitSinglePatternManagement, which must run
        /// before these three are read.
        /// </summary>
        public SinglePatternManagementViewModel SinglePatternManagementViewModel { get; private set; } = null!;
        public SinglePatternGroupManagementViewModel SinglePatternGroupManagementViewModel { get; private set; } = null!;
        public PatternManagementViewModel PatternManagementViewModel { get; private set; } = null!;
        /// <summary>
        /// Settable from outside; nothing in this view model assigns or reads it.
        /// </summary>
        public OrderManagementLauncherControl OrderManagementLauncherControl { get; set; } = null!;
        #endregion Properties

        public ActionRibbonCommand StartTechnicAndSintralAllSinglePatternsCommand { get; }
    }

    /// <summary>
    /// Ordered so that each step includes all earlier ones, which the &gt;= comparisons rely on.
    /// Zero is not defined and serves as the tool-window request.
    /// </summary>
    public enum TechnicProcessingMode
    {
        TechnicProcessing = 0x01,
        TechnicProcessingAndCreateSintral = 0x02,
        TechnicProcessingAndCreateSintralAndSintralCheck = 0x03,
        TechnicProcessingAndCreateSintralAndSintralCheckAndExtract = 0x04
    }

    /// <summary>
    /// Starts at zero, so the default field value is CreateSintral. The same &gt;= ordering decides
    /// check and extract.
    /// </summary>
    public enum CreateSintralMode
    {
        CreateSintral = 0x00,
        CreateSintralAndSintralCheck = 0x01,
        CreateSintralAndSintralCheckAndExtract = 0x02
    }
}
