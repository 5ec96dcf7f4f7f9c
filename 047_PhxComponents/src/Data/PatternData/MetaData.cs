using System.Collections.ObjectModel;
namespace Phx.Components.Data.PatternData
{
    using Infrastructure;
    using JetBrains.Annotations;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using System.Xml.Linq;

    /// <summary>
    /// Class MetaData. Implements the <see cref="IMetaData" />.
    /// </summary>
    /// <seealso cref="IMetaData" />
    internal abstract class MetaData : IMetaData, IDataContract
    {
        #region Members

        /// <summary>
        /// The meta data
        /// </summary>
        private ObservableDictionary<string, object> metaData;

        /// <summary>
        /// The custom entries are guarded by locking the dictionary itself. The observable metadata
        /// uses a separate lock.
        /// </summary>
        private Dictionary<string, CustomMetaDataItem> customData;

        /// <summary>
        /// The changed event
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();
        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MetaData"/> class.
        /// </summary>
        protected MetaData()
        {
            metaData = new ObservableDictionary<string, object>();
            customData = new Dictionary<string, CustomMetaDataItem>();
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when [changed].
        /// </summary>
        public event EventHandler<MetaDataChangedEvent> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        #endregion

        #region methods

        public void SetCustomMetaData(string key, CustomMetaDataItem value)
        {
            lock (customData)
            {
                customData[key] = value;
            }
        }

        public CustomMetaDataItem GetCustomMetaData(string  key)
        {
            lock (customData)
            {
                if (customData.TryGetValue(key, out var result))
                {
                    return result;
                }

                return null;
            }
        }

        public IReadOnlyCollection<KeyValuePair<string, CustomMetaDataItem>> CustomMetaData
        {
            get
            {
                lock (customData)
                {
                    // Returns a snapshot taken under this lock, so later enumeration does not touch
                    // the live dictionary.
                    return new List<KeyValuePair<string, CustomMetaDataItem>>(customData);
                }
            }
        }
        /// <summary>
        /// Removes the meta data.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns><c>true</c> if meta data removed, <c>false</c> if not</returns>
        public bool RemoveMetaData(string key)
        {
            // The check and the removal here are under the metadata lock used by SetMetaData.
            lock (metaData)
            {
                if (!metaData.ContainsKey(key))
                {
                    return false;
                }

                if (ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled)
                {
                    metaData.Remove(key);
                    // The change event carries an empty property name, so handlers cannot tell which
                    // key was removed.
                    changedEvent.FireEvent(this, new MetaDataChangedEvent(this, MetaDataChangedEvent.ChangeKind.Changed,
                        new MetaDataEncapsulatedProperty(string.Empty)));
                }
                else
                {
                    metaData.Remove(key);
                }

                return true;
            }
        }

        /// <summary>
        /// Removes the custom meta data.
        /// </summary>
        /// <param name="key">The key.</param>
	    public bool RemoveCustomMetaData(string key)
        {
	        lock (customData)
	        {
                if (customData.ContainsKey(key))
                {
                    // Returns the result of Remove, which is true because the key was just seen
                    // under the same lock.
                    return customData.Remove(key);
                }

                return false;
	        }
        }

        /// <summary>
        /// Sets meta data.
        /// </summary>
        /// <typeparam name="T">Type of value.</typeparam>
        /// <param name="key">Meta data key.</param>
        /// <param name="value">A value.</param>
        /// <param name="sendChangeMessage">If true, Changed event will be raised.</param>
        /// <param name="callerName">Set the default value for callerName.</param>
        public void SetMetaData<T>(Enum key, T value, bool sendChangeMessage = true,
            [CallerMemberName] string callerName = "")
        {
            lock (metaData)
            {
                // Setting a reference type to null removes the key instead of storing null. Value
                // types are always stored.
                if (typeof(T).IsClass && value == null)
                {
                    RemoveMetaData(key.ToString());
                    return;
                }

                // if key allready exist and have the same value, then skip setting
                if (metaData.ContainsKey(key.ToString()) && Equals(metaData[key.ToString()], value))
                {
                    // Skipping an unchanged value also suppresses the change event.
                    return;
                }

                metaData[key.ToString()] = value;
                // The event fires only when both the global setting and the caller allow it, and
                // it is raised while the lock is held.
                if (ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled && sendChangeMessage)
                {
                    changedEvent.FireEvent(this, new MetaDataChangedEvent(this, MetaDataChangedEvent.ChangeKind.Changed,
                        new MetaDataEncapsulatedProperty(callerName)));
                }
            }
        }

        /// <summary>
        /// Gets the meta data.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">The key.</param>
        /// <returns>T.</returns>
        /// <exception cref="KeyNotFoundException"></exception>
        /// <exception cref="InvalidCastException"></exception>
        public T GetMetaData<T>(Enum key)
        {
            if (!metaData.TryGetValue(key.ToString(), out var item))
            {
                throw new KeyNotFoundException();
            }

            if (item == null)
            {
                // A stored null returns the default of T instead of throwing.
                return default(T);
            }

            // Requires an exact runtime type match, so a derived type or a boxed different numeric
            // type throws even when a cast would succeed.
            if (item.GetType() != typeof(T))
            {
                throw new InvalidCastException();
            }

            return (T)item;
        }

        /// <summary>
        /// Sets meta data.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="callerName">Name of the caller.</param>
        internal void SetMetaData<T>(String key, T value, [CallerMemberName] string callerName = "")
        {
            // Unlike the enum overload, this stores null and equal values as they are and always
            // raises the event when events are enabled.
            lock (metaData)
            {
                metaData[key] = value;
                if (ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled)
                {
                    changedEvent.FireEvent(this, new MetaDataChangedEvent(this, MetaDataChangedEvent.ChangeKind.Changed,
                        new MetaDataEncapsulatedProperty(callerName)));
                }
            }
        }

        /// <summary>
        /// Gets an meta data.
        /// </summary>
        /// <typeparam name="T">Type of items.</typeparam>
        /// <param name="key">Meta data key.</param>
        /// <returns>A value.</returns>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException"></exception>
        /// <exception cref="System.InvalidCastException"></exception>
        internal T GetMetaData<T>(String key)
        {
            if (!metaData.TryGetValue(key, out var item))
            {
                throw new KeyNotFoundException();
            }

            if (item == null)
            {
                return default(T);
            }

            if (item.GetType() != typeof(T))
            {
                throw new InvalidCastException();
            }

            return (T)item;
        }

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="target">The target.</param>
        internal void CopyTo([NotNull] MetaData target)
        {
            // The target's previous contents are discarded. Metadata values are copied by
            // reference, while custom items are cloned where possible.
            target.metaData = new ObservableDictionary<string, object>();
            target.customData = new Dictionary<string, CustomMetaDataItem>();
            foreach (var m in metaData)
            {
                target.metaData.Add(m.Key, m.Value);
            }
            lock (customData)
            {
                foreach (var m in customData)
                {
                    CustomMetaDataItem value = m.Value;
                    // Falls back to the original item when it is null or when the clone returns
                    // null.
                    target.customData.Add(m.Key, value?.PhxClone() ?? m.Value);
                }
            }
        }

        /// <summary>
        /// Determines whether this instance contains an item with the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns><c>true</c> if this instance is exist the specified key; otherwise, <c>false</c>.</returns>
        protected bool IsExist(string key)
        {
            return metaData.ContainsKey(key);
        }

        /// <summary>
        /// Determines whether [is exist] [the specified key].
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns><c>true</c> if [is exist] [the specified key]; otherwise, <c>false</c>.</returns>
        protected bool IsExist(Enum key)
        {
            return metaData.ContainsKey(key.ToString());
        }

        /// <summary>
        /// Gets a value indicating whether [is empty].
        /// </summary>
        /// <value><c>true</c> if [is empty]; otherwise, <c>false</c>.</value>
        protected bool IsEmpty => metaData.Count == 0;

        /// <summary>
        /// Saves the item.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>YElement.</returns>
        protected YElement SaveItem(Enum key)
        {
            YElement element = null;
            if (metaData.ContainsKey(key.ToString()))
            {
                // Writes the value through ToString, so the key must not hold a null value or this
                // throws.
                element = new YElement(key.ToString()) { Value = metaData[key.ToString()].ToString() };
            }

            return element;
        }

        /// <summary>
        /// Saves data into specified <paramref name="targetNode" />.
        /// </summary>
        /// <param name="schema">An accurate schema version.</param>
        /// <param name="targetNode">An XmlNode where cuurent data will be saved.</param>
        /// <returns>XmlNode where current data is saved.</returns>
        /// <exception cref="VersionNotFoundException"></exception>
        public abstract YElement Save(IStorageSchema schema, YElement targetNode);
        /// <summary>
        /// Loads the specified node.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>
        ///   <c>true</c> if successful; otherwise <c>false</c>.
        /// </returns>
        public abstract bool Load(YElement node);
        #endregion

        /// <summary>
        /// Encapsulated PropertyChanged.
        /// </summary>
        [DebuggerDisplay("Property = {PropertyName}")]
        internal class MetaDataEncapsulatedProperty : MetaDataChangedEvent.IMetaDataEncapsulatedProperty
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="MetaDataEncapsulatedProperty" /> class.
            /// </summary>
            /// <param name="name">The name.</param>
            public MetaDataEncapsulatedProperty(string name)
            {
                PropertyName = name;
            }

            /// <summary>
            /// Gets the name of the property.
            /// </summary>
            /// <value>The name of the property.</value>
            public string PropertyName { get; }

            /// <summary>
            /// Determines whether the specified property expression is property.
            /// </summary>
            /// <typeparam name="TResult">The type of the t result.</typeparam>
            /// <param name="propertyExpression">The property expression.</param>
            /// <returns><c>true</c> if the specified property expression is property; otherwise, <c>false</c>.</returns>
            public bool IsProperty<TResult>(Expression<Func<TResult>> propertyExpression)
            {
                // Only a plain member access such as () => Prop is accepted. Any other expression
                // shape throws InvalidCastException.
                var member = (MemberExpression)propertyExpression.Body;
                return member.Member.Name == PropertyName;
            }
        }
    }
}
