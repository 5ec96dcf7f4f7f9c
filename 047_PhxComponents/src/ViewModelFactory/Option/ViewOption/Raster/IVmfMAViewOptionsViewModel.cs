/*
 * Machine view options contract: it inherits all knitting element view options and adds only a
 * Changed event reporting MaViewOptionProperties.
 */
using System;

using Phx.Components.ViewModelFactory.Option.ViewOption.Common;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;


namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
    /// <summary>
    /// Interface für Sicht-Optionenparameter der Maschinen- und Arbeitssicht.
    /// </summary>
    
    public interface IVmfMaViewOptionsViewModel
        : IVmfKnittingElementViewOptionsViewModel
    {
        /// <summary>
        /// Shares its name with inherited Changed events, so subscribing through this interface
        /// type reaches this one, whose arguments name a machine view property.
        /// </summary>
        event EventHandler<EventArgs<MaViewOptionProperties>>? Changed;
    }
}
