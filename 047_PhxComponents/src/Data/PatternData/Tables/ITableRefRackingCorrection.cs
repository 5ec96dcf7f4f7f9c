using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the RackingCorrection table.
/// </summary>
public interface ITableRefRackingCorrection :
    ITableRefParameterBase<ITableItemRefRackingCorrection>
{

    /// <summary>
    /// Gets the next free VCI index.
    /// </summary>
    /// <returns>The next free VCI index.</returns>
    ushort? GetNextFreeVCIIndex();

    /// <summary>
    /// Loads the template from a specific xml node.
    /// </summary>
    /// <param name="node">The xml node.</param>
    /// <param name="doOverwriteExisting">Specifies whether existing items are to be replaced.</param>
    /// <returns>Successful or not.</returns>
    bool LoadTemplate([NotNull] YElement node, bool doOverwriteExisting = false);
}
