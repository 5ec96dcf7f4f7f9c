using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the StitchLength table.
/// </summary>
public interface ITableRefStitchLength :
    ITableRefParameterBase<ITableItemRefStitchLength>
{
    /// <summary>
    /// Gets the next free NP index.
    /// </summary>
    /// <returns>The next free NP index.</returns>
    ushort? GetNextFreeNPIndex();

    /// <summary>
    /// Loads the template from a specific xml node.
    /// </summary>
    /// <param name="node">The xml node.</param>
    /// <param name="gaugeId">The identifier of the gauge.</param>
    /// <param name="doOverwriteExisting">Specifies whether existing items are to be replaced.</param>
    /// <returns>Successful or not.</returns>
    bool LoadTemplate([NotNull] YElement node, byte gaugeId, bool doOverwriteExisting = false);

    /// <summary>
    /// Loads the template from a specific xml node.
    /// </summary>
    /// <param name="node">The xml node.</param>
    /// <param name="doOverwriteExisting">Specifies whether existing items are to be replaced.</param>
    /// <returns>Successful or not.</returns>
    bool LoadTemplate([NotNull] YElement node, bool doOverwriteExisting = false);
}
