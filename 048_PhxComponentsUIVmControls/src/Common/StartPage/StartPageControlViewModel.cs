/*
 * Backs the start page by exposing commands that launch separate application processes, open files
 * or show options dialogs, and by keeping a filtered list of recently used files. The recent list
 * and the close-after-load flag live in the shared InterProcessData store. The constructor reads
 * both and subscribes to list changes, and Cleanup writes the flag back and unsubscribes, so
 * Cleanup has to run for that subscription to be released. Most launch commands start another
 * process and then shut the current application down when DoCloseAfterProjectLoad is true. The two
 * options commands instead show a dialog and end with a native shutdown call.
 */
using ActiproSoftware.Windows.DocumentManagement;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Development;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common.FileOpen;
using Phx.Components.UI.Dialogs.Common.Options;
using Phx.Components.UI.Dialogs.Common.OptionsShapeGrading;
using Phx.Components.UI.VmControls.Common.Credit;
using Phx.Components.UI.VmControls.Shape.NewGradingShape;
using Phx.Framework;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Xml.Linq;

namespace Phx.Components.UI.VmControls.Common.StartPage;

[HelpTopic(HelpTopicId.NoTopic)]
public class StartPageControlViewModel : ViewModelBase
{
	private const string DllName = "Dalranix.Cps.Runtime.dll";
	private ActionCommand createGradingShapeCommand;
	private bool doCloseAfterProjectLoad;
	private ActionCommand dxfImportCommand;
	private ActionCommand importImageCommand;
	private ActionCommand knitExplorerCommand;
	private ActionCommand newDesignPatternCommand;
	private ActionCommand newGradingShapeCommand;
	private NewGradingShapeControl newGradingShapeControl;
	private ActionCommand newKnittingElementCommand;
	private ActionCommand newKwPatternCommand;
	private ActionCommand newMcJacquardCommand;
	private ActionCommand newPatternCommand;
	private ActionCommand newPatternElementCommand;
	private ActionCommand newShapeCommand;
	private ActionCommand newShapeKwCommand;
	private ActionCommand<LoadRecentEventArgs> openDocumentCommand;
	private ActionCommand<string> openRecentDocumentCommand;
	private ActionCommand optionsCommand;
	private ActionCommand optionsShapeGradingCommand;
	/// <summary>
	/// Backs RequestClose; among the shown code it is raised only by
	/// CreateGradingShapeCommand_Execute.
	/// </summary>
	private readonly WeakEvent weakEventRequestClose = new();
	private IList<RecentFileItem> recentFileList;
	private ActionCommand setupEditorCommand;
	private ActionCommand sintralCheckCommand;
	private string startupTimeSpan;
	private ActionCommand userTemplateEditorCommand;
	private ActionCommand sequenceEditorCommand;

	public event EventHandler RequestClose
	{
		add { this.weakEventRequestClose.Add(value); }
		remove { this.weakEventRequestClose.Remove(value); }
	}

	/// <summary>
	/// In design mode only CreditViewModel is created, InterProcessData is never touched and
	/// RecentFileList stays null. Otherwise the list is loaded first, the change handler is
	/// registered after that, and the persisted close flag is read last.
	/// </summary>
	public StartPageControlViewModel()
	{
		this.CreditViewModel = new CreditViewModel();
		if (ViewModelBase.IsDesignMode)
		{
			return;
		}
		this.UpdateRecentFiles();
		this.InterProcessData.RegisterNotifyRecentFileListV3(this.StartPageControlViewModel_RecentFileListChanged);
		this.doCloseAfterProjectLoad = this.InterProcessData.GetClosePageAfterProjectLoad();
	}

	/// <summary>
	/// Each command is created on first read and cached in its field, so every binding gets the
	/// same instance; the command properties below follow the same pattern.
	/// </summary>
	public ActionCommand CreateGradingShapeCommand => this.createGradingShapeCommand ?? (this.createGradingShapeCommand = new ActionCommand(this.CreateGradingShapeCommand_Execute));

	public CreditViewModel CreditViewModel { get; }

	public bool DoCloseAfterProjectLoad
	{
		get
		{
			return this.doCloseAfterProjectLoad;
		}
		set
		{
			// Only a real change raises the notification and writes the new value to
			// InterProcessData, so assigning the current value again does nothing.
			if (this.doCloseAfterProjectLoad != value)
			{
				this.doCloseAfterProjectLoad = value;
				this.OnAutoPropertyChanged("DoCloseAfterProjectLoad");
				this.InterProcessData.SetClosePageAfterProjectLoad(this.doCloseAfterProjectLoad);
			}
		}
	}

	public ActionCommand DxfImportCommand => this.dxfImportCommand ?? (this.dxfImportCommand = new ActionCommand(this.OnDxfImportCommand_Executed));

	public ActionCommand ImportImageCommand => this.importImageCommand ?? (this.importImageCommand = new ActionCommand(this.OnImportImageCommand_Executed));

    /// <summary>
    /// Always false, so KnitExplorerCommand always passes "Pattern".
    /// </summary>
    public static bool IsDesign => false;

    public ActionCommand KnitExplorerCommand => this.knitExplorerCommand ?? (this.knitExplorerCommand = new ActionCommand(this.OnKnitExplorerCommand_Executed));

    public ActionCommand SintralCheckCommand => this.sintralCheckCommand ?? (this.sintralCheckCommand = new ActionCommand(this.OnSintralCheckCommand_Executed));

    public ActionCommand SetupEditorCommand => this.setupEditorCommand ?? (this.setupEditorCommand = new ActionCommand(this.OnSetupEditorCommand_Executed));

    public ActionCommand UserTemplateEditorCommand => this.userTemplateEditorCommand ?? (this.userTemplateEditorCommand = new ActionCommand(this.OnUserTemplateEditorCommand_Executed));

    public ActionCommand SequenceEditorCommand => this.sequenceEditorCommand ?? (this.sequenceEditorCommand = new ActionCommand(this.OnSequenceEditorCommand_Executed));

    public ActionCommand NewDesignPatternCommand => this.newDesignPatternCommand ?? (this.newDesignPatternCommand = new ActionCommand(this.OnNewDesignPatternCommand_Executed));

	public ActionCommand NewGradingShapeCommand => this.newGradingShapeCommand ?? (this.newGradingShapeCommand = new ActionCommand(this.OnNewGradingShapeCommand_Executed));

	/// <summary>
	/// Created on first read. Cleanup also reads this property, so a control is created there if
	/// none existed yet, and its null check never sees null.
	/// </summary>
	public NewGradingShapeControl NewGradingShapeControl => this.newGradingShapeControl ?? (this.newGradingShapeControl = new NewGradingShapeControl());

	public ActionCommand NewKnittingElementCommand => this.newKnittingElementCommand ?? (this.newKnittingElementCommand = new ActionCommand(this.OnNewKnittingElementCommand_Executed));

	public ActionCommand NewKwPatternCommand => this.newKwPatternCommand ?? (this.newKwPatternCommand = new ActionCommand(this.OnNewKwPatternCommand_Executed));

	public ActionCommand NewMcJacquardCommand => this.newMcJacquardCommand ?? (this.newMcJacquardCommand = new ActionCommand(this.OnNewMcJacquardCommand_Executed));

	public ActionCommand NewPatternCommand => this.newPatternCommand ?? (this.newPatternCommand = new ActionCommand(this.OnNewPatternCommand_Executed));

	public ActionCommand NewPatternElementCommand => this.newPatternElementCommand ?? (this.newPatternElementCommand = new ActionCommand(this.OnNewPatternElementCommand_Executed));

	public ActionCommand NewShapeCommand => this.newShapeCommand ?? (this.newShapeCommand = new ActionCommand(this.OnNewShapeCommand_Executed));

	public ActionCommand NewShapeKwCommand => this.newShapeKwCommand ?? (this.newShapeKwCommand = new ActionCommand(this.OnNewShapeKwCommand_Executed));

	public ActionCommand<LoadRecentEventArgs> OpenDocumentCommand => this.openDocumentCommand ?? (this.openDocumentCommand = new ActionCommand<LoadRecentEventArgs>(this.OnOpenDocuementCommand_Executed));

	/// <summary>
	/// Recent entries are opened with the file path as the command parameter; whether one can run
	/// is decided by OpenDocumentCommand's can-execute check.
	/// </summary>
	public ActionCommand<string> OpenRecentDocumentCommand => this.openRecentDocumentCommand ?? (this.openRecentDocumentCommand = new ActionCommand<string>(this.OnOpenRecentDocumentCommand_Executed, this.OnOpenRecentDocumentCommand_CanExecute));

	public ActionCommand OptionsCommand => this.optionsCommand ?? (this.optionsCommand = new ActionCommand(this.OnOptionsCommand_Executed));

	public ActionCommand OptionsShapeGradingCommand => this.optionsShapeGradingCommand ?? (this.optionsShapeGradingCommand = new ActionCommand(this.OnOptionsShapeGradingCommand_Executed));

	/// <summary>
	/// UpdateRecentFiles replaces the whole list rather than editing it in place, so the
	/// notification raised here is what refreshes bindings.
	/// </summary>
	public IList<RecentFileItem> RecentFileList
	{
		get
		{
			return this.recentFileList;
		}
		private set
		{
			this.recentFileList = value;
			this.OnAutoPropertyChanged("RecentFileList");
		}
	}

	public string StartupTimeSpan
	{
		get
		{
			return this.startupTimeSpan;
		}
		// Raises the notification on every assignment, even when the value is unchanged.
		set
		{
			this.startupTimeSpan = value;
			this.OnAutoPropertyChanged("StartupTimeSpan");
		}
	}

	public override void Cleanup()
	{
		// The flag is saved once more, and the handler is removed through the same method that the
		// constructor registered, so the two calls match.
		this.InterProcessData.SetClosePageAfterProjectLoad(this.DoCloseAfterProjectLoad);
		this.InterProcessData.UnregisterNotifyRecentFileListV3(this.StartPageControlViewModel_RecentFileListChanged);
		this.NewGradingShapeControl?.Cleanup();
		base.Cleanup();
	}

	/// <summary>
	/// The grading shape data is applied before RequestClose fires, so it is committed before any
	/// listener closes the page.
	/// </summary>
	private void CreateGradingShapeCommand_Execute()
	{
		this.NewGradingShapeControl.ApplyData();
		this.weakEventRequestClose.FireEvent(this, EventArgs.Empty);
	}

	private void OnDxfImportCommand_Executed()
	{
		ProcessStarter.OpenDfxImport(string.Empty);
	}

	/// <summary>
	/// The tool runs as a separate process; this application shuts down afterwards only when
	/// DoCloseAfterProjectLoad is true.
	/// </summary>
	private void OnImportImageCommand_Executed()
	{
		ProcessStarter.StartImageImportTool();
		if (this.DoCloseAfterProjectLoad)
		{
			Application.Current.Shutdown();
		}
	}

	private void OnKnitExplorerCommand_Executed()
	{
		ProcessStarter.OpenKeExplorer(IsDesign ? "Design" : "Pattern");
	}

	/// <summary>
	/// The start option gets a leading dash and is passed as the argument string to a new
	/// application process. The same launch-then-maybe-shut-down shape repeats in each New handler
	/// below.
	/// </summary>
	private void OnNewDesignPatternCommand_Executed()
    {
		ProcessStarter.StartPhxApp("-" + StartOptions.NewDesign);
        if (this.DoCloseAfterProjectLoad)
        {
            Application.Current.Shutdown();
        }
	}

    private void OnNewGradingShapeCommand_Executed()
    {
        ProcessStarter.StartPhxApp("-" + StartOptions.NewShapeGrading);
        if (this.DoCloseAfterProjectLoad)
        {
            Application.Current.Shutdown();
        }
    }

    private void OnNewKnittingElementCommand_Executed()
    {
        ProcessStarter.StartPhxApp("-" + StartOptions.NewKe);
        if (this.DoCloseAfterProjectLoad)
        {
            Application.Current.Shutdown();
        }
    }

    private void OnNewKwPatternCommand_Executed()
    {
        ProcessStarter.StartPhxApp("-" + StartOptions.NewKwPattern);
        if (this.DoCloseAfterProjectLoad)
        {
            Application.Current.Shutdown();
        }
    }

    private void OnNewMcJacquardCommand_Executed()
    {
        ProcessStarter.StartPhxApp("-" + StartOptions.NewMcJacquard);
        if (this.DoCloseAfterProjectLoad)
        {
            Application.Current.Shutdown();
        }
    }

    private void OnNewPatternCommand_Executed()
    {
        ProcessStarter.StartPhxApp("-" + StartOptions.NewPattern);
        if (this.DoCloseAfterProjectLoad)
        {
            Application.Current.Shutdown();
        }
    }

    private void OnNewPatternElementCommand_Executed()
    {
        ProcessStarter.StartPhxApp("-" + StartOptions.NewPatternElement);
        if (this.DoCloseAfterProjectLoad)
        {
            Application.Current.Shutdown();
        }
    }

    private void OnNewShapeCommand_Executed()
    {
        ProcessStarter.StartPhxApp("-" + StartOptions.NewShape);
        if (this.DoCloseAfterProjectLoad)
        {
            Application.Current.Shutdown();
        }
    }

    private void OnNewShapeKwCommand_Executed()
    {
        ProcessStarter.StartPhxApp("-" + StartOptions.NewShapeKw);
        if (this.DoCloseAfterProjectLoad)
        {
            Application.Current.Shutdown();
        }
    }

	/// <summary>
	/// DoFileOpen returns a nullable bool, and both false and null return early; only a true result
	/// can lead to shutdown.
	/// </summary>
	private void OnOpenDocuementCommand_Executed(LoadRecentEventArgs obj)
	{
		var dialog = DependencyInjectionFactory.GetInstance<IFileOpenDialog>();
		bool? dialogResult = dialog.DoFileOpen(Application.Current.MainWindow);
		if (dialogResult != true)
		{
			return;
		}
		if (this.DoCloseAfterProjectLoad)
		{
			Application.Current.Shutdown();
		}
	}

	/// <summary>
	/// The parameter must not be null, because ToString is called on it. The string is wrapped in
	/// LoadRecentEventArgs so that OpenDocumentCommand's can-execute check makes the decision.
	/// </summary>
	private bool OnOpenRecentDocumentCommand_CanExecute(string parameter)
	{
		var e = new LoadRecentEventArgs(parameter.ToString(System.Globalization.CultureInfo.InvariantCulture));
		return this.OpenDocumentCommand.CanExecute(e);
	}

	private void OnOpenRecentDocumentCommand_Executed(string parameter)
	{
		var dialog = new LoadRecentEventArgs(parameter.ToString(System.Globalization.CultureInfo.InvariantCulture));
		// The path is wrapped in double quotes, so a path with spaces such as C:\My Files\a.pat
		// reaches the new process as a single quoted argument.
		ProcessStarter.StartPhxApp($"\"{dialog.FileName}\"");
		if (this.DoCloseAfterProjectLoad)
		{
			Application.Current.Shutdown();
		}
	}

	private void OnOptionsCommand_Executed()
	{
		// If ApplicationStartup reports false, the method returns before any dialog is created and
		// the native shutdown is not called.
		var licenseManager = DependencyInjectionFactory.GetInstance<ILicenseManager>();
		if (!licenseManager.ApplicationStartup())
		{
			return;
		}
		var dialog = DependencyInjectionFactory.GetInstance<IOptionsDialog>();
        dialog.Init(useStandalone: true, /* other version: IsDesign ? Phx.Components.Data.PatternData.PatternProject.PatternProjectKind.DesignPattern : */ Phx.Components.Data.PatternData.PatternProject.PatternProjectKind.Pattern);
		dialog.DoNonModal(Application.Current.MainWindow);
		dialog.Cleanup();
		// Runs only after the dialog has been cleaned up, and calls the Shutdown entry point of
		// the native runtime library declared below.
		StartPageControlViewModel.ScShutdown();
	}

	private void OnOptionsShapeGradingCommand_Executed()
	{
		var licenseManager = DependencyInjectionFactory.GetInstance<ILicenseManager>();
		if (!licenseManager.ApplicationStartup())
		{
			return;
		}
		var dialog = DependencyInjectionFactory.GetInstance<IOptionsShapeGradingDialog>();
		// Shown with a null owner, unlike the general options dialog, which is given the main
		// window.
		dialog.DoNonModal(null);
		dialog.Cleanup();
		StartPageControlViewModel.ScShutdown();
	}

	private void OnSetupEditorCommand_Executed()
	{
        ProcessStarter.StartSetupEditor2AppAsync("", "");
	}

	private void OnSintralCheckCommand_Executed()
	{
		DependencyInjectionFactory.GetInstance<IApplicationService>().TechnicService.StartSintralCheck(null, false);
	}

	private void OnUserTemplateEditorCommand_Executed()
	{
		ProcessStarter.OpenUserTemplateEditor(string.Empty);
	}

	private void OnSequenceEditorCommand_Executed()
	{
		ProcessStarter.OpenSequenceEditor(string.Empty);
	}

	/// <summary>
	/// The key is not read; every change notification reloads the whole list from InterProcessData.
	/// </summary>
	private void StartPageControlViewModel_RecentFileListChanged(InterProcessDataKey key)
	{
		this.UpdateRecentFiles(this.InterProcessData.GetRecentFileListV3());
	}

	[DllImport("Dalranix.Cps.Runtime.dll", EntryPoint = "Shutdown")]
	private static extern bool ScShutdown();


	/// <summary>
	/// Builds a new manager on each call, capped at 10 filtered documents, so at most 10 entries
	/// can reach the list. When no XML is passed it reads the shared list, and if that is null too
	/// it returns and leaves RecentFileList unchanged. Entries whose RecentFileItem reports CanLoad
	/// false are dropped.
	/// </summary>
	private void UpdateRecentFiles(XElement value = null)
    {
        RecentDocumentManager recentDocumentManager = new RecentDocumentManager();
        recentDocumentManager.MaxFilteredDocumentCount = 10; 
        if (value == null)
        {
            value = InterProcessData.GetRecentFileListV3();
            if (value == null)
            {
                return;
            }
        }
        recentDocumentManager.Deserialize(value.ToString());
        List<RecentFileItem> items = new List<RecentFileItem>();
        foreach (IDocumentReference document in recentDocumentManager.FilteredDocuments)
        {
            // The item is built from the local file path, while the extension check below reads
            // the URI's AbsolutePath.
            RecentFileItem recentFileItem = new RecentFileItem(document.Location.LocalPath, document.Name);
            if (recentFileItem.CanLoad)
            {
                // Files ending in .sdpf are listed only when the shape grading feature is enabled;
                // every other extension passes. The extension is taken from the path, and a path
                // with no extension yields an empty string and passes.
                if (System.IO.Path.GetExtension(document.Location.AbsolutePath).ToLower() != ".sdpf" || Framework.Features.IsFeatureEnabled(FeatureKind.ShapeGrading))
                {
                    items.Add(recentFileItem);
                }
            }
        }
        this.RecentFileList = items;
    }

    /// <summary>
    /// Shows the sprint name when there is one and falls back to Release when Sprint is null or
    /// empty. VersionInfo uses the same test, giving CalendarWeek without a sprint and
    /// LastBuildDate with one.
    /// </summary>
    public static string VersionText =>
        string.IsNullOrEmpty(BuildInfo.Sprint) ? BuildInfo.Release
                : BuildInfo.Sprint;

    public static string VersionInfo =>
        string.IsNullOrEmpty(BuildInfo.Sprint) ? BuildInfo.CalendarWeek
            : BuildInfo.LastBuildDate;

    /// <summary>
    /// Reports the bitness of the running process, not of the operating system, so a 32-bit process
    /// on 64-bit Windows shows "32Bit".
    /// </summary>
    public static string BitWidth => Environment.Is64BitProcess ? "64Bit" : "32Bit";

    /// <summary>
    /// Null when there is no current team member.
    /// </summary>
    public static string UserName => TeamMember.CurrentTeamMember?.Name;

    /// <summary>
    /// Hidden keeps the element's layout space, unlike Collapsed.
    /// </summary>
    public static Visibility TeamSystemVisiblity => TeamMember.IsSupported ? Visibility.Visible : Visibility.Hidden;

    /// <summary>
    /// Loads the latest schema on every read before returning its version, and returns "0.0" when
    /// no IStorageSchema instance is resolved.
    /// </summary>
    public static string FileFormat
    {
        get
        {
            var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            if (storageSchema != null)
            {
                storageSchema.LoadLatestSchema();
                return storageSchema.SchemaVersion;
            }

            return "0.0";
        }
    }
}
