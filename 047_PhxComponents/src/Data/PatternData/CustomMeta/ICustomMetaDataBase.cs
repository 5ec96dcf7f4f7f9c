/*
 * Defines a store of CustomMetaDataItem values keyed by string. Values are set, read and removed
 * one key at a time, and a read-only view lists every key/value pair.
 */
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.CustomMeta
{
    using System;
    using System.Collections.Generic;


    public interface ICustomMetaDataBase
    {
        void SetCustomMetaData(String key, CustomMetaDataItem value);

        CustomMetaDataItem GetCustomMetaData(String key);

        IReadOnlyCollection<KeyValuePair<String, CustomMetaDataItem>> CustomMetaDataItems { get; }

        Boolean RemoveCustomMetaData(String key);
    }
}
