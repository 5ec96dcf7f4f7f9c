/*
 * Starts the user template editor. The constructor sets the application kind and the JIT profile
 * folder. The startup handler registers localized messages with a native library, starts that
 * library, and checks the error code and license bits it returns. StartUpMainWindow runs only when
 * startup succeeds, a required license bit is set and the card check passes; it loads the theme,
 * opens files named on the command line and shows the main window. Every other outcome shows a
 * message and shuts the application down. On exit the native library is shut down.
 */
using System;
using System.Linq;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

using ActiproSoftware.Products;
using ActiproSoftware.Windows.Themes;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.Dialogs;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Theme;
using Phx.Components.UserTemplateEditor.View.MainWindow;
using Phx.Components.UserTemplateEditor.ViewModel.MainWindow;
using Phx.Translation;



namespace Phx.Components.UserTemplateEditor
{
    public partial class App : Application
    {
        #region Variables
        
        /// <summary>
        /// This static guard makes only the first unhandled exception show a report; any later ones
        /// are marked handled and ignored.
        /// </summary>
        private static bool IsExceptionInProgress;

        /// <summary>
        /// Every DllImport in this class binds to this one native library.
        /// </summary>
        private const string DllName = "Dalranix.Cps.Runtime.dll";

        #endregion

        // DLL from Card
        [DllImport(DllName, EntryPoint = "Startup")]
        private static extern int ScStartup(out int pdwActiveLicenceBits); 
        
        /// <summary>
        /// Registers a display text for a message id in the native library. The bool it returns is
        /// discarded at every call.
        /// </summary>
        [DllImport(DllName, EntryPoint = "AddPhxMessageText")]
        private static extern bool AddPhxMessageText(uint msgId, [MarshalAs(UnmanagedType.LPWStr)] string msgText);

        [DllImport(DllName, EntryPoint = "Shutdown")]
        private static extern bool ScShutdown();
        
        /// <summary>
        /// Called only after Startup has returned NoError and a license bit has matched.
        /// </summary>
        [DllImport(DllName, EntryPoint = "ChkCard")]
        private static extern bool ChkCard();
        
        /// <summary>
        /// Both settings are made here, before the Startup event handler runs.
        /// </summary>
        public App()
        {
            ApplicationSettings.ApplicationKind = ApplicationKind.UserTemplateEditor;

            // Sets the folder where the runtime keeps its multicore JIT profile.
            ProfileOptimization.SetProfileRoot(ApplicationSettings.Directories.LocalUserStorageIndepended);
        }

        #region Methods

        /// <summary>
        /// Each branch either calls StartUpMainWindow or shows a message box and calls Shutdown.
        /// Shutdown does not leave the method, so the branches must stay mutually exclusive.
        /// </summary>
        internal void OnApplicationStartup(object sender, StartupEventArgs e)
        {
            {
                {
                    // Activpro License

                    ActiproLicenseManager.RegisterLicense(
                        "Example Licensee Ltd", "YOUR-ACTIPRO-LICENSE-KEY");
                }

                // With a debugger attached the handler is not installed, so exceptions reach the
                // debugger instead of the report dialog.
                if (!System.Diagnostics.Debugger.IsAttached)
                {
                    DispatcherUnhandledException += OnApplicationDispatcherUnhandledException;
                }
            }

            // The dispatcher and the language are set before any translation lookup below.
            ApplicationSettings.UIDispatcher = Current.Dispatcher;
            TranslationManager.CurrentLanguage = ApplicationSettings.Registry.CurrentLanguage;

            var version = "DALRANIX-CPS 2.11.3700.0";

            // The Null message id receives the version text rather than a translation.
            _ = App.AddPhxMessageText((uint)SystemMessage.Null, version);
            _ = App.AddPhxMessageText((uint)SystemMessage.InsertCard, TranslationManager.Translation["Smartcard_InsertCard"].ToString());
            _ = App.AddPhxMessageText((uint)SystemMessage.CardLimit, TranslationManager.Translation["Smartcard_CardLimit"].ToString());
            _ = App.AddPhxMessageText((uint)SystemMessage.CardInvalid, TranslationManager.Translation["Smartcard_CardInvalid"].ToString());
            _ = App.AddPhxMessageText((uint)SystemMessage.ReaderNotFound, TranslationManager.Translation["Smartcard_ReaderNotFound"].ToString());
            _ = App.AddPhxMessageText((uint)SystemMessage.ApiNotFound, TranslationManager.Translation["Smartcard_ApiNotFound"].ToString());
            _ = App.AddPhxMessageText((uint)SystemMessage.CardNotAvailable, TranslationManager.Translation["Smartcard_CardNotAvailable"].ToString());
            _ = App.AddPhxMessageText((uint)SystemMessage.CardInitFailed, TranslationManager.Translation["Smartcard_CardInitFailed"].ToString());
            _ = App.AddPhxMessageText((uint)SystemMessage.CardChanged, TranslationManager.Translation["Smartcard_CardChanged"].ToString());

            // The message texts are registered before this call. activeLicenseBits is tested only
            // in the NoError case.
            var scStartupError = App.ScStartup(out int activeLicenseBits);
            if (scStartupError == SmartcardError.SCARD_E_INVALID_PARAMETER)
            {
                _ = PhxMessageBox.Show(TranslationManager.Translation["Smartcard_IpcDataVersionIncompatible"].ToString(), version);

                Application.Current.Shutdown();
            }
            else if (scStartupError == SmartcardError.ApiNotInitializedError || scStartupError == SmartcardError.InvalidParameterError)
            {
                _ = PhxMessageBox.Show(TranslationManager.Translation["Smartcard_ImageUpdateNeccessary"].ToString(), version);

                Application.Current.Shutdown();
            }
            else
            {
                switch (scStartupError)
                {
                    case SmartcardError.NoError:
                        // The mask combines two bits, so either license alone passes. A value with
                        // only the UserTemplateEditor bit set is enough.
                        if ((activeLicenseBits & ((int)SmartcardBits.Cad | (int)SmartcardBits.UserTemplateEditor)) != 0)
                        {
                            if (!App.ChkCard())
                            {
                                _ = PhxMessageBox.Show(TranslationManager.Translation["Smartcard_CardIoError"].ToString(), version);

                                Application.Current.Shutdown();
                            }
                            else
                            {
                                StartUpMainWindow(e);
                            }
                        }
                        else
                        {
                            _ = PhxMessageBox.Show(TranslationManager.Translation["Smartcard_NoValidLicense"].ToString(), version);

                            Application.Current.Shutdown();
                        }
                        break;

                    // An unknown reader and multiple readers give the same message, without an
                    // error code.
                    case SmartcardError.SCARD_E_UNKNOWN_READER:
                    case SmartcardError.MultipleReaderError:
                        _ = PhxMessageBox.Show(TranslationManager.Translation["Smartcard_NoValidCardFound"].ToString(), version);
                        Application.Current.Shutdown();
                        break;

                    default:
                        // Any other code is appended on a new line in parentheses, so the user
                        // sees its numeric value.
                        _ = PhxMessageBox.Show(TranslationManager.Translation["Smartcard_NoValidCardFound"].ToString() + "\n(" + scStartupError + ")", version);
                        Application.Current.Shutdown();
                        break;
                }
            }
        }

        private void StartUpMainWindow(StartupEventArgs e)
        {
            // Runs once per process. Resources.Add below throws if the key is already present.
            GenericLoader.LoadForSetupEditor();

            // Load Theme
            var theme = SupportedThemes.DefaultPatternTheme;
            // An empty id, or an id that matches no supported theme, leaves the default pattern
            // theme in place.
            var lastThemeId = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetCurrentThemeId();
            if (lastThemeId != Guid.Empty && SupportedThemes.Themes.Any(itm => itm.Id == lastThemeId))
            {
                theme = SupportedThemes.Themes.First(itm => itm.Id == lastThemeId);
            }

            ThemeLoader.LoadTheme(theme);

            // The brush is chosen after LoadTheme, so it follows the theme that was just applied:
            // dark gray for a dark theme, white otherwise.
            App.Current.Resources.Add(AssetResourceKeys.LegacyRibbonTabControlBackgroundNormalBrushKey,
                ThemeManager.IsDarkTheme(ThemeManager.CurrentTheme) ? new SolidColorBrush(Color.FromRgb(35, 35, 37)) : new SolidColorBrush(Color.FromRgb(255, 255, 255)));

            // Create MainWindowViewModel
            var viewModel = new MainWindowUserTemplateEditorViewModel();

            // With no arguments, the window opens without a file.
            if (e.Args.Any())
            {
                if (e.Args.Length == 1)
                {
                    // if double click ctpl Dateiname geht er in den Else-Zweig nur wenn ein Pfad was enthält bzw. nicht mit "" startet
                    viewModel.LoadFile(e.Args[0], string.Empty);
                }
                else if (e.Args.Length > 1)
                {
                    // rechts-click to file and send to UserTemplateEditor.exe startup with multiple arguments
                    var file = e.Args[e.Args.Length - 1];
                    // Only this lowercased copy is used for the extension test. The path is
                    // rebuilt below from the original arguments.
                    file = file.ToLower();
                    // If the last argument contains neither extension, nothing is loaded.
                    if (file.Contains(".ctpl") || file.Contains(".tpl"))
                    {
                        string path = string.Empty;
                        // The arguments are joined with single spaces, so a path the shell split
                        // at spaces comes back together. For example, "C:\My" and "Data\a.ctpl"
                        // become "C:\My Data\a.ctpl".
                        for (int i = 0; i < e.Args.Length; ++i)
                        {
                            if (i != e.Args.Length - 1)
                            {
                                path += e.Args[i] + " ";
                            }
                            else
                            {
                                path += e.Args[i];
                            }
                        }

                        viewModel.LoadFile(path, string.Empty);
                    }
                }
            }

            // Create MainWindow and set DataContext + Show
            var mainWindow = new MainWindowUserTemplateEditor
            {
                DataContext = viewModel
            };

            // MainWindow is assigned before Show, so the application treats this window as its
            // main window.
            Application.Current.MainWindow = mainWindow;
            mainWindow.Show();
        }

        internal void OnApplicationExit(object sender, ExitEventArgs e)
        {
            // Releases the native library that OnApplicationStartup started. Its result is
            // ignored.
            _ = App.ScShutdown();
        }

        internal void OnApplicationDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs? e)
        {
            // When no event args are supplied, a placeholder exception is reported instead.
            var ex = e?.Exception ?? new InvalidProgramException();

            // not thread safe
            if (IsExceptionInProgress)
            {
                if (e != null)
                {
                    e.Handled = true;
                }

                return;
            }
            // The flag is set before the modal dialog opens, so an exception raised while the
            // dialog is showing is swallowed instead of opening a second report.
            IsExceptionInProgress = true;

            new ExceptionReportDialog(ex).ShowDialog();

            if (e != null)
            {
                e.Handled = true;
            }

            // Exit code -1 marks the abnormal end after the report has been closed.
            Application.Current.Shutdown(-1);
        }
        #endregion
    }
}
