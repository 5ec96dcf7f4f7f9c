using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace System.Collections.ObjectModel
{
    /// <summary>
    /// A Dictionary which is observable
    /// </summary>
    /// <typeparam name="TKey">The type of the t key.</typeparam>
    /// <typeparam name="TValue">The type of the t value.</typeparam>
    [DebuggerDisplay("Count = {Count}")]
    public sealed class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        /// <summary>
        /// Occurs when [changed].
        /// </summary>
        public event EventHandler<ObservableEventArgs> Changed;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableDictionary&lt;TKey, TValue&gt;"/> class.
        /// </summary>
        public ObservableDictionary()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableDictionary&lt;TKey, TValue&gt;"/> class.
        /// </summary>
        /// <param name="dictionary">The dictionary.</param>
        public ObservableDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableDictionary&lt;TKey, TValue&gt;"/> class.
        /// </summary>
        /// <param name="comparer">The comparer.</param>
        public ObservableDictionary(IEqualityComparer<TKey> comparer)
            : base(comparer)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableDictionary&lt;TKey, TValue&gt;"/> class.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public ObservableDictionary(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableDictionary&lt;TKey, TValue&gt;"/> class.
        /// </summary>
        /// <param name="dictionary">The dictionary.</param>
        /// <param name="comparer">The comparer.</param>
        public ObservableDictionary(IDictionary<TKey, TValue> dictionary, IEqualityComparer<TKey> comparer)
            : base(dictionary, comparer)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableDictionary&lt;TKey, TValue&gt;"/> class.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        /// <param name="comparer">The comparer.</param>
        public ObservableDictionary(int capacity, IEqualityComparer<TKey> comparer)
            : base(capacity, comparer)
        {
        }

        /// <summary>
        /// Sets the <typeparamref name="TValue"/> with the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        public new TValue this[TKey key]
        {
            // Reads go straight to the base dictionary and never raise Changed.
            get { return base[key]; }
            set
            {
                // The indexer raises Added both for a new key and for overwriting an existing one,
                // so listeners cannot tell the two apart.
                base[key] = value;
                if (Changed != null)
                {
                    Changed(this, new ObservableEventArgs(ObservableEventArgs.ObservableChangeType.Added));
                }
            }
        }

        /// <summary>
        /// Adds the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public new void Add(TKey key, TValue value)
        {
            // A duplicate key throws in base.Add before Changed is raised, so listeners only hear
            // about successful adds.
            base.Add(key, value);
            if (Changed != null)
            {
                Changed(this, new ObservableEventArgs(ObservableEventArgs.ObservableChangeType.Added));
            }
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public new void Clear()
        {
            // Removed is raised even when the dictionary was already empty.
            base.Clear();
            if (Changed != null)
            {
                Changed(this, new ObservableEventArgs(ObservableEventArgs.ObservableChangeType.Removed));
            }
        }

        /// <summary>
        /// Runs when the deserialization has finished.
        /// </summary>
        /// <param name="sender">The sender.</param>
        public override void OnDeserialization(object sender)
        {
            // Deserialization reports Added once for the whole restored content, not once per
            // entry.
            base.OnDeserialization(sender);
            if (Changed != null)
            {
                Changed(this, new ObservableEventArgs(ObservableEventArgs.ObservableChangeType.Added));
            }
        }

        /// <summary>
        /// Removes the item with the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        public new bool Remove(TKey key)
        {
            // Changed is raised only when a key was actually removed; a missing key returns false
            // silently.
            if (base.Remove(key))
            {
                if (Changed != null)
                {
                    Changed(this, new ObservableEventArgs(ObservableEventArgs.ObservableChangeType.Removed));
                }

                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Container for observable event args
    /// </summary>
    public sealed class ObservableEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the type of the change.
        /// </summary>
        /// <value>
        /// The type of the change.
        /// </value>
        public ObservableChangeType ChangeType { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableEventArgs"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        internal ObservableEventArgs(ObservableChangeType type)
        {
            // The constructor is internal, so only this assembly can create these arguments.
            ChangeType = type;
        }

        /// <summary>
        /// Type of the Change of the observable object
        /// </summary>
        public enum ObservableChangeType
        {
            /// <summary>
            /// Something was added to the backing dictionary or list
            /// </summary>
            Added,

            /// <summary>
            /// Something was Removed from the backing dictionary or list
            /// </summary>
            Removed
        }
    }
}
