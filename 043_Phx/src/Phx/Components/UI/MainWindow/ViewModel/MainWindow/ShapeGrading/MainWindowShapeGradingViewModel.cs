/*
 * Main window view model for shape grading, built from a shape collection and its owning project.
 * The constructor reads grading file options, creates the grading ribbon, switches the shape
 * service from line shaping to grading shaping and builds the grading tool windows. Once the
 * layout is initialized, it reuses an open grading document window or opens a new one and keeps it
 * as the current one. Closing runs the common checks, saves options and cleans up, releasing the
 * ribbon before the inherited resources. Hotkeys go to the common handler first and can then
 * toggle grading tool windows.
 */
using Phx.Components.Business;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.ShapeGrading;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.Utility.Enums;
using Phx.Components.UI.Utility.Resources;
using Phx.Components.UI.YCDefinition.ViewModel.YCDefinition;
using Phx.Components.UI.MainWindow.Models;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Utility.Helpers;
using Phx.Components.ViewModelFactory.Option.FileOption;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.UI.YCDefinition.ViewModel.YCDefinition.MainWindow;
using System.ComponentModel;
using System.Linq;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading;
using Phx.Components.UI.Utility;
using Phx.Components.UI.MainWindow.Models.AppSintralCheck;
using Phx.Components.UI.Dialogs.AppSintralCheck;
using Phx.Components.UI.Dialogs.FabricAppSintral;
using Phx.Components.UI.Utility.Extensions;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Comment;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Debugging;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading.ShapeGradingConfiguration;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading.ShapeLine;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading.ShapeMark;
using Dalranix.Cps.Theme.MainUI.Formulators;
using System.Windows;
using System.Windows.Input;
using Phx.Services.Exceptions;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Output;
using Dalranix.Cps.Theme.Controls.AppSintralCheck;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.ShapeGrading.ShapeGradingConfiguration.ShapeKwConfiguration;
using Phx.Components.UI.KwConfigurationView.ViewModel;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow.ShapeGrading
{
    public class MainWindowShapeGradingViewModel : MainWindowViewModelBase
    {
        /// <summary>
        /// Backing field for the current grading document window, which LayoutInitializedFinish
        /// assigns.
        /// </summary>
        private DocumentWindowGradingViewViewModel documentWindowGradingViewViewModel;

        public MainWindowShapeGradingViewModel(IShapeCollectionViewModel shapeCollectionViewModel) :
            base(shapeCollectionViewModel.PatternProjectDataViewModel, MainWindowType.GradingShape)
        {
            ShapeCollectionViewModel = shapeCollectionViewModel;
            // Explicit cast, so an option view model of another type throws InvalidCastException
            // here.
            FileOptionViewModel = (IGradingShapeOptionViewModel)PatternProjectDataViewModel.FileOptionViewModel;

            // Created before the shaping check below, which reaches the shape service through the
            // ribbon's ApplicationService. Any shaping mode other than line shaping is left
            // unchanged by that check.
            RibbonViewModel = new RibbonShapeGradingViewModel(this, ShapeCollectionViewModel);

            //Always shape grading
            if (RibbonViewModel.ApplicationService.ShapeService.ShapingBase is IShapingLineShape)
                RibbonViewModel.ApplicationService.ShapeService.ShapingBase = DependencyInjectionFactory.GetInstance<IShapingGrading>();
            // Unlike the pattern window, here the ribbon already exists when the tool windows are
            // built.
            InitToolWindowViewModels();
        }

        /// <summary>
        /// The current selected DocumentWindowGradingViewViewModel
        /// </summary>
        public DocumentWindowGradingViewViewModel DocumentWindowGradingViewViewModel
        {
            get { return documentWindowGradingViewViewModel; }
            set
            {
                // Notifies only on an actual change.
                if (DocumentWindowGradingViewViewModel != value)
                {
                    documentWindowGradingViewViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The associated <see cref="RibbonShapeGradingViewModel"/> instance.
        /// </summary>
        public new RibbonShapeGradingViewModel RibbonViewModel
        {
            get => (RibbonShapeGradingViewModel)base.RibbonViewModel;
            internal set => base.RibbonViewModel = value;
        }

        /// <summary>
        /// The associated <see cref="IGradingShapeOptionViewModel"/> instance.
        /// </summary>
        public new IGradingShapeOptionViewModel FileOptionViewModel
        {
            get => (IGradingShapeOptionViewModel)base.FileOptionViewModel;
            internal set => base.FileOptionViewModel = value;
        }

        /// <summary>
        /// Set once in the constructor. LayoutInitializedFinish uses its ShapeCollection to open
        /// the grading view.
        /// </summary>
        public IShapeCollectionViewModel ShapeCollectionViewModel { get; }

        /// <summary>
        /// Virtual, so the Cleanup() call in OnClosingCommandExecute also lands here. The ribbon is
        /// released first, then the inherited cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            RibbonViewModel.Cleanup();
            base.Cleanup();
        }

        /// <summary>
        /// After the base finish, reuses the first open grading view. A new one is opened for the
        /// shape collection only when none is open.
        /// </summary>
        internal override void LayoutInitializedFinish()
        {
            base.LayoutInitializedFinish();
            var documentWindowGradingViewViewModel = GetOpenDocumentWindowViewModels().OfType<DocumentWindowGradingViewViewModel>().FirstOrDefault();

            if (documentWindowGradingViewViewModel == null)
            {
                // The as cast yields null if OpenView returns some other window type, and in that
                // case the current grading view property becomes null.
                documentWindowGradingViewViewModel = ViewManagerService.OpenView(new OpenGradingViewParameter { ShapeCollection = ShapeCollectionViewModel.ShapeCollection }) as DocumentWindowGradingViewViewModel;
            }

            DocumentWindowGradingViewViewModel = documentWindowGradingViewViewModel;
        }

        /// <summary>
        /// Opens nothing after a layout reload. The grading view is handled in
        /// LayoutInitializedFinish instead.
        /// </summary>
        protected override void OpenAnyViewAfterLayoutReload()
        {
        }

        /// <summary>
        /// Handle the change of the language
        /// </summary>
        public override void OnLanguageChanged()
        {
            // The ribbon updates its texts before the inherited language handling runs.
            RibbonViewModel.OnLanguageChanged();
            base.OnLanguageChanged();
        }

        /// <summary>
        /// Same sequence as the pattern window, minus the yarn carrier prompt and the per-pattern
        /// options. The base checks run first, then the save decision, and only a close that goes
        /// ahead saves options and runs Cleanup.
        /// </summary>
        protected override void OnClosingCommandExecute(CancelEventArgs e)
        {
            base.OnClosingCommandExecute(e);
            if (e.Cancel)
                return;

            e.Cancel = !MainWindowClosingShouldSaveChanges();

            if (e.Cancel)
                return;

            SaveOptionBeforeClose(false);
            Cleanup();
        }

        public override bool HandleHotKey(KeyEventArgs e)
        {
            // The action is resolved before the common handler runs, but it is consulted only when
            // that handler did not consume the key.
            var hkAction = HotkeyConfiguration.GetHotKeyAction(this, e);

            var baseHandled = BaseHandleHotKey(e);

            if (!baseHandled)
            {
                switch (hkAction)
                {
                    // The tool window properties are cast to IToolWindowViewModel so that Toggle
                    // can be called on them.
                    case HotkeyActions.GradingShowCarriageSpeedDialog:
                        ((IToolWindowViewModel)ToolWindowCarriageSpeedViewModel).Toggle();
                        return true;
                    case HotkeyActions.GradingShowTakeDownTension:
                        ((IToolWindowViewModel)ToolWindowTakeDownConfigurationViewModel).Toggle();
                        return true;
                    case HotkeyActions.GradingShowStitchLength:
                        return true;
                    case HotkeyActions.GradingShowKnitLayer:
                        return true;
                    case HotkeyActions.GradingShowBasicMachineParameters:
                        return true;
                }
            }

            // Reached when the common handler consumed the key (true) or when no case matched
            // (false).
            return baseHandled;
        }

        /// <summary>
        /// Grading set of tool windows, built between BeginUpdate and EndUpdate. Shape mark
        /// properties get true here where pattern mode passes false, and the multi-system and
        /// plating color initializers get false.
        /// </summary>
        private void InitToolWindowViewModels()
        {
            ToolWindowItems.BeginUpdate();
            InitToolWindowSintralPrintViewModel(PatternProjectDataViewModel.TableSintralPrintViewModel);
            InitToolWindowRowSintralFunctionCallViewModel(PatternProjectDataViewModel.TableRowSintralFunctionCallViewModel);
            InitToolWindowTableYarnDefinitionViewModel(PatternProjectDataViewModel.TableYarnViewModel);
            InitToolWindowYarnToColorAssignmentViewModel(PatternProjectDataViewModel.TableYarnToColorAssignmentViewModel);
            InitToolWindowJacquardViewModel(PatternProjectDataViewModel.TableJacquardViewModel);
            InitToolWindowNeedleActionViewModel(PatternProjectDataViewModel);
            InitToolWindowShapeAttributeViewModel(PatternProjectDataViewModel);
            InitToolWindowKnittingElementViewModel();
            InitToolWindowCaViewModel();
            InitToolWindowMaViewModel();
            InitToolWindowPatternElementViewModel(PatternProjectDataViewModel.PatternElementCollectionViewModel);
            InitToolWindowShapeViewModel(PatternProjectDataViewModel.ShapeCollectionViewModel);
            InitToolWindowPatternColorViewModel(PatternProjectDataViewModel);
            InitToolWindowColorViewModel(PatternProjectDataViewModel.TableColorViewModel);
            InitToolWindowFileReportViewModel();
            InitToolWindowGlobalStatusMonitorViewModel();
            InitToolWindowMultiSystemColorViewModel(PatternProjectDataViewModel, false);
            InitToolWindowPlatingColorViewModel(PatternProjectDataViewModel, false);
            InitToolWindowShapeMarkPropertyViewModel(PatternProjectDataViewModel.ShapeCollectionViewModel, true);
            InitToolWindowYarnConsumptionViewModel(PatternProjectDataViewModel.ShapeCollectionViewModel);
            InitToolWindowMeasurementViewModel(PatternProjectDataViewModel.ShapeCollectionViewModel);
            InitToolWindowKnittingRangeViewModel(PatternProjectDataViewModel.ShapeCollectionViewModel);
            // The stitch density window receives the name of a resource entry, produced by nameof,
            // as its string argument.
            InitToolWindowStitchDensity(PatternProjectDataViewModel.ShapeCollectionViewModel, nameof(Strings.Tables_ShapeStitchDensityTable_ToolwindowName));
            InitToolWindowShapeLinePropertyViewModel(PatternProjectDataViewModel.ShapeCollectionViewModel);
            InitToolWindowShapeLineDetailViewModel();
            InitToolWindowShapeLineAttributeViewModel(PatternProjectDataViewModel.ShapeCollectionViewModel);
            InitToolWindowShapeElementPropertyViewModel();
            InitToolWindowShapeGradingConfigurationViewModel(PatternProjectDataViewModel.ShapeCollectionViewModel);
            InitToolWindowTakeDownConfigurationViewModel(PatternProjectDataViewModel);

            InitToolWindowCarriageSpeedViewModel(PatternProjectDataViewModel.TableCarriageSpeedViewModel);
            InitToolWindowStitchLengthConfigurationViewModel(PatternProjectDataViewModel);
            InitToolWindowDebuggingViewModel();
            ToolWindowItems.EndUpdate();
        }
    }
}
