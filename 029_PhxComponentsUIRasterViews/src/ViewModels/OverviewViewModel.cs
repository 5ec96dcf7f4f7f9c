using System;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Globalization.InternalResource;
using Phx.Translation;

namespace Phx.Components.UI.RasterViews.ViewModels
{
    /// <summary>
    /// <see cref="ViewModels.RasterViewViewModel"/> for overview.
    /// </summary>
    /// <seealso cref="Phx.Components.UI.RasterViews.ViewModels.RasterViewViewModel" />
    /// <seealso cref="IToolWindowContentViewModel" />
    public class OverviewViewModel : RasterViewViewModel, IToolWindowContentViewModel, IHotKeyClient
    {
        #region Members

        /// <summary>
        /// The source view view model to synchronize.
        /// </summary>
        private RasterViewViewModel sourceViewViewModelToSynchronize;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the source view view model to synchronize.
        /// </summary>
        /// <value>
        /// The source view view model to synchronize.
        /// </value>
        public RasterViewViewModel SourceViewViewModelToSynchronize
        {
            get => this.sourceViewViewModelToSynchronize;

            set
            {
                // Reassigning the same source returns early, so the handler is never subscribed
                // twice and the image is not reset.
                if (this.sourceViewViewModelToSynchronize == value)
                {
                    return;
                }

                // Unsubscribe from the old source first, otherwise it keeps this overview alive
                // and still pushes its state changes here.
                if (this.sourceViewViewModelToSynchronize != null)
                {
                    this.sourceViewViewModelToSynchronize.StateOrFilterChanged -= this.SourceViewViewModelToSynchronizeOnStateOrFilterChanged;
                }

                this.sourceViewViewModelToSynchronize = value;

                if (this.sourceViewViewModelToSynchronize != null)
                {
                    this.sourceViewViewModelToSynchronize.StateOrFilterChanged += this.SourceViewViewModelToSynchronizeOnStateOrFilterChanged;

                    // The raster image is created lazily on the first non-null source; Init may
                    // still leave it null, which the next check covers.
                    if (this.RasterImage == null)
                    {
                        this.Init(initialZoomValue: 1);
                    }

                    var rasterImage = this.RasterImage;
                    if (rasterImage == null)
                    {
                        return;
                    }

                    // State assignment runs inside BeginInit/EndInit so the native image processes
                    // the new state once rather than per change.
                    rasterImage.BeginInit();

                    // initially set zoom value to one, because of much png resources operations
                    this.ZoomValue = 1;

                    // The overview never owns its own state: it shares the source's current state,
                    // and a source without a raster image yields null.
                    StateData = this.sourceViewViewModelToSynchronize.RasterImage?.State;

                    rasterImage.EndInit();

                    // Update after setting state with new state change
                    var zoomValue = this.GetStateSizeDependentZoomValues(this.RasterImage?.State);
                    // The zoom is computed only after EndInit, because it depends on the size of
                    // the state just applied.
                    this.ZoomValue = zoomValue;
                }
                else
                {
                    // A null source drops both image and state, so the overview shows nothing
                    // until a new source is set.
                    this.CleanupRasterImage();
                    this.CleanupStateData();
                }

                this.OnAutoPropertyChanged();
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Called when the content view control is activated.
        /// Attention: Called not only if content is activated, but the layout document overall!
        /// </summary>
        public void OnActivated()
        {
        }

        /// <summary>
        /// Called when the content view control is deactivated.
        /// Attention: Called not only if content is deactivated, but the layout document overall!
        /// </summary>
        public void OnDeactivated()
        {
        }

        /// <summary>
        /// Cleanup memory. References in the viewmodels have to be set to null to free managed and native memory.
        /// </summary>
        public override void Cleanup()
        {
            // Detach from the source before base cleanup so no state event reaches a half-released
            // view model.
            if (this.sourceViewViewModelToSynchronize != null)
            {
                this.sourceViewViewModelToSynchronize.StateOrFilterChanged -= this.SourceViewViewModelToSynchronizeOnStateOrFilterChanged;
            }

            this.sourceViewViewModelToSynchronize = null;

            base.Cleanup();
        }
        #endregion

        /// <summary>
        /// Handles the setting of raster image state or filter.
        /// </summary>
        /// <param name="stateDataBase">The state data base.</param>
        public override void SetRasterImageStateOrFilter(IStateDataBase stateDataBase)
        {
            if (this.RasterImage != null && stateDataBase != null)
            {
                // For a design view the merged layer cache is passed along, so the overview reuses
                // it instead of rebuilding it.
                if (this.SourceViewViewModelToSynchronize is DesignViewViewModel designViewViewModel)
                {
                    // Merged state was updated -> inject for no update of cache
                    this.RasterImage.SetStateOrFilter(stateDataBase, designViewViewModel.MergedStateLayerCache, true);

                    // dont use base because cache was already injected here
                    this.RasterImageStateOrFilter_HasChanged();
                    // Returning here skips the base call, which would set the state again without
                    // the injected cache.
                    return;
                }

                base.SetRasterImageStateOrFilter(stateDataBase);
            }
        }

        #region Methods

        #region Protected methods

        /// <summary>
        /// Handles the native RasterImage's initialization.
        /// </summary>
        protected override void InitRasterImage()
        {
            // An existing image is reused; only a missing one is resolved from the container,
            // which may still return null.
            this.RasterImage ??= DependencyInjectionFactory.GetInstance<IRasterImage>();

            if (this.RasterImage == null)
            {
                return;
            }

            this.RasterImage.BeginInit();

            // to cleanup
            this.RasterImage.NdAreaBitmapInstancesChanged += this.OnRasterImageOnNdAreaBitmapInstancesChanged;
            this.RasterImage.VirtualPanelSizeChangeEvent += this.OnRasterImageOnVirtualPanelSizeInstancesChanged;
            this.RasterImage.StateDataHasChangedAndHandled += this.OnRasterImageStateDataHasChangedAndHandled;
            this.RasterImage.IsStructureShadesVisible = false;
            this.RasterImage.SymbolMode = RasterImageSymbolMode.Design;
            this.RasterImage.ShapeSymbolMode = RasterImageShapeSymbolMode.NoSymbols;
            // this.RasterImage.BackgroundMode = RasterImageBackgroundMode.Preview; (other version: RasterImageBackgroundMode holds no Preview)
            this.RasterImage.IsAutoHeight = true;
            this.RasterImage.IsAutoWidth = true;
            this.RasterImage.EndInit();
        }

        /// <summary>
        /// Called when the on raster image on virtual panel size instances changed.
        /// Call native zoom by CurrentSituation: is true or false, bec native processing starts async.
        /// So in case of many quick requests from manager around, the situations can be mixed up.
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="EventArgs"/>.</param>
        protected override void OnRasterImageOnVirtualPanelSizeInstancesChanged(object sender, EventArgs e)
        {
            // The situation is read after the base handler, and the zoom and clear branches test
            // it separately, since native processing runs async and a situation can be stale.
            base.OnRasterImageOnVirtualPanelSizeInstancesChanged(sender, e);

            if (false /* this.RasterImage?.CurrentSituation == RasterSituation.ZoomDefaultSize (other version) */)
            {
                this.ZoomValue = this.GetStateSizeDependentZoomValues(this.RasterImage?.State);
            }

            // Clearing drops image and state so the next state set through binding starts from a
            // freshly created image.
            if (false /* this.RasterImage?.CurrentSituation == RasterSituation.ClearState (other version) */)
            {
                // start fresh, so any clearing is possible, setting a new state data by data binding
                this.CleanupRasterImage();
                this.CleanupStateData();
                this.OnAutoPropertyChanged();
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Get dynamic zoom value based on bigger value of both dimensions of state.
        /// Threshold values are maximum numbers of rows or needles, the zoom value has been successfully tested for.
        /// </summary>
        /// <param name="stateDataBase">The state data base.</param>
        /// <returns>Dependent zoom value.</returns>
        private int GetStateSizeDependentZoomValues(IStateDataBase stateDataBase)
        {
            // No state falls back to zoom 1, the same value used for the largest patterns.
            if (stateDataBase == null)
            {
                return 1;
            }

            var rows = stateDataBase.NrOfRows;
            var needles = stateDataBase.NrOfNeedles;

            // bigger than 4k
            if (rows > 3840 || needles > 3840)
            {
                return 1;
            }

            if (rows > 1920 || needles > 1920)
            {
                return 2;
            }

            if (rows > 1024 || needles > 1024)
            {
                return 3;
            }

            if (rows > 750 || needles > 750)
            {
                return 4;
            }

            if (rows > 500 || needles > 500)
            {
                return 5;
            }

            if (rows > 350 || needles > 350)
            {
                return 9;
            }

            if (rows > 125 || needles > 125)
            {
                return 12;
            }

            if (rows > 62 || needles > 62)
            {
                return 23;
            }

            return 28;
        }

        /// <summary>
        /// Handles the StateOrFilterChanged event of the source ViewViewModelToSynchronize.
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The e.</param>
        private void SourceViewViewModelToSynchronizeOnStateOrFilterChanged(object sender, EventArgs e)
        {
            // Follows the source on every state or filter change; the zoom is then recomputed
            // because the state size may have changed.
            this.StateData = this.sourceViewViewModelToSynchronize.RasterImage?.State;

            // Update after setting state with new state change
            var zoomValue = this.GetStateSizeDependentZoomValues(this.RasterImage?.State);
            this.ZoomValue = zoomValue;
        }

        #endregion

        #endregion
    }
}
