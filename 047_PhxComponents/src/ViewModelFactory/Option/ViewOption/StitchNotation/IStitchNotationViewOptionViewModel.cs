using System;

using Phx.Components.ViewModelFactory.Option.ViewOption.Symbol.Common;


namespace Phx.Components.ViewModelFactory.Option.ViewOption.StitchNotation
{
    /// <summary>
    /// Interface für Sicht-Optionenparameter der Maschinen- und Arbeitssicht.
    /// </summary>
    public interface IStitchNotationViewOptionViewModel
        : IViewOptionBaseViewModel
    {

        /// <summary>
        /// Should the needle allocation be shown?
        /// </summary>
        
        bool ShowNeedleAllocation { get; set; }

        /// <summary>
        /// Should yarn carrier symbols be shown?
        /// </summary>
        
        bool ShowYarnCarrier { get; set; }

        /// <summary>
        /// Should Stitch Notation Color be shown?
        /// </summary>
        
        bool ShowYarnCarrierColor { get; set; }


        /// <summary>
        /// StitchNotationViewOptionProperties has no raster or control-data members; only the three
        /// flags here and the shared view settings are reported.
        /// </summary>
        event EventHandler<EventArgs<StitchNotationViewOptionProperties>>? Changed;
    }
}
