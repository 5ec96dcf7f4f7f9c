/*
 * Saves a knitting module arrangement from the ribbon, either to a .smaf file or back into a
 * repository, and sets up eleven test commands. Save As always shows a file dialog with a schema
 * version combo box. Save writes to the repository item when the parent window was loaded from a
 * repository. Otherwise Save reuses the existing file path or asks for one. Both file paths probe
 * a named mutex derived from the target path to detect a file already in use, and keep
 * MainWindowService.FileLockMutex on the saved path. Save resets the project's modified flag only
 * after a successful write.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Business;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.IO;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;
using System.Windows.Input;
using System.Linq;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.MainWindow.Service;
using System.Threading;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.KnittingArrangeElement.KnittingArrangeElementProperties;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.KnittingArrangeElement;
using Phx.Components.Technic;
using Phx.Extensions;
using Phx.Translation;
using Microsoft.WindowsAPICodePack.Shell;
using System.Windows;
using System.Globalization;
using ActiproSoftware.Windows.Controls.Docking;
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.KnittingArrangeElement
{
    /// <summary>
    /// Ribbon view model that replaces the base Save and Save As handlers with module arrangement
    /// saving and adds the test commands.
    /// </summary>
    public class RibbonKnittingArrangeElementViewModel : RibbonViewModelBase
    {
        #region Constructors...
        /// <summary>Initializes a new instance of the <see cref="RibbonKnittingArrangeElementViewModel"/> class.</summary>
        public RibbonKnittingArrangeElementViewModel(
            MainWindowKnittingArrangeElementViewModel parentViewModel,
            IModuleArrangementLocalViewModel moduleArrangementLocalViewModel)
            : this((MainWindowViewModelBase)parentViewModel)
        {
            ModuleArrangementLocalViewModel = moduleArrangementLocalViewModel;
            // The properties view model is built over the same ModuleArrangementData that both
            // save handlers read, with false and null passed for its remaining arguments.
            KnittingArrangeElementPropertiesViewModel = new KnittingArrangeElementPropertiesViewModel(
                ModuleArrangementLocalViewModel.ModuleArrangementData,
                false,
                null);
        }

        /// <summary>Initializes a new instance of the <see cref="RibbonKnittingArrangeElementViewModel"/> class.</summary>
        public RibbonKnittingArrangeElementViewModel(MainWindowViewModelBase parentViewModel)
            : base(parentViewModel)
        {
            // Each of the eleven commands is bound to its private handler below. This constructor
            // leaves ModuleArrangementLocalViewModel and KnittingArrangeElementPropertiesViewModel
            // null, and the save handlers dereference the former.
            this.TestMethodKnittingArrangeElement1Command = new ActionCommand(this.OnTestMethodKnittingArrangeElement1CommandExecute, null, true);
            this.TestMethodKnittingArrangeElement2Command = new ActionCommand(this.OnTestMethodKnittingArrangeElement2CommandExecute, null, true);
            this.TestMethodKnittingArrangeElement3Command = new ActionCommand(this.OnTestMethodKnittingArrangeElement3CommandExecute, null, true);
            this.TestMethodKnittingArrangeElement4Command = new ActionCommand(this.OnTestMethodKnittingArrangeElement4CommandExecute, null, true);
            this.TestMethodKnittingArrangeElement5Command = new ActionCommand(this.OnTestMethodKnittingArrangeElement5CommandExecute, null, true);
            this.TestMethodKnittingArrangeElement6Command = new ActionCommand(this.OnTestMethodKnittingArrangeElement6CommandExecute, null, true);
            this.TestMethodKnittingArrangeElement7Command = new ActionCommand(this.OnTestMethodKnittingArrangeElement7CommandExecute, null, true);
            this.TestMethodKnittingArrangeElement8Command = new ActionCommand(this.OnTestMethodKnittingArrangeElement8CommandExecute, null, true);
            this.TestMethodKnittingArrangeElement9Command = new ActionCommand(this.OnTestMethodKnittingArrangeElement9CommandExecute, null, true);
            this.TestMethodKnittingArrangeElement10Command = new ActionCommand(this.OnTestMethodKnittingArrangeElement10CommandExecute, null, true);
            this.TestMethodKnittingArrangeElement11Command = new ActionCommand(this.OnTestMethodKnittingArrangeElement11CommandExecute, null, true);
        }
        #endregion

        #region Properties...
        /// <summary>Gets the module arrangement.</summary>
        public IModuleArrangementLocalViewModel ModuleArrangementLocalViewModel { get; }
        /// <summary>Gets the KnittingArrangeElementPropertiesViewModel.</summary>
        public KnittingArrangeElementPropertiesViewModel KnittingArrangeElementPropertiesViewModel { get; }
        #endregion

        #region TestMethod...
        /// <summary>Gets or sets the TestMethodKnittingArrangeElement10Command command.</summary>
        public ActionCommand TestMethodKnittingArrangeElement10Command { get; set; }
        /// <summary>Gets or sets the TestMethodKnittingArrangeElement11Command command.</summary>
        public ActionCommand TestMethodKnittingArrangeElement11Command { get; set; }
        /// <summary>Gets or sets the TestMethodKnittingArrangeElement1Command command.</summary>
        public ActionCommand TestMethodKnittingArrangeElement1Command { get; set; }

        /// <summary>Gets or sets the TestMethodKnittingArrangeElement2Command command.</summary>
        public ActionCommand TestMethodKnittingArrangeElement2Command { get; set; }

        /// <summary>Gets or sets the TestMethodKnittingArrangeElement3Command command.</summary>
        public ActionCommand TestMethodKnittingArrangeElement3Command { get; set; }

        /// <summary>Gets or sets the TestMethodKnittingArrangeElement4Command command.</summary>
        public ActionCommand TestMethodKnittingArrangeElement4Command { get; set; }

        /// <summary>Gets or sets the TestMethodKnittingArrangeElement5Command command.</summary>
        public ActionCommand TestMethodKnittingArrangeElement5Command { get; set; }

        /// <summary>Gets or sets the TestMethodKnittingArrangeElement6Command command.</summary>
        public ActionCommand TestMethodKnittingArrangeElement6Command { get; set; }

        /// <summary>Gets or sets the TestMethodKnittingArrangeElement7Command command.</summary>
        public ActionCommand TestMethodKnittingArrangeElement7Command { get; set; }

        /// <summary>Gets or sets the TestMethodKnittingArrangeElement8Command command.</summary>
        public ActionCommand TestMethodKnittingArrangeElement8Command { get; set; }

        /// <summary>Gets or sets the TestMethodKnittingArrangeElement9Command command.</summary>
        public ActionCommand TestMethodKnittingArrangeElement9Command { get; set; }
        #endregion

        #region Base overrides...
        /// <summary>Method to execute on SaveAsCommand.</summary>
        protected override void OnSaveAsCommandExecute()
        {
            // The arrangement's PatternProject supplies the schema filter and the loaded schema
            // version used further down.
            IModuleArrangementData currentModuleArrangementData = this.ModuleArrangementLocalViewModel.ModuleArrangementData;
            IPatternProjectData currentPatternProjectData = currentModuleArrangementData.PatternProject;
            // DefaultFileName set here is overwritten in both branches below.
            var fileDialog = new CommonSaveFileDialog { DefaultFileName = currentModuleArrangementData.MetaData.Name };
            fileDialog.Filters.Add(new CommonFileDialogFilter(this.Translation["MainWindow_CommonSaveFileDialog_WindowKnittingArrangeElementTextKnittingArrangeElement"].ToString(), "*.smaf"));
            fileDialog.DefaultExtension = ".smaf";
            // With a known file path the dialog reopens in that file's folder with its name; for
            // example "C:\A\b.smaf" gives the name "b" and the folder "C:\A".
            if (!string.IsNullOrEmpty(currentModuleArrangementData.MetaData.FilePath))
            {
                fileDialog.DefaultFileName = Path.GetFileNameWithoutExtension(currentModuleArrangementData.MetaData.FilePath);
                fileDialog.DefaultDirectory = Path.GetDirectoryName(currentModuleArrangementData.MetaData.FilePath);
                fileDialog.InitialDirectory = fileDialog.DefaultDirectory;
            }
            else
            {
                fileDialog.DefaultFileName = currentModuleArrangementData.MetaData.Name;
                // Without a path, the folder comes from the last directory remembered in
                // InterProcessData for knitting arrange elements, and the name from MetaData.Name.
                fileDialog.DefaultDirectory = this.InterProcessData.GetLastDirectoryForKnittingArrangeElements();
                fileDialog.InitialDirectory = fileDialog.DefaultDirectory;
            }

            // The pattern elements folder is added to the dialog's places at the top only when it
            // exists on disk.
            if (Directory.Exists(ApplicationSettings.Directories.MyPatternElementsDirectory))
            {
                var knittingDirectoryShellFolder = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyPatternElementsDirectory);
                fileDialog.AddPlace(knittingDirectoryShellFolder, FileDialogAddPlaceLocation.Top);
            }

            // Keeps schemas whose numeric version is at least 9.0, sorts them ascending and
            // reverses, so the newest comes first; versions 9.0, 10.1 and 9.5 become 10.1, 9.5,
            // 9.0.
            var schemas = DependencyInjectionFactory.GetInstance<IStorageSchema>()
                .GetPossibleSchemas()
                .Where(schema => schema.SchemaVersionNumeric >= 9.0)
                .OrderBy(d => d.SchemaVersionNumeric)
                .Reverse()
                .ToList();

            IReadOnlyList<IStorageSchema> possibleSchemas = currentPatternProjectData.FilterSupportedSchemasToSave(schemas);
            var groupBox = new CommonFileDialogGroupBox("grp", this.Translation["CommonDialogs_FileVersion"].ToString());
            var comboBox = new CommonFileDialogComboBox("cb1");
            foreach (IStorageSchema schema in possibleSchemas)
            {
                // Item text is the version alone, or "version (title)" when a title exists, such
                // as "10.1 (Title)".
                comboBox.Items.Add(string.IsNullOrEmpty(schema.SchemaTitle)
                    ? new CommonFileDialogComboBoxItem(schema.SchemaVersion)
                    : new CommonFileDialogComboBoxItem($"{schema.SchemaVersion} ({schema.SchemaTitle})"));
            }

            // Preselects the first entry, which is the newest remaining schema.
            comboBox.SelectedIndex = 0;
            groupBox.Items.Add(comboBox);
            fileDialog.Controls.Add(groupBox);
            // Cancel returns before any metadata, directory or mutex state is touched.
            if (fileDialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
            {
                return;
            }

            // Strips any "*." left from the filter. ".smaf" is appended only when the path has
            // neither a folder part nor an extension, so "b" becomes "b.smaf".
            string path = fileDialog.FileName.Replace("*.", string.Empty);
            if (path == Path.GetFileNameWithoutExtension(path))
            {
                path += ".smaf";
            }

            // Compares the old and new paths after lowercasing both, so "C:\A\B.smaf" and
            // "c:\a\b.smaf" count as identical and skip the in-use probe.
            bool isIdenticalPath = string.CompareOrdinal(currentModuleArrangementData.MetaData.FilePath.ToLower(), path.ToLower()) == 0;
            if (!isIdenticalPath)
            {
                // The mutex name is the lowercased path with backslashes turned into underscores,
                // so "C:\A\b.smaf" gives "c:_a_b.smaf". This mutex only probes the name:
                // createdNew is false when a mutex of that name already exists, and the using
                // block disposes it right away.
                using (new Mutex(true, path.Replace("\\", "_").ToLower(), out bool createdNew))
                {
                    if (!createdNew)
                    {
                        string msg = this.Translation["IO_MsgBox_FilenameInUse"].ToString();
                        string title = this.Translation["Error"].ToString();
                        _ = PhxMessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Error);
                        return; // controlled abort
                    }
                }
            }

            // Index lookup relies on the items matching possibleSchemas one to one, as built
            // above.
            IStorageSchema selectedSchema = possibleSchemas[comboBox.SelectedIndex];
            // Parses the version with the invariant culture, allowing only a leading sign and a
            // decimal point; "10.1" gives 10.1, and text in any other form throws.
            double selectedSchemaNumeric = double.Parse(
                selectedSchema.SchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
            // The TryParse result is discarded. An unparsable or missing loaded version leaves 0,
            // so the downgrade warning below never appears in that case.
            _ = double.TryParse(
                currentPatternProjectData.MetaData.LoadedSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out double modelSchemaNumeric);
            // Warns only when saving to an older schema than the one loaded; loaded "10.1" with
            // selected "9.5" asks for confirmation, and Cancel aborts.
            if (selectedSchemaNumeric < modelSchemaNumeric)
            {
                string msg = this.Translation["IO_MsgBox_SaveAsOldSchema"].ToString();
                string title = this.Translation["IO_MsgBox_SchemaSaveWarning"].ToString();
                if (PhxMessageBox.Show(msg, title, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                {
                    // controlled abort
                    return;
                }
            }

            // save as new identity
            this.InterProcessData.SetLastDirectoryForKnittingArrangeElements(Path.GetDirectoryName(path) ?? string.Empty);
            // The arrangement gets a new identity before it is renamed and repointed, so the new
            // file does not share its identity with the old one.
            currentModuleArrangementData.ChangeIdentity(true);
            // Name becomes the file name without extension, so "C:\A\b.smaf" names the arrangement
            // "b".
            currentModuleArrangementData.MetaData.Name = Path.GetFileNameWithoutExtension(path);
            currentModuleArrangementData.MetaData.FilePath = path;
            Mouse.SetCursor(Cursors.Wait);
            // On failure only an error box is shown; the new identity, name and path set above
            // stay on the arrangement.
            if (!currentModuleArrangementData.SaveFile(path, selectedSchema, true))
            {
                string msg = this.Translation["MainWindow_SaveFailed_MsgBox"].ToString();
                string title = this.Translation["Error"].ToString();
                _ = PhxMessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                // After a successful write the path joins the recent files, and the file lock
                // moves from the previous file to this one.
                RecentFileService.Add(new Uri(path));
                if (MainWindowService.FileLockMutex.Mutex != null)
                {
                    MainWindowService.FileLockMutex.Mutex.ReleaseMutex();
                    MainWindowService.FileLockMutex.Mutex.Dispose();
                }

                // Stores the name together with a new mutex created as owned under the same
                // path-derived name; its createdNew result is ignored.
                MainWindowService.FileLockMutex = (path.Replace("\\", "_").ToLower(), new Mutex(true, path.Replace("\\", "_").ToLower(), out _));
            }

            Mouse.SetCursor(Cursors.Arrow);
        }

        /// <summary>Method to execute on SaveCommand.</summary>
        protected override void OnSaveCommandExecute()
        {
            // Same data source as Save As; the pattern project is used only for its loaded schema
            // version in the file branch.
            IModuleArrangementData currentModuleArrangementData = this.ModuleArrangementLocalViewModel.ModuleArrangementData;
            IPatternProjectData currentPatternProjectData = currentModuleArrangementData.PatternProject;
            // Set only on a successful repository write or file save, and checked at the end to
            // decide whether the modified flag is reset.
            bool isSaved = false;
            // The parent must be a MainWindowKnittingArrangeElementViewModel, or this cast throws.
            if (((MainWindowKnittingArrangeElementViewModel)this.ParentViewModel).IsLoadedFromRepository)
            {
                {
                    // The check runs on the arrangement with true before any repository write; its
                    // outcome is not read here.
                    IMACheck check = DependencyInjectionFactory.GetInstance<IMACheck>();
                    check.ModuleArrangement = currentModuleArrangementData;
                    check.Check(true);
                }
                // Looks the item up by arrangement Id; "as" yields null both for a missing item
                // and for one that is not a module arrangement, and either case aborts before
                // anything changes.
                var repositoryItem = this.ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel.RepositoryProvider.GetItem(currentModuleArrangementData.Id) as IRepositoryModuleArrangement;
                if (repositoryItem is null)
                {
                    string msg = TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"].ToString();
                    string title = TranslationManager.Translation["Error"].ToString();
                    _ = PhxMessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The variant is bumped before the repository is written, so it stays bumped even
                // if the write fails.
                currentModuleArrangementData.MetaData.Variant++;
                // Firmware arrangements and read-only repository items are not overwritten; a
                // renamed copy with a new identity is added instead.
                if (currentModuleArrangementData.MetaData.IsFirmware
                    || repositoryItem.IsReadOnly)
                {
                    currentModuleArrangementData.ChangeIdentity(true);
                    // The suffix comes from a localized format string applied to the current date
                    // and time.
                    currentModuleArrangementData.MetaData.Name = currentModuleArrangementData.MetaData.Name
                        + string.Format(this.Translation["MainWindow_KeCopy_Name"].ToString(), DateTime.Now);
                    // Clearing FilePath detaches the copy from any file on disk.
                    currentModuleArrangementData.MetaData.FilePath = string.Empty;
                    // Adds the copy to the same repository directory at position Items.Count, the
                    // end of the current list; the out value is discarded.
                    switch (repositoryItem.Directory.AddModuleArrangement(currentModuleArrangementData, (uint)repositoryItem.Directory.Items.Count, out _))
                    {
                        // Access denied shows an error and leaves isSaved false, so the modified
                        // flag stays set.
                        case RepositoryProviderResult.AccessDenied:
                            {
                                string msg = TranslationManager.Translation["MainWindow_SaveDbAccessDenied_MsgBox"].ToString();
                                string title = TranslationManager.Translation["Error"].ToString();
                                _ = PhxMessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Error);
                            }

                            break;

                        // Offline_OutOfSync also leaves the project marked as modified.
                        case RepositoryProviderResult.Offline_OutOfSync:
                            {
                                string msg = TranslationManager.Translation["MainWindow_SaveDbOutOfSync_MsgBox"].ToString();
                                string title = TranslationManager.Translation["Error"].ToString();
                                _ = PhxMessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Error);
                            }

                            break;

                        // Ok is the only result that counts as saved here, and it still shows a
                        // warning message box.
                        case RepositoryProviderResult.Ok:
                            {
                                string msg = TranslationManager.Translation["MainWindow_SaveDbCopyWarning_MsgBox"].ToString();
                                string title = TranslationManager.Translation["Warning"].ToString();
                                _ = PhxMessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Warning);
                                isSaved = true;
                            }

                            break;

                        // Any other result falls back to the generic save-failed message.
                        default:
                            {
                                string msg = TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"].ToString();
                                string title = TranslationManager.Translation["Error"].ToString();
                                _ = PhxMessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Error);
                            }

                            break;
                    }
                }
                else
                {
                    // Regenerates a 64 by 64 thumbnail from the arrangement's state and stores its
                    // bytes in the metadata before the item is overwritten.
                    currentModuleArrangementData.MetaData.Thumbnail.ThumbnailData =
                        currentModuleArrangementData.StateData
                        .CreateThumbnail(new Dimension<int>(64, 64))
                        .ToByteArray();
                    // Writes the arrangement into the existing repository item; only Ok sets
                    // isSaved.
                    switch (repositoryItem.SetModuleArrangementData(currentModuleArrangementData))
                    {
                        case RepositoryProviderResult.Ok:
                            isSaved = true;
                            break;

                        // The error cases mirror the copy branch: each shows its message and
                        // leaves isSaved false.
                        case RepositoryProviderResult.AccessDenied:
                            {
                                string msg = TranslationManager.Translation["MainWindow_SaveDbAccessDenied_MsgBox"].ToString();
                                string title = TranslationManager.Translation["Error"].ToString();
                                _ = PhxMessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Error);
                            }

                            break;

                        case RepositoryProviderResult.Offline_OutOfSync:
                            {
                                string msg = TranslationManager.Translation["MainWindow_SaveDbOutOfSync_MsgBox"].ToString();
                                string title = TranslationManager.Translation["Error"].ToString();
                                _ = PhxMessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Error);
                            }

                            break;

                        default:
                            {
                                string msg = TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"].ToString();
                                string title = TranslationManager.Translation["Error"].ToString();
                                _ = PhxMessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Error);
                            }

                            break;
                    }
                }
            }
            else // !ParentViewModel.IsLoadedFromRepository
            {
                string path;
                IStorageSchema selectedSchema;
                // A file dialog is needed when no path is stored or the stored file no longer
                // exists on disk.
                if (string.IsNullOrEmpty(currentModuleArrangementData.MetaData.FilePath)
                    || !File.Exists(currentModuleArrangementData.MetaData.FilePath))
                {
                    var fileDialog = new CommonSaveFileDialog { DefaultFileName = currentModuleArrangementData.MetaData.Name };
                    fileDialog.Filters.Add(new CommonFileDialogFilter(this.Translation["MainWindow_CommonSaveFileDialog_WindowKnittingArrangeElementTextKnittingArrangeElement"].ToString(), "*.smaf"));
                    fileDialog.DefaultExtension = ".smaf";
                    // Only InitialDirectory is set, from the remembered last directory; no schema
                    // choice is offered in this dialog.
                    fileDialog.InitialDirectory = this.InterProcessData.GetLastDirectoryForKnittingArrangeElements();
                    if (Directory.Exists(ApplicationSettings.Directories.MyPatternElementsDirectory))
                    {
                        var knittingDirectoryShellFolder = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyPatternElementsDirectory);
                        fileDialog.AddPlace(knittingDirectoryShellFolder, FileDialogAddPlaceLocation.Top);
                    }

                    // Cancel returns before any state changes.
                    if (fileDialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
                    {
                        return;
                    }

                    // Same normalization as Save As: "b" becomes "b.smaf", and the in-use probe
                    // below matches the Save As one.
                    path = fileDialog.FileName.Replace("*.", string.Empty);
                    if (path == Path.GetFileNameWithoutExtension(path))
                    {
                        path += ".smaf";
                    }

                    // A stored path whose file was deleted can still equal the chosen one, and
                    // then the in-use probe is skipped.
                    bool isIdenticalPath = string.CompareOrdinal(currentModuleArrangementData.MetaData.FilePath.ToLower(), path.ToLower()) == 0;
                    if (!isIdenticalPath)
                    {
                        using (new Mutex(true, path.Replace("\\", "_").ToLower(), out bool createdNew))
                        {
                            if (!createdNew)
                            {
                                string msg = this.Translation["IO_MsgBox_FilenameInUse"].ToString();
                                string title = this.Translation["Error"].ToString();
                                _ = PhxMessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Error);
                                return; // controlled abort
                            }
                        }
                    }

                    // Metadata is updated before SaveFile, so a failed save still leaves the new
                    // name and path.
                    currentModuleArrangementData.MetaData.Name = Path.GetFileNameWithoutExtension(path);
                    currentModuleArrangementData.MetaData.FilePath = path;
                    // Takes the last schema as GetPossibleSchemas returns it, with none of the
                    // filtering and sorting Save As applies.
                    selectedSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>().GetPossibleSchemas().Last();

                    // The remembered directory is updated before the write; a null folder becomes
                    // an empty string.
                    this.InterProcessData.SetLastDirectoryForKnittingArrangeElements(Path.GetDirectoryName(path) ?? string.Empty);
                    // Here the file lock moves to the new path before SaveFile runs, not after a
                    // successful save as in Save As.
                    if (MainWindowService.FileLockMutex.Mutex != null)
                    {
                        MainWindowService.FileLockMutex.Mutex.ReleaseMutex();
                        MainWindowService.FileLockMutex.Mutex.Dispose();
                    }

                    MainWindowService.FileLockMutex = (path.Replace("\\", "_").ToLower(), new Mutex(true, path.Replace("\\", "_").ToLower(), out _));
                }
                else
                {
                    // An existing file is saved in place; the schema is always the latest one, and
                    // the user confirms when that differs from the loaded version.
                    path = currentModuleArrangementData.MetaData.FilePath;
                    if (!string.IsNullOrEmpty(currentPatternProjectData.MetaData.LoadedSchemaVersion))
                    {
                        // LoadLatestSchema fills the injected instance, which then serves both as
                        // the comparison source and as the schema passed to SaveFile.
                        selectedSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                        selectedSchema.LoadLatestSchema();
                        // Versions are compared as plain strings; loaded "9.0" against latest
                        // "10.1" triggers the confirmation, and Cancel aborts.
                        if (currentPatternProjectData.MetaData.LoadedSchemaVersion != selectedSchema.LatestSchemaVersion)
                        {
                            string msg = this.Translation["IO_MsgBox_SaveAsNewSchema"].ToString();
                            string title = this.Translation["IO_MsgBox_SchemaSaveWarning"].ToString();
                            if (PhxMessageBox.Show(msg, title, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                            {
                                // controlled abort
                                return;
                            }
                        }
                    }
                    else
                    {
                        // With no loaded version recorded, the confirmation is always shown before
                        // saving with the latest schema.
                        selectedSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                        selectedSchema.LoadLatestSchema();
                        string msg = this.Translation["IO_MsgBox_SaveAsNewSchema"].ToString();
                        string title = this.Translation["IO_MsgBox_SchemaSaveWarning"].ToString();
                        if (PhxMessageBox.Show(msg, title, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                        {
                            // controlled abort
                            return;
                        }
                    }
                }

                // Every file save bumps the variant; only non-firmware arrangements also get a new
                // identity, while firmware ones keep theirs.
                currentModuleArrangementData.MetaData.Variant++;
                if (!currentModuleArrangementData.MetaData.IsFirmware)
                {
                    currentModuleArrangementData.ChangeIdentity(true);
                }

                Mouse.SetCursor(Cursors.Wait);
                // Success marks the save and adds the path to recent files; failure shows the
                // generic error and leaves the flag set.
                if (currentModuleArrangementData.SaveFile(path, selectedSchema, true))
                {
                    isSaved = true;
                    RecentFileService.Add(new Uri(path));
                }
                else
                {
                    string msg = TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"].ToString();
                    string title = TranslationManager.Translation["Error"].ToString();
                    _ = PhxMessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Error);
                }

                // The arrow cursor is restored on both outcomes.
                Mouse.SetCursor(Cursors.Arrow);
            }

            // The modified flag is cleared only after a successful save or repository write.
            if (isSaved)
            {
                this.ParentViewModel.PatternProjectDataViewModel.PatternProjectData.ResetModify();
            }
        }
        #endregion

        /// <summary>
        /// Empty handler; executing the command has no effect.
        /// </summary>
        private void OnTestMethodKnittingArrangeElement10CommandExecute()
        {
        }

        /// <summary>
        /// Empty handler; executing the command has no effect.
        /// </summary>
        private void OnTestMethodKnittingArrangeElement11CommandExecute()
        {
        }

        private void OnTestMethodKnittingArrangeElement1CommandExecute()
        {
            // Writes the layout returned by GetCompleteLayout to the fixed path D:\Layout.xml.
            this.ParentViewModel.GetCompleteLayout().Save("D:\\Layout.xml");
        }

        private void OnTestMethodKnittingArrangeElement2CommandExecute()
        {
            // Sets IsOpen to true on every tool window item of the parent.
            this.ParentViewModel.ToolWindowItems.ForEach(itm => itm.IsOpen = true);
        }

        private void OnTestMethodKnittingArrangeElement3CommandExecute()
        {
            // Both the status and the transparency attribute are resolved from
            // DependencyInjectionFactory; each run calls Add again under the same kind.
            IGlobalStatus status = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            IDrawingAttribute.IDrawingAttributeNdTransparency attributeTransparency =
                    DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeNdTransparency>();

            // A transparency drawing attribute is registered in the global status under
            // NdTransparency.
            status.DrawingAttributes.Add(DrawingAttributeKind.NdTransparency, attributeTransparency);
        }

        /// <summary>
        /// Handlers 4 through 9 have empty bodies; their commands run with no effect.
        /// </summary>
        private void OnTestMethodKnittingArrangeElement4CommandExecute()
        {
        }

        private void OnTestMethodKnittingArrangeElement5CommandExecute()
        {
        }

        private void OnTestMethodKnittingArrangeElement6CommandExecute()
        {
        }

        private void OnTestMethodKnittingArrangeElement7CommandExecute()
        {
        }

        private void OnTestMethodKnittingArrangeElement8CommandExecute()
        {
        }

        /// <summary>
        /// Last of the empty handlers; the command bound to it in the constructor does nothing.
        /// </summary>
        private void OnTestMethodKnittingArrangeElement9CommandExecute()
        {
        }
    }
}
