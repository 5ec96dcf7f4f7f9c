using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the SinglePatternGroup table.
/// </summary>
public interface ITableRefSinglePatternGroup :
    ITableRefBase<ITableItemRefSinglePatternGroup>
{
    /// <summary>
    /// Gets PatternProject;
    /// </summary>
    [NotNull]
    IPatternProjectData PatternProject { get; }

    /// <summary>
    /// Gets the next free key.
    /// </summary>
    /// <returns>The next free key.</returns>
    Key16 GetNextFreeKey();
}
