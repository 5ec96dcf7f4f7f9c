using System;

using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;


namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
    /// <summary>
    /// Interface für Sicht-Optionenparameter der Maschinen- und Arbeitssicht.
    /// </summary>
    
    public interface IVmfRasterformPreviewOptionsViewModel
        : Common.IVmfRasterViewBaseOptionsViewModel
    {
        /// <summary>
        /// Should knitting element border be shown?
        /// </summary>
        
        bool ShowKnittingElementBorder { get; set; }

        /// <summary>
        /// Should Raster Form border colors be shown?
        /// </summary>
        
        bool ShowRasterformBorderColors { get; set; }

        /// <summary>
        /// Should Raster Form symbols be shown?
        /// </summary>
        
        bool ShowRasterformSymbols { get; set; }
        
        /// <summary>
        /// The argument enumeration has no Layout member, since this interface holds no docking
        /// layout.
        /// </summary>
        event EventHandler<EventArgs<RasterformPreviewOptionProperties>>? Changed;
    }
    
}
