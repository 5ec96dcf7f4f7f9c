using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the PresserFootCorrection table.
/// </summary>
public interface ITableRefPresserFootCorrection :
    ITableRefParameterBase<ITableItemRefPresserFootCorrection>
{

    /// <summary>
    /// Gets the next free ESCI index.
    /// </summary>
    /// <returns>The next free ESCI index.</returns>
    ushort? GetNextFreeESCIIndex();

    /// <summary>
    /// Loads the template from a specific xml node.
    /// </summary>
    /// <param name="node">The xml node.</param>
    /// <param name="doOverwriteExisting">Specifies whether existing items are to be replaced.</param>
    /// <returns>Successful or not.</returns>
    bool LoadTemplate([NotNull] YElement node, bool doOverwriteExisting = false);
}
