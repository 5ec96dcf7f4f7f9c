using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Grading;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the Measurement table.
/// </summary>
public interface ITableRefMeasurement :
    ITableRefBase<ITableItemRefMeasurement>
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

    /// <summary>
    /// Creates a new table item.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="description">The description.</param>
    /// <param name="isPrintOut">Specifies whether the item is printed out.</param>
    /// <returns>The assigned table item.</returns>
    ITableItemRefMeasurement CreateItem(Key16 key, string description, bool isPrintOut);
}
