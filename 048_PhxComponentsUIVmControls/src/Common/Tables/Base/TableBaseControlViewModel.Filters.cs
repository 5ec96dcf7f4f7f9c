namespace Phx.Components.UI.VmControls.Common.Tables.Base;

/// <summary>
/// The row filters of three of the table views (TableFilter Used, Own and Standard; the tables
/// write their own filter for Setup). They keep the rules the stitch length export states for the
/// same views (ExportNp.IsItemVisible): the used view shows what the pattern, a Sintral function or
/// the setup uses and the favourites, the own view the entries that are not firmware, the firmware
/// view the firmware entries. A single-pattern row shows only while its main row shows its sub rows.
/// </summary>
public abstract partial class TableBaseControlViewModel<TDataTable, TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel, TWrapperItem>
{
    protected virtual bool BaseUsedItemFilter(object o)
    {
        if (o is not TWrapperItem item || !item.IsSubItemVisible)
        {
            return false;
        }

        return item.ItemViewModel.IsUsed || item.ItemViewModel.IsUsedInSintralFunction || item.ItemViewModel.IsInSetup || item.ItemViewModel.IsFavorite;
    }

    protected virtual bool BaseOwnItemFilter(object o)
    {
        return o is TWrapperItem item && item.IsSubItemVisible && !item.ItemViewModel.IsFirmware;
    }

    protected virtual bool BaseFirmwareItemFilter(object o)
    {
        return o is TWrapperItem item && item.IsSubItemVisible && item.ItemViewModel.IsFirmware;
    }
}
