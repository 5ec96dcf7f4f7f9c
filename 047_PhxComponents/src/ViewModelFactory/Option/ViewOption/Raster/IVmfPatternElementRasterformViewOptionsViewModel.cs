using System;

using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;

using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;


namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
    /// <summary>
    /// Interface für Sicht-Optionenparameter der Musteransicht.
    /// </summary>
    
    public interface IVmfPatternElementRasterformViewOptionsViewModel
        : Common.IVmfRasterViewBaseOptionsViewModel
    {
        
        /// <summary>
        /// Should Raster Form border colors be shown?
        /// </summary>
        bool ShowRasterformBorderColors { get; set; }

        
        /// <summary>
        /// Should Raster Form symbols be shown?
        /// </summary>
        bool ShowRasterformSymbols { get; set; }

        /// <summary>
        /// The argument can be Layout as well as a display flag, so handlers that only redraw
        /// overlays should expect layout-only changes too.
        /// </summary>
        event EventHandler<EventArgs<PatternElementRasterformViewOptionProperties>>? Changed;

        /// <summary>
        /// Docking layout from the Actipro serializer; null means no saved layout is held for this
        /// view.
        /// </summary>
        XmlDockSiteLayout? Layout { get; set; }

    }
}
