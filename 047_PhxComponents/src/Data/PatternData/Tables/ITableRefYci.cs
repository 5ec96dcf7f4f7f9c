using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the Yci table.
/// </summary>
public interface ITableRefYci :
    ITableRefParameterBase<ITableItemRefYci>
{
    /// <summary>
    /// Gets the next free YCI index.
    /// </summary>
    /// <returns>The next free YCI index.</returns>
    ushort? GetNextFreeYciIndex();

    /// <summary>
    /// Gets a reference to table TableRefYc;
    /// </summary>
    ITableItemRefYci Yc { get; }

    /// <summary>
    /// Loads the template from a specific xml node.
    /// </summary>
    /// <param name="node">The xml node.</param>
    /// <param name="doOverwriteExisting">Specifies whether existing items are to be replaced.</param>
    /// <returns>Successful or not.</returns>
    bool LoadTemplate([NotNull] YElement node, bool doOverwriteExisting = false);
}
