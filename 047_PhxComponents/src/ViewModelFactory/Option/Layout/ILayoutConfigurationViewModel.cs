/*
 * Holds layout configurations in a read-only observable collection, so bindings see changes while
 * only AddItem and RemoveItem alter it. Selected and last-selected layouts appear twice, as a
 * settable Guid and as a read-only item.
 */
using System;
using System.Collections.ObjectModel;

namespace Phx.Components.ViewModelFactory.Option.Layout
{
    public interface ILayoutConfigurationViewModel
    {
        ReadOnlyObservableCollection<ILayoutConfigurationItemViewModel> LayoutConfigurationCollection { get; }
        ILayoutConfigurationItemViewModel DefaultLayoutConfigurationViewModel { get; }
        ILayoutConfigurationItemViewModel CurrentConfigurationViewModel { get; }
        Guid LastTimeSelectedLayout { get; set; }
        ILayoutConfigurationItemViewModel SelectedLayoutConfigurationViewModel { get; }
        Guid SelectedLayout { get; set; }
        ILayoutConfigurationItemViewModel LastTimeSelectedLayoutConfigurationViewModel { get; }

        void AddItem(ILayoutConfigurationItemViewModel newItem);
        /// <summary>
        /// Returns a new item; AddItem is the declared way to put an item into the collection.
        /// </summary>
        ILayoutConfigurationItemViewModel CreateItem();
        void RemoveItem(ILayoutConfigurationItemViewModel itemToRemove);

        event EventHandler SelectedLayoutChanged;

        void SetLayoutForNewElement(System.Xml.Linq.XElement defaultLayout);
    }
}
