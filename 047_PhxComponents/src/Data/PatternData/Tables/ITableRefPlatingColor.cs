using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the PlatingColor table.
/// </summary>
public interface ITableRefPlatingColor :
    ITableRefBase<ITableItemRefPlatingColor>
{
    /// <summary>
    /// Gets PatternProject;
    /// </summary>
    [NotNull]
    IPatternProjectData PatternProject { get; }

    /// <summary>
    /// Loads the template from a specific xml node.
    /// </summary>
    /// <param name="node">Xml node.</param>
    /// <param name="doOverwriteExisting">Specifies whether existing items are to be replaced.</param>
    /// <returns>True if loading was successful, otherwise false.</returns>
    bool LoadTemplate([NotNull] YElement node, bool doOverwriteExisting = false);
}
