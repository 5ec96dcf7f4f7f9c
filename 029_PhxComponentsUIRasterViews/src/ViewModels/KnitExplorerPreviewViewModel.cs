/*
 * Previews module state data through a knitting-element preview filter whose design-row visibility
 * can be toggled. Toggling IsDesignRowsVisibleInPreview rebuilds the filter from the current state
 * data and recomputes visible rows, panel sizes, cell size and region labels. Either constructor
 * creates a region-labelling view model, which is relabelled after state or filter changes and
 * virtual panel size changes. It is repositioned on row separator height and zoom changes. Init
 * gives the raster image used-only control data width, a grey background, multi-region masking and
 * visible row separators.
 */
using System;
using Phx.Components.UI.RasterViews.ViewModels.Additionals;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.RasterViews.Views;
using Phx.Components.UI.RasterViews.ViewModels;
using System.Windows.Media;

namespace Phx.Components.UI.RasterViews.ViewModels
{
    public class KnitExplorerPreviewViewModel : RasterViewViewModel
    {
        /// <summary>
        /// The flag is passed to the preview filter's Init each time a filter is built, so a change
        /// takes effect only through a rebuild; it defaults to false.
        /// </summary>
        bool isDesignRowsVisibleInPreview;

        /// <summary>
        /// Sets up labels the same way without passing state data or zoom to the base.
        /// </summary>
        public KnitExplorerPreviewViewModel()
        {
            RegionLabellingViewModel = new RegionLabellingViewModel();
            RegionLabellingViewModel.UpdateRegionLabels(this);
        }

        public KnitExplorerPreviewViewModel(IStateDataBase stateDataBaseBase, double zoomValue) : base(stateDataBaseBase, zoomValue)
        {
            RegionLabellingViewModel = new RegionLabellingViewModel();
            RegionLabellingViewModel.UpdateRegionLabels(this);
        }

        public bool IsDesignRowsVisibleInPreview
        {
            get { return isDesignRowsVisibleInPreview; }
            set
            {
                // An unchanged value returns early, avoiding both a filter rebuild and a change
                // notification.
                if (isDesignRowsVisibleInPreview == value)
                {
                    return;
                }
                isDesignRowsVisibleInPreview = value;
                // The filter is rebuilt before the notification, so listeners see the new filter
                // already applied.
                UpdateRasterImageFilter();
                OnAutoPropertyChanged();
            }
        }

        public RegionLabellingViewModel RegionLabellingViewModel { get; }
        public override void Cleanup()
        {
            // There is no null check here because both constructors assign the label view model.
            RegionLabellingViewModel.Cleanup();
            base.Cleanup();
        }
        public override void SetRasterImageStateOrFilter(IStateDataBase stateDataBase)
        {
            // The type test happens inside CreateKePreviewFilter; null or non-module state data
            // falls back to the base state-data overload.
            IKnittingElementStateFilter kchKeMgrStateFilter = CreateKePreviewFilter(stateDataBase);
            if (kchKeMgrStateFilter != null)
            {
                base.SetRasterImageStateOrFilter(kchKeMgrStateFilter);
            }
            else
            {
                base.SetRasterImageStateOrFilter(stateDataBase);
            }
        }

        public override void RasterImageStateOrFilter_HasChanged()
        {
            base.RasterImageStateOrFilter_HasChanged();
            // Labels are refreshed after the base has handled any state or filter change.
            RegionLabellingViewModel?.UpdateRegionLabels(this);
        }

        protected internal override void RowSeparatorHeight_HasChanged()
        {
            base.RowSeparatorHeight_HasChanged();
            RegionLabellingViewModel?.RepositionRegionLabels(this);
        }

        protected override void Init(double initialZoomValue)
        {
            // Base init runs first; these settings apply only if a raster image exists afterwards.
            base.Init(initialZoomValue);
            if (RasterImage != null)
            {
                RasterImage.ControlDataVisualWidthBehavior = ControlDataVisualWidthBehaviorKind.UsedDataOnly;
                // The background is an RGB 192,192,192 light grey.
                RasterImage.BackgroundUserColor = Color.FromRgb(192, 192, 192);
                RasterImage.Mask.EnableMaskingForMultiRegionKnittingElements();
                IsRasterImageRowSeparatorVisible = true;
            }
        }

        protected override void OnRasterImageOnVirtualPanelSizeInstancesChanged(object sender, EventArgs e)
        {
            base.OnRasterImageOnVirtualPanelSizeInstancesChanged(sender, e);
            RegionLabellingViewModel?.UpdateRegionLabels(this);
        }

        protected override void StateDataProperty_HasChanged(IStateDataBase stateDataBase)
        {
            base.StateDataProperty_HasChanged(stateDataBase);
            // Null state data gets only the base handling.
            if (stateDataBase == null) return;

            IRasterImage rasterImage = RasterImage;
            // The header is limited to used control data only while the width behaviour is
            // UsedDataOnly, the value Init sets.
            if (rasterImage != null && rasterImage.ControlDataVisualWidthBehavior == ControlDataVisualWidthBehaviorKind.UsedDataOnly)
            {
                CdHeaderManagementViewModel.ShowUsedOnlyControlData();
                return;
            }
        }
        protected override void ZoomValueHasChanged(double zoom)
        {
            // Labels are repositioned before the base applies the new zoom.
            RegionLabellingViewModel?.RepositionRegionLabels(this);
            base.ZoomValueHasChanged(zoom);
        }

        private IKnittingElementStateFilter CreateKePreviewFilter(IStateDataBase stateDataBase)
        {
            if (stateDataBase is IModuleStateData moduleState)
            {
                IKnittingElementStateFilter newPreviewFilter =
                    DependencyInjectionFactory.GetInstance<IKnittingElementStateFilter>();
                // The second argument follows the current design-row flag; the third is fixed to
                // true.
                newPreviewFilter.Init(moduleState, isDesignRowsVisibleInPreview, true);
                return newPreviewFilter;
            }
            return null;
        }

        private void UpdateRasterImageFilter()
        {
            // With no state data there is nothing to rebuild, and the current layout is left as it
            // is.
            if (StateData == null) return;

            // This goes through the override above, so the new filter picks up the changed flag.
            // The row, size, cell and label updates follow in this order.
            SetRasterImageStateOrFilter(StateData);
            UpdateVisibleRows(StateData);
            RecalculateVirtualPanelSizes();
            RecalculateNdAreaCellSize();
            RegionLabellingViewModel?.UpdateRegionLabels(this);
        }
    }
}
