/*
 * Wraps one Yc table item for the Yc table grid, keeping the owning table view model and fixing
 * CurrentNodeViewModel to the item's main node at construction. The carrier name is read through
 * from the item on each access.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;

namespace Phx.Components.UI.VmControls.Common.Tables.Yc;

public class TableItemYcWrapperViewModel : BindingBase
{
    public TableItemYcWrapperViewModel(TableYcControlViewModel parentViewModel,
        ITableItemYcViewModel itemViewModel)
    {
        this.ParentViewModel = parentViewModel;
        this.ItemViewModel = itemViewModel;
        this.CurrentNodeViewModel = this.ItemViewModel.MainNodeViewModel;
    }

    public ITableItemNodeYcViewModel CurrentNodeViewModel { get; }

    public ITableItemYcViewModel ItemViewModel { get; }

    public TableYcControlViewModel ParentViewModel { get; }

    public string YarnCarrierSintralName => ItemViewModel.YarnCarrierSintralName;
}
