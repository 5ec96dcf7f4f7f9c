/*
 * Stores custom metadata items under string keys in a dictionary, and every access runs under a
 * lock on that dictionary. CopyTo gives a target its own dictionary, built from this one's
 * entries.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data.PatternData.Collections;

namespace Phx.Components.Data.PatternData.CustomMeta
{
    internal class CustomMetaDataBase : ICustomMetaDataBase
    {
        private Dictionary<String, CustomMetaDataItem> customData;

        protected CustomMetaDataBase()
        {
            this.customData = new Dictionary<String, CustomMetaDataItem>();
        }

        public void SetCustomMetaData(String key, CustomMetaDataItem value)
        {
            lock (this.customData)
            {
                // An existing key is overwritten rather than rejected.
                this.customData[key] = value;
            }
        }

        public CustomMetaDataItem GetCustomMetaData(String key)
        {
            lock (this.customData)
            {
                CustomMetaDataItem value;
                if (this.customData.TryGetValue(key, out value))
                {
                    return value;
                }
            }

            // This returns null both for a missing key and for a key whose stored value is null.
            return null;
        }

        public IReadOnlyCollection<KeyValuePair<string, CustomMetaDataItem>> CustomMetaDataItems
        {
            get 
            {
                lock (this.customData)
                {
                    // A snapshot copy is returned, so callers can enumerate it outside the lock
                    // while other threads keep changing the original.
                    return new Dictionary<String, CustomMetaDataItem>(this.customData); 
                }
            }
        }

        public Boolean RemoveCustomMetaData(String key)
        {
            lock (this.customData)
            {
                if (this.customData.ContainsKey(key))
                {
                    return this.customData.Remove(key);
                }
            }

            return false;
        }

        /// <summary>
        /// The target's previous entries are discarded, not merged. Each non-null value is copied
        /// through PhxClone, and null values are kept as null.
        /// </summary>
        internal void CopyTo(CustomMetaDataBase target)
        {
            target.customData = new Dictionary<string, CustomMetaDataItem>();

            lock (this.customData)
            {
                foreach (var item in this.customData)
                {
                    var value = item.Value;
                    target.customData.Add(item.Key, value != null ? 
                        value.PhxClone() : item.Value);
                }
            }
        }
    }
}
