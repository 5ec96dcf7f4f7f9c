using System;

using Phx.Components.ViewModelFactory.Option.ViewOption.Common;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;


namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
   
    /// <summary>
    /// Interface für Sicht-Optionenparameter der Maschinen- und Arbeitssicht.
    /// </summary>
   
    public interface IVmfKnittingElementViewOptionsViewModel
        : Common.IVmfRasterViewBaseOptionsViewModel
    {
        /// <summary>
        /// Gets the Vmf knitting element filter option view model.
        /// </summary>
        /// <value>
        /// The Vmf knitting element filter option view model.
        /// </value>
        
        IVmfKnittingElementFilterOptionViewModel VmfKnittingElementFilterOptionViewModel { get; }

        /// <summary>
        /// Raised with the member of KnittingElementViewOptionProperties that changed; implementers
        /// that also expose a narrower Changed event keep both sets of subscribers separate.
        /// </summary>
        event EventHandler<EventArgs<KnittingElementViewOptionProperties>>? Changed;
    }
    
}
