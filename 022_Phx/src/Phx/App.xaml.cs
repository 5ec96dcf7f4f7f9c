/*
 * Runs the WPF application's start and exit. The constructor sets the application kind, subscribes
 * to message-box messages and may call SN1. OnApplicationStartup then works through a fixed order:
 * uninstall, the native library check, assembly loading, help, installation, license, backup,
 * theme, logging and finally one start action picked from the command-line options. Many of these
 * steps can end the process early through Current.Shutdown. ScShutdown runs either right after the
 * start page is shown or in OnApplicationExit, and isSmartcardClosed keeps the exit handler from
 * repeating it. Unhandled dispatcher exceptions show a report dialog, start a new instance in
 * recover mode and exit with -1.
 */
using ActiproSoftware.Products;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Extensions;
using Phx.Components.Native.NativeExtensions;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.UserControls.Actipro;
using Phx.Components.UI.Dialogs;
using Phx.Components.UI.Dialogs.Common.StartPage;
using Phx.Components.UI.MainWindow;
using Phx.Components.UI.Theme;
using Phx.Components.UI.UserControls.Tree;
using Phx.Components.UI.VmControls.Common.Credit;
using Phx.Translation;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Phx
{
    public partial class App : Application, IEventAggregatorConsumer<MessageBoxMessage>
    {
        /// <summary>
        /// This flag is static and never reset. Once the first dispatcher exception is being
        /// reported, every later one is only marked handled, so a failure inside the report dialog
        /// cannot open a second dialog or start a second recovery instance.
        /// </summary>
        private static bool isExceptionInProgress = false;
        /// <summary>
        /// Set right after ScShutdown runs in the start-page branch, so OnApplicationExit does not
        /// call it a second time.
        /// </summary>
        private bool isSmartcardClosed = false;

        /// <summary>
        /// These are native entry points in the runtime DLL next to the executable. Before SN1 is
        /// called, both the constructor and OnApplicationStartup check with File.Exists that the
        /// DLL is there, because a P/Invoke into a missing DLL throws DllNotFoundException.
        /// </summary>
        [DllImport("Dalranix.Cps.Runtime.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SN0();

        [DllImport("Dalranix.Cps.Runtime.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SN1();

        /// <summary>
        /// The native export is named Shutdown. The C# name ScShutdown keeps it apart from
        /// Application.Shutdown, which this class calls as Current.Shutdown.
        /// </summary>
        [DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "Shutdown")]
        private static extern bool ScShutdown();

        static App()
        {
            // OverrideMetadata may be called only once per type, which is why it sits in the
            // static constructor. The Int32.MaxValue duration, in milliseconds, applies to
            // UIElement and every derived element, so tooltips stay open for as long as the
            // pointer rests on them.
            ToolTipService.ShowDurationProperty.OverrideMetadata(
                    typeof(UIElement), new FrameworkPropertyMetadata(Int32.MaxValue));

        }

        public App()
        {
            
            
            ApplicationSettings.ApplicationKind = ApplicationKind.Cps;
            // Registers this instance as a MessageBoxMessage consumer; such messages arrive at the
            // explicit interface Handle method below.
            EventAggregator.Subscribe(this);
            
            // StartProfile calls in OnApplicationStartup have effect only once a profile root is
            // set. The profiles are stored in the per-user local storage directory.
            ProfileOptimization.SetProfileRoot(ApplicationSettings.Directories.LocalUserStorageIndepended);

            // SN1 is skipped for cursor-operation and initial-install runs and when the runtime
            // DLL is missing. In the missing-DLL case, OnApplicationStartup later reports the
            // problem and exits.
            if (!StartupArguments.IsOption(StartOptions.CursorOperation)
                && !StartupArguments.IsOption(StartOptions.InitialInstall)
                && File.Exists(ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Runtime.dll"))
            {
                SN1();
            }
        }

        #region Event Handling

        void IEventAggregatorConsumer<MessageBoxMessage>.Handle(MessageBoxMessage message)
        {
            // A null text or title becomes an empty string. Error maps to the Stop icon,
            // Information to Information, and any other image value to Warning. The box has only
            // an OK button.
            MessageBox.Show(message.Text ?? string.Empty,
                                        message.Title ?? string.Empty,
                                        MessageBoxButton.OK,
                                        message.Image == MessageBoxMessageImage.Error ? MessageBoxImage.Stop :
                                        message.Image == MessageBoxMessageImage.Information ? MessageBoxImage.Information : MessageBoxImage.Warning);
        }

        #endregion
        
        

        #region Event Triggered Methods

        /// <summary>
        /// Order matters here: each check can call Current.Shutdown and return, so later steps run
        /// only when the earlier ones passed. For example, with the Uninstall option nothing after
        /// the uninstall runs, not even the license registration or the DLL check.
        /// </summary>
        internal void OnApplicationStartup(object sender, StartupEventArgs e)
        {
           
            if (StartupArguments.IsOption(StartOptions.Uninstall))
            {
                DependencyInjectionFactory.GetInstance<ICopyDeployment>().UnInstall();
                Current.Shutdown();
                return;
            }
            
            //Actipro licence registration
            ActiproLicenseManager.RegisterLicense(
                "Example Licensee GmbH",
                "YOUR-ACTIPRO-LICENSE-KEY");

            // This check runs before any native call in this method and before the assemblies
            // below are loaded.
            if (!File.Exists(ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Runtime.dll"))
            {
                MessageBox.Show("A required library is missing. In most cases, this is due to the installed antivirus program.",
                        "Library issue",
                        MessageBoxButton.OK,
                        MessageBoxImage.Stop);
                Current.Shutdown();
                return;
            }
            
            // Each of these assemblies is loaded by full path from the application directory.
            Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + "devDept.Eyeshot.Control.Wpf.v2025.dll");
            Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + "devDept.Eyeshot.v2025.dll");
            Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + "devDept.Eyeshot.x64.v2025.dll");

            // Help mode runs after the DLL check and assembly loading but before language,
            // installation and license handling, and then ends the process.
            if (StartupArguments.IsOption(StartOptions.Help))
            {
                DependencyInjectionFactory.GetInstance<IHelpSystem>().PrepareLocalHelpBackground();
                Current.Shutdown();
                return;
            }
            
            //--- Sprache
            TranslationManager.CurrentLanguage = ApplicationSettings.Registry.CurrentLanguage;

            //--- Es erfolgt die Installation
            var installer = DependencyInjectionFactory.GetInstance<ICopyDeployment>();

            //--- Installation: Wenn die Erstinstallation angefordert wurde,
            //    oder die Verzeichnisse nicht existieren, dann wird
            //    die Repositories neu installiert
            if (StartupArguments.IsOption(StartOptions.InitialInstall) ||
                !Directory.Exists(ApplicationSettings.Directories.LocalUserStorage) ||
                !Directory.Exists(ApplicationSettings.Directories.CustomerRepositoryDirectory) ||
                !Directory.Exists(ApplicationSettings.Directories.DalranixRepositoryDirectory) ||
                Directory.GetFiles(ApplicationSettings.Directories.DalranixRepositoryDirectory).Length < 20)
            {
                //--- Installation wird ausgeführt
                if (!RunInstaller(installer))
                {
                    // Installation runs for the InitialInstall option, for a missing user storage
                    // or repository directory, or for a repository directory with fewer than 20
                    // files (19 files triggers it, 20 does not). When it fails, RunInstaller has
                    // already shown the error, and this return stops startup with exit code -1.
                    Current.Shutdown(-1);
                    return;
                }

                // The current_installation marker in user storage is written only when none
                // exists, so a value stored by an earlier installation is kept.
                if (!File.Exists(ApplicationSettings.Directories.LocalUserStorage + @"current_installation"))
                {
                    File.WriteAllText(ApplicationSettings.Directories.LocalUserStorage + @"current_installation", ApplicationSettings.Directories.ApplicationDirectory);
                }

                // An InitialInstall run ends here with exit code 0, without a license check or any
                // UI.
                if (StartupArguments.IsOption(StartOptions.InitialInstall))
                {
                    Current.Shutdown();
                    return;
                }
            }

            // File extensions are installed on every start that reaches this point, whether or not
            // installation ran.
            installer.InstallFileExtensions();

            //--- Lizenzprüfung
            if (!DependencyInjectionFactory.GetInstance<ILicenseManager>().ApplicationStartup())
            {
                Current.Shutdown();
                return;
            }

         
            var creditModel = new CreditViewModel();
            // IsFirstStartOfToday is read here before it is cleared further down, so the
            // low-credit warning depends on the same flag value as the backup block.
            if (creditModel.IsCoinsLowerWarning && ApplicationSettings.IsFirstStartOfToday)
            {
                MessageBox.Show($"{TranslationManager.Translation["App_LicenseWillExpireSoonMessage"]} \n{creditModel.CurrentCreditTooltip}",
                    $"{TranslationManager.Translation["App_LicenseWillExpireSoonHeader"]}",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            if (!Debugger.IsAttached)
            {
                // With a debugger attached, neither handler is registered, so exceptions reach the
                // debugger instead of the report-and-restart path.
                DispatcherUnhandledException += OnApplicationDispatcherUnhandledException;
                DependencyInjectionFactory.GetInstance<INativeExceptionHandler>().Register();
            }

            //--- Dispatcher wird Begin des Programms im globalen Kontext gespeichert
            ApplicationSettings.UIDispatcher = Current.Dispatcher;
            
            //--- Aufräumen der Verzeichnisse
            ApplicationSettings.Directories.Cleanup();

            //--- Automatisches Backup: nach einem Neustart werden die privaten Daten auf dem Weg 
            //    gesichert, der in den Registrierungsdaten eingestellt ist
            var dataAccess = DependencyInjectionFactory.GetInstance<IInterProcessData>();

            //--- Sicherung: wird einmal am Tag, oder wenn das Benutzerverzeichnis noch nicht existiert,
            //    ausgeführt
            if (ApplicationSettings.IsFirstStartOfToday
                || !Directory.Exists(ApplicationSettings.Directories.UserBackupDirectory))
            {
                //--- Wenn auch die Option eine Sicherung durchzuführen eingestellt wurde,
                //    dann wird sie durchgeführt
                if (dataAccess.GetBackupAndRestoreAutomaticBackupChecked())
                {
                    // The backup runs when IsFirstStartOfToday is true or the user backup
                    // directory is missing, and only if automatic backup is enabled. Its target
                    // path is read from the same inter-process data.
                    DependencyInjectionFactory.GetInstance<IBackupAndRestore>().BackupPrivateData(dataAccess.GetBackupAndRestoreAutomaticBackupPath(), false);
                }

                //--- Wiederherstellungsverzeichnis für Dateien, die nicht wiederhergestellt werden konnten
                DependencyInjectionFactory.GetInstance<IRepositoryProvider>().BuildLostAndFound();

                // The flag is cleared only after both the credit warning and the backup block have
                // read it.
                ApplicationSettings.IsFirstStartOfToday = false;
            }

            //--- Output Watch
            DependencyInjectionFactory.GetInstance<IOutputMessageService>();

            //--- Theme laden
            ThemeInfo selectedTheme = SupportedThemes.DefaultPatternTheme;
            var selectedThemeId = dataAccess.GetCurrentThemeId();
            // An empty Guid, or an id not found in SupportedThemes.Themes, keeps
            // DefaultPatternTheme. For example, a stored id for a theme no longer in the list
            // falls back to the default.
            if (selectedThemeId != Guid.Empty && SupportedThemes.Themes.Any(itm => itm.Id == selectedThemeId))
            {
                selectedTheme = SupportedThemes.Themes.First(itm => itm.Id == selectedThemeId);
            }

            ThemeLoader.LoadTheme(selectedTheme);

            //--- UDP-Logging ggf. einschalten
            if (ApplicationSettings.Registry.IsLogTargetUpd)
            {
                // UDP and file logging are switched on independently, so both, either or neither
                // may be active.
                Log.EnableLogTargetUdp();
            }
            //--- File-Loggig ggf. einschalten
            if (ApplicationSettings.Registry.IsLogTargetFile)
            {
                Log.EnableLogTargetFile();
            }

            // Taskbar progress stays indeterminate until StopTaskbarProgress near the end of this
            // method. Early Shutdown returns skip that call.
            TaskbarProgress.SetTaskbarProgressIndeterminate();

            //--- Prüfung, ob nach Absturz die Übergabe von Datei eingetragen wurde
            if (StartupArguments.IsOption(StartOptions.Recover))
            {
                // Recover last file from crash
                var recoverFilePath = ApplicationSettings.Registry.RecoverFilePath;
                // In recover mode, no other start option is looked at. Startup continues only if
                // the recover file exists, the user answers Yes and the file opens; every other
                // outcome shuts down.
                if (!string.IsNullOrEmpty(recoverFilePath) && File.Exists(recoverFilePath))
                {
                    if (MessageBox.Show(TranslationManager.Translation["MsgBox_Recover_Query"].ToString(),
                                TranslationManager.Translation["MsgBox_Recover_Title"].ToString(),
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        SN1();
                        if (!DependencyInjectionFactory.GetInstance<IMainWindowService>().OpenFile(recoverFilePath))
                        {
                            Current.Shutdown();
                            return;
                        }
                    }
                    else
                    {
                        Current.Shutdown();
                        return;
                    }
                }
                else
                { 
                    Current.Shutdown();
                    return;
                }
            }
            else
            {
                var mainService = DependencyInjectionFactory.GetInstance<IMainWindowService>();
                // When CheckUpdates is true and HandleUpdate returns true, this instance exits
                // without opening anything.
                if (ApplicationSettings.CheckUpdates())
                {
                    if (mainService.HandleUpdate())
                    {
                        Current.Shutdown();
                        return;
                    }
                }

                // Only the first matching option in this chain runs, so an earlier option wins
                // when several are given. Most branches start a named JIT profile before their
                // action.
                if (StartupArguments.IsOption(StartOptions.NewShape))
                {
                    ProfileOptimization.StartProfile("NewShape.Startup.Profile");
                    mainService.NewShape();
                }
                else if (StartupArguments.IsOption(StartOptions.NewShapeKw))
                {
                    ProfileOptimization.StartProfile("NewShapeKw.Startup.Profile");
                    mainService.NewShapeKw();
                }
                else if (StartupArguments.IsOption(StartOptions.NewPatternMc))
                {
                    ProfileOptimization.StartProfile("NewPattern.Startup.Profile");
                    mainService.NewPatternUsingNewDialog();
                }
                else if (StartupArguments.IsOption(StartOptions.NewKwPattern))
                {
                    ProfileOptimization.StartProfile("NewKwPattern.Startup.Profile");
                    mainService.NewKwPatternUsingNewDialog();
                }
                else if (StartupArguments.IsOption(StartOptions.NewKnittingelement))
                {
                    ProfileOptimization.StartProfile("NewKnittingelement.Startup.Profile");
                    mainService.NewKnittingElementOfType(Components.Data.PatternData.KnittingElements.ModuleTypes.DrawingModule);
                }
                else if (StartupArguments.IsOption(StartOptions.NewPatternelement))
                {
                    ProfileOptimization.StartProfile("NewPatternelement.Startup.Profile");
                    mainService.NewPatternElement(100, 100);
                }
                else if (StartupArguments.IsOption(StartOptions.NewMcJacquardPatternelement))
                {
                    ProfileOptimization.StartProfile("NewMcJacquardPatternelement.Startup.Profile");
                    mainService.NewMcJacquardUsingNewDialog();
                }
                else if (StartupArguments.IsOption(StartOptions.NewMcJacquardPatternelementFromSelection))
                {
                    ProfileOptimization.StartProfile("NewMcJacquardSelectionPatternelement.Startup.Profile");
                    // This branch, like the other branches that use Files.First(), expects at
                    // least one file argument; First() throws InvalidOperationException on an
                    // empty list.
                    mainService.NewMcJacquardOfSelectionUsingNewDialog(StartupArguments.Files.First());
                }
                else if (StartupArguments.IsOption(StartOptions.NewLacElement))
                {
                    // Creates the same element type as NewKnittingelement, but without
                    // starting a profile.
                    mainService.NewKnittingElementOfType(Components.Data.PatternData.KnittingElements.ModuleTypes.DrawingModule);
                }
                else if (StartupArguments.IsOption(StartOptions.ConvertSizesToPattern))
                {
                    ProfileOptimization.StartProfile("SizesToPattern.Startup.Profile");
                    //--- Wenn eine die Datei mit den Größenwerten angegeben wurde, dann wird die verwendet
                    if (StartupArguments.Files.Any())
                    {
                        var sizesFile = StartupArguments.Files.First();
                        mainService.ConvertPatternAllSizes(sizesFile);
                    }
                    //--- Andernfalls eine ID
                    else
                    {
                        var sizeId = StartupArguments.GetOptionValue(StartOptions.ConvertSizesToPattern);
                        // Without a file argument, the option value must be a GUID string, because
                        // Guid.Parse throws FormatException otherwise. The same holds for the Open
                        // branches below that parse option values.
                        mainService.ConvertPatternAllSizes(Guid.Parse(sizeId));
                    }
                }
                else if (StartupArguments.IsOption(StartOptions.ConvertImageToPattern))
                {
                    ProfileOptimization.StartProfile("ImageToPattern.Startup.Profile");
                    mainService.ConvertImageToPattern(StartupArguments.Files.First());
                }
                else if (StartupArguments.IsOption(StartOptions.NewColorArrangement))
                {
                    mainService.NewColorArrangement();
                }
                // other version: StartOptions.NewAdvancedKnittingElement (ModuleTypes.AdvancedArea: no such module type here)
                // else if (StartupArguments.IsOption(StartOptions.NewAdvancedKnittingElement))
                // {
                //     mainService.NewKnittingElementOfType(Components.Data.PatternData.KnittingElements.ModuleTypes.AdvancedArea);
                // }
                else if (StartupArguments.IsOption(StartOptions.NewModuleArrange))
                {
                    mainService.NewModuleArrangement();
                }
                else if (StartupArguments.IsOption(StartOptions.NewJacquardKnittingElement))
                {
                    mainService.NewKnittingElementOfType(Components.Data.PatternData.KnittingElements.ModuleTypes.JacquardElement);
                }
                else if (StartupArguments.IsOption(StartOptions.OpenKnittingElement))
                {
                    ProfileOptimization.StartProfile("KnittingElementDB.Startup.Profile");
                    mainService.OpenKnittingElement(
                        Guid.Parse(StartupArguments.GetOptionValue(StartOptions.OpenKnittingElement)));
                }
                else if (StartupArguments.IsOption(StartOptions.OpenPatternElement))
                {
                    ProfileOptimization.StartProfile("PatternElement.Startup.Profile");
                    mainService.OpenPatternElement(
                        Guid.Parse(StartupArguments.GetOptionValue(StartOptions.OpenPatternElement)));
                }
                else if (StartupArguments.IsOption(StartOptions.OpenColorArrangement))
                {
                    ProfileOptimization.StartProfile("ColorArrangeElement.Startup.Profile");
                    mainService.OpenColorArrangement(
                        Guid.Parse(StartupArguments.GetOptionValue(StartOptions.OpenColorArrangement)));
                }
                else if (StartupArguments.IsOption(StartOptions.OpenModuleArrange))
                {
                    ProfileOptimization.StartProfile("ModuleArrangeElement.Startup.Profile");
                    mainService.OpenModuleArrangement(
                        Guid.Parse(StartupArguments.GetOptionValue(StartOptions.OpenModuleArrange)));
                }
                else if (StartupArguments.IsOption(StartOptions.OpenUsingDxfImport))
                {
                    mainService.OpenShapeFromDxfImport(StartupArguments.Files.First());
                }
                else if (StartupArguments.IsOption(StartOptions.ConvertKwShapeToKwPattern))
                {
                    ProfileOptimization.StartProfile("KwShapeToKwPattern.Startup.Profile");
                    mainService.ConvertKwShapeToKwPattern(StartupArguments.Files.First());
                }
                else if (StartupArguments.IsOption(StartOptions.OpenLineShape))
                {
                    ProfileOptimization.StartProfile("LineShape.Startup.Profile");
                    mainService.OpenLineShape(Guid.Parse(StartupArguments.GetOptionValue(StartOptions.OpenLineShape)));
                }
                else if (StartupArguments.IsOption(StartOptions.OpenGradingShape))
                {
                    ProfileOptimization.StartProfile("GradingShape.Startup.Profile");
                    mainService.OpenGradingShape(Guid.Parse(StartupArguments.GetOptionValue(StartOptions.OpenGradingShape)));
                }
                //--- Wenn eine Start-Dateiangabe erfolgte, dann wird versucht die zu öffnen
                //    wenn nicht, aber eine Exception auftritt, dann wird der Startupscreen 
                //    geöffnet
                else if (StartupArguments.Files.Any())
                {
                    // A failed open requests shutdown but does not return, so the steps after this
                    // chain still run.
                    if (!DependencyInjectionFactory.GetInstance<IMainWindowService>().OpenFile(StartupArguments.Files.First()))
                    {
                        Current.Shutdown();
                    }
                }
                else
                {
                    //--- Das Startpage-Screen wird angezeigt
                    ProfileOptimization.StartProfile("StartupPage.Startup.Profile");
                    //NOTE: Generic laden, da diese hier benötigt werden
                    GenericLoader.Load();

                    var startPageDlg = DependencyInjectionFactory.GetInstance<IStartPageDialog>();
                    // The start page becomes MainWindow and is shown non-modally. ScShutdown then
                    // runs here, and the flag it sets keeps OnApplicationExit from repeating it.
                    MainWindow = (Window)startPageDlg;
                    startPageDlg.DoNonModal(null, false);

                    ScShutdown();
                    isSmartcardClosed = true;

                    mainService.CloseTemporaryWindowLifeCycle();
                }
            }

            TaskbarProgress.StopTaskbarProgress();
            // These steps are reached by every path through the option chain that does not return
            // early, including the failed-open case. SN0 is the last step of startup.
            SN0();
        }

        internal void OnApplicationExit(object sender, ExitEventArgs e)
        {
            // ScShutdown runs at exit only if the start-page branch has not already called it.
            if (!isSmartcardClosed)
            {
                ScShutdown();
            }
        }

        /// <summary>
        /// Unbehandelte Exception des Dispatchers
        /// </summary>
        internal void OnApplicationDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Null event args get an InvalidProgramException, so the report dialog still has an
            // exception to show.
            var exception = e != null ? e.Exception : new InvalidProgramException();

            if (isExceptionInProgress)
            {
                if (e != null)
                {
                    e.Handled = true;
                }

                return;
            }

            isExceptionInProgress = true;
            var msgBox = new ExceptionReportDialog(exception);
            // ShowDialog blocks until the report closes. Only after that is the exception marked
            // handled and the restart launched.
            msgBox.ShowDialog();

            if (e != null)
            {
                e.Handled = true;
            }

            //--- Starten einer neuen Instanz mit dem Kommando Wiederherstellung
            ProcessStarter.StartPhxApp("-recover -nosp");

            // The replacement instance is started with "-recover -nosp" before this one exits with
            // code -1.
            Current.Shutdown(-1);
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Installation der Bibliotheken und Repositories
        /// </summary>
        private static bool RunInstaller(ICopyDeployment installer)
        {
            string error;
            if (!installer.Start(out error))
            {
                // The Windows Forms MessageBox is used here. The reason line is appended only when
                // the installer returned a non-empty error.
                System.Windows.Forms.MessageBox.Show("Copy deployment failed!" + (string.IsNullOrEmpty(error) ? string.Empty : "\nReason: " + error), "Installation has raised an error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                // Shutdown is requested here, and the caller then also calls Shutdown(-1) before
                // returning.
                Current.Shutdown();
                return false;
            }
            return true;
        }
        #endregion
    }
}
