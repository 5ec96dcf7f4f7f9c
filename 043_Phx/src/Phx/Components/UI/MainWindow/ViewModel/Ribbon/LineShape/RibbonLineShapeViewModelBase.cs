/*
 * Provides the line-shape ribbon commands: opening the report designer, report preview, shape
 * export and shape properties dialogs, toggling the shape configuration tool window, and saving
 * the shape collection. The constructor binds each command to a private handler. The handlers get
 * dialogs from DependencyInjectionFactory and project data through ParentViewModel. The two
 * protected save methods take isKw to choose the .slsf or .slsfkw extension, pick a storage
 * schema, probe a named mutex so a file already locked under that name is refused, save through
 * the shape collection and add successful saves to the recent-file list. Both methods read and
 * replace the shared MainWindowService.FileLockMutex.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;
using Microsoft.WindowsAPICodePack.Shell;
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.ReportDesigner;
using Phx.Components.UI.Dialogs.Common.ReportPreview;
using Phx.Components.UI.Dialogs.Shape.ExportShape;
using Phx.Components.UI.Dialogs.Shape.ShapeDataProperties;
using Phx.Components.UI.MainWindow.Service;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.LineShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Extensions;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.LineShape
{
    /// <summary>
    ///   Base ViewModel for the Ribbon in line shape mode
    /// </summary>
    public abstract class RibbonLineShapeViewModelBase : RibbonViewModelBase
    {
        #region constructor

        /// <summary>
        /// Initializes a new instance of the RibbonLineShapeViewModelBase class.
        /// </summary>
        protected RibbonLineShapeViewModelBase(MainWindowLineShapeViewModelBase parentViewModel) : base(parentViewModel)
        {
            // The command takes the tool window view model as its parameter and hands it to the
            // base class toggle handler. Its hotkey is looked up in the hotkey configuration for
            // the ToggleShapeConfiguration action, scoped to the main window hotkey configuration
            // type.
            ShowShapeConfigurationCommand = new ActionRibbonCommand<IToolWindowViewModel>(OnToggleToolWindowCommandExecute)
                                             {
                                                 LabelTranslationKey = "ShowPatternConfigurationRibbonCommand",
                                                 ScreenTipDescriptionTranslationKey = "ShowPatternConfigurationRibbonCommandTooltip",
                                                 ImageSourceSmallKey = "Configuration16",
                                                 ImageSourceLargeKey = "Configuration32",
                                                 HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ToggleShapeConfiguration, typeof(IHotkeyConfigurationMainWindowViewModel)),
                                             };

            // A plain ActionCommand with no label or images, so it is invoked from bindings rather
            // than shown as a labelled ribbon button.
            ShowPropertiesCommand = new ActionCommand(OnShowPropertiesCommandExecute);
            // Label and screen tip use the same translation key, so the tooltip repeats the label
            // text.
            ExportShapeCommand = new ActionRibbonCommand(OnExportShapeCommandExecute)
                                 {
                                     LabelTranslationKey = "MainWindow_ExportShape_DXF",
                                     ScreenTipDescriptionTranslationKey = "MainWindow_ExportShape_DXF",
                                 };

            #region testmethoden

            // Each TestMethodShapeLine command is bound to the handler with the matching number;
            // several of those handlers have empty bodies, so running them has no effect.
            TestMethodShapeLine1Command = new ActionCommand(OnTestMethodShapeLine1CommandExecute);
            TestMethodShapeLine2Command = new ActionCommand(OnTestMethodShapeLine2CommandExecute);
            TestMethodShapeLine3Command = new ActionCommand(OnTestMethodShapeLine3CommandExecute);
            TestMethodShapeLine4Command = new ActionCommand(OnTestMethodShapeLine4CommandExecute);
            TestMethodShapeLine5Command = new ActionCommand(OnTestMethodShapeLine5CommandExecute);
            TestMethodShapeLine6Command = new ActionCommand(OnTestMethodShapeLine6CommandExecute);
            TestMethodShapeLine7Command = new ActionCommand(OnTestMethodShapeLine7CommandExecute);
            TestMethodShapeLine8Command = new ActionCommand(OnTestMethodShapeLine8CommandExecute);
            TestMethodShapeLine9Command = new ActionCommand(OnTestMethodShapeLine9CommandExecute);
            TestMethodShapeLine10Command = new ActionCommand(OnTestMethodShapeLine10CommandExecute);
            TestMethodShapeLine11Command = new ActionCommand(OnTestMethodShapeLine11CommandExecute);

            #endregion

            // Both report commands only set translation keys; no image keys are assigned, unlike
            // ShowShapeConfigurationCommand.
            OpenReportDesignerCommand = new ActionRibbonCommand(OnOpenReportDesignerCommandExecute)
                                        {
                                            LabelTranslationKey = "MainWindow_ShowReportDesigner",
                                            ScreenTipDescriptionTranslationKey = "MainWindow_ShowReportDesigner_Tooltip",
                                        };
            OpenReportPreviewCommand = new ActionRibbonCommand(OnOpenReportPreviewCommandExecute)
                                       {
                                           LabelTranslationKey = "MainWindow_ShowReportPreview",
                                           ScreenTipDescriptionTranslationKey = "MainWindow_ShowReportPreview_Tooltip"
                                       };
        }

        #endregion

        #region commands

        #region ExportShape

        /// <summary>
        /// Created once in the constructor and read-only afterwards, like every command property
        /// here.
        /// </summary>
        public ActionRibbonCommand ExportShapeCommand { get; }

        #endregion

        /// <summary>
        /// Gets the ShowShapeConfigurationCommand
        /// </summary>
        public ActionRibbonCommand<IToolWindowViewModel> ShowShapeConfigurationCommand { get; }

        /// <summary>
        /// Opens the shape data properties dialog through the parent's dialog container service.
        /// </summary>
        public ActionCommand ShowPropertiesCommand { get; }

        /// <summary>
        /// Opens the report designer on the whole pattern project, not only on the shape
        /// collection.
        /// </summary>
        public ActionRibbonCommand OpenReportDesignerCommand { get; }
        /// <summary>
        /// Asks for a .repx file first and then previews it against the current pattern project.
        /// </summary>
        public ActionRibbonCommand OpenReportPreviewCommand { get; }

        #region testmethoden

        /// <summary>
        /// Bound to an empty handler, so executing it does nothing.
        /// </summary>
        public ActionCommand TestMethodShapeLine10Command { get; }

        public ActionCommand TestMethodShapeLine11Command { get; }

        public ActionCommand TestMethodShapeLine1Command { get; }

        public ActionCommand TestMethodShapeLine2Command { get; }

        public ActionCommand TestMethodShapeLine3Command { get; }

        public ActionCommand TestMethodShapeLine4Command { get; }

        public ActionCommand TestMethodShapeLine5Command { get; }

        public ActionCommand TestMethodShapeLine6Command { get; }

        public ActionCommand TestMethodShapeLine7Command { get; }

        public ActionCommand TestMethodShapeLine8Command { get; }

        public ActionCommand TestMethodShapeLine9Command { get; }

        #endregion

        /// <summary>
        /// action command handler for Command
        /// </summary>
        private void OnOpenReportDesignerCommandExecute()
        {
            // A new dialog instance is resolved for each call, so no state carries over between
            // openings.
            var dialog = DependencyInjectionFactory.GetInstance<IReportDesignerDialog>();
            dialog.Init(ParentViewModel.PatternProjectDataViewModel);
            // DoModal blocks until the dialog closes, so Cleanup below runs only after the user is
            // done with the designer.
            dialog.DoModal(Application.Current.MainWindow, false);
            dialog.Cleanup();
        }

        /// <summary>
        /// action command handler for Command
        /// </summary>
        private void OnExportShapeCommandExecute()
        {
            // The export dialog works on the shape collection view model of the project, not on
            // ShapeCollectionViewModel of this class.
            var dialog = DependencyInjectionFactory.GetInstance<IExportShapeDialog>();
            dialog.Init(ParentViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel);
            dialog.DoModal(Application.Current.MainWindow, false);
        }

        /// <summary>
        /// action command handler for Command
        /// </summary>
        private void OnShowPropertiesCommandExecute()
        {
            // All dialog handling is delegated to the service; this handler passes no arguments.
            ParentViewModel.DialogContainerService.ShapeDataPropertiesDialogService.OpenDialog();
        }

        /// <summary>
        /// action command handler for Command
        /// </summary>
        private void OnOpenReportPreviewCommandExecute()
        {
            // Exactly one existing file in an existing path is accepted, so FileName below is a
            // single valid path once the user confirms.
            var dialog = new CommonOpenFileDialog
            {
                EnsureFileExists = true,
                EnsurePathExists = true,
                EnsureValidNames = true,
                Multiselect = false
            };

            // Only *.repx files are listed; the filter label comes from the translation table.
            dialog.Filters.Add(new CommonFileDialogFilter(Translation["Dialogs_FileOpenDialog_FileDialogFilterRepx"].ToString(), "*.repx"));
            dialog.InitialDirectory = ApplicationSettings.Directories.ReportDirectory;
            // Cancelling ends the handler before any preview dialog is created.
            if (dialog.ShowDialog() == CommonFileDialogResult.Cancel) return;

            var reportPreviewDialog = DependencyInjectionFactory.GetInstance<IReportPreviewDialog>();
            // Any "*." is removed from the chosen name before it is passed on as the report file
            // path.
            reportPreviewDialog.Init(ParentViewModel.PatternProjectDataViewModel, dialog.FileName.Replace("*.", string.Empty));
            reportPreviewDialog.DoModal(Application.Current.MainWindow, false);
            // Cleanup runs after the modal preview returns.
            reportPreviewDialog.Cleanup();
        }

        /// <summary>
        /// action command handler for Command
        /// </summary>
        private void OnTestMethodShapeLine10CommandExecute()
        {
        }

        /// <summary>
        /// action command handler for Command
        /// </summary>
        private void OnTestMethodShapeLine11CommandExecute()
        {
        }

        /// <summary>
        /// action command handler for Command
        /// </summary>
        private void OnTestMethodShapeLine1CommandExecute()
        {
            // The target path is formed by plain string concatenation, so ApplicationDirectory
            // must end with a directory separator for ToolWindowLayout.xml to land inside that
            // directory.
            ParentViewModel.GetToolWindowLayout().Save(ApplicationSettings.Directories.ApplicationDirectory + "ToolWindowLayout.xml");
        }

        /// <summary>
        /// action command handler for Command
        /// </summary>
        private void OnTestMethodShapeLine2CommandExecute()
        {
            // Sets IsOpen on every registered tool window, so all of them are shown at once.
            ParentViewModel.ToolWindowItems.ForEach(itm => itm.IsOpen = true);
        }

        /// <summary>
        /// action command handler for Command
        /// </summary>
        private void OnTestMethodShapeLine3CommandExecute()
        {
        }

        /// <summary>
        /// action command handler for Command
        /// </summary>
        private void OnTestMethodShapeLine4CommandExecute()
        {
            // Same sequence as the report designer command: resolve, initialise with the pattern
            // project, show modally, then clean up.
            var dialog = DependencyInjectionFactory.GetInstance<IReportDesignerDialog>();
            dialog.Init(ParentViewModel.PatternProjectDataViewModel);
            dialog.DoModal(Application.Current.MainWindow, false);
            dialog.Cleanup();
        }

        /// <summary>
        /// action command handler for Command
        /// </summary>
        private void OnTestMethodShapeLine5CommandExecute()
        {
        }

        /// <summary>
        /// action command handler for Command
        /// </summary>
        private void OnTestMethodShapeLine6CommandExecute()
        {
        }

        /// <summary>
        /// action command handler for Command
        /// </summary>
        private void OnTestMethodShapeLine7CommandExecute()
        {
        }

        /// <summary>
        /// action command handler for Command
        /// </summary>
        private void OnTestMethodShapeLine8CommandExecute()
        {
        }

        /// <summary>
        /// action command handler for Command
        /// </summary>
        private void OnTestMethodShapeLine9CommandExecute()
        {
        }

        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the RibbonLineShapeViewModelBase class.
        /// </summary>
        protected RibbonLineShapeViewModelBase(MainWindowLineShapeViewModelBase parentViewModel, IShapeCollectionViewModel shapeCollectionViewModel) : this(parentViewModel)
        {
            // Runs after the chained constructor has built all commands. OnSaveAsCommandExecute
            // reads this property, so Save As needs an instance created through this constructor;
            // with the one-argument constructor the property stays null.
            ShapeCollectionViewModel = shapeCollectionViewModel;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the ShapeCollectionViewModel
        /// </summary>
        public IShapeCollectionViewModel ShapeCollectionViewModel { get; }

        #endregion

        #region methods

        #region commands

        /// <summary>
        /// OnSaveAsCommandExecute
        /// </summary>
        protected void OnSaveAsCommandExecute(bool isKw)
        {
            // isKw only changes the extension used for the filter, the default extension and the
            // name completion below; the save path is otherwise identical.
            var defaultExtension = ".slsf";

            if (isKw)
            {
                defaultExtension = ".slsfkw";
            }

            // The collection comes from the injected ShapeCollectionViewModel, whereas
            // OnSaveCommandExecute reads it through ParentViewModel.PatternProjectDataViewModel.
            var shapeCollection = ShapeCollectionViewModel.ShapeCollection;
            var patternProject = shapeCollection.PatternProject;

            // File auswählen
            var dialog = new CommonSaveFileDialog();

            // The filter pattern is built from the extension, for example "*.slsfkw" when isKw is
            // true.
            dialog.Filters.Add(new CommonFileDialogFilter(Translation["MainWindow_CommonSaveFileDialog_WindowLineShapeTextShapes"].ToString(), $"*{defaultExtension}"));

            dialog.DefaultExtension = defaultExtension;

            // The last directory from the inter-process data is the default start location; a
            // collection that already has a file path overrides it below.
            dialog.DefaultDirectory = InterProcessData.GetLastDirectory();
            dialog.InitialDirectory = dialog.DefaultDirectory;

            // A collection saved before opens in its own folder and proposes its current file
            // name; a new one proposes its MetaData.Name.
            if (!string.IsNullOrEmpty(shapeCollection.MetaData.FilePath))
            {
                dialog.DefaultDirectory = Path.GetDirectoryName(shapeCollection.MetaData.FilePath);
                dialog.DefaultFileName = Path.GetFileNameWithoutExtension(shapeCollection.MetaData.FilePath);
                dialog.InitialDirectory = dialog.DefaultDirectory;
            }
            else
            {
                dialog.DefaultFileName = shapeCollection.MetaData.Name;
            }

            // The MyShapes folder is pinned at the top of the dialog's places only when it exists
            // on disk.
            if (Directory.Exists(ApplicationSettings.Directories.MyShapesDirectory))
            {
                var directory = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyShapesDirectory);
                dialog.AddPlace(directory, FileDialogAddPlaceLocation.Top);
            }

            // Kompatibles Schema suchen
            List<IStorageSchema> patternStorageSchamas = DependencyInjectionFactory.GetInstance<IStorageSchema>().GetPossibleSchemas().OrderBy(s => s.SchemaVersionNumeric).Reverse().ToList();

            // The project narrows the candidates to the schemas it can be saved in; the combo box
            // below lists only these.
            IReadOnlyList<IStorageSchema> possibleSchemas = patternProject.FilterSupportedSchemasToSave(patternStorageSchamas);

            const string groupFormatId = "grp";
            var groupFormat = new CommonFileDialogGroupBox(groupFormatId, Translation["CommonDialogs_FileVersion"].ToString());

            var possibleSchemasComboBox = new CommonFileDialogComboBox("cb1");
            foreach (IStorageSchema possibleSchema in possibleSchemas)
            {
                // Items are added in the same order as possibleSchemas, so a combo box index maps
                // straight back into that list. A schema with a title is shown as "version
                // (title)", one without just as its version.
                possibleSchemasComboBox.Items.Add(string.IsNullOrEmpty(possibleSchema.SchemaTitle)
                                                      ? new CommonFileDialogComboBoxItem(possibleSchema.SchemaVersion)
                                                      : new CommonFileDialogComboBoxItem($"{possibleSchema.SchemaVersion} ({possibleSchema.SchemaTitle})"));
            }

            // Preselects the first entry, which is the newest supported schema because of the
            // descending order.
            possibleSchemasComboBox.SelectedIndex = 0;
            groupFormat.Items.Add(possibleSchemasComboBox);

            dialog.Controls.Add(groupFormat);
            // Cancelling the dialog ends the method before any metadata, lock or file is touched.
            if (dialog.ShowDialog() == CommonFileDialogResult.Cancel) return;

            // Entsprechendes Schema auswählen
            IStorageSchema selectedPatternStorageSchema = possibleSchemas[possibleSchemasComboBox.SelectedIndex];

            // Parsed with the invariant culture and only a sign and decimal point allowed, so
            // "2.5" parses to 2.5 whatever the user's locale; thousands separators or exponents
            // make double.Parse throw.
            double selectedSchemaVersion = double.Parse(selectedPatternStorageSchema.SchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
            // A project with no loaded schema version is treated as already at the selected
            // version, so no downgrade warning appears for it.
            double currentSchemaVersion = string.IsNullOrEmpty(patternProject.MetaData.LoadedSchemaVersion)
                                              ? selectedSchemaVersion
                                              : double.Parse(patternProject.MetaData.LoadedSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);

            // Example: a project loaded with "3.0" and saved as "2.5" gives 2.5 < 3.0, so the user
            // must confirm the older format or the save is abandoned.
            if (selectedSchemaVersion < currentSchemaVersion)
            {
                if (PhxMessageBox.Show(Translation["IO_MsgBox_SaveAsOldSchema"].ToString(),
                                       Translation["IO_MsgBox_SchemaSaveWarning"].ToString(),
                                       MessageBoxButton.OKCancel,
                                       MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            // Any "*." is removed from the dialog result before the name is used.
            var fileName = dialog.FileName.Replace("*.", string.Empty);
            // The extension is appended only when the whole string equals its own name without
            // extension, i.e. a bare name with no directory and no extension: "shape" becomes
            // "shape.slsf", while "C:\x\shape" is left unchanged because its name part "shape"
            // differs from the full string.
            if (fileName == Path.GetFileNameWithoutExtension(fileName))
            {
                fileName += defaultExtension;
            }

            // Prüfen, ob der Dateiname schon geöffnet ist
            if (string.CompareOrdinal(shapeCollection.MetaData.FilePath.ToLower(), fileName.ToLower()) != 0)
            {
                // The mutex name is the path with separators turned into '_' and lowercased.
                // createdNew is false when a mutex of that name already exists, which is taken as
                // the file being open elsewhere. The using declaration disposes this probe when
                // the if block ends, so it only checks and does not keep the lock.
                using var mutex = new Mutex(true, fileName.Replace(Path.DirectorySeparatorChar, '_').ToLower(), out var createdNew);
                // Saving to the collection's own current path skips this check, because the
                // comparison above is a case-insensitive match of the two paths.
                if (!createdNew)
                {
                    PhxMessageBox.Show(Translation["IO_MsgBox_FilenameInUse"].ToString(),
                                       Translation["Error"].ToString(),
                                       MessageBoxButton.OK,
                                       MessageBoxImage.Error);
                    return;
                }
            }

            // Pattern speichern
            shapeCollection.MetaData.Name = Path.GetFileNameWithoutExtension(fileName);
            // Name and FilePath are updated before saving, so they keep the new values even when
            // SaveFile reports failure.
            shapeCollection.MetaData.FilePath = fileName;

            // Called on the pattern project immediately before every save in this class.
            DependencyInjectionFactory.GetInstance<IIndependency>().MakeIndependent(shapeCollection.PatternProject);

            // SaveFile runs synchronously on this thread, so the wait cursor covers the whole
            // save.
            Mouse.SetCursor(Cursors.Wait);

            // A false result shows an error box; only a successful save is added to the recent
            // files.
            if (!shapeCollection.SaveFile(fileName, selectedPatternStorageSchema))
            {
                PhxMessageBox.Show(Translation["MainWindow_SaveFailed_MsgBox"].ToString(),
                                   Translation["Error"].ToString(),
                                   MessageBoxButton.OK,
                                   MessageBoxImage.Error);
            }
            else
            {
                RecentFileService.Add(new Uri(fileName));
            }

            // The arrow cursor is restored after both the success and failure paths.
            Mouse.SetCursor(Cursors.Arrow);

            // Das aktuelle Verzeicnis merken
            ParentViewModel.InterProcessData.SetLastDirectory(Path.GetDirectoryName(fileName) ?? string.Empty);

            // Die Datei landet auch in der FileLock-List
            if (MainWindowService.FileLockMutex.Mutex is not null)
            {
                // The previous file lock is released and disposed before the new one replaces it,
                // so this window keeps one lock at a time.
                MainWindowService.FileLockMutex.Mutex.ReleaseMutex();
                MainWindowService.FileLockMutex.Mutex.Dispose();
            }

            // The new lock uses the same name scheme as the probe above. It is created owned and
            // stored with its name in MainWindowService, so a later probe of this path in any
            // process sees createdNew false.
            MainWindowService.FileLockMutex = (fileName.Replace(Path.DirectorySeparatorChar, '_').ToLower(), new Mutex(true, fileName.Replace(Path.DirectorySeparatorChar, '_').ToLower(), out var createFileNew));
        }

        /// <summary>
        /// OnSaveCommandExecute
        /// </summary>
        protected void OnSaveCommandExecute(bool isKw)
        {
            // As in Save As, isKw only selects between the .slsf and .slsfkw extensions.
            var defaultExtension = ".slsf";

            if (isKw)
            {
                defaultExtension = ".slsfkw";
            }

            // Reads the collection through the parent view model, so this method does not depend
            // on ShapeCollectionViewModel being set.
            var shapeCollection = ParentViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.ShapeCollection;
            var patternProject = shapeCollection.PatternProject;

            string filePath;
            IStorageSchema? selectedPatternStorageSchema;

            // A collection with no path, or whose file no longer exists on disk, goes through a
            // save dialog; otherwise it is written back to its existing path.
            if (string.IsNullOrEmpty(shapeCollection.MetaData.FilePath) || !File.Exists(shapeCollection.MetaData.FilePath))
            {
                // File auswählen
                var dialog = new CommonSaveFileDialog
                {
                    DefaultFileName = shapeCollection.MetaData.Name
                };

                dialog.Filters.Add(new CommonFileDialogFilter(Translation["MainWindow_CommonSaveFileDialog_WindowLineShapeTextShapes"].ToString(), $"*{defaultExtension}"));

                dialog.DefaultExtension = defaultExtension;
                // Unlike Save As, the dialog starts in the last directory only and proposes
                // MetaData.Name, even if the collection has a stale file path.
                dialog.InitialDirectory = InterProcessData.GetLastDirectory();

                if (Directory.Exists(ApplicationSettings.Directories.MyShapesDirectory))
                {
                    var directory = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyShapesDirectory);
                    dialog.AddPlace(directory, FileDialogAddPlaceLocation.Top);
                }

                // Kompatibles Schema suchen
                List<IStorageSchema> patternStorageSchamas = DependencyInjectionFactory.GetInstance<IStorageSchema>().GetPossibleSchemas().OrderBy(d => d.SchemaVersionNumeric).Reverse().ToList();

                const string groupFormatId = "grp";
                var groupFormat = new CommonFileDialogGroupBox(groupFormatId, Translation["CommonDialogs_FileVersion"].ToString());

                var possibleSchemasComboBox = new CommonFileDialogComboBox("cb1");
                // The combo box lists every schema from the unfiltered list, in that list's order.
                foreach (IStorageSchema possibleSchema in patternStorageSchamas)
                {
                    possibleSchemasComboBox.Items.Add(string.IsNullOrEmpty(possibleSchema.SchemaTitle)
                                                          ? new CommonFileDialogComboBoxItem(possibleSchema.SchemaVersion)
                                                          : new CommonFileDialogComboBoxItem($"{possibleSchema.SchemaVersion} ({possibleSchema.SchemaTitle})"));
                }

                possibleSchemasComboBox.SelectedIndex = 0;
                groupFormat.Items.Add(possibleSchemasComboBox);

                dialog.Controls.Add(groupFormat);
                // Shown with the main window as owner; cancelling returns before anything changes.
                if (dialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel) return;

                // Same name completion as Save As: the extension is appended only to a bare name
                // with no directory and no extension.
                filePath = dialog.FileName.Replace("*.", string.Empty);
                if (filePath == Path.GetFileNameWithoutExtension(filePath))
                {
                    filePath += defaultExtension;
                }

                // Prüfen, ob der Dateiname schon geöffnet ist
                if (string.CompareOrdinal(shapeCollection.MetaData.FilePath.ToLower(), filePath.ToLower()) != 0)
                {
                    // Same probe as in Save As: a mutex of the same name that already exists means
                    // the file is treated as in use and the save is refused.
                    using var mutex = new Mutex(true, filePath.Replace(Path.DirectorySeparatorChar, '_').ToLower(), out var createdNew);
                    if (!createdNew)
                    {
                        PhxMessageBox.Show(Translation["IO_MsgBox_FilenameInUse"].ToString(),
                                           Translation["Error"].ToString(),
                                           MessageBoxButton.OK,
                                           MessageBoxImage.Error);
                        return;
                    }
                }

                // Pattern tempoär speichern
                shapeCollection.MetaData.Name = Path.GetFileNameWithoutExtension(filePath) ?? string.Empty;
                shapeCollection.MetaData.FilePath = filePath;
                // The index refers to patternStorageSchamas because the combo box was filled from
                // that list in the same order.
                selectedPatternStorageSchema = patternStorageSchamas[possibleSchemasComboBox.SelectedIndex];


                // Das aktuelle Verzeicnis merken
                InterProcessData.SetLastDirectory(Path.GetDirectoryName(filePath) ?? string.Empty);

                // Die Datei landet auch in der FileLock-List
                if (MainWindowService.FileLockMutex.Mutex is not null)
                {
                    // Releases and disposes the lock of the previously locked file before taking
                    // the new one.
                    MainWindowService.FileLockMutex.Mutex.ReleaseMutex();
                    MainWindowService.FileLockMutex.Mutex.Dispose();
                }

                // Locks the newly chosen path under the same name scheme used by the probes.
                MainWindowService.FileLockMutex = (filePath.Replace(Path.DirectorySeparatorChar, '_').ToLower(), new Mutex(true, filePath.Replace(Path.DirectorySeparatorChar, '_').ToLower(), out var createFileNew));
            }
            else
            {
                // Pattern neu speichern
                filePath = shapeCollection.MetaData.FilePath;

                // An existing file is always written with the latest schema; these branches only
                // decide whether the user is warned first.
                if (!string.IsNullOrEmpty(patternProject.MetaData.LoadedSchemaVersion))
                {
                    selectedPatternStorageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                    // Fills the resolved schema object with the latest schema, which the save
                    // below then uses.
                    selectedPatternStorageSchema.LoadLatestSchema();
                    // Compared as strings, so versions written differently compare as different
                    // and trigger the warning.
                    if (patternProject.MetaData.LoadedSchemaVersion != selectedPatternStorageSchema.LatestSchemaVersion)
                    {
                        if (PhxMessageBox.Show(Translation["IO_MsgBox_SaveAsNewSchema"].ToString(),
                                               Translation["IO_MsgBox_SchemaSaveWarning"].ToString(),
                                               MessageBoxButton.OKCancel,
                                               MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    // When the project has no loaded schema version, the warning is shown on every
                    // save of an existing file.
                    var patternStorageSchamas = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                    patternStorageSchamas.LoadLatestSchema();
                    selectedPatternStorageSchema = patternStorageSchamas;
                    if (PhxMessageBox.Show(Translation["IO_MsgBox_SaveAsNewSchema"].ToString(),
                                           Translation["IO_MsgBox_SchemaSaveWarning"].ToString(),
                                           MessageBoxButton.OKCancel,
                                           MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                }

            }

            // From here on both branches share the same save sequence: prepare the project, show
            // the wait cursor, save and report.
            DependencyInjectionFactory.GetInstance<IIndependency>().MakeIndependent(shapeCollection.PatternProject);

            Mouse.SetCursor(Cursors.Wait);

            // Writes to filePath with either the schema chosen in the dialog or the latest schema;
            // failure shows an error and skips the recent-file entry.
            if (!shapeCollection.SaveFile(filePath, selectedPatternStorageSchema))
            {
                PhxMessageBox.Show(Translation["MainWindow_SaveFailed_MsgBox"].ToString(),
                                   Translation["Error"].ToString(),
                                   MessageBoxButton.OK,
                                   MessageBoxImage.Error);
            }
            else
            {
                RecentFileService.Add(new Uri(filePath));
            }

            // Restores the normal cursor on both outcomes; the existing-file branch leaves the
            // file lock and last directory unchanged.
            Mouse.SetCursor(Cursors.Arrow);
        }

        #endregion

        #endregion
    }
}
