namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the Jacquard table.
/// </summary>
public interface ITableRefJacquard :
    ITableRefBase<ITableItemRefJacquard>
{
    /// <summary>
    /// Gets the next free main key.
    /// </summary>
    /// <returns>The next free main key.</returns>
    Key16 GetNextFreeMainKey();

    /// <summary>
    /// Gets the next free sub key.
    /// </summary>
    /// <param name="mainKey">The main key.</param>
    /// <returns>The next free sub key.</returns>
    Key16 GetNextFreeSubKey(Key16 mainKey);

    /// <summary>
    /// Gets the next sort index.
    /// </summary>
    /// <returns>The next sort index.</returns>
    ushort GetNextSortIndex();
}
