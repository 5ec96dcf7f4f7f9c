using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData;

/// <summary>
/// Provides meta data for a pattern or a module
/// </summary>
public interface IMetaData : IDataContract
{
    /// <summary>
    /// Notification to consumers of <see cref="IMetaData" /> interface that it has been changed.
    /// </summary>
    event EventHandler<MetaDataChangedEvent> Changed;

    /// <summary>
    /// Sets custom metadata for a specific state (using XPath)
    /// </summary>
    void SetCustomMetaData(string key, CustomMetaDataItem value);

    /// <summary>
    /// Gets custom metadata for a specific state
    /// </summary>
    CustomMetaDataItem GetCustomMetaData(string key);

    /// <summary>
    /// Gets custom metadata for pattern
    /// </summary>
    public IReadOnlyCollection<KeyValuePair<string, CustomMetaDataItem>> CustomMetaData { get; }

    /// <summary>
    /// Removes metadata with the given key
    /// </summary>
    bool RemoveMetaData(string key);

    /// <summary>
    /// Removes custom metadata with the given key
    /// </summary>
    bool RemoveCustomMetaData(string key);
}
