/*
 * Starts the DXF import application. The constructor preloads assemblies, sets the application
 * kind and the JIT profile root. The startup handler registers the control library license,
 * optionally switches to software rendering and hooks the unhandled-exception report. It then
 * stores the dispatcher and language and runs the license check. Only if that check passes does it
 * build the main window and its view model, apply the stored theme, load a file named on the
 * command line and show the window. On exit a native shutdown function is called.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.Dialogs;
using Phx.Components.UI.Theme;
using ActiproSoftware.Products;
using ActiproSoftware.Windows.Themes;
using Phx.Translation;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using Phx.Components.DxfImport.MainWindow.View.MainWindow;
using Phx.Components.DxfImport.MainWindow.ViewModel.MainWindow;
using System.Configuration;
using System.Windows.Interop;
using System.Windows.Threading;
using AssemblyExtensions = Phx.Components.Infrastructure.AssemblyExtensions;

namespace Phx.Components.DxfImport
{
    /// <summary>
    /// Application start point
    /// </summary>
    public partial class App : System.Windows.Application
    {
        #region Interface

        #region Ctrs

        /// <summary>
        /// Initializes a new instance of the <see cref="App"/> class.
        /// </summary>
        public App()
        {
            Assembly.Load(AssemblyExtensions.FormatFullQualifiedName("Dalranix.Cps.Vision"));
            Assembly.Load(AssemblyExtensions.FormatFullQualifiedName("Dalranix.Cps.Vision"));
            Assembly.Load(AssemblyExtensions.FormatFullQualifiedName("Dalranix.Cps.Vision"));
            // The file name is appended directly, so ApplicationDirectory must end with a path
            // separator.
            Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + @"ActiproSoftware.Ribbon.Wpf.dll");
            Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + @"ActiproSoftware.Shared.Wpf.dll");
            Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + @"ActiproSoftware.Docking.Wpf.dll");
            Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + @"devDept.Eyeshot.Control.Wpf.v2025.dll");
            Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + @"devDept.Eyeshot.v2025.dll");
            Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + @"devDept.Eyeshot.x64.v2025.dll");
            Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + "NCalc.Core.dll");
            Assembly.Load(AssemblyExtensions.FormatFullQualifiedName("Dalranix.Cps.Vision"));

            // Set in the constructor, before any startup code that reads it.
            ApplicationSettings.ApplicationKind = ApplicationKind.DxfImport;

            //Enable multicore just-in-time compilation (profiling)
            ProfileOptimization.SetProfileRoot(ApplicationSettings.Directories.LocalUserStorageIndepended);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Guards against re-entry while the report dialog is open. It is never reset because
        /// handling always ends in shutdown.
        /// </summary>
        private static bool IsExceptionInProgress;

        #endregion

        #region Methods

        internal void OnApplicationStartup(object sender, StartupEventArgs e)
        {
            ActiproLicenseManager.RegisterLicense("Example Licensee", "YOUR-ACTIPRO-LICENSE-KEY");

            //Software rendering only
            if ((bool)new AppSettingsReader().GetValue("SR", typeof(bool)))
                RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;

            // With a debugger attached the handler is left off, so exceptions break in the
            // debugger instead of showing the report dialog.
            if (!Debugger.IsAttached)
                DispatcherUnhandledException += OnApplicationDispatcherUnhandledException;

            // Stores the UI dispatcher in the shared settings before the license check and window
            // creation.
            ApplicationSettings.UIDispatcher = Current.Dispatcher;
            TranslationManager.CurrentLanguage = ApplicationSettings.Registry.CurrentLanguage;

            var licenseManager = DependencyInjectionFactory.GetInstance<ILicenseManager>();
            // If the license check fails, the application shuts down and no main window is
            // created.
            if (!licenseManager.ApplicationStartup())
            {
                Current.Shutdown();
                return;
            }

            StartUpMainWindow(e);
        }

        private void StartUpMainWindow(StartupEventArgs e)
        {
            GenericLoader.Load();

            var mainWindowViewModel = new MainWindowDxfImportViewModel();
            var mainWindow = new MainWindowDxfImport()
            {
                DataContext = mainWindowViewModel,
            };

            // The stored theme id replaces the default only when it is non-empty and matches a
            // supported theme. An unknown id falls back to the default.
            ThemeInfo theme = SupportedThemes.DefaultPatternTheme;
            var themeId = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetCurrentThemeId();
            if (themeId != Guid.Empty && SupportedThemes.Themes.Any(itm => itm.Id == themeId))
                theme = SupportedThemes.Themes.First(itm => itm.Id == themeId);
            ThemeLoader.LoadTheme(theme);
            // The ribbon tab background is picked from ThemeManager.CurrentTheme after LoadTheme
            // has run: RGB 35,35,37 for dark themes, white otherwise.
            Application.Current.Resources.Add(AssetResourceKeys.LegacyRibbonTabControlBackgroundNormalBrushKey, ThemeManager.IsDarkTheme(ThemeManager.CurrentTheme) ? new SolidColorBrush(Color.FromRgb(35, 35, 37)) : new SolidColorBrush(Color.FromRgb(255, 255, 255)));

            if (e.Args.Any())
            {
                if (e.Args.Length == 1)
                {
                    // A single argument is taken as the complete file path.
                    mainWindowViewModel.LoadFile(e.Args[0]);
                }
                else if (e.Args.Length > 1)
                {
                    // Several arguments are treated as one path split at spaces and rejoined with
                    // single spaces, but only when the last one contains ".dxf" in any case.
                    // Example: "C:\My" and "Files\a.dxf" become "C:\My Files\a.dxf". Otherwise no
                    // file is loaded.
                    if (e.Args[e.Args.Length - 1].ToLower().Contains(".dxf"))
                    {
                        string tempFileName = string.Empty;
                        for (int i = 0; i < e.Args.Length; i++)
                        {
                            // Every argument except the last gets a trailing space, so the result
                            // has no space at either end.
                            if (i != e.Args.Length - 1)
                            {
                                tempFileName = tempFileName + e.Args[i] + " ";
                            }
                            else
                            {
                                tempFileName += e.Args[i];
                            }
                        }

                        mainWindowViewModel.LoadFile(tempFileName);
                    }
                }
            }

            // The file is already loaded into the view model before the window is shown.
            Current.MainWindow = mainWindow;
            mainWindow.Show();
        }

        internal void OnApplicationExit(object sender, ExitEventArgs e)
        {
            // The native shutdown's return value is ignored.
            ScShutdown();
        }

        internal void OnApplicationDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // A null argument is replaced by a placeholder exception, so the dialog always has
            // something to show.
            var exception = e?.Exception ?? new InvalidProgramException();

            // A second exception raised while the dialog is open is marked handled and otherwise
            // ignored.
            if (IsExceptionInProgress)
            {
                if (e != null)
                    e.Handled = true;

                return;
            }

            IsExceptionInProgress = true;

            // ShowDialog runs a nested message loop, so further dispatcher exceptions can reach
            // this handler before it returns; the flag above covers that case.
            new ExceptionReportDialog(exception).ShowDialog();

            if (e != null)
                e.Handled = true;

            // Ends the process with exit code -1 after the report.
            Current.Shutdown(-1);
        }

        #endregion

        private const string DllName = "Dalranix.Cps.Runtime.dll";

        /// <summary>
        /// Binds the native "Shutdown" export under the name ScShutdown; the DLL is resolved on the
        /// first call.
        /// </summary>
        [DllImport(DllName, EntryPoint = "Shutdown")]
        private static extern bool ScShutdown();
        #endregion
    }
}
