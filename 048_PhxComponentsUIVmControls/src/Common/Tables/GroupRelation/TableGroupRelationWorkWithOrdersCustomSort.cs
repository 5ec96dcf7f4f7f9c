using System.Collections;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurGroupRef;

namespace Phx.Components.UI.VmControls.Common.Tables.GroupRelation;

///<summary>Special class to sort to selected fournisseurGroup</summary>
/// <example
/// <code> example for use
/// <![CDATA[
/// this.DataGridControl.CustomSort = new TableIndependentStitchDataCustomSort();;
/// 
/// ]]>
/// </code>
/// 
/// </example
internal class TableGroupRelationWorkWithOrdersCustomSort : IComparer
{
    /// <summary>
    /// Returned when the left row should sort after the right row.
    /// </summary>
    private const int LeftItemToUpper = 1;

    /// <summary>
    /// Returned when the left row should sort before the right row.
    /// </summary>
    private const int LeftItemToLower = -1;

    /// <summary>
    /// Both arguments are boxed rows from the data grid. Any pair that is not two
    /// TableGroupRelationItemViewModel instances compares as equal (0).
    /// </summary>
    public int Compare(object x, object y)
    {
        // The selected group of each row is read without a null check, so both rows need a group
        // that resolves in their order's group table.
        if (x is TableGroupRelationItemViewModel left && y is TableGroupRelationItemViewModel right)
        {
            // first sort the keys to see if the items are from the same group
            if (left.SelectedTableItemFournisseurGroupViewModel.Key > right.SelectedTableItemFournisseurGroupViewModel.Key)
            {
                // A higher group key places the left row after the right row, whatever supplier
                // the groups belong to.
                return LeftItemToUpper;
            }

            // This is reached only when the left key is not above the right key. Rows whose groups
            // share a supplier go on to the finer comparison below.
            if (left.SelectedTableItemFournisseurGroupViewModel.FournisseurKey == right.SelectedTableItemFournisseurGroupViewModel.FournisseurKey)
            {
                // sort the group keys
                if (left.SelectedTableItemFournisseurGroupViewModel.Key > right.SelectedTableItemFournisseurGroupViewModel.Key)
                {
                    return LeftItemToUpper;
                }

                if (left.SelectedTableItemFournisseurGroupViewModel.FournisseurKey == right.SelectedTableItemFournisseurGroupViewModel.FournisseurKey)
                {
                    // The group key is scaled by the shared sub-sub weight so this ordering lines
                    // up with the other table sorts. The cast keeps the result as an int so the
                    // two keys can be subtracted.
                    int leftKey = (int) (left.SelectedTableItemFournisseurGroupViewModel.KeyAsUshort * TableCustomSort.SubSubPower);
                    int rightKey = (int) (right.SelectedTableItemFournisseurGroupViewModel.KeyAsUshort * TableCustomSort.SubSubPower);

                    // A negative result puts the left row first, and zero means the rows have
                    // equal keys.
                    return leftKey - rightKey;
                }
            }

            // Left key is not higher and the suppliers differ: equal keys compare as equal,
            // otherwise the left row goes first.
            return left.SelectedTableItemFournisseurGroupViewModel.Key == right.SelectedTableItemFournisseurGroupViewModel.Key ? 0 : LeftItemToLower;
        }

        // Zero leaves unrelated items in their current relative order.
        return 0;
    }
}
