using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Grading;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the GradingPoint table.
/// </summary>
public interface ITableRefGradingPoint :
    ITableRefBase<ITableItemRefGradingPoint>
{
    /// <summary>
    /// Gets the grading data.
    /// </summary>
    [NotNull]
    IGradingData GradingData { get; }

    /// <summary>
    /// Gets the next free main key.
    /// </summary>
    /// <returns>The next free main key.</returns>
    Key16 GetNextFreeMainKey();
}
