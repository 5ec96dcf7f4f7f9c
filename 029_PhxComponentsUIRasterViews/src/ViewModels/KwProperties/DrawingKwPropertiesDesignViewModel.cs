/*
 * Supplies the design view's drawing state to the property grid, preferring the design filter
 * state over the full design state whenever a filter state is present.
 */
using Phx.Components.Data.PatternData.Designs.DesignState;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.UI.RasterViews.ViewModels.KwProperties
{
    /// <summary>
    /// Stellt ViewModel für <c>DrawingFrame</c> des <c>DesignKwView</c> und den Zugriff auf
    /// <c>PropertyGrid</c> bereit.
    /// </summary>
    public class DrawingKwPropertiesDesignViewModel : DrawingKwPropertiesViewModel
    {
        /// <inheritdoc/>
        public DrawingKwPropertiesDesignViewModel(DesignKwViewViewModel designKwViewViewModel) : base(designKwViewViewModel)
        {
            // Kept with its concrete type so DrawingState can reach DesignStateData.
            this.DesignKwViewViewModel = designKwViewViewModel;
        }

        /// <inheritdoc/>
        public DesignKwViewViewModel DesignKwViewViewModel { get; }

        /// <inheritdoc/>
        /// <remarks>überschreibt <c>DesignStateData</c> für Filterzustand</remarks>
        public override IStateDataBase DrawingState
        {
            get
            {
                // DesignStateData must be non-null here; it is recomputed on every read, so filter
                // changes show immediately.
                IStateDataBase stateDataBase = this.DesignKwViewViewModel.DesignStateData.DesignFilterState;

                // Without a filter state, the whole design state is shown instead.
                return stateDataBase is null
                    ? this.DesignKwViewViewModel.DesignStateData
                    : stateDataBase;
            }
        }
    }
}
