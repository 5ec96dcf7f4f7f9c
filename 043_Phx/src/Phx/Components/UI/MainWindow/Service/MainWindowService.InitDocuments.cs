/*
 * Builds and shows the application's main window for each kind of document, and loads
 * color-arrangement files. Each Init method follows the same sequence. It loads the shared
 * resource dictionary and wraps the data's PatternProject in a project view model via Factory,
 * then publishes it on IGlobalStatus. It then builds a mode-specific view model into the shared
 * viewModel field, calls ApplicationService.InitApplicationMainWindow, and creates the view bound
 * to that view model. Finally it restores any saved window placement, makes the view
 * Application.Current.MainWindow, applies a theme and shows it. Some modes also run a shape
 * conversion and reset the transaction manager. OpenColorArrangementFile loads on a worker task,
 * waits for it, checks licensed features and then hands the data to InitColorArrangement.
 */
using ActiproSoftware.Windows;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Business;
using Phx.Components.Data;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternContainer;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.Tracing;
using Phx.Components.Infrastructure;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Components.Infrastructure.ErrorHandling;
using Phx.Components.Model.ModelBaseClasses.ModelBase;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.FabricView;
using Phx.Components.UI.MainWindow.Shared;
using Phx.Components.UI.MainWindow.View.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.Common;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.ColorArrangeElement;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.DesignPattern;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.KnittingArrangeElement;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.KnittingElement;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.KwPattern;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.LineShape;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.McJacquard;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.Pattern;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.PatternElement;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.ShapeGrading;
using Phx.Components.UI.StartupArgumentsStuff;
using Phx.Components.UI.Theme;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Extensions;
using Phx.Logging;
using Phx.PatternMode.Service.MainWindow.PatternMode;
using Phx.PatternMode.ViewModel.MainWindow.PatternMode;
using Phx.PatternMode.ViewModel.MainWindow.PatternMode.PatternElement;
using Phx.PatternMode.ViewModel.MainWindow.PatternMode.Ribbon;
using Phx.Shared;
using Phx.Translation;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Phx.Components.UI.MainWindow.Service {
    public partial class MainWindowService : IMainWindowService, ICleanup {
        /// <summary>
        /// Opens a color-arrangement document. The window's view model is not built from the whole
        /// project but from the local view model that the project's
        /// ColorArrangementCollectionViewModel returns for this particular ca. No shape conversion
        /// or transaction reset happens in this mode.
        /// </summary>
        public void InitColorArrangement(IColorArrangementData ca) {
            // loads generic dictionary that holds resources for translation and theme
            GenericLoader.Load();

            // The project view model is stored on IGlobalStatus before the window view model is
            // constructed. Swapping these steps would let construction run while the global status
            // still holds whatever project was set earlier.
            IPatternProjectDataViewModel patternProjectDataViewModel = Factory.GetPatternProjectDataViewModel(ca.PatternProject);
            DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel = patternProjectDataViewModel;
            // Looks up the entry for this specific ca inside the project's collection, so the data
            // passed in must belong to ca.PatternProject.
            IColorArrangementLocalViewModel colorArrangementLocal = patternProjectDataViewModel.ColorArrangementCollectionViewModel.GetColorArrangementLocalViewModel(ca);
            // viewModel is shared by every Init method in this class, and each call overwrites it.
            // The lines below read its FileOptionViewModel, so it must be assigned before the view
            // is created.
            viewModel = new MainWindowColorArrangeElementViewModel(colorArrangementLocal);
            ApplicationService.InitApplicationMainWindow();
            // DataContext is set in the initializer, so the view is bound to viewModel before any
            // placement or theme is applied.
            MainWindowColorArrangeElementView view = new() {
                DataContext = viewModel,
            };
            // The saved placement string is applied only when it has content. With null or an
            // empty string the view keeps its default position, size and state.
            if (!string.IsNullOrEmpty(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState)) {
                view.SetPositionSizeAndWindowsState(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState);
            }
            // Registered as the application's main window before the theme is applied and before
            // Show, the same order every Init method uses.
            System.Windows.Application.Current.MainWindow = view;
            // The color-arrangement, knitting-element and module-arrangement modes all use the
            // knitting theme.
            InitTheme(SupportedThemes.DefaultKnittingTheme);
            view.Show();
        }

        /// <summary>
        /// Opens a design-pattern document on the whole project view model rather than on one
        /// collection entry. It runs the line-shape conversion and resets the transaction manager.
        /// When the Footer start option is set, it opens the expanded fabric view once the window
        /// is shown.
        /// </summary>
        public void InitDesignPattern(IPatternCollectionDesign patternCollectionDesign) {
            // loads generic dictionary that holds resources for translation and theme
            GenericLoader.Load();

            IPatternProjectDataViewModel patternProjectDataViewModel = Factory.GetPatternProjectDataViewModel(patternCollectionDesign.PatternProject);
            DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel = patternProjectDataViewModel;
            viewModel = new MainWindowDesignPatternViewModel(patternProjectDataViewModel);
            // The line-shape conversion runs after the window view model is constructed. InitShape
            // and InitShapeKw run it before construction and after the transaction reset instead.
            DependencyInjectionFactory.GetInstance<IShapingLineShape>().FileConversionLineShape(patternProjectDataViewModel.ShapeCollectionViewModel);
            ApplicationService.InitApplicationMainWindow();
            // Here the transaction manager is reset after the conversion and after
            // InitApplicationMainWindow. The shape modes reset it before converting.
            DependencyInjectionFactory.GetInstance<ITransactionManager>().Reset();

            MainWindowDesignPatternView view = new() {
                DataContext = viewModel,
            };
            if (!string.IsNullOrEmpty(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState)) {
                view.SetPositionSizeAndWindowsState(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState);
            }
            System.Windows.Application.Current.MainWindow = view;
            InitTheme(SupportedThemes.DefaultCreateTheme);
            // After Show, the Footer option triggers the fabric-view command. The cast to
            // MainWindowDesignPatternViewModel holds because viewModel was assigned that type
            // earlier in this method.
            view.Show();
            //activate fabricview if "footer" is in start options
            if (StartupArguments.IsOption(StartOptions.Footer)) {
                ((MainWindowDesignPatternViewModel)viewModel).RibbonViewModel.ShowFabricView2ExpandedStateCommand.Execute();
            }
        }

        /// <summary>
        /// Opens a knitting-element (module) document. The window view model is built from the
        /// local view model that the project's ModuleCollectionViewModel returns for this module.
        /// </summary>
        public void InitKnittingElement(IModuleData module) {
            // loads generic dictionary that holds resources for translation and theme
            GenericLoader.Load();

            IPatternProjectDataViewModel patternProjectDataViewModel = Factory.GetPatternProjectDataViewModel(module.PatternProject);
            DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel = patternProjectDataViewModel;
            IModuleLocalViewModel moduleLocal = patternProjectDataViewModel.ModuleCollectionViewModel.GetModuleLocalViewModel(module);
            viewModel = new MainWindowKnittingElementViewModel(moduleLocal);
            ApplicationService.InitApplicationMainWindow();
            MainWindowKnittingElementView view = new() {
                DataContext = viewModel,
            };
            if (!string.IsNullOrEmpty(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState)) {
                view.SetPositionSizeAndWindowsState(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState);
            }
            System.Windows.Application.Current.MainWindow = view;
            InitTheme(SupportedThemes.DefaultKnittingTheme);
            view.Show();
        }

        /// <summary>
        /// Opens a module-arrangement document from the local entry for ka in
        /// ModuleArrangementCollectionViewModel. Unlike the others it is not preceded by a resource
        /// comment, but it runs the same loader call first.
        /// </summary>
        public void InitModuleArrangement(IModuleArrangementData ka) {
            GenericLoader.Load();

            IPatternProjectDataViewModel patternProjectDataViewModel = Factory.GetPatternProjectDataViewModel(ka.PatternProject);
            DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel = patternProjectDataViewModel;
            // The lookup is keyed by ka, so ka must be part of ka.PatternProject's arrangement
            // collection.
            IModuleArrangementLocalViewModel moduleArrangementLocal = patternProjectDataViewModel.ModuleArrangementCollectionViewModel.GetModuleArrangementLocalViewModel(ka);
            viewModel = new MainWindowKnittingArrangeElementViewModel(moduleArrangementLocal);
            ApplicationService.InitApplicationMainWindow();

            MainWindowKnittingArrangeElementView mainWindow = new() {
                DataContext = viewModel,
            };
            if (!string.IsNullOrEmpty(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState)) {
                mainWindow.SetPositionSizeAndWindowsState(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState);
            }
            System.Windows.Application.Current.MainWindow = mainWindow;
            InitTheme(SupportedThemes.DefaultKnittingTheme);
            mainWindow.Show();
        }

        /// <summary>
        /// Opens a pattern document on the whole project view model, with line-shape conversion and
        /// a transaction reset. It is the only Init method that calls CheckSystem.
        /// </summary>
        public void InitPattern(IPatternProjectData patternProjectData) {
            // loads generic dictionary that holds resources for translation and theme
            GenericLoader.Load();

            IPatternProjectDataViewModel patternProjectDataViewModel = Factory.GetPatternProjectDataViewModel(patternProjectData);
            DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel = patternProjectDataViewModel;
            viewModel = new MainWindowPatternViewModel(patternProjectDataViewModel);
            // The conversion runs on the project's ShapeCollectionViewModel after
            // MainWindowPatternViewModel has been constructed from the same project view model.
            DependencyInjectionFactory.GetInstance<IShapingLineShape>().FileConversionLineShape(patternProjectDataViewModel.ShapeCollectionViewModel);
            ApplicationService.InitApplicationMainWindow();
            DependencyInjectionFactory.GetInstance<ITransactionManager>().Reset();

            MainWindowPatternView mainWindow = new() {
                DataContext = viewModel,
            };
            if (!string.IsNullOrEmpty(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState)) {
                mainWindow.SetPositionSizeAndWindowsState(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState);
            }
            System.Windows.Application.Current.MainWindow = mainWindow;
            // CheckSystem runs once MainWindow is assigned, but before the theme is applied and
            // before the window becomes visible.
            CheckSystem();
            InitTheme(SupportedThemes.DefaultPatternTheme);
            // After Show, the YcDebug and Footer options are tested independently. With both
            // present, the yc view command runs first and then the fabric view command. The casts
            // match the MainWindowPatternViewModel assigned earlier in this method.
            mainWindow.Show();
            // activate ycView if "ycDebug" is in start options
            if (StartupArguments.IsOption(StartOptions.YcDebug)) {
                ((MainWindowPatternViewModel)viewModel).RibbonViewModel.ShowYcViewCommand.Execute();
            }
            //activate fabricview if "footer" is in start options
            if (StartupArguments.IsOption(StartOptions.Footer)) {
                ((MainWindowPatternViewModel)viewModel).RibbonViewModel.ShowFabricView2ExpandedStateCommand.Execute();
            }
        }

        /// <summary>
        /// Same sequence as InitPattern but with the Kw view model and view. CheckSystem is not
        /// called here.
        /// </summary>
        public void InitKwPattern(IPatternProjectData patternProjectData) {
            // loads generic dictionary that holds resources for translation and theme
            GenericLoader.Load();

            IPatternProjectDataViewModel patternProjectDataViewModel = Factory.GetPatternProjectDataViewModel(patternProjectData);
            DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel = patternProjectDataViewModel;
            viewModel = new MainWindowKwPatternViewModel(patternProjectDataViewModel);
            DependencyInjectionFactory.GetInstance<IShapingLineShape>().FileConversionLineShape(patternProjectDataViewModel.ShapeCollectionViewModel);
            ApplicationService.InitApplicationMainWindow();
            DependencyInjectionFactory.GetInstance<ITransactionManager>().Reset();

            MainWindowKwPatternView mainWindow = new() {
                DataContext = viewModel,
            };
            if (!string.IsNullOrEmpty(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState)) {
                mainWindow.SetPositionSizeAndWindowsState(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState);
            }
            System.Windows.Application.Current.MainWindow = mainWindow;
            InitTheme(SupportedThemes.DefaultPatternTheme);
            // The start-option casts below target MainWindowKwPatternViewModel, which matches the
            // assignment earlier in this method. Both options can apply in the same start.
            mainWindow.Show();
            // activate ycView if "ycDebug" is in start options
            if (StartupArguments.IsOption(StartOptions.YcDebug)) {
                ((MainWindowKwPatternViewModel)viewModel).RibbonViewModel.ShowYcViewCommand.Execute();
            }
            //activate fabricview if "footer" is in start options
            if (StartupArguments.IsOption(StartOptions.Footer)) {
                ((MainWindowKwPatternViewModel)viewModel).RibbonViewModel.ShowFabricView2ExpandedStateCommand.Execute();
            }
        }

        /// <summary>
        /// Opens a single pattern element. Its local view model is looked up in the project's
        /// PatternElementCollectionViewModel, and the pattern theme is used without any conversion
        /// or reset.
        /// </summary>
        public void InitPatternElement(IPatternElementData patternElementData) {
            // loads generic dictionary that holds resources for translation and theme
            GenericLoader.Load();

            IPatternProjectDataViewModel patternProjectDataViewModel = Factory.GetPatternProjectDataViewModel(patternElementData.PatternProject);
            DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel = patternProjectDataViewModel;
            IPatternElementLocalViewModel patternElementLocal = patternProjectDataViewModel.PatternElementCollectionViewModel.GetPatternElementLocalViewModel(patternElementData);
            viewModel = new MainWindowPatternElementViewModel(patternElementLocal);
            ApplicationService.InitApplicationMainWindow();
            MainWindowPatternElementView view = new() {
                DataContext = viewModel,
            };
            if (!string.IsNullOrEmpty(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState)) {
                view.SetPositionSizeAndWindowsState(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState);
            }
            System.Windows.Application.Current.MainWindow = view;
            InitTheme(SupportedThemes.DefaultPatternTheme);
            view.Show();
        }

        /// <summary>
        /// Opens an MC jacquard pattern element using the managed local view model that the
        /// collection returns for this data. The PatternProject property of the argument is read at
        /// once.
        /// </summary>
        public void InitPatternElementForMcJacquard(IMcJacquardPatternElementData? mcJacquardPatternElementData) {
            // loads generic dictionary that holds resources for translation and theme
            GenericLoader.Load();

            IPatternProjectDataViewModel patternProjectDataViewModel = Factory.GetPatternProjectDataViewModel(mcJacquardPatternElementData.PatternProject);
            DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel = patternProjectDataViewModel;
            // Unlike the FromSelection variant, this looks up an existing entry rather than
            // creating a temporary one.
            IPatternElementMcJacquardLocalViewModel patternElementMcJacquardLocalViewModel = patternProjectDataViewModel.PatternElementCollectionViewModel.GetPatternElementMcJacquardLocalViewModel(mcJacquardPatternElementData);
            viewModel = new MainWindowMcJacquardViewModel(patternElementMcJacquardLocalViewModel);
            ApplicationService.InitApplicationMainWindow();

            MainWindowMcJacquardView view = new() {
                DataContext = viewModel,
            };
            if (!string.IsNullOrEmpty(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState)) {
                view.SetPositionSizeAndWindowsState(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState);
            }
            System.Windows.Application.Current.MainWindow = view;
            InitTheme(SupportedThemes.DefaultPatternTheme);
            view.Show();
        }

        /// <summary>
        /// Opens an MC jacquard element built from a selection. It uses the same
        /// MainWindowMcJacquardViewModel and view as InitPatternElementForMcJacquard.
        /// </summary>
        public void InitPatternElementForMcJacquardFromSelection(IMcJacquardPatternElementData patternElementData) {
            // loads generic dictionary that holds resources for translation and theme
            GenericLoader.Load();

            IPatternProjectDataViewModel patternProjectDataViewModel = Factory.GetPatternProjectDataViewModel(patternElementData.PatternProject);
            DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel = patternProjectDataViewModel;

            // CreatePatternElementMcJacquardUnmanagedViewModel creates a temporary view model for
            // the data rather than looking one up. The MainWindowMcJacquardViewModel constructor
            // accepts this temporary type as well as the local one.
            IPatternElementMcJacquardLocalTemporaryViewModel mcJacquardLocalTemporaryViewModel =
           patternProjectDataViewModel.PatternElementCollectionViewModel.CreatePatternElementMcJacquardUnmanagedViewModel(patternElementData);
            viewModel = new MainWindowMcJacquardViewModel(mcJacquardLocalTemporaryViewModel);
            ApplicationService.InitApplicationMainWindow();

            MainWindowMcJacquardView view = new() {
                DataContext = viewModel,
            };
            if (!string.IsNullOrEmpty(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState)) {
                view.SetPositionSizeAndWindowsState(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState);
            }
            System.Windows.Application.Current.MainWindow = view;
            InitTheme(SupportedThemes.DefaultPatternTheme);
            view.Show();
        }

        /// <summary>
        /// Opens a line-shape document on the project's ShapeCollectionViewModel rather than on the
        /// whole project view model, using the shape theme.
        /// </summary>
        public void InitShape(IShapeCollection shapeData) {
            // loads generic dictionary that holds resources for translation and theme
            GenericLoader.Load();

            IPatternProjectDataViewModel patternProjectDataViewModel = Factory.GetPatternProjectDataViewModel(shapeData.PatternProject);
            DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel = patternProjectDataViewModel;
            // In the shape modes the transaction manager is reset before the line-shape conversion
            // and before the view model exists, the reverse of the pattern modes.
            DependencyInjectionFactory.GetInstance<ITransactionManager>().Reset();
            DependencyInjectionFactory.GetInstance<IShapingLineShape>().FileConversionLineShape(patternProjectDataViewModel.ShapeCollectionViewModel);
            viewModel = new MainWindowLineShapeViewModel(patternProjectDataViewModel.ShapeCollectionViewModel);
            ApplicationService.InitApplicationMainWindow();

            MainWindowLineShapeView mainWindow = new() {
                DataContext = viewModel,
            };
            if (!string.IsNullOrEmpty(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState)) {
                mainWindow.SetPositionSizeAndWindowsState(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState);
            }
            System.Windows.Application.Current.MainWindow = mainWindow;
            InitTheme(SupportedThemes.DefaultShapeTheme);
            mainWindow.Show();
        }

        /// <summary>
        /// Returns the stored string and Mutex pair as one tuple value.
        /// </summary>
        public (string, Mutex) GetFileLockMutex() {
            return fileLockMutex;
        }

        /// <summary>
        /// Replaces the whole pair in one assignment. This method does not touch the Mutex held by
        /// the pair it overwrites.
        /// </summary>
        public void SetFileLockMutex((string, Mutex) newFileLockMutex) {
            fileLockMutex = newFileLockMutex;
        }

        /// <summary>
        /// Same sequence as InitShape but builds the Kw line-shape view model and view.
        /// </summary>
        public void InitShapeKw(IShapeCollection shapeData) {
            // loads generic dictionary that holds resources for translation and theme
            GenericLoader.Load();

            IPatternProjectDataViewModel patternProjectDataViewModel = Factory.GetPatternProjectDataViewModel(shapeData.PatternProject);
            DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel = patternProjectDataViewModel;
            DependencyInjectionFactory.GetInstance<ITransactionManager>().Reset();
            DependencyInjectionFactory.GetInstance<IShapingLineShape>().FileConversionLineShape(patternProjectDataViewModel.ShapeCollectionViewModel);
            viewModel = new MainWindowKwLineShapeViewModel(patternProjectDataViewModel.ShapeCollectionViewModel);
            ApplicationService.InitApplicationMainWindow();

            MainWindowKwLineShapeView mainWindow = new() {
                DataContext = viewModel,
            };
            if (!string.IsNullOrEmpty(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState)) {
                mainWindow.SetPositionSizeAndWindowsState(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState);
            }
            System.Windows.Application.Current.MainWindow = mainWindow;
            InitTheme(SupportedThemes.DefaultShapeTheme);
            mainWindow.Show();
        }

        /// <summary>
        /// Opens the shape-grading window. The grading file conversion runs only for an existing
        /// shape. For example, with isNewGradingShape true the conversion is skipped and the
        /// collection is used as loaded. The line-shape conversion used by other shape modes is not
        /// called here.
        /// </summary>
        public void InitShapeGrading(IShapeCollection shapeData, bool isNewGradingShape) {
            // loads generic dictionary that holds resources for translation and theme
            GenericLoader.Load();

            IPatternProjectDataViewModel patternProjectDataViewModel = Factory.GetPatternProjectDataViewModel(shapeData.PatternProject);
            DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel = patternProjectDataViewModel;
            if (!isNewGradingShape) {
                DependencyInjectionFactory.GetInstance<IShapingGrading>().FileConversion(patternProjectDataViewModel.ShapeCollectionViewModel);
            }
            // The reset follows the optional grading conversion, so it runs in both the new and
            // the existing case.
            DependencyInjectionFactory.GetInstance<ITransactionManager>().Reset();
            viewModel = new MainWindowShapeGradingViewModel(patternProjectDataViewModel.ShapeCollectionViewModel);
            ApplicationService.InitApplicationMainWindow();

            MainWindowShapeGradingView mainWindow = new() {
                DataContext = viewModel,
            };
            if (!string.IsNullOrEmpty(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState)) {
                mainWindow.SetPositionSizeAndWindowsState(viewModel.FileOptionViewModel.MainWindowPositionSizeAndWindowsState);
            }
            System.Windows.Application.Current.MainWindow = mainWindow;
            InitTheme(SupportedThemes.DefaultShapeTheme);
            mainWindow.Show();
        }

        /// <summary>
        /// Open colorArrangement and initiates loading process, creation of colorArrangement view and
        /// viewModel and logs all steps in local database logs.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns>true if loading was successful, otherwise false</returns>
        public bool OpenColorArrangementFile(string filename) {
            // caData and the flag are captured by the task lambda and written on the worker
            // thread. They are read only after t1.Wait(), which returns once the task has
            // finished.
            IColorArrangementData caData = null;
            bool showInformationMessageBoxForTemplate = false;
            // The load runs on a thread-pool task while the calling thread blocks on Wait below.
            // If the lambda throws, Wait rethrows the exception wrapped in an AggregateException.
            var t1 = Task.Factory.StartNew(() => {
                // prevent raising of event on loading (for example changed language in caData causes change of language in main app)
                bool tmpSetting = ApplicationConfiguration.IsDataChangeEventEnabled;
                // Data-change events are switched off for the whole load and set back to their
                // saved value on both the failure and the success return path.
                ApplicationConfiguration.IsDataChangeEventEnabled = false;

                // A fresh instance is resolved from the container for each open. LoadFile reports
                // success as a bool instead of throwing.
                caData = DependencyInjectionFactory.GetInstance<IColorArrangementData>();
                bool successfulLoad = caData.LoadFile(filename);
                // Messages collected during loading are forwarded and then cleared before the
                // success check, so they reach the output service even when the load fails.
                caData.PatternProject.OutputMessagesFromLoad().ForEach(msg => {
                    DependencyInjectionFactory.GetInstance<IOutputMessageService>().AddOutputMessage(msg);
                });
                caData.PatternProject.ClearOutputMessagesFromLoad();
                // On a failed load the file leaves the recent-file history, the partly loaded data
                // is cleaned up, the event setting is restored, and the task's result is false.
                if (successfulLoad != true) {
                    // remove file from history if loading failed
                    RecentFileService.Remove(filename);
                    caData.Cleanup();
                    ApplicationConfiguration.IsDataChangeEventEnabled = tmpSetting;
                    return false;
                }
                else {
                    // The file path is recorded only after a successful load.
                    caData.MetaData.FilePath = filename;

                    // load regional settings templates if they exists
                    DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(caData);

                    // Check if load a setup template belongs to the user parameters. If it exists, load it.
                    IUserTemplates userTemplates = DependencyInjectionFactory.GetInstance<IUserTemplates>();
                    // A parameter template is applied only when InterProcessData supplies a path
                    // other than an empty string. The same getter is called again for the error
                    // text and for the later success note.
                    if (InterProcessData.GetPatternParameterTemplatePathForModule() != string.Empty) {
                        if (!userTemplates.LoadSetupDataTemplateForKnittingElement(caData.PatternProject, InterProcessData.GetPatternParameterTemplatePathForModule())) {
                            // A failed template load shows its error box from inside the task and
                            // the file still opens. A successful one is only flagged here, and its
                            // note is shown after the window is up.
                            System.Windows.MessageBox.Show(string.Format(TranslationManager.Translation["MainWindow_TaskDialog_PatternParameterTemplateLoadFailed"].ToString(), InterProcessData.GetPatternParameterTemplatePathForModule()), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else {
                            // Read after InitColorArrangement returns, so the success note appears
                            // over the new main window.
                            showInformationMessageBoxForTemplate = true;
                        }
                    }

                    // check if the pattern parameters is modified user (isFromTemplate)
                    userTemplates.CheckAndSetIsFromTemplateAtStartup(caData.PatternProject);

                    // Modified state is cleared after the templates are loaded and the
                    // IsFromTemplate check runs, and before data-change events are re-enabled.
                    caData.PatternProject.ResetModify();

                    ApplicationConfiguration.IsDataChangeEventEnabled = tmpSetting;
                }
                return true;
            });

            // Blocks the caller until loading finishes. All code below runs on the calling thread.
            t1.Wait();

            // A false result means LoadFile failed. A dialog is shown only when Errors contains an
            // OnlyForNewerRelease entry; any other failure returns false with no message from this
            // method.
            if (t1.Result != true) {
                var error = Errors.FirstOrDefault(err => err.TypeOfError == ErrorType.OnlyForNewerRelease);

                if (error != null) {
                    // The instruction line names the file, and the body combines the error's Text
                    // with the file name through the Loading_Version_Error format string.
                    TaskDialog dialog = new() {
                        Icon = TaskDialogStandardIcon.Error,
                        Caption = TranslationManager.Translation["Error"].ToString(),
                        InstructionText = string.Format(TranslationManager.Translation["CantLoadCA"].ToString(),
                                                        filename),
                        Text = string.Format(TranslationManager.Translation["Loading_Version_Error"].ToString(), error.Text, filename),
                    };

                    dialog.Show();
                }

                return false;
            }

            // Check if value is false that means the dependent License is not available
            if (DependencyInjectionFactory.GetInstance<IFeatureCheck>().AreFeaturesAvailable(caData) != true) {
                // Reached when IFeatureCheck reports the features needed by caData as unavailable.
                // An error box is shown, the data is cleaned up, and no window is created.
                PhxMessageBox.Show(TranslationManager.Translation["MainWindow_TaskDialog_PatternLoadFeatureError"].ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                caData.Cleanup();
                return false;
            }

            // Only reached with successfully loaded data whose features are available. The window
            // is built on the calling thread after the task has finished.
            InitColorArrangement(caData);

            // show a suppressable message if the template is successfully loaded
            if (showInformationMessageBoxForTemplate) {
                // The note can be suppressed through its MessageBoxName key and shows the same
                // template path that was loaded inside the task.
                PhxSuppressibleMessageBox.Show(PhxSuppressibleMessageBox.MessageBoxName.LoadModule_TemplateLoadedSuccessful, string.Format(TranslationManager.Translation["MainWindow_TaskDialog_PatternParameterTemplateLoadSuccessful"].ToString(), InterProcessData.GetPatternParameterTemplatePathForModule()), TranslationManager.Translation["MsgBox_Title_Note"].ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
            }

            // Modified state is cleared a second time only when Errors is empty. With any recorded
            // error, it stays as InitColorArrangement left it.
            if (!Errors.Any()) {
                caData.PatternProject.ResetModify();
            }

            // True means the data loaded, passed the feature check and its main window has been
            // shown.
            return true;
        }
    }
}
