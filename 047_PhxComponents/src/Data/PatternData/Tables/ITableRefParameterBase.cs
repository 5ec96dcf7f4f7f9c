using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for a Table having a Parameter without index.
/// </summary>
public interface ITableRefParameterBase :
    ITableRefBase
{
    /// <summary>
    /// Retrieves the next free key.
    /// </summary>
    /// <returns>The next free key.</returns>
    Key16 GetNextFreeKey();

    /// <summary>
    /// Gets access to the used pattern project data.
    /// </summary>
    [NotNull]
    IPatternProjectData PatternProject { get; }
}

/// <summary>
/// Interface for a Table having a Parameter without index, typed by its items.
/// </summary>
public interface ITableRefParameterBase<T> : ITableRefParameterBase, ITableRefBase<T>
    where T : ITableItemRefBase
{
}
