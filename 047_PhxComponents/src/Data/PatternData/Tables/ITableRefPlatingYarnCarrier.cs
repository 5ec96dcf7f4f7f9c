using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the PlatingYarnCarrier table.
/// </summary>
public interface ITableRefPlatingYarnCarrier :
    ITableRefBase<ITableItemRefPlatingYarnCarrier>
{
    /// <summary>
    /// Gets Order;
    /// </summary>
    [NotNull]
    IOrderData Order { get; }
}
