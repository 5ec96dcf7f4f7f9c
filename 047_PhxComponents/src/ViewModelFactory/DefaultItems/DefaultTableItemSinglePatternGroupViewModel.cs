using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SinglePatternGroupRef;
using System;
using System.Collections.ObjectModel;

namespace Phx.Components.ViewModelFactory.DefaultItems;

/// <summary>
/// TableItemSinglePatternGroupViewModel
/// </summary>
public class DefaultTableItemSinglePatternGroupViewModel
    : DefaultTableItemRefBaseViewModel<ITableItemRefSinglePatternGroup>,
    ITableItemSinglePatternGroupViewModel
{
    /// <summary>
    /// Repository sort index of the table item.
    /// This includes all index order definitions for repositories. 
    /// Each time when a new repository item is added the index order must be specified and stored.
    /// However, the values in this property have no meaning for future use. Currently they are just stored as a historic transcript of newly created items.
    /// <para>
    /// This value is confusing the sorting of items. Therefore its use is deprecated.
    /// </para>
    /// </summary>
    public int SortIndex { get; set; }

    /// <summary>
    /// The name <see cref="ISinglePatternGroup.Name" /> of the single pattern group.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Event that occurs after changes has been seen in one of the children.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefSinglePatternGroupProperties>> ItemChanged;

    /// <summary>
    /// The collection of <see cref="ISinglePatternDataViewModel">single patterns</see> 
    /// belonging to the this group view model <see cref="ITableItemSinglePatternGroupViewModel"/>.
    /// </summary>
    public ReadOnlyObservableCollection<ISinglePatternDataViewModel> SinglePatternCollection { get; set; }


    /// <summary>
    /// The Usage of the knitting elements collection.
    /// </summary>
    public ReadOnlyObservableCollection<IModuleLocalViewModel> UsedKnittingElementCollection { get; set; }

    /// <summary>
    /// The Usage of the color arrangements 
    /// </summary>
    public ReadOnlyObservableCollection<IColorArrangementLocalViewModel> UsedColorArrangementCollection { get; set; }

    /// <summary>
    /// The used module arrangement collection. This collection is used to show which side will be controlled, left or right, by the module.
    /// </summary>
    public ReadOnlyObservableCollection<IModuleArrangementLocalViewModel> UsedModuleArrangementCollection { get; set; }

    /// <summary>
    /// Executes the item changed event.
    /// </summary>
    /// <param name="e">The event data holding an updated <see cref="TableItemRefSinglePatternGroupProperties"/>.</param>
    protected virtual void OnItemChanged(EventArgs<TableItemRefSinglePatternGroupProperties> e)
    {
        // Raises ItemChanged only when at least one handler is attached, and the read is taken
        // once. Derived classes overriding this must call the base method to keep notifying
        // subscribers.
        ItemChanged?.Invoke(this, e);
    }
}
