/*
 * Ribbon view model for the shape-grading window. Its constructor builds every ribbon command with
 * translation keys, icons and hotkeys, and the handlers open modal dialogs, toggle tool windows,
 * or save the shape collection. The three save paths (Save, Save As, grading hand-off) share a
 * sequence: choose a storage schema, call MakeIndependent on the pattern project, then call
 * shapeCollection.SaveFile and report failure. Save and Save As also swap the per-file named mutex
 * kept in MainWindowService.FileLockMutex. The public constructor mirrors the main knitting-range
 * rows of the grading table into KnittingRangeItems, and the selected row's Key is pushed to the
 * grading view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;
using Microsoft.WindowsAPICodePack.Shell;
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.OptionsShapeGrading;
using Phx.Components.UI.Dialogs.Common.ReportDesigner;
using Phx.Components.UI.Dialogs.Common.ReportPreview;
using Phx.Components.UI.Dialogs.Shape.ExportShape;
using Phx.Components.UI.Dialogs.Shape.Print.Preview;
using Phx.Components.UI.Dialogs.Shape.ShapeGradingDescription;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.MainWindow.Service;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.ShapeGrading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Extensions;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.ShapeGrading
{
    /// <summary>
    /// Ribbon state for shape grading. Commands are created in the protected constructor, and the
    /// public constructor then wires the knitting-range list, which depends on
    /// ShapeCollectionViewModel being set.
    /// </summary>
    public class RibbonShapeGradingViewModel : RibbonViewModelBase
    {
        /// <summary>
        /// Backing field for SelectedTableItemKnittingRange. It is written only through the
        /// property setter, so every change reaches the grading view.
        /// </summary>
        private ITableItemKnittingRangeViewModel selectedTableItemKnittingRange;

        // Constructors -------------------------------------------------------

        protected RibbonShapeGradingViewModel(
            MainWindowShapeGradingViewModel parentViewModel)
            : base(parentViewModel)
        {
            // Opens the shape print preview for the parent's shape collection; both small and
            // large icons are set.
            PrintCommand = new ActionRibbonCommand(OnPrintCommandExecute)
            {
                LabelTranslationKey = "PrintGradingShape",
                ScreenTipDescriptionTranslationKey = "PrintGradingShapeTooltip",
                ImageSourceSmallKey = "Print16",
                ImageSourceLargeKey = "Print32"
            };

            // A plain ActionCommand with no ribbon label or icon keys, unlike the ribbon commands
            // around it.
            ShowInformationCommand = new ActionCommand(OnShowInformationCommandExecute);

            // The tool-window commands take the target IToolWindowViewModel as their parameter and
            // share OnToggleToolWindowCommandExecute. The hotkey is read from the hotkey
            // configuration by action and by the IHotkeyConfigurationMainWindowViewModel type.
            ShowShapeConfigurationCommand = new ActionRibbonCommand<IToolWindowViewModel>(
                OnToggleToolWindowCommandExecute)
            {
                LabelTranslationKey = "ShowPatternConfigurationRibbonCommand",
                ScreenTipDescriptionTranslationKey = "ShowPatternConfigurationRibbonCommandTooltip",
                ImageSourceSmallKey = "Configuration16",
                ImageSourceLargeKey = "Configuration32",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(
                    HotkeyActions.ShowPatternConfigurationCommand,
                    typeof(IHotkeyConfigurationMainWindowViewModel))
            };

            // Each TestMethodShapeGrading command is a parameterless ActionCommand bound to its
            // own handler further down.
            TestMethodShapeGrading1Command = new ActionCommand(OnTestMethodShapeGrading1CommandExecute);
            TestMethodShapeGrading2Command = new ActionCommand(OnTestMethodShapeGrading2CommandExecute);
            TestMethodShapeGrading3Command = new ActionCommand(OnTestMethodShapeGrading3CommandExecute);
            TestMethodShapeGrading4Command = new ActionCommand(OnTestMethodShapeGrading4CommandExecute);
            TestMethodShapeGrading5Command = new ActionCommand(OnTestMethodShapeGrading5CommandExecute);
            TestMethodShapeGrading6Command = new ActionCommand(OnTestMethodShapeGrading6CommandExecute);
            TestMethodShapeGrading7Command = new ActionCommand(OnTestMethodShapeGrading7CommandExecute);
            TestMethodShapeGrading8Command = new ActionCommand(OnTestMethodShapeGrading8CommandExecute);
            TestMethodShapeGrading9Command = new ActionCommand(OnTestMethodShapeGrading9CommandExecute);
            TestMethodShapeGrading10Command = new ActionCommand(OnTestMethodShapeGrading10CommandExecute);
            TestMethodShapeGrading11Command = new ActionCommand(OnTestMethodShapeGrading11CommandExecute);

            // Saves a temporary copy and starts a second application instance on it to turn the
            // graded shape into a pattern.
            GradingShapeToPatternCommand = new ActionRibbonCommand(
                OnGradingShapeToPatternCommandExecute)
            {
                LabelTranslationKey = "GradingShapeToPatternCommand",
                ScreenTipDescriptionTranslationKey = "GradingShapeToPatternCommandTooltip",
                ScreenTipHeaderTranslationKey = "GradingShapeToPatternCommandTooltipHeader",
                ImageSourceSmallKey = "GradingShapeToPattern16",
                ImageSourceLargeKey = "GradingShapeToPattern32"
            };
            // Same hand-off as the previous command, but the new instance is started with the
            // design-pattern start option.
            GradingShapeToDesignPatternCommand = new ActionRibbonCommand(
                OnGradingShapeToDesignPatternCommandExecute)
                {
                    LabelTranslationKey = "MainWindowShape_CreateNewDesignPattern",
                    ScreenTipDescriptionTranslationKey = "MainWindowDesign_CreateDesignPatternFromShapeTooltip",
                    ScreenTipHeaderTranslationKey = "MainWindowDesign_CreateDesignPatternFromShapeHeaderTooltip",
                    ImageSourceSmallKey = "ShapeToDesignPattern16",
                    ImageSourceLargeKey = "ShapeToDesignPattern32",
                };

            // Toggles the measurement table tool window through the shared toggle handler.
            ShowMeasurementCommand = new ActionRibbonCommand<IToolWindowViewModel>(
                OnToggleToolWindowCommandExecute)
            {
                LabelTranslationKey = "ShowShapeMeasureTable",
                ScreenTipDescriptionTranslationKey = "ShowShapeMeasureTableTooltip",
                ScreenTipHeaderTranslationKey = "ShowShapeMeasureTableTooltipHeader",
                ImageSourceSmallKey = "ShowMeasureTable16",
                ImageSourceLargeKey = "ShowMeasureTable32"
            };

            // Opens the shape-grading options dialog.
            ShapeGradingOptionsCommand = new ActionRibbonCommand(OnShapeGradingOptionsCommandExecute)
                {
                    LabelTranslationKey = "Options",
                    ScreenTipDescriptionTranslationKey = "OptionsTooltip",
                    ImageSourceSmallKey = "Options16",
                    ImageSourceLargeKey = "Options32"
                };

            // The label and the screen tip use the same translation key, and no icon keys are set.
            ExportShapeCommand = new ActionRibbonCommand(OnExportShapeCommandExecute)
                {
                    LabelTranslationKey = "MainWindow_ExportShape_DXF",
                    ScreenTipDescriptionTranslationKey = "MainWindow_ExportShape_DXF"
                };

            // Opens the report designer on the whole pattern project data view model.
            OpenReportDesignerCommand = new ActionRibbonCommand(OnOpenReportDesignerCommandExecute)
                {
                    LabelTranslationKey = "MainWindow_ShowReportDesigner",
                    ScreenTipDescriptionTranslationKey = "MainWindow_ShowReportDesigner_Tooltip"
                };

            // Asks for a .repx file first, then shows the report preview for it.
            OpenReportPreviewCommand = new ActionRibbonCommand(OnOpenReportPreviewCommandExecute)
                {
                    LabelTranslationKey = "MainWindow_ShowReportPreview",
                    ScreenTipDescriptionTranslationKey = "MainWindow_ShowReportPreview_Tooltip"
                };

            // Only a small icon key is set for this command. It toggles the carriage speed tool
            // window.
            ShowCarriageSpeedConfigurationCommand = new ActionRibbonCommand<IToolWindowViewModel>(
                OnToggleToolWindowCommandExecute)
                {
                    LabelTranslationKey = "SetupData_CarriageSpeedContainer",
                    ScreenTipHeaderTranslationKey = "SetupData_CarriageSpeedContainer",
                    ScreenTipDescriptionTranslationKey = "ToolWindowCarriageSpeedScreenTip",
                    ImageSourceSmallKey = "CarriageSpeed16",
                    HotKey = HotkeyConfiguration.GetHotKeyForCommand(
                        HotkeyActions.ShowCarriageSpeedConfigurationCommand,
                        typeof(IHotkeyConfigurationMainWindowViewModel))
                };

            // Toggles the stitch length tool window; the hotkey comes from the shared hotkey
            // configuration.
            ShowStitchLengthConfigurationCommand = new ActionRibbonCommand<IToolWindowViewModel>(
                OnToggleToolWindowCommandExecute)
                {
                    LabelTranslationKey = "SetupData_StitchLengthContainer",
                    ScreenTipHeaderTranslationKey = "SetupData_StitchLengthContainer",
                    ScreenTipDescriptionTranslationKey = "ToolWindowStitchLengthConfigurationScreenTip",
                    ImageSourceSmallKey = "StitchLength16",
                    ImageSourceLargeKey = "StitchLength32",
                    HotKey = HotkeyConfiguration.GetHotKeyForCommand(
                        HotkeyActions.ShowStitchLengthConfigurationCommand,
                        typeof(IHotkeyConfigurationMainWindowViewModel))
                };

            // Toggles the take-down tool window; only a small icon key is set.
            ShowTakeDownConfigurationCommand = new ActionRibbonCommand<IToolWindowViewModel>(
                OnToggleToolWindowCommandExecute)
                {
                    LabelTranslationKey = "SetupData_TakeDownContainer",
                    ScreenTipDescriptionTranslationKey = "ToolWindowTakeDownConfigurationScreenTip",
                    ScreenTipHeaderTranslationKey = "SetupData_TakeDownContainer",
                    ImageSourceSmallKey = "MainTakeDown16",
                    HotKey = HotkeyConfiguration.GetHotKeyForCommand(
                        HotkeyActions.ShowTakeDownConfigurationCommand,
                        typeof(IHotkeyConfigurationMainWindowViewModel))
                };

            // Uses its own handler, which toggles the window and then starts the yarn consumption
            // calculation.
            ShowYarnConsumptionCommand = new ActionRibbonCommand<IToolWindowViewModel>(
                OnShowYarnConsumptionCommandExecute)
                {
                    LabelTranslationKey = "ShowYarnConsumption",
                    ScreenTipDescriptionTranslationKey = "ShowYarnConsumptionTooltip",
                    ScreenTipHeaderTranslationKey = "ShowYarnConsumptionTooltipHeader",
                    ImageSourceSmallKey = "WeightTwistedThread16",
                    ImageSourceLargeKey = "WeightTwistedThread32"
                };
        }

        // Properties ---------------------------------------------------------

        public ActionRibbonCommand<IToolWindowViewModel> ShowYarnConsumptionCommand { get; }

        public ActionRibbonCommand<IToolWindowViewModel> ShowTakeDownConfigurationCommand { get; }

        public ActionRibbonCommand<IToolWindowViewModel> ShowStitchLengthConfigurationCommand { get; }

        public ActionRibbonCommand<IToolWindowViewModel> ShowCarriageSpeedConfigurationCommand { get; }
        
        public ActionRibbonCommand ExportShapeCommand { get; }
       
        public ActionRibbonCommand GradingShapeToPatternCommand { get; }

        public ActionRibbonCommand GradingShapeToDesignPatternCommand { get; }

        public ActionRibbonCommand PrintCommand { get; }

        public ActionRibbonCommand OpenReportDesignerCommand { get; }

        public ActionRibbonCommand OpenReportPreviewCommand { get; }

        /// <summary>
        /// Unlike the other commands this one has a public setter, so a binding or caller can
        /// replace it after construction.
        /// </summary>
        public ActionRibbonCommand ShapeGradingOptionsCommand { get; set; }

        public ActionCommand ShowInformationCommand { get; }

        public ActionRibbonCommand<IToolWindowViewModel> ShowShapeConfigurationCommand { get; }

        public ActionRibbonCommand<IToolWindowViewModel> ShowMeasurementCommand { get; }

        public ActionCommand TestMethodShapeGrading10Command { get; }

        public ActionCommand TestMethodShapeGrading11Command { get; }
        
        public ActionCommand TestMethodShapeGrading1Command { get; }
        
        public ActionCommand TestMethodShapeGrading2Command { get; }
        
        public ActionCommand TestMethodShapeGrading3Command { get; }
        
        public ActionCommand TestMethodShapeGrading4Command { get; }
        
        public ActionCommand TestMethodShapeGrading5Command { get; }
        
        public ActionCommand TestMethodShapeGrading6Command { get; }
        
        public ActionCommand TestMethodShapeGrading7Command { get; }
        
        public ActionCommand TestMethodShapeGrading8Command { get; }
        
        public ActionCommand TestMethodShapeGrading9Command { get; }

        /// <summary>
        /// Writes the collection to a temporary .sgsf file with the newest schema and launches a
        /// new instance that opens it in shape-to-pattern mode. The current document keeps its path
        /// and name.
        /// </summary>
        private void OnGradingShapeToPatternCommandExecute()
        {
            var shapeCollection = ShapeCollectionViewModel.ShapeCollection;
            // GetTempPath ends with a separator, so plain concatenation works; a collection named
            // "Front" becomes "<temp>\Front.sgsf". A second run with the same name writes over
            // that file.
            var tempFilePath = Path.GetTempPath() + shapeCollection.MetaData.Name + ".sgsf";

            // The modified flag is read before the temporary save so that unsaved changes are
            // still flagged afterwards. The restore further down only re-sets the flag and never
            // clears it.
            bool previeousModifiedState = shapeCollection.PatternProject.IsModified;
            var storageSchemaData = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            // The temporary copy always uses the latest schema; the user is not offered a choice
            // here.
            storageSchemaData.LoadLatestSchema();
            // MakeIndependent runs right before each SaveFile call in this class.
            DependencyInjectionFactory.GetInstance<IIndependency>().MakeIndependent(shapeCollection.PatternProject);
            
            var result = shapeCollection.SaveFile(tempFilePath, storageSchemaData);

            // On a failed save the method returns before the launch and before the modified flag
            // is restored.
            if(!result)
            {
                var saveFailedMsg = Translation["MainWindow_SaveFailed_MsgBox"].ToString();
                var errorMsg = Translation["Error"].ToString();
                PhxMessageBox.Show(saveFailedMsg, errorMsg, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The path is wrapped in quotes so that a name containing spaces reaches the new
            // process as one argument, followed by " -" and the start option.
            ProcessStarter.StartPhxApp("\"" + tempFilePath + "\" -" + StartOptions.ShapeGradingShapeToPattern);

            if(previeousModifiedState)
            {
                shapeCollection.PatternProject.SetModified();
            }
        }

        /// <summary>
        /// Identical to OnGradingShapeToPatternCommandExecute except for the start option passed to
        /// the new instance.
        /// </summary>
        private void OnGradingShapeToDesignPatternCommandExecute()
        {
            var shapeCollection = ShapeCollectionViewModel.ShapeCollection;
            var tempFilePath = Path.GetTempPath() + shapeCollection.MetaData.Name + ".sgsf";

            bool previeousModifiedState = shapeCollection.PatternProject.IsModified;
            var storageSchemaData = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            storageSchemaData.LoadLatestSchema();
            DependencyInjectionFactory.GetInstance<IIndependency>().MakeIndependent(shapeCollection.PatternProject);

            var result = shapeCollection.SaveFile(tempFilePath, storageSchemaData);

            if(!result)
            {
                var saveFailedMsg = Translation["MainWindow_SaveFailed_MsgBox"].ToString();
                var errorMsg = Translation["Error"].ToString();
                PhxMessageBox.Show(saveFailedMsg, errorMsg, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            ProcessStarter.StartPhxApp("\"" + tempFilePath + "\" -" + StartOptions.ShapeGradingShapeToDesignPattern);

            if(previeousModifiedState)
            {
                shapeCollection.PatternProject.SetModified();
            }
        }

        /// <summary>
        /// Shows the print preview modally over the main window, then calls Cleanup after the
        /// dialog closes.
        /// </summary>
        private void OnPrintCommandExecute()
        {
            var printPreviewViewModel = DependencyInjectionFactory.GetInstance<IPrintPreviewDialog>();
            printPreviewViewModel.Init(ParentViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel);
            printPreviewViewModel.DoModal(Application.Current.MainWindow, false);
            printPreviewViewModel.Cleanup();
        }

        /// <summary>
        /// The toggle runs first so that IsOpen reflects the new state. The calculation starts only
        /// when this click opened the window, not when it closed it.
        /// </summary>
        private void OnShowYarnConsumptionCommandExecute(IToolWindowViewModel obj)
        {
            OnToggleToolWindowCommandExecute(obj);
            if(ParentViewModel.ToolWindowYarnConsumptionViewModel.IsOpen)
            {
                ParentViewModel.ToolWindowYarnConsumptionViewModel.StartYarnConsumptionCalculation();
            }
        }

        /// <summary>
        /// Save As: asks for a path and a schema version limited to the ones the project can be
        /// saved in. It checks that no other holder has the target file's mutex, warns on a
        /// downgrade, saves, and then moves the file-lock mutex to the new path.
        /// </summary>
        protected override void OnSaveAsCommandExecute()
        {
            var shapeCollection = ShapeCollectionViewModel.ShapeCollection;
            var patternProject = shapeCollection.PatternProject;
            var commonSaveFileDialog = new CommonSaveFileDialog();

            // File types
            var shapeCollectionFilter = new CommonFileDialogFilter(
                Translation["MainWindow_CommonSaveFileDialog_WindowShapeGradingTextShapes"].ToString(),
                "*.sgsf");

            commonSaveFileDialog.Filters.Add(shapeCollectionFilter);
            commonSaveFileDialog.DefaultExtension = ".sgsf";
            // The last used directory is the default. It is overwritten below when the collection
            // already has a file path.
            commonSaveFileDialog.DefaultDirectory = ParentViewModel.InterProcessData.GetLastDirectory();
            commonSaveFileDialog.InitialDirectory = commonSaveFileDialog.DefaultDirectory;
            commonSaveFileDialog.EnsureValidNames = true;

            // Filename
            var filePath = shapeCollection.MetaData.FilePath;
            // Swaps a .gks extension for .sgsf, so "Front.gks" is proposed as "Front.sgsf".
            filePath = filePath.Replace(".gks", ".sgsf");

            if(!string.IsNullOrEmpty(shapeCollection.MetaData.FilePath))
            {
                // For an existing file the dialog opens in that file's folder, with its base name
                // prefilled.
                commonSaveFileDialog.DefaultDirectory = Path.GetDirectoryName(filePath);
                commonSaveFileDialog.DefaultFileName = Path.GetFileNameWithoutExtension(filePath);
                commonSaveFileDialog.InitialDirectory = commonSaveFileDialog.DefaultDirectory;
            }
            else
            {
                // For an unsaved collection, the name becomes the proposed file name.
                commonSaveFileDialog.DefaultFileName = shapeCollection.MetaData.Name.Replace(".gks", ".sgsf");
            }

            // The user's grading-shapes folder, if it exists, is pinned at the top of the dialog's
            // place list.
            if(Directory.Exists(ApplicationSettings.Directories.MyGradingShapesDirectory))
            {
                var directory = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyGradingShapesDirectory);
                commonSaveFileDialog.AddPlace(directory, FileDialogAddPlaceLocation.Top);
            }

            // SchemaFile
            var allSchemaFiles = DependencyInjectionFactory.GetInstance<IStorageSchema>().GetPossibleSchemas()
                        .OrderBy(d => d.SchemaVersionNumeric)
                        .Reverse()
                        .ToList();
            // allSchemaFiles is sorted newest first (ascending sort, then Reverse). The filtered
            // list keeps that order, so combo index i corresponds to supportedSchemasToSave[i]
            // further down.
            var supportedSchemasToSave = patternProject.FilterSupportedSchemasToSave(allSchemaFiles);
            var fileVersionGroupBox = new CommonFileDialogGroupBox("grp", Translation["CommonDialogs_FileVersion"].ToString());
            var comboBox = new CommonFileDialogComboBox("cb1");

            foreach(var item in supportedSchemasToSave)
            {
                // An entry reads "version (title)" when a title exists and just the version
                // otherwise.
                comboBox.Items.Add(string.IsNullOrEmpty(item.SchemaTitle)
                    ? new CommonFileDialogComboBoxItem(item.SchemaVersion)
                    : new CommonFileDialogComboBoxItem(item.SchemaVersion + " (" + item.SchemaTitle + ")"));
            }

            // Index 0 preselects the newest supported schema.
            comboBox.SelectedIndex = 0;
            fileVersionGroupBox.Items.Add(comboBox);

            commonSaveFileDialog.Controls.Add(fileVersionGroupBox);

            // Cancel leaves metadata, the file lock and the last directory unchanged.
            if (commonSaveFileDialog.ShowDialog() == CommonFileDialogResult.Cancel) { return; }

            var fileName = commonSaveFileDialog.FileName;
            // Removes a "*." that can be left over from the filter pattern. If the name then has
            // no extension, ".sgsf" is appended, so "Front" becomes "Front.sgsf".
            fileName = fileName.Replace("*.", string.Empty);
            if (fileName == Path.GetFileNameWithoutExtension(fileName))
            {
                fileName += commonSaveFileDialog.DefaultExtension;
            }

            // The in-use check is skipped when the user picks the file already open; the
            // comparison ignores case.
            if (string.CompareOrdinal(shapeCollection.MetaData.FilePath.ToLower(), fileName.ToLower()) != 0)
            {
                bool filelockCreated;

                // The mutex name is the lowercased path with backslashes replaced by underscores,
                // because Windows treats a backslash in a kernel object name as a namespace
                // separator. If createdNew is false, another holder, such as another instance with
                // this file open, already has it.
                using (new Mutex(true, fileName.Replace("\\", "_").ToLower(), out filelockCreated))
                {
                    if (!filelockCreated)
                    {
                        var mutexErrorMsg = Translation["IO_MsgBox_FilenameInUse"].ToString();
                        var caption = Translation["Error"].ToString();
                        PhxMessageBox.Show(mutexErrorMsg, caption, MessageBoxButton.OK, MessageBoxImage.Error);

                        return;
                    }
                }
            }

            // Same index as the combo box, because both lists share the newest-first order.
            var saveVersion = supportedSchemasToSave[comboBox.SelectedIndex];
            // Parsed with the invariant culture, so "2.5" reads as 2.5 whatever the system's
            // decimal separator is.
            var saveVersionNumeric = double.Parse(saveVersion.SchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
            // A project with no recorded loaded version is treated as loaded at the chosen
            // version, so no downgrade warning appears.
            var loadedVersionNumeric = string.IsNullOrEmpty(patternProject.MetaData.LoadedSchemaVersion)
                ? saveVersionNumeric
                : double.Parse(patternProject.MetaData.LoadedSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
            // Warns when saving to an older schema than the one loaded, for example loaded 3.1 and
            // chosen 2.0; Cancel aborts before anything is changed.
            if (saveVersionNumeric < loadedVersionNumeric)
            {
                var downgradeSchemaMsg = Translation["IO_MsgBox_SaveAsOldSchema"].ToString();
                var downgradeSchemaCaption = Translation["IO_MsgBox_SchemaSaveWarning"].ToString();

                if (PhxMessageBox.Show(downgradeSchemaMsg, downgradeSchemaCaption, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            // Name and path are updated before SaveFile and stay updated even when the save
            // reports failure.
            shapeCollection.MetaData.Name = Path.GetFileNameWithoutExtension(fileName) ?? string.Empty;
            shapeCollection.MetaData.FilePath = fileName;

            DependencyInjectionFactory.GetInstance<IIndependency>().MakeIndependent(shapeCollection.PatternProject);

            // The wait cursor covers only the save call and is reset to the arrow on both
            // outcomes.
            System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Wait);

            var result = shapeCollection.SaveFile(fileName, saveVersion);

            if (!result)
            {
                var saveFailedMsg = Translation["MainWindow_SaveFailed_MsgBox"].ToString();
                var errorMsg = Translation["Error"].ToString();
                PhxMessageBox.Show(saveFailedMsg, errorMsg, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                // The file is added to the recent-files list only after a successful save.
                RecentFileService.Add(new Uri(fileName));
            }

            System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);

            // The last directory is remembered whether or not the save succeeded.
            ParentViewModel.InterProcessData.SetLastDirectory(Path.GetDirectoryName(fileName) ?? string.Empty);

            // The lock held for the previous path is released and disposed, and a new named mutex
            // is created for the new path. Its name is also kept as Item1 so other instances see
            // this file as in use.
            if(MainWindowService.FileLockMutex.Item2 != null)
            {
                MainWindowService.FileLockMutex.Item2.ReleaseMutex();
                MainWindowService.FileLockMutex.Item2.Dispose();
            }

            MainWindowService.FileLockMutex = new ValueTuple<string, Mutex>(
                fileName.Replace("\\", "_").ToLower(),
                new Mutex(true, fileName.Replace("\\", "_").ToLower(), out bool _)
            );
        }

        /// <summary>
        /// Save: when the collection has no path or its file no longer exists, it behaves like Save
        /// As but offers every schema. Otherwise it writes to the existing path with the latest
        /// schema, after a warning when the loaded schema differs or is unknown.
        /// </summary>
        protected override void OnSaveCommandExecute()
        {
            var shapeCollection = ShapeCollectionViewModel.ShapeCollection;
            var patternProject = shapeCollection.PatternProject;
            IStorageSchema saveVersion;
            string fileName;

            if(string.IsNullOrEmpty(shapeCollection.MetaData.FilePath)
               || !File.Exists(shapeCollection.MetaData.FilePath))
            {
                // The proposed name swaps .gks for .sgsf, as in Save As.
                var commonSaveFileDialog = new CommonSaveFileDialog
                    {
                        DefaultFileName = shapeCollection.MetaData.Name.Replace(".gks", ".sgsf")
                    };

                // File types
                var gksFilter = new CommonFileDialogFilter(
                    Translation["MainWindow_CommonSaveFileDialog_WindowShapeGradingTextShapes"].ToString(),
                    "*.sgsf");

                commonSaveFileDialog.Filters.Add(gksFilter);
                commonSaveFileDialog.DefaultExtension = ".sgsf";
                // Only InitialDirectory is set here; the dialog opens in the last used directory.
                commonSaveFileDialog.InitialDirectory = ParentViewModel.InterProcessData.GetLastDirectory();
                commonSaveFileDialog.EnsureValidNames = true;

                if(Directory.Exists(ApplicationSettings.Directories.MyGradingShapesDirectory))
                {
                    var directory = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyGradingShapesDirectory);
                    commonSaveFileDialog.AddPlace(directory, FileDialogAddPlaceLocation.Top);
                }

                // SchemaFile
                var allSchemaFiles = DependencyInjectionFactory.GetInstance<IStorageSchema>().GetPossibleSchemas()
                        .OrderBy(d => d.SchemaVersionNumeric)
                        .Reverse()
                        .ToList();
                var fileVersionGroupBox = new CommonFileDialogGroupBox("grp", Translation["CommonDialogs_FileVersion"].ToString());
                var comboBox = new CommonFileDialogComboBox("cb1");

                // Unlike Save As, the list is not filtered by what the project supports; it is
                // still newest first, so index 0 is the latest schema.
                foreach(var item in allSchemaFiles)
                {
                    comboBox.Items.Add(string.IsNullOrEmpty(item.SchemaTitle)
                        ? new CommonFileDialogComboBoxItem(item.SchemaVersion)
                        : new CommonFileDialogComboBoxItem(item.SchemaVersion + " (" + item.SchemaTitle + ")"));
                }

                comboBox.SelectedIndex = 0;
                fileVersionGroupBox.Items.Add(comboBox);

                commonSaveFileDialog.Controls.Add(fileVersionGroupBox);

                // The dialog is owned by the main window, so it stays in front of it.
                if(commonSaveFileDialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
                {
                    return;
                }

                fileName = commonSaveFileDialog.FileName;
                // Same clean-up as Save As: remove "*." and append ".sgsf" when the name has no
                // extension.
                fileName = fileName.Replace("*.", string.Empty);

                if(fileName == Path.GetFileNameWithoutExtension(fileName))
                {
                    fileName += commonSaveFileDialog.DefaultExtension;
                }

                // Same cross-instance in-use check as Save As, skipped when the chosen path is the
                // current one.
                if (string.CompareOrdinal(shapeCollection.MetaData.FilePath.ToLower(), fileName.ToLower()) != 0)
                {
                    bool filelockCreated;

                    using (new Mutex(true, fileName.Replace("\\", "_").ToLower(), out filelockCreated))
                    {
                        if (!filelockCreated)
                        {
                            var mutexErrorMsg = Translation["IO_MsgBox_FilenameInUse"].ToString();
                            var caption = Translation["Error"].ToString();
                            PhxMessageBox.Show(mutexErrorMsg, caption, MessageBoxButton.OK, MessageBoxImage.Error);

                            return;
                        }
                    }
                }

                // The combo index maps straight into allSchemaFiles because both share one order.
                saveVersion = allSchemaFiles[comboBox.SelectedIndex];

                shapeCollection.MetaData.Name = Path.GetFileNameWithoutExtension(fileName) ?? string.Empty;
                shapeCollection.MetaData.FilePath = fileName;

                // In this branch the last directory and the file lock are updated before the save
                // itself runs.
                ParentViewModel.InterProcessData.SetLastDirectory(Path.GetDirectoryName(fileName) ?? string.Empty);

                // Releases the lock on the previous path and takes a new named mutex for the
                // chosen file, as in Save As.
                if(MainWindowService.FileLockMutex.Item2 != null)
                {
                    MainWindowService.FileLockMutex.Item2.ReleaseMutex();
                    MainWindowService.FileLockMutex.Item2.Dispose();
                }

                MainWindowService.FileLockMutex = new ValueTuple<string, Mutex>(
                    fileName.Replace("\\", "_").ToLower(),
                    new Mutex(true, fileName.Replace("\\", "_").ToLower(), out bool _)
                );
            }
            else
            {
                // The file already exists, so no dialog is shown and the current lock is kept.
                fileName = shapeCollection.MetaData.FilePath;

                // A known loaded version triggers a warning only when its string differs from the
                // latest version, for example "2.0" against "3.0". Equal strings save without
                // asking.
                if(!string.IsNullOrEmpty(patternProject.MetaData.LoadedSchemaVersion))
                {
                    saveVersion = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                    saveVersion.LoadLatestSchema();

                    if(patternProject.MetaData.LoadedSchemaVersion != saveVersion.LatestSchemaVersion)
                    {
                        var saveAsWarning = Translation["IO_MsgBox_SaveAsNewSchema"].ToString();
                        var caption = Translation["IO_MsgBox_SchemaSaveWarning"].ToString();

                        if(PhxMessageBox.Show(saveAsWarning, caption, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    // With no recorded loaded version the save always uses the latest schema and
                    // always asks for confirmation first.
                    saveVersion = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                    saveVersion.LoadLatestSchema();
                    var saveAsWarning = Translation["IO_MsgBox_SaveAsNewSchema"].ToString();
                    var caption = Translation["IO_MsgBox_SchemaSaveWarning"].ToString();

                    if(PhxMessageBox.Show(saveAsWarning, caption, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                }
            }

            // Shared tail for both branches: MakeIndependent, then the save under a wait cursor.
            DependencyInjectionFactory.GetInstance<IIndependency>().MakeIndependent(shapeCollection.PatternProject);

            System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Wait);
            var result = shapeCollection.SaveFile(fileName, saveVersion);


            if (!result)
            {
                var saveFailedMsg = Translation["MainWindow_SaveFailed_MsgBox"].ToString();
                var errorMsg = Translation["Error"].ToString();
                PhxMessageBox.Show(saveFailedMsg, errorMsg, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                // The recent-files entry is added only on success; the cursor is reset either way.
                RecentFileService.Add(new Uri(fileName));
            }

            System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
        }
        /// <summary>
        /// Shows the shape-grading options dialog modally and cleans it up after it closes.
        /// </summary>
        private void OnShapeGradingOptionsCommandExecute()
        {
            var shapeGradingOptionsDialog = DependencyInjectionFactory.GetInstance<IOptionsShapeGradingDialog>();
            shapeGradingOptionsDialog.DoModal(Application.Current.MainWindow, false);
            shapeGradingOptionsDialog.Cleanup();
        }

        /// <summary>
        /// The description dialog is initialised with this view model's own
        /// ShapeCollectionViewModel rather than the parent's.
        /// </summary>
        private void OnShowInformationCommandExecute()
        {
            var descriptionViewModel = DependencyInjectionFactory.GetInstance<IShapeGradingDescriptionDialog>();
            descriptionViewModel.Init(ShapeCollectionViewModel);
            descriptionViewModel.DoModal(Application.Current.MainWindow, false);
            descriptionViewModel.Cleanup();
        }

        /// <summary>
        /// Shows the export dialog modally for the parent's shape collection; no Cleanup call
        /// follows.
        /// </summary>
        private void OnExportShapeCommandExecute()
        {
            var exportShapeViewModel = DependencyInjectionFactory.GetInstance<IExportShapeDialog>();
            exportShapeViewModel.Init(ParentViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel);
            exportShapeViewModel.DoModal(Application.Current.MainWindow, false);
        }

        /// <summary>
        /// The designer gets the whole pattern project data view model, not only the shape
        /// collection.
        /// </summary>
        private void OnOpenReportDesignerCommandExecute()
        {
            var reportDesignViewModel = DependencyInjectionFactory.GetInstance<IReportDesignerDialog>();
            reportDesignViewModel.Init(ParentViewModel.PatternProjectDataViewModel);
            reportDesignViewModel.DoModal(Application.Current.MainWindow, false);
            reportDesignViewModel.Cleanup();
        }

        /// <summary>
        /// Shows one-file open dialog limited to existing .repx files, starting in the report
        /// directory.
        /// </summary>
        private void OnOpenReportPreviewCommandExecute()
        {
            var openDialog = new CommonOpenFileDialog
            {
                EnsureFileExists = true,
                EnsurePathExists = true,
                EnsureValidNames = true,
                Multiselect = false
            };

            openDialog.Filters.Add(new CommonFileDialogFilter(Translation["Dialogs_FileOpenDialog_FileDialogFilterRepx"].ToString(), "*.repx"));
            openDialog.InitialDirectory = ApplicationSettings.Directories.ReportDirectory;

            if(openDialog.ShowDialog() == CommonFileDialogResult.Cancel)
            {
                return;
            }

            var reportPreviewDialog = DependencyInjectionFactory.GetInstance<IReportPreviewDialog>();
            // The chosen path is passed with any "*." removed, as the save dialogs do.
            reportPreviewDialog.Init(ParentViewModel.PatternProjectDataViewModel, openDialog.FileName.Replace("*.", string.Empty));
            reportPreviewDialog.DoModal(Application.Current.MainWindow, false);
            reportPreviewDialog.Cleanup();
        }
        
        // Command methods

        private void OnTestMethodShapeGrading10CommandExecute()
        { }

        private void OnTestMethodShapeGrading11CommandExecute()
        { }

        /// <summary>
        /// Writes the current tool-window layout to ToolWindowLayout.xml. ApplicationDirectory is
        /// concatenated directly, so it must already end with a separator.
        /// </summary>
        private void OnTestMethodShapeGrading1CommandExecute()
        {
            ParentViewModel.GetToolWindowLayout().Save(ApplicationSettings.Directories.ApplicationDirectory + @"ToolWindowLayout.xml");
        }

        /// <summary>
        /// Opens every tool window by setting IsOpen on each item.
        /// </summary>
        private void OnTestMethodShapeGrading2CommandExecute()
        {
            ParentViewModel.ToolWindowItems.ForEach(itm => itm.IsOpen = true);
        }

        /// <summary>
        /// Takes the first single shape and its first additional shape element, builds a form
        /// element from them, and adds it to the project's pattern elements. First throws
        /// InvalidOperationException when there are no shapes or elements.
        /// </summary>
        private void OnTestMethodShapeGrading3CommandExecute()
        {
            var shapeCollection = ShapeCollectionViewModel.ShapeCollection;
            var singleShape = shapeCollection.GetSingleShapesOfAllGroups().First();
            var shapeElement = singleShape.AdditionalShapeElements.First();
            var formElement = DependencyInjectionFactory.GetInstance<IPatternElementData>();

            DependencyInjectionFactory.GetInstance<IShapeToForm>().CreateFormOfElement(singleShape, shapeElement, formElement, false);

            shapeCollection.PatternProject.PatternElementCollection.AddPatternElement(formElement);
        }


        /// <summary>
        /// Does the same as OnOpenReportDesignerCommandExecute.
        /// </summary>
        private void OnTestMethodShapeGrading4CommandExecute()
        {
            var reportDesignViewModel = DependencyInjectionFactory.GetInstance<IReportDesignerDialog>();
            reportDesignViewModel.Init(ParentViewModel.PatternProjectDataViewModel);
            reportDesignViewModel.DoModal(Application.Current.MainWindow, false);
            reportDesignViewModel.Cleanup();
        }

        private void OnTestMethodShapeGrading5CommandExecute()
        {
        }
        private void OnTestMethodShapeGrading6CommandExecute()
        { }

        private void OnTestMethodShapeGrading7CommandExecute()
        { }

        private void OnTestMethodShapeGrading8CommandExecute()
        { }

        private void OnTestMethodShapeGrading9CommandExecute()
        { }

        /// <summary>
        /// The chained constructor builds the commands first. ShapeCollectionViewModel must be
        /// assigned before the table's Items can be subscribed to.
        /// </summary>
        public RibbonShapeGradingViewModel(MainWindowShapeGradingViewModel parentViewModel, IShapeCollectionViewModel shapeCollectionViewModel)
            : this(parentViewModel)
        {
            MainWindowShapeGradingViewModel = parentViewModel;
            ShapeCollectionViewModel = shapeCollectionViewModel;
            // From here on, additions and removals in the knitting-range table are mirrored into
            // KnittingRangeItems.
            ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items.AddCollectionChanged(OnTableItemKnittingRangeViewModelItemsChanged);

            KnittingRangeItems = new ObservableCollection<ITableItemKnittingRangeViewModel>();

            // A synthetic Add event that carries the whole current table seeds KnittingRangeItems
            // through the same IsMainItem and duplicate filter used for live changes.
            var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items);
            OnTableItemKnittingRangeViewModelItemsChanged(null, eventArgs);

            // The handler has normally already selected the first item. Assigning it again is then
            // a no-op because the setter ignores equal values.
            SelectedTableItemKnittingRange = KnittingRangeItems.FirstOrDefault();
        }

        public ObservableCollection<ITableItemKnittingRangeViewModel> KnittingRangeItems { get; set; }

        public MainWindowShapeGradingViewModel MainWindowShapeGradingViewModel { get; }

        /// <summary>
        /// Selected knitting range in the ribbon; a change forwards the range Key to the grading
        /// view before PropertyChanged is raised.
        /// </summary>
        public ITableItemKnittingRangeViewModel SelectedTableItemKnittingRange
        {
            get => selectedTableItemKnittingRange;
            set
            {
                // Reference comparison on the interface, so setting the same row again triggers
                // neither the update nor a notification.
                if(SelectedTableItemKnittingRange != value)
                {
                    selectedTableItemKnittingRange = value;
                    UpdateDrawingToolProperty();
                    OnAutoPropertyChanged();
                }
            }
        }

        public IShapeCollectionViewModel ShapeCollectionViewModel { get; }

        /// <summary>
        /// Only Add and Remove are handled. Replace, Move and Reset leave KnittingRangeItems as it
        /// is.
        /// </summary>
        private void OnTableItemKnittingRangeViewModelItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch(e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if(e.NewItems != null)
                    {
                        foreach(var item in e.NewItems.OfType<ITableItemKnittingRangeViewModel>())
                        {
                            // Only main rows are shown, and a row that is already present is not
                            // added twice.
                            if(item.IsMainItem && !KnittingRangeItems.Contains(item))
                            {
                                KnittingRangeItems.Add(item);
                            }
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    if(e.OldItems != null)
                    {
                        foreach(var item in e.OldItems.OfType<ITableItemKnittingRangeViewModel>())
                        {
                            if(KnittingRangeItems.Contains(item))
                            {
                                KnittingRangeItems.Remove(item);
                            }
                        }
                    }
                    break;
            }

            // Only a null selection is refilled, with the first remaining main row or null when
            // there is none.
            if(SelectedTableItemKnittingRange == null)
            {
                SelectedTableItemKnittingRange = KnittingRangeItems.FirstOrDefault();
            }
        }

        /// <summary>
        /// Forwards the selected range Key to the grading view.
        /// </summary>
        private void UpdateDrawingToolProperty()
        {
            // Nothing happens while any part of the chain to the grading view is null, or while
            // nothing is selected, so a null selection never clears the key.
            if(MainWindowShapeGradingViewModel?.DocumentWindowGradingViewViewModel?.GradingViewViewModel != null && SelectedTableItemKnittingRange != null)
            {
                MainWindowShapeGradingViewModel.DocumentWindowGradingViewViewModel.GradingViewViewModel.SelectedKnittingRangeKey = SelectedTableItemKnittingRange.Key;
            }
        }
    }
}
