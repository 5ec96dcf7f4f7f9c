namespace Phx.Components.UI.BasicControls.Extensions;

using System.Collections.ObjectModel;
using System.Collections.Specialized;

/// <summary>
/// ReadOnlyObservableList extension.
/// </summary>
public static class ReadOnlyObservableCollectionExtension
{
    /// <summary>
    /// Adds the collection changed.
    /// </summary>
    /// <typeparam name="T">The type of the t.</typeparam>
    /// <param name="collection">The collection.</param>
    /// <param name="eventHandler">The event handler.</param>
    public static void AddCollectionChanged<T>(this ReadOnlyObservableCollection<T> collection, NotifyCollectionChangedEventHandler eventHandler)
    {
        ((INotifyCollectionChanged)collection).CollectionChanged -= eventHandler;
        ((INotifyCollectionChanged)collection).CollectionChanged += eventHandler;
    }

    /// <summary>
    /// Removes the collection changed.
    /// </summary>
    /// <typeparam name="T">The type of the t.</typeparam>
    /// <param name="collection">The collection.</param>
    /// <param name="eventHandler">The event handler.</param>
    public static void RemoveCollectionChanged<T>(this ReadOnlyObservableCollection<T> collection, NotifyCollectionChangedEventHandler eventHandler) => ((INotifyCollectionChanged)collection).CollectionChanged -= eventHandler;
}
