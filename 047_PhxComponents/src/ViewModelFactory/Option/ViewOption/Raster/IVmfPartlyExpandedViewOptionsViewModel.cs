using System;

using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;


namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
    /// <summary>
    /// Interface für Auflichtschauparameter der Maschinen- und Arbeitssicht.
    /// </summary>
    
    public interface IVmfPartlyExpandedViewOptionsViewModel
        : Common.IVmfRasterViewBaseOptionsViewModel
    {
        /// <summary>
        /// Should Raster Form symbols be shown?
        /// </summary>
        
        bool ShowRasterformSymbols { get; set; }

        /// <summary>
        /// Should triple needle bar be shown for warp.
        /// </summary>
        
        bool ShowWarpNeedleBar { get; set; }

        /// <summary>
        /// Should collapsed states of machine section be shown?
        /// </summary>
        
        bool ShowCollapsedState { get; set; }

        /// <summary>
        /// Arguments carry a PartlyExpandedViewOptionProperties member, which adds
        /// ShowWarpNeedleBar, ShowRasterformSymbols and ShowCollapsedState to the base raster
        /// settings.
        /// </summary>
        event EventHandler<EventArgs<PartlyExpandedViewOptionProperties>>? Changed;
    }
    
}
