using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the Ycli table.
/// </summary>
public interface ITableRefYcli :
    ITableRefParameterBase<ITableItemRefYcli>
{
    /// <summary>
    /// Gets the next free YCLI index.
    /// </summary>
    /// <returns>The next free YCLI index.</returns>
    ushort? GetNextFreeYcliIndex();

    /// <summary>
    /// Gets a reference to table TableRefYcli;
    /// </summary>
    ITableItemRefYcli Ycl { get; }

    /// <summary>
    /// Loads the template from a specific xml node.
    /// </summary>
    /// <param name="node">The xml node.</param>
    /// <param name="doOverwriteExisting">Specifies whether existing items are to be replaced.</param>
    /// <returns>Successful or not.</returns>
    bool LoadTemplate([NotNull] YElement node, bool doOverwriteExisting = false);
}
