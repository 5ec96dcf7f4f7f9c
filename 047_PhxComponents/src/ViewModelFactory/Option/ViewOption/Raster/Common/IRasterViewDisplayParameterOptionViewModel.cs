using System;
using System.Collections.ObjectModel;


namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common
{
   
    /// <summary>
    /// Interface für Optioneparameter zur Darstellung der Maschinen- und Arbeitsansicht.
    /// </summary>
   
    public interface IRasterViewDisplayParameterOptionViewModel
        : IOptionBase
    {
        /// <summary>
        /// Selects an entry by its Guid Id rather than by reference, so the value must match the Id
        /// of an entry in Collection.
        /// </summary>
        Guid CurrentEntry
        {
            get;
            set;
        }
        
        /// <summary>
        /// Read-only view; change it only through AddEntry, CreateNewEntry and RemoveEntry.
        /// </summary>
        ReadOnlyObservableCollection<IRasterViewDisplayParameterEntryViewModel> Collection { get; }

        /// <summary>
        /// Adds the entry.
        /// </summary>
        /// <param name="newEntry">The new entry.</param>
        
        bool AddEntry(IRasterViewDisplayParameterEntryViewModel newEntry);

        /// <summary>
        /// Erstellt einen neuen Arbeitseintrag, wenn noch nicht vorhanden.
        /// Für diesen Arbeitseintrag müssen alle fehlende Einträge ergänzt sein,
        /// z.B. eines für jede Lieferung.
        /// </summary>
        
        IRasterViewDisplayParameterEntryViewModel CreateNewEntry();

        /// <summary>
        /// Removes the entry.
        /// </summary>
        /// <param name="entryToRemove">The entry to remove.</param>
        
        bool RemoveEntry(IRasterViewDisplayParameterEntryViewModel entryToRemove);

        /// <summary>
        /// The only member reported is CurrentEntry; adding or removing entries is seen through the
        /// Collection change notifications.
        /// </summary>
        event EventHandler<EventArgs<RasterViewDisplayParameterOptionProperties>>? Changed;
    }

    
}
