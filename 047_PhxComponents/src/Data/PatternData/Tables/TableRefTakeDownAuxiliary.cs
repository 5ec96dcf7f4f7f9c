/*
 * Keeps the take-down auxiliary items and hands out the WPF index a new item can take.
 */
using Phx.Components.Data.PatternData.PatternProject;

using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
///   Collection of <see cref="TableItemRefTakeDownAuxiliary"/>.
/// </summary>
internal class TableRefTakeDownAuxiliary(
    // SYNC-REFPATTERNELEMENTTABLECONSTRUCTORARGLIST (declaration)
    [NotNull] PatternProjectData patternProject)
    : TableRefParameterBase<ITableItemRefTakeDownAuxiliary>(patternProject), ITableRefTakeDownAuxiliary
{
    /// <inheritdoc />
    public override ITableItemRefTakeDownAuxiliary CreateItem()
        // SYNC-REFPATTERNELEMENTTABLECONSTRUCTORARGLIST (create)
        => new TableItemRefTakeDownAuxiliary(null);

    /// <inheritdoc />
    public override TableKind Kind => TableKind.TakeDownAuxiliary;

    /// <summary>
    /// Returns the lowest of 1 to 50 not yet used as WPFIndex, for example 4 when 1, 2, 3 and 5 are
    /// taken; null means every one of the 50 is used.
    /// </summary>
    public ushort? GetNextFreeWPFIndex()
    {
        if (items.Count == 0)
        {
            return 1;
        }

        for (ushort index = 1; index <= 50; index++)
        {
            if (Items.All(a => a.WPFIndex != index))
            {
                return index;
            }
        }
        return null;
    }
}
