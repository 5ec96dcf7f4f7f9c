using Phx.Components.Data.PatternData.PatternProject;

using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
///   Collection of <see cref="TableItemRefYci"/>.
/// </summary>
internal class TableRefYci(
    // SYNC-REFPATTERNELEMENTTABLECONSTRUCTORARGLIST (declaration)
    [NotNull] PatternProjectData patternProject)
    : TableRefParameterBase<ITableItemRefYci>(patternProject), ITableRefYci
{
    /// <inheritdoc />
    public override ITableItemRefYci CreateItem()
        // SYNC-REFPATTERNELEMENTTABLECONSTRUCTORARGLIST (create)
        => new TableItemRefYci(null);

    /// <inheritdoc />
    public override TableKind Kind => TableKind.Yci;

    #region special featureyc

    /// <summary>
    /// Returns the lowest YCI index from 1 to 20 that no item uses, or null when all 20 are taken.
    /// An empty table returns 1.
    /// </summary>
    public ushort? GetNextFreeYciIndex()
    {
        if (items.Count == 0)
        {
            return 1;
        }

        for (ushort index = 1; index <= 20; index++)
        {
            if (Items.All(a => a.YciIndex != index))
            {
                return index;
            }
        }
        return null;
    }

    /// <summary>
    ///   Current <see cref="ITableItemRefYci" /> (<see cref="ITableItemRefYci.ItemType" /> == <see cref="TableItemYciType.Direct" />) or <see langword="null" />.
    /// </summary>
    public ITableItemRefYci? Yc
        => items.Values.Cast<ITableItemRefYci>().FirstOrDefault(a => a.ItemType == TableItemYciType.Direct);

    /// <summary>
    ///   Special handling for <see cref="TableItemYciType.Direct" />.
    ///   Only one <see cref="TableItemYciType.Direct" /> is allowed.
    /// </summary>
    public override bool Add(ITableItemRefYci item)
        => (item.ItemType == TableItemYciType.Direct && Yc != null) || Add(item, true);
    #endregion
}
