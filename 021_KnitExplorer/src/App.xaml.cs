/*
 * Runs the desktop application's startup and shutdown. The constructors set process-wide defaults.
 * OnApplicationStartup then moves through a fixed order: install if needed, apply settings and the
 * error handler, do the once-a-day backup and lost-and-found work, check the license, import the
 * yarn database on a first start, and finally open the main window. StartUpMainWindow loads the
 * theme, picks the project to show and creates the window with its view model. Exit calls the
 * native Shutdown entry point, and an unhandled UI-thread exception shows one report dialog and
 * ends the process with code -1.
 */
using System;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Business;
using KnitExplorer.MainWindow.ViewModel.MainWindow;
using KnitExplorer.MainWindow.View.MainWindow;
using Phx.Components.UI.Dialogs;
using Phx.Components.UI.VmControls.Common.Credit;
using System.Diagnostics;
using ActiproSoftware.Products;
using ActiproSoftware.Windows.Themes;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.Data.PatternData.PatternProject;
using System.Reflection;
using System.Windows.Media;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Interop;
using Phx.Components.UI.Theme;
using Phx.Components.UI;
using Phx.Translation;
using System.Configuration;
using System.Runtime;
using System.Runtime.InteropServices;

namespace KnitExplorer
{
	public partial class App : Application
	{
		/// <summary>
		/// Set by the first reported exception and never cleared, because that path always ends in
		/// shutdown; any exception arriving meanwhile is marked handled without a second dialog.
		/// </summary>
		private static bool isExceptionInProgress;
		private const string DllName = "Dalranix.Cps.Runtime.dll";

		static App()
		{
			// Runs once per process, which matters because overriding metadata twice for the same
			// type throws; Int32.MaxValue milliseconds keeps every tooltip open until the pointer
			// leaves.
			FrameworkPropertyMetadata toolTipMetadata = new FrameworkPropertyMetadata(Int32.MaxValue);
			ToolTipService.ShowDurationProperty.OverrideMetadata(typeof(UIElement), toolTipMetadata);
		}

		public App()
		{
			ApplicationSettings.ApplicationKind = ApplicationKind.KnitExplorer;
			// Gives the JIT profiles a per-user folder that does not depend on the installation.
			ProfileOptimization.SetProfileRoot(ApplicationSettings.Directories.LocalUserStorageIndepended);
		}

		internal void OnApplicationStartup(System.Object sender, System.Windows.StartupEventArgs e)
		{
			ActiproLicenseManager.RegisterLicense("Example Licensee", "YOUR-ACTIPRO-LICENSE-KEY");
			// Plain string concatenation, so ApplicationDirectory must end with a path separator;
			// the same holds for the marker file path below.
			Assembly.LoadFrom(ApplicationSettings.Directories.ApplicationDirectory + "MessagePack.dll");
			
			ICopyDeployment copyDeployment = DependencyInjectionFactory.GetInstance<ICopyDeployment>();
			bool firstStart = false;
			// Installation runs when the Setup option is given or either the user storage or
			// customer repository directory is missing. If it fails, the app exits with -1; with
			// Setup it exits with 0 after installing; otherwise this counts as a first start.
			if (StartupArguments.IsOption(StartOptions.Setup) ||
				!Directory.Exists(ApplicationSettings.Directories.LocalUserStorage) ||
				!Directory.Exists(ApplicationSettings.Directories.CustomerRepositoryDirectory))
			{
				if (!RunInstaller(copyDeployment))
				{
					Application.Current.Shutdown(-1);
					return;
				}
				// Written only if absent, so an existing record of the installation directory is
				// kept.
				if (!File.Exists(ApplicationSettings.Directories.LocalUserStorage + "current_installation"))
				{
					File.WriteAllText(ApplicationSettings.Directories.LocalUserStorage + "current_installation", ApplicationSettings.Directories.ApplicationDirectory);
				}
				if (StartupArguments.IsOption(StartOptions.Setup))
				{
					Application.Current.Shutdown();
					return;
				}
				firstStart = true;
			}
			copyDeployment.InstallFileExtensions();


			// AppSettingsReader throws when the SR key is missing from appSettings, so the config
			// must define it as a boolean.
			if ((bool)new AppSettingsReader().GetValue("SR", typeof(bool)))
			{
				RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
			}

			// Without a debugger every UI-thread exception goes to the report dialog; with one
			// attached, exceptions reach the debugger.
			if (!Debugger.IsAttached)
			{
				Application.Current.DispatcherUnhandledException += OnApplicationDispatcherUnhandledException;
			}
			ApplicationSettings.UIDispatcher = Application.Current.Dispatcher;

			TranslationManager.CurrentLanguage = ApplicationSettings.Registry.CurrentLanguage;
			IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
			// Once per day: an optional automatic backup to the stored path, then a lost-and-found
			// rebuild, then the flag is cleared.
			if (ApplicationSettings.IsFirstStartOfToday)
			{
				if (interProcessData.GetBackupAndRestoreAutomaticBackupChecked())
				{
					DependencyInjectionFactory.GetInstance<IBackupAndRestore>().BackupPrivateData(interProcessData.GetBackupAndRestoreAutomaticBackupPath(), false);
				}
				DependencyInjectionFactory.GetInstance<IRepositoryProvider>().BuildLostAndFound();
				ApplicationSettings.IsFirstStartOfToday = false;
			}

			if (!DependencyInjectionFactory.GetInstance<ILicenseManager>().ApplicationStartup())
			{
				Application.Current.Shutdown();
				return;
			}

			CreditViewModel creditViewModel = new CreditViewModel();
			if (creditViewModel.IsCoinsLowerWarning && ApplicationSettings.IsFirstStartOfToday)
			{
				MessageBox.Show($"{TranslationManager.Translation["App_LicenseWillExpireSoonMessage"]} \n{creditViewModel.CurrentCreditTooltip}",
					$"{TranslationManager.Translation["App_LicenseWillExpireSoonHeader"]}",
					MessageBoxButton.OK,
					MessageBoxImage.Warning);
			}
			if (firstStart)
			{
				copyDeployment.ImportYarnDb();
			}
			
			IRepositoryProvider repositoryProvider = InitRepositoryProvider();
			StartUpMainWindow(repositoryProvider, e);
		}

		private IRepositoryProvider InitRepositoryProvider()
		{
			return DependencyInjectionFactory.GetInstance<IRepositoryProvider>();
		}

		private void StartUpMainWindow(IRepositoryProvider repositoryProvider, StartupEventArgs e)
		{
			GenericLoader.Load();
			var info = SupportedThemes.DefaultKnittingTheme;
			var guid = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetCurrentThemeId();
			// A stored theme id is used only if it is non-empty and matches a supported theme;
			// otherwise the default knitting theme stays.
			if (guid != Guid.Empty && SupportedThemes.Themes.Any(itm => itm.Id == guid))
			{
				info = SupportedThemes.Themes.First(itm => itm.Id == guid);
			}
			ThemeLoader.LoadTheme(info);
			// Add rather than the indexer, so this method must run only once per process or the
			// duplicate key throws.
			Current.Resources.Add(AssetResourceKeys.LegacyRibbonTabControlBackgroundNormalBrushKey,
				ThemeManager.IsDarkTheme(ThemeManager.CurrentTheme) ? new SolidColorBrush(Color.FromRgb(35, 35, 37)) : new SolidColorBrush(Color.FromRgb(255, 255, 255)));
			Guid selectedProjectId;
			// With no arguments FirstOrDefault gives null and TryParse leaves Guid.Empty. For
			// example, an argument of "Pattern" is not a Guid, so the stored selection is used; it
			// is then cleared so it applies to this one start only.
			Guid.TryParse(e.Args.FirstOrDefault(), out selectedProjectId);
			if (selectedProjectId == Guid.Empty)
			{
				selectedProjectId = DependencyInjectionFactory.GetInstance<IInterProcessData>()
					.GetSelectionInKnitExplorer();
				DependencyInjectionFactory.GetInstance<IInterProcessData>().SetSelectionInKnitExplorer(Guid.Empty);
			}

			PatternProjectKind kind = PatternProjectKind.Pattern;
			// The first argument is tried as a kind as well. (Plain and Machine, which opened as Base, are kinds of another version.)
			if (e.Args.Length != 0 && Enum.TryParse(e.Args[0], out kind))
			{
				if (false /* other version: kind == PatternProjectKind.Plain || kind == PatternProjectKind.Machine (no such kinds here) */)
				{
					kind = PatternProjectKind.Pattern;
				}
			}
			var viewmodel = new MainWindowKnitExplorerViewModel(repositoryProvider, kind, selectedProjectId);
			var main = new MainWindowKnitExplorer { DataContext = viewmodel };
			// Size and position come from the view model first, then MoveIntoView pulls the window
			// back onto a visible screen before it is shown.
			viewmodel.SetWindowSizeAndPosition(main);
			WindowPositionHelper.MoveIntoView(main);
			main.Show();
			Current.MainWindow = main;
		}

		internal void OnApplicationExit(object sender, System.Windows.ExitEventArgs e)
		{
			ScShutdown();
		}

		internal void OnApplicationDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			// A null event still produces a report, using a substitute exception.
			var exception = e?.Exception ?? new InvalidProgramException();
			if (isExceptionInProgress)
			{
				if (e != null)
					e.Handled = true;
				return;
			}
			isExceptionInProgress = true;
			var diag = new ExceptionReportDialog(exception);
			diag.ShowDialog();
			if (e != null)
				e.Handled = true;
			Current.Shutdown(-1);
		}

		[DllImport(DllName, EntryPoint = "Shutdown")]
		extern private static bool ScShutdown();

		/// <summary>
		/// On failure, shows the installer's reason if it gave one, requests shutdown and returns
		/// false; Done is called only after a successful Start.
		/// </summary>
		static private bool RunInstaller(ICopyDeployment installer)
		{
			var errorMsg = "";
			if(!installer.Start(out errorMsg))
			{
				TaskDialog td = new TaskDialog { Icon = TaskDialogStandardIcon.Error, Caption = Assembly.GetEntryAssembly()?.GetName().Name ?? string.Empty, InstructionText = "Copy deployment failed!" + (string.IsNullOrEmpty(errorMsg) ? string.Empty : "\n" + "Reason: " + errorMsg), Text = $"Installation has raised an error" };
				td.Show();

				Current.Shutdown();
				return false;
			}
			installer.Done();
			return true;
		}
	}
}
