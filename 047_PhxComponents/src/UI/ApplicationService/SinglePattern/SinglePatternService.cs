using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Business.Importers;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.FolderBrowser;
using Phx.Components.UI.Dialogs.Pattern.MachineSelection;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcTrackRef;
using Phx.Translation;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace Phx.Components.UI.ApplicationService.SinglePattern
{
    /// <summary>
    /// Application service behind the single pattern commands (written from ISinglePatternService
    /// and its callers; no file held it). The work is done by the business and data classes:
    /// order management duplicates and removes patterns, the machine data dependencies exchange
    /// the machine, the Sintral extract packs the machine programs, and the pattern data removes
    /// technic states and knit programs. Views of removed data are closed through the view
    /// manager when a main window is there.
    /// </summary>
    internal class SinglePatternService : ISinglePatternService
    {
        public SinglePatternService(IApplicationService applicationService)
        {
            this.ApplicationService = applicationService;
        }

        public IApplicationService ApplicationService { get; }

        /// <summary>
        /// No caller; no code shows which colours are exchanged for the new technology.
        /// </summary>
        public void ChangeKnittingTechnologyTo(ISinglePatternDataViewModel singlePatternDataViewModel, KnittingTechnology newKnittingTechnology, bool unevenWidth)
        {
            throw new NotSupportedException("ChangeKnittingTechnologyTo: no caller shows what it changes.");
        }

        /// <summary>
        /// Duplicates through order management (the copy gets a unique name right after its source)
        /// and returns the copy's view model. The duplicate dialog (IDuplicateSinglePatternDialog)
        /// has no page in any file, so silentMode asks nothing either way.
        /// </summary>
        public ISinglePatternDataViewModel? DuplicateSinglePattern(ISinglePatternDataViewModel singlePatternDataViewModel, bool silentMode = false)
        {
            var copy = DependencyInjectionFactory.GetInstance<IOrderManagement>().DuplicateSinglePattern(singlePatternDataViewModel.SinglePattern);
            return singlePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.GetSinglePatternViewModel(copy);
        }

        /// <summary>
        /// Duplicates and then detaches every pending form (shape) from the copy.
        /// </summary>
        public ISinglePatternDataViewModel? DuplicateSinglePatternWithoutShape(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            var copyViewModel = this.DuplicateSinglePattern(singlePatternDataViewModel, true);
            if (copyViewModel == null)
            {
                return null;
            }

            foreach (var pendingForm in copyViewModel.SinglePattern.PendingForms.ToList())
            {
                copyViewModel.SinglePattern.DetachPendingForm(pendingForm);
            }

            return copyViewModel;
        }

        /// <summary>
        /// With a request the user confirms first, with the text the list's delete shows. The
        /// pattern's views are closed before order management removes it.
        /// </summary>
        public void RemoveSinglePattern(ISinglePatternDataViewModel singlePatternDataViewModel, bool withRequest)
        {
            if (withRequest)
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine(TranslationManager.Translation["SinglePatterns_Remove_MessageText"].ToString());
                stringBuilder.AppendLine(TranslationManager.Translation["SinglePattern_Remove_ActionCannotBeUndone"].ToString());
                stringBuilder.Append("- " + singlePatternDataViewModel.DisplayName);
                if (PhxMessageBox.Show(stringBuilder.ToString(), TranslationManager.Translation["SinglePatternControl_DeleteSinglePatterns"].ToString(), MessageBoxButton.YesNo, MessageBoxImage.Information) != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            var singlePattern = singlePatternDataViewModel.SinglePattern;
            var viewManager = this.ApplicationService.ViewManagerService;
            if (viewManager != null)
            {
                if (singlePattern.IsDesignStateExisting)
                {
                    viewManager.CloseAllActiveViews(singlePattern.DesignState);
                }

                if (singlePattern.ExpandedState != null)
                {
                    viewManager.CloseAllActiveViews(singlePattern.ExpandedState);
                }

                if (singlePattern.TechnicState != null)
                {
                    viewManager.CloseAllActiveViews(singlePattern.TechnicState);
                }

                viewManager.CloseSpecificSintralView(singlePattern);
            }

            DependencyInjectionFactory.GetInstance<IOrderManagement>().RemoveSinglePattern(singlePattern);
        }

        /// <summary>
        /// Closes the technic views and gives up the technic state with its saved files.
        /// </summary>
        public void RemoveTechnicState(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            var technicState = singlePatternDataViewModel.SinglePattern.TechnicState;
            if (technicState != null)
            {
                this.ApplicationService.ViewManagerService?.CloseAllActiveViews(technicState);
            }

            singlePatternDataViewModel.SinglePattern.UnloadTechnicState();
        }

        public void RemoveAllTechnicStates(IOrderDataViewModel orderDataViewModel)
        {
            foreach (var singlePatternDataViewModel in orderDataViewModel.SinglePatternCollection.Where(m => m.HasTechnicState).ToList())
            {
                this.RemoveTechnicState(singlePatternDataViewModel);
            }
        }

        public void RemoveAllTechnicStatesInGroup(IEnumerable<IOrderDataViewModel> orders, Key16 groupKey)
        {
            foreach (var singlePatternDataViewModel in orders.SelectMany(m => m.SinglePatternCollection).Where(m => m.GroupKey == groupKey && m.HasTechnicState).ToList())
            {
                this.RemoveTechnicState(singlePatternDataViewModel);
            }
        }

        /// <summary>
        /// No caller; no code names the flags meant.
        /// </summary>
        public void RemoveAllRasterformShapeFlags(ISinglePatternData singlePattern)
        {
            throw new NotSupportedException("RemoveAllRasterformShapeFlags: no caller shows which flags it removes.");
        }

        /// <summary>
        /// The generated name, else the pattern's own name made machine compatible.
        /// </summary>
        public string PrepareSintralName(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            return this.GenerateSintralName(singlePatternDataViewModel, true) ?? singlePatternDataViewModel.SinglePattern.Name.MakeMachineCompatibleFilename(true);
        }

        /// <summary>
        /// Packs each pattern's machine program (Sintral, jacquard and setup files) into a zip named
        /// by GetMachineDataExportName in the folder; without a folder the user picks one.
        /// </summary>
        public bool ExtractAndSaveMachinePrograms(IList<ISinglePatternDataViewModel> singlePatternDataViewModels, string folder = "")
        {
            if (string.IsNullOrEmpty(folder))
            {
                var folderBrowserDialog = DependencyInjectionFactory.GetInstance<IFolderBrowserDialog>();
                folderBrowserDialog.CanMultiSelect = false;
                folderBrowserDialog.RootFolder = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetLastSequenceOutputFolder();
                var window = Application.Current?.MainWindow;
                var windowHandle = window is null ? nint.Zero : new System.Windows.Interop.WindowInteropHelper(window).Handle;
                if (folderBrowserDialog.ShowDialog(windowHandle) == DialogExitState.Cancel || string.IsNullOrEmpty(folderBrowserDialog.SelectedFolder))
                {
                    return false;
                }

                folder = folderBrowserDialog.SelectedFolder;
            }

            if (!folder.EndsWith(@"\") && !folder.EndsWith("/"))
            {
                folder += @"\";
            }

            var extract = DependencyInjectionFactory.GetInstance<ISintralExtract>();
            var isOk = true;
            foreach (var singlePatternDataViewModel in singlePatternDataViewModels)
            {
                var fileName = this.GetMachineDataExportName(singlePatternDataViewModel, true);
                if (fileName == null || !extract.ExtractMcFile(singlePatternDataViewModel.SinglePattern, folder + fileName).Any())
                {
                    isOk = false;
                }
            }

            return isOk;
        }

        /// <summary>
        /// Attaches the shape to the pattern as a pending form, at the given left bottom location
        /// with the pattern's start when one is given. A shape is placed once per pattern, only on
        /// a pattern of its knitting technology and only where the pattern holds no rasterform
        /// data. Inserting the start rows (doInsertRowsOfStart) and resizing the pattern to the
        /// shape rest on the shape positioning dialogs, which no file here offers to this service.
        /// </summary>
        public AddSingleShapeToSinglePatternResult AddSingleShapeToSinglePattern(ISingleShapeDataViewModel singleShapeDataViewModel, ISinglePatternDataViewModel singlePatternDataViewModel, bool isSilent = false, bool doInsertRowsOfStart = true, Position<int>? leftBottomFormLocation = null)
        {
            var singlePattern = singlePatternDataViewModel.SinglePattern;
            var singleShape = singleShapeDataViewModel.SingleShape;

            if (singlePattern.PendingForms.Any(m => m.SingleShapeKey == singleShape.Key))
            {
                return AddSingleShapeToSinglePatternResult.OnlyOnce;
            }

            if (singleShape.TableItemFabricPiece != null && singleShape.TableItemFabricPiece.KnittingTechnology != singlePattern.KnittingTechnology)
            {
                return AddSingleShapeToSinglePatternResult.DifferentKnittingTechnology;
            }

            if (!singlePattern.CheckSingleShapeCanBeAdded())
            {
                return AddSingleShapeToSinglePatternResult.FailedBecauseRasterForm;
            }

            var pendingForm = leftBottomFormLocation is { } location
                ? singlePattern.AttachFormForPending(singleShape.Key, location.X, location.Y, StartDataSource.SinglePattern, singlePattern.StartData)
                : singlePattern.AttachFormForPending(singleShape.Key);

            return pendingForm == null ? AddSingleShapeToSinglePatternResult.Internal : AddSingleShapeToSinglePatternResult.Success;
        }

        public void RemoveSingleShapeFromSinglePattern(IPendingFormDataViewModel pendingFormViewModel)
        {
            var pendingForm = pendingFormViewModel.PendingFormData;
            pendingForm.SinglePattern.DetachPendingForm(pendingForm);
        }

        public void RemoveSingleShapeFromAllSinglePatterns(IPatternCollectionViewModel patternCollectionViewModel, ISingleShapeDataViewModel singleShapeDataViewModel)
        {
            var singleShapeKey = singleShapeDataViewModel.SingleShape.Key;
            foreach (var singlePatternDataViewModel in patternCollectionViewModel.AllSinglePatternCollection.ToList())
            {
                var singlePattern = singlePatternDataViewModel.SinglePattern;
                foreach (var pendingForm in singlePattern.PendingForms.Where(m => m.SingleShapeKey == singleShapeKey).ToList())
                {
                    singlePattern.DetachPendingForm(pendingForm);
                }
            }
        }

        /// <summary>
        /// Patterns whose data uses one of the colour parameters get their technic state and knit
        /// program marked out of date (as the parameter tables do on a change).
        /// </summary>
        public void CheckColorParameterDependencies(IPatternCollectionViewModel patternCollectionViewModel, IEnumerable<Key16> keys)
        {
            MarkOutOfDateWhereUsed(patternCollectionViewModel.AllSinglePatternCollection.Select(m => m.SinglePattern), TableKind.ColorParameter, keys.ToList());
        }

        /// <summary>
        /// The order's patterns that use one of the yarn carriers get their technic state and knit
        /// program marked out of date.
        /// </summary>
        public void CheckYcDependencies(ITableYcViewModel ycTable, IEnumerable<Key16> ycKeys)
        {
            MarkOutOfDateWhereUsed(ycTable.OrderDataViewModel.OrderData.SinglePatterns, TableKind.Yc, ycKeys.ToList());
        }

        /// <summary>
        /// No caller; no code shows how a track key leads to the carriers of the order.
        /// </summary>
        public void CheckYcTrackDependencies(ITableYcTrackViewModel tableYcTrackViewModel, ITableYcViewModel ycTable, IEnumerable<Key16> keys)
        {
            throw new NotSupportedException("CheckYcTrackDependencies: no caller shows how tracks map to carriers.");
        }

        private static void MarkOutOfDateWhereUsed(IEnumerable<ISinglePatternData> singlePatterns, TableKind tableKind, IList<Key16> keys)
        {
            foreach (var singlePattern in singlePatterns)
            {
                if (!keys.Any(key => singlePattern.UsedInformation.IsTableKeyUsed(tableKind, key)))
                {
                    continue;
                }

                if (singlePattern.TechnicState != null)
                {
                    singlePattern.TechnicState.IsOutOfDate = true;
                }

                singlePattern.KnitProgram.IsKnitProgramOutOfDate = true;
            }
        }

        public void ExportMachineData(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            this.ExtractAndSaveMachinePrograms(new List<ISinglePatternDataViewModel> { singlePatternDataViewModel });
        }

        /// <summary>
        /// Loads a setup file the user picks and imports all its tables into the pattern.
        /// </summary>
        public void ImportSetup(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            var fileDialog = new CommonOpenFileDialog
            {
                EnsureFileExists = true,
                EnsurePathExists = true,
                Multiselect = false,
            };
            fileDialog.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation["ImportSetup"].ToString(), ".setx"));
            if (fileDialog.ShowDialog() != CommonFileDialogResult.Ok)
            {
                return;
            }

            var singlePattern = singlePatternDataViewModel.SinglePattern;
            var setupFile = DependencyInjectionFactory.GetInstance<IImportSetup>().LoadSetup(fileDialog.FileName, singlePattern.Order.PatternCollection, out var result);
            if (result != ImportSetupResult.Success || setupFile == null)
            {
                return;
            }

            setupFile.Import(setupFile.ExistingTableKinds, new[] { singlePattern });
        }

        /// <summary>
        /// The jacquard file opens in a program instance of its own (the program opens ".jac" files).
        /// </summary>
        public void OpenJacquard(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            ProcessStarter.StartPhxApp("\"" + this.GetProgramFilePath(singlePatternDataViewModel, singlePatternDataViewModel.SinglePattern.KnitProgram.JacquardFileName) + "\"");
        }

        public void OpenSetup(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            ProcessStarter.StartSetupEditor2AppAsync(this.GetProgramFilePath(singlePatternDataViewModel, singlePatternDataViewModel.SinglePattern.KnitProgram.SetupFileName), string.Empty);
        }

        /// <summary>
        /// The Sintral program opens in the syntax editor view.
        /// </summary>
        public void OpenSintral(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            this.ApplicationService.ViewManagerService?.OpenView(new OpenSyntaxEditorViewParameter { SinglePatternData = singlePatternDataViewModel.SinglePattern });
        }

        public void OpenWkt(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            ProcessStarter.StartNotepad("\"" + this.GetProgramFilePath(singlePatternDataViewModel, singlePatternDataViewModel.SinglePattern.KnitProgram.WktFileName) + "\"");
        }

        private string GetProgramFilePath(ISinglePatternDataViewModel singlePatternDataViewModel, string fileName)
            => singlePatternDataViewModel.SinglePattern.PatternProject.WorkingDirectory + fileName;

        /// <summary>
        /// Deletes the knit program of every pattern of the order that has one and closes its
        /// Sintral view (as the pattern's own remove command does).
        /// </summary>
        public void RemoveAllSintralFiles(IOrderDataViewModel orderDataViewModel)
        {
            RemoveSintralFiles(orderDataViewModel.SinglePatternCollection.ToList());
        }

        public void RemoveAllSintralFilesInGroup(IEnumerable<IOrderDataViewModel> orders, Key16 groupKey)
        {
            RemoveSintralFiles(orders.SelectMany(m => m.SinglePatternCollection).Where(m => m.GroupKey == groupKey).ToList());
        }

        private void RemoveSintralFiles(IList<ISinglePatternDataViewModel> singlePatternDataViewModels)
        {
            foreach (var singlePatternDataViewModel in singlePatternDataViewModels)
            {
                if (!singlePatternDataViewModel.SinglePattern.KnitProgram.IsSintralFileExist)
                {
                    continue;
                }

                singlePatternDataViewModel.SinglePattern.KnitProgram.DeleteKnitProgram();
                this.ApplicationService.ViewManagerService?.CloseSpecificSintralView(singlePatternDataViewModel.SinglePattern);
            }
        }

        /// <summary>
        /// The machine selection dialog edits a copy of the project's machine; on OK a machine the
        /// project can change to is exchanged in. Returns whether the machine was exchanged.
        /// </summary>
        public bool OpenChangeMachineDialog(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            var patternCollection = patternProjectDataViewModel.PatternProjectData.PatternCollection;
            var machineData = DependencyInjectionFactory.GetInstance<IMachineData>();
            machineData.Init(patternCollection.MachineData);

            var dialog = DependencyInjectionFactory.GetInstance<IMachineSelectionDialog>();
            dialog.Init(patternProjectDataViewModel, machineData, true);
            dialog.DoModal(Application.Current?.MainWindow, false);

            var isChanged = false;
            if (dialog.ExitState == DialogExitState.OK && dialog.MachineData != null &&
                DependencyInjectionFactory.GetInstance<IMachineDataDependencies>().CanChangeToMc(patternProjectDataViewModel.PatternProjectData, dialog.MachineData))
            {
                this.ExchangeMachine(patternCollection, dialog.MachineData, dialog.IsReloadFloatAndLockConfigData);
                isChanged = true;
            }

            dialog.Cleanup();
            return isChanged;
        }

        /// <summary>
        /// When the gauge changes the user is asked whether the stitch length values are kept (the
        /// question the gauge selection asks); the open views follow the new machine.
        /// </summary>
        public void ExchangeMachine(IPatternCollection patternCollection, IMachineData newMachineData, bool isReloadFloatAndLockConfigData)
        {
            var keepStitchLengthValues = false;
            if (patternCollection.MachineData.Attrib.Gauges.GaugeId != newMachineData.Attrib.Gauges.GaugeId)
            {
                keepStitchLengthValues = PhxMessageBox.Show(TranslationManager.Translation["MessageBox_McGaugeChanged_TextChangeStitchLength"].ToString(), TranslationManager.Translation["MessageBox_McGaugeChanged_TitleChangeStitchLength"].ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
            }

            DependencyInjectionFactory.GetInstance<IMachineDataDependencies>().ExchangeMachine(patternCollection, newMachineData, isReloadFloatAndLockConfigData, keepStitchLengthValues);
            this.ApplicationService.ViewManagerService?.UpdateViewsAfterMachineChange();
        }

        /// <summary>
        /// The machine program zip's name, as the Sintral check names its files: machine type,
        /// then order and pattern ("M.A_P.zip") when the collection works with orders, else the
        /// pattern ("M.P.zip"). Null when the pattern's name gives no file name.
        /// </summary>
        public string? GetMachineDataExportName(ISinglePatternDataViewModel singlePatternDataViewModel, bool isSilent)
        {
            var singlePattern = singlePatternDataViewModel.SinglePattern;
            var patternName = singlePattern.Name.MakeMachineCompatibleFilename(false);
            if (string.IsNullOrEmpty(patternName))
            {
                return null;
            }

            var machineTypeName = singlePattern.Order.PatternCollection.MachineData.Attrib.Sintral.TypeNameSintral;
            if (singlePattern.Order.PatternCollection.IsWorkingWithOrders)
            {
                return $"{machineTypeName}.{singlePattern.Order.Name.MakeMachineCompatibleFilename(false)}_{patternName}.zip";
            }

            return $"{machineTypeName}.{patternName}.zip";
        }

        /// <summary>
        /// The pattern data's name after the Sintral name settings; null when the settings give none.
        /// </summary>
        public string? GenerateSintralName(ISinglePatternDataViewModel singlePatternDataViewModel, bool isSilent)
        {
            var name = singlePatternDataViewModel.SinglePattern.GenerateSintralName();
            return string.IsNullOrEmpty(name) ? null : name;
        }

        public IExpandedStateData? GetExpandedState(ISinglePatternData singlePatternData)
        {
            return singlePatternData.ExpandedState;
        }
    }
}
