/*
 * Wraps one Yc table item for the YcWidth table. It holds the owning view model privately and
 * captures the item's main node once, in the constructor.
 */
using Phx.Boomerang.Tools.Repository;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.Ui.BasicControls.Helpers;
using Phx.Components.Ui.BasicControls.Helpers.ValidationResults;
using Phx.Components.UI.VmControls.Common.Tables.Base.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;

namespace Phx.Components.UI.VmControls.Common.Tables.YcWidth;

public class TableItemYcWidthWrapperViewModel : BindingBase , ICleanup
{
    public TableItemYcWidthWrapperViewModel(TableYcWidthControlViewModel parentViewModel,
        ITableItemYcViewModel itemViewModel)
    {
        this.ParentViewModel = parentViewModel;
        this.ItemViewModel = itemViewModel;
        this.CurrentNodeViewModel = this.ItemViewModel.MainNodeViewModel;
    }

    TableYcWidthControlViewModel ParentViewModel { get; }

    public ITableItemNodeYcViewModel CurrentNodeViewModel { get; }

    public ITableItemYcViewModel ItemViewModel { get; }

    /// <summary>
    /// The body is empty: the wrapper subscribes to no events and owns nothing, so there is nothing
    /// to release.
    /// </summary>
    public void Cleanup()
    {
    }
}
