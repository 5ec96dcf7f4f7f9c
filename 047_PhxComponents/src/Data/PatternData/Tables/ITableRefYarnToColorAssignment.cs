using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the YarnToColorAssignment table.
/// </summary>
public interface ITableRefYarnToColorAssignment :
    ITableRefBase<ITableItemRefYarnToColorAssignment>
{
    /// <summary>
    /// Gets PatternProject;
    /// </summary>
    [NotNull]
    IPatternProjectData PatternProject { get; }

    /// <summary>
    /// Gets the next free main key.
    /// </summary>
    /// <returns>The next free main key.</returns>
    Key16 GetNextFreeMainKey();

    /// <summary>
    /// Gets the next free sub key for the main key.
    /// </summary>
    /// <param name="mainKey">The main key.</param>
    /// <returns>The next free sub key.</returns>
    Key16 GetNextFreeSubKey(Key16 mainKey);

    /// <summary>
    /// Loads the template from a specific xml node.
    /// </summary>
    /// <param name="node">The xml node.</param>
    /// <param name="doOverwriteExisting">Specifies whether existing items are to be replaced.</param>
    /// <returns>Successful or not.</returns>
    bool LoadTemplate([NotNull] YElement node, bool doOverwriteExisting = false);
}
