/*
 * Builds the knitting-element filter panel for a raster view, which holds region filter items, a
 * row-range-mark selection and toggle commands, and writes them into the shared filter option
 * model reached through the parent view options. The constructor reads the module state data and
 * creates region items from the supported region kinds. It then subscribes to the filter model,
 * the selection view model and the state data, but stops early if the state data is not
 * IModuleStateData. Selection changes push keys into the filter model and rebuild the displayed
 * mark list. Region toggles switch the filter on and ask the parent to refresh the raster image
 * filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.ViewModelFactory.Option.ViewOption.Common;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.ViewModels.Options.FilterOptionsForKnittingElement.RowRangeMarkSelection;
using Phx.Extensions;
using ModuleRegionKind = Phx.Components.Data.PatternData.KnittingElements.ModuleRegionKind;

namespace Phx.Components.UI.RasterViews.ViewModels.Options.FilterOptionsForKnittingElement
{
    public class FilterOptionsForKnittingElementViewModel : BindingBase, ICleanup
    {
        /// <summary>
        /// Display items rebuilt from the filter model's RowRangeMarks after each selection change;
        /// callers only ever get a copy through FilteredRowRangeMarks.
        /// </summary>
        private readonly List<RowRangeMarkFilterItem> filteredRowRangeMarks = new List<RowRangeMarkFilterItem>();

        private RowRangeMarkSelectionViewModel rowRangeMarkSelectionViewModel;

        public FilterOptionsForKnittingElementViewModel(KnittingElementViewOptionsViewModel parentElementViewModel)
        {
            this.KnittingElementViewOptionsViewModel = parentElementViewModel;
            // A state that is not IModuleStateData leaves this null, and the early return then
            // skips region items, all subscriptions and all three commands, which stay null.
            this.ModuleStateData = this.KnittingElementViewOptionsViewModel.RasterViewViewModel.StateData as IModuleStateData;
            if (this.ModuleStateData == null)
            {
                return;
            }

            // Must run before CreateRegionItems, which reads SupportedKnittingElementRegionKinds
            // from the same model.
            this.VmfKnittingElementFilterOptionViewModel.InitSupportedKnittingElementTypes(this.ModuleStateData);
            this.RegionFilterItems = this.CreateRegionItems();

            VmfKnittingElementFilterOptionViewModel.Changed += this.OnVmfKnittingElementFilterOptionViewModelChanged;

            // Gathers the distinct mark keys over all rows; the mark section is visible only if at
            // least one row carries a mark, and this is fixed at construction.
            var rowRangeMarkKeys = new HashSet<Key16>();
            this.ModuleStateData.Rows.ForEach(rowData =>
            {
                rowData.GetOrDefault<IControlDataRowRangeMarks>(ControlDataKind.RowRangeMarks).Keys.ForEach(key16 => { rowRangeMarkKeys.Add(key16); });
            });
            this.IsVisibleRowRangMark = rowRangeMarkKeys.Any();

            // Changed is wired before ModuleData is assigned, so a Changed raised during that
            // assignment is already handled.
            rowRangeMarkSelectionViewModel = new RowRangeMarkSelectionViewModel();
            rowRangeMarkSelectionViewModel.Changed += this.OnRowRangeMarkSelectionChanged;
            rowRangeMarkSelectionViewModel.ModuleData = this.ModuleStateData.Module;

            this.ModuleStateData.Changed += this.OnModuleStateChanged;

            this.RowRangeMarkCommand = new ActionRibbonCommand(this.OnRowRangeMarkCommandExecute);

            this.DesignRowCommand = new ActionRibbonCommand(this.OnDesignRowCommandExecute,
                o => true /* this.ModuleStateData.Module.ModuleType != ModuleTypes.Hosiery (other version) */,
                true);

            this.TechnicRowCommand = new ActionRibbonCommand(this.OnTechnicRowCommandExecute);
        }

        public ActionRibbonCommand DesignRowCommand { get; }

        public RowRangeMarkFilterItem[] FilteredRowRangeMarks => this.filteredRowRangeMarks.ToArray();

        /// <summary>
        /// Turning the row-range-mark filter on also switches the overall filter on, while turning
        /// it off leaves IsFilterActive as it was; a notification is raised only when the model's
        /// value actually changes.
        /// </summary>
        public bool IsRowRangeMarkFilterActive
        {
            get => VmfKnittingElementFilterOptionViewModel.IsRowRangeMarkFilterActive;
            set
            {
                if (IsRowRangeMarkFilterActive != value)
                {
                    if (value)
                    {
                        VmfKnittingElementFilterOptionViewModel.IsFilterActive = true;
                    }                   
                    if (VmfKnittingElementFilterOptionViewModel.IsRowRangeMarkFilterActive != value)
                    {
                        VmfKnittingElementFilterOptionViewModel.IsRowRangeMarkFilterActive = value;
                        this.OnAutoPropertyChanged();
                    }
                }
            }
        }

        /// <summary>
        /// True when any row has at least one row range mark; a null ModuleStateData yields false
        /// through the == true comparison. Unlike IsVisibleRowRangMark, this is re-evaluated on
        /// each read.
        /// </summary>
        public bool IsRowRangeMarkFilterEnabled => this.ModuleStateData?.Rows.Any(d => d.GetOrDefault<IControlDataRowRangeMarks>(ControlDataKind.RowRangeMarks).Count() > 0) == true;

        public bool IsVisibleRowRangMark { get; }

        public IModuleStateData ModuleStateData { get; }

        [NotNull]
        public KnittingElementViewOptionsViewModel KnittingElementViewOptionsViewModel { get; }

        public IList<RegionFilterItem> RegionFilterItems { get; }

        public ActionRibbonCommand RowRangeMarkCommand { get; }
        public RowRangeMarkSelectionViewModel RowRangeMarkSelectionViewModel
        {
            get
            {
                // Creates and wires a selection view model only when none exists and a module is
                // available; otherwise returns what is stored, which may be null.
                if (this.rowRangeMarkSelectionViewModel == null)
                {
                    if (this.ModuleStateData?.Module != null)
                    {
                        this.rowRangeMarkSelectionViewModel = new RowRangeMarkSelectionViewModel();
                        this.rowRangeMarkSelectionViewModel.Changed += this.OnRowRangeMarkSelectionChanged;
                        this.rowRangeMarkSelectionViewModel.ModuleData = this.ModuleStateData.Module;
                    }
                }
                
                return this.rowRangeMarkSelectionViewModel;
            }
        }

        public ActionRibbonCommand TechnicRowCommand { get; }

        public IVmfKnittingElementFilterOptionViewModel VmfKnittingElementFilterOptionViewModel => this.KnittingElementViewOptionsViewModel.VmfRasterViewBaseOptionsViewModel.VmfKnittingElementFilterOptionViewModel;

        public void Cleanup()
        {
            if (this.rowRangeMarkSelectionViewModel != null)
            {
                this.rowRangeMarkSelectionViewModel.Changed -= this.OnRowRangeMarkSelectionChanged;
            }
            // ModuleStateData and RegionFilterItems are null when the constructor returned early.
            if (this.ModuleStateData == null)
            {
                return;
            }

            // Detaches each handler attached in the constructor and in CreateRegionItems, then
            // empties the region list.
            VmfKnittingElementFilterOptionViewModel.Changed -= this.OnVmfKnittingElementFilterOptionViewModelChanged;
            this.ModuleStateData.Changed -= this.OnModuleStateChanged;
            RegionFilterItems.ForEach(d => d.ActiveChanged -= this.RegionItemOnActiveChanged);
            this.RegionFilterItems.Clear();
        }

        /// <summary>
        /// Takes the selected mark of each group and skips groups whose selection is Key16.Empty;
        /// for example, groups selecting K1, Empty and K2 give [K1, K2]. Without a selection view
        /// model the result is an empty array.
        /// </summary>
        public Key16[] GetCurrentRowRangeKeys()
        {
            if (this.rowRangeMarkSelectionViewModel != null)
            {
                return this.rowRangeMarkSelectionViewModel.RowRangeMarkGroups
                    .Where(itm => !itm.SelectedRowRangeMark.Equals(Key16.Empty))
                    .Select(group => group.SelectedRowRangeMark)
                    .Where(key16 => !key16.Equals(Key16.Empty))
                    .ToArray();
            }

            return new Key16[0];
        }

        /// <summary>
        /// Requires a non-null ModuleStateData. A region kind newly present is enabled and
        /// activated, an already enabled one keeps its active state, and a missing one is
        /// deactivated and disabled. For example, state regions {A} with item A disabled and item B
        /// active leave A enabled and active, and B inactive and disabled.
        /// </summary>
        public void UpdateRegionFilterItems()
        {
            var finishedModuleRegionKinds = this.ModuleStateData.Regions.Select(d => d.RegionKind).ToList();
            foreach (var regionItem in this.RegionFilterItems)
            {
                if (finishedModuleRegionKinds.Any(d => d == regionItem.RegionKind))
                {
                    if (!regionItem.IsEnabled)
                    {
                        regionItem.IsEnabled = true;
                        regionItem.IsActive = true;
                    }
                }
                else
                {
                    regionItem.IsActive = false;
                    regionItem.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// One item per supported region kind, enabled only where the module state has a region of
        /// that kind; a null kind list gives an empty list.
        /// </summary>
        private List<RegionFilterItem> CreateRegionItems()
        {
            var regionItems = new List<RegionFilterItem>();
            if (VmfKnittingElementFilterOptionViewModel.SupportedKnittingElementRegionKinds != null)
            {
                foreach (var regionKind in VmfKnittingElementFilterOptionViewModel.SupportedKnittingElementRegionKinds)
                {
                    var regionItem = new RegionFilterItem(regionKind);
                    regionItem.ActiveChanged += RegionItemOnActiveChanged;


                    // Active starts equal to Enabled and is set without firing ActiveChanged, so
                    // building the list triggers no per-item filter refresh.
                    regionItem.IsEnabled = this.ModuleStateData.Regions.Any(d => d.RegionKind == regionKind);

                    // immediately set Active after Enabled
                    regionItem.SetActiveWithoutFireEvent(regionItem.IsEnabled);


                    regionItems.Add(regionItem);
                }
            }

            return regionItems;
        }

        private void OnDesignRowCommandExecute()
        {
            VmfKnittingElementFilterOptionViewModel.ShowDesignRows = !VmfKnittingElementFilterOptionViewModel.ShowDesignRows;
        }

        private void OnModuleStateChanged(object sender, EventArgs<StateDataChangedMessage> e)
        {
            if (false /* e.Argument.Kind.HasFlag(StateDataChangedMessage.ChangeKind.UndoPerform) || e.Argument.Kind.HasFlag(StateDataChangedMessage.ChangeKind.RedoPerform) (other version) */)
            {
                UpdateRegionFilterItems();
            }
        }

        private void OnRowRangeMarkCommandExecute()
        {
            // Goes through the property so that its rules for switching on the overall filter and
            // for notification apply.
            this.IsRowRangeMarkFilterActive = !this.IsRowRangeMarkFilterActive;
        }
        private void OnRowRangeMarkSelectionChanged(object sender, EventArgs args)
        {
            // Pushes the currently selected keys into the filter model first, so the rebuilt list
            // reflects the new selection.
            if (this.rowRangeMarkSelectionViewModel != null)
            {
                VmfKnittingElementFilterOptionViewModel.RowRangeMarks = this.GetCurrentRowRangeKeys();
            }
            this.UpdateListOfFilteredRowRangeMarks();
        }
        private void OnTechnicRowCommandExecute()
        {
            VmfKnittingElementFilterOptionViewModel.ShowTechnicRows = !VmfKnittingElementFilterOptionViewModel.ShowTechnicRows;
        }

        private void OnVmfKnittingElementFilterOptionViewModelChanged(object sender, EventArgs<KnittingElementFilterOptionProperties> e)
        {
            switch (e.Argument)
            {
                // case KnittingElementFilterOptionProperties.RowRangeMarkFilterIsActive: (other version)
                    // this.OnPropertyChanged(() => IsRowRangeMarkFilterActive);
                    // break;
            }
        }
        private void RegionItemOnActiveChanged()
        {
            if (this.RegionFilterItems != null)
            {
                // Any active region switches the overall filter on, and deactivating every region
                // does not switch it off; the raster image filter is refreshed in both cases.
                if (RegionFilterItems.Where(d => d.IsActive).Select(d => d.RegionKind).ToArray().Any())
                {
                    VmfKnittingElementFilterOptionViewModel.IsFilterActive = true;
                }

                KnittingElementViewOptionsViewModel.UpdateRasterImageKnittingElementFilter();
            }
        }

        private void UpdateListOfFilteredRowRangeMarks()
        {
            // A null RowRangeMarks leaves the list and its notifications untouched. Otherwise each
            // key is paired with the module's TableRowRangeMark, and both displayed properties are
            // re-announced.
            if (VmfKnittingElementFilterOptionViewModel.RowRangeMarks != null)
            {
                filteredRowRangeMarks.Clear();
                VmfKnittingElementFilterOptionViewModel.RowRangeMarks.ForEach(key16 =>
                {
                    this.filteredRowRangeMarks.Add(new RowRangeMarkFilterItem(key16, this.ModuleStateData.Module.TableRowRangeMark));
                });

                this.OnPropertyChanged(() => IsVisibleRowRangMark);
                this.OnPropertyChanged(() => FilteredRowRangeMarks);
            }
        }
    }
}
