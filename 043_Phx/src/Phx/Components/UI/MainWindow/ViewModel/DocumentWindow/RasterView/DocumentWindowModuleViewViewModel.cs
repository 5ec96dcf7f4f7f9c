/*
 * View model for a document window that edits one module in the raster view, working on a local
 * in-edit-mode copy of that module. The constructor copies the filter options from the open
 * parameter into the view options, creates the raster view model, builds the properties view model
 * and subscribes to change events of the module and its metadata. Those events recompute whether
 * Apply can run, by comparing the edit-mode copy with the module collection, and rerun the element
 * check while the check lock is active. On close, CanCloseInstance either applies the changes
 * through IKeEditorCloseApply or removes the edit-mode copy. If nothing was applied, the raster
 * view colours and settings are copied to the module region host. SetActiveAndCreateContent and
 * SetInactiveAndCleanContent create and release the raster view model on demand.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView.Interfaces;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.VmControls.KnittingElement.KnittingElementProperties;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using static Phx.Components.ViewModelFactory.ViewModel;
namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView
{
    /// <summary>
    /// Version of DocumentWindowModuleViewViewModel to work with modules.
    /// </summary>
    public class DocumentWindowModuleViewViewModel :
        DocumentWindowCaMaKeViewViewModelBase<IModuleViewModelBase>, IDocumentWindowModuleViewViewModel,
        IDocumentWindowGrouping
    {
        /// <summary>
        /// Backing field for IsModuleSymbolsControlExpanded; the constructor loads it from
        /// InterProcessData and OnOnWindowsClosing writes it back.
        /// </summary>
        private bool isModuleSymbolsControlExpanded;

        /// <summary>
        /// Defaults to true; CheckKnittingElement uses the layer-aware check only when this and
        /// IsKwStructureModule are both true.
        /// </summary>
        private bool isKwCheckLayerConsistency = true;

        public DocumentWindowModuleViewViewModel(
            MainWindowViewModelBase mainWindowViewModel,
            OpenRasterViewKnittingElementParameter openRasterViewKnittingElementParameter,
            IModuleLocalTemporaryViewModel moduleLocalInEditModeViewModel,
            IVmfKnittingElementViewOptionsViewModel vmfRasterViewOptionsBaseViewModel)
            : base(
                mainWindowViewModel, DocumentWindowType.ModuleView, openRasterViewKnittingElementParameter.StateData,
                openRasterViewKnittingElementParameter.ModuleViewModelBase)
        {
            this.Icon16 = "KnittingElementBlue16";

            this.OpenViewParameter = openRasterViewKnittingElementParameter;

            this.VmfRasterViewOptionsBaseViewModel = vmfRasterViewOptionsBaseViewModel;
            this.InitialFloatingSize = this.VmfRasterViewOptionsBaseViewModel.InitialFloatingSize;

            this.ModuleLocalInEditModeViewModel = moduleLocalInEditModeViewModel;

            // Get the symbol positions filter options from the opened ke and apply them to the view (e.g. these options are set in generate control modifications window).
            // Note: It's also possible to apply other filtering options to the knitting element view.
            this.ApplyKnittingElementFilterOption(this.VmfRasterViewOptionsBaseViewModel, openRasterViewKnittingElementParameter.FilterOptions);

            // Both branches assign through ModuleViewViewModel, whose setter stores the view model
            // as DrawingViewViewModelBase and then initializes the symbols view model.
            if (this.ModuleLocalInEditModeViewModel.StateViewModel.IsStateKw && false /* other version: this.ModuleLocalInEditModeViewModel.ModuleType == ModuleTypes.Kw (no such module type here) */)
            {
                this.ModuleViewViewModel =
                    new
                        Phx.Components.UI.RasterViews.ViewModels.ModuleKwViewViewModel(
                            this.ModuleLocalInEditModeViewModel.StateViewModel, this.VmfRasterViewOptionsBaseViewModel);
            }
            else
            {
                this.ModuleViewViewModel =
                    new
                        Phx.Components.UI.RasterViews.ViewModels.ModuleViewViewModel(
                            this.ModuleLocalInEditModeViewModel.StateViewModel, this.VmfRasterViewOptionsBaseViewModel);
            }

            // Cleanup detaches this handler again.
            this.OnWindowsClosing += this.OnOnWindowsClosing;
            // Restores the expanded state of the symbols control that the last closed module
            // window stored in OnOnWindowsClosing.
            this.IsModuleSymbolsControlExpanded = this.InterProcessData.GetKeViewSymbolsControlExpanded();

            this.PropertiesViewModel =
                new ModulePropertiesViewModel(this.ModuleLocalInEditModeViewModel);

            // Both subscriptions are removed in Cleanup; while attached, the edit-mode view model
            // holds references to this window and calls into it.
            this.ModuleLocalInEditModeViewModel.MetaDataViewModel.Changed += this.MetaDataViewModel_Changed;
            this.ModuleLocalInEditModeViewModel.Changed += this.OnModuleChanged;
        }

        /// <summary>
        /// Only the four listed properties trigger work; any other ModuleDataProperties value falls
        /// through the switch with no effect.
        /// </summary>
        private void OnModuleChanged(object sender, EventArgs<ModuleDataProperties> e)
        {
            switch (e.Argument)
            {
                // ------------------------------------
                // Changes influencing notifications.
                // ------------------------------------
                case ModuleDataProperties.KnittingDirection:
                case ModuleDataProperties.NumberOfLayers:
                case ModuleDataProperties.StartColumn:
                case ModuleDataProperties.StartLayer:
                    this.UpdateCanExecuteApplyCommand(this.StateData);

                    if (this.IsKnittingElementCheckLockActive)
                    {
                        this.CheckKnittingElement();
                    }

                    break;
            }
        }

        /// <summary>
        /// Unlike OnModuleChanged, every metadata change triggers the refresh, whatever property
        /// the argument names.
        /// </summary>
        private void MetaDataViewModel_Changed(object sender, EventArgs<ModuleMetaDataProperties> e)
        {
            this.UpdateCanExecuteApplyCommand(this.StateData);

            if (this.IsKnittingElementCheckLockActive)
            {
                this.CheckKnittingElement();
            }
        }

        public ModulePropertiesViewModel PropertiesViewModel { get; }

        /// <summary>
        /// The apply command is offered only for modules that are not stand-alone.
        /// </summary>
        public bool CanShowApplyKeChangesCommand => !this.StateData.Module.IsStandAlone;

        /// <summary>
        /// The setter raises the change notification only when the value really changes.
        /// </summary>
        public bool IsKwCheckLayerConsistency
        {
            get => this.isKwCheckLayerConsistency;
            set
            {
                if (this.isKwCheckLayerConsistency == value)
                {
                    return;
                }

                this.isKwCheckLayerConsistency = value;
                this.OnAutoPropertyChanged();
            }
        }

        public bool IsKwStructureModule
        {
            get =>
                false /* other version: this.KnittingActionViewModelBase.ModuleData.ModuleType == ModuleTypes.Kw (no such module type here) */ &&
                this.KnittingActionViewModelBase.ModuleData.MetaData.FabricType == FabricType.Kw;
        }

        #region -> IsModuleSymbolsControlExpanded


        public bool IsModuleSymbolsControlExpanded
        {
            get => this.isModuleSymbolsControlExpanded;
            set
            {
                if (value == this.isModuleSymbolsControlExpanded)
                {
                    return;
                }

                this.isModuleSymbolsControlExpanded = value;
                this.OnAutoPropertyChanged();
            }
        }

        #endregion
        #region -> KeViewViewModel

        /// <summary>
        /// The view model for the knitting element view.
        /// </summary>
        [CanBeNull]
        public ModuleViewViewModel ModuleViewViewModel
        {
            // Yields null when DrawingViewViewModelBase holds nothing or another type, which is
            // why the callers use null-conditional access.
            get => this.DrawingViewViewModelBase as ModuleViewViewModel;
            set
            {
                // Each assignment, including the one in SetActiveAndCreateContent, initializes the
                // symbols view model again for the new drawing view.
                this.DrawingViewViewModelBase = value;
                this.InitKnittingElementSymbolsViewModel();
            }
        }

        #endregion

        private IModuleStateData ModuleStateData => this.StateData;

        public IVmfKnittingElementViewOptionsViewModel VmfRasterViewOptionsBaseViewModel { get; }

        public OpenRasterViewKnittingElementParameter OpenViewParameter { get; }

        public IModuleViewModelBase ModuleViewModelBase => this.KnittingActionViewModelBase;

        public IModuleLocalTemporaryViewModel ModuleLocalInEditModeViewModel { get; }

        /// <summary>
        /// Hides the base StateData with a module-typed view; the as-cast yields null when the base
        /// state data is not an IModuleStateData.
        /// </summary>
        public IModuleStateData StateData => base.StateData as IModuleStateData;

        #region -> IDocumentWindowModuleViewViewModel Members

        /// <summary>
        /// Reports false while no raster view model exists.
        /// </summary>
        public bool IsDetermineControlDataToDesignRow => this.ModuleViewViewModel?.IsDetermineControlDataToDesignRow ?? false;

        #endregion

        #region -> DocumentWindowViewModelBase Members

        public override void ShowNeedlePositionReferenceMark(Position<int> needlePosition)
        {
            base.ShowNeedlePositionReferenceMark(needlePosition);
            // After the base marks the needle position, the raster view also shows the knitting
            // element tile at that same position.
            this.ShowKnittingElementTile(needlePosition);
        }

        public override void Cleanup()
        {
            // Detaches all three handlers attached in the constructor and cleans up the properties
            // view model once the base cleanup has run.
            base.Cleanup();

            this.ModuleLocalInEditModeViewModel.MetaDataViewModel.Changed -= this.MetaDataViewModel_Changed;
            this.ModuleLocalInEditModeViewModel.Changed -= this.OnModuleChanged;
            this.PropertiesViewModel.Cleanup();

            this.OnWindowsClosing -= this.OnOnWindowsClosing;
        }

        public override void OnActivated()
        {
            // The status view marks this module's data active on every activation; OnClosed marks
            // it inactive again.
            this.MainWindowViewModel.PatternProjectDataViewModel.StatusViewModel.SetKnittingElementActive(this.ModuleLocalInEditModeViewModel.ModuleData);

            // The offset handling runs only on the first activation, because IsInitialActivation
            // is set to true right away.
            if (!this.IsInitialActivation)
            {
                this.IsInitialActivation = true;

                if (this.OpenViewParameter.Offset.HasValue)
                {
                    // The offset coordinates are truncated toward zero by the int casts, e.g. an
                    // offset of (12.7, -3.2) gives needle position (12, -3).
                    var needlePosition = new Position<int>(
                        (int)this.OpenViewParameter.Offset.Value.X,
                        (int)this.OpenViewParameter.Offset.Value.Y);

                    // Centering happens before the mark is shown; the overridden
                    // ShowNeedlePositionReferenceMark also shows the element tile at that
                    // position.
                    this.CenterView(needlePosition);
                    this.ShowNeedlePositionReferenceMark(needlePosition);
                }
            }

            base.OnActivated();
        }

        public override void OnClosed()
        {
            this.MainWindowViewModel.PatternProjectDataViewModel.StatusViewModel.SetKnittingElementInactive(this.ModuleLocalInEditModeViewModel.ModuleData);
            base.OnClosed();
        }

        public void ShowKnittingElementTile(Position<int> needlePosition)
        {
            this.ModuleViewViewModel?.ShowKnittingElementTile(needlePosition);
        }

        #region -> CanClose


        /// <summary>
        /// Handle clean up process on closing window.
        /// </summary>
        /// <returns></returns>
        protected override bool CanCloseInstance()
        {
            // Do not display when application is in clean-up mode
            if (false) // other version: this.MainWindowViewModel.MainWindowType == MainWindowType.FrameGeneratorMainWindow (no such window here)
            {
                return true;
            }

            // result stays true unless Apply reports false; isApplied records whether the
            // edit-mode copy was written back.
            var result = true;
            var moduleData = this.ModuleStateData.Module;
            var isApplied = false;

            // The edit-mode copy is looked up by the module's UnFlaggedKey; when nothing changed,
            // the else branch simply removes that copy.
            var moduleCompareResult = moduleData.PatternProject.ModuleCollectionInEditMode.CompareModuleInEditMode(moduleData.Key.UnFlaggedKey);

            if (moduleCompareResult.IsChanged)
            {
                var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
                // The transaction manager's active data contract is switched to the modules data
                // presenter for the apply and set back to the saved value afterwards.
                var prevActiveDataContract = transactionManager.ActiveDataContract;
                transactionManager.ActiveDataContract = this.StateData.FindModulesDataPresenter();

                // Clean-up with dialog to close changes
                var closeApply = DependencyInjectionFactory.GetInstance<IKeEditorCloseApply>();

                // Note: It is not necessary to wait for Generate and Check because the ke doesn't contain any symbols or controls at this time.
                if (!closeApply.Apply(moduleData, false, ApplyMode.CloseAndApply))
                {
                    // A false return from Apply makes CanCloseInstance return false, so the window
                    // stays open.
                    result = false;
                }
                else
                {
                    isApplied = true;
                }

                transactionManager.ActiveDataContract = prevActiveDataContract;
            }
            else
            {
                // Clean-up
                moduleData.PatternProject.ModuleCollectionInEditMode.RemoveModule(moduleData.Key.UnFlaggedKey);
            }

            // This runs both when nothing changed and when Apply returned false, so in those cases
            // the region host in the module collection receives this window's view settings.
            if (!isApplied)
            {
                // Post view settings to the module region host.
                var moduleRegionHost = moduleData.PatternProject.ModuleCollection.GetModuleRegionHost(moduleData.Key.UnFlaggedKey);
                // The copy happens only when a region host exists and its target settings object
                // is present; a null source settings object skips it.
                if (moduleRegionHost?.Module.StateData.ColorsAndSettingsForRasterViews != null)
                {
                    moduleData.StateData.ColorsAndSettingsForRasterViews?.CopyTo(moduleRegionHost.Module.StateData
                        .ColorsAndSettingsForRasterViews);
                }
            }

            return result;
        }

        #endregion
        #region -> CheckKnittingElement

        protected override void CheckKnittingElement()
        {
            var checker = DependencyInjectionFactory.GetInstance<IKECheck>();
            // The checker works on the module held in this window's state data.
            checker.Module = this.ModuleStateData.Module;

            // The layer-aware check is used only for a structure module with layer consistency
            // checking enabled; every other case uses the plain check.
            if (this.IsKwStructureModule && this.IsKwCheckLayerConsistency)
            {
                checker.CheckWithKwLayerInfo(true);
            }
            else
            {
                checker.Check(true);
            }
        }


        #endregion
        #region -> ApplyKeChanges

        protected override void OnApplyKeChangesCommandExecute()
        {
            var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            // Same swap and restore of the active data contract as in CanCloseInstance, but with
            // EditAndContinue; the result of Apply is not used here.
            var prevActiveDataContract = transactionManager.ActiveDataContract;
            transactionManager.ActiveDataContract = this.StateData.FindModulesDataPresenter();

            // Note: It is not necessary to wait for Generate and Check because the ke doesn't contain any symbols or controls at this time.
            DependencyInjectionFactory.GetInstance<IKeEditorCloseApply>().Apply(this.ModuleStateData.Module, false, ApplyMode.EditAndContinue);

            transactionManager.ActiveDataContract = prevActiveDataContract;

            // Hands the state data's current watermark to the modified handler once the apply has
            // run.
            this.DocumentIsModifedHandler.UpdateStartupWatermark(this.StateData.Watermark);

            // Update apply buttons.
            this.UpdateCanExecuteApplyCommand(this.ModuleStateData);
        }

        #endregion
        #region -> OnApplyKeChangesHandler

        protected override void UpdateCanExecuteApplyCommand(IStateDataBase stateDataBase)
        {
            // Apply stays disabled for any state data that is not module state data, and for a
            // module whose edit-mode copy matches the collection.
            var canApply = false;

            if (stateDataBase is IModuleStateData moduleStateData)
            {
                var module = moduleStateData.Module;
                canApply = module.PatternProject.ModuleCollectionInEditMode.CompareModuleInEditMode(module.Key.UnFlaggedKey).IsChanged;
            }

            this.CanExecuteApplyCommand = canApply;
        }

        #endregion

        #region -> IDocumentWindowViewModelBase Members

        /// <summary>
        /// Only set loaded flag. Data is not needed to set again in <see cref="DrawingViewViewModelBase"/> because the object was kept.
        /// Use lookless views.
        /// </summary>
        internal override void SetActiveAndCreateContent()
        {
            // Does nothing while the view is already initialized, so repeated calls do not rebuild
            // the view model.
            if (!this.IsViewInitialized)
            {
                // Without an edit-mode view model the view stays uninitialized and CanClose keeps
                // its previous value.
                if (this.ModuleLocalInEditModeViewModel == null)
                {
                    return;
                }

                // Here the choice between the two view model types depends only on IsStateKw.
                if (this.ModuleLocalInEditModeViewModel.StateViewModel.IsStateKw)
                {
                    this.ModuleViewViewModel =
                        new ModuleKwViewViewModel(this.ModuleLocalInEditModeViewModel.StateViewModel, this.VmfRasterViewOptionsBaseViewModel);
                }
                else
                {
                    this.ModuleViewViewModel =
                        new ModuleViewViewModel(this.ModuleLocalInEditModeViewModel.StateViewModel, this.VmfRasterViewOptionsBaseViewModel);
                }

                this.IsViewInitialized = true;
                // CanClose is true only while content exists; SetInactiveAndCleanContent sets it
                // back to false.
                this.CanClose = true;
            }
        }

        /// <summary>
        /// Only set loaded flag.
        /// </summary>
        internal override void SetInactiveAndCleanContent()
        {
            if (this.IsViewInitialized)
            {
                // The layout is saved before the flags are reset and the raster view model is
                // cleaned up.
                this.SaveLayout();

                this.IsViewInitialized = false;
                this.CanClose = false;

                // The cleaned view model stays assigned until the next SetActiveAndCreateContent
                // replaces it.
                this.ModuleViewViewModel?.Cleanup();
            }
        }

        /// <summary>
        /// Applies filter options to the symbol positions view model's filter options.
        /// </summary>
        /// <param name="optionViewModel"></param>
        /// <param name="knittingElementFilterOptions"></param>
        private void ApplyKnittingElementFilterOption(
            IVmfKnittingElementViewOptionsViewModel optionViewModel,
            KnittingElementFilterOptions knittingElementFilterOptions)
        {
            // If either argument is null, the view options keep their current filter settings.
            if (optionViewModel != null && knittingElementFilterOptions != null)
            {
                optionViewModel.VmfKnittingElementFilterOptionViewModel.IsFilterActive =
                    knittingElementFilterOptions.IsFilterActive;
                optionViewModel.VmfKnittingElementFilterOptionViewModel.IsRegionFilterActive =
                    knittingElementFilterOptions.IsRegionFilterActive;
                optionViewModel.VmfKnittingElementFilterOptionViewModel.IsRowRangeMarkFilterActive =
                    knittingElementFilterOptions.IsRowRangeMarkFilterActive;
                optionViewModel.VmfKnittingElementFilterOptionViewModel.ShowDesignRows =
                    knittingElementFilterOptions.ShowDesignRows;
                optionViewModel.VmfKnittingElementFilterOptionViewModel.ShowTechnicRows =
                    knittingElementFilterOptions.ShowTechnicRows;
                // ToArray gives the view options their own array of marks; a null RowRangeMarks
                // stays null.
                optionViewModel.VmfKnittingElementFilterOptionViewModel.RowRangeMarks =
                    knittingElementFilterOptions.RowRangeMarks?.ToArray();
            }
        }

        private void CloseRowRangeToolWindow()
        {
            // The tool window is found by comparing its table view model with the one the factory
            // returns for this module's row range mark table.
            var tableRowRangeMarkViewModel = Factory.GetTableRowRangeMarkViewModel(this.ModuleStateData.Module.TableRowRangeMark);

            var toolWindowRowRangeMarkViewModel =
                this.MainWindowViewModel.ToolWindowItems
                    .OfType<ToolWindowRowRangeMarkViewModel>()
                    .FirstOrDefault(itm => itm.ToolWindowContentViewModel.TableBaseViewModel == tableRowRangeMarkViewModel);

            if (toolWindowRowRangeMarkViewModel != null)
            {
                // If a matching tool window exists, it is closed, cleaned up and removed from the
                // main window's tool window list, in that order.
                toolWindowRowRangeMarkViewModel.IsOpen = false;
                toolWindowRowRangeMarkViewModel.Cleanup();
                this.MainWindowViewModel.ToolWindowItems.Remove(toolWindowRowRangeMarkViewModel);
            }
        }

        /// <summary>
        /// Saves the layouts and the expanded state of the symbols control before closing the row
        /// range tool window that belongs to this module.
        /// </summary>
        private void OnOnWindowsClosing(object sender, EventArgs e)
        {
            // Note: Use documents which are necessary in the OnOnWindowsClosing event.
            this.DocumentWindowViewModelBaseLayoutHelper.SetLastActiveLayout();
            this.DocumentWindowViewModelBaseLayoutHelper.SetLastContainerLayout();

            this.InterProcessData.SetKeViewSymbolsControlExpanded(this.IsModuleSymbolsControlExpanded);

            this.CloseRowRangeToolWindow();
        }

        #endregion

        #endregion
    }
}
