using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using System;

namespace Phx.Components.ViewModelFactory.DefaultItems;

/// <summary>
/// TableItemTakeDownMainViewModel
/// </summary>
public class DefaultTableItemTakeDownMainViewModel
    : DefaultTableItemRefParameterBaseViewModel<ITableItemRefTakeDownMain, ITableItemNodeTakeDownMainViewModel, ITableItemRefNodeTakeDownMain>,
    ITableItemTakeDownMainViewModel
{
    /// <summary>
    /// The item type <see cref="TableItemTakeDownMainType" /> of the table item.
    /// </summary>
    public TableItemTakeDownMainType ItemType { get; set; }

    /// <summary>
    /// Gets or sets the  WMF-ndex <see cref="ITableItemNodeTakeDownMainViewModel.WMFIndex"/> of the table item.
    /// </summary>
    public ushort? WMFIndex { get; set; }

    /// <summary>
    /// Gets the sortable WMFIndex
    /// </summary>
    public ushort? WMFIndexSortable => WMFIndex;

    /// <summary>
    /// Gets or sets the editable WMF index [0..255] as a string of the table item <see cref="ITableItemRefNodeTakeDownMainViewModel"/> of the view model.
    /// </summary>
    public string WMFIndexEditable { get; set; }

    /// <summary>
    /// Event that occurs after changes has been seen in one of the children.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefTakeDownMainProperties>> ItemChanged;

    /// <summary>
    /// Gets the single value <see cref="ITableItemSinglePatternValueTakeDownMainViewModel" /> 
    /// of the child node <see cref="ITableItemNodeTakeDownMainViewModel" />
    /// of the table item <see cref="ITableItemTakeDownMainViewModel" />.
    /// </summary>
    /// <param name="singlePatternDataViewModel">The single pattern of the view model.</param>
    /// <returns>The table item.</returns>
    public ITableItemSinglePatternValueTakeDownMainViewModel GetSinglePatternValueTakeDownMain(ISinglePatternDataViewModel singlePatternDataViewModel)
    {
        // Returns null for every single pattern, including null. Callers must handle a missing
        // main take-down value.
        return default;
    }

    /// <summary>
    /// Executes the item changed event.
    /// </summary>
    /// <param name="e">The event data holding an updated <see cref="TableItemRefTakeDownMainProperties">TableItemRefTakeDownMainProperties</see>.</param>
    protected virtual void OnItemChanged(EventArgs<TableItemRefTakeDownMainProperties> e)
    {
        // The null-conditional invoke skips the call when the event has no subscribers. Handlers
        // run synchronously on the raising thread. Overrides must call the base method to keep
        // notifying subscribers.
        ItemChanged?.Invoke(this, e);
    }
}
