using System;

using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;

using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;


namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
    /// <summary>
    /// Interface für Sicht-Optionenparameter der Musteransicht.
    /// </summary>
    
    public interface IVmfPatternElementViewOptionsViewModel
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
        /// Reports PatternElementViewOptionProperties; unlike the rasterform variant, this set also
        /// includes ShowKnittingElementBorder.
        /// </summary>
        event EventHandler<EventArgs<PatternElementViewOptionProperties>>? Changed;

        /// <summary>
        /// Null means no docking layout has been stored; a change is reported as
        /// PatternElementViewOptionProperties.Layout.
        /// </summary>
        XmlDockSiteLayout? Layout { get; set; }
    }
}
