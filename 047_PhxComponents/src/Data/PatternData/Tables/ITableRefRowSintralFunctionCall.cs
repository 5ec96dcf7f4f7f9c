using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for a reference to the SintralFunctionCall table.
/// </summary>
public interface ITableRefRowSintralFunctionCall :
    ITableRefBase<ITableItemRefRowSintralFunctionCall>
{
    /// <summary>
    /// Gets a reference to the pattern projet.
    /// </summary>
    [NotNull]
    IPatternProjectData PatternProject { get; }

    /// <summary>
    /// Gets the next free key.
    /// </summary>
    /// <returns>The next free key.</returns>
    Key16 GetNextFreeKey();

    /// <summary>
    /// Loads the template from a specific xml node.
    /// </summary>
    /// <param name="node">The xml node.</param>
    /// <param name="doOverwriteExisting">Specifies whether existing items are to be replaced.</param>
    /// <returns>Successful or not.</returns>
    bool LoadTemplate([NotNull] YElement node, bool doOverwriteExisting = false);
}
