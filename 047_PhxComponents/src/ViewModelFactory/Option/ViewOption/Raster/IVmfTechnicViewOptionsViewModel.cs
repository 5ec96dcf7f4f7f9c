using System;

using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;


namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
    /// <summary>
    /// Interface für Technische Ansichtsparameter der Musteransicht.
    /// </summary>
    
    public interface IVmfTechnicViewOptionsViewModel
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
        /// Should yarn carrier symbols be shown?
        /// </summary>
        
        bool ShowYarnCarrier { get; set; }

        
        /// <summary>
        /// Should collapsed states of machine section be shown?
        /// </summary>
        
        bool ShowCollapsedState { get; set; }


        /// <summary>
        /// TechnicViewOptionProperties also lists ShowYarnCarrier and ShowCollapsedState, which are
        /// not part of the base raster set.
        /// </summary>
        event EventHandler<EventArgs<TechnicViewOptionProperties>>? Changed;
    }
    
}
