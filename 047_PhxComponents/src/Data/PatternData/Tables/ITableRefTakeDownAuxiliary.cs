using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the TakeDownAuxiliary table.
/// </summary>
public interface ITableRefTakeDownAuxiliary :
    ITableRefParameterBase<ITableItemRefTakeDownAuxiliary>
{
    /// <summary>
    /// Gets the next free WPF index.
    /// </summary>
    /// <returns>The next free WPF index.</returns>
    [Pure]
    ushort? GetNextFreeWPFIndex();

    /// <summary>
    /// Loads the template from a specific xml node.
    /// </summary>
    /// <param name="node">The xml node.</param>
    /// <param name="doOverwriteExisting">Specifies whether existing items are to be replaced.</param>
    /// <returns>Successful or not.</returns>
    bool LoadTemplate([NotNull] YElement node, bool doOverwriteExisting = false);
}
