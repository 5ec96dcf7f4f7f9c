/*
 * Keeps the second stitch length items and hands out the NPS index a new item can take.
 */
using Phx.Components.Data.PatternData.PatternProject;

using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
///   Collection of <see cref="TableItemRefStitchLengthSecond"/>.
/// </summary>
internal class TableRefStitchLengthSecond(
    // SYNC-REFPATTERNELEMENTTABLECONSTRUCTORARGLIST (declaration)
    [NotNull] PatternProjectData patternProject)
    : TableRefParameterBase<ITableItemRefStitchLengthSecond>(patternProject), ITableRefStitchLengthSecond
{
    /// <inheritdoc />
    public override ITableItemRefStitchLengthSecond CreateItem()
        // SYNC-REFPATTERNELEMENTTABLECONSTRUCTORARGLIST (create)
        => new TableItemRefStitchLengthSecond(null);

    /// <inheritdoc />
    public override TableKind Kind => TableKind.StitchLengthSecond;

    /// <summary>
    /// No empty-table check is needed, because with no items All holds for index 1 and 1 is
    /// returned; otherwise the result is the lowest NpsIndex from 1 to 100 that no item uses, or
    /// null when all 100 are taken.
    /// </summary>
    public ushort? GetNextFreeNPSIndex()
    {
        for (ushort index = 1; index <= 100; index++)
        {
            if (Items.All(a => a.NpsIndex != index))
            {
                return index;
            }
        }
        return null;
    }
}
