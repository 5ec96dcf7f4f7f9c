/*
 * Models one column header in the color parameter table and keeps its visibility in step with a
 * group: every column whose ColumnProperties.Background equals this one's, looked up in the parent
 * view model's ColumnHeaderItemList. IsVisible reads and writes straight through to the wrapped
 * ColumnProperties, so the flag lives there rather than in this object. Each column's CanHideGroup
 * depends on its siblings' flags, so any visibility change ends by asking every group member to
 * re-raise IsVisible and CanHideGroup.
 */
using System.Linq;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Controls.DataGrid;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter;

/// <summary>
///     ViewModel for a column header item inside the color parameter table control.
///     Contains a <see cref="ColumnHeaderItem" /> and column visibility flag.
/// </summary>
public class ColorParameterColumnHeaderItemViewModel : BindingBase
{
    private ColumnHeaderItem columnHeaderItem;

    public ColorParameterColumnHeaderItemViewModel(ColumnHeaderItem columnHeaderItem,
        TableColorParameterControlViewModel tableColorParameterControlViewModel)
    {
        this.ColumnHeaderItem = columnHeaderItem;
        this.ParentViewModel = tableColorParameterControlViewModel;
    }

    public TableColorParameterControlViewModel ParentViewModel { get; }

    /// <summary>
    ///     Gets or sets the column header item.
    /// </summary>
    public ColumnHeaderItem ColumnHeaderItem
    {
        get => columnHeaderItem;
        set
        {
            if (ColumnHeaderItem != value)
            {
                columnHeaderItem = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    ///     Gets or sets a value indicating whether this column is visible.
    /// </summary>
    public bool IsVisible
    {
        // No backing field: the value is the column's own property, so writes made elsewhere to
        // ColumnProperties.IsVisible reach bindings only once a notification is raised.
        get => ColumnHeaderItem.ColumnPropertyWrapper.ColumnProperties.IsVisible;

        set
        {
            if (IsVisible != value)
            {
                ColumnHeaderItem.ColumnPropertyWrapper.ColumnProperties.IsVisible = value;

                OnAutoPropertyChanged();
                OnPropertyChanged(() => CanHideGroup);
                // Siblings must be refreshed as well, because hiding one of three columns that
                // share a background turns CanHideGroup false for all three.
                UpdateAllItems();
            }
        }
    }

    /// <summary>
    ///     Gets or sets whether the group can be hidden. The group can be hidden when all columns of the group are visible.
    /// </summary>
    public bool CanHideGroup
    {
        // True only when every column with the same Background is visible; this column counts too
        // when it is in the parent list.
        get => ParentViewModel.ColumnHeaderItemList
            .Where(x => x.ColumnHeaderItem.ColumnPropertyWrapper.ColumnProperties.Background ==
                        ColumnHeaderItem.ColumnPropertyWrapper.ColumnProperties.Background)
            .All(x => x.ColumnHeaderItem.ColumnPropertyWrapper.ColumnProperties.IsVisible);
        set
        {
            // There is no change check here, so any assignment writes the value to every group
            // column, even to columns that already hold it.
            if (!value)
            {
                var selectedItems = ParentViewModel.ColumnHeaderItemList
                    .Where(x => x.ColumnHeaderItem.ColumnPropertyWrapper.ColumnProperties.Background ==
                                ColumnHeaderItem.ColumnPropertyWrapper.ColumnProperties.Background)
                    .ToList();
                // The flags are written on the properties directly, bypassing each item's
                // IsVisible setter, so no notifications fire until the calls below.
                selectedItems.ForEach(x => { x.ColumnHeaderItem.ColumnPropertyWrapper.ColumnProperties.IsVisible = false; });

                OnAutoPropertyChanged();
                OnPropertyChanged(() => IsVisible);
                // Each group member re-raises both properties so that every binding across the
                // group shows the new state.
                selectedItems.ForEach(x => { x.UpdateIsVisibleAndCanHideFlag(); });
            }
            else
            {
                var selectedItems = ParentViewModel.ColumnHeaderItemList
                    .Where(x => x.ColumnHeaderItem.ColumnPropertyWrapper.ColumnProperties.Background ==
                                ColumnHeaderItem.ColumnPropertyWrapper.ColumnProperties.Background)
                    .ToList();
                selectedItems.ForEach(x => { x.ColumnHeaderItem.ColumnPropertyWrapper.ColumnProperties.IsVisible = true; });

                OnAutoPropertyChanged();
                OnPropertyChanged(() => IsVisible);
                selectedItems.ForEach(x => { x.UpdateIsVisibleAndCanHideFlag(); });
            }
        }
    }

    /// <summary>
    /// Raises notifications only and changes no state; the bulk paths call it after writing
    /// visibility without going through the IsVisible setter.
    /// </summary>
    public void UpdateIsVisibleAndCanHideFlag()
    {
        OnPropertyChanged(() => IsVisible);
        OnPropertyChanged(() => CanHideGroup);
    }

    public void UpdateAllItems()
    {
        var selectedItems = ParentViewModel.ColumnHeaderItemList
            .Where(x => x.ColumnHeaderItem.ColumnPropertyWrapper.ColumnProperties.Background ==
                        ColumnHeaderItem.ColumnPropertyWrapper.ColumnProperties.Background)
            .ToList();
        selectedItems.ForEach(x => { x.UpdateIsVisibleAndCanHideFlag(); });
    }
}
