#nullable enable
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using JetBrains.Annotations;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Contracts;
using Phx.Components.UI.Dialogs.Common;
using LanvemexMessageBox = Phx.Components.UI.Dialogs.Common.PhxMessageBox;
using SRName = ActiproSoftware.Products.Shared.SRName;
using RibbonSRName = ActiproSoftware.Products.Ribbon.SRName;

namespace Phx.Components.SetupEditor.ViewModel.MainWindow
{
    public class MainWindowSetupEditorViewModel : ViewModelBase
    {
        /// <summary>
        /// A semicolon-separated list used as the dialog filter. Save As appends its first entry,
        /// .setx, as the default extension, so the order of the entries matters.
        /// </summary>
        private const string ExtensionList = ".setx;.zip";

        /// <summary>
        /// Stays null until a file loads successfully; the SetupFileViewModel setter cleans up the
        /// previous instance before replacing it.
        /// </summary>
        private SetupFileViewModel? setupFileViewModel;
        private string applicationName;
        /// <summary>
        /// Translated title text captured once in the constructor. ApplicationName is always
        /// rebuilt from it, either alone or as prefix plus " - " plus a file name or display text.
        /// </summary>
        private readonly string applicationPrefix;

        public MainWindowSetupEditorViewModel()
            {
            // Both fields start as the bare translated title, so the window shows no file name
            // until a file is loaded.
            this.applicationPrefix = Translation["SetupEditor_Label_Title"].ToString();
            this.applicationName = this.applicationPrefix;

            // Load and Support get no can-execute delegate, so they stay enabled; Save depends on
            // IsModified and Save As on a file being open.
            LoadCommand = new ActionRibbonCommand(OnLoadCommandExecute) {
                LabelTranslationKey = "SetupEditor_Load_Command",
                ImageSourceSmallKey = "FileOpen16",
                ImageSourceLargeKey = "FileOpen32"
            };
            SaveCommand = new ActionRibbonCommand(OnSaveCommandExecute, OnSaveCommandCanExecute) {
                LabelTranslationKey = "SetupEditor_Save_Command",
                ImageSourceSmallKey = "FileSave16",
                ImageSourceLargeKey = "FileSave32"
            };
            SaveAsCommand = new ActionRibbonCommand(OnSaveAsCommandExecute, OnSaveAsCommandCanExecute) {
                LabelTranslationKey = "DxfImport_SaveAs_Command",
                ImageSourceSmallKey = "FileSaveAs16",
                ImageSourceLargeKey = "FileSaveAs32"
            };
            SupportCommand = new ActionRibbonCommand(OnSupportCommandExecute) {
                LabelTranslationKey = "SetupEditor_Support_Command",
                ImageSourceSmallKey = "Info16",
                ImageSourceLargeKey = "Info32",
            };

            // Receives the window's closing arguments, so the view model can veto the close by
            // setting Cancel.
            OnClosingCommand = new ActionCommand<CancelEventArgs>(OnClosingCommandExecute);

            //container
            TakeDownContainer = new ContainerViewModel
                                    {
                                        IconResource = "MainTakeDown16",
                                        TextResource = "SetupData_TakeDownContainer"
                                    };

            // Each container pairs an icon resource key with a translation key for its caption.
            // Sub-containers such as YpiContainer, YuaContainer or NpsContainer leave IconResource
            // unset.
            TakeDownMainContainer = new ContainerViewModel
                                        {
                                            IconResource = "MainTakeDown16",
                                            TextResource = "WmTableTitle"
                                        };
            TakeDownBandContainer = new ContainerViewModel
                                        {
                                            IconResource = "BandTakeDown16",
                                            TextResource = "SetupSelectionControl_Label_TakeDownBelt"
                                        };
            TakeDownAuxContainer = new ContainerViewModel
                                       {
                                           IconResource = "AuxTakeDown16",
                                           TextResource = "SetupSelectionControl_Label_TakeDownAuxiliary"
                                       };

            YarnCarrierContainer = new ContainerViewModel
                                       {
                                           IconResource = "YarnCarrierCorrectionYCI16",
                                           TextResource = "SetupData_YarnCarrierContainer"
                                       };

            YdiContainer = new ContainerViewModel
                               {
                                   IconResource = "YarnCarrierStaggeringYDI16",
                                   TextResource = "YdYdiTableTitle"
                               };

            YciContainer = new ContainerViewModel
                               {
                                   IconResource = "YarnCarrierCorrectionYCI16",
                                   TextResource = "YcYciTableTitle"
                               };

            YcliContainer = new ContainerViewModel
                                {
                                    IconResource = "Ycli16",
                                    TextResource = "YclYcliTableTitle"
                                };

            YpiContainer = new ContainerViewModel
                               {
                                   // IconResource  definietion not needed
                                   TextResource = "Ypi_ControlDataFindReplaceDialog"
                               };

            YuaContainer = new ContainerViewModel
                               {
                                   TextResource = "SetupData_YarnCarrierContainer_Yua"
                                   // IconResource  definietion not needed
                               };

            YcWidthContainer = new ContainerViewModel
                                   {
                                       TextResource = "SetupData_YarnCarrierContainer_YcWidth"
                                       // IconResource  definietion not needed
                                   };

            YcLeftWidthContainer = new ContainerViewModel
                                       {
                                           TextResource = "SetupData_YarnCarrierContainer_YcLeftWidth"
                                           // IconResource  definietion not needed
                                       };

            StitchLengthContainer = new ContainerViewModel
                                        {
                                            IconResource = "StitchLength16",
                                            TextResource = "SetupData_StitchLengthContainer"
                                        };

            NpContainer = new ContainerViewModel
                              {
                                  IconResource = "StitchLength16",
                                  TextResource = "NPTableTitle"
                              };
            NpgkContainer = new ContainerViewModel
                                {
                                    TextResource = "SetupEditor_TableStitchLengthGroup_Name"
                                    // IconResource  definietion not needed
                                };

            NpsContainer = new ContainerViewModel
                               {
                                   TextResource = "NpsTableTitle"
                                   // IconResource  definietion not needed
                               };

            CarriageSpeedContainer = new ContainerViewModel
                                         {
                                             IconResource = "CarriageSpeed16",
                                             TextResource = "SetupData_CarriageSpeedContainer"
                                         };

            CycleContainer = new ContainerViewModel
                                 {
                                     IconResource = "Cycle16",
                                     TextResource = "SetupData_CycleContainer"
                                 };

            ReclaimingContainer = new ContainerViewModel
                                      {
                                          IconResource = "Reclaiming16",
                                          TextResource = "PnpTableTitle"
                                      };

            RackingCorrectionContainer = new ContainerViewModel
                                             {
                                                 IconResource = "RackingCorrection16",
                                                 TextResource = "SetupData_RackingCorrectionContainer"
                                             };

            PresserFootCorrectionContainer = new ContainerViewModel
                                                 {
                                                     IconResource = "PresserFootCorrection16",
                                                     TextResource = "SetupData_PresserFootCorrectionContainer"
                                                 };

            FournisseurContainer = new ContainerViewModel
                                       {
                                           IconResource = "FournisseurRechts27x16",
                                           TextResource = "SetupData_FournisseurContainer"
                                       };
            FournisseurGroupRelationContainer = new ContainerViewModel
                                                    {
                                                        TextResource = "SetupData_FournisseurContainer_GroupRelation"
                                                        // IconResource  definietion not needed
                                                    };
            FournisseurSFOInitContainer = new ContainerViewModel
                                              {
                                                  TextResource = "SetupData_FournisseurContainer_SFOInit"
                                                  // IconResource  definietion not needed
                                              };
            FournisseurSFOIContainer = new ContainerViewModel
                                           {
                                               TextResource = "SetupData_FournisseurContainer_SFOI"
                                               // IconResource  definietion not needed
                                           };

            YarnMeasureWheelContainer = new ContainerViewModel
                                            {
                                                IconResource = "YlcWheel16",
                                                TextResource = "SetupData_YarnMeasureWheelContainer"
                                            };
            YarnMeasureWheelSettingsContainer = new ContainerViewModel
                                                    {
                                                        TextResource = "SetupData_YarnMeasureWheelContainer_SubTab_Settings"
                                                        // IconResource  definietion not needed
                                                    };
            YarnMeasureWheelYarnDataContainer = new ContainerViewModel
                                                    {
                                                        TextResource = "SetupData_YarnMeasureWheelContainer_SubTab_YarnData"
                                                        // IconResource  definietion not needed
                                                    };
            YarnMeasureWheelMeasureWheelContainer = new ContainerViewModel
                                                        {
                                                            TextResource = "SetupData_YarnMeasureWheelContainer_SubTab_MeasureWheel"
                                                            // IconResource  definietion not needed
                                                        };

            MiscellaneousContainer = new ContainerViewModel
                                         {
                                             IconResource = "Miscellaneous16",
                                             TextResource = "Misc_SintralCheckOptionGroup"
                                         };
            
            // Runs last in the constructor, so the ribbon library's window and ribbon strings are
            // in the current language from the start; OnLanguageChanged repeats the call.
            UpdateActiProResources();
        }

        #region External Bindings

        /// <summary>
        /// Gets or sets the name of the application (without modification mark).
        /// </summary>
        /// <value>The name of the application.</value>
        public string ApplicationName
            {
            get { return this.applicationName; }
            set
                {
                // Compares through the property getter, so only a real change stores the new title
                // and raises notification.
                if (ApplicationName != value)
                    {
                    this.applicationName = value;
                    OnAutoPropertyChanged();
                    }
                }
            }

        #endregion

        #region Properties

        /// <summary>
        /// Fixed to false for this editor. The attribute tells code analysis that the members are
        /// reached without direct references, for example from XAML bindings.
        /// </summary>
        [UsedImplicitly]
        public static bool IsDesign => false;

        [UsedImplicitly]
        public static bool IsLite => false;

        public ActionRibbonCommand SupportCommand { get; }

        public ActionRibbonCommand SaveAsCommand { get; }

        public ActionRibbonCommand SaveCommand { get; }

        public ActionRibbonCommand LoadCommand { get; }

        /// <summary>
        /// Looked up in the translation table on every read; OnLanguageChanged raises a change for
        /// it so that bindings read it again.
        /// </summary>
        public string CopyrightText => Translation["MainWindow_TextBlock_CopyrightText"].ToString();

        /// <summary>
        /// Gets the file format of the latest schema available.
        /// </summary>
        public string FileFormat
            {
            get
                {
                // Resolves the schema service on every read and loads its latest schema before
                // reporting that schema's version. Without a registered instance it reports "0.0".
                var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                if (storageSchema != null)
                    {
                    storageSchema.LoadLatestSchema();
                    return storageSchema.SchemaVersion;
                    }

                return "0.0";
                }
            }

        public string SubStream
            {
            get
                {
                const string stream = "V 2.11.3700";
                return stream == "RELEASE" ? string.Empty : stream;
                }
            }

        public string VersionText
            {
            get
                {
                const string stream = "V 2.11.3700";
                const string version = "2.11.3700.0";
                if (string.IsNullOrEmpty(stream))
                    {
                    return "R2025.4" + ", " + version;
                    }

                return version + " (" + stream + ", " +
                       "18.05.2026" + ")";
                }
            }

        /// <summary>
        /// True only when a file is open and its SetupProjectData reports modification; with no
        /// file, or a null SetupProjectData, the pattern fails and the result is false. Save's
        /// can-execute check and the save prompts before load and close read it. Reading it again
        /// after SaveCommand shows whether the data is still unsaved.
        /// </summary>
        public bool IsModified => SetupFileViewModel is { SetupProjectData.IsModified: true };

        #endregion

        #region Command Implementations

        public ActionCommand<CancelEventArgs> OnClosingCommand { get; }

        #endregion

        public SetupFileViewModel? SetupFileViewModel
            {
            get { return setupFileViewModel; }
            set
                {
                // Cleanup runs on the outgoing instance before the field changes, also when the
                // new value is null.
                if (SetupFileViewModel != value)
                    {
                    setupFileViewModel?.Cleanup();
                    setupFileViewModel = value;
                    if (setupFileViewModel != null)
                        {
                        // With prefix P and FileName F the title becomes "P - F"; clearing the
                        // file falls back to P alone.
                        ApplicationName = applicationPrefix + " - " + SetupFileViewModel!.FileName;
                        }
                    else
                        {
                        ApplicationName = applicationPrefix;
                        }

                    OnAutoPropertyChanged();
                    }
                }
            }

        public ContainerViewModel YarnMeasureWheelMeasureWheelContainer { get; }
        public ContainerViewModel YarnMeasureWheelYarnDataContainer { get; }
        public ContainerViewModel YarnMeasureWheelSettingsContainer { get; }
        public ContainerViewModel FournisseurSFOIContainer { get; }
        public ContainerViewModel FournisseurSFOInitContainer { get; }
        public ContainerViewModel FournisseurGroupRelationContainer { get; }
        public ContainerViewModel MiscellaneousContainer { get; }
        public ContainerViewModel YarnMeasureWheelContainer { get; }
        public ContainerViewModel FournisseurContainer { get; }
        public ContainerViewModel PresserFootCorrectionContainer { get; }
        public ContainerViewModel RackingCorrectionContainer { get; }
        public ContainerViewModel ReclaimingContainer { get; }
        public ContainerViewModel CycleContainer { get; }
        public ContainerViewModel CarriageSpeedContainer { get; }
        public ContainerViewModel NpsContainer { get; }
        public ContainerViewModel NpgkContainer { get; }
        public ContainerViewModel NpContainer { get; }
        public ContainerViewModel StitchLengthContainer { get; }
        public ContainerViewModel YcWidthContainer { get; }
        public ContainerViewModel YcLeftWidthContainer { get; }
        public ContainerViewModel YuaContainer { get; }
        public ContainerViewModel YpiContainer { get; }
        public ContainerViewModel YciContainer { get; }
        public ContainerViewModel YcliContainer { get; }
        public ContainerViewModel YdiContainer { get; }
        public ContainerViewModel YarnCarrierContainer { get; }
        public ContainerViewModel TakeDownAuxContainer { get; }
        public ContainerViewModel TakeDownBandContainer { get; }
        public ContainerViewModel TakeDownMainContainer { get; }
        public ContainerViewModel TakeDownContainer { get; }

        #region ViewModelBase

        /// <summary>
        /// Cleans up only the open file, and does nothing when none is open;
        /// OnClosingCommandExecute calls it once a close is allowed.
        /// </summary>
        public override void Cleanup()
            {
            SetupFileViewModel?.Cleanup();
            }

        public override void OnLanguageChanged()
            {
            OnPropertyChanged(() => CopyrightText);

            UpdateActiProResources();

            base.OnLanguageChanged();
            }

        #endregion

        /// <summary>
        /// Set by LoadFile when a display text is given; Save As offers it as the default file
        /// name.
        /// </summary>
        public string DisplayText { get; set; }

        /// <summary>
        ///     Handle hotkey actions in this method:
        ///     1) First it will be delegated to active windows wich are implementing IHotKeyClient
        ///     2) Then the mainwindow will try to handle the hotkey in HandleHotKey
        /// </summary>
        /// <param name="keyEventArgs"> Information about hotkey</param>
        public void DelegateHotKey(KeyEventArgs keyEventArgs)
            {
            // Becomes true only when a focused window implementing IHotKeyClient reports the key
            // handled.
            var handledByHotKeyClient = false;

            // Walks every open application window; one with keyboard focus inside it that
            // implements IHotKeyClient gets the key, and its answer becomes Handled.
            foreach (var win in Application.Current.Windows)
                {
                var currentWindow = (Window)win;
                if (currentWindow.IsKeyboardFocusWithin)
                    {
                    var currentHotkeyClient = currentWindow as IHotKeyClient;
                    if (currentHotkeyClient != null)
                        {
                        keyEventArgs.Handled = currentHotkeyClient.HandleHotKey(keyEventArgs);
                        // The flag is overwritten, not combined, so if several windows qualify,
                        // the last one visited decides whether this view model still tries the
                        // key.
                        handledByHotKeyClient = keyEventArgs.Handled;
                        }
                    }
                }

            // Falls back to this view model's own handling only when no focused client claimed the
            // key.
            if (!handledByHotKeyClient)
                {
                keyEventArgs.Handled = HandleHotKey(keyEventArgs);
                }
            }

        /// <summary>
        ///     Processes keyboard actions for MainWindow
        /// </summary>
        /// <param name="e">KeyEventArgs</param>
        /// <returns>indicates if the event was handled</returns>
        public override bool HandleHotKey(KeyEventArgs e)
            {
            // Maps the key to a configured action. GlobalOpenDocument is reported handled here
            // without further work, so the base handling never sees it; every other action goes to
            // base.HandleHotKey.
            var hotKeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);

            switch (hotKeyAction)
                {
                case HotkeyActions.GlobalOpenDocument:
                    return true;
                }

            return base.HandleHotKey(e);
            }

        /// <summary>
        /// Loads a set up file into the editor.
        /// </summary>
        /// <param name="fileName">Name of the file to load.</param>
        public void LoadFile(string fileName, string displayText = "")
            {
            // A missing path returns silently, leaving the current file, the title and DisplayText
            // untouched.
            if (!File.Exists(fileName))
                {
                return;
                }

            var newSetupFileViewModel = new SetupFileViewModel(fileName);
            // The new view model replaces the current one only when LoadSuccess is true; after a
            // failed load the previous file stays open.
            if (newSetupFileViewModel.LoadSuccess)
                {
                SetupFileViewModel = newSetupFileViewModel;
                }

            // A non-empty displayText replaces the title set by the SetupFileViewModel setter,
            // e.g. prefix P and displayText D give "P - D". It is also kept for Save As.
            if (displayText != "")
                {
                ApplicationName = applicationPrefix + " - " + displayText;
                this.DisplayText = displayText;
                }
            }

        #region Command Implementations

        private bool OnSaveCommandCanExecute(object obj)
            {
            // Save is enabled only while the open file is modified; with no file open IsModified
            // is false.
            return IsModified;
            }

        private void OnSaveCommandExecute()
            {
            // Writes back to the file's own FileName; the null-conditional makes this a no-op when
            // no file is open.
            SetupFileViewModel?.SaveToFile(SetupFileViewModel.FileName);
            }

        private void OnLoadCommandExecute()
            {
            // Asks about saving only when there are unsaved changes; otherwise it goes straight to
            // the open dialog.
            if (IsModified)
                {
                // A current file is loaded that might have been modified, ask if the user wants to save it before proceeding to load another one
                var message = Translation["MessageBox_SetupEditor_SaveBeforeLoad_Text"].ToString();
                var caption = Translation["MessageBox_SetupEditor_SaveBeforeLoad_Title"].ToString();

                var result =
                    LanvemexMessageBox.Show(
                                       message,
                                       caption,
                                       MessageBoxButton.YesNoCancel);

                // No matches neither case, so the switch is left and loading continues.
                switch (result)
                    {
                    case MessageBoxResult.Cancel:
                        return;
                    case MessageBoxResult.Yes:
                        // Saving goes through the command. The load stops if the file is still
                        // modified afterwards, for example because the save failed.
                        SaveCommand.Execute();
                        if (IsModified)
                            {
                            return;
                            }

                        break;
                    }

                // MessageBoxResult.No: nothing to do, just proceed to loading the file
                }

            // The ! asserts that the service is registered; the same instance supplies the start
            // folder and later stores the chosen one.
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>()!;

            // The dialog allows one selection and checks that the file and path exist, so after a
            // non-cancel result dialog.FileName names one existing file.
            var dialog = new CommonOpenFileDialog
                             {
                                 EnsureFileExists = true,
                                 EnsurePathExists = true,
                                 EnsureValidNames = true,
                                 Multiselect = false
                             };

            var filterSetupFiles = Translation["MainWindow_CommonSaveFileDialog_SetupFiles"].ToString();

            // The filter accepts both .setx and .zip files.
            dialog.Filters.Add(new CommonFileDialogFilter(filterSetupFiles, ExtensionList));

            //Start in the last directory used for setups
            dialog.InitialDirectory = interProcessData.GetLastDirectoryForSetups();

            // Only Cancel aborts; any other result is treated as a chosen file.
            if (dialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
                {
                return;
                }

            // GetDirectoryName returns null only for a root or null path; in that case the
            // remembered folder stays as it was.
            var directory = Path.GetDirectoryName(dialog.FileName);
            if (directory != null)
                {
                interProcessData.SetLastDirectoryForSetups(directory);
                }

            // LoadFile checks again that the file exists and replaces the open file only on
            // success. No display text is passed, so the title shows the file name.
            LoadFile(dialog.FileName);
            }

        private void OnSaveAsCommandExecute()
            {
            // The ! relies on OnSaveAsCommandCanExecute, which enables this command only while a
            // file is open; DisplayText is offered as the file name.
            var dialog = new CommonSaveFileDialog { DefaultDirectory = SetupFileViewModel!.FileName, DefaultFileName = DisplayText };
            var filterSetupFiles = Translation["MainWindow_CommonSaveFileDialog_SetupFiles"].ToString();

            string extensionList = ExtensionList;
            // A file whose view model does not support the zip format can only be saved as .setx.
            if(!SetupFileViewModel.SupportZipFormat)
                extensionList = ".setx";

            dialog.Filters.Add(new CommonFileDialogFilter(filterSetupFiles, extensionList));

            // Adds the patterns directory as a shortcut at the top of the dialog's list of places.
            var locationForAddPlace = Microsoft.WindowsAPICodePack.Shell.ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyPatternsDirectory);
            dialog.AddPlace(locationForAddPlace, Microsoft.WindowsAPICodePack.Shell.FileDialogAddPlaceLocation.Top);

            if (dialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
                {
                return;
                }

            // Remembers the chosen folder for the next Load dialog before the save runs.
            DependencyInjectionFactory.GetInstance<IInterProcessData>()!.SetLastDirectoryForSetups(Path.GetDirectoryName(dialog.FileName));

            //add default extension if none was given
            string fileName = dialog.FileName;
            // When the chosen name has no extension, the two names are equal and the first filter
            // extension is appended: "a" becomes "a.setx", while "a.zip" stays as it is.
            if (Path.GetFileName(dialog.FileName) == Path.GetFileNameWithoutExtension(fileName))
                fileName += extensionList.Split(';')[0];

            SetupFileViewModel.SaveToFile(fileName);
            }

        private void OnSupportCommandExecute()
            {
            // The support dialog's bindings read this view model's properties, and ShowDialog
            // blocks until it closes.
            var dialog = new SupportDialog { DataContext = this };
            dialog.ShowDialog();
            }

        private void OnClosingCommandExecute(CancelEventArgs e)
            {
            // Focus leaves the current element before CanCloseMainWindow checks IsModified, so
            // bindings that update on lost focus have written their value by then.
            VisualHelperClass.MoveFocusToNextUiElement();

            // Setting Cancel keeps the window open; Cleanup runs only when the close goes ahead.
            e.Cancel = !CanCloseMainWindow();

            if (!e.Cancel)
                {
                Cleanup();
                }
            }

        /// <summary>
        /// Save As needs an open file, because OnSaveAsCommandExecute dereferences
        /// SetupFileViewModel with !.
        /// </summary>
        private bool OnSaveAsCommandCanExecute(object obj)
            {
            if (SetupFileViewModel != null)
                {
                return true;
                }

            return false;
            }
 
        #endregion

        /// <summary>
        /// Returns false on Cancel, or on Yes when the file is still modified after SaveCommand,
        /// for example because the save failed. No, or having no unsaved changes, allows the close
        /// without saving.
        /// </summary>
        private bool CanCloseMainWindow()
            {
            //if something was changed and nothing was saved
            if (IsModified)
                {
                string resultText = Translation["MainWindow_LanvemexMessageBox_TextDoYouWantToSaveChanges"].ToString();
                string resultCaption = Translation["MainWindow_LanvemexMessageBox_CaptionSaveChanges"].ToString();

                MessageBoxResult messageBoxResult;
                messageBoxResult = LanvemexMessageBox.Show(resultText, resultCaption, MessageBoxButton.YesNoCancel);

                if (messageBoxResult == MessageBoxResult.Cancel)
                    {
                     return false;
                    }

                if (messageBoxResult == MessageBoxResult.Yes)
                    {
                    SaveCommand.Execute();
                    if (IsModified)
                        {
                        return false;
                        }
                    }
                }

            return true;
            }

        /// <summary>
        /// Hands translated strings to the ribbon library's custom string tables, keyed by enum
        /// member name; called from the constructor and on each language change.
        /// </summary>
        private void UpdateActiProResources()
            {
            //WindowBase

            SetActiProResource(SRName.MinimizeButtonToolTip, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Minimize"]);
            SetActiProResource(SRName.MaximizeButtonToolTip, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Maximize"]);
            SetActiProResource(SRName.RestoreButtonToolTip, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Restore"]);
            SetActiProResource(SRName.CloseButtonToolTip, Translation["MainWindow_RibbonWindow_ActiProCustomStringClose"]);
            SetActiProResource(SRName.SystemMenuTextMove, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Move"]);
            SetActiProResource(SRName.SystemMenuTextSize, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_Size"]);

            //Ribbon
            SetActiProResource(RibbonSRName.RibbonStatusBar_InformationalMessageShowMoreInformation, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_PressF1ForMoreHelp"]);
            SetActiProResource(RibbonSRName.Ribbon_ApplicationButtonScreenTip, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_CustomizeQuickAccess"]);
            SetActiProResource(RibbonSRName.Ribbon_CustomizeQuickAccessToolBarButtonText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_CustomizeQuickAccess"]);
            SetActiProResource(RibbonSRName.ToolTip_CustomizeQuickAccessToolBar, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_CustomizeQuickAccess"]);
            SetActiProResource(RibbonSRName.Ribbon_ShowQuickAccessToolbarBelowRibbonButtonText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ShowQuickAccessBelow"]);
            SetActiProResource(RibbonSRName.Ribbon_ShowQuickAccessToolbarBelowRibbonTooltip, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ShowQuickAccessBelow"]);
            SetActiProResource(RibbonSRName.Ribbon_ShowQuickAccessToolbarAboveRibbonButtonText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ShowQuickAccessAbove"]);
            SetActiProResource(RibbonSRName.Ribbon_ShowRibbonBelowQuickAccessToolBarButtonText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ShowQuickAccessAbove"]);
            SetActiProResource(RibbonSRName.Ribbon_MinimizeButtonText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbon"]);
            SetActiProResource(RibbonSRName.ToolTip_MinimizeTheRibbon, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbonDescription"]);
            SetActiProResource(RibbonSRName.Ribbon_MinimizeRibbonButtonText, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MinimizeRibbon"]);
            SetActiProResource(RibbonSRName.Ribbon_ToolTip_MoreCommands, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_MoreCommands"]);
            SetActiProResource(RibbonSRName.Ribbon_ApplicationButtonRecentDocumentsText, Translation["MainWindow_RibbonWindow_ActiProCustomStringRecentFiles"]);
            SetActiProResource(RibbonSRName.Ribbon_ApplicationButtonRecentDocuments_PinButtonTooltip, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_PinDocument"]);
            SetActiProResource(RibbonSRName.Ribbon_ApplicationButtonRecentDocuments_PinButtonTooltip, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_PinDocument"] );
            SetActiProResource(RibbonSRName.Ribbon_ApplicationButtonRecentDocuments_PinnedButtonTooltip, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_UnpinDocument"]);
            SetActiProResource(RibbonSRName.Ribbon_ToolTip_AddToQuickAccessToolBar, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_AddToQuickAccess"]);
            SetActiProResource(RibbonSRName.Ribbon_ToolTip_RemoveFromQuickAccessToolBar, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_RemoveFromQuickAccess"]);
            SetActiProResource(RibbonSRName.Ribbon_ApplicationButtonScreenTipHeader, Translation["MainWindow_RibbonWindow_ActiProCustomStringAP_ApplicationButtonScreenTipHeader"]);
            }

        /// <summary>
        /// Two overloads exist because window strings and ribbon strings use different enum types
        /// and different string tables. The name of the enum member is the key passed to
        /// SetCustomString.
        /// </summary>
        private static void SetActiProResource(SRName enumValue, ResourceString newValue)
            {
            ActiproSoftware.Products.Shared.SR.SetCustomString(enumValue.ToString(), newValue!.ToString()!);
            }

        private static void SetActiProResource(RibbonSRName enumValue, ResourceString newValue)
            {
            ActiproSoftware.Products.Ribbon.SR.SetCustomString(enumValue.ToString(), newValue!.ToString()!);
            }
        }
}
