using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the MultiSystemYarnCarrier table.
/// </summary>
public interface ITableRefMultiSystemYarnCarrier :
    ITableRefBase<ITableItemRefMultiSystemYarnCarrier>
{
    /// <summary>
    /// Gets Order;
    /// </summary>
    [NotNull]
    IOrderData Order { get; }
}
