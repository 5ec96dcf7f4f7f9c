using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Grading;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the Formula table.
/// </summary>
public interface ITableRefFormula :
    ITableRefBase<ITableItemRefFormula>
{
    /// <summary>
    /// Gets the grading data.
    /// </summary>
    [NotNull]
    IGradingData GradingData { get; }

    /// <summary>
    /// Gets the next available main key.
    /// </summary>
    /// <returns>The next available main key.</returns>
    Key16 GetNextFreeMainKey();
}
