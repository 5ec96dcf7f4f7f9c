using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the MultiSystemColor table.
/// </summary>
public interface ITableRefMultiSystemColor :
    ITableRefBase<ITableItemRefMultiSystemColor>
{
    /// <summary>
    /// Gets PatternProject;
    /// </summary>
    [NotNull]
    IPatternProjectData PatternProject { get; }
}
