/*
 * View model for the template editor's main window. The constructor builds the ribbon commands,
 * and those commands open, save, or create template files. Each of these goes through one
 * UserTemplateEditorFileViewModel held in a property; replacing it cleans up the outgoing instance
 * and rebuilds the window title. IsModified reads that file's project and drives three things:
 * whether Save is enabled, the prompt before loading, and the prompt before closing. Translated
 * strings for the ribbon library are pushed at construction and again on every language change.
 */
#region Using directives

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Pattern.NewConfigurationTemplate;
using Phx.Components.UserTemplateEditor.View.Dialog;
using Phx.Components.UserTemplateEditor.View.MainWindow;
using System.ComponentModel;
using System.IO;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using Bars = ActiproSoftware.Products.Bars;
using Ribbon = ActiproSoftware.Products.Ribbon;
using ActiproSoftware.Products.Shared;
using JetBrains.Annotations;
using Microsoft.WindowsAPICodePack.Dialogs;

#endregion

namespace Phx.Components.UserTemplateEditor.ViewModel.MainWindow
  {
  public partial class MainWindowUserTemplateEditorViewModel : ViewModelBase
    {

    #region Fields

    /// <summary>
    /// Semicolon-separated extensions used as the filter in both the open and save dialogs; Save As
    /// appends one of these two when the chosen name has no extension.
    /// </summary>
    private const string ExtensionList = ".ctpl;.tpl";

    /// <summary>
    /// Currently open file, null until a load or new-template command succeeds; always assign it
    /// through the property so the previous instance is cleaned up and the title is updated.
    /// </summary>
    private UserTemplateEditorFileViewModel userTemplateEditorFileViewModel;
    private string applicationName;
    /// <summary>
    /// Translated window title read once in the constructor; every title with a file is built as
    /// this prefix + " - " + a name or path.
    /// </summary>
    private string applicationPrefix;

    #endregion


    #region Constructors

    /// <summary>
    /// Wires every ribbon command to its handler; label and icon values are resource keys, not
    /// display text. UpdateActiProResources runs last so the ribbon library's strings are localized
    /// before the window uses them.
    /// </summary>
    public MainWindowUserTemplateEditorViewModel()
      {
      applicationPrefix = Translation["TemplateEditorStartRibbonCommand"].ToString();
      applicationName = applicationPrefix;

      LoadCommand = new ActionRibbonCommand(OnLoadCommandExecute)
        {
        LabelTranslationKey = "SetupEditor_Load_Command",
        ImageSourceSmallKey = "FileOpen16",
        ImageSourceLargeKey = "FileOpen32"
        };

      // Save is enabled only while IsModified is true, which also requires an open file.
      SaveCommand = new ActionRibbonCommand(OnSaveCommandExecute, OnSaveCommandCanExecute)
        {
        LabelTranslationKey = "SetupEditor_Save_Command",
        ImageSourceSmallKey = "FileSave16",
        ImageSourceLargeKey = "FileSave32"
        };

      // Save As only needs an open file, so it stays enabled for an unmodified file.
      SaveAsCommand = new ActionRibbonCommand(OnSaveAsCommandExecute, OnSaveAsCommandCanExecute)
        {
        LabelTranslationKey = "SetupEditor_SaveAs_Command",
        ImageSourceSmallKey = "FileSaveAs16",
        ImageSourceLargeKey = "FileSaveAs32"
        };

      SupportCommand = new ActionRibbonCommand(OnSupportCommandExecute)
        {
        LabelTranslationKey = "SetupEditor_Support_Command",
        ImageSourceSmallKey = "Info16",
        ImageSourceLargeKey = "Info32"
        };

      ExitCommand = new ActionRibbonCommand(OnExitCommandExecute)
        {
        LabelTranslationKey = "SetupEditor_Exit_Command",
        ImageSourceSmallKey = "FileCloseRed16",
        ImageSourceLargeKey = "FileCloseRed32"
        };

      NewConfigurationTemplateCommand = new ActionRibbonCommand(OnNewConfigurationTemplateCommandExecute)
        {
        LabelTranslationKey = "TemplateEditor_NewConfigurationTemplate_Command",
        ImageSourceSmallKey = "Configuration16",
        ImageSourceLargeKey = "Configuration32"
        };

      NewSetupTemplateCommand = new ActionRibbonCommand(OnNewSetupTemplateCommandExecute)
        {
        LabelTranslationKey = "TemplateEditor_NewSetupTemplate_Command",
        ImageSourceSmallKey = "SetupEditor16",
        ImageSourceLargeKey = "SetupEditor32"
        };

      NewKwConfigurationTemplateCommand = new ActionRibbonCommand(OnNewKwConfigurationTemplateCommandExecute)
        {
        LabelTranslationKey = "TemplateEditor_NewKwConfigurationTemplate_Command",
        ImageSourceSmallKey = "Configuration16",
        ImageSourceLargeKey = "Configuration32"
        };

      NewKwSetupTemplateCommand = new ActionRibbonCommand(OnNewKwSetupTemplateCommandExecute)
        {
        LabelTranslationKey = "TemplateEditor_NewKwSetupTemplate_Command",
        ImageSourceSmallKey = "SetupEditor16",
        ImageSourceLargeKey = "SetupEditor32"
        };


      // Receives the window's CancelEventArgs so the handler can veto closing.
      OnClosingCommand = new ActionCommand<CancelEventArgs>(OnClosingCommandExecute);

      UpdateActiProResources();
      }


    #endregion Constructors


    #region Properties

    public string ApplicationName
      {
      get => applicationName;
      set
        {
        // The change notification is raised only when the text actually differs.
        if (ApplicationName != value)
          {
          applicationName = value;
          OnAutoPropertyChanged();
          }
        }
      }

    /// <summary>
    /// Both flags are constant false in this view model.
    /// </summary>
    [UsedImplicitly]
    public static bool IsDesign => false;

    public static bool IsLite => false;

    //RibbonCommands

    public ActionRibbonCommand ExitCommand { get; }
    public ActionRibbonCommand SupportCommand { get; }
    public ActionRibbonCommand SaveAsCommand { get; }
    public ActionRibbonCommand SaveCommand { get; }
    public ActionRibbonCommand LoadCommand { get; }

    public ActionRibbonCommand NewConfigurationTemplateCommand { get; }
    public ActionRibbonCommand NewSetupTemplateCommand { get; }
    public ActionRibbonCommand NewKwConfigurationTemplateCommand { get; }
    public ActionRibbonCommand NewKwSetupTemplateCommand { get; }

    //Additional Informations

    public string CopyrightText => Translation["MainWindow_TextBlock_CopyrightText"].ToString();

    /// <summary>
    /// Resolved from the container on every read and loads the latest schema before returning its
    /// version; "0.0" is returned when no IStorageSchema instance is available.
    /// </summary>
    public string FileFormat
      {
      get
        {
        IStorageSchema pattern = DependencyInjectionFactory.GetInstance<IStorageSchema>();

        if (pattern != null)
          {
          pattern.LoadLatestSchema();
          return pattern.SchemaVersion;
          }

        return "0.0";
        }
      }

    /// <summary>
    /// Maps the "RELEASE" stream to an empty string and passes any other stream name through
    /// unchanged.
    /// </summary>
    public string SubStream
      {
      get
        {
        string readTxt = AssemblyVersion.Stream;
        return (readTxt == "RELEASE") ? string.Empty : readTxt;
        }
      }

    public string VersionText
      {
      get
        {
        string versionString = "2.11.3700.0";
        string readState = SubStream;
        string readDate = AssemblyVersion.Date;

        // An empty or release stream gives the short release label, otherwise the version is
        // followed by the stream and build date.
        if (string.IsNullOrEmpty(readState))
          {
          return "R2025.4" + ", " + versionString;
          }

        // Example: for a stream "BETA" with build date D, the result is "2.11.3700.0 (BETA, D)".
        return versionString + " (" + readState + ", " + readDate + ")";
        }
      }

    /// <summary>
    /// False when no file is open; otherwise it reports the open project's own flag. Save's
    /// CanExecute, the load prompt and the close prompt all read it.
    /// </summary>
    public bool IsModified
      {
      get
        {
        if (this.UserTemplateEditorFileViewModel == null)
          {
          return false;
          }

        return this.UserTemplateEditorFileViewModel.PatternCollection.PatternProject.IsModified;
        }
      }

    public ActionCommand<CancelEventArgs> OnClosingCommand { get; }

    public UserTemplateEditorFileViewModel UserTemplateEditorFileViewModel
      {
      get { return userTemplateEditorFileViewModel; }
      set
        {
        // Reference comparison: assigning the same instance again neither cleans it up nor raises
        // a notification.
        if (this.UserTemplateEditorFileViewModel != value)
          {
          // The outgoing instance is cleaned up before the field is overwritten, whether the new
          // value is another file or null.
          userTemplateEditorFileViewModel?.Cleanup();
          userTemplateEditorFileViewModel = value;
          if (userTemplateEditorFileViewModel != null)
            {
            // Example: with prefix P and file name F the title becomes "P - F"; null resets it to
            // P alone.
            ApplicationName = applicationPrefix + " - " + this.UserTemplateEditorFileViewModel.FileName;
            }
          else
            {
            ApplicationName = applicationPrefix;
            }

          OnAutoPropertyChanged();
          }
        }
      }

    #endregion


    #region Methods

    /// <summary>
    /// Only the open file view model is cleaned up; the field keeps its reference afterwards.
    /// </summary>
    public override void Cleanup()
      {
      this.UserTemplateEditorFileViewModel?.Cleanup();
      }

    public override void OnLanguageChanged()
      {
      OnPropertyChanged(() => CopyrightText);

      UpdateActiProResources();

      base.OnLanguageChanged();
      }

    public string DisplayText { get; set; }

    /// <summary>
    /// Each window with keyboard focus inside it that implements IHotKeyClient is offered the key
    /// in turn. Its result is written to Handled, so the last such window in
    /// Application.Current.Windows decides. Only if none reported handled does this view model's
    /// own HandleHotKey get the key.
    /// </summary>
    public void DelegateHotKey(KeyEventArgs keyEventArgs)
      {
      bool hotKeyHasBeenHandled = false;

      if (!hotKeyHasBeenHandled)
        {
        foreach (Window window in Application.Current.Windows)
          {
          if (window.IsKeyboardFocusWithin)
            {
            if (window is IHotKeyClient hotKeyClient)
              {
              keyEventArgs.Handled = hotKeyClient.HandleHotKey(keyEventArgs);
              hotKeyHasBeenHandled = keyEventArgs.Handled;
              }
            }
          }
        }

      if (!hotKeyHasBeenHandled)
        {
        keyEventArgs.Handled = HandleHotKey(keyEventArgs);
        hotKeyHasBeenHandled = keyEventArgs.Handled;
        }
      }

    /// <summary>
    /// Keys mapped to TriggerParameterAction are reported as handled without any action here; every
    /// other key goes to the base class.
    /// </summary>
    public override bool HandleHotKey(KeyEventArgs e)
      {
      if (HotkeyConfiguration.GetHotKeyAction(this, e) == HotkeyActions.TriggerParameterAction)
        {
        return true;
        }

      return base.HandleHotKey(e);
      }

    /// <summary>
    /// A missing file returns at once and leaves the current file and title untouched.
    /// </summary>
    public void LoadFile(string fileName, string displayText = "")
      {
      if (File.Exists(fileName) == false)
        {
        return;
        }

      // The wait cursor is set for the duration of the load and the previous override is restored
      // at the end.
      Cursor oldCursor = Mouse.OverrideCursor;
      Mouse.OverrideCursor = Cursors.Wait;

      UserTemplateEditorFileViewModel newData = new(fileName);

      // On a failed load the previously open file stays in place.
      if (newData.LoadSuccess)
        {
        this.UserTemplateEditorFileViewModel = newData;
        }

      // Applied after the property setter, so a non-empty display text replaces the file-name
      // title; this also happens when the load failed.
      if (displayText != "")
        {
        ApplicationName = applicationPrefix + " - " + displayText;
        DisplayText = displayText;
        }

      Mouse.OverrideCursor = oldCursor;
      }

    private bool OnSaveCommandCanExecute(object obj)
      {
      return this.IsModified;
      }

    /// <summary>
    /// Writes back to the file's current name; the command is reachable only when IsModified, which
    /// guarantees an open file.
    /// </summary>
    private void OnSaveCommandExecute()
      {
      this.UserTemplateEditorFileViewModel.SaveToFile(this.UserTemplateEditorFileViewModel.FileName);
      }

    /// <summary>
    /// When there are unsaved changes, No continues without saving and Cancel aborts. Yes runs Save
    /// and then continues whether or not the save cleared the modified flag. Any other result falls
    /// through the switch and also continues.
    /// </summary>
    private void OnLoadCommandExecute()
      {
      if (this.IsModified)
        {
        string msg = Translation["MessageBox_SetupEditor_SaveBeforeLoad_Text"].ToString();
        string caption = Translation["MessageBox_SetupEditor_SaveBeforeLoad_Title"].ToString();

        MessageBoxResult result = PhxMessageBox.Show(msg, caption, MessageBoxButton.YesNoCancel);

        switch (result)
          {
          case MessageBoxResult.No:
            break;
          case MessageBoxResult.Cancel:
            return;
          case MessageBoxResult.Yes:
            SaveCommand.Execute();
            break;
          }
        }

      IInterProcessData ipd = DependencyInjectionFactory.GetInstance<IInterProcessData>();

      var openFileDialog = new CommonOpenFileDialog
        {
        EnsureFileExists = true,
        EnsurePathExists = true,
        EnsureValidNames = true,
        Multiselect = false
        };

      string filter = Translation["MainWindow_CommonSaveFileDialog_UserTemplateFiles"].ToString();
      openFileDialog.Filters.Add(new CommonFileDialogFilter(filter, ExtensionList));
      // The dialog starts in the last template directory recorded in the inter-process data.
      openFileDialog.InitialDirectory = ipd.GetLastDirectoryForTemplates();

      // Show File Dialog
      if (openFileDialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
        {
        return;
        }

      // No display text is passed, so the title comes from the property setter: prefix plus the
      // file name.
      LoadFile(openFileDialog.FileName);
      }

    private void OnSaveAsCommandExecute()
      {
      // The dialog is pre-filled with the current file's folder and name.
      string startDirectory = Path.GetDirectoryName(this.UserTemplateEditorFileViewModel.FileName);
      string startFileName = Path.GetFileName(this.UserTemplateEditorFileViewModel.FileName);

      CommonSaveFileDialog saveFileDialog = new()
        {
        DefaultDirectory = startDirectory,
        DefaultFileName = startFileName
        };

      string filter = Translation["MainWindow_CommonSaveFileDialog_UserTemplateFiles"].ToString();
      saveFileDialog.Filters.Add(new CommonFileDialogFilter(filter, ExtensionList));

      // The patterns directory is offered as a shortcut at the top of the dialog only when it
      // exists on disk.
      if (Directory.Exists(ApplicationSettings.Directories.MyPatternsDirectory))
        {
        Microsoft.WindowsAPICodePack.Shell.ShellContainer place = Microsoft.WindowsAPICodePack.Shell.ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyPatternsDirectory);
        saveFileDialog.AddPlace(place, Microsoft.WindowsAPICodePack.Shell.FileDialogAddPlaceLocation.Top);
        }

      if (saveFileDialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
        {
        return;
        }

      string fileName = saveFileDialog.FileName;
      // The two names are equal only when the chosen path has no extension. Example: "C:\t\a"
      // gives "a" both ways, so ".ctpl" or ".tpl" is appended by template kind. "C:\t\a.tpl" gives
      // "a.tpl" versus "a" and is kept as typed.
      if (Path.GetFileName(saveFileDialog.FileName) == Path.GetFileNameWithoutExtension(fileName))
        {
        if (this.UserTemplateEditorFileViewModel.IsConfigurationTemplate)
          {
          fileName += ".ctpl";
          }
        else
          {
          fileName += ".tpl";
          }
        }

      this.UserTemplateEditorFileViewModel.SaveToFile(fileName);

      // The title is read from the file view model after saving, so it reflects the name
      // SaveToFile stored.
      ApplicationName = applicationPrefix + " - " + this.UserTemplateEditorFileViewModel.FileName;
      }

    private void OnExitCommandExecute()
      {
      // Does nothing when there is no main window.
      Application.Current.MainWindow?.Close();
      }

    private void OnSupportCommandExecute()
      {
      SupportDialog supportDialog = new();
      supportDialog.DataContext = this;
      supportDialog.ShowDialog();
      }

    /// <summary>
    /// On OK, a fresh pattern collection is built and exported as a .ctpl into temp storage, then
    /// reopened through the normal file view model. The editor therefore always works on a file,
    /// never on the in-memory collection. Any other exit state leaves everything unchanged.
    /// </summary>
    private void OnNewConfigurationTemplateCommandExecute()
      {
      string configurationName = "ConfigurationTemplate";

      INewConfigurationTemplateDialog dialog = DependencyInjectionFactory.GetInstance<INewConfigurationTemplateDialog>();
      dialog.DialogHeader = Translation["TemplateEditor_NewConfigurationTemplate_Command"].ToString();
      dialog.NameForCreation = configurationName;
      dialog.Topmost = true;

      dialog.DoModal(Application.Current.MainWindow);

      if (dialog.ExitState == DialogExitState.OK)
        {
        Cursor oldCursor = Mouse.OverrideCursor;
        Mouse.OverrideCursor = Cursors.Wait;

        IPatternCollection newPatternCollection = DependencyInjectionFactory.GetInstance<IPatternCollection>();
        ITemplateManager newTemplateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();

        // Init sets baseline machine data; Load below overrides it only when the inter-process
        // data supplies usable content.
        newPatternCollection.MachineData.Init(255, 8, 8, SetupType.Setup2, false, 0, true);

        YElement mcDataNewKnitting = LoadMachineDataYElement(DependencyInjectionFactory.GetInstance<IInterProcessData>().GetNewConfigurationTemplateMcData());
        if (mcDataNewKnitting != null)
          {
          newPatternCollection.MachineData.Load(mcDataNewKnitting);
          }

        // Templates are loaded after the machine data is final, followed by the multi-piece
        // configuration update, so both see the overlaid machine data.
        newTemplateManager.LoadTemplates(newPatternCollection);

        DependencyInjectionFactory.GetInstance<IMachineDataDependencies>().UpdateConfigurationMultiPieceKnitting(newPatternCollection.PatternProject, true);

        // The path is a plain concatenation, e.g. the default name gives TempStorage +
        // "ConfigurationTemplate.ctpl".
        string fullFilePath = ApplicationSettings.Directories.TempStorage + dialog.NameForCreation + ".ctpl";
        DependencyInjectionFactory.GetInstance<IUserTemplates>().ExportConfigurationTemplate(newPatternCollection.PatternProject, fullFilePath);

        // The temporary collection is released once exported, because the editor reloads the
        // result from disk.
        newPatternCollection.Cleanup();

        UserTemplateEditorFileViewModel newData = new(fullFilePath);

        if (newData.LoadSuccess)
          {
          this.UserTemplateEditorFileViewModel = newData;
          }

        if (fullFilePath != "")
          {
          // The title shows the full temp path and overrides the file-name title set by the
          // property.
          ApplicationName = applicationPrefix + " - " + fullFilePath;
          DisplayText = fullFilePath;
          }

        dialog.Cleanup();

        Mouse.OverrideCursor = oldCursor;

        // Forces a fresh arrange and layout pass on the editor window after the new file is shown.
        if (Application.Current.MainWindow is MainWindowUserTemplateEditor userTemplateEditor)
          {
          userTemplateEditor.InvalidateArrange();
          userTemplateEditor.UpdateLayout();
          }
        }
      }

    /// <summary>
    /// Same flow as the plain configuration template, but with the Kw collection type, its own
    /// default name and header, and still a .ctpl output file.
    /// </summary>
    private void OnNewKwConfigurationTemplateCommandExecute()
      {
      string configurationName = "ConfigurationTemplateKw";

      INewConfigurationTemplateDialog dialog = DependencyInjectionFactory.GetInstance<INewConfigurationTemplateDialog>();
      dialog.DialogHeader = Translation["TemplateEditor_NewKwConfigurationTemplate_Command"].ToString();
      dialog.NameForCreation = configurationName;
      dialog.Topmost = true;

      dialog.DoModal(Application.Current.MainWindow);

      if (dialog.ExitState == DialogExitState.OK)
        {
        Cursor oldCursor = Mouse.OverrideCursor;
        Mouse.OverrideCursor = Cursors.Wait;

        IPatternCollectionKw newPatternCollection = DependencyInjectionFactory.GetInstance<IPatternCollectionKw>();
        ITemplateManager newTemplateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();

        newPatternCollection.MachineData.Init(255, 8, 8, SetupType.Setup2, false, 0, true);

        YElement mcDataNewKnitting = LoadMachineDataYElement(DependencyInjectionFactory.GetInstance<IInterProcessData>().GetNewConfigurationTemplateMcData());
        if (mcDataNewKnitting != null)
          {
          newPatternCollection.MachineData.Load(mcDataNewKnitting);
          }

        newTemplateManager.LoadTemplates(newPatternCollection);

        DependencyInjectionFactory.GetInstance<IMachineDataDependencies>().UpdateConfigurationMultiPieceKnitting(newPatternCollection.PatternProject, true);

        string fullFilePath = ApplicationSettings.Directories.TempStorage + dialog.NameForCreation + ".ctpl";
        DependencyInjectionFactory.GetInstance<IUserTemplates>().ExportConfigurationTemplate(newPatternCollection.PatternProject, fullFilePath);

        newPatternCollection.Cleanup();

        UserTemplateEditorFileViewModel newData = new(fullFilePath);

        if (newData.LoadSuccess)
          {
          this.UserTemplateEditorFileViewModel = newData;
          }

        if (fullFilePath != "")
          {
          ApplicationName = applicationPrefix + " - " + fullFilePath;
          DisplayText = fullFilePath;
          }

        dialog.Cleanup();

        Mouse.OverrideCursor = oldCursor;

        if (Application.Current.MainWindow is MainWindowUserTemplateEditor userTemplateEditor)
          {
          userTemplateEditor.InvalidateArrange();
          userTemplateEditor.UpdateLayout();
          }
        }
      }

    private void OnClosingCommandExecute(CancelEventArgs e)
      {
      // Focus is moved away before IsModified is read.
      VisualHelperClass.MoveFocusToNextUiElement();

      e.Cancel = !CanCloseMainWindow();

      // Cleanup runs only when the close goes ahead; a vetoed close keeps the open file intact.
      if (e.Cancel == false)
        {
        Cleanup();
        }
      }

    /// <summary>
    /// True exactly when a file is open.
    /// </summary>
    private bool OnSaveAsCommandCanExecute(object obj)
      {
      if (this.UserTemplateEditorFileViewModel != null)
        {
        return true;
        }

      return false;
      }

    /// <summary>
    /// No allows closing and discards changes, and Cancel refuses. Yes saves and then refuses the
    /// close if the project is still modified. Any other result falls through and allows closing.
    /// </summary>
    private bool CanCloseMainWindow()
      {
      if (this.IsModified)
        {
        string msg = Translation["MainWindow_PhxMessageBox_TextDoYouWantToSaveChanges"].ToString();
        string caption = Translation["MainWindow_PhxMessageBox_CaptionSaveChanges"].ToString();

        MessageBoxResult result = PhxMessageBox.Show(msg, caption, MessageBoxButton.YesNoCancel);

        switch (result)
          {
          case MessageBoxResult.No:
            break;
          case MessageBoxResult.Cancel:
            return false;
          case MessageBoxResult.Yes:
            SaveCommand.Execute();

            // if the data are modified it could be that the user canceled the save process.
            // so we must check if the data are still dirty.
            if (this.IsModified)
              {
              return false;
              }
            break;
          }
        }

      return true;
      }

    /// <summary>
    /// Overrides the ribbon library's built-in strings with translated text; called from the
    /// constructor and from OnLanguageChanged. Several library keys share one translation, such as
    /// the three customize-quick-access entries.
    /// </summary>
    private void UpdateActiProResources()
      {
      SetActiProResource(SRName.AP_CloseControl, Translation["MainWindow_RibbonWindow_ActiProCustomStringClose"]);

      SetActiProResource(SRName.AP_MaximizeWindow, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Maximize"]);
      SetActiProResource(SRName.AP_MinimizeWindow, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Minimize"]);
      SetActiProResource(SRName.AP_RestoreWindow, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Restore"]);

      SetActiProResource(SRName.AP_MoveWindow, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Move"]);
      SetActiProResource(SRName.AP_SizeWindow, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Size"]);

      SetActiProResource(Ribbon.SRName.AP_PressF1ForMoreHelp, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_PressF1ForMoreHelp"]);


      SetActiProResource(Ribbon.SRName.AP_RibbonCustomizeQatCommand, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_CustomizeQuickAccess"]);
      SetActiProResource(Ribbon.SRName.AP_RibbonCustomizeQatCommandDescription, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_CustomizeQuickAccess"]);
      SetActiProResource(Ribbon.SRName.AP_RibbonCustomizeQat, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_CustomizeQuickAccess"]);

      SetActiProResource(Ribbon.SRName.AP_RibbonShowQatBelowRibbonCommand, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ShowQuickAccessBelow"]);
      SetActiProResource(Ribbon.SRName.AP_RibbonShowQatBelowRibbonCommandDescription, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ShowQuickAccessBelow"]);

      SetActiProResource(Ribbon.SRName.AP_RibbonShowQatAboveRibbonCommand, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ShowQuickAccessAbove"]);
      SetActiProResource(Ribbon.SRName.AP_RibbonShowQatAboveRibbonCommandDescription, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ShowQuickAccessAbove"]);

      SetActiProResource(Ribbon.SRName.AP_RibbonMinimizeButtonRibbonText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbon"]);
      SetActiProResource(Ribbon.SRName.AP_RibbonMinimizeButtonToolTipDescription, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbonDescription"]);
      SetActiProResource(Ribbon.SRName.AP_RibbonMinimizeButton, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbon"]);

      SetActiProResource(Ribbon.SRName.AP_RibbonMoreCommands, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MoreCommands"]);

      SetActiProResource(Ribbon.SRName.AP_RibbonRecentFiles, Translation["MainWindow_RibbonWindow_ActiProCustomStringRecentFiles"]);
      SetActiProResource(Ribbon.SRName.AP_RibbonRecentFilePinTooltip, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_PinDocument"]);
      SetActiProResource(Ribbon.SRName.AP_RibbonRecentFilePinTooltip, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_PinDocument"]);
      SetActiProResource(Ribbon.SRName.AP_RibbonRecentFileUnpinTooltip, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UnpinDocument"]);
      SetActiProResource(Ribbon.SRName.AP_RibbonRecentFileAddToQatMenuItem, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_AddToQuickAccess"]);
      SetActiProResource(Ribbon.SRName.AP_RibbonRecentFileRemoveFromQatMenuItem, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_RemoveFromQuickAccess"]);

      SetActiProResource(Ribbon.SRName.AP_RibbonApplicationMenuScreenTipHeader, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ApplicationButtonScreenTipHeader"]);

      SetActiProResource(Bars.SRName.UI_RibbonMenuHeaderCustomizeQat, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuHeaderCustomizeQatText"]);
      SetActiProResource(Bars.SRName.UI_RibbonMenuItemShowBelowRibbon, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemShowBelowRibbonText"]);
      SetActiProResource(Bars.SRName.UI_RibbonMenuItemHideQat, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemHideQatText"]);
      SetActiProResource(Bars.SRName.UI_RibbonQatCustomizeButton, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonQatCustomizeButtonText"]);
      SetActiProResource(Bars.SRName.UI_RibbonMenuItemShowAboveRibbon, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemShowAboveRibbonText"]);
      SetActiProResource(Bars.SRName.UI_RibbonMenuItemShowQatItemLabels, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemShowQatItemLabelsText"]);
      SetActiProResource(Bars.SRName.UI_RibbonMenuItemHideQatItemLabels, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemHideQatItemLabelsText"]);
      SetActiProResource(Bars.SRName.UI_RibbonMenuItemAddGroupToQat, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemAddGroupToQatText"]);
      SetActiProResource(Bars.SRName.UI_RibbonMenuItemRemoveFromQat, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemRemoveFromQatText"]);
      SetActiProResource(Bars.SRName.UI_RibbonMenuItemCollapseRibbon, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UIRibbonMenuItemCollapseRibbonText"]);
      }

    /// <summary>
    /// Returns null for null input and for content whose serialized text is 100 characters or
    /// fewer. Otherwise it reparses the text as a YElement. Example: an 80-character element yields
    /// null, so the callers keep the Init defaults.
    /// </summary>
    private YElement LoadMachineDataYElement(XElement xContent)
      {
      if (xContent != null)
        {
        string data = xContent.ToString();

        if (data.Length > 100)
          {
          return YElement.Parse(data);
          }
        }

      return null;
      }

    private static void SetActiProResource(SRName enumValue, ResourceString newValue)
      {
      // Each overload targets one library's string table and uses the enum member's name as the
      // key; the three differ only in enum type and table.
      SR.SetCustomString(enumValue.ToString(), newValue.ToString());
      }

    private static void SetActiProResource(Ribbon.SRName enumValue, ResourceString newValue)
      {
      Ribbon.SR.SetCustomString(enumValue.ToString(), newValue.ToString());
      }

    private static void SetActiProResource(Bars.SRName enumValue, ResourceString newValue)
      {
      Bars.SR.SetCustomString(enumValue.ToString(), newValue.ToString());
      }

    #endregion
    }
  }
