using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the YCTrack table.
/// </summary>
public interface ITableRefYcTrack :
    ITableRefBase<ITableItemRefYcTrack>
{
    /// <summary>
    /// Gets Order;
    /// </summary>
    [NotNull]
    IOrderData Order { get; }

    /// <summary>
    /// Gets the next free key.
    /// </summary>
    /// <returns>The next free key.</returns>
    Key16 GetNextFreeKey();
}
