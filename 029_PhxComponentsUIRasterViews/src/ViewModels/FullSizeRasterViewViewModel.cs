/*
 * Shows state data in a full-size raster view and keeps a region-labelling view model in step with
 * it. For module state data, the raster is shown through a knitting-element preview filter instead
 * of the raw state. Labels are recomputed when the filter instance changes or the virtual panel
 * size changes. They are repositioned when the row separator height or the zoom changes.
 * InitRasterImage sets up the raster image inside a BeginInit/EndInit pair, attaching its change
 * events to this class's handlers, and then sets up the rear bars in a separate init pair.
 */
using System;
using Phx.Components.UI.RasterViews.ViewModels.Additionals;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.UI.RasterViews.Views;
using Phx.Components.UI.RasterViews.ViewModels;

namespace Phx.Components.UI.RasterViews.ViewModels
{
    public class FullSizeRasterViewViewModel : RasterViewViewModel
    {
        public FullSizeRasterViewViewModel(IStateDataBase stateDataBaseBase, double zoomValue) : base(stateDataBaseBase, zoomValue)
        {
            // Labels are created and placed once the base constructor has run. The
            // null-conditional calls in the overrides keep them from failing if they run before
            // this assignment, for example during base construction.
            RegionLabellingViewModel = new RegionLabellingViewModel();
            RegionLabellingViewModel.UpdateRegionLabels(this);
        }

        public RegionLabellingViewModel RegionLabellingViewModel { get; }

        public override void Cleanup()
        {
            RegionLabellingViewModel?.Cleanup();
            base.Cleanup();
        }

        public override void SetRasterImageStateOrFilter(IStateDataBase stateDataBase)
        {
            // Null and non-module state data both cast to null here, so CreateKePreviewFilter
            // returns null and the plain state-data overload is used instead.
            IKnittingElementStateFilter kchKeMgrStateFilter = CreateKePreviewFilter(stateDataBase as IModuleStateData);
            if (kchKeMgrStateFilter != null)
            {
                base.SetRasterImageStateOrFilter(kchKeMgrStateFilter);
            }
            else
            {
                base.SetRasterImageStateOrFilter(stateDataBase);
            }
        }

        public override void SetRasterImageStateOrFilter(IStateFilter stateFilter)
        {
            // The old filter is captured before the base replaces it; with no raster image it is
            // null.
            IStateFilter oldStateFilter = RasterImage?.Filter;
            base.SetRasterImageStateOrFilter(stateFilter);

            // This is a reference comparison on the interface type, so passing the same filter
            // instance again skips relabelling. The state-data overload gets its filter from the
            // factory, so a fresh instance triggers relabelling.
            if (oldStateFilter != stateFilter)
            {
                RegionLabellingViewModel?.UpdateRegionLabels(this);
            }
        }

        protected internal override void RowSeparatorHeight_HasChanged()
        {
            base.RowSeparatorHeight_HasChanged();
            RegionLabellingViewModel?.RepositionRegionLabels(this);
        }

        protected override void InitRasterImage()
        {
            // Without a raster image there is nothing to configure.
            IRasterImage rasterImage = RasterImage;
            if (rasterImage == null)
                return;

            // Handlers and settings are applied between BeginInit and EndInit.
            rasterImage.BeginInit();
            rasterImage.NdAreaBitmapInstancesChanged += OnRasterImageOnNdAreaBitmapInstancesChanged;
            rasterImage.CdAreaBitmapInstancesChanged += OnRasterImageOnCdAreaBitmapInstancesChanged;
            rasterImage.NdBarAreaBitmapInstancesChanged += OnRasterImageOnNdBarAreaBitmapInstancesChanged;
            rasterImage.CdDefaultAreaBitmapInstancesChanged += OnRasterImageOnCdDefaultAreaBitmapInstancesChanged;
            rasterImage.VirtualPanelSizeChangeEvent += OnRasterImageOnVirtualPanelSizeInstancesChanged;
            rasterImage.StateDataHasChangedAndHandled += OnRasterImageStateDataHasChangedAndHandled;
            rasterImage.SymbolMode = RasterImageSymbolMode.Bitmap;

            // Position and size come from this view model's NdArea offsets and the virtual panel
            // size of the Nd execution area.
            rasterImage.HorizontalOffset = HorizontalOffsetNdArea;
            rasterImage.VerticalOffset = VerticalOffsetNdArea;

            rasterImage.Width = VirtualPanelSizeOfNdExecutionArea.Width;
            rasterImage.Height = VirtualPanelSizeOfNdExecutionArea.Height;

            // rasterImage.BackgroundMode = RasterImageBackgroundMode.All; (other version: RasterImageBackgroundMode holds no such mode)
            rasterImage.ShapeSymbolMode = RasterImageShapeSymbolMode.RepeatedDraw;

            rasterImage.Mask.EnableMaskingForMultiRegionKnittingElements();

            rasterImage.ControlDataVisualWidthBehavior = ControlDataVisualWidthBehaviorKind.UsedDataOnly;
            rasterImage.IsAutoWidth = true;
            rasterImage.IsAutoHeight = true;
            // Auto sizing is capped at the primary screen size. The double values are truncated to
            // ushort, so for example 1920.0 by 1080.0 becomes 1920 by 1080.
            rasterImage.SetAutoSizeMaximum((ushort)System.Windows.SystemParameters.PrimaryScreenWidth, (ushort)System.Windows.SystemParameters.PrimaryScreenHeight);

            // This is a virtual hook, called inside the init pair so a subclass can choose the
            // visible column data.
            InitRasterImageNeedleAreaBar(rasterImage);

            rasterImage.IsDefaultControlDataVisible = true;

            rasterImage.EndInit();

            // Rear bars get their own init pair after the main EndInit. A height of 0 means the
            // separator-coloured solid bar takes no height.
            rasterImage.RearBars.BeginInit();
            rasterImage.RearBars.SolidColor.FillColor = RasterViewViewModel.DEFAULT_SEPARATOR_COLOR;
            rasterImage.RearBars.SolidColor.Height = 0;
            rasterImage.RearBars.EndInit();
        }

        protected virtual void InitRasterImageNeedleAreaBar(IRasterImage rasterImage)
        {
            // The one-element array holds only the enum's default value.
            rasterImage.VisibleColumnData = new RasterImageColumnDataKind[1];
        }

        protected override void OnRasterImageOnVirtualPanelSizeInstancesChanged(object sender, EventArgs e)
        {
            base.OnRasterImageOnVirtualPanelSizeInstancesChanged(sender, e);
            RegionLabellingViewModel?.UpdateRegionLabels(this);
        }

        protected override void StateDataProperty_HasChanged(IStateDataBase stateDataBase)
        {
            base.StateDataProperty_HasChanged(stateDataBase);
            // After base handling, the header shows only used control data, matching the
            // UsedDataOnly width behaviour set in InitRasterImage.
            CdHeaderManagementViewModel.ShowUsedOnlyControlData();
        }

        protected override void ZoomValueHasChanged(double zoom)
        {
            // Labels are repositioned before the base applies the new zoom.
            RegionLabellingViewModel?.RepositionRegionLabels(this);
            base.ZoomValueHasChanged(zoom);
        }

        private IKnittingElementStateFilter CreateKePreviewFilter(IModuleStateData moduleState)
        {
            // A null result makes the caller fall back to the unfiltered state data.
            if (moduleState == null)
                return null;

            IKnittingElementStateFilter newPreviewFilter = DependencyInjectionFactory.GetInstance<IKnittingElementStateFilter>();
            // The same call in the preview view model passes its design-rows flag as the second
            // argument; here it is fixed to false.
            newPreviewFilter.Init(moduleState, false, true);

            return newPreviewFilter;
        }
    }
}
