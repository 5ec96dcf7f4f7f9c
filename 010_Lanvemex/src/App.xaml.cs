/*
 * Starts the WPF sequence editor. The static constructor keeps tooltips open, and the instance
 * constructor sets the application kind and the JIT profile folder. The startup handler then
 * registers the Actipro license, records the UI dispatcher, sets the language, loads a theme and
 * opens the editor window. Each theme choice reads the current theme id from the injected
 * IInterProcessData and falls back to a built-in default when the id is empty or unknown.
 */
using System;
using System.Windows;
using ActiproSoftware.Products;
using Phx.Components.Infrastructure;
using Phx.Components.UI.Theme;
using Phx.Components.Data;
using Phx.Translation;
using Phx.ViewModel;
using Phx.View;
using System.Linq;
using System.Runtime;
using System.Windows.Controls;
using Phx;

namespace Lanvemex
{
    /// <summary>
    /// Interaktionslogik für "App.xaml"
    /// </summary>
    public partial class App : Application
    {
        static App()
        {
            // A duration of Int32.MaxValue milliseconds replaces the default for every UIElement,
            // so tooltips effectively never close by timeout.
            ToolTipService.ShowDurationProperty.OverrideMetadata(
                typeof(UIElement), new FrameworkPropertyMetadata(Int32.MaxValue));
        }

        public App()
        {
            // JIT-Profiling der Anwendung aktivieren (https://docs.microsoft.com/de-de/dotnet/framework/performance/startup-performance-best-practices#profile-just-in-time-jit)
            // hier: im ApplicationSettings, LocalUserStorageIndepended (MultiUser/Local), um die Performance in Terminalserverumgebung zu gewährleisten
            ApplicationSettings.ApplicationKind = ApplicationKind.SequenceEditor;
            ProfileOptimization.SetProfileRoot(ApplicationSettings.Directories.LocalUserStorageIndepended);
        }

        internal void OnApplicationStartup(object sender, StartupEventArgs e)
        {
            // create license object using license key from method argument
            ActiproLicenseManager.RegisterLicense(
              "Example Licensee Ltd",
              "<ACTIPRO-LICENSE-KEY>"
              );

            ApplicationSettings.UIDispatcher = Application.Current.Dispatcher;

            // Anwendungssprache im Memory initialisieren (ggfs. aus Registry holen)
            TranslationManager.CurrentLanguage = ApplicationSettings.Registry.CurrentLanguage;

            var themeInfo = SupportedThemes.DefaultKnittingTheme;
            var currentId = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetCurrentThemeId();
            // The stored id is used only when it is not Guid.Empty and matches an entry in
            // SupportedThemes.Themes; otherwise the knitting default stays selected.
            if (currentId != Guid.Empty && SupportedThemes.Themes.Any(itm => itm.Id == currentId))
                themeInfo = SupportedThemes.Themes.First(itm => itm.Id == currentId);

            ThemeLoader.LoadTheme(themeInfo);

            StartUpMainWindow(e);
        }

        private void StartUpMainWindow(StartupEventArgs e)
        {
            // This runs after the first theme load and before a second lookup that falls back to
            // the pattern default instead of the knitting one.
            GenericLoader.LoadForSetupEditor();

            var themeInfo = SupportedThemes.DefaultPatternTheme;
            var currentId = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetCurrentThemeId();
            if (currentId != Guid.Empty && SupportedThemes.Themes.Any(itm => itm.Id == currentId))
                themeInfo = SupportedThemes.Themes.First(itm => itm.Id == currentId);

            ThemeLoader.LoadTheme(themeInfo);

            var viewModel = new SequenceEditorDialogViewModel();
            // With no arguments the parameterless Init is called; with exactly one argument that
            // argument is passed to Init.
            if (e.Args.Any())
            {
                if (e.Args.Length == 1)
                {
                    viewModel.Init(e.Args[0]);
                }
            }
            else
            {
                viewModel.Init();
            }

            // The object initializer runs after the dialog constructor, so this view model
            // replaces the one the constructor assigned as DataContext.
            var dialog = new SequenceEditorDialog() { DataContext = viewModel };

            dialog.Show();

            Application.Current.MainWindow = dialog;
        }
    }
}
