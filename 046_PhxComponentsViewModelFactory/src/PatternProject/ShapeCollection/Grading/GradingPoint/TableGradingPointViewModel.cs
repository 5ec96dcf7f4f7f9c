/*
 * Keeps the grading point table's item view models and a lookup that records, for each grading
 * point key and shape size id, which line or mark view models are placed there. The constructor
 * wraps every existing data row through OnItemAdded, and the sealed override skips rows that
 * already have a view model. AddOrUpdateLookupEntry and RemoveLookupEntry maintain the lookup,
 * UpdateMovedSize moves entries when a single shape changes size, and GetLookupEntry hands the
 * live inner dictionary to item view models. Cleanup empties the lookup after the base cleanup.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;

public class TableGradingPointViewModel : TableRefBaseViewModel<ITableRefGradingPoint, ITableItemRefGradingPoint, ITableItemGradingPointViewModel>, ITableGradingPointViewModel
{
    public TableGradingPointViewModel(GradingDataViewModel parentViewModel, ITableRefGradingPoint table) : base(table)
    {
        // Assigned before the loop so item view models created there can already reach the grading
        // data through this table.
        ParentViewModel = parentViewModel;
        foreach (var item in DataTable)
        {
            OnItemAdded(item);
        }
    }

    /// <summary>
    /// Grading point key, then size id, then the lines or marks at that point for that size.
    /// </summary>
    private readonly Dictionary<Key16, Dictionary<Guid, List<ITableItemRefPositionInfoBaseViewModel>>> lookupDictionary = new();


    public GradingDataViewModel ParentViewModel { get; }

    public override IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel.ParentViewModel.PatternProjectDataViewModel;

    public override void Cleanup()
    {
        base.Cleanup();

        lookupDictionary.Clear();
    }


    internal void AddOrUpdateLookupEntry(Key16 gradingPointKey, Guid sizeId, ITableItemRefPositionInfoBaseViewModel lineOrMark)
    {
        Dictionary<Guid, List<ITableItemRefPositionInfoBaseViewModel>> dict;
        // Creates the per-point dictionary on first use, so the indexer on the next line always
        // finds it.
        if (!lookupDictionary.ContainsKey(gradingPointKey))
        {
            dict = new Dictionary<Guid, List<ITableItemRefPositionInfoBaseViewModel>>();
            lookupDictionary.Add(gradingPointKey, dict);
        }

        dict = lookupDictionary[gradingPointKey];
        if (dict.ContainsKey(sizeId))
        {
            dict[sizeId].Add(lineOrMark);
        }
        else
        {
            lookupDictionary[gradingPointKey].Add(sizeId, [lineOrMark]);
        }

        // After adding, the same line or mark is taken out of the same size's list under every
        // other grading point. For example, moving a mark from point A to point B for size S
        // leaves it only under B/S.
        foreach (var itm in lookupDictionary)
        {
            if (itm.Value != dict && itm.Value.ContainsKey(sizeId) && itm.Value[sizeId].Contains(lineOrMark))
            {
                itm.Value[sizeId].Remove(lineOrMark);
            }
        }
    }

    internal void UpdateMovedSize(ISingleShapeDataViewModel singleShapeDataViewModel, IShapeSizeDataViewModel oldShapeSizeDataViewModel)
    {
        // Works on copies because RemoveLookupEntry and AddOrUpdateLookupEntry can add and remove
        // keys while the loop runs, and changing a collection during its own enumeration throws.
        var lookupEntryCopy = lookupDictionary.ToList();
        foreach (var lookupEntry in lookupEntryCopy)
        {
            if (!lookupEntry.Value.ContainsKey(oldShapeSizeDataViewModel.Id))
            {
                continue;
            }

            var shapeSizeGradingPoints = lookupEntry.Value.FirstOrDefault(itm => itm.Key == oldShapeSizeDataViewModel.Id);
            var shapeSizeGradingPointsCopy = shapeSizeGradingPoints.Value.ToList();
            foreach (var itm in shapeSizeGradingPointsCopy)
            {
                // Only lines or marks of the moved shape are re-filed; others stay under the old
                // size.
                if (itm.SingleShapeDataViewModel != singleShapeDataViewModel)
                {
                    continue;
                }

                RemoveLookupEntry(lookupEntry.Key, oldShapeSizeDataViewModel.Id, itm);
                // Re-adds the entry under the size the shape now belongs to, keeping the same
                // grading point key.
                AddOrUpdateLookupEntry(lookupEntry.Key, singleShapeDataViewModel.ShapeSizeDataViewModel.Id, itm);
            }
        }
    }

    /// <summary>
    /// Returns the stored dictionary itself, not a copy, or null when the point has no entries.
    /// </summary>
    internal Dictionary<Guid, List<ITableItemRefPositionInfoBaseViewModel>> GetLookupEntry(ITableItemGradingPointViewModel gradingPoint)
    {
        if (lookupDictionary.ContainsKey(gradingPoint.Key))
        {
            return lookupDictionary[gradingPoint.Key];
        }
        return null;
    }

    internal void RemoveLookupEntry(Key16 gradingPointKey, Guid sizeId, ITableItemRefPositionInfoBaseViewModel lineOrMark)
    {
        if (lookupDictionary.ContainsKey(gradingPointKey))
        {
            var dict = lookupDictionary[gradingPointKey];
            if (dict.ContainsKey(sizeId))
            {
                dict[sizeId].Remove(lineOrMark);
                // Empty size lists and then empty point entries are pruned, so a key present in
                // the lookup always has at least one size.
                if (!dict[sizeId].Any())
                {
                    dict.Remove(sizeId);
                }
                if (dict.Count == 0)
                {
                    lookupDictionary.Remove(gradingPointKey);
                }
            }
        }

        // A second sweep removes one occurrence of the same line or mark from every remaining
        // list, whatever its key or size.
        foreach (var lookupPair in lookupDictionary)
        {
            foreach (var lookupEntry in lookupPair.Value.Values)
            {
                if (lookupEntry.Contains(lineOrMark))
                {
                    lookupEntry.Remove(lineOrMark);
                }
            }
        }
    }

    protected sealed override ITableItemGradingPointViewModel? OnItemAdded(ITableItemRefGradingPoint item)
    {
        // Returns null without creating anything when an existing item already wraps this data
        // row.
        if (!MyItems.All(itm => itm.DataItem != item))
        {
            return null;
        }

        var gradingPointViewModel = new TableItemGradingPointViewModel(this, item);
        Factory.AddSyncToUiThread(InternalItems, gradingPointViewModel);
        return gradingPointViewModel;
    }

    protected override void SetBaseInformation()
    {
        return;
    }
}
