using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the YarnFeeding table.
/// </summary>
public interface ITableRefYarnFeeding :
    ITableRefBase<ITableItemRefYarnFeeding>
{
    /// <summary>
    /// Gets the knitting project to which this table belongs.
    /// </summary>
    [NotNull]
    IOrderData Order { get; }

    /// <summary>
    /// Retrieves the next free key.
    /// </summary>
    /// <returns>The next free key.</returns>
    Key16 GetNextFreeKey();
}
