/*
 * Builds the knitting range item view models of a grading data view model and tracks which
 * placement view models refer to each range. The constructor creates main ranges before sub
 * ranges, because adding a sub item looks up its main item and tells it about the new sub item.
 * Removal does the same before the base removal. A dictionary from range key to placement view
 * models is maintained by AddOrUpdateLookupEntry and RemoveLookupEntry, which fire
 * KnittingRangePlacementCollectionChanged with the affected range item.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;

public class TableKnittingRangeViewModel : TableRefBaseViewModel<ITableRefKnittingRange, ITableItemRefKnittingRange, ITableItemKnittingRangeViewModel>, ITableKnittingRangeViewModel
{
    private readonly UiWeakEvent knittingRangePlacementCollectionChangedUiWeakEvent = new("TableKnittingRange - CollectionChanged");
    /// <summary>
    /// Maps a knitting range key to the placement view models assigned to it. Lists are created on
    /// first add.
    /// </summary>
    private readonly Dictionary<Key16, List<IKnittingRangePlacementDataViewModel>> lookupDictionary = [];

    /// <summary>
    /// Initializes a new instance of the <see cref="TableKnittingRangeViewModel"/> class.
    /// </summary>
    /// <param name="parentViewModel">The parent view model.</param>
    /// <param name="table">The table.</param>
    public TableKnittingRangeViewModel(GradingDataViewModel parentViewModel, ITableRefKnittingRange table)
        : base(table)
    {
        ParentViewModel = parentViewModel;

        // main items must be loaded first itself, afterwards the sub items
        foreach (var dataItem in DataTable)
        {
            // Sub number 0 marks a main range, and only those are added in this first pass.
            dataItem.Key.GetKnittingRangeTypeMainAndSubNumber(out _, out var subNumber);
            if (subNumber == 0)
            {
                OnItemAdded(dataItem);
            }
        }

        // This second pass adds sub items. Their OnItemAdded calls UpdateSubItems on GetMainItem's
        // result without a null check, so the main item must already exist.
        foreach (var dataItem in DataTable)
        {
            dataItem.Key.GetKnittingRangeTypeMainAndSubNumber(out _, out var subNumber);
            if (subNumber != 0)
            {
                OnItemAdded(dataItem);
            }
        }

        // all items now exist, initialization of flags is now possible
        InitUsedFlags();
        InitReferencedFlags();
    }

    /// <summary>
    /// Gets the parent view model.
    /// </summary>
    /// <value>The parent view model.</value>
    public GradingDataViewModel ParentViewModel { get; }

    /// <inheritdoc />
    public override IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel.ParentViewModel.PatternProjectDataViewModel;

    /// <summary>
    /// Gets my items.
    /// </summary>
    /// <value>My items.</value>
    protected IEnumerable<TableItemKnittingRangeViewModel> MyItems => InternalItems.OfType<TableItemKnittingRangeViewModel>();

    /// <inheritdoc />
    public event EventHandler<EventArgs<ITableItemKnittingRangeViewModel>> KnittingRangePlacementCollectionChanged
    {
        add => knittingRangePlacementCollectionChangedUiWeakEvent.Add(value);
        remove => knittingRangePlacementCollectionChangedUiWeakEvent.Remove(value);
    }

    /// <inheritdoc />
    public override void Cleanup()
    {
        base.Cleanup();
        lookupDictionary.Clear();
        knittingRangePlacementCollectionChangedUiWeakEvent.Clear();
    }

    /// <summary>
    /// Moves a placement: every list already holding it loses one occurrence and fires an event for
    /// that range's item, which is null if no item has that key. Lists emptied here stay in the
    /// dictionary. The placement is then appended under knittingRangeKey and a final event fires.
    /// Re-adding under the same key fires two events.
    /// </summary>
    internal void AddOrUpdateLookupEntry(Key16 knittingRangeKey, IKnittingRangePlacementDataViewModel knittingRangePlacementDataViewModel)
    {
        foreach (var valuePair in lookupDictionary)
        {
            if (valuePair.Value.Contains(knittingRangePlacementDataViewModel))
            {
                valuePair.Value.Remove(knittingRangePlacementDataViewModel);

                var itemViewModel = MyItems.FirstOrDefault(itm => itm.Key.Equals(valuePair.Key));
                knittingRangePlacementCollectionChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemKnittingRangeViewModel>(itemViewModel));
            }
        }

        if (!lookupDictionary.ContainsKey(knittingRangeKey))
        {
            lookupDictionary.Add(knittingRangeKey, []);
        }

        lookupDictionary[knittingRangeKey].Add(knittingRangePlacementDataViewModel);
        var item = MyItems.FirstOrDefault(itm => itm.Key.Equals(knittingRangeKey));
        knittingRangePlacementCollectionChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemKnittingRangeViewModel>(item));
    }

    internal List<IKnittingRangePlacementDataViewModel> GetLookupEntry(ITableItemKnittingRangeViewModel knittingRange)
    {
        // Returns the live dictionary list itself, or null when the key has no entry.
        return lookupDictionary.ContainsKey(knittingRange.Key) ? lookupDictionary[knittingRange.Key] : null;
    }

    internal TableItemKnittingRangeViewModel GetMainItem(TableItemKnittingRangeViewModel subItem)
    {
        // Picks the item flagged IsMainItem with the same MainIndex, or null when none exists.
        return MyItems.FirstOrDefault(itm => itm.IsMainItem && itm.MainIndex == subItem.MainIndex);
    }

    /// <summary>
    /// Drops the key once its list is empty, then strips the placement from every other list, which
    /// may leave those lists empty. Only one event fires, for the given key's item.
    /// </summary>
    internal void RemoveLookupEntry(Key16 knittingRangeKey, IKnittingRangePlacementDataViewModel knittingRangePlacementDataViewModel)
    {
        if (lookupDictionary.ContainsKey(knittingRangeKey))
        {
            var dictList = lookupDictionary[knittingRangeKey];
            dictList.Remove(knittingRangePlacementDataViewModel);
            if (dictList.Count == 0)
            {
                lookupDictionary.Remove(knittingRangeKey);
            }
        }

        foreach (var valuePair in lookupDictionary)
        {
            if (valuePair.Value.Contains(knittingRangePlacementDataViewModel))
            {
                valuePair.Value.Remove(knittingRangePlacementDataViewModel);
            }
        }

        var itemViewModel = MyItems.FirstOrDefault(itm => itm.Key.Equals(knittingRangeKey));
        knittingRangePlacementCollectionChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemKnittingRangeViewModel>(itemViewModel));
    }

    /// <inheritdoc />
    protected sealed override ITableItemKnittingRangeViewModel OnItemAdded(ITableItemRefKnittingRange item)
    {
        // Items are matched by data reference, so an already wrapped data item is not added twice
        // and null is returned instead.
        if (MyItems.All(itm => itm.DataItem != item))
        {
            var itemViewModel = new TableItemKnittingRangeViewModel(this, item);
            Factory.AddSyncToUiThread<ITableItemKnittingRangeViewModel>(InternalItems, itemViewModel);

            if (itemViewModel.IsSubItem)
            {
                var mainItem = GetMainItem(itemViewModel);
                mainItem.UpdateSubItems(TableChangeType.Added, itemViewModel);
            }

            return itemViewModel;
        }

        return null;
    }

    /// <inheritdoc />
    protected override void OnItemRemoved(ITableItemRefBase item)
    {
        // The main item is notified while the sub item is still listed. GetMainItem can return
        // null here, hence the null-conditional call.
        var table = MyItems.FirstOrDefault(itm => itm.DataItem == item);

        if (table != null && table.IsSubItem)
        {
            var mainItem = GetMainItem(table);
            mainItem?.UpdateSubItems(TableChangeType.Removed, table);
        }

        base.OnItemRemoved(item);
    }

    /// <inheritdoc />
    protected override void SetBaseInformation()
    {
        // do nothing
    }
}
