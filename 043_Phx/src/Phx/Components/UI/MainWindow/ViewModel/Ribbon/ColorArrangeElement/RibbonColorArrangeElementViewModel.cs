/*
 * Ribbon view model for an editor window that edits one colour arrangement: it saves the
 * arrangement to a .scaf file or back into a repository, and it exposes a set of test commands.
 * Save As always shows a file dialog with a file-format picker, while Save writes to a repository
 * or to a known file path and only asks for a file when there is none. Both file paths check the
 * arrangement with ICACheck before saving (Save only in its repository branch) and use named
 * mutexes built from the lower-cased path. MainWindowService.FileLockMutex holds the one lasting
 * lock on the file being edited. The arrangement's modified flag is reset only after Save
 * succeeds.
 */
using System;
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.MainWindow.Service;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.ColorArrangeElement;
using Phx.Components.UI.VmControls.ColorArrangeElement.ColorArrangeElementProperties;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Extensions;
using Phx.Translation;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Input;
using Microsoft.WindowsAPICodePack.Shell;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.ColorArrangeElement
{
    /// <summary>
    /// Both save overrides read ColorArrangementLocalViewModel, which only the two-argument
    /// constructor sets, so a save needs an instance built that way.
    /// </summary>
    public class RibbonColorArrangeElementViewModel : RibbonViewModelBase
    {
        #region Constructors

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="parentViewModel">Vorfahre.</param>
        /// <param name="colorArrangementLocalViewModel">Farbpatrone.</param>
        public RibbonColorArrangeElementViewModel(MainWindowColorArrangeElementViewModel parentViewModel, IColorArrangementLocalViewModel colorArrangementLocalViewModel) : this(parentViewModel)
        {
            ColorArrangementLocalViewModel = colorArrangementLocalViewModel;
            // The properties view model wraps the same ColorArrangementData instance the save
            // methods later change, so edits made through it are what gets saved.
            ColorArrangeElementPropertiesViewModel =
                new ColorArrangeElementPropertiesViewModel(
                    colorArrangementLocalViewModel.ColorArrangementData, false, null);
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="parentViewModel">Vorfahre.</param>
        public RibbonColorArrangeElementViewModel(MainWindowViewModelBase parentViewModel) : base(parentViewModel)
        {
            // Each ribbon test command is bound to its handler below; they are assigned once here
            // and read by the ribbon bindings.
            TestMethodColorArrangeElement1Command = new ActionCommand(OnTestMethodColorArrangeElement1CommandExecute);
            TestMethodColorArrangeElement2Command = new ActionCommand(OnTestMethodColorArrangeElement2CommandExecute);
            TestMethodColorArrangeElement3Command = new ActionCommand(OnTestMethodColorArrangeElement3CommandExecute);
            TestMethodColorArrangeElement4Command = new ActionCommand(OnTestMethodColorArrangeElement4CommandExecute);
            TestMethodColorArrangeElement5Command = new ActionCommand(OnTestMethodColorArrangeElement5CommandExecute);
            TestMethodColorArrangeElement6Command = new ActionCommand(OnTestMethodColorArrangeElement6CommandExecute);
            TestMethodColorArrangeElement7Command = new ActionCommand(OnTestMethodColorArrangeElement7CommandExecute);
            TestMethodColorArrangeElement8Command = new ActionCommand(OnTestMethodColorArrangeElement8CommandExecute);
            TestMethodColorArrangeElement9Command = new ActionCommand(OnTestMethodColorArrangeElement9CommandExecute);
            TestMethodColorArrangeElement10Command = new ActionCommand(OnTestMethodColorArrangeElement10CommandExecute);
            TestMethodColorArrangeElement11Command = new ActionCommand(OnTestMethodColorArrangeElement11CommandExecute);
        }

        #endregion

        #region Properties




        /// <summary>
        /// Eigenschaften des Musters.
        /// </summary>
        public IColorArrangementLocalViewModel ColorArrangementLocalViewModel { get; }

        /// <summary>
        /// Holt das ViewModel für die dynamischen Eigenschaften.
        /// </summary>
        public ColorArrangeElementPropertiesViewModel ColorArrangeElementPropertiesViewModel { get; }




        #endregion

        #region Implementation of RibbonViewModelBase

        /// <summary>
        /// Saves the arrangement under a user-chosen file name and format version, then moves the
        /// window's file lock to the new file.
        /// </summary>
        protected override void OnSaveAsCommandExecute()
        {
            var colorArrangementData = ColorArrangementLocalViewModel.ColorArrangementData;
            // The pattern project supplies the loaded schema version and decides which schemas it
            // can be saved in.
            var colorArrangemenetDataPatternProjectData = colorArrangementData.PatternProject;

            // The check runs before the dialog opens, so it works on the data as it stands,
            // whether or not the user later cancels.
            var caCheck = DependencyInjectionFactory.GetInstance<ICACheck>();
            caCheck.ColorArrangement = colorArrangementData;
            caCheck.Check();

            var commonSaveFileDialog = new CommonSaveFileDialog
            {
                DefaultFileName = colorArrangementData.MetaData.Name
            };
            commonSaveFileDialog.Filters.Add(new CommonFileDialogFilter(Translation["MainWindow_CommonSaveFileDialog_WindowColorArrangeElementTextColorArrangeElement"].ToString(), "*.scaf"));
            commonSaveFileDialog.DefaultExtension = ".scaf";


            // With a known path, the dialog opens in that file's folder with its name pre-filled,
            // e.g. C:\Data\Red.scaf gives folder C:\Data and name Red; otherwise it uses the last
            // folder stored for colour arrangements.
            if (!string.IsNullOrEmpty(colorArrangementData.MetaData.FilePath))
            {
                commonSaveFileDialog.DefaultFileName = Path.GetFileNameWithoutExtension(colorArrangementData.MetaData.FilePath);

                commonSaveFileDialog.DefaultDirectory = Path.GetDirectoryName(colorArrangementData.MetaData.FilePath);
                commonSaveFileDialog.InitialDirectory = commonSaveFileDialog.DefaultDirectory;
            }
            else
            {
                commonSaveFileDialog.DefaultFileName = colorArrangementData.MetaData.Name;

                commonSaveFileDialog.DefaultDirectory = InterProcessData.GetLastDirectoryForColorArrangeElements();
                commonSaveFileDialog.InitialDirectory = commonSaveFileDialog.DefaultDirectory;
            }

            // The pattern elements folder is added as a shortcut only when it exists, because the
            // shell folder lookup needs a real folder.
            if (Directory.Exists(ApplicationSettings.Directories.MyPatternElementsDirectory))
            {
                ShellContainer places = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyPatternElementsDirectory);
                commonSaveFileDialog.AddPlace(places, FileDialogAddPlaceLocation.Bottom);
            }


            // Keeps schemas from version 9.0 upward, newest first: for 8.5, 9.0 and 10.0 the list
            // becomes 10.0, 9.0, so the pre-selected index 0 is the newest allowed format.
            var possibleSchemas = DependencyInjectionFactory.GetInstance<IStorageSchema>().GetPossibleSchemas()
                                                        .Where(schema => schema.SchemaVersionNumeric >= 9.0d)
                                                        .OrderBy(d => d.SchemaVersionNumeric).Reverse().ToList();
            // The combo box items are built from this filtered list in the same order, so a
            // selected index maps straight back to an entry in supportedSchemas.
            var supportedSchemas = colorArrangemenetDataPatternProjectData.FilterSupportedSchemasToSave(possibleSchemas);

            var schemaGroup = new CommonFileDialogGroupBox("grp", Translation["CommonDialogs_FileVersion"].ToString());
            var schemaSelection = new CommonFileDialogComboBox("cb1");
            foreach (var schema in supportedSchemas)
            {
                // An item shows the version alone, or the version plus its title in brackets, e.g.
                // "10.0 (Title)".
                schemaSelection.Items.Add(string.IsNullOrEmpty(schema.SchemaTitle) ? new CommonFileDialogComboBoxItem(schema.SchemaVersion) : new CommonFileDialogComboBoxItem(schema.SchemaVersion + " (" + schema.SchemaTitle + ")"));
            }
            schemaSelection.SelectedIndex = 0;
            schemaGroup.Items.Add(schemaSelection);
            commonSaveFileDialog.Controls.Add(schemaGroup);

            // Only a Cancel result stops here; nothing has been changed on the data yet.
            if (commonSaveFileDialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel) return;

            // Removes any "*." left from the filter pattern, then appends .scaf only when the name
            // has neither a directory nor an extension, e.g. "Red" becomes "Red.scaf".
            var filename = commonSaveFileDialog.FileName.Replace("*.", string.Empty);
            if (filename == Path.GetFileNameWithoutExtension(filename))
                filename += ".scaf";

            // The in-use probe is skipped when saving over the file already open, since this
            // window already holds that file's mutex.
            if (string.CompareOrdinal(colorArrangementData.MetaData.FilePath.ToLower(), filename.ToLower()) != 0)
            {
                // The mutex name is the lower-cased path with backslashes replaced, e.g.
                // C:\Data\Red.scaf becomes c:_data_red.scaf; success is false when a mutex of that
                // name already exists. The probe is disposed at the end of the using block, so it
                // only tests the name.
                using (new Mutex(true, filename.Replace("\\", "_").ToLower(), out var success))
                {
                    if (!success)
                    {
                        var caption = Translation["IO_MsgBox_FilenameInUse"].ToString();
                        var message = Translation["Error"].ToString();
                        PhxMessageBox.Show(caption, message, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
            }

            // The combo box index selects the schema directly because the items were added in
            // supportedSchemas order.
            var saveSchema = supportedSchemas[schemaSelection.SelectedIndex];
            // Versions are parsed with the invariant culture so "9.1" reads as 9.1 whatever the
            // user's locale; a loaded version that is empty counts as 0, so no downgrade warning
            // appears.
            var selectedSchemaVersion = double.Parse(saveSchema.SchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
            var loadedSchemaVersion = string.IsNullOrEmpty(colorArrangemenetDataPatternProjectData.MetaData.LoadedSchemaVersion)
                ? 0d
                : double.Parse(colorArrangemenetDataPatternProjectData.MetaData.LoadedSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
            // Choosing a format older than the one the project was loaded from asks for
            // confirmation; answering No leaves the data unchanged.
            if (selectedSchemaVersion < loadedSchemaVersion)
            {
                var caption = Translation["IO_MsgBox_SaveAsOldSchema"].ToString();
                var message = Translation["IO_MsgBox_SchemaSaveWarning"].ToString();
                if (PhxMessageBox.Show(caption, message, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                    return;
            }

            // Remembered folder for the next dialog; a null directory is stored as an empty
            // string.
            InterProcessData.SetLastDirectoryForColorArrangeElements(Path.GetDirectoryName(filename) ?? string.Empty);

            // Identity, name and path are updated before SaveFile, so they are already changed on
            // the in-memory data even if the write fails.
            colorArrangementData.ChangeIdentity(true);
            colorArrangementData.MetaData.Name = Path.GetFileNameWithoutExtension(filename);
            colorArrangementData.MetaData.FilePath = filename;

            // The wait cursor covers the save call and is set back to the arrow after either
            // outcome.
            Mouse.SetCursor(Cursors.Wait);
            if (!colorArrangementData.SaveFile(filename, saveSchema, true))
            {
                var caption = Translation["MainWindow_SaveFailed_MsgBox"].ToString();
                var message = Translation["Error"].ToString();
                PhxMessageBox.Show(caption, message, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                // On success the file is added to the recent list, and any lock held on the
                // previous file is released and disposed before a new owned mutex with the same
                // naming rule is taken for the new file.
                RecentFileService.Add(new Uri(filename));
                if (MainWindowService.FileLockMutex.Mutex != null)
                {
                    MainWindowService.FileLockMutex.Mutex.ReleaseMutex();
                    MainWindowService.FileLockMutex.Mutex.Dispose();
                }
                MainWindowService.FileLockMutex = (filename.Replace("\\", "_").ToLower(),
                    new Mutex(true, filename.Replace("\\", "_").ToLower(), out _));
            }

            Mouse.SetCursor(Cursors.Arrow);
        }

        /// <summary>
        /// Saves in place: back to the repository when the window was loaded from one, otherwise to
        /// the arrangement's file, asking for a file only when there is none or it no longer
        /// exists.
        /// </summary>
        protected override void OnSaveCommandExecute()
        {
            var colorArrangementData = ColorArrangementLocalViewModel.ColorArrangementData;
            var colorArrangementPatternProjectData = colorArrangementData.PatternProject;

            // The cast needs the parent to be a MainWindowColorArrangeElementViewModel; the
            // repository branch always returns and never reaches the file code below.
            if (((MainWindowColorArrangeElementViewModel)ParentViewModel).IsLoadedFromRepository)
            {
                var technical = DependencyInjectionFactory.GetInstance<ICACheck>();
                technical.ColorArrangement = colorArrangementData;
                technical.Check();

                // The repository item is looked up by the arrangement's Id; any result that is not
                // an IRepositoryColorArrangement becomes null and ends the save with an error.
                var repositoryItem =
                   ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel.RepositoryProvider.GetItem(
                        colorArrangementData.Id) as IRepositoryColorArrangement;
                if (repositoryItem == null)
                {
                    // MessageBox
                    var caption = TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"].ToString();
                    var message = TranslationManager.Translation["Error"].ToString();
                    PhxMessageBox.Show(caption, message, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Variant is raised before either repository write, so it stays raised on the data
                // even if the write fails.
                colorArrangementData.MetaData.Variant = colorArrangementData.MetaData.Variant + 1;
                // Firmware arrangements and read-only repository items are not overwritten: a copy
                // with changed identity and a name suffix formatted from the current time is added
                // to the same repository directory.
                if (colorArrangementData.MetaData.IsFirmware || repositoryItem.IsReadOnly)
                {
                    colorArrangementData.ChangeIdentity(true);
                    colorArrangementData.MetaData.Name = colorArrangementData.MetaData.Name +
                                                         string.Format(
                                                             Translation["MainWindow_KeCopy_Name"].ToString(),
                                                             DateTime.Now);
                    // The copy gets an empty file path, so a later file save would ask for a file
                    // name.
                    colorArrangementData.MetaData.FilePath = string.Empty;
                    var repositoryResult = repositoryItem.Directory.AddColorArrangement(colorArrangementData);
                    // Each result shows its own message; Success also shows an information box
                    // about the copy being stored.
                    switch (repositoryResult)
                    {
                        case RepositoryProviderResult.Success:
                            {
                                var caption = TranslationManager.Translation["MainWindow_SaveDbCopyWarning_MsgBox"].ToString();
                                var message = TranslationManager.Translation["Warning"].ToString();
                                PhxMessageBox.Show(caption, message, MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            break;
                        case RepositoryProviderResult.AccessDenied:
                            {
                                var error = TranslationManager.Translation["MainWindow_SaveDbAccessDenied_MsgBox"].ToString();
                                var caption = TranslationManager.Translation["Error"].ToString();
                                PhxMessageBox.Show(error, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            break;
                        case RepositoryProviderResult.Offline_OutOfSync:
                            {
                                var error = TranslationManager.Translation["MainWindow_SaveDbOutOfSync_MsgBox"].ToString();
                                var caption = TranslationManager.Translation["Error"].ToString();
                                PhxMessageBox.Show(error, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            break;
                        default:
                            {
                                // MessageBox
                                var caption = TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"].ToString();
                                var message = TranslationManager.Translation["Error"].ToString();
                                PhxMessageBox.Show(caption, message, MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            break;
                    }

                    // The modified flag is cleared only when the repository stored the copy.
                    if (repositoryResult == RepositoryProviderResult.Success)
                        ParentViewModel.PatternProjectDataViewModel.PatternProjectData.ResetModify();
                    return;
                }

                // The thumbnail is regenerated at 64 by 64 from the current state and stored as
                // bytes before the data is written to the repository item.
                colorArrangementData.MetaData.Thumbnail.ThumbnailData =
                    DataContractExtensions.ToByteArray((colorArrangementData.StateData).CreateThumbnail(new Dimension<int>(64, 64)));
                var repoResult = repositoryItem.SetColorArrangementData(colorArrangementData);

                // Success needs no message; every other result shows an error and leaves the
                // modified flag set.
                switch (repoResult)
                {
                    case RepositoryProviderResult.Success:
                        break;
                    case RepositoryProviderResult.AccessDenied:
                        {
                            var error = TranslationManager.Translation["MainWindow_SaveDbAccessDenied_MsgBox"].ToString();
                            var caption = TranslationManager.Translation["Error"].ToString();
                            PhxMessageBox.Show(error, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        break;
                    case RepositoryProviderResult.Offline_OutOfSync:
                        {
                            var error = TranslationManager.Translation["MainWindow_SaveDbOutOfSync_MsgBox"].ToString();
                            var caption = TranslationManager.Translation["Error"].ToString();
                            PhxMessageBox.Show(error, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        break;
                    default:
                        {
                            // MessageBox
                            var caption = TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"].ToString();
                            var message = TranslationManager.Translation["Error"].ToString();
                            PhxMessageBox.Show(caption, message, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        break;
                }

                if (repoResult == RepositoryProviderResult.Success)
                    ParentViewModel.PatternProjectDataViewModel.PatternProjectData.ResetModify();
                return;
            }

            IStorageSchema saveSchema;
            string filename;
            // A file dialog is needed when there is no stored path or the stored file no longer
            // exists on disk.
            if (string.IsNullOrEmpty(colorArrangementData.MetaData.FilePath) || !File.Exists(colorArrangementData.MetaData.FilePath))
            {
                var commonSaveFileDialog = new CommonSaveFileDialog
                {
                    DefaultFileName = colorArrangementData.MetaData.Name
                };
                commonSaveFileDialog.Filters.Add(new CommonFileDialogFilter(Translation["MainWindow_CommonSaveFileDialog_WindowColorArrangeElementTextColorArrangeElement"].ToString(), "*.scaf"));
                commonSaveFileDialog.DefaultExtension = ".scaf";
                // Only the last stored folder is used as the starting point here, unlike Save As,
                // which prefers the folder of the current path.
                commonSaveFileDialog.InitialDirectory = InterProcessData.GetLastDirectoryForColorArrangeElements();

                if (Directory.Exists(ApplicationSettings.Directories.MyPatternElementsDirectory))
                {
                    ShellContainer places = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyPatternElementsDirectory);
                    commonSaveFileDialog.AddPlace(places, FileDialogAddPlaceLocation.Bottom);
                }

                if (commonSaveFileDialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel) return;

                filename = commonSaveFileDialog.FileName.Replace("*.", string.Empty);
                if (filename == Path.GetFileNameWithoutExtension(filename))
                    filename += ".scaf";

                // Same probe as in Save As: the name is checked only when it differs from the
                // current path, and the probe mutex is released at the end of the block.
                if (string.CompareOrdinal(colorArrangementData.MetaData.FilePath.ToLower(), filename.ToLower()) != 0)
                {
                    using (new Mutex(true, filename.Replace("\\", "_").ToLower(), out var success))
                    {
                        if (!success)
                        {
                            var caption = Translation["IO_MsgBox_FilenameInUse"].ToString();
                            var message = Translation["Error"].ToString();
                            PhxMessageBox.Show(caption, message, MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                }

                // Name and path are set from the chosen file before the write is attempted.
                colorArrangementData.MetaData.Name =
                    Path.GetFileNameWithoutExtension(filename);
                colorArrangementData.MetaData.FilePath = filename;

                // A new file is written in the last schema that GetPossibleSchemas returns,
                // without a format picker.
                saveSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>().GetPossibleSchemas().Last();

                InterProcessData.SetLastDirectoryForColorArrangeElements(Path.GetDirectoryName(filename) ?? string.Empty);

                // The lock moves to the new file as soon as it is chosen, before SaveFile runs.
                if (MainWindowService.FileLockMutex.Mutex != null)
                {
                    MainWindowService.FileLockMutex.Mutex.ReleaseMutex();
                    MainWindowService.FileLockMutex.Mutex.Dispose();
                }
                MainWindowService.FileLockMutex = (filename.Replace("\\", "_").ToLower(),
                    new Mutex(true, filename.Replace("\\", "_").ToLower(), out _));
            }
            else
            {
                // Saving over the existing file uses the latest schema; a confirmation is asked
                // when the loaded version differs from it, and always when no loaded version is
                // recorded.
                filename = colorArrangementData.MetaData.FilePath;
                if (!string.IsNullOrEmpty(colorArrangementPatternProjectData.MetaData.LoadedSchemaVersion))
                {
                    saveSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                    saveSchema.LoadLatestSchema();
                    if (colorArrangementPatternProjectData.MetaData.LoadedSchemaVersion != saveSchema.LatestSchemaVersion)
                    {
                        string caption = Translation["IO_MsgBox_SaveAsNewSchema"].ToString();
                        string message = Translation["IO_MsgBox_SchemaSaveWarning"].ToString();
                        if (PhxMessageBox.Show(caption, message, MessageBoxButton.YesNo, MessageBoxImage.Warning)
                                         == MessageBoxResult.No)
                            return;
                    }
                }
                else
                {
                    saveSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                    saveSchema.LoadLatestSchema();
                    string caption = Translation["IO_MsgBox_SaveAsNewSchema"].ToString();
                    string message = Translation["IO_MsgBox_SchemaSaveWarning"].ToString();
                    if (PhxMessageBox.Show(caption, message, MessageBoxButton.YesNo, MessageBoxImage.Warning)
                                     == MessageBoxResult.No)
                        return;
                }
            }
            // Both file cases raise Variant; firmware arrangements keep their identity, all others
            // call ChangeIdentity(true) before the write.
            colorArrangementData.MetaData.Variant = colorArrangementData.MetaData.Variant + 1;
            if (!colorArrangementData.MetaData.IsFirmware)
            {
                colorArrangementData.ChangeIdentity(true);
            }
            Mouse.SetCursor(Cursors.Wait);
            // Only a successful write adds the file to the recent list and clears the modified
            // flag; a failure shows an error and leaves the flag set.
            if (!colorArrangementData.SaveFile(filename, saveSchema, true))
            {
                var caption = TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"].ToString();
                var message = TranslationManager.Translation["Error"].ToString();
                PhxMessageBox.Show(caption, message, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                RecentFileService.Add(new Uri(filename));
                // The modified flag is cleared only when SaveFile succeeded.
                ParentViewModel.PatternProjectDataViewModel.PatternProjectData.ResetModify();
            }
            Mouse.SetCursor(Cursors.Arrow);
        }

        #endregion


        public ActionCommand TestMethodColorArrangeElement10Command
        {
            get;
            set;
        }


        public ActionCommand TestMethodColorArrangeElement11Command
        {
            get;
            set;
        }


        public ActionCommand TestMethodColorArrangeElement1Command
        {
            get;
            set;
        }


        public ActionCommand TestMethodColorArrangeElement2Command
        {
            get;
            set;
        }


        public ActionCommand TestMethodColorArrangeElement3Command
        {
            get;
            set;
        }


        public ActionCommand TestMethodColorArrangeElement4Command
        {
            get;
            set;
        }


        public ActionCommand TestMethodColorArrangeElement5Command
        {
            get;
            set;
        }


        public ActionCommand TestMethodColorArrangeElement6Command
        {
            get;
            set;
        }


        public ActionCommand TestMethodColorArrangeElement7Command
        {
            get;
            set;
        }


        public ActionCommand TestMethodColorArrangeElement8Command
        {
            get;
            set;
        }


        public ActionCommand TestMethodColorArrangeElement9Command
        {
            get;
            set;
        }


        private void OnTestMethodColorArrangeElement10CommandExecute()
        {
        }


        private void OnTestMethodColorArrangeElement11CommandExecute()
        {
        }


        /// <summary>
        /// Writes the complete layout of the main window to a fixed file path.
        /// </summary>
        private void OnTestMethodColorArrangeElement1CommandExecute()
        {
            ParentViewModel.GetCompleteLayout().Save("D:\\Layout.xml");
        }


        private void OnTestMethodColorArrangeElement2CommandExecute()
        {
            // Sets IsOpen on every tool window item of the parent, opening all of them at once.
            ParentViewModel.ToolWindowItems.ForEach(itm =>
            {
                itm.IsOpen = true;
            });
        }


        private void OnTestMethodColorArrangeElement3CommandExecute()
        {
            // Both objects come from the dependency injection factory; the drawing attribute is
            // added to the global status under the NdTransparency kind.
            var globalStatus = DependencyInjectionFactory.GetInstance<Phx.Components.Business.IGlobalStatus>();
            var drawingAttribute = DependencyInjectionFactory.GetInstance<Phx.Components.Business.IDrawingAttribute.IDrawingAttributeNdTransparency>();

            globalStatus.DrawingAttributes.Add(Components.Business.DrawingAttributeKind.NdTransparency, drawingAttribute);
        }


        private void OnTestMethodColorArrangeElement4CommandExecute()
        {
        }


        private void OnTestMethodColorArrangeElement5CommandExecute()
        {
        }


        private void OnTestMethodColorArrangeElement6CommandExecute()
        {
        }


        private void OnTestMethodColorArrangeElement7CommandExecute()
        {
        }


        private void OnTestMethodColorArrangeElement8CommandExecute()
        {
            // Works only when the active document window is a drawing view; for any other window
            // stateData is null and nothing happens.
            var stateData = ParentViewModel.CurrentActiveDocumentWindow is IDocumentWindowDrawingViewViewModelBase documentWindowDrawingViewViewModel
                ? documentWindowDrawingViewViewModel.StateData
                : null;

            if (stateData != null)
            {
                // The evidence messages are copied into a list so one new message can be appended
                // and the whole array replaced.
                var messages = stateData.EvidenceMessages.ToList();
                // The new message carries one entry with value 5 and the row id of the row at
                // index 0; a null control data kind is passed.
                var messageData = new Components.Business.Messages.PER_Demo09_PinPositionInControlDataAreaMessage(
                    new (uint?, uint, Components.Data.PatternData.State.ControlDataKind?)[] {
                        new (5, stateData.GetRowByIndex(0).RowId, null),
                        // other version (no such control data kinds here):
                        // new (null, stateData.GetRowByIndex(0).RowId, Components.Data.PatternData.State.ControlDataKind.ManualApprovalConfirmed),
                        // new (null, stateData.GetRowByIndex(7).RowId, Components.Data.PatternData.State.ControlDataKind.SegmentCount)
                    }
                    );
                messages.Add(messageData.Data);

                // The using declaration keeps the transaction open until the method ends, so the
                // array assignment happens inside it.
                using var transactionUnit = new TransactionUnit(TransactionId.TestEvidenceMessages);
                stateData.EvidenceMessages = messages.ToArray();
            }
        }


        private void OnTestMethodColorArrangeElement9CommandExecute()
        {
        }
    }
}
