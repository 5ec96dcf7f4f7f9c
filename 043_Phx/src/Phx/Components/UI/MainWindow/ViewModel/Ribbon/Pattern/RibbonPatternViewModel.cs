/*
 * Backs the pattern ribbon of the main window by building its ribbon and plain commands and
 * passing most of them on to the project, order and dialog services. The export command checks
 * every single pattern and asks for a target path and schema in a Windows save dialog. It then
 * writes the live collection to a temporary file, reloads that copy, converts the copy to a design
 * pattern and saves it, so the conversion never runs on the open project. The constructor
 * registers a handler for the inter-process McJacquard mode setting that refreshes
 * ShowImportMcJacquard, and Cleanup removes that handler again. The test commands run small
 * actions on the active document window, such as inserting a knitting element module, computing
 * yarn length or opening the report designer.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;
using Microsoft.WindowsAPICodePack.Shell;
using Phx.Components.Business;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.Container;
using Phx.Components.UI.Dialogs.Common.PatternReport;
using Phx.Components.UI.Dialogs.Common.PatternReportDesigner;
using Phx.Components.UI.MainWindow.Extensions;
using Phx.Components.UI.MainWindow.Service;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.Pattern;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.Pattern.TabControls;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.TabControls;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.Ribbon.Pattern;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MessageBox = Phx.Components.UI.Dialogs.Common.PhxMessageBox;
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.Pattern
{
    /// <summary>
    /// Ribbon view model for an open pattern project; it reads the project through
    /// PatternProjectDataViewModel and the active window through ParentViewModel, both supplied by
    /// the base class.
    /// </summary>
    public class RibbonPatternViewModel : RibbonPatternViewModelBase
    {
        #region Overrides of ViewModelBase

        /// <summary>
        /// Removes the McJacquard mode handler that the constructor registered, before the base
        /// cleanup runs, so the shared inter-process data stops calling back into a disposed view
        /// model.
        /// </summary>
        public override void Cleanup()
        {
            this.InterProcessData.UnregisterNotifyUseMcJacquardMode(this.UseMcJacquardModeChanged);
            base.Cleanup();
        }

        #endregion
        #region Properties

        /// <summary>
        /// Controls whether the McJacquard import button is offered; the value follows the shared
        /// inter-process McJacquard mode setting alone.
        /// </summary>
        public bool ShowImportMcJacquard
        {
            get { return true /* other version: this.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.McJacquardLibraryProject (no such project kind here) */ && this.InterProcessData.GetUseMcJacquardMode(); }
        }

        #endregion
        /// <summary>
        /// Called by the inter-process data for its notifications; the key filter makes only a
        /// McJacquard mode change refresh the binding.
        /// </summary>
        private void UseMcJacquardModeChanged(InterProcessDataKey obj)
        {
            if (obj == InterProcessDataKey.UseMcJacquardMode)
            {
                // Raising the change here makes the ribbon read ShowImportMcJacquard again,
                // because the getter reads the shared mode each time and caches nothing.
                this.OnPropertyChanged(() => this.ShowImportMcJacquard);
            }
        }

        #region Constructors

        /// <summary>
        /// Wires all commands once at construction; the properties are get-only, so these instances
        /// are the ones the ribbon binds to for the lifetime of the view model.
        /// </summary>
        public RibbonPatternViewModel(MainWindowPatternViewModel parentViewModel)
            : base(parentViewModel)
        {
            // Registration comes first so a mode change during the rest of construction is still
            // seen; Cleanup must undo it.
            this.InterProcessData.RegisterNotifyUseMcJacquardMode(this.UseMcJacquardModeChanged);
            // Command executes.
            this.ImportPatternCommand = new ActionRibbonCommand(this.OnImportPatternCommandExecute)
            {
                LabelTranslationKey = "ImportPattern",
                ScreenTipDescriptionTranslationKey = "ImportPatternTooltip",
                ScreenTipHeaderTranslationKey = "ImportPatternTooltipHeader",
                ImageSourceSmallKey = "ImportSpfM1_V216",
                ImageSourceLargeKey = "ImportSpfM1_V216",
            };

            // The label, tooltip and image values are keys into translation and image resources,
            // not display text.
            this.ExportDesignPatternProject = new ActionRibbonCommand(this.OnExportDesignPatternProjectExecute)
            {
                LabelTranslationKey = "MainWindowExportDesignPatternProject_Title",
                ScreenTipDescriptionTranslationKey = "MainWindowExportDesignPatternProject_ToolTip",
                ScreenTipHeaderTranslationKey = "MainWindowExportDesignPatternProject_ToolTipTitle",
                ImageSourceLargeKey = "ExportDesignPattern32",
                ImageSourceSmallKey = "ExportDesignPattern16"
            };

            this.ImportMcJacquardCommand = new ActionRibbonCommand(this.OnImportMcJacquardCommandExecute)
            {
                LabelTranslationKey = "ImportMcJacquard",
                ScreenTipDescriptionTranslationKey = "ImportMcJacquardTooltip",
                ScreenTipHeaderTranslationKey = "ImportMcJacquardTooltipHeader",
                ImageSourceSmallKey = "ImportMcJacquardPattern16",
                ImageSourceLargeKey = "ImportMcJacquardPattern16",
            };

            // The test commands and the report designer command are plain ActionCommands with no
            // ribbon label or image keys.
            this.TestMethodPattern1Command = new ActionCommand(this.OnTestMethodPattern1CommandExecute);
            this.TestMethodPattern2Command = new ActionCommand(this.OnTestMethodPattern2CommandExecute);
            this.TestMethodPattern3Command = new ActionCommand(this.OnTestMethodPattern3CommandExecute);
            this.TestMethodPattern4Command = new ActionCommand(this.OnTestMethodPattern4CommandExecute);
            this.TestMethodPattern5Command = new ActionCommand(this.OnTestMethodPattern5CommandExecute);
            this.TestMethodPattern6Command = new ActionCommand(this.OnTestMethodPattern6CommandExecute);
            this.TestMethodPattern7Command = new ActionCommand(this.OnTestMethodPattern7CommandExecute);
            this.TestMethodPattern8Command = new ActionCommand(this.OnTestMethodPattern8CommandExecute);
            this.TestMethodPattern9Command = new ActionCommand(this.OnTestMethodPattern9CommandExecute);
            this.TestMethodPattern10Command = new ActionCommand(this.OnTestMethodPattern10CommandExecute);
            this.OpenReportDesignerCommand = new ActionCommand(this.OnOpenReportDesignerCommandExecute);
        }

        /// <summary>
        /// Exports the project as a design pattern file. The steps are: check all patterns,
        /// configure and show the save dialog, confirm a downgrade of the schema, then save a
        /// converted copy. Any failed check, a cancel or a failed conversion returns without
        /// writing the target file.
        /// </summary>
        private void OnExportDesignPatternProjectExecute()
        {
            IPatternProjectData patternProjectData = this.PatternProjectDataViewModel.PatternProjectData;

            // Both the view model collection and the data collection must exist, because the loop
            // below reads one and the dialog setup reads the other.
            if (this.PatternProjectDataViewModel.PatternCollectionViewModel == null || patternProjectData.PatternCollection == null)
            {
                return;
            }

            // The first pattern that fails a check stops the export with its own error message,
            // before any dialog is shown.
            foreach (var singlePattern in this.PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection)
            {
                if (!singlePattern.SinglePattern.CheckSingleShapeCanBeAdded())
                {
                    MessageBox.Show((this.Translation["MainWindow_ExportPatternToDesignPattern_NoRasterFrom"]).ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (singlePattern.SinglePattern.CheckIsMcJacquard2())
                {
                    MessageBox.Show((this.Translation["MainWindow_ExportPatternToDesignPattern_NoMcJacquard"]).ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            //using the CommonSaveFileDialog class from the Windows API to support places
            var dialog = new CommonSaveFileDialog();
            // The filter restricts the dialog to the design pattern extension, and
            // DefaultExtension appends it when the user types a bare name.
            string description = (this.Translation["MainWindow_CommonSaveFileDialog_WindowPatternTextDesignPattern"]).ToString();
            dialog.Filters.Add(new CommonFileDialogFilter(description, "*.sdpf"));
            dialog.DefaultExtension = ".sdpf";
            dialog.DefaultDirectory = this.InterProcessData.GetLastDirectory();
            dialog.InitialDirectory = dialog.DefaultDirectory;
            // The patterns folder is added to the dialog's places only when it exists on disk,
            // because FromFolderPath needs a real folder.
            if (Directory.Exists(ApplicationSettings.Directories.MyPatternsDirectory))
            {
                ShellContainer knownFolder = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyPatternsDirectory);
                dialog.AddPlace(knownFolder, FileDialogAddPlaceLocation.Top);
            }

            // Schemas are sorted by numeric version in descending order, so index 0 is the newest
            // one; the project then filters this list to the schemas it can be saved in.
            List<IStorageSchema> allStorageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>().GetPossibleSchemas().OrderBy(d => d.SchemaVersionNumeric).Reverse().ToList();
            IReadOnlyList<IStorageSchema> availableSchemas = patternProjectData.FilterSupportedSchemasToSave(allStorageSchema);

            var myGroupBox = new CommonFileDialogGroupBox("grp", this.Translation["CommonDialogs_FileVersion"].ToString());
            var comboBox = new CommonFileDialogComboBox("cb1");
            // Only the first, newest, supported schema is added to the combo box, so combo index 0
            // lines up with availableSchemas[0].
            foreach (var schema in availableSchemas)
            {
                comboBox.Items.Add(string.IsNullOrEmpty(schema.SchemaTitle) ? new CommonFileDialogComboBoxItem(schema.SchemaVersion) : new CommonFileDialogComboBoxItem(schema.SchemaVersion + " (" + schema.SchemaTitle + ")"));

                break;
            }

            // Preselects the newest schema; the index chosen here is used later to pick the entry
            // from availableSchemas.
            comboBox.SelectedIndex = 0;
            myGroupBox.Items.Add(comboBox);
            dialog.Controls.Add(myGroupBox);

            // Configure file dialog box
            if (!string.IsNullOrEmpty(patternProjectData.PatternCollection.MetaData.FilePath))
            {
                // A project that was already saved opens the dialog next to its current file and
                // offers its file name; this replaces the last-used directory set above.
                dialog.DefaultDirectory = Path.GetDirectoryName(patternProjectData.PatternCollection.MetaData.FilePath);
                dialog.DefaultFileName = Path.GetFileNameWithoutExtension(patternProjectData.PatternCollection.MetaData.FilePath);
                dialog.InitialDirectory = dialog.DefaultDirectory;
            }
            else
            {
                // An unsaved project has no path, so its collection name serves as the suggested
                // file name.
                dialog.DefaultFileName = patternProjectData.PatternCollection.MetaData.Name;
            }

            if (dialog.ShowDialog() == CommonFileDialogResult.Cancel)
            {
                return;
            }

            // Strips a leftover wildcard prefix from the returned name, for example "*.sdpf"
            // becomes "sdpf".
            string pathForSave = dialog.FileName.Replace("*.", string.Empty);

            // The path equals its own name without extension only when it has no directory part
            // and no extension, for example "pattern"; in that case ".sdpf" is appended to give
            // "pattern.sdpf".
            if (pathForSave == Path.GetFileNameWithoutExtension(pathForSave))
            {
                pathForSave += ".sdpf";
            }

            var selectedStorageSchema = availableSchemas[comboBox.SelectedIndex];
            // Both versions are parsed with the invariant culture so a decimal point reads the
            // same on every locale. For example, choosing "2.1" for a project loaded as "2.3"
            // gives 2.1 < 2.3, which triggers the warning.
            double dialogDocVersion = double.Parse(
                selectedStorageSchema.SchemaVersion,
                System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign,
                System.Globalization.NumberFormatInfo.InvariantInfo);
            double docVersion = double.Parse(
                patternProjectData.MetaData.LoadedSchemaVersion,
                System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign,
                System.Globalization.NumberFormatInfo.InvariantInfo);
            // A schema older than the one the project was loaded with needs confirmation; OK goes
            // ahead and Cancel ends the export.
            if (dialogDocVersion < docVersion)
            {
                string message = (this.Translation["IO_MsgBox_SaveAsOldSchema"]).ToString();
                string caption = (this.Translation["IO_MsgBox_SchemaSaveWarning"]).ToString();

                MessageBoxResult answer = MessageBox.Show(message, caption, MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                if (answer == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            // MakeIndependent runs on the live project before it is serialized below, so the
            // temporary copy is written from its state after that call.
            DependencyInjectionFactory.GetInstance<IIndependency>().MakeIndependent(patternProjectData);

            string tempfile = Path.GetTempFileName();

            // The flag is read before the temporary save so that writing the copy leaves the
            // user's unsaved-changes state as it was.
            bool isDocumentModified = patternProjectData.IsModified;
            patternProjectData.PatternCollection.SaveFile(tempfile, selectedStorageSchema);
            if (isDocumentModified)
            {
                patternProjectData.SetModified();
            }

            // The temporary file is loaded into a fresh collection, so the conversion to a design
            // pattern changes that copy and not the open project.
            var tempPatternCollection = DependencyInjectionFactory.GetInstance<IPatternCollection>();
            tempPatternCollection.LoadFile(tempfile);
            IPatternConverter converter = DependencyInjectionFactory.GetInstance<IPatternConverter>();
            // A failed conversion returns without a message and writes nothing to the chosen path.
            if (!converter.ConvertToDesign(tempPatternCollection))
            {
                return;
            }

            // The copy takes its name and path from the chosen target; GetFileNameWithoutExtension
            // returns null only for a null path, which the coalesce covers.
            tempPatternCollection.MetaData.Name = Path.GetFileNameWithoutExtension(pathForSave) ?? string.Empty;
            tempPatternCollection.MetaData.FilePath = pathForSave;

            // The comparison ignores case, so saving over the project's own file skips the in-use
            // check.
            bool isSamePath = string.Equals(patternProjectData.PatternCollection.MetaData.FilePath, pathForSave, StringComparison.OrdinalIgnoreCase);
            if (!isSamePath)
            {
                bool isMutexCreated;
                // The mutex name is the lowercased target path with backslashes replaced by
                // underscores, so any holder that builds the same name for this path makes
                // isMutexCreated false.
                using (new System.Threading.Mutex(true, pathForSave.Replace("\\", "_").ToLower(), out isMutexCreated))
                {
                    // An existing mutex of that name means the target file is treated as in use,
                    // and the export stops with an error.
                    if (!isMutexCreated)
                    {
                        string message = (this.Translation["IO_MsgBox_FilenameInUse"]).ToString();
                        string caption = (this.Translation["Error"]).ToString();
                        MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
            }

            // The converted copy is saved with the schema chosen in the dialog, and only a
            // successful save adds the file to the recent files list.
            if (!tempPatternCollection.SaveFile(pathForSave, selectedStorageSchema))
            {
                string message = (this.Translation["MainWindow_SaveFailed_MsgBox"]).ToString();
                string caption = (this.Translation["Error"]).ToString();
                MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                RecentFileService.Add(new Uri(pathForSave));
            }
        }

        /// <summary>
        /// Ribbon command that runs the design pattern export.
        /// </summary>
        public ActionRibbonCommand ExportDesignPatternProject { get; }

        #endregion

        #region Properties

        /// <summary>
        /// Ribbon command that imports patterns through the order service.
        /// </summary>
        public ActionRibbonCommand ImportPatternCommand { get; }

        #endregion

        #region TestMethodPattern

        /// <summary>
        /// Plain test commands; each one runs its matching OnTestMethodPatternNCommandExecute
        /// handler.
        /// </summary>
        public ActionCommand TestMethodPattern10Command { get; }

        public ActionCommand TestMethodPattern1Command { get; }

        public ActionCommand TestMethodPattern2Command { get; }

        public ActionCommand TestMethodPattern3Command { get; }

        public ActionCommand TestMethodPattern4Command { get; }

        public ActionCommand TestMethodPattern5Command { get; }

        public ActionCommand TestMethodPattern6Command { get; }

        public ActionCommand TestMethodPattern7Command { get; }

        public ActionCommand TestMethodPattern8Command { get; }

        public ActionCommand TestMethodPattern9Command { get; }

        public ActionCommand OpenReportDesignerCommand { get; }

        #endregion

        #region Base ViewModel Action Wrappers

        /// <summary>
        /// Ribbon command for the McJacquard import; its visibility binding follows
        /// ShowImportMcJacquard.
        /// </summary>
        public ActionRibbonCommand ImportMcJacquardCommand { get; private set; }

        #region Overrides of RibbonPatternViewModelBase

        /// <summary>
        /// Save As is passed to the project service with this view model's project.
        /// </summary>
        protected override void OnSaveAsCommandExecute()
        {
            this.ApplicationService.ProjectService.SaveFileAs(this.PatternProjectDataViewModel);
        }

        /// <summary>
        /// Save is passed to the project service, which works out for itself how to store the
        /// project.
        /// </summary>
        protected override void OnSaveCommandExecute()
        {
            this.ApplicationService.ProjectService.SaveFile(this.PatternProjectDataViewModel);
        }

        #endregion
        /// <summary>
        /// Importing patterns is passed to the order service for the current project.
        /// </summary>
        private void OnImportPatternCommandExecute()
        {
            this.ApplicationService.OrderService.ImportPatterns(this.PatternProjectDataViewModel);
        }

        #endregion

        #region TestMethodPattern

        /// <summary>
        /// Inserts a knitting element module into the active state data at the last row that has
        /// a selection, or at column 3, row 3 when no row has any.
        /// </summary>
        private void OnTestMethodPattern10CommandExecute()
        {
            // Repository key of the module used when no knitting element drawing attribute is
            // active.
            var moduleId = new System.Guid("3D77B1BE-153C-11D4-801D-00A0C9ED0767");
            // The value zero sets no NeedleDataKind flags, so the insert runs without extra area
            // flags.
            NeedleDataKind areaCorr = 0;
            {
                // other version (no such needle data kinds here):
                // areaCorr |= NeedleDataKind.Final;
                // areaCorr |= NeedleDataKind.ColorSequence | NeedleDataKind.InsertMask;
                // areaCorr &= ~NeedleDataKind.Knit;
                // areaCorr |= NeedleDataKind.FeederInsert;
                // areaCorr |= NeedleDataKind.PositionInsert;
            }
            int colDest = 3;
            int rowDest = 3;

            // Only document windows that expose state data can take the insert; any other active
            // window leaves the command without effect.
            IStateDataBase destStateData = (this.ParentViewModel.CurrentActiveDocumentWindow as IDocumentWindowStateDataViewModelBase)?.StateData;
            if (destStateData == null)
            {
                return;
            }

            // This finds the last row whose selection is not the default (the other version read its
            // edging selection here). Its first selected needle and row number become the insert
            // target.
            IRowData lastRow = destStateData.Rows.Where(d => d.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).IsDefault == false).LastOrDefault();
            if (lastRow != null)
            {
                // The column is the index of the first selected needle in that row, and the row is
                // that row's own number. Both replace the fallback values 3 and 3.
                colDest = lastRow.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).IndexOf(SelectionKind.Selection);
                rowDest = lastRow.RowNumber;
            }

            var moduleCollection = destStateData.FindModulesDataPresenter();
            IModuleData module = null;
            // An active knitting element drawing attribute takes priority and supplies its own
            // module; only otherwise is the fixed module fetched from the repository.
            if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().DrawingAttributes.TryGetValue<IDrawingAttribute.IDrawingAttributeKnittingElement>(DrawingAttributeKind.KnittingElement, out var drawAttribKE))
            {
                module = drawAttribKE.ModuleRegionHost.Module;
            }
            else
            {
                var moduleRepo = DependencyInjectionFactory.GetInstance<Data.IRepositoryProvider>().GetItem(moduleId) as IRepositoryModule;
                // When the repository has no item for the key, or the item is not a module, the
                // command does nothing.
                if (moduleRepo == null)
                {
                    return;
                }

                module = moduleRepo.ModuleData;
            }

            // Technic mode is set on the insert service before InsertTo is called, so the insert
            // below runs in technic mode.
            IKEInsert keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
            keInsert.IsTechnicMode = true;

            // Localizing yields a region host for the module within this state's module
            // collection; the left standard region of that host supplies the state data to insert.
            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(module, moduleCollection, out IModuleRegionHost keModule);
            var regionizedModule = keModule.GetRegionizedModule(ModuleRegionKind.RegionStandardLeft);
            var kePosDataInsert = DependencyInjectionFactory.GetInstance<IKEIPositions>();
            kePosDataInsert.XYFrom = new Position<int>(0, 0);
            kePosDataInsert.XYTo = new Position<int>(-1, -1); // All
            // The span covers every needle of the regionized module, so the whole module width is
            // inserted.
            kePosDataInsert.SpanLength = ((IStateDataBase)regionizedModule.StateData).NrOfNeedles;
            var kes = DependencyInjectionFactory.GetInstance<IKEIStruct>();
            kes.DestStateData = destStateData;
            kes.KEStateData = (IStateDataBase)regionizedModule.StateData;
            // A single position entry is given and no default positions are given; XYTo holds the
            // target column and row worked out above.
            kes.KEIPosInsert = [kePosDataInsert];
            kes.DefKEIPosInsert = [];
            kes.XYTo = new Position<int>(colDest, rowDest);

            // Running the insert inside a transaction unit groups its state changes under one
            // transaction id.
            using (new TransactionUnit(TransactionId.KeStateChanged))
            {
                keInsert.InsertTo(kes, 1, areaCorr, false /*, EdgingType.Common - other version: no such edging here */);
            }
        }

        /// <summary>
        /// Saves the current tool window layout as XML in the application directory. The name is
        /// joined by plain concatenation, so the directory string must end with a separator.
        /// </summary>
        private void OnTestMethodPattern1CommandExecute()
        {
            this.ParentViewModel.GetCompleteLayout().Save(ApplicationSettings.Directories.ApplicationDirectory + "ToolWindowLayout.xml");
        }

        private void OnTestMethodPattern2CommandExecute()
        {
        }

        private void OnTestMethodPattern3CommandExecute()
        {
            // Yarn consumption needs the state data of a drawing view window, which is cast to the
            // technic state data type for the calculation.
            IStateDataBase patternStateData = (this.ParentViewModel.CurrentActiveDocumentWindow as IDocumentWindowDrawingViewViewModelBase)?.StateData;
            ICalculateYarnConsumption calculateYarnConsumption = DependencyInjectionFactory.GetInstance<ICalculateYarnConsumption>();
            if (patternStateData != null && calculateYarnConsumption != null)
            {
                calculateYarnConsumption.CalculateYarnLength((ITechnicStateData)patternStateData);
            }
        }

        private void OnTestMethodPattern4CommandExecute()
        {
            // Shows the yarn carrier configuration in a modal container dialog for the selected
            // single pattern's order, which must be set.
            IContainerDialog dialog = DependencyInjectionFactory.GetInstance<IContainerDialog>();
            var configurationControl = new YarnCarriersConfigurationControl();
            // The view is bound to the carriers sub view model, while the parent view model is
            // kept so it can be cleaned up after the dialog closes.
            YarnCarrierControlViewModel yarnCarrierControlViewModel = new YarnCarrierControlViewModel(this.SelectedSinglePatternDataViewModel.OrderDataViewModel);        configurationControl.DataContext = yarnCarrierControlViewModel.YarnCarriersDataViewModel;
            dialog.Init(configurationControl);
            dialog.DoModal(Application.Current.MainWindow, false);
            // Cleanup runs only after DoModal returns, so the view model stays alive while the
            // dialog is open.
            yarnCarrierControlViewModel.Cleanup();
        }

        private void OnTestMethodPattern5CommandExecute()
        {
        }

        private void OnTestMethodPattern6CommandExecute()
        {
        }

        private void OnTestMethodPattern7CommandExecute()
        {
            // The body runs only for a drawing view window that has state data.
            if ((this.ParentViewModel.CurrentActiveDocumentWindow as IDocumentWindowDrawingViewViewModelBase)?.StateData != null)
            {
                // Holding Ctrl adds the delete attribute additively. Without Ctrl it is added
                // normally.
                // other version (no such drawing attribute kind here):
                // if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                // {
                // this.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.ShapeVectorSelectedDelete, DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDelete>());
                // }
                // else
                // {
                // this.GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeVectorSelectedDelete, DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDelete>());
                // }
            }
        }

        private void OnTestMethodPattern8CommandExecute()
        {
            if ((this.ParentViewModel.CurrentActiveDocumentWindow as IDocumentWindowDrawingViewViewModelBase)?.StateData != null)
            {
                // This uses the same Ctrl rule as the vector delete command, here for resetting
                // the state selection.
                // other version (no such drawing attribute kind here):
                // if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                // {
                // this.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.StateSelectionReset, DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDelete>());
                // }
                // else
                // {
                // this.GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.StateSelectionReset, DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDelete>());
                // }
            }
        }

        private void OnTestMethodPattern9CommandExecute()
        {
            if ((this.ParentViewModel.CurrentActiveDocumentWindow as IDocumentWindowDrawingViewViewModelBase)?.StateData != null)
            {
                // If the needle bed distance table is empty, the first item is null and null is
                // what gets toggled.
                // other version (no such drawing attribute kind here):
                // ITableItemRefNeedleBedDistance tableItemNeedleBedDistance = this.GlobalStatus.PatternProjectData.TableNeedleBedDistance.FirstOrDefault();
                // this.GlobalStatus.DrawingAttributes.Toggle(
                //     DrawingAttributeKind.ShapeTrapezoidStartEnd,
                //     tableItemNeedleBedDistance);
            }
        }

        /// <summary>
        /// Runs two dialogs in order: the report dialog picks the items, then the designer opens on
        /// those items. Cancelling the first dialog skips the second.
        /// </summary>
        private void OnOpenReportDesignerCommandExecute()
        {
            var reportDialog = DependencyInjectionFactory.GetInstance<IPatternReportDialog>();
            // The predicate accepts every item, so the report dialog offers the whole project.
            reportDialog.Init(this.PatternProjectDataViewModel, string.Empty, x => true);

            reportDialog.DoModal(Application.Current.MainWindow, false);

            SelectedPatternReportItems result = reportDialog.SelectedItems;
            // The selection is read before the exit state is checked, but it is used only when the
            // dialog was not cancelled.
            if (reportDialog.ExitState == DialogExitState.Cancel)
            {
                return;
            }

            var patternReportDesigner = DependencyInjectionFactory.GetInstance<IPatternReportDesignerDialog>();
            patternReportDesigner.Init(this.PatternProjectDataViewModel, result);

            patternReportDesigner.DoModal(Application.Current.MainWindow, false);
        }

        #endregion
        /// <summary>
        /// Imports a McJacquard pattern through the order service.
        /// </summary>
        private void OnImportMcJacquardCommandExecute()
        {
            // This handler takes the project from ParentViewModel, while the other handlers use
            // this view model's own PatternProjectDataViewModel.
            this.ApplicationService.OrderService.ImportMcJacquard(this.ParentViewModel.PatternProjectDataViewModel);
        }
    }
}
