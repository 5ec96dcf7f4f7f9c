/*
 * Builds the view-model tree for one shape collection: a grading view model, a metadata view model
 * and one view model per shape size. The list of size view models is kept in step with the model's
 * ShapeSizesCollectionChanged event and exposed read-only. Lookup methods search that list to find
 * the single-shape view model for a data object or a table line. Cleanup and ChangeLanguage pass
 * down to the grading view model and to each size view model, and the SingleShapeCollectionChanged
 * event forwards single-shape additions and removals raised through
 * OnSingleShapeCollectionChanged.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using static Phx.Components.ViewModelFactory.Factory;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

public class ShapeCollectionViewModel : RepositoryBindingBase, IShapeCollectionViewModel
{
    /// <summary>
    /// Holds the subscribers of SingleShapeCollectionChanged.
    /// </summary>
    private readonly Infrastructure.UiWeakEvent singleShapeCollectionChangeWeakEvent = new("SingleShapeCollection Change Event");

    public ShapeCollectionViewModel(PatternProjectDataViewModel parentViewModel,
        IShapeCollection shapeCollection)
    {
        ParentViewModel = parentViewModel;
        ShapeCollection = shapeCollection;
        GradingDataViewModel = new GradingDataViewModel(this, ShapeCollection.Grading);
        MetaDataViewModel = new ShapeCollectionMetaDataViewModel(this, ShapeCollection.MetaData);
        InternalItems = [];
        // The read-only wrapper is a live view over InternalItems, so adds and removes made
        // through the handler show up here.
        ShapeSizeCollection = new ReadOnlyObservableCollection<IShapeSizeDataViewModel>(InternalItems);

        ShapeCollection.ShapeSizesCollectionChanged += OnShapeSizeCollectionChanged;

        // Existing sizes are replayed through the same handler as Added events, so the initial
        // list and later additions are built the same way.
        foreach (IShapeSizeData itm in ShapeCollection.ShapeSizes)
        {
            OnShapeSizeCollectionChanged(null, new EventArgs<ShapeSizesChangeType, IShapeSizeData>(ShapeSizesChangeType.Added, itm));
        }
    }

    public IGradingDataViewModel GradingDataViewModel { get; }

    public AsyncObservableCollection<IShapeSizeDataViewModel> InternalItems { get; }

    public PatternProjectDataViewModel ParentViewModel { get; }

    public bool IsGKS => ShapeCollection.PatternProject.ProjectKind == PatternProjectKind.GradingShapes;

    public IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel;

    public IShapeCollection ShapeCollection { get; }

    public IShapeCollectionMetaDataViewModel MetaDataViewModel { get; }

    public ReadOnlyObservableCollection<IShapeSizeDataViewModel> ShapeSizeCollection { get; }

    public ISingleShapeDataViewModel GetSingleShapeViewModel(ISingleShapeData singleShape)
    {
        ISingleShapeDataViewModel result = null;

        // Sizes are searched in collection order, and the first single shape whose data is the
        // same instance wins; null comes back when nothing matches.
        foreach (IShapeSizeDataViewModel shapeSizeViewModel in ShapeSizeCollection)
        {
            result = shapeSizeViewModel.SingleShapeCollection.FirstOrDefault(itm => itm.SingleShape == singleShape);

            if (result != null)
            {
                break;
            }
        }

        return result;
    }

    public IList<ISingleShapeDataViewModel> GetAllSingleShapeViewModels()
    {
        List<ISingleShapeDataViewModel> result = [];

        // Results are grouped by size in SortIndex order, so sizes with indexes 2, 0, 1 list the
        // shapes of index 0 first; no sizes gives an empty list.
        foreach (IShapeSizeDataViewModel shapeSizeViewModel in ShapeSizeCollection.OrderBy(itm => itm.SortIndex))
        {
            result.AddRange(shapeSizeViewModel.SingleShapeCollection);
        }

        return result;
    }

    public event EventHandler<EventArgs<CollectionChangeAction, ISingleShapeDataViewModel>> SingleShapeCollectionChanged
    {
        add => singleShapeCollectionChangeWeakEvent.Add(value);
        remove => singleShapeCollectionChangeWeakEvent.Remove(value);
    }

    public override void Cleanup()
    {
        ((GradingDataViewModel) GradingDataViewModel).Cleanup();

        // Only ShapeSizeDataViewModel instances are cleaned up; other implementations in the list
        // are skipped.
        InternalItems.OfType<ShapeSizeDataViewModel>().ForEach(itm => itm.Cleanup());

        singleShapeCollectionChangeWeakEvent.Clear();
    }

    public ISingleShapeDataViewModel GetSingleShapeViewModel(ITableItemShapeLineViewModel tableItemShapeLineViewModel)
    {
        ISingleShapeDataViewModel result = null;

        foreach (IShapeSizeDataViewModel shapeSizeViewModel in ShapeSizeCollection)
        {
            // Only SingleShapeDataViewModel items are checked, because the table line lookup uses
            // its TableShapeLineViewModel.
            foreach (SingleShapeDataViewModel singleShapeViewModel in shapeSizeViewModel.SingleShapeCollection.OfType<SingleShapeDataViewModel>())
            {
                if (singleShapeViewModel.TableShapeLineViewModel.Items.Contains(tableItemShapeLineViewModel))
                {
                    result = singleShapeViewModel;

                    break;
                }
            }

            // Stops the outer loop too once the inner loop has found a match.
            if (result != null)
            {
                break;
            }
        }

        return result;
    }

    public override void ChangeLanguage()
    {
        ((GradingDataViewModel) GradingDataViewModel).ChangeLanguage();

        // Children are updated before Translation is raised for this view model.
        InternalItems.OfType<ShapeSizeDataViewModel>().ForEach(itm => itm.ChangeLanguage());

        OnPropertyChanged(() => Translation);
    }

    /// <summary>
    /// Internal so that code in this assembly can raise SingleShapeCollectionChanged with this
    /// collection as the sender.
    /// </summary>
    internal void OnSingleShapeCollectionChanged(CollectionChangeAction changeAction, SingleShapeDataViewModel changedItem) =>
        singleShapeCollectionChangeWeakEvent.FireEvent(this, new EventArgs<CollectionChangeAction, ISingleShapeDataViewModel>(changeAction, changedItem));

    private void OnShapeSizeCollectionChanged(object sender, EventArgs<ShapeSizesChangeType, IShapeSizeData> e)
    {
        switch (e.FirstArgument)
        {
            case ShapeSizesChangeType.Added:
            {
                // The add goes through the UI-thread helper because InternalItems backs a bound
                // collection.
                AddSyncToUiThread(InternalItems, new ShapeSizeDataViewModel(this, e.SecondArgument));

                break;
            }

            case ShapeSizesChangeType.Removed:
            {
                // The matching view model is found by comparing its ShapeSize with the removed
                // data object as a reference.
                IShapeSizeDataViewModel removedShapeSizeViewModel = InternalItems.FirstOrDefault(itm => itm.ShapeSize == e.SecondArgument);

                RemoveSyncToUiThread(InternalItems, removedShapeSizeViewModel);

                break;
            }
        }
    }
}
