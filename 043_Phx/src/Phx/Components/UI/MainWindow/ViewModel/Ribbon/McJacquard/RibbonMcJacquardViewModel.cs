/*
 * Drives the ribbon of the McJacquard editor, whose Save and Save As either write the element back
 * into the repository it came from or export it as a .jac file. For repository elements the
 * variant number is bumped; firmware elements are copied under a new identity and a time-stamped
 * name, and others get a fresh thumbnail and are stored in place. For files, a dialog picks the
 * path, a probe on a named mutex derived from that path refuses a file another holder has claimed,
 * and the window's lock mutex in MainWindowService is swapped to the new path before
 * IMcJacImportExport writes the file. The uncompressed-save option lives in InterProcessData, and
 * a change callback keeps the bound property in sync. The remaining commands are test hooks,
 * several of them empty.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Shell;
using Phx.Components.Business.Importers;
using Phx.Components.Data;
using Phx.Components.Data.Extensions;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.Repositories;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Common;
using Phx.Components.UI.BasicControls.Common.DataTransfer;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.McJacquard;
using Phx.Components.UI.MainWindow.Service;
using Phx.Components.UI.VmControls.PatternElement.PatternElementProperties;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Extensions;
using Phx.Translation;
using IPatternElementData = Phx.Components.Data.PatternData.KnittingElements.IPatternElementData;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.McJacquard
{
    /// <summary>
    /// Defines methods and properties to support ribbon creation for <see cref="MainWindowMcJacquardViewModel"/>.
    /// </summary>
    public class RibbonMcJacquardViewModel : RibbonViewModelBase
    {
        /// <summary>
        /// Set only by the two-argument constructor; both save handlers and test commands 3 to 5
        /// read the element and its Jacquard settings from it.
        /// </summary>
        [CLSCompliant(false)]
        public IPatternElementMcJacquardLocalViewModel PatternElementMcJacquardLocalViewModel { get; }

        /// <summary>
        /// Command <see cref="ActionCommand"/> used to execute a new CAD editor.
        /// </summary>
        public ActionRibbonCommand NewMcJacquardQuickAccessCommand { get; private set; }

        /// <summary>
        /// Built in the two-argument constructor over the same local element view model.
        /// </summary>
        [CLSCompliant(false)]
        public PatternElementPropertiesViewModel PatternElementPropertiesViewModel { get; }

        /// <summary>
        /// Bound option that decides whether ExportMcJac writes uncompressed; the value is not
        /// cached here but read from InterProcessData on every get.
        /// </summary>
        public bool IsSavingUncompressed
        {
            get => InterProcessData.GetSaveMcJacquardUncompressed();
            set
            {
                // The comparison stops a redundant store and PropertyChanged when a binding writes
                // back the value it already shows.
                if (IsSavingUncompressed != value)
                {
                    InterProcessData.SetSaveMcJacquardUncompressed(value);
                    OnPropertyChanged(() => IsSavingUncompressed);
                }
            }
        }

        /// <summary>
        /// Gets the command <see cref="ActionCommand"/> used on several purposes.
        /// </summary>
        [Export("TestMethodPatternElement10")]
        public ActionCommand TestMethodPatternElement10Command { get; set; }

        /// <summary>
        /// Gets the command <see cref="ActionCommand"/> used on several purposes.
        /// </summary>
        [Export("TestMethodPatternElement11")]
        public ActionCommand TestMethodPatternElement11Command { get; set; }

        /// <summary>
        /// Gets the command <see cref="ActionCommand"/> used on several purposes.
        /// </summary>
        [Export("TestMethodPatternElement1")]
        public ActionCommand TestMethodPatternElement1Command { get; set; }

        /// <summary>
        /// Gets the command <see cref="ActionCommand"/> used on several purposes.
        /// </summary>
        [Export("TestMethodPatternElement2")]
        public ActionCommand TestMethodPatternElement2Command { get; set; }

        /// <summary>
        /// Gets the command <see cref="ActionCommand"/> used on several purposes.
        /// </summary>
        [Export("TestMethodPatternElement3")]
        public ActionCommand TestMethodPatternElement3Command { get; set; }

        /// <summary>
        /// Gets the command <see cref="ActionCommand"/> used on several purposes.
        /// </summary>
        [Export("TestMethodPatternElement4")]
        public ActionCommand TestMethodPatternElement4Command { get; set; }

        /// <summary>
        /// Gets the command <see cref="ActionCommand"/> used on several purposes.
        /// </summary>
        [Export("TestMethodPatternElement5")]
        public ActionCommand TestMethodPatternElement5Command { get; set; }

        /// <summary>
        /// Gets the command <see cref="ActionCommand"/> used on several purposes.
        /// </summary>
        [Export("TestMethodPatternElement6")]
        public ActionCommand TestMethodPatternElement6Command { get; set; }

        /// <summary>
        /// Gets the command <see cref="ActionCommand"/> used on several purposes.
        /// </summary>
        [Export("TestMethodPatternElement7")]
        public ActionCommand TestMethodPatternElement7Command { get; set; }

        /// <summary>
        /// Gets the command <see cref="ActionCommand"/> used on several purposes.
        /// </summary>
        [Export("TestMethodPatternElement8")]
        public ActionCommand TestMethodPatternElement8Command { get; set; }

        /// <summary>
        /// Gets the command <see cref="ActionCommand"/> used on several purposes.
        /// </summary>
        [Export("TestMethodPatternElement9")]
        public ActionCommand TestMethodPatternElement9Command { get; set; }

        /// <summary>
        /// Chains to the one-argument constructor, so the base setup runs before the element view
        /// model is assigned and the change callback is registered.
        /// </summary>
        public RibbonMcJacquardViewModel(MainWindowMcJacquardViewModel parentViewModel, IPatternElementMcJacquardLocalViewModel patternElementMcJacquardLocalTemporaryViewModel) : this(parentViewModel)
        {
            PatternElementMcJacquardLocalViewModel = patternElementMcJacquardLocalTemporaryViewModel;
            PatternElementPropertiesViewModel      = new PatternElementPropertiesViewModel(PatternElementMcJacquardLocalViewModel, false, null);
            // Lets the property raise PropertyChanged when the stored option changes through
            // InterProcessData, not only through this setter.
            InterProcessData.RegisterNotifySaveMcJacquardUncompressed(SavingUncompressedChanged);
        }
        public RibbonMcJacquardViewModel(MainWindowViewModelBase parentViewModel) : base(parentViewModel)
        {
        }

        /// <summary>
        /// Initializes the specific commands for this instance.
        /// </summary>
        protected override void InitCommands()
        {
            // Runs first so the commands shared by all ribbons exist before the
            // McJacquard-specific ones are added.
            InitBasicCommands();

            // The hotkey is read from the main window hotkey configuration, so a user remapping
            // applies to this command too.
            NewMcJacquardQuickAccessCommand = new ActionRibbonCommand(OnNewMcJacquardCommandExecute)
            {
                LabelTranslationKey             = "NewMcJacquardCommand_Label",
                ScreenTipDescriptionTranslationKey = "NewMcJacquardCommand_Tooltip",
                ScreenTipHeaderTranslationKey      = "NewMcJacquardCommand_ScreenTipHeader",
                ImageSourceLargeKey                = "McJacquardPattern32",
                ImageSourceSmallKey                = "McJacquardPattern16",
                HotKey                             = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.NewMcJacquardPattern, typeof(IHotkeyConfigurationMainWindowViewModel))
            };

            // Assigns the search-and-replace command inherited from the base ribbon view model,
            // binding it to this ribbon's hotkey.
            ShowSearchAndReplaceCommand = new ActionRibbonCommand(OnShowSearchAndReplaceCommandExecute)
            {
                LabelTranslationKey             = "SearchAndSelectRibbonCommand",
                ScreenTipDescriptionTranslationKey = "SearchAndSelectRibbonCommandTooltip",
                ScreenTipHeaderTranslationKey      = "SearchAndSelectRibbonCommandTooltipHeader",
                ImageSourceSmallKey                = "SearchAndSelect16",
                ImageSourceLargeKey                = "SearchAndSelect16",
                HotKey                             = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.SearchAndReplace, typeof(IHotkeyConfigurationMainWindowViewModel))
            };

            // Each test command is a plain ActionCommand bound to its private handler; the
            // exported names make them reachable by their Export contract names.
            TestMethodPatternElement1Command  = new ActionCommand(OnTestMethodPatternElement1CommandExecute);
            TestMethodPatternElement2Command  = new ActionCommand(OnTestMethodPatternElement2CommandExecute);
            TestMethodPatternElement3Command  = new ActionCommand(OnTestMethodPatternElement3CommandExecute);
            TestMethodPatternElement4Command  = new ActionCommand(OnTestMethodPatternElement4CommandExecute);
            TestMethodPatternElement5Command  = new ActionCommand(OnTestMethodPatternElement5CommandExecute);
            TestMethodPatternElement6Command  = new ActionCommand(OnTestMethodPatternElement6CommandExecute);
            TestMethodPatternElement7Command  = new ActionCommand(OnTestMethodPatternElement7CommandExecute);
            TestMethodPatternElement8Command  = new ActionCommand(OnTestMethodPatternElement8CommandExecute);
            TestMethodPatternElement9Command  = new ActionCommand(OnTestMethodPatternElement9CommandExecute);
            TestMethodPatternElement10Command = new ActionCommand(OnTestMethodPatternElement10CommandExecute);
            TestMethodPatternElement11Command = new ActionCommand(OnTestMethodPatternElement11CommandExecute);
        }

        /// <summary>
        /// Executes action to save data as a file.
        /// </summary>
        protected override void OnSaveAsCommandExecute()
        {

            IPatternElementData patternElementData = PatternElementMcJacquardLocalViewModel.PatternElementData;

            // A repository element is never written to a file here: both repository cases end in
            // the return below, so the dialog and the export are skipped.
            if (((MainWindowMcJacquardViewModel)ParentViewModel).IsLoadedFromRepository)
            {
                // The repository item is fetched by the element's Id before ChangeIdentity runs,
                // so it is the entry of the original element.
                IRepositoryItemBase  repositoryItem          = ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel.RepositoryProvider.GetItem(patternElementData.Id);
                IPatternElementMetaData patternElementMetaData = patternElementData.MetaData;
                // The variant is bumped for both firmware and normal elements, e.g. 3 becomes 4
                // before the copy or store.
                patternElementMetaData.Variant = patternElementMetaData.Variant + 1;


                if (patternElementData.MetaData.IsFirmware)
                {

                    // Firmware elements are not overwritten; the data gets a new identity, a
                    // suffix formatted from the translated copy pattern and the current time is
                    // appended to its name, and it is added to the original item's directory as a
                    // new element.
                    patternElementData.ChangeIdentity(true);

                    IPatternElementMetaData metaData = patternElementData.MetaData;
                    metaData.Name = metaData.Name + string.Format(Translation["MainWindow_KeCopy_Name"].ToString(), DateTime.Now);
                    repositoryItem.Directory.AddPatternElement(patternElementData);
                }
                else
                    SaveDataToDb(patternElementData, repositoryItem);
                return;
            }
            else
            {
                // The dialog offers only *.jac, starts in the last pattern-element directory
                // remembered in InterProcessData, and pins the user's pattern element folder at
                // the top when that folder exists.
                var commonSaveFileDialog = new CommonSaveFileDialog { DefaultFileName = patternElementData.MetaData.Name };
                commonSaveFileDialog.Filters.Add(new CommonFileDialogFilter(Translation["MainWindow_CommonSaveFileDialog_WindowPatternElementTextMcJacquardPatternElement"].ToString(),
                                                                            "*.jac"));
                commonSaveFileDialog.DefaultExtension  = ".jac";
                commonSaveFileDialog.InitialDirectory = InterProcessData.GetLastDirectoryForPatternElements();
                if (Directory.Exists(ApplicationSettings.Directories.MyPatternElementsDirectory))
                {

                    ShellContainer placeDir = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyPatternElementsDirectory);
                    commonSaveFileDialog.AddPlace(placeDir, FileDialogAddPlaceLocation.Top);
                }

                if (commonSaveFileDialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
                {
                    return;
                }

                // Removes any literal "*." left in the chosen name.
                var  path            = commonSaveFileDialog.FileName.Replace("*.", string.Empty);

                
                // Path.GetFileNameWithoutExtension also drops the directory, so this holds only
                // for a bare name with no folder and no extension: "Pattern" becomes
                // "Pattern.jac", while "C:\Pat\Pattern" is left unchanged.
                if (path == Path.GetFileNameWithoutExtension(path))
                {
                    path += ".jac";
                }

                // The lock probe runs only when the target differs from the current path, compared
                // case-insensitively, so saving over the element's own file is not refused by the
                // lock this window already holds.
                if (string.CompareOrdinal(patternElementData.MetaData.FilePath.ToLower(), path.ToLower()) != 0)
                {
                    // The mutex name is the lower-cased path with backslashes replaced by
                    // underscores, e.g. C:\Pat\A.jac gives c:_pat_a.jac; created is false when
                    // that name already exists, meaning another holder has claimed the file, and
                    // the probe mutex is disposed when the using block ends.
                    using (new Mutex(true, path.Replace(@"\", "_").ToLower(), out bool created))
                    {
                        if (!created)
                        {
                            var msg   = Translation["IO_MsgBox_FilenameInUse"].ToString();
                            var title = Translation["Error"].ToString();
                            PhxMessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                }

                // The element takes the file name as its name and the full path as its FilePath;
                // the export below writes to this FilePath.
                patternElementData.MetaData.Name     = Path.GetFileNameWithoutExtension(path);
                patternElementData.MetaData.FilePath = path;
                InterProcessData.SetLastDirectoryForPatternElements(Path.GetDirectoryName(path) ?? string.Empty);

                // The lock on the previous file is released and disposed before the new one is
                // taken, so at most one file lock is held through MainWindowService.
                if (MainWindowService.FileLockMutex.Mutex != null)
                {
                    MainWindowService.FileLockMutex.Mutex.ReleaseMutex();
                    MainWindowService.FileLockMutex.Mutex.Dispose();
                }

                // Takes ownership of a mutex named like the probe above, so another probe on the
                // same path finds it and refuses the file.
                MainWindowService.FileLockMutex = (path.Replace(@"\", "_").ToLower(), new Mutex(true, path.Replace(@"\", "_").ToLower(), out _));
            }         
                #region Defination Export        
                // The wait cursor is reset to the arrow after the export whether or not it
                // succeeds.
                Mouse.SetCursor(Cursors.Wait);
                if (!DependencyInjectionFactory.GetInstance<IMcJacImportExport>().ExportMcJac(patternElementData.StateData, patternElementData.MetaData.FilePath, InterProcessData.GetSaveMcJacquardUncompressed()))
                {
                    var msg   = TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"].ToString();
                    var title = TranslationManager.Translation["Error"].ToString();
                    PhxMessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    // Only a successful export adds the file to the recent list and clears the
                    // project's modified state; on failure both stay as they were.
                    RecentFileService.Add(new Uri(patternElementData.MetaData.FilePath));
                    ParentViewModel.PatternProjectDataViewModel.PatternProjectData.ResetModify();
                }
                Mouse.SetCursor(Cursors.Arrow);
                #endregion       
            
        }

        /// <summary>
        /// Executes action to save data to a file.
        /// </summary>
        protected override void OnSaveCommandExecute()
        {
            IPatternElementData patternElementData = PatternElementMcJacquardLocalViewModel.PatternElementData;

            // The repository branch matches Save As, but here the file part sits in the else
            // branch, so no explicit return is needed.
            if (((MainWindowMcJacquardViewModel)ParentViewModel).IsLoadedFromRepository)
            {
                IRepositoryItemBase  repositoryItem          = ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel.RepositoryProvider.GetItem(patternElementData.Id);
                IPatternElementMetaData patternElementMetaData = patternElementData.MetaData;
                // The Variant is incremented by 1 here, as in Save As.
                patternElementMetaData.Variant = patternElementMetaData.Variant + 1L;

                if (patternElementData.MetaData.IsFirmware)
                {

                    patternElementData.ChangeIdentity(true);

                    IPatternElementMetaData metaData = patternElementData.MetaData;
                    metaData.Name = metaData.Name + string.Format(Translation["MainWindow_KeCopy_Name"].ToString(), DateTime.Now);
                    repositoryItem.Directory.AddPatternElement(patternElementData);
                }
                else
                    SaveDataToDb(patternElementData, repositoryItem);
            }
            else
            {
                string filePath;
                //if no path -> save as
                if (string.IsNullOrEmpty(patternElementData.MetaData.FilePath) || !File.Exists(patternElementData.MetaData.FilePath))
                {
                    var commonSaveFileDialog = new CommonSaveFileDialog { DefaultFileName = patternElementData.MetaData.Name };
                    commonSaveFileDialog.Filters.Add(new CommonFileDialogFilter(Translation["MainWindow_CommonSaveFileDialog_WindowPatternElementTextMcJacquardPatternElement"].ToString(),
                                                                                "*.jac"));
                    commonSaveFileDialog.DefaultExtension  = ".jac";
                    commonSaveFileDialog.InitialDirectory = InterProcessData.GetLastDirectoryForPatternElements();
                    if (Directory.Exists(ApplicationSettings.Directories.MyPatternElementsDirectory))
                    {
                        ShellContainer placeDir = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyPatternElementsDirectory);
                        commonSaveFileDialog.AddPlace(placeDir, FileDialogAddPlaceLocation.Top);
                    }

                    if (commonSaveFileDialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
                    {
                        return;
                    }

                    var  path = commonSaveFileDialog.FileName.Replace("*.", string.Empty);
                    

                    // Only a bare name such as "Pattern" gains ".jac"; a full path without an
                    // extension does not.
                    if (path == Path.GetFileNameWithoutExtension(path))
                    {
                        path += ".jac";
                    }

                    if (string.CompareOrdinal(patternElementData.MetaData.FilePath.ToLower(), path.ToLower()) != 0)
                    {
                        using (new Mutex(true, path.Replace(@"\", "_").ToLower(), out bool created))
                        {
                            if (!created)
                            {
                                var msg   = Translation["IO_MsgBox_FilenameInUse"].ToString();
                                var title = Translation["Error"].ToString();
                                PhxMessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                        }
                    }

                    patternElementData.MetaData.Name     = Path.GetFileNameWithoutExtension(path);
                    patternElementData.MetaData.FilePath = path;
                    InterProcessData.SetLastDirectoryForPatternElements(Path.GetDirectoryName(path) ?? string.Empty);
                    if (MainWindowService.FileLockMutex.Mutex != null)
                       {
                        MainWindowService.FileLockMutex.Mutex.ReleaseMutex();
                        MainWindowService.FileLockMutex.Mutex.Dispose();
                        
                    }
                    // filePath ends up equal to MetaData.FilePath in both branches; it is used for
                    // the recent file entry, while the export reads MetaData.FilePath.
                    filePath = path;
                    MainWindowService.FileLockMutex = (path.Replace(@"\", "_").ToLower(), new Mutex(true, path.Replace(@"\", "_").ToLower(), out _));
                }
                else
                {
                    filePath = patternElementData.MetaData.FilePath;
                }
                Mouse.SetCursor(Cursors.Wait);
                if (!DependencyInjectionFactory.GetInstance<IMcJacImportExport>().ExportMcJac(patternElementData.StateData, patternElementData.MetaData.FilePath, InterProcessData.GetSaveMcJacquardUncompressed()))
                {
                    var msg   = TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"].ToString();
                    var title = TranslationManager.Translation["Error"].ToString();
                    PhxMessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    RecentFileService.Add(new Uri(filePath));
                    ParentViewModel.PatternProjectDataViewModel.PatternProjectData.ResetModify();
                }
                Mouse.SetCursor(Cursors.Arrow);
            }

        }



        #region TestMethodPatternElementenCommand

        /// <summary>
        /// Test commands 10 and 11 and 6 to 9 have empty handlers, so executing them does nothing.
        /// </summary>
        private void OnTestMethodPatternElement10CommandExecute()
        {
        }

        private void OnTestMethodPatternElement11CommandExecute()
        {
        }

        private void OnTestMethodPatternElement1CommandExecute()
        {
            // The layout file name is appended straight to the application directory string.
            ParentViewModel.GetToolWindowLayout().Save(ApplicationSettings.Directories.ApplicationDirectory + @"ToolWindowLayout.xml");
        }


        private void OnTestMethodPatternElement2CommandExecute()
        {
            // Opens every tool window of the parent window.
            ParentViewModel.ToolWindowItems.ForEach(itm => itm.IsOpen = true);
        }

        private void OnTestMethodPatternElement3CommandExecute()
        {
            // Reports the four Jacquard settings of the local element view model in an information
            // box.
            StringBuilder sb = new StringBuilder("Jacquard - Einstellungen:");

            sb.AppendLine($"  JacquardStartLine = {PatternElementMcJacquardLocalViewModel.JacquardStartLine} ");
            sb.AppendLine($"  JacquardEndingLine = {PatternElementMcJacquardLocalViewModel.JacquardEndingLine} ");
            sb.AppendLine($"  JacquardStepWidth = {PatternElementMcJacquardLocalViewModel.JacquardStepWidth} ");
            sb.AppendLine($"  JacquardUseEndingLine = {PatternElementMcJacquardLocalViewModel.JacquardUseEndingLine} ");

            PhxMessageBox.Show(sb.ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void OnTestMethodPatternElement4CommandExecute()
        {
            // Commands 4 and 5 step JacquardStepWidth up and down by one through the view model's
            // setter.
            PatternElementMcJacquardLocalViewModel.JacquardStepWidth++;
        }

        private void OnTestMethodPatternElement5CommandExecute()
        {
            PatternElementMcJacquardLocalViewModel.JacquardStepWidth--;
        }

        private void OnTestMethodPatternElement6CommandExecute()
        {
        }

        private void OnTestMethodPatternElement7CommandExecute()
        {
        }

        private void OnTestMethodPatternElement8CommandExecute()
        {
        }

        private void OnTestMethodPatternElement9CommandExecute()
        {
        }

        /// <summary>
        /// Static helper for the non-firmware repository case of both save handlers.
        /// </summary>
        private static void SaveDataToDb(IPatternElementData data, IRepositoryItemBase element)
        {
            var patternElement        = element as IRepositoryPatternElement;
            // A new 64 by 64 thumbnail is rendered from the state data and stored in the metadata
            // before the element is handed to the repository.
            data.MetaData.Thumbnail.ThumbnailData = data.StateData.CreateThumbnail(new Dimension<int>(64, 64)).ToByteArray();
            // When the item is not an IRepositoryPatternElement nothing is stored, though the
            // thumbnail on the data has already been replaced.
            patternElement?.SetPatternElementData(data);
        }

        /// <summary>
        /// Called for every InterProcessData key change, so all keys but SaveMcJacquardUncompressed are
        /// ignored.
        /// </summary>
        private void SavingUncompressedChanged(InterProcessDataKey obj)
        {
            if (obj == InterProcessDataKey.SaveMcJacquardUncompressed)
                OnPropertyChanged(() => IsSavingUncompressed);
        }
        #endregion       
    }
}
