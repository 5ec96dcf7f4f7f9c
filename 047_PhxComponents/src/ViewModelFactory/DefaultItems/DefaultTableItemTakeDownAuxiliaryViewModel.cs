using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using System;

namespace Phx.Components.ViewModelFactory.DefaultItems;

/// <summary>
/// TableItemTakeDownAuxiliaryViewModel
/// </summary>
public class DefaultTableItemTakeDownAuxiliaryViewModel
    : DefaultTableItemRefParameterBaseViewModel<ITableItemRefTakeDownAuxiliary, ITableItemNodeTakeDownAuxiliaryViewModel, ITableItemRefNodeTakeDownAuxiliary>,
    ITableItemTakeDownAuxiliaryViewModel
{
    /// <summary>
    /// The item type <see cref="TableItemTakeDownAuxiliaryType" /> of the table item.
    /// </summary>
    public TableItemTakeDownAuxiliaryType ItemType { get; set; }

    /// <summary>
    /// Gets or sets the  WPF-Index <see cref="ITableItemNodeTakeDownAuxiliaryViewModel.WPFIndex"/> of the table item.
    /// </summary>
    public ushort? WPFIndex { get; set; }

    /// <summary>
    /// Gets the WPF-ndex as a sortable ushort
    /// </summary>
    public ushort? WPFIndexSortable => WPFIndex;

    /// <summary>
    /// Gets or sets the  Editable WPF Index.
    /// <para>
    /// Gets or sets the editable WPF index [0..255] as a string of the table item <see cref="ITableItemRefNodeTakeDownAuxiliaryViewModel"/> of the view model.
    /// </para>
    /// </summary>
    public string WPFIndexEditable { get; set; }

    /// <summary>
    /// Event that occurs after changes has been seen in one of the children.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefTakeDownAuxiliaryProperties>> ItemChanged;

    /// <summary>
    /// Gets the single value <see cref="ITableItemSinglePatternValueTakeDownAuxiliaryViewModel" /> 
    /// of the child node <see cref="ITableItemNodeTakeDownAuxiliaryViewModel" />
    /// of the table item <see cref="ITableItemTakeDownAuxiliaryViewModel" />.
    /// </summary>
    /// <param name="singlePatternDataViewModel">The single pattern of the view model.</param>
    /// <returns>The table item.</returns>
    public ITableItemSinglePatternValueTakeDownAuxiliaryViewModel GetSinglePatternValueTakeDownAuxiliary(ISinglePatternDataViewModel singlePatternDataViewModel)
    {
        // Returns null for every single pattern and for a null argument. Callers must treat a
        // take-down auxiliary value as absent rather than expect one per pattern.
        return default;
    }

    /// <summary>
    /// Executes the item changed event.
    /// </summary>
    /// <param name="e">The event data holding an updated <see cref="TableItemRefTakeDownAuxiliaryProperties">TableItemRefTakeDownAuxiliaryProperties</see>.</param>
    protected virtual void OnItemChanged(EventArgs<TableItemRefTakeDownAuxiliaryProperties> e)
    {
        // Nothing happens when no handler is attached. Handlers run synchronously and may throw
        // into the caller. Overrides must call the base method to keep notifying subscribers.
        ItemChanged?.Invoke(this, e);
    }
}
