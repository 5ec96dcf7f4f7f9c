using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;

namespace Phx.Components.UI.RasterViews.ViewModels
{
    /// <summary>
    /// <see cref="RasterViewViewModel"/> for PatternElementPreview.
    /// </summary>
    public class PatternElementPreviewViewModel : RasterViewViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Phx.Components.UI.RasterViews.ViewModels.PatternElementPreviewViewModel"/> class.
        /// </summary>
        /// <param name="stateDataBaseBase">The state data base base.</param>
        /// <param name="zoomValue">The zoom value.</param>
        public PatternElementPreviewViewModel(IStateDataBase stateDataBaseBase, double zoomValue)
            : base(stateDataBaseBase, zoomValue)
        {
        }

        /// <summary>
        /// Initializes the specified initial zoom value.
        /// </summary>
        /// <param name="initialZoomValue">Initial zoom value.</param>
        protected override void Init(double initialZoomValue)
        {
            base.Init(initialZoomValue);

            if (this.RasterImage != null)
            {
                // Only used control data columns are shown; StateDataProperty_HasChanged
                // re-applies this after each state change.
                this.RasterImage.ControlDataVisualWidthBehavior = ControlDataVisualWidthBehaviorKind.UsedDataOnly;
                this.RasterImage.BackgroundUserColor = System.Windows.Media.Color.FromRgb(192, 192, 192);

                // The preview always hides row separators and shows its own grey grid colours,
                // whatever the general options say.
                this.IsRasterImageRowSeparatorVisible = false;

                this.RasterImage.IsGridVisible = true;
                this.RasterImage.ColorsAndSettings.GridMainColor = new DataColor(System.Windows.Media.Color.FromRgb(100, 100, 100));
                this.RasterImage.ColorsAndSettings.GridHelpColor = new DataColor(System.Windows.Media.Color.FromRgb(200, 200, 200));
            }
        }

        /// <summary>
        /// Handles the StateDataProperty
        /// </summary>
        /// <param name="stateDataBase">The state data base.</param>
        protected override void StateDataProperty_HasChanged(IStateDataBase stateDataBase)
        {
            // A null state skips the reset because there is no control data to filter.
            base.StateDataProperty_HasChanged(stateDataBase);

            if (stateDataBase == null)
            {
                return;
            }

            // The used control data set depends on the state, so it must be recomputed whenever
            // the state changes.
            if (this.RasterImage?.ControlDataVisualWidthBehavior == ControlDataVisualWidthBehaviorKind.UsedDataOnly)
            {
                // reset after statedata has chenged
                this.CdHeaderManagementViewModel.ShowUsedOnlyControlData();
            }
        }
    }
}
