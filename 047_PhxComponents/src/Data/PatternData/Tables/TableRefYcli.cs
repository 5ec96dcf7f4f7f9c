using Phx.Components.Data.PatternData.PatternProject;

using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
///   Collection of <see cref="TableItemRefYcli"/>.
/// </summary>
internal class TableRefYcli(
    // SYNC-REFPATTERNELEMENTTABLECONSTRUCTORARGLIST (declaration)
    [NotNull] PatternProjectData patternProject)
    : TableRefParameterBase<ITableItemRefYcli>(patternProject), ITableRefYcli
{
    /// <inheritdoc />
    public override ITableItemRefYcli CreateItem()
        // SYNC-REFPATTERNELEMENTTABLECONSTRUCTORARGLIST (create)
        => new TableItemRefYcli(null);

    /// <inheritdoc />
    public override TableKind Kind => TableKind.Ycli;

    #region special featureyc

    /// <summary>
    /// Returns the lowest YCLI index from 1 to 20 that no item uses, or null when all 20 are taken.
    /// An empty table returns 1.
    /// </summary>
    public ushort? GetNextFreeYcliIndex()
    {
        if (items.Count == 0)
        {
            return 1;
        }

        for (ushort index = 1; index <= 20; index++)
        {
            if (Items.All(item => item.YcliIndex != index))
            {
                return index;
            }
        }
        return null;
    }

    /// <summary>
    ///   Current <see cref="TableItemRefYcli" /> (<see cref="TableItemRefYcli.ItemType" /> == <see cref="TableItemYcliType.Direct" />) or <see langword="null" />.
    /// </summary>
    public ITableItemRefYcli? Ycl
        => items.Values.Cast<ITableItemRefYcli>().FirstOrDefault(item => item.ItemType == TableItemYcliType.Direct);

    /// <summary>
    ///   Special handling for <see cref="TableItemYcliType.Direct" />.
    ///   Only one <see cref="TableItemYcliType.Direct" /> is allowed.
    /// </summary>
    public override bool Add(ITableItemRefYcli item)
        => (item.ItemType == TableItemYcliType.Direct && Ycl != null) || Add(item, true);
    #endregion
}
