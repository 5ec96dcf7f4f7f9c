/*
 * Keeps the stitch length group items and hands out the NpgkIndex a new group can take.
 */
using Phx.Components.Data.PatternData.PatternProject;

using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
///   Collection of <see cref="TableItemRefStitchLengthGroup" />.
/// </summary>
internal class TableRefStitchLengthGroup(
    // SYNC-REFPATTERNELEMENTTABLECONSTRUCTORARGLIST (declaration)
    [NotNull] PatternProjectData patternProject)
    : TableRefParameterBase<ITableItemRefStitchLengthGroup>(patternProject), ITableRefStitchLengthGroup
{
    /// <inheritdoc />
    public override ITableItemRefStitchLengthGroup CreateItem()
        // SYNC-REFPATTERNELEMENTTABLECONSTRUCTORARGLIST (create)
        => new TableItemRefStitchLengthGroup(null);

    /// <inheritdoc />
    public override TableKind Kind => TableKind.StitchLengthGroup;

    /// <summary>
    /// Returns the lowest of 1 to 25 not used as NpgkIndex by any item, so with 1 and 3 used it
    /// returns 2; null means all 25 are taken.
    /// </summary>
    public ushort? GetNextFreeNpgkIndex()
    {
        if (items.Count == 0)
        {
            return 1;
        }

        for (ushort index = 1; index <= 25; index++)
        {
            if (Items.All(a => a.NpgkIndex != index))
            {
                return index;
            }
        }
        return null;
    }
}
