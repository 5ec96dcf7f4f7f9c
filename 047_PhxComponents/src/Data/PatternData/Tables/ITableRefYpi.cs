using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the Ypi table.
/// </summary>
public interface ITableRefYpi :
    ITableRefParameterBase<ITableItemRefYpi>
{
    /// <summary>
    /// Gets the next free YPI index.
    /// </summary>
    /// <returns>The next free YPI index.</returns>
    ushort? GetNextFreeYpiIndex();

    /// <summary>
    /// Loads the template from a specific xml node.
    /// </summary>
    /// <param name="node">The xml node.</param>
    /// <param name="doOverwriteExisting">Specifies whether existing items are to be replaced.</param>
    /// <returns>Successful or not.</returns>
    bool LoadTemplate([NotNull] YElement node, bool doOverwriteExisting = false);
}
