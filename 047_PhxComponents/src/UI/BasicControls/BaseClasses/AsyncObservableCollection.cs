using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.BasicControls.BaseClasses
{
    /// <summary>
    /// An observable collection that view models fill from worker threads: the ...SyncToUiThread
    /// methods change it on the UI thread (through <see cref="ThreadingHelper"/>), so the WPF
    /// controls bound to it are never changed from another thread.
    /// </summary>
    /// <typeparam name="T">The item type.</typeparam>
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Initializes a new, empty instance.
        /// </summary>
        public AsyncObservableCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance holding the given items.
        /// </summary>
        public AsyncObservableCollection(IEnumerable<T> items)
            : base(items)
        {
        }

        /// <summary>
        /// Adds the item on the UI thread and returns when it is added.
        /// </summary>
        public void AddSyncToUiThread(T item)
        {
            ThreadingHelper.SyncToUiThread(() => this.Add(item));
        }

        /// <summary>
        /// Removes the item on the UI thread and returns when it is removed.
        /// </summary>
        public void RemoveSyncToUiThread(T item)
        {
            ThreadingHelper.SyncToUiThread(() => this.Remove(item));
        }

        /// <summary>
        /// Removes all items on the UI thread and returns when the collection is empty.
        /// </summary>
        public void ClearSyncToUiThread()
        {
            ThreadingHelper.SyncToUiThread(this.Clear);
        }

        /// <summary>
        /// Removes every item that matches <paramref name="match"/>, one Remove (and one change
        /// notification) each, and returns how many were removed.
        /// </summary>
        public int RemoveAll(Func<T, bool> match)
        {
            List<T> matching = this.Where(match).ToList();
            foreach (T item in matching)
            {
                this.Remove(item);
            }

            return matching.Count;
        }
    }
}
