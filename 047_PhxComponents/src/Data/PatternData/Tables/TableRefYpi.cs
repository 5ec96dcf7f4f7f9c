/*
 * Keeps the Ypi items and hands out free Ypi indexes in the range 1 to 9; loading is left to the
 * base table.
 */
using Phx.Components.Data.PatternData.PatternProject;

using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
///   Collection of <see cref="TableItemRefYpi" />.
/// </summary>
internal class TableRefYpi(
    // SYNC-REFPATTERNELEMENTTABLECONSTRUCTORARGLIST (declaration)
    [NotNull] PatternProjectData patternProject)
    : TableRefParameterBase<ITableItemRefYpi>(patternProject), ITableRefYpi
{
    /// <inheritdoc />
    public override ITableItemRefYpi CreateItem()
        // SYNC-REFPATTERNELEMENTTABLECONSTRUCTORARGLIST (create)
        => new TableItemRefYpi(null);

    /// <inheritdoc />
    public override TableKind Kind => TableKind.Ypi;

    #region special featurehaartiefen

    /// <summary>
    /// Returns the lowest of 1 to 9 that no item has as YpiIndex, for example 1 when only 2 is
    /// used, or null once all nine are taken.
    /// </summary>
    public ushort? GetNextFreeYpiIndex()
    {
        if (items.Count == 0)
        {
            return 1;
        }

        for (ushort index = 1; index <= 9; index++)
        {
            if (Items.All(a => a.YpiIndex != index))
            {
                return index;
            }
        }
        return null;
    }
    #endregion

    /// <inheritdoc />
    public override bool Load(System.Xml.Linq.YElement node, bool overwriteExisting)
    {
        // Passes the base result through unchanged: false when the base load fails and true
        // otherwise.
        if (!base.Load(node, overwriteExisting))
        {
            return false;
        }

        return true;
    }
}
