using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// FournisseurGroup table.
/// </summary>
public interface ITableRefFournisseurGroup :
    ITableRefBase<ITableItemRefFournisseurGroup>
{
    /// <summary>
    /// Gets the associated order data.
    /// </summary>
    [CanBeNull]
    IOrderData Order { get; }

    /// <summary>
    /// Searches for a free key in the table and returns it.
    /// </summary>
    Key16 GetNextFreeKey();
}
