namespace Phx.Components.UI.MainWindow.Service
{
    #region using

    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;

    using Microsoft.WindowsAPICodePack.Dialogs;

    using Phx.Components.Business;
    using Phx.Components.Business.Importers;
    using Phx.Components.Business.Localizing;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using static Phx.Components.Data.PatternData.FileReport;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
    using Phx.Components.Data.PatternData.PatternProject;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Infrastructure;
    using Phx.Components.UI.ApplicationService;
    using Phx.Components.UI.BasicControls.Contracts;
    using Phx.Components.UI.BasicControls.Enums;
    using Phx.Components.UI.BasicControls.Services.ToolWindowManager;
    using Phx.Components.UI.Dialogs.Common;
    using Phx.Components.UI.Dialogs.Common.SoftwareUpdate;
    using Phx.Components.UI.Dialogs.KnittingElement.NewJacquardModule;
    using Phx.Components.UI.Dialogs.KnittingElement.NewKnittingElement;
    using Phx.Components.UI.Dialogs.KnittingElement.NewSocks;
    using Phx.Components.UI.Dialogs.Pattern.NewMcJacquard;
    using Phx.Components.UI.Dialogs.Pattern.NewPattern;
    using Phx.Components.UI.Dialogs.Shape.NewGradingShape;
    using Phx.Components.UI.Dialogs.Shape.NewLineShape;
    using Phx.Components.UI.Dialogs.Shape.ShapeToPattern;
    using Phx.Components.UI.Dialogs.UsedMachines;
    using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
    using Phx.Translation;
    using AssemblyExtensions = Phx.Components.Infrastructure.AssemblyExtensions;


    #endregion using

    /// <summary>
    ///     Service that implements the <see cref="IMainWindowService"/> interface.
    /// </summary>
    public partial class MainWindowService : IMainWindowService, ICleanup
    {
        /// <summary>
        ///     The filename and a Mutex to avoid opening the same pattern in different Cobra Instances
        /// </summary>
        private static (string Filename, Mutex Mutex) fileLockMutex;

        /// <summary>
        ///     A temporary Window to hold the lifecycle of the application
        /// </summary>
        private Window temporaryWindowToHoldLifeCycle;

        /// <summary>
        ///     The MainWindow ViewModel that implements the <see cref="MainWindowViewModelBase" />
        ///     contract.
        /// </summary>
        private MainWindowViewModelBase viewModel;

        /// <summary>Initializes a new instance of the <see cref="MainWindowService" /> class.</summary>
        public MainWindowService()
        {
            // Load COBRA generated Controls Assemblies
            Assembly.Load(AssemblyExtensions.FormatFullQualifiedName("Dalranix.Cps.Vision"));
            // These assemblies are loaded eagerly in the constructor so that their types and
            // resources are available before any view needs them.
            Assembly.Load(AssemblyExtensions.FormatFullQualifiedName("Dalranix.Cps.Vision"));
            Assembly.Load(AssemblyExtensions.FormatFullQualifiedName("Dalranix.Cps.Vision"));
            Assembly.Load(AssemblyExtensions.FormatFullQualifiedName("Dalranix.Cps.Vision"));
            // LoadFrom takes an absolute path built from the application directory, which is
            // expected to end with a separator since the file name is appended directly.
            Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Vision.dll");
            Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Vision.dll");
            Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Vision.dll");
            Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Vision.dll");
            Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Vision.dll");
            Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Vision.dll");
            Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + "DevExpress.Xpf.Controls.v25.1.dll");
            Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + "DevExpress.Xpf.Ribbon.v25.1.dll");
        }

        /// <summary>Gets the application service.</summary>
        /// <value>The application service.</value>
        public IApplicationService ApplicationService => DependencyInjectionFactory.GetInstance<IApplicationService>();

        /// <summary>Gets the dialog container service.</summary>
        /// <value>The dialog container service.</value>
        public Phx.Components.UI.ApplicationService.Services.IDialogContainerService DialogContainerService { get { return viewModel?.DialogContainerService; } }

        /// <summary>
        /// The view model itself serves as the tool window manager; this returns null until the
        /// view model is set.
        /// </summary>
        public Phx.Components.UI.ApplicationService.Services.IToolWindowManagerService ToolWindowManager { get { return viewModel; } }

        /// <summary>Gets the view manager service.</summary>
        /// <value>The view manager service.</value>
        public Phx.Components.UI.ApplicationService.Services.IViewManagerService ViewManager { get { return viewModel?.ViewManagerService; } }

        /// <summary>Gets the inter process data service.</summary>
        /// <value>The inter process data service.</value>
        internal IInterProcessData InterProcessData => DependencyInjectionFactory.GetInstance<IInterProcessData>();

        /// <summary>
        ///     The filename and a Mutex to avoid opening the same pattern in different Cobra Instances
        /// </summary>
        internal static (string Filename, Mutex Mutex) FileLockMutex
        {
            get
            {
                return fileLockMutex;
            }
            set
            {
                fileLockMutex = value;
            }
        }

        // Cleanup is declared by the MainWindowService.LoadProjectAndCleanup.cs piece.

        /// <summary>
        ///     Exits the application.
        /// </summary>
        public void Exit()
        {
            // Kind of stupid but ok, i need a window as a parent
            Application.Current.MainWindow?.Close();
        }

        /// <summary>
        /// Creates a pattern through the new pattern dialog while a temporary window stands in as
        /// the main window.
        /// </summary>
        public void NewPatternUsingNewDialog()
        {
            //// A temporary window to lifecycle
            temporaryWindowToHoldLifeCycle = new Window();

            //// Lifecycle is over when all owned windows are closed, when shutdown mode is onlyMainWindowClosed
            Application.Current.MainWindow = temporaryWindowToHoldLifeCycle;

            // The dialog is shown modally, so the temporary window is closed only after the dialog
            // and its Closed handler have run.
            INewPatternDialog dialog = DependencyInjectionFactory.GetInstance<INewPatternDialog>();
            dialog.Closed += OnNewPatternDialogClosed;
            dialog.DoModal(Application.Current.MainWindow);

            CloseTemporaryWindowLifeCycle();
        }

        /// <summary>
        ///     Create Kw Pattern
        /// </summary>
        public void NewKwPatternUsingNewDialog()
        {
            //// A temporary window to lifecycle
            temporaryWindowToHoldLifeCycle = new Window();

            //// Lifecycle is over when all owned windows are closed, when shutdown mode is onlyMainWindowClosed
            Application.Current.MainWindow = temporaryWindowToHoldLifeCycle;

            INewKwPatternDialog dialog = DependencyInjectionFactory.GetInstance<INewKwPatternDialog>();
            dialog.Closed += OnNewKwPatternDialogClosed;
            dialog.DoModal(Application.Current.MainWindow);

            CloseTemporaryWindowLifeCycle();
        }

        /// <summary>
        ///     Create design pattern.
        /// </summary>
        public void NewDesignPatternUsingNewDialog()
        {
            //// A temporary window to lifecycle
            temporaryWindowToHoldLifeCycle = new Window();

            //// Lifecycle is over when all owned windows are closed, when shutdown mode is onlyMainWindowClosed
            Application.Current.MainWindow = temporaryWindowToHoldLifeCycle;

            INewDesignPatternDialog dialog = DependencyInjectionFactory.GetInstance<INewDesignPatternDialog>();
            dialog.Closed += OnNewDesignPatternDialogClosed;
            dialog.DoModal(Application.Current.MainWindow);

            CloseTemporaryWindowLifeCycle();
        }

        /// <summary>
        /// Shows the software update dialog and returns true only when it is valid and the user
        /// confirms with Ok; in that case the temporary window is closed and the dialog is not
        /// closed here.
        /// </summary>
        public bool HandleUpdate()
        {
            // An existing temporary window is reused rather than replaced, so a window created by
            // an earlier step keeps the lifecycle.
            if (temporaryWindowToHoldLifeCycle == null)
            {
                //// A temporary window to lifecycle
                temporaryWindowToHoldLifeCycle = new Window();

                //// Lifecycle is over when all owned windows are closed, when shutdown mode is onlyMainWindowClosed
                Application.Current.MainWindow = temporaryWindowToHoldLifeCycle;
            }

            ISoftwareUpdateDialog dialog = DependencyInjectionFactory.GetInstance<ISoftwareUpdateDialog>();
            if (dialog.IsValid)
            {
                dialog.DoModal(Application.Current.MainWindow);

                if (dialog.ExitState == DialogExitState.Ok)
                {
                    dialog.Cleanup();
                    CloseTemporaryWindowLifeCycle();
                    return true;
                }
            }
            // On an invalid dialog or any result other than Ok, the dialog is cleaned up and
            // closed but the temporary window stays open.
            dialog.Cleanup();
            dialog.Close();
            return false;
        }

        /// <summary>
        ///     Closes the temporary window that holds the lifecycle.
        /// </summary>
        public void CloseTemporaryWindowLifeCycle()
        {
            // Setting the field to null lets later callers create a fresh temporary window instead
            // of reusing a closed one.
            if (temporaryWindowToHoldLifeCycle != null)
            {
                temporaryWindowToHoldLifeCycle.Close();
                temporaryWindowToHoldLifeCycle = null;
            }
        }

        /// <summary>
        ///     Creates a new knitting element.
        /// </summary>
        /// <param name="type">The <see cref="ModuleTypes" /> to create</param>
        public void NewKnittingElementOfType(ModuleTypes type)
        {
            if (temporaryWindowToHoldLifeCycle == null)
            {
                //// A temporary window to lifecycle
                temporaryWindowToHoldLifeCycle = new Window();

                //// Lifecycle is over when all owned windows are closed, when shutdown mode is onlyMainWindowClosed
                Application.Current.MainWindow = temporaryWindowToHoldLifeCycle;
            }

            INewKnittingElementDialog dialog = DependencyInjectionFactory.GetInstance<INewKnittingElementDialog>();
            dialog.Init(type);
            dialog.Closed += OnNewKnittingElementDialogClosed;
            dialog.DoModal(Application.Current.MainWindow);

            CloseTemporaryWindowLifeCycle();
        }

        /// <summary>
        /// Creates a full-range colour arrangement and marks it unmodified so a fresh element does
        /// not prompt for saving.
        /// </summary>
        public void NewColorArrangement()
        {
            //new work element of ColorArrangement
            IColorArrangementData newColorArrangement = ApplicationService.ColorArrangementService.CreateNewColorArrangement(default(FabricType) /* other version: FabricType.Fullrange (no such fabric type here) */);

            InitColorArrangement(newColorArrangement);

            //Status of fresh knitting element equals save
            if (!Errors.Any() && newColorArrangement != null)
            {
                newColorArrangement.PatternProject.ResetModify();
            }
        }

        /// <summary>
        ///     Create new Jacquard module.
        /// </summary>
        public void NewJacquardModule()
        {
            if (temporaryWindowToHoldLifeCycle == null)
            {
                //// A temporary window to lifecycle
                temporaryWindowToHoldLifeCycle = new Window();

                //// Lifecycle is over when all owned windows are closed, when shutdown mode is onlyMainWindowClosed
                Application.Current.MainWindow = temporaryWindowToHoldLifeCycle;
            }

            INewJacquardModuleDialog dialog = DependencyInjectionFactory.GetInstance<INewJacquardModuleDialog>();
            dialog.Init();
            dialog.Closed += OnNewJacquardModuleDialogClosed;
            dialog.DoModal(Application.Current.MainWindow);

            CloseTemporaryWindowLifeCycle();
        }

        /// <summary>
        ///     Create new ModuleArrangement.
        /// </summary>
        public void NewModuleArrangement()
        {
            //new work element of ModuleArrangement
            IModuleArrangementData newModuleArrangement = ApplicationService.ModuleArrangementService.CreateNewModuleArrangement(default(FabricType) /* other version: FabricType.Fullrange (no such fabric type here) */);

            InitModuleArrangement(newModuleArrangement);

            //Status of fresh knitting element equals save
            if (!Errors.Any() && newModuleArrangement != null)
            {
                newModuleArrangement.PatternProject.ResetModify();
            }
        }

        /// <summary>
        ///     Create new PatternElement with empty data.
        /// </summary>
        public void NewPatternElement(int needles = 100, int rows = 100)
        {
            //new work element of PatternElement
            IPatternElementData newPatternElement = DependencyInjectionFactory.GetInstance<IPatternElementData>();
            // Needles and rows default to 100 each, giving a 100 by 100 grid when no size is
            // passed.
            newPatternElement.CreatePatternElement(needles, rows);

            newPatternElement.MetaData.Name = TranslationManager.Translation["NewPatternElement"].ToString();
            newPatternElement.MetaData.Source = PatternElementSource.UserGenerated;

            //Load Templates and Settings
            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(newPatternElement, null);
            // Parameter tables come from the setup template selected through inter-process data,
            // so all instances share the same fully fashioned setup choice.
            DependencyInjectionFactory.GetInstance<IUserTemplates>().LoadParameterTableData(newPatternElement.PatternProject, InterProcessData.GetSelectedSetupTemplateFileFullyFashion(), false);

            InitPatternElement(newPatternElement);
        }

        /// <summary>
        ///     Create new MC Jacquard Pattern Element with empty data.
        /// </summary>
        public void NewMcJacquardPatternElement(int needles = 100, int rows = 100)
        {
            //new work element of PatternElement
            IMcJacquardPatternElementData newMcJacquardPatternElement = DependencyInjectionFactory.GetInstance<IMcJacquardPatternElementData>();
            newMcJacquardPatternElement.CreatePatternElement(needles, rows);
            newMcJacquardPatternElement.MetaData.Name = TranslationManager.Translation["NewMcJacquardPatternElement"].ToString();
            newMcJacquardPatternElement.MetaData.Source = PatternElementSource.UserGenerated;

            //Load Templates and Settings
            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(newMcJacquardPatternElement, null);
            // The MC Jacquard element takes its parameter tables from the same fully fashioned
            // setup template as ordinary pattern elements.
            DependencyInjectionFactory.GetInstance<IUserTemplates>().LoadParameterTableData(newMcJacquardPatternElement.PatternProject, InterProcessData.GetSelectedSetupTemplateFileFullyFashion(), false);

            InitPatternElementForMcJacquard(newMcJacquardPatternElement);
        }

        /// <summary>
        ///     Create MC Jacquard Pattern.
        /// </summary>
        public void NewMcJacquardUsingNewDialog()
        {
            //// A temporary window to lifecycle
            temporaryWindowToHoldLifeCycle = new Window();

            //// Lifecycle is over when all owned windows are closed, when shutdown mode is onlyMainWindowClosed
            Application.Current.MainWindow = temporaryWindowToHoldLifeCycle;

            INewMcJacquardDialog dialog = DependencyInjectionFactory.GetInstance<INewMcJacquardDialog>();
            dialog.Closed += OnNewMcJacquardDialogClosed;
            dialog.DoModal(Application.Current.MainWindow);

            CloseTemporaryWindowLifeCycle();
        }

        /// <summary>
        /// Creates a new Jaquard from Selection in GKS File
        /// </summary>
        /// <param name="file"></param>
        public void NewMcJacquardOfSelectionUsingNewDialog(string file)
        {
            //// We are forced to create a temporary window because certain tasks in this factory create Windows 
            //// which get lost as soon as this method is over. However, we want them to be visible so therefore we have to
            //// create a temporary window whose lifecycle is associated with everything created after this method.
            //// When all windows of the window lifecycle are closed, the application will be shut down.
            //// Closing works in that way that all associated windows are visible as soon as the temporary window is shut down.
            //// Unfortunately, we cannot use the listener solution related to Jacquards in GKS Views because it does not lead to the
            //// desired outcome. Therefore, we have to take the controlling of the dialog into our own hands.

            //// A temporary window to lifecycle
            temporaryWindowToHoldLifeCycle = new Window();

            //// Lifecycle is over when all owned windows are closed, when shutdown mode is onlyMainWindowClosed
            Application.Current.MainWindow = temporaryWindowToHoldLifeCycle;

            INewMcJacquardDialog dialog = DependencyInjectionFactory.GetInstance<INewMcJacquardDialog>();
            dialog.Closed += OnNewMcJacquardFromSelectionDialogClosed;

            IStorageSchema storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            // The latest storage schema is loaded before the import so the temporary file is read
            // against it.
            storageSchema.LoadLatestSchema();

            // The temporary file name is fixed, so each call overwrites the copy left by the
            // previous one in the temp directory.
            string filename = "NewMcJacFromSelection_Temp";

            //New File Name for Import of Copy of GKS
            var copyOfFilename = Phx.Components.Infrastructure.ApplicationSettings.Directories.TempDirectory + filename + ".jac";

            //Import of copy of GKS and load PatternElement
            IMcJacImportExport mcJacImportExport = DependencyInjectionFactory.GetInstance<IMcJacImportExport>();
            // The temp file is imported, its state exported back to the same path, and then
            // imported again below, so the element handed to localisation is read from the freshly
            // written file.
            var originalPatternElementData = mcJacImportExport.ImportMcJacToPatternElement(copyOfFilename);
            var resultExport = mcJacImportExport.ExportMcJac(originalPatternElementData.StateData, copyOfFilename, false);
            if (!resultExport)
            {
                // On a failed export the method returns early, leaving the temporary window open
                // and the dialog unshown.
                return;
            }

            //Localize new, clean PatternElement (needed because is header(width, height)
            ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
            // Localisation rebuilds the element against the original collection, which fills the
            // header width and height used for the dialog size below.
            localizer.LocalizePatternElement(mcJacImportExport.ImportMcJacToPatternElement(copyOfFilename), originalPatternElementData.Collection, out IPatternElementData newModulePatternElementData, false);

            dialog.IsFromSelection = true;
            dialog.PatternElementData = newModulePatternElementData;
            dialog.WidthOfJacquard = newModulePatternElementData.StateData.NrOfNeedles;
            dialog.HeightOfJacquard = newModulePatternElementData.StateData.NrOfRows;
            dialog.DoModal(Application.Current.MainWindow);
            // The passed file is deleted after the modal dialog returns, whatever its result.
            File.Delete(file);

            CloseTemporaryWindowLifeCycle();
        }

        /// <summary>
        ///     Create new Shape for knitting pattern.
        /// </summary>
        public void NewShape()
        {
            if (temporaryWindowToHoldLifeCycle == null)
            {
                //// A temporary window to lifecycle
                temporaryWindowToHoldLifeCycle = new Window();

                //// Lifecycle is over when all owned windows are closed, when shutdown mode is onlyMainWindowClosed
                Application.Current.MainWindow = temporaryWindowToHoldLifeCycle;
            }

            INewLineShapeDialog dialog = DependencyInjectionFactory.GetInstance<INewLineShapeDialog>();
            dialog.Init(null);
            dialog.Closed += OnNewShapeDialogClosed;
            dialog.DoModal(Application.Current.MainWindow);

            CloseTemporaryWindowLifeCycle();
        }

        /// <summary>
        ///     Create new Shape for knitting pattern.
        /// </summary>
        public void NewShapeKw()
        {
            if (temporaryWindowToHoldLifeCycle == null)
            {
                //// A temporary window to lifecycle
                temporaryWindowToHoldLifeCycle = new Window();

                //// Lifecycle is over when all owned windows are closed, when shutdown mode is onlyMainWindowClosed
                Application.Current.MainWindow = temporaryWindowToHoldLifeCycle;
            }

            INewLineShapeKwDialog dialog = DependencyInjectionFactory.GetInstance<INewLineShapeKwDialog>();
            dialog.Init(null);
            dialog.Closed += OnNewShapeKwDialogClosed;
            dialog.DoModal(Application.Current.MainWindow);

            CloseTemporaryWindowLifeCycle();
        }

        /// <summary>
        ///     Create new Shape and grading for knitting pattern.
        /// </summary>
        public void NewShapeGradingDialog()
        {
            if (temporaryWindowToHoldLifeCycle == null)
            {
                //// A temporary window to lifecycle
                temporaryWindowToHoldLifeCycle = new Window();

                //// Lifecycle is over when all owned windows are closed, when shutdown mode is onlyMainWindowClosed
                Application.Current.MainWindow = temporaryWindowToHoldLifeCycle;
            }

            INewGradingShapeDialog dialog = DependencyInjectionFactory.GetInstance<INewGradingShapeDialog>();
            IShapeCollectionGrading gradingShapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollectionGrading>();
            dialog.Init(gradingShapeCollection, false);
            dialog.Closing += OnNewGradingShapeDialogClosing;
            // The splash screen is switched off before the non-modal dialog appears so it does not
            // cover it.
            Phx.Components.Infrastructure.ApplicationSettings.SetSplashscreen(false);
            // The grading shape dialog is shown non-modally, so the temporary window is not closed
            // here and stays open after this method returns.
            dialog.DoNonModal(Application.Current.MainWindow);           
        }

        /// <summary>
        ///     Opens the file.
        /// </summary>
        /// <param name="filename"> The filename that shall be opened. </param>
        /// <returns>
        ///     <c>True</c> if the file is successfully opened or has been opened before and is
        ///     activated, otherwise <c>False</c>
        /// </returns>
        public bool OpenFile(string filename)
        {
            bool result = false;

            if (!string.IsNullOrEmpty(filename))
            {
                // Quotes are stripped because command-line or shell-supplied paths may arrive
                // wrapped in double quotes.
                filename = filename.Replace("\"", string.Empty);

                // A path starting with two slashes is treated as a server location; the download
                // runs to completion synchronously and the local result path replaces the original
                // name, so the lock and the extension below refer to the downloaded copy.
                if (filename.StartsWith("//"))
                {
                    Task<string> downloadFileTask = DownloadFromServer(filename);
                    downloadFileTask.Wait();
                    filename = downloadFileTask.Result;
                }

                string extension = string.Empty;
                // A dot at index zero is not taken as an extension start, so a name such as ".spf"
                // alone yields an empty extension and falls to the error dialog.
                if (filename.LastIndexOf('.') > 0)
                {
                    extension = filename.Substring(filename.LastIndexOf('.'));
                }

                // The mutex name is the path with backslashes replaced by underscores and
                // lowercased, because a named kernel mutex may not contain a backslash outside its
                // namespace prefix. Lowercasing makes two spellings of the same path differing
                // only in case map to one lock, e.g. "C:\Data\A.spf" becomes "c:_data_a.spf". The
                // mutex is requested with initial ownership, so it stays held by this instance for
                // as long as the handle stored in fileLockMutex is kept, and a second instance
                // sees createdNew as false.
                fileLockMutex = new(filename.Replace("\\", "_").ToLower(), new Mutex(true, filename.Replace("\\", "_").ToLower(), out bool createdNew));
                // A false createdNew means another process already owns a mutex of that name, so
                // the file is taken to be open elsewhere; that instance is brought forward and
                // this one reports failure without touching the file.
                if (createdNew == false)
                {
                    PhxMessageBox.Show(TranslationManager.Translation["MainWindow_TaskDialog_PatternAlreadyLoadedError"].ToString(), TranslationManager.Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    InterProcessData.SetActiveInstanceByFileName(filename);
                    return false;
                }

                // lowercase for case switch
                switch (extension.ToLower())
                {
                    case ".sgsf":
                        {
                            // Do first pass for optimization!
                            ProfileOptimization.StartProfile("GradingShape.Startup.Profile");
                            result = this.OpenShapeFile(filename, PatternProjectKind.GradingShapes);
                            break;
                        }

                    case ".gks":
                        {
                            // Do first pass for optimization!
                            ProfileOptimization.StartProfile("GradingShape.Startup.Profile");
                            result = this.OpenShapeFile(filename, PatternProjectKind.GradingShapes);
                            break;
                        }

                    case ".slsf":
                        {
                            // Do first pass for optimization!
                            ProfileOptimization.StartProfile("Shape.Startup.Profile");
                            result = this.OpenShapeFile(filename, PatternProjectKind.LineShapes);
                            break;
                        }

                    case ".slsfkw":
                        {
                            // Do first pass for optimization!
                            ProfileOptimization.StartProfile("ShapeKw.Startup.Profile");
                            result = this.OpenShapeFile(filename, PatternProjectKind.LineShapesKw);
                            break;
                        }

                    case ".srf":
                        {
                            // Do first pass for optimization!
                            ProfileOptimization.StartProfile("ShapeRasterForm.Startup.Profile");
                            result = this.OpenShapeFile(filename, PatternProjectKind.RasterForms);
                            break;
                        }

                    // This case never sets result, so a DXF import always reports false and is not
                    // added to recent files.
                    case ".dxf":
                        {
                            ProcessStarter.OpenDfxImport(filename);
                            break;
                        }

                    case ".sdpf":
                        {
                            // Do first pass for optimization!
                            ProfileOptimization.StartProfile("DesignPattern.Startup.Profile");
                            result = this.OpenDesignPatternFile(filename);
                            break;
                        }

                    case ".shp":
                        {
                            result = this.OpenM1PlusShapeFile(filename);
                            break;
                        }

                    case ".spf":
                        {
                            // Do first pass for optimization!
                            ProfileOptimization.StartProfile("Pattern.Startup.Profile");
                            result = this.OpenPatternFile(filename);
                            break;
                        }

                    case ".spfkw":
                        {
                            // Do first pass for optimization!
                            ProfileOptimization.StartProfile("PatternKw.Startup.Profile");
                            result = this.OpenPatternKwFile(filename);
                            break;
                        }

                    // Both extensions are opened by the same pattern element loader.
                    case ".spef":
                    case ".sprf":
                        {
                            // The startup profile records JIT activity on this first pass so later
                            // starts can compile the same methods ahead.
                            ProfileOptimization.StartProfile("PatternElement.Startup.Profile");
                            result = this.OpenPatternElementFile(filename);
                            break;
                        }

                    case ".smf":
                        {
                            ProfileOptimization.StartProfile("Module.Startup.Profile");
                            result = this.OpenKnittingElementFile(filename);
                            break;
                        }

                    case ".spfm1":
                        {
                            result = this.OpenM1PlusPatternFile(filename);
                            break;
                        }

                    case ".smfm1":
                        {
                            result = this.OpenM1PlusPatternFile(filename);
                            break;
                        }

                    case ".scaf":
                        {
                            // Do first pass for optimization!
                            ProfileOptimization.StartProfile("ColorArrangeElement.Startup.Profile");
                            result = this.OpenColorArrangementFile(filename);
                            break;
                        }

                    case ".smaf":
                        {
                            // Do first pass for optimization!
                            ProfileOptimization.StartProfile("ModuleArrangeElement.Startup.Profile");
                            result = this.OpenModuleArrangementFile(filename);
                            break;
                        }

                    case ".simx":
                        {
                            result = this.OpenSintralCheckFileSimX(filename);
                            break;
                        }

                    case ".jac":
                        {
                            result = this.OpenJacquardFile(filename);
                            break;
                        }

                    default:
                        {
                            TaskDialog dialog = new()
                            {
                                Icon = TaskDialogStandardIcon.Error,
                                Caption = TranslationManager.Translation["Error"].ToString(),
                                InstructionText = TranslationManager.Translation["MainWindow_TaskDialog_TextInvalidFileFormat"].ToString(),
                                Text = extension
                            };
                            dialog.Show();
                        }

                        // Unknown extensions return false after showing the error, skipping the
                        // recent-file registration below; the mutex taken above is still held.
                        return false;
                }

                // Only successful opens with a live main window outside test runs are added to the
                // recent files list.
                if (result && Application.Current.MainWindow != null && true /* other version: !StartupArguments.IsOption(StartOptions.testing) (no such start option here) */)
                {
                    RecentFileService.Add(new Uri(filename));
                }
            }

            return result;
        }

        /// <summary>Starts the time tracking for training.</summary>
        public async void StartTimeTracking()
        {
            // Strips the last path segment of the application directory and then everything after
            // the next backslash, climbing to the parent folder with a trailing backslash. For
            // "C:\App\bin\" this gives "C:\App\bin" and then "C:\App\".
            string filename = ApplicationSettings.Directories.ApplicationDirectory.Substring(0, ApplicationSettings.Directories.ApplicationDirectory.LastIndexOf('\\'));
            filename = filename.Substring(0, filename.LastIndexOf('\\') + 1);

            // Open Pullover pattern
            if (this.OpenShapeFile(filename + "UnitTest\\ShapeReferences\\Eigener_V.sgsf_", PatternProjectKind.GradingShapes))
            {
                // User may not exit immediately
                await Task.Delay(2000);
                // Shutdown waits two seconds after a successful open so the loaded shape is
                // briefly visible.
                Application.Current.Shutdown(0);
            }
        }

        /// <summary>
        /// Loads a shape file and opens the shape to pattern dialog that converts it into patterns
        /// for every size.
        /// </summary>
        public void ConvertPatternAllSizes(string shapeFilePath)
        {
            // Theme resources and the UI language are set up here because this path can run
            // without the usual main window startup.
            Phx.Components.UI.Theme.GenericLoader.Load();
            TranslationManager.CurrentLanguage = ApplicationSettings.Registry.CurrentLanguage;

            var tempWindow = new Window();
            Application.Current.MainWindow = tempWindow;

            IShapeCollection shapeCollection;
            // Only ".slsf" files load as plain shape collections; every other extension, including
            // ".gks" and ".sgsf", is loaded as a grading collection.
            if (System.IO.Path.GetExtension(shapeFilePath).ToLower() != ".slsf")
            {
                shapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollectionGrading>();
            }
            else
            {
                shapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollection>();
            }
            bool isEventsEnabled = ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled;
            // Data change events are turned off during load and start minimisation to avoid change
            // notifications for each edit; the previous setting is restored on both branches.
            ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = false;
            if (shapeCollection.LoadFile(shapeFilePath))
            {
                shapeCollection.MetaData.FilePath = shapeFilePath;
                foreach (ITableItemRefFabricPiece tableFabricPiece in shapeCollection.Grading.TableFabricPiece)
                {
                    // A fabric piece is minimised only when it has a start element and a non-empty
                    // list of row range marks.
                    if (!tableFabricPiece.StartData.StartElementKeyOrId.IsEmpty && tableFabricPiece.StartData.StartRowRangeMarkKeys != null && tableFabricPiece.StartData.StartRowRangeMarkKeys.Length != 0)
                    {
                        IModuleCollection moduleCollection = shapeCollection.PatternProject.ModuleCollection;
                        var module = moduleCollection.GetModuleRegionHost(tableFabricPiece.StartData.StartElementKeyOrId.Key);
                        if (module != null)
                        {
                            // The full module is added to the large backup collection before
                            // minimising, so the original start module stays available after the
                            // reference is replaced.
                            shapeCollection.PatternProject.ModuleCollectionForLargeBackup.AddModule(module.Module);
                            if (DependencyInjectionFactory.GetInstance<IMinimizeKnittingElement>().MinimizeStart(shapeCollection.PatternProject, module.Module, tableFabricPiece.StartData.StartRowRangeMarkKeys, out IModuleData startMinimized))
                            {
                                tableFabricPiece.StartData.StartElementKeyOrId = startMinimized.Key;
                                // After minimisation the piece points at the minimised module and
                                // the row range marks are cleared, since the new module already
                                // holds only the marked rows.
                                tableFabricPiece.StartData.StartRowRangeMarkKeys = null;
                            }
                        }
                    }
                }

                IShapeToPatternDialog shapeToPatternDialog = DependencyInjectionFactory.GetInstance<IShapeToPatternDialog>();
                shapeToPatternDialog.Init(shapeCollection);
                shapeToPatternDialog.Closed += OnShapeToPatternDialogClosed;
                // Events are enabled again before the modal dialog so edits made in the dialog
                // raise change notifications.
                ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = isEventsEnabled;
                shapeToPatternDialog.DoModal(Application.Current.MainWindow);
            }
            else
            {
                ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = isEventsEnabled;
                // A version error gets its own message with the found version and file path; any
                // other failure shows the first error or an empty text.
                if (Errors.FirstOrDefault(err => err.TypeOfError == ErrorType.OnlyForNewerRelease) is {} versionError)
                {
                    new TaskDialog
                    {
                        Icon = TaskDialogStandardIcon.Error,
                        Caption = TranslationManager.Translation["Error"].ToString(),
                        InstructionText = TranslationManager.Translation["MainWindow_String_TextShapeLoadError"].ToString(),
                        Text = string.Format(TranslationManager.Translation["Loading_Version_Error"].ToString(), versionError.Text, shapeFilePath)
                    }.Show();
                }
                else
                {
                    new TaskDialog
                    {
                        Icon = TaskDialogStandardIcon.Error,
                        Caption = TranslationManager.Translation["Error"].ToString(),
                        InstructionText = TranslationManager.Translation["MainWindow_String_TextShapeLoadError"].ToString(),
                        Text = Errors.Any() ? Errors.First().ToString() : string.Empty
                    }.Show();
                }
                // The temporary window is closed only on load failure; on success it remains the
                // main window after the dialog closes.
                tempWindow.Close();
            }
        }       
    }
}
