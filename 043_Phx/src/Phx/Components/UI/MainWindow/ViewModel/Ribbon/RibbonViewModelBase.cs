using Microsoft.CodeAnalysis.Scripting;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.BusinessProcess.PatternDatabaseManagement.DocumentWindows;
using Phx.Components.Interfaces.BusinessProcess;
using Phx.Components.Interfaces.ViewModelData.PatternElementCollection;
using Phx.Components.Interfaces.ViewModelData.PatternProject.Pattern;
using Phx.Components.Interfaces.ViewModelData.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.Interfaces.ViewModelData.PatternProject.Sequence.ControlSequence.Programming;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Configuration;
using Phx.Components.UI.ApplicationService.Factories;
using Phx.Components.UI.ApplicationService.FileSystem;
using Phx.Components.UI.ApplicationService.Scripting;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.FileSystem;
using Phx.Components.UI.MainWindow.Service.DocumentWindow.RasterView;
using Phx.Components.UI.MainWindow.View.Resources;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.RasterViews.Utilities;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.Selection.ViewModels;
using Phx.Components.UI.StringHelpers;
using Phx.Components.UI.Theme;
using Phx.Components.UI.TranslationMemory;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.DocumentWindow;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Dalranix.Cps.Scripting;
using System;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Cps.Scripting;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon
{
    /// <summary>
    /// Represents the base view-model for the ribbon view-models.
    /// </summary>
    public abstract partial class RibbonViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Holds the scripting host used by this ribbon view-model.
        /// </summary>
        private ScriptingHostStub cpsScript;
        /// <summary>
        /// Keeps the Roslyn script state, so that later script runs can continue from the variables
        /// and imports of earlier ones.
        /// </summary>
        private ScriptState<object> scriptState;
        /// <summary>
        /// Identifier of the layout currently selected in the ribbon.
        /// </summary>
        private Guid selectedLayout;
        private bool isDevelopmentTabSelected;
        /// <summary>
        /// Name of the tab that was active last, kept so that it can be told apart from the tab
        /// selected now.
        /// </summary>
        private string lastActiveTab;
        private bool isContextualTabDrawingOptionSelected;
        private bool isContextualTabDrawingOptionAvailable;
        private bool isContextualTabShapeEditorAvailable;
        private bool isContextualTabYcViewAvailable;
        private bool isContextualTabYcViewSelected;
        private bool isContextualTabShapeEditorSelected;
        private bool isDrawingToolsTabSelected;
        private bool isViewTabSelected;
        private bool isSelectionTabSelected;
        /// <summary>
        /// Backing state for whether all line shape tables are open.
        /// </summary>
        private bool areAllLineShapeTablesOpen;

        /// <summary>
        /// Used to check how many GDI objects are instantiated
        /// </summary>
        [DllImport("User32")]
        private static extern int GetGuiResources(IntPtr hProcess, int uiFlags);

        #region properties

        // ApplicationService and ParentViewModel are declared by the other pieces of this class.

        internal async void OnConsoleProcessCommand(object sender, EventArgs<string> commandParameter)
        {
        }

        #endregion

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to change the colors of all yarn carriers.
        /// </summary>
        public ActionRibbonCommand ChangeYarnCarrierColorsCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to copy.
        /// </summary>
        public ActionRibbonCommand CopyCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to cut.
        /// </summary>
        public ActionRibbonCommand CutCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to start the database explorer.
        /// </summary>
        public ActionRibbonCommand DatabaseExplorerCommand { get; private set; }

        /// <summary>
        /// Gets or sets the <see cref="ActionRibbonCommand"/> to delete the selection.
        /// </summary>
        public ActionRibbonCommand DeleteSelectionCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to deselect all objects.
        /// </summary>
        public ActionRibbonCommand DeselectAllCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to deselect all objects which are selected in modules.
        /// </summary>
        public ActionRibbonCommand DeselectPartlySelectedModulesCommand { get; private set; }

        /// <summary>
        /// Gets or sets the drawing option popup.
        /// </summary>
        public DrawingOptionsPopup DrawingOptionsPopup { get; set; }
        /// <summary>
        /// Gets or sets the stepping preset options popup.
        /// </summary>
        public SteppingPresetOptionsPopup SteppingPresetOptionsPopup { get; set; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to toggle the echo mode of the drawing tool.
        /// </summary>
        public ICommand DrawingToolEchoModeCommand => GlobalStatus.DrawingToolEchoModeCommand;

        /// <summary>
        /// Gets the <see cref="ICommand"/> to only draw while an object is selected.
        /// </summary>
        public ICommand DrawingWithSelectionModeCommand => GlobalStatus.DrawingWithSelectionModeCommand;

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to exit the application.
        /// </summary>
        public ActionRibbonCommand ExitCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to extend the selection to the selected column.
        /// </summary>
        public ActionRibbonCommand ExtendSelectionToColumnCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to extend the selection to the selected row.
        /// </summary>
        public ActionRibbonCommand ExtendSelectionToRowCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to import a Dxf.
        /// </summary>
        public ActionRibbonCommand ImportDxfCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to import an existing image.
        /// </summary>
        public ActionRibbonCommand ImportImageCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to import a new shape.
        /// </summary>
        public ActionRibbonCommand ImportShapeCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to import a setup editor template.
        /// </summary>
        public ActionRibbonCommand ImportSetupEditorTemplateCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to insert the selection.
        /// </summary>
        public ActionRibbonCommand InsertSelectionCommand { get; private set; }

        /// <summary>
        /// Gets or sets the <see cref="ActionRibbonCommand"/> to open the border popup.
        /// </summary>
        public ActionRibbonCommand OpenBorderPopupButtonCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to invert the selection.
        /// </summary>
        public ActionRibbonCommand InvertSelectionCommand { get; private set; }

        /// <summary>
        /// is true if the current user is involved in the project.
        /// Needed to remove possibility of saving statistics and test identifier.
        /// </summary>
        public bool IsInvolvedUser
        {
            // Evaluated on every read from the current Windows user name; the value is not stored.
            get
            {
                // The comparison uses string.Equals, which is ordinal and case-sensitive, so a
                // user name that differs only in letter case does not match.
                return (Environment.UserName.Equals("doe_j") || Environment.UserName.Equals("roer"));
            }
        }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to load the previous navigation stack element instead of the current one.
        /// </summary>
        public ICommand NavigateBackwardCommand => GlobalStatus.SelectionService.NavigateBackwardCommand;

        /// <summary>
        /// Gets the <see cref="ICommand"/> to load the last navigation stack element.
        /// </summary>
        public ICommand NavigateForwardCommand => GlobalStatus.SelectionService.NavigateForwardCommand;

        /// <summary>
        /// Gets the <see cref="ICommand"/> to load the mirrored image of the previous navigation stack element instead of the current one.
        /// </summary>
        public ICommand NavigateMirroredCommand => GlobalStatus.SelectionService.NavigateMirroredCommand;

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to create a new design pattern.
        /// </summary>
        public ActionRibbonCommand NewDesignPatternCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to create a new design pattern for the quick access toolbar.
        /// </summary>
        public ActionRibbonCommand NewDesignPatternQuickAccessCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to create a new grading shape.
        /// </summary>
        public ActionRibbonCommand NewGradingShapeCommand { get; private set; }
        /// <summary>
        /// Gets the &lt;see cref="ActionRibbonCommand"/&gt; to create a new McJacquard.
        /// </summary>
        public ActionRibbonCommand NewMcJacquardCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to create a new grading shape for the quick access toolbar.
        /// </summary>
        public ActionRibbonCommand NewGradingShapeQuickAccessCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to create a new knitting element.
        /// </summary>
        public ActionRibbonCommand NewKnittingElementCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to create a new knitting element for the quick access toolbar.
        /// </summary>
        public ActionRibbonCommand NewKnittingElementQuickAccessCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to create a new pattern.
        /// </summary>
        public ActionRibbonCommand NewPatternCommand { get; private set; }
        /// <summary>
        /// Gets the &lt;see cref="ActionRibbonCommand"/&gt; to create a new Kw pattern.
        /// </summary>
        public ActionRibbonCommand NewKwPatternCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to create a new pattern for the quick access toolbar.
        /// </summary>
        public ActionRibbonCommand NewPatternQuickAccessCommand { get; private set; }
        /// <summary>
        /// Gets the &lt;see cref="ActionRibbonCommand"/&gt; to create a new Kw pattern for the
        /// quick access toolbar.
        /// </summary>
        public ActionRibbonCommand NewKwPatternQuickAccessCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to create a new shape.
        /// </summary>
        public ActionRibbonCommand NewShapeCommand { get; private set; }
        /// <summary>
        /// Gets the &lt;see cref="ActionRibbonCommand"/&gt; to create a new Kw shape.
        /// </summary>
        public ActionRibbonCommand NewShapeKwCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to create a new shape for the quick access toolbar.
        /// </summary>
        public ActionRibbonCommand NewShapeQuickAccessCommand { get; private set; }
        /// <summary>
        /// Gets the &lt;see cref="ActionRibbonCommand"/&gt; to create a new Kw shape for the quick
        /// access toolbar.
        /// </summary>
        public ActionRibbonCommand NewShapeKwQuickAccessCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to open a file.
        /// </summary>
        public ActionRibbonCommand OpenCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to open a file in a new window.
        /// </summary>
        public ActionRibbonCommand OpenNewWindowCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to open the options dialog.
        /// </summary>
        public ActionRibbonCommand OptionsCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to paste.
        /// </summary>
        public ActionRibbonCommand PasteCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to redo.
        /// </summary>
        public ActionRibbonCommand RedoCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to reset the drawing settings.
        /// </summary>
        public ActionRibbonCommand ResetDrawingSettingsCommand { get; private set; }

        /// <summary>
        /// Gets or sets the <see cref="ActionRibbonCommand"/> to save a pattern as a new file.
        /// </summary>
        public ActionRibbonCommand SaveAsCommand { get; protected set; }

        /// <summary>
        /// Gets or sets the <see cref="ActionRibbonCommand"/> to save a file.
        /// </summary>
        public ActionRibbonCommand SaveCommand { get; protected set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to select all.
        /// </summary>
        public ActionRibbonCommand SelectAllCommand { get; private set; }


        /// <summary>
        /// Gets the &lt;see cref="ActionRibbonCommand"/&gt; to go to the selection.
        /// </summary>
        public ActionRibbonCommand GoToSelectionCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to select all objects which are selected in modules.
        /// </summary>
        public ActionRibbonCommand SelectPartlySelectedModulesCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to open the color arrangement dialog.
        /// </summary>
        public ActionRibbonCommand ShowCaAssignmentDialogCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the color arrangements window.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowColorArrangementsCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the colors window.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowColorsCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to open the create jacquard dialog.
        /// </summary>
        public ActionRibbonCommand ShowCreateJacquardDialogCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the debug tool window.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowDebuggingToolWindowCommand { get; private set; }

        /// <summary>
        /// Gets the &lt;see cref="ActionRibbonCommand"/&gt; to show the output messages tool
        /// window.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowOutputMessagesToolWindowCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the debug output.
        /// </summary>
        public ActionRibbonCommand ShowDebugOutputCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to arrange open <see cref="DocumentWindowDrawingViewViewModelBase"/> horizontally.
        /// </summary>
        public ActionRibbonCommand ShowDocumentsHorizontallyCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to arrange open <see cref="DocumentWindowDrawingViewViewModelBase"/> overlapped.
        /// </summary>
        public ActionRibbonCommand ShowDocumentsOverlappedCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to arrange open <see cref="DocumentWindowDrawingViewViewModelBase"/> vertically.
        /// </summary>
        public ActionRibbonCommand ShowDocumentsVerticallyCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the drawing tool popup.
        /// </summary>
        public ActionRibbonCommand ShowDrawingToolPopupCommand { get; private set; }
        /// <summary>
        /// Gets the &lt;see cref="ActionRibbonCommand"/&gt; to show the stepping preset options
        /// popup.
        /// </summary>
        public ActionRibbonCommand ShowSteppingPresetOptionsPopupCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the file report.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowFileReportCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the global status monitor.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowGlobalStatusMonitorCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to open the jacquard border block dialog.
        /// </summary>
        public ActionRibbonCommand ShowJacquardBorderBlockDialogCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to open the jacquard border intarsia dialog.
        /// </summary>
        public ActionRibbonCommand ShowJacquardBorderIntarsiaDialogCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the knitting elements window.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowKnittingElementsCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the shape attributes tool window.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowShapeAttributesCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the knitting range assignment.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowKnittingRangeCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the knitting range assignment from the quick access toolbar.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowKnittingRangeQuickAccessCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to open the layout dialog.
        /// </summary>
        public ActionRibbonCommand ShowLayoutDialogCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the module arrangements window.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowModuleArrangementsCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the needle actions window.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowNeedleActionsCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the overview window.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowOverviewWindowCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the comment window.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowCommentWindowCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the pattern colors window.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowPatternColorsCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to open the pattern elements window.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowPatternElementsCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to open the yarn elements window.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowYarnElementsCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to open the plating border dialog.
        /// </summary>
        public ActionRibbonCommand ShowPlatingBorderDialogCommand { get; set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to open the plating colors window.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowPlatingColorsSelectionCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to search for a string and replace it.
        /// </summary>
        public ActionRibbonCommand ShowSearchAndReplaceCommand { get; protected set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the setup tool window.
        /// </summary>
        public ActionRibbonCommand ShowSetupToolWindowCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the shape data configuration window.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowShapeDataConfigurationCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the shape element properties window.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowShapeElementPropertiesCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the shape line table.
        /// </summary>
        public ActionRibbonCommand ShowShapeLineTableCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the line shapes attributes.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowShapeLineAttributesCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the line shapes detail view.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowShapeLineDetailsViewCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the shapes properties window.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowShapeLinePropertiesCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the shape marks properties windows
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowShapeMarkPropertiesCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the shapes window.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowShapesCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the pattern management.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowSinglePatternManagementCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the start page.
        /// </summary>
        public ActionRibbonCommand ShowStartPageCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the jacquard table.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowTableJacquardCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the sintral function call.
        /// </summary>
        public ActionRibbonCommand ShowTableSintralFunctionCallCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the sintral print.
        /// </summary>
        public ActionRibbonCommand ShowTableSintralPrintCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the stitch density table.
        /// </summary>
        public ActionRibbonCommand ShowTableStitchDensityCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the stitch length table.
        /// </summary>
        public ActionRibbonCommand ShowTableStitchLengthCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the yarn definition.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowTableYarnDefinitionCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the yarn to color assignment table.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowTableYarnToColorAssignmentCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to open the form border color tool window.
        /// </summary>
        public ActionRibbonCommand ShowTableFormBorderColorCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to open the form marks tool window.
        /// </summary>
        public ActionRibbonCommand ShowTableFormMarksCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to open the argyle dialog.
        /// </summary>
        public ActionRibbonCommand OpenArgyleDialogCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to open the go to line dialog.
        /// </summary>
        public ActionRibbonCommand OpenGoToLineDialogCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to open the statistic dialog.
        /// </summary>
        public ActionRibbonCommand OpenStatisticDialogCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to open the multiple switchable cycle dialog.
        /// </summary>
        public ActionRibbonCommand OpenMultipleSwitchableCycleCommand { get; private set; }

        /// <summary>
        /// Gets a bool value indicating whether a form border color tool window of the current active single pattern or pattern element is open.
        /// </summary>
        /// <remarks>
        /// Form border color tool windows are always linked to a single pattern or pattern element. Thus, it is sufficient to check whether such a tool window is open.
        /// </remarks>
        public bool IsToolWindowFormBorderColorOpen
        {
            // The single pattern takes precedence: when both out values are set, only the single
            // pattern is checked and the pattern element is ignored.
            get
            {
                // Resolves the active single pattern and pattern element on every read, so the
                // value always follows the current active document window and is never cached.
                GetActiveSinglePatternOrPatternElement(
                    out ISinglePatternDataViewModel singlePattern,
                    out IPatternElementLocalViewModel patternElement
                );
                // Each lookup goes through the parent view-model, which owns the open tool
                // windows, keyed by the pattern object they are linked to.
                if (singlePattern != null)
                    return ParentViewModel.IsToolWindowFormBorderColorViewModelOpen(singlePattern);
                else if (patternElement != null)
                    return ParentViewModel.IsToolWindowFormBorderColorViewModelOpen(patternElement);
                // Reached when there is neither an active single pattern nor a pattern element,
                // for example when no document window is active; the form border color state is
                // then reported as closed.
                return false;
            }
        }

        /// <summary>
        /// Gets a bool value indicating whether a form marks tool window of the current active single pattern or pattern element is open.
        /// </summary>
        /// <remarks>
        /// A form marks tool window is always linked to a single pattern or pattern element. Thus, it is sufficient to check whether such a tool window is open.
        /// </remarks>
        public bool IsToolWindowFormMarksOpen
        {
            // Works the same way as the form border color check: the single pattern wins over the
            // pattern element, and the state is resolved again on every read.
            get
            {
                // Both out values may be null. Only the non-null one decides which overload of the
                // parent view-model lookup is used.
                GetActiveSinglePatternOrPatternElement(
                   out ISinglePatternDataViewModel singlePattern,
                   out IPatternElementLocalViewModel patternElement
               );
                // The overload is chosen by the static type of the argument, so a single pattern
                // and a pattern element are looked up as separate keys.
                if (singlePattern != null)
                    return ParentViewModel.IsToolWindowFormMarksViewModelOpen(singlePattern);
                else if (patternElement != null)
                    return ParentViewModel.IsToolWindowFormMarksViewModelOpen(patternElement);
                // Without an active single pattern or pattern element no form marks tool window
                // can be linked, so false is returned.
                return false;
            }
        }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the tool tip configuration.
        /// </summary>
        public ActionRibbonCommand ShowToolTipConfigurationCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the tool window help.
        /// </summary>
        public ActionRibbonCommand ShowToolWindowHelpCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the yarn definition.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowYarnDefinitionCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to show the yarn to color assignment window.
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowYarnToColorAssignmentCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="ActionRibbonCommand"/> to undo.
        /// </summary>
        public ActionRibbonCommand UndoCommand { get; private set; }

        /// <summary>
        /// True only when the active document window is a drawing view window, its drawing view
        /// view-model is non-null and its IsStateDataSelected is exactly true. The null-conditional
        /// access turns a missing drawing view view-model into false instead of throwing.
        /// </summary>
        private bool IsStateDataOfCurrentActiveDocumentWindowSelected =>
            ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase documentWindowDrawingView
                && documentWindowDrawingView.DrawingViewViewModelBase?.IsStateDataSelected == true;

        #region Command

        /// <summary>
        /// Gets the ActionRibbonCommand to create the pattern element from Selection and localize it.
        /// </summary>
        public ActionRibbonCommand CreateAndLocalizePatternElementFromSelectionCommand { get; private set; }

        /// <summary>
        /// Checks if a pattern element can be created from the current selection.
        /// </summary>
        protected bool CanCreateAndLocalizePatternElementFromSelection()
        {
            // Both type tests must pass. A document window of another kind, a null active window,
            // or a drawing view view-model that is not a DrawingViewViewModelBase all lead to
            // false.
            if (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase documentWindowDrawingView &&
               documentWindowDrawingView.DrawingViewViewModelBase is DrawingViewViewModelBase drawingView)
            {
                // The decision is left to the drawing view, which owns the selection the pattern
                // element would be built from.
                return drawingView.CanCreateAndLocalizePatternElementFromSelection();
            }
            // With no matching drawing view there is no selection to work with, so the command
            // stays disabled.
            return false;
        }

        /// <summary>
        /// Creates a new pattern element for the source pattern element and all assigned patern elements.
        /// </summary>
        protected void CreateAndLocalizePatternElementFromSelection()
        {
            // Applies the same type tests as the can-execute check. If the active window has
            // changed since then and no longer matches, the call does nothing instead of throwing.
            if (ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase documentWindowDrawingView &&
               documentWindowDrawingView.DrawingViewViewModelBase is DrawingViewViewModelBase drawingView)
            {
                // Creation and localization happen in the drawing view. This method only forwards
                // the request to the drawing view of the active window.
                drawingView.CreateAndLocalizePatternElementFromSelection();
            }
        }

        #endregion

    }
}
