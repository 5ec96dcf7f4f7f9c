/*
 * Presents one dimensioning table item for binding: its key, fabric piece, formula, measurement
 * and orientation are read from DataItem, and setters write them through transactions. The related
 * fabric piece, formula and measurement view models are found by key in tables owned by parent
 * view models and cached, and these caches are reset when the matching key changes. Two child
 * lists of size-specific and concrete dimensioning view models mirror DataItem's collections: they
 * are filled in the constructor and then kept current by DataItem's collection-changed events
 * through Factory's UI-thread helpers. DataItem.TableItemChanged is turned into PropertyChanged
 * and ItemChanged. Cleanup releases the children, the handlers and the caches.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;

/// <summary>
/// View model for a dimensioning table item, with the size-specific and concrete dimensioning
/// entries that belong to it.
/// </summary>
[DebuggerDisplay("{DebuggerDisplay}")]
public class TableItemDimensioningViewModel : TableItemRefBaseViewModel<TableDimensioningViewModel,
    ITableItemRefDimensioning>, ITableItemDimensioningViewModel
{
    #region private

    /// <summary>
    /// Every setter in this class opens its transaction with this same id.
    /// </summary>
    private const TransactionId materialTransactionId = (TransactionId)60073;

    /// <summary>
    /// Cached lookup result for FabricPieceViewModel; it is cleared when FabricPieceKey changes and
    /// in Cleanup.
    /// </summary>
    private ITableItemFabricPieceViewModel fabricPieceViewModel;

    /// <summary>
    /// Cached lookup result for FormulaViewModel; it is cleared when FormulaKey changes and in
    /// Cleanup.
    /// </summary>
    private ITableItemFormulaViewModel formulaViewModel;

    /// <summary>
    /// Cached lookup result for MeasurementViewModel; it is cleared when MeasurementKey changes and
    /// in Cleanup.
    /// </summary>
    private ITableItemMeasurementViewModel measurementViewModel;

    private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

    /// <summary>
    /// Mutable backing list; outside code sees it only through the read-only
    /// ConcreteDimensioningCollection wrapper.
    /// </summary>
    internal AsyncObservableCollection<IConcreteDimensioningViewModel> ConcreteDimensionings { get; } = [];

    internal AsyncObservableCollection<ISizeSpecificDimensioningViewModel> SizeSpecificDimensionings { get; } = [];

    #endregion

    public TableItemDimensioningViewModel(TableDimensioningViewModel parentViewModel,
        ITableItemRefDimensioning tableDataItem)
        : base(parentViewModel, tableDataItem)
    {
        // All three handlers are removed again in Cleanup.
        DataItem.TableItemChanged += OnTableItemChanged;
        DataItem.SizeSpecificDimensioningDataCollectionChanged += OnSizeSpecificDimensioningCollectionChanged;
        DataItem.ConcreteDimensioningDataCollectionChanged += OnConcreteDimensioningCollectionChanged;

        // The two Init calls wrap the entries that already exist; later additions and removals
        // arrive through the collection-changed handlers.
        InitSizeSpecificDimensionings();
        InitConcreteDimensionings();
        // The read-only wrappers are built over the same backing lists, so later changes to those
        // lists show through them.
        SizeSpecificDimensioningCollection = new ReadOnlyObservableCollection<ISizeSpecificDimensioningViewModel>(
            SizeSpecificDimensionings);

        ConcreteDimensioningCollection =
            new ReadOnlyObservableCollection<IConcreteDimensioningViewModel>(ConcreteDimensionings);
    }

    #region ItemChanged

    public event EventHandler<EventArgs<TableItemRefDimensioningProperties>> ItemChanged
    {
        add => itemChangedUiWeakEvent.Add(value);

        remove => itemChangedUiWeakEvent.Remove(value);
    }

    #endregion

    #region ITableItemRefMeasurementOrFormulaBaseViewModel

    #region Methods

    /// <summary>
    /// These methods only forward to DataItem; the child view model lists change only in the
    /// collection-changed handlers, never here.
    /// </summary>
    public IConcreteDimensioningData CreateConcreteDimensioningData()
    {
        return DataItem.CreateConcreteDimensioningData();
    }

    public ISizeSpecificDimensioningData CreateSizeSpecificDimensioningData()
    {
        return DataItem.CreateSizeSpecificDimensioningData();
    }

    public bool RemoveConcreteDimensioningData(IConcreteDimensioningData value)
    {
        return DataItem.RemoveConcreteDimensioningData(value);
    }

    public void AddConcreteDimensioningData(IConcreteDimensioningData value)
    {
        DataItem.AddConcreteDimensioningData(value);
    }

    public void AddSizeSpecificDimensioningData(ISizeSpecificDimensioningData value)
    {
        DataItem.AddSizeSpecificDimensioningData(value);
    }

    public void ClearAllConcreteDimensioningData()
    {
        DataItem.ClearAllConcreteDimensioningData();
    }

    public void ClearAllSizeSpecificDimensioningData()
    {
        DataItem.ClearAllSizeSpecificDimensioningData();
    }

    public bool RemoveSizeSpecificDimensioningData(ISizeSpecificDimensioningData value)
    {
        return DataItem.RemoveSizeSpecificDimensioningData(value);
    }

    public override void Cleanup()
    {
        // Each child is cleaned up before ClearSyncToUiThread empties the lists, because a child
        // cannot be reached after it leaves the list.
        SizeSpecificDimensionings?.ForEach(itm => ((ICleanup)itm).Cleanup());
        ConcreteDimensionings?.ForEach(itm => ((ICleanup)itm).Cleanup());
        Factory.ClearSyncToUiThread(SizeSpecificDimensionings);
        Factory.ClearSyncToUiThread(ConcreteDimensionings);
        DataItem.TableItemChanged -= OnTableItemChanged;
        DataItem.SizeSpecificDimensioningDataCollectionChanged -= OnSizeSpecificDimensioningCollectionChanged;
        DataItem.ConcreteDimensioningDataCollectionChanged -= OnConcreteDimensioningCollectionChanged;

        fabricPieceViewModel = null;
        measurementViewModel = null;
        formulaViewModel = null;
        itemChangedUiWeakEvent.Clear();
    }

    #endregion

    #region Properties

    /// <summary>
    /// The arrow marks the orientation. FabricPieceViewModel's Name is read directly, so a fabric
    /// piece matching FabricPieceKey has to exist.
    /// </summary>
    public string Description => IsHorizontal ? $"↔   {FabricPieceViewModel.Name}" : $" ↕   {FabricPieceViewModel.Name}";

    public Key16 FabricPieceKey
    {
        get
        {
            return DataItem.FabricPieceKey;
        }

        set
        {
            if (FabricPieceKey.Equals(value)) return;

            // No notification follows the write; OnTableItemChanged raises it when DataItem
            // reports the change.
            TransactionManagerHelper.UseTransaction(materialTransactionId, () => DataItem.FabricPieceKey = value);
        }
    }

    /// <summary>
    /// This lookup starts three parents up, while the formula and measurement lookups start two up.
    /// A failed search caches null, so it runs again on the next read.
    /// </summary>
    public ITableItemFabricPieceViewModel FabricPieceViewModel => fabricPieceViewModel ??=
        ParentViewModel.ParentViewModel.ParentViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.FirstOrDefault(
            itm => itm.Key.Equals(FabricPieceKey));

    public Key16? FormulaKey
    {
        get
        {
            return DataItem.FormulaKey;
        }

        set
        {
            if (FormulaKey.Equals(value)) return;

            TransactionManagerHelper.UseTransaction(materialTransactionId, () => DataItem.FormulaKey = value);
        }
    }

    public Guid ShapeTypeControlId => DataItem.ShapeTypeControlId;

    public ITableItemFormulaViewModel FormulaViewModel
    {
        get
        {
            // With no FormulaKey this returns null without reading or filling the cache.
            return FormulaKey.HasValue
                ? formulaViewModel ??=
                ParentViewModel.ParentViewModel.TableFormulaViewModel.Items.FirstOrDefault(itm =>
                    itm.Key.Equals(FormulaKey.Value))
                : null;
        }
    }

    public bool IsDependentOnFormula => FormulaKey.HasValue;

    public bool IsDependentOnMeasurement => MeasurementKey.HasValue;

    public bool IsHorizontal
    {
        get
        {
            return DataItem.IsHorizontal;
        }

        set
        {
            if (IsHorizontal == value) return;

            TransactionManagerHelper.UseTransaction(materialTransactionId, () => DataItem.IsHorizontal = value);

            // Description is re-raised only from this setter; an IsHorizontal change made directly
            // on DataItem raises IsHorizontal but not Description.
            OnPropertyChanged(nameof(Description));
        }
    }

    public Key16? MeasurementKey
    {
        get
        {
            return DataItem.MeasurementKey;
        }

        set
        {
            if (MeasurementKey.Equals(value)) return;

            TransactionManagerHelper.UseTransaction(materialTransactionId, () => DataItem.MeasurementKey = value);
        }
    }

    /// <summary>
    /// The formula wins when present. If FormulaKey is set but no formula matches, this falls back
    /// to the measurement, and it is null when neither resolves.
    /// </summary>
    public ITableItemRefMeasurementOrFormulaBaseViewModel MeasurementOrFormulaBaseViewModel =>
        (ITableItemRefMeasurementOrFormulaBaseViewModel)FormulaViewModel ?? MeasurementViewModel;

    public ITableDimensioningViewModel TableDimensioningViewModel => ParentViewModel;

    public ITableItemMeasurementViewModel MeasurementViewModel
    {
        get
        {
            return MeasurementKey.HasValue
                ? measurementViewModel ??=
                ParentViewModel.ParentViewModel.TableMeasurementViewModel.Items.FirstOrDefault(itm =>
                    itm.Key.Equals(MeasurementKey.Value))
                : null;
        }
    }

    public IShapeCollectionViewModel ShapeCollectionViewModel => ParentViewModel.ParentViewModel.ParentViewModel;

    #endregion

    #endregion

    #region ITableItemDimensioningViewModel

    public ReadOnlyObservableCollection<IConcreteDimensioningViewModel> ConcreteDimensioningCollection { get; }

    /// <summary>
    /// First throws InvalidOperationException when no size-specific entry matches the selected
    /// shape size, for example before such an entry has been added for that size.
    /// </summary>
    public ISizeSpecificDimensioningViewModel CurrentSizeSpecificDimensioningViewModel =>
        SizeSpecificDimensioningCollection.First(itm =>
            itm.ShapeSizeDataViewModel == ParentViewModel.ParentViewModel.SelectedShapeSizeDataViewModel);

    #region Properties

    public ReadOnlyObservableCollection<ISizeSpecificDimensioningViewModel> SizeSpecificDimensioningCollection
    {
        get;
    }

    #endregion

    #endregion

    #region Methods

    public override string ToString()
    {
        return DebuggerDisplay;
    }

    private void InitConcreteDimensionings()
    {
        foreach (var concreteDimensioningData in DataItem.ConcreteDimensioningDataCollection)
        {
            ConcreteDimensionings.Add(new ConcreteDimensioningViewModel(this, concreteDimensioningData));
        }
    }

    private void InitSizeSpecificDimensionings()
    {
        foreach (var sizeSpecificDimensioningData in DataItem.SizeSpecificDimensioningDataCollection)
        {
            SizeSpecificDimensionings.Add(new SizeSpecificDimensioningViewModel(this, sizeSpecificDimensioningData));
        }
    }

    private void OnConcreteDimensioningCollectionChanged(object sender,
        EventArgs<ConcreteDimensioningDataChangeType, IConcreteDimensioningData> e)
    {
        // Added wraps the new data in a fresh child. Removed finds the child by reference to its
        // data object and ignores data it does not know. Any other change type is ignored.
        switch (e.FirstArgument)
        {
            case ConcreteDimensioningDataChangeType.Added:
            {
                Factory.AddSyncToUiThread(ConcreteDimensionings,
                    new ConcreteDimensioningViewModel(this, e.SecondArgument));
                break;
            }

            case ConcreteDimensioningDataChangeType.Removed:
            {
                var concreteDimensioningViewModel =
                    ConcreteDimensionings.FirstOrDefault(itm => itm.ConcreteDimensioningData == e.SecondArgument);

                if (concreteDimensioningViewModel is not null)
                {
                    // The child leaves the list before Cleanup, so bound views stop showing it
                    // before its handlers are detached.
                    Factory.RemoveSyncToUiThread(ConcreteDimensionings, concreteDimensioningViewModel);
                    ((ConcreteDimensioningViewModel)concreteDimensioningViewModel).Cleanup();
                }

                break;
            }
        }
    }

    private void OnSizeSpecificDimensioningCollectionChanged(object sender,
        EventArgs<SizeSpecificDimensioningDataChangeType, ISizeSpecificDimensioningData> e)
    {
        // Works the same way as the concrete handler: Added wraps the data, Removed matches by
        // data reference and then cleans up the child.
        switch (e.FirstArgument)
        {
            case SizeSpecificDimensioningDataChangeType.Added:
            {
                Factory.AddSyncToUiThread(SizeSpecificDimensionings,
                    new SizeSpecificDimensioningViewModel(this, e.SecondArgument));
                break;
            }

            case SizeSpecificDimensioningDataChangeType.Removed:
            {
                var sizeSpecificDimensioningViewModel =
                    SizeSpecificDimensionings.FirstOrDefault(itm =>
                        itm.SizeSpecificDimensioningData == e.SecondArgument);

                if (sizeSpecificDimensioningViewModel is not null)
                {
                    Factory.RemoveSyncToUiThread(SizeSpecificDimensionings, sizeSpecificDimensioningViewModel);
                    ((SizeSpecificDimensioningViewModel)sizeSpecificDimensioningViewModel).Cleanup();
                }

                break;
            }
        }
    }

    private void OnTableItemChanged(object sender, EventArgs<TableItemRefDimensioningProperties> eventArgs)
    {
        // Each case raises the changed property and any properties derived from it. A cached view
        // model is cleared between its key notification and its own, so the second read performs a
        // fresh lookup.
        switch (eventArgs.Argument)
        {
            case TableItemRefDimensioningProperties.Key:
            {
                OnPropertyChanged(() => Key);
                break;
            }

            case TableItemRefDimensioningProperties.FabricPieceKey:
            {
                OnPropertyChanged(() => FabricPieceKey);
                fabricPieceViewModel = null;
                OnPropertyChanged(() => FabricPieceViewModel);
                break;
            }

            case TableItemRefDimensioningProperties.IsHorizontal:
            {
                OnPropertyChanged(() => IsHorizontal);
                break;
            }

            case TableItemRefDimensioningProperties.MeasurementKey:
            {
                OnPropertyChanged(() => MeasurementKey);
                OnPropertyChanged(() => IsDependentOnMeasurement);
                measurementViewModel = null;
                OnPropertyChanged(() => MeasurementViewModel);
                break;
            }

            case TableItemRefDimensioningProperties.FormulaKey:
            {
                OnPropertyChanged(() => FormulaKey);
                OnPropertyChanged(() => IsDependentOnFormula);
                formulaViewModel = null;
                OnPropertyChanged(() => FormulaViewModel);

                break;
            }

            case TableItemRefDimensioningProperties.ShapeTypeControlId:
            {
                OnPropertyChanged(() => ShapeTypeControlId);

                break;
            }
        }

        // ItemChanged is raised for every argument, including arguments that no case above
        // matches.
        itemChangedUiWeakEvent.FireEvent(this,
            new EventArgs<TableItemRefDimensioningProperties>(eventArgs.Argument));
    }

    #endregion

    #region debugger

    /// <summary>
    /// This reads Description, so it also needs a fabric piece matching the key to be present.
    /// </summary>
    public string DebuggerDisplay => $"{"TableItemDimensioningViewModel"} {"Description"} : {Description} " +
                                     $"\t {nameof(ITableItemRefMeasurementOrFormulaBaseViewModel)} : {MeasurementOrFormulaBaseViewModel}";

    #endregion
}
