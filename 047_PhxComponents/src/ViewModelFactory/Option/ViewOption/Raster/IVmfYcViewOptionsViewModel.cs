using System;

using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;

using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;


namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
    /// <summary>
    /// Interface für Sicht-Optionenparameter der Musteransicht
    /// </summary>
    
    public interface IVmfYcViewOptionsViewModel
        : IVmfRasterViewBaseOptionsViewModel
    {
        /// <summary>
        /// Should knit out bars be shown?
        /// </summary>
        
        bool ShowKnitOuts { get; set; }

        /// <summary>
        /// Should symbols be shown?
        /// </summary>
        
        bool ShowSymbols { get; set; }

        /// <summary>
        /// Should yarn carrier color be shown?
        /// </summary>
        
        bool ShowYarnCarrierColors { get; set; }

        /// <summary>
        /// Should collapsed states of pattern appear in tree?
        /// </summary>
        
        bool ShowCollapsedPatternRows { get; set; }

        /// <summary>
        /// Should tool tip be shown?
        /// </summary>
        
        bool ShowToolTip { get; set; }

        /// <summary>
        /// RasterViewYarnCarrierOptionProperties has no ControlDataLayout or Show* raster members,
        /// so handlers must not assume the base raster set applies here.
        /// </summary>
        event EventHandler<EventArgs<RasterViewYarnCarrierOptionProperties>>? Changed;
        /// <summary>
        /// Replaces the obsolete LayoutString member; a null value means no stored docking layout.
        /// </summary>
        XmlDockSiteLayout? Layout { get; set; }
    }
    
}
