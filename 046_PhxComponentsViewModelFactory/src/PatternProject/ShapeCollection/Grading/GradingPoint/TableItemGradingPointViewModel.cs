/*
 * Wraps one grading point data item for the UI. Property setters write to the data item inside a
 * ProjectSetupCreation transaction, and data-side change events come back through
 * OnTableItemChanged as property notifications plus the weak ItemChanged event. Dependencies are
 * mirrored as GradingPointDependencyViewModel objects that follow the data item's
 * ItemsCollectionChanged event. GetRefPositionInfoBaseVm reads the parent table's lookup to find
 * the line or mark at this point. Group membership is kept locally by SetToGroup and
 * RemoveFromGroup.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;

[DebuggerDisplay("{DebuggerDisplay}")]
public class TableItemGradingPointViewModel : TableItemRefBaseViewModel<TableGradingPointViewModel, ITableItemRefGradingPoint>, ITableItemGradingPointViewModel
{
    /// <summary>
    /// Filled in the constructor and kept in step by OnItemsCollectionChanged;
    /// GradingPointDependenciesCollection is a read-only view over it.
    /// </summary>
    public AsyncObservableCollection<IGradingPointDependencyViewModel> GradingPointDependencies { get; } = new AsyncObservableCollection<IGradingPointDependencyViewModel>();

    /// <summary>
    /// Lazy cache behind FabricPieceViewModel, reset when FabricPieceKey changes and at Cleanup.
    /// </summary>
    private ITableItemFabricPieceViewModel fabricPieceViewModel;
    private TableItemGradingPointGroupingViewModel gradingPointGroupViewModel;
    private bool isGrouped;

    private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

    public TableItemGradingPointViewModel(TableGradingPointViewModel parentViewModel, ITableItemRefGradingPoint tableDataItem) : base(parentViewModel, tableDataItem)
    {
        // Subscribed before the dependencies are read, so changes during construction still reach
        // the handlers.
        DataItem.TableItemChanged += OnTableItemChanged;
        DataItem.ItemsCollectionChanged += OnItemsCollectionChanged;

        InitGradingPointDependencies();

        // Created after the initial fill; it wraps the same collection, so it also shows later
        // additions and removals.
        GradingPointDependenciesCollection = new ReadOnlyObservableCollection<IGradingPointDependencyViewModel>(GradingPointDependencies);
    }

    public string DebuggerDisplay
    {
        get
        {
            var baseClassDescription = $"{nameof(TableItemGradingPointViewModel)}";
            // This is the literal text "Key", not its value. For example:
            // "TableItemGradingPointViewModel Key : <key>", followed by a tab and the fabric piece
            // name when a fabric piece is found.
            var pointDescription = $"{nameof(Key)}";
            var guideValueViewModelDetails = $"{nameof(FabricPiece.TableItemFabricPieceViewModel)} {FabricPieceViewModel?.Name}";
            return FabricPieceViewModel != null ? $"{baseClassDescription} {pointDescription} : {Key.Key} \t {guideValueViewModelDetails}" : $"{baseClassDescription} {pointDescription} : {Key.Key}";
        }
    }

    public Key16 FabricPieceKey
    {
        get => DataItem.FabricPieceKey;
        set
        {
            // Equal values are ignored, so no empty transaction is opened; the same pattern holds
            // for the other setters.
            if (!FabricPieceKey.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ProjectSetupCreation, () => DataItem.FabricPieceKey = value);
            }
        }
    }

    /// <summary>
    /// The ??= operator stores only a non-null result, so while no fabric piece matches the key,
    /// each read searches the table again.
    /// </summary>
    public ITableItemFabricPieceViewModel FabricPieceViewModel =>
        fabricPieceViewModel ??= ParentViewModel.ParentViewModel.TableFabricPieceViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(FabricPieceKey));

    public ReadOnlyObservableCollection<IGradingPointDependencyViewModel> GradingPointDependenciesCollection { get; }

    /// <summary>
    /// Axis dependency means the Axis kind, mirroring Mirror, position Position (another version's
    /// ArmedRotMirIncr, ArmedMirror and ArmedTransIncr).
    /// </summary>
    public bool HasAxisDependency => GradingPointDependencies.Any(dep => dep.Kind == GradingPointDependendyKind.Axis);

    public bool HasMirroringDependency => GradingPointDependencies.Any(dep => dep.Kind == GradingPointDependendyKind.Mirror);

    public bool HasPositionDependency => GradingPointDependencies.Any(dep => dep.Kind == GradingPointDependendyKind.Position);

    public bool IsMirroredOnVerticalOriginAxis
    {
        get
        {
            if (GradingPointDependenciesCollection.Any(itm => itm.IsMirroredOnVerticalOriginAxis))
            {
                return true;
            }
            return false;
        }
    }

    public bool IsMirroredOnAdditionalShapeElementOriginAxis
    {
        get
        {
            // A Mirror dependency whose mirror axis view model is null does not count.
            if (GradingPointDependenciesCollection.Any(itm => itm.Kind == GradingPointDependendyKind.Mirror && itm.KindMirrorGradingPointAxisViewModel?.OriginKind == OriginKind.AdditionlShapeElement))
            {
                return true;
            }
            return false;
        }
    }

    public bool IsOnSymmetryAxis
    {
        get => DataItem.IsOnSymmetryAxis;
        set
        {
            if (IsOnSymmetryAxis != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ProjectSetupCreation, () => DataItem.IsOnSymmetryAxis = value);
            }
        }
    }

    public OriginKind OriginKind
    {
        get => DataItem.OriginKind;
        set
        {
            if (OriginKind != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ProjectSetupCreation, () => DataItem.OriginKind = value);
            }
        }
    }

    public IShapeCollectionViewModel ShapeCollectionViewModel => ParentViewModel.ParentViewModel.ParentViewModel;

    public Guid ShapeTypeControlId
    {
        get => DataItem.ShapeTypeControlId;
        set
        {
            if (ShapeTypeControlId != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ProjectSetupCreation, () => DataItem.ShapeTypeControlId = value);
            }
        }
    }

    public ITableGradingPointViewModel TableGradingPointViewModel => ParentViewModel;

    public event EventHandler<EventArgs<TableItemRefGradingPointProperties>> ItemChanged
    {
        // Handlers live in itemChangedUiWeakEvent, which is fired after every TableItemChanged and
        // cleared in Cleanup.
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// These delegate to the data item only; the dependency view models change when the data item
    /// raises ItemsCollectionChanged.
    /// </summary>
    public IGradingPointDependencyRef CreateDependency(GradingPointDependendyKind kind)
    {
        return DataItem.CreateDependency(kind);
    }

    public void AddDependency(IGradingPointDependencyRef dependency)
    {
        DataItem.AddDependency(dependency);
    }

    public void RemoveDependency(IGradingPointDependencyRef dependency)
    {
        DataItem.RemoveDependency(dependency);
    }

    public ITableItemRefPositionInfoBaseViewModel GetRefPositionInfoBaseVm(IShapeSizeDataViewModel shapeSizeDataViewModel)
    {
        // The condition is a literal true, so the passed size is always replaced by the size of
        // the fabric piece's first single shape. First throws if the fabric piece has no single
        // shapes.
        if (true /* ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.DigiPattern: other version */)
        {
            shapeSizeDataViewModel = FabricPieceViewModel.GetSingleShapeViewModels().First().ShapeSizeDataViewModel;
        }

        var dictionaryByGradingPointId = ParentViewModel.GetLookupEntry(this);
        // Looks up this point's entry by its key, then the list for the chosen size id. The result
        // is the first non-null line or mark, or null if either level is missing.
        if (dictionaryByGradingPointId != null && dictionaryByGradingPointId.TryGetValue(shapeSizeDataViewModel.Id, out var lineOrMarks))
        {
            return lineOrMarks.FirstOrDefault(itm => itm != null);
        }
        return null;
    }

    public override void Cleanup()
    {
        DataItem.TableItemChanged -= OnTableItemChanged;

        // Each dependency view model is cleaned up before the collection is cleared on the UI
        // thread.
        GradingPointDependencies?.ForEach(itm => itm.Cleanup());
        if (GradingPointDependencies != null)
        {
            Factory.ClearSyncToUiThread(GradingPointDependencies);
        }

        fabricPieceViewModel = null;
        itemChangedUiWeakEvent.Clear();
    }

    public override string ToString() => DebuggerDisplay;

    public void SetToGroup(TableItemGradingPointGroupingViewModel tableItemGradingPointGroupingViewModel)
    {
        gradingPointGroupViewModel = tableItemGradingPointGroupingViewModel;
        // Stores the group before setting IsGrouped, so handlers of the property notification can
        // already read it through GetGradingPointGroupingViewModel.
        IsGrouped = true;
    }

    public bool IsGrouped
    {
        get => isGrouped;
        set
        {
            // Raises a notification only on a real change. Setting IsGrouped directly leaves the
            // stored group untouched.
            if (IsGrouped != value)
            {
                isGrouped = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public void RemoveFromGroup()
    {
        gradingPointGroupViewModel = null;
        IsGrouped = false;
    }

    public ITableItemGradingPointGroupingViewModel GetGradingPointGroupingViewModel()
    {
        return gradingPointGroupViewModel;
    }

    private void InitGradingPointDependencies()
    {
        foreach (var dependency in DataItem.Dependencies)
        {
            // Added directly, unlike later changes, which go through Factory.AddSyncToUiThread.
            GradingPointDependencies.Add(new GradingPointDependencyViewModel(this, dependency));
        }
    }

    private void OnItemsCollectionChanged(object sender, EventArgs<GradingPointDependenciesChangeType, IGradingPointDependencyRef> e)
    {
        switch (e.FirstArgument)
        {
            case GradingPointDependenciesChangeType.Added:
                Factory.AddSyncToUiThread(GradingPointDependencies, new GradingPointDependencyViewModel(this, e.SecondArgument));
                break;
            case GradingPointDependenciesChangeType.Removed:
                // Matched by reference to the data dependency; a removal with no matching view
                // model is ignored.
                var depencency = GradingPointDependencies.FirstOrDefault(itm => itm.GradingPointDependencyData == e.SecondArgument);
                if (depencency != null)
                {
                    // Taken out of the UI collection first and cleaned up afterwards.
                    Factory.RemoveSyncToUiThread(GradingPointDependencies, depencency);
                    ((GradingPointDependencyViewModel) depencency).Cleanup();
                }
                break;
        }
    }

    private void OnTableItemChanged(object sender, EventArgs<TableItemRefGradingPointProperties> eventArgs)
    {
        switch (eventArgs.Argument)
        {
            case TableItemRefGradingPointProperties.Key:
                OnPropertyChanged(() => Key);
                break;

            case TableItemRefGradingPointProperties.ShapeTypeControlId:
                OnPropertyChanged(() => ShapeTypeControlId);
                break;

            case TableItemRefGradingPointProperties.IsOnSymmetryAxis:
                OnPropertyChanged(() => IsOnSymmetryAxis);
                break;
            case TableItemRefGradingPointProperties.FabricPieceKey:
                OnPropertyChanged(() => FabricPieceKey);
                // Clears the cache so the next FabricPieceViewModel read resolves the new key.
                fabricPieceViewModel = null;
                OnPropertyChanged(() => FabricPieceViewModel);
                break;

            case TableItemRefGradingPointProperties.OriginKind:
                OnPropertyChanged(() => OriginKind);
                break;
        }

        // Fired for every change argument, including ones that have no case above.
        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefGradingPointProperties>(eventArgs.Argument));
    }
}
