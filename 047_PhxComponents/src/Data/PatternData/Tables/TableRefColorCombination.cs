using System;
using JetBrains.Annotations;
using Phx;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Reference-Table for the ColorCombinations
/// </summary>
internal class TableRefColorCombination : TableRefBase<ITableItemRefColorCombination>, ITableRefColorCombination
{
    #region - Constructor -
    /// <summary>
    /// Default Constructor.
    /// </summary>
    /// <param name="singlePattern">the singlePattern</param>
    public TableRefColorCombination([NotNull] SinglePatternData singlePattern)
        : base(singlePattern)
    {
    }
    #endregion // - Constructor -
    #region - Properties -
    ISinglePatternData ITableRefColorCombination.SinglePattern => (ISinglePatternData)Presenter;

    /// <summary>
    /// Gets the single pattern.
    /// </summary>
    [NotNull]
    internal SinglePatternData SinglePattern => (SinglePatternData)Presenter;
    #endregion // - Properties -

    #region - Methods -
    /// <summary>
    /// Creates the item.
    /// </summary>
    /// <returns>ITableItemRefColorCombination instance</returns>
    public override ITableItemRefColorCombination CreateItem()
    {
        return new TableItemRefColorCombination(null);
    }
    public override TableKind Kind => TableKind.ColorCombination;

    /// <summary>
    /// Gets the next free key.
    /// </summary>
    public Key16 GetNextFreeKey()
    {
        // Keys are numbered 1 to 65534, and the lowest free one is returned, so gaps are reused.
        for (ushort i = 1; i < ushort.MaxValue; i++)
        {
            var key = new Key16(i);
            // The lock is taken for each probe, not for the whole search. A key found free can be
            // taken by another thread before the caller adds it.
            lock (items)
            {
                if (!items.ContainsKey(key))
                {
                    return key;
                }
            }
        }
        // All 65534 keys are in use. Unlike the other tables, this method throws instead of
        // returning Empty.
        throw new NotFiniteNumberException("no more free keys available");
    }

    #endregion // - Methods -
}
