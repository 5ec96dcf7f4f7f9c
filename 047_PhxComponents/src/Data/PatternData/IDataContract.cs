using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData;

/// <summary>
/// Common interface used for data container handling
/// </summary>
public interface IDataContract
{
    /// <summary>
    /// Saves the contract's data into a given <paramref name="targetNode" />. The new data will be added to
    /// <paramref name="targetNode" /> as child nodes.
    /// </summary>
    /// <returns>null if nothing was saved, else the saved node under <paramref name="targetNode" />.</returns>
    [CanBeNull]
    YElement Save([NotNull] IStorageSchema schema, [NotNull] YElement targetNode);

    /// <summary>
    /// Loads the data container of this object using the given <paramref name="node" />.
    /// </summary>
    /// <param name="node">
    /// The xml node with the data. The method akzepts the node exactly matching to the
    /// data object, no further loading will be done.
    /// </param>
    /// <returns>true if OK, else false.</returns>
    /// <remarks>
    /// Never forget to call existing base class's <see cref="Load" />-Methods!
    /// </remarks>
    bool Load([NotNull] YElement node);
}
