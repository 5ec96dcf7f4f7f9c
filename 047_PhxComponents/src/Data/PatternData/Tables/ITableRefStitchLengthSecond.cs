using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the StitchLengthSecond table.
/// </summary>
public interface ITableRefStitchLengthSecond :
    ITableRefParameterBase<ITableItemRefStitchLengthSecond>
{
    /// <summary>
    /// Gets the next free NPS index.
    /// </summary>
    /// <returns>The next free NPS index.</returns>
    ushort? GetNextFreeNPSIndex();

    /// <summary>
    /// Loads the template from a specific xml node.
    /// </summary>
    /// <param name="node">The xml node.</param>
    /// <param name="doOverwriteExisting">Specifies whether existing items are to be replaced.</param>
    /// <returns>Successful or not.</returns>
    bool LoadTemplate([NotNull] YElement node, bool doOverwriteExisting = false);
}
