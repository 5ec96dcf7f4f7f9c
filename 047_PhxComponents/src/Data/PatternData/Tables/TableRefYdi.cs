/*
 * Keeps the Ydi items, hands out free Ydi indexes, and exposes Yd, which is the first item whose
 * type is Yd, or null when no item has that type.
 */
using Phx.Components.Data.PatternData.PatternProject;

using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
///   Collection of <see cref="TableItemRefYdi" />.
/// </summary>
internal class TableRefYdi(
    // SYNC-REFPATTERNELEMENTTABLECONSTRUCTORARGLIST (declaration)
    [NotNull] PatternProjectData patternProject)
    : TableRefParameterBase<ITableItemRefYdi>(patternProject), ITableRefYdi
{
    /// <inheritdoc />
    public override ITableItemRefYdi CreateItem()
        // SYNC-REFPATTERNELEMENTTABLECONSTRUCTORARGLIST (create)
        => new TableItemRefYdi(null);

    /// <inheritdoc />
    public override TableKind Kind => TableKind.Ydi;

    #region special featureyd

    /// <summary>
    /// Returns the lowest of 1 to 20 not used as YdiIndex by any item; with 1 to 3 used the result
    /// is 4, and null means all 20 are taken. An empty table gets 1 at once.
    /// </summary>
    public ushort? GetNextFreeYdiIndex()
    {
        if (items.Count == 0)
        {
            return 1;
        }

        for (ushort index = 1; index <= 20; index++)
        {
            if (Items.All(a => a.YdiIndex != index))
            {
                return index;
            }
        }
        return null;
    }

    /// <summary>
    ///   Current <see cref="ITableItemRefYdi" /> (<see cref="ITableItemRefYdi.ItemType" /> == <see cref="TableItemYdiType.Yd" />) or <see langword="null" />.
    /// </summary>
    public ITableItemRefYdi? Yd
        => items.Values.Cast<ITableItemRefYdi>().FirstOrDefault(a => a.ItemType == TableItemYdiType.Yd);
    #endregion
}
