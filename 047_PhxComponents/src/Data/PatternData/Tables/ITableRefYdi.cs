using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the Ydi table.
/// </summary>
public interface ITableRefYdi :
    ITableRefParameterBase<ITableItemRefYdi>
{
    /// <summary>
    /// Gets the next free YDI index.
    /// </summary>
    /// <returns>The next free YDI index.</returns>
    ushort? GetNextFreeYdiIndex();

    /// <summary>
    /// Gets a reference to table TableRefYc;
    /// </summary>
    ITableItemRefYdi Yd { get; }

    /// <summary>
    /// Loads the template from a specific xml node.
    /// </summary>
    /// <param name="node">The xml node.</param>
    /// <param name="doOverwriteExisting">Specifies whether existing items are to be replaced.</param>
    /// <returns>Successful or not.</returns>
    bool LoadTemplate([NotNull] YElement node, bool doOverwriteExisting = false);
}
