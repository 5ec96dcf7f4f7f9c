/*
 * Keeps a module view's raster image in step with its knitting-element view options and with a
 * separate filter option model. The constructor subscribes to the Changed events of both models.
 * Each view option change is forwarded to the shared base update, and each filter option change
 * rebuilds the image's state filter. LoadOptions pushes every option at once inside a
 * BeginInit/EndInit bracket, and Cleanup removes both subscriptions. The save, load and reset
 * commands hand the options, together with the current module type, to the default view settings.
 */
using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.ViewModels.Options.FilterOptionsForKnittingElement;
using Phx.Components.ViewModelFactory.Option.ViewOption.Common;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;

namespace Phx.Components.UI.RasterViews.ViewModels.Options
{
    public class KnittingElementViewOptionsViewModel : RasterViewOptionsViewModel<IVmfKnittingElementViewOptionsViewModel>
    {
        /// <summary>
        /// Stays null until FilterOptionsForKnittingElementViewModel is first read; the getter then
        /// creates it and keeps it.
        /// </summary>
        private FilterOptionsForKnittingElementViewModel filterOptionsForKnittingElementViewModel;

        public KnittingElementViewOptionsViewModel(ModuleViewViewModel moduleViewViewModel, IVmfKnittingElementViewOptionsViewModel vmfRasterViewBaseOptionsBaseViewModel)
            : base(moduleViewViewModel, vmfRasterViewBaseOptionsBaseViewModel)
        {
            // Both handlers stay attached until Cleanup detaches them. A view option change goes
            // to UpdateProperty, and a filter option change rebuilds the whole filter.
            VmfRasterViewBaseOptionsViewModel.Changed += OnRasterViewOptionChanged;
            VmfRasterViewBaseOptionsViewModel.VmfKnittingElementFilterOptionViewModel.Changed += OnKnittingElementFilterOptionPropertyChanged;

            ToggleFilterCommand = new ActionRibbonCommand(OnToggleFilterCommandExecute);

            ModuleViewViewModel = moduleViewViewModel;
        }

        public FilterOptionsForKnittingElementViewModel FilterOptionsForKnittingElementViewModel
        {
            get
            {
                // The first read creates the model with this instance as its owner. Every later
                // read returns that same instance, including the reads made by
                // UpdateRasterImageKnittingElementFilter.
                if (filterOptionsForKnittingElementViewModel == null)
                {
                    filterOptionsForKnittingElementViewModel = new FilterOptionsForKnittingElementViewModel(this);
                }

                return filterOptionsForKnittingElementViewModel;
            }
        }

        public ModuleViewViewModel ModuleViewViewModel
        {
            get;
        }

        public ActionRibbonCommand ToggleFilterCommand
        {
            get;
        }

        public override void Cleanup()
        {
            // Detaches in reverse order of the constructor's subscriptions, before the base
            // cleanup runs, so later option changes no longer reach this instance.
            VmfRasterViewBaseOptionsViewModel.VmfKnittingElementFilterOptionViewModel.Changed -= OnKnittingElementFilterOptionPropertyChanged;
            VmfRasterViewBaseOptionsViewModel.Changed -= OnRasterViewOptionChanged;

            base.Cleanup();
        }

        public override void LoadOptions()
        {
            IRasterImage? rasterImage = RasterViewViewModel.RasterImage;
            // Without an image there is nothing to configure, so no option is loaded and BeginInit
            // is never called.
            if (rasterImage is null)
            {
                return;
            }

            rasterImage.BeginInit();

            LoadGridOptions();

            LoadToolTipOptions();

            LoadDisplayParameterOptions();

            // The filter is set once here, before the per-property loop, so the image starts with
            // the state or filter that matches the current filter options.
            UpdateRasterImageKnittingElementFilter();

            // Each view option member goes through the same path a Changed event takes, so the
            // image ends up matching every current value.
            foreach (KnittingElementViewOptionProperties property in Enum.GetValues<KnittingElementViewOptionProperties>())
            {
                UpdateProperty(property);
            }

            rasterImage.EndInit();
        }

        protected override void OnResetUserViewSettingsCommandExecute()
        {
            // The module type is read from the current module's state data and passed with the
            // options, here and in the load and save commands below.
            ModuleTypes moduleType = ModuleViewViewModel.ModuleStateData.Module.ModuleType;
            OptionManagementViewModel.DefaultViewSettingsViewModel.ResetKnittingElementOptionDefault(VmfRasterViewBaseOptionsViewModel, moduleType);
        }

        protected override void OnLoadUserViewSettingsCommandExecute()
        {
            ModuleTypes moduleType = ModuleViewViewModel.ModuleStateData.Module.ModuleType;
            OptionManagementViewModel.DefaultViewSettingsViewModel.UseKnittingElementOptionDefault(VmfRasterViewBaseOptionsViewModel, moduleType);
        }

        protected override void OnSaveUserViewSettingsCommandExecute()
        {
            ModuleTypes moduleType = ModuleViewViewModel.ModuleStateData.Module.ModuleType;
            OptionManagementViewModel.DefaultViewSettingsViewModel.SetKnittingElementOptionDefault(VmfRasterViewBaseOptionsViewModel, moduleType);
        }

        /// <summary>
        /// Each filter option member leads to a complete rebuild of the filter, so with N members
        /// the filter is set N times.
        /// </summary>
        internal void LoadKnittingElementOptions()
        {
            foreach (KnittingElementFilterOptionProperties property in Enum.GetValues<KnittingElementFilterOptionProperties>())
            {
                UpdateKnittingElementFilterOption(property);
            }
        }

        private void OnKnittingElementFilterOptionPropertyChanged(object? sender, EventArgs<KnittingElementFilterOptionProperties> e)
        {
            UpdateKnittingElementFilterOption(e.Argument);
        }

        private void OnRasterViewOptionChanged(object? sender, EventArgs<KnittingElementViewOptionProperties> e)
        {
            UpdateProperty(e.Argument);
        }

        private void OnToggleFilterCommandExecute()
        {
            // Only flips the flag on the filter option model; this method does not touch the
            // raster image itself.
            VmfRasterViewBaseOptionsViewModel.VmfKnittingElementFilterOptionViewModel.IsFilterActive = !VmfRasterViewBaseOptionsViewModel.VmfKnittingElementFilterOptionViewModel.IsFilterActive;
        }

        public void UpdateRasterImageKnittingElementFilter()
        {
            IModuleStateData moduleStateData = ModuleViewViewModel.ModuleStateData;

            // With the filter off, the image is given the view's plain state data, and no region
            // or row setting is read.
            if (VmfRasterViewBaseOptionsViewModel.VmfKnittingElementFilterOptionViewModel.IsFilterActive == false)
            {
                RasterViewViewModel.SetRasterImageStateOrFilter(RasterViewViewModel.StateData);
                return;
            }

            // Collects the region kinds of the filter items marked active. Reading the property
            // creates the filter option model on first use.
            ModuleRegionKind[] moduleRegionKinds = FilterOptionsForKnittingElementViewModel.RegionFilterItems.Where(filterItem => filterItem.IsActive).Select(item => item.RegionKind).ToArray();
            
            // No active item means no region restriction, so every region of the module is used.
            // For example, with three regions and none ticked, all three kinds are passed on.
            if (moduleRegionKinds.Length == 0)
            {
                moduleRegionKinds = moduleStateData.Regions.Select(regionData => regionData.RegionKind).ToArray();
            }

            if (false /* moduleStateData.Module.ModuleType == ModuleTypes.Knitting (other version) */)
            {
                Key16[]? rowRangeMarks = VmfRasterViewBaseOptionsViewModel.VmfKnittingElementFilterOptionViewModel.RowRangeMarks;
                if (VmfRasterViewBaseOptionsViewModel.VmfKnittingElementFilterOptionViewModel.IsRowRangeMarkFilterActive == false)
                {
                    rowRangeMarks = null;
                }

                if (rowRangeMarks is not null && rowRangeMarks.Length == 0)
                {
                    rowRangeMarks = FilterOptionsForKnittingElementViewModel.GetCurrentRowRangeKeys();
                }

                IStartElementStateFilter stateFilter = DependencyInjectionFactory.GetInstance<IStartElementStateFilter>();
                stateFilter.Init(moduleStateData, VmfRasterViewBaseOptionsViewModel.VmfKnittingElementFilterOptionViewModel.ShowDesignRows, VmfRasterViewBaseOptionsViewModel.VmfKnittingElementFilterOptionViewModel.ShowTechnicRows, moduleRegionKinds, rowRangeMarks);
                RasterViewViewModel.SetRasterImageStateOrFilter(stateFilter);
            }
            else
            {
                // A new filter is taken from the dependency injection factory on every rebuild. It
                // is initialised with the design row flag, the technic row flag and the chosen
                // region kinds before it replaces the image's state.
                IKnittingElementStateFilter stateFilter = DependencyInjectionFactory.GetInstance<IKnittingElementStateFilter>();
                stateFilter.Init(moduleStateData, VmfRasterViewBaseOptionsViewModel.VmfKnittingElementFilterOptionViewModel.ShowDesignRows, VmfRasterViewBaseOptionsViewModel.VmfKnittingElementFilterOptionViewModel.ShowTechnicRows, moduleRegionKinds);
                RasterViewViewModel.SetRasterImageStateOrFilter(stateFilter);
            }
        }

        private void UpdateKnittingElementFilterOption(KnittingElementFilterOptionProperties property)
        {
            UpdateRasterImageKnittingElementFilter();
        }

        private void UpdateProperty(KnittingElementViewOptionProperties property)
        {
            // Maps a view option member to the base option member of the same name. A member whose
            // name has no match in RasterViewBaseOptionProperties is skipped.
            if (Enum.TryParse(property.ToString(), out RasterViewBaseOptionProperties combinedProperty))
            {
                UpdateBaseProperty(combinedProperty);
            }
        }
    }
}
