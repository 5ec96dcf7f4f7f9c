/*
 * Keeps the yarn measure NP items and uses its own rule for choosing keys for new items.
 */
using Phx.Components.Data.PatternData.PatternProject;

using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
///   Collection of <see cref="TableItemRefYarnMeasureNp"/>.
/// </summary>
internal class TableRefYarnMeasureNp(
    // SYNC-REFPATTERNELEMENTTABLECONSTRUCTORARGLIST (declaration)
    [NotNull] PatternProjectData patternProject)
    : TableRefParameterBase<ITableItemRefYarnMeasureNp>(patternProject), ITableRefYarnMeasureNp
{
    /// <inheritdoc />
    public override ITableItemRefYarnMeasureNp CreateItem()
        // SYNC-REFPATTERNELEMENTTABLECONSTRUCTORARGLIST (create)
        => new TableItemRefYarnMeasureNp(null);

    /// <inheritdoc />
    public override TableKind Kind => TableKind.YarnMeasureNp;

    /// <summary>
    /// Scans upwards from 1 and returns the first key no item holds, so with keys 1 and 2 present
    /// the result is 3. Key 0 and ushort.MaxValue are never handed out, and when 1 to 65534 are all
    /// used an exception is thrown instead.
    /// </summary>
    public override Key16 GetNextFreeKey()
    {
        for (ushort key = 1; key < ushort.MaxValue; key++)
        {
            if (!ContainsKey((Key16)key))
            {
                return new Key16(key);
            }
        }

        throw new NotFiniteNumberException("no more free keys available");
    }
}
