/*
 * Wraps one shape element's data object for binding and passes user edits back to it, holding
 * nothing of its own beyond lazily built child view models and a cached origin mark. Each setter
 * compares with the current data value and, only when it differs, writes inside a
 * `SetShapeElement` transaction. The data's Changed event is turned into property-change
 * notifications and then re-raised to ItemChanged subscribers. After `UseTableShapeLineViewModel`
 * hands in the shared shape line table, a private list holding just this element's shape line
 * items is kept in step with `ShapeLineKeys` whenever that table changes. `Cleanup` detaches both
 * subscriptions and releases the child view models.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeElementType;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.ShapeElementAnchor;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.ShapeElementFillOptions;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement
{
  /// <summary>
  /// The debugger shows the text built by the `DebuggerDisplay` property, and `ToString` returns
  /// the same text.
  /// </summary>
  [DebuggerDisplay("{DebuggerDisplay}")]
  public class ShapeElementDataViewModel : RepositoryBase, IShapeElementDataViewModel
  {
    /// <summary>
    /// The anchor, fill options and stepping preset view models are null until their public
    /// property is first read, and `Cleanup` sets them back to null.
    /// </summary>
    private ShapeElementAnchorViewModel shapeElementAnchorViewModel;
    private ShapeElementFillOptionsViewModel shapeElementFillOptionsViewModel;
    private SteppingPresetRefViewModel steppingPresetRefViewModel;
    /// <summary>
    /// Caches the mark found for `OriginGradingPointKey`; it is reset when that key changes so the
    /// next read searches again.
    /// </summary>
    private ITableItemShapeMarkViewModel originShapeMarkPointViewModel;
    /// <summary>
    /// The side visibility flags start as null and change only through their own setters, so a
    /// bound view sees a third, unset state until something assigns them.
    /// </summary>
    private bool? isLeftSideShapeLinesVisible;
    private bool? isRightSideShapeLinesVisible;
    private bool hasHighlightMouseOver;
    #region private fields

    /// <summary>
    /// Backs the ItemChanged event: handlers are added and removed through it,
    /// `OnShapeElementChanged` fires it, and `Cleanup` clears it.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
    /// <summary>
    /// Holds only the items of the shared shape line table whose keys appear in `ShapeLineKeys`;
    /// `UpdateShapeLineItems` is the only code here that changes it, and it does so through the
    /// factory's UI-thread add and remove helpers.
    /// </summary>
    internal AsyncObservableCollection<ITableItemShapeLineViewModel> TableItemShapeLines { get; } = new AsyncObservableCollection<ITableItemShapeLineViewModel>();
    /// <summary>
    /// `HasHighlightMouseOver` takes the state this counter returns, not the raw value passed to
    /// `SetHighlightMouseOver`.
    /// </summary>
    private readonly MouseOverCounter mouseOverCounter = new MouseOverCounter();

    #endregion

    /// <summary>
    /// `ParentViewModel` must be assigned first because the start data view model is built from
    /// `ParentViewModel.SingleShape.Start`. The Changed subscription made here stays in place until
    /// `Cleanup` removes it.
    /// </summary>
    public ShapeElementDataViewModel(SingleShapeDataViewModel parentViewModel, IShapeElementData shapeElementData)
    {
      ParentViewModel = parentViewModel;
      SingleShapeStartDataViewModel = new SingleShapeStartDataViewModel(ParentViewModel.SingleShape.Start);
      ShapeElementData = shapeElementData;
      ShapeElementData.Changed += OnShapeElementChanged;
      SetBaseInformation();
    }

    public bool HasHighlightMouseOver
    {
      get => hasHighlightMouseOver;
      set
      {
        // Raises a notification only on a real change, so repeated sets of the same value stay
        // silent.
        if (HasHighlightMouseOver != value)
        {
          hasHighlightMouseOver = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// The element's own flag goes through the mouse-over counter, while the two knitting actions
    /// and two colours under the fill options get the raw value. Reading
    /// `ShapeElementFillOptionsViewModel` here creates the fill options view model if it does not
    /// exist yet.
    /// </summary>
    public virtual void SetHighlightMouseOver(bool value)
    {
      HasHighlightMouseOver = mouseOverCounter.SetHighlightMouseOver(value);
      ShapeElementFillOptionsViewModel?.FillingKnittingActionIdentifierViewModel.KnittingActionViewModel?.SetHighlightMouseOver(value);
      ShapeElementFillOptionsViewModel?.BorderKnittingActionIdentifierViewModel.KnittingActionViewModel?.SetHighlightMouseOver(value);
      ShapeElementFillOptionsViewModel?.BorderColorViewModel?.SetHighlightMouseOver(value);
      ShapeElementFillOptionsViewModel?.FillColorViewModel?.SetHighlightMouseOver(value);
    }

    /// <summary>
    /// With key 5 and type Area this gives "ShapeElementDataViewModel Key : 5", a tab, then
    /// "ShapeElementType : Area".
    /// </summary>
    public string DebuggerDisplay => $"{nameof(ShapeElementDataViewModel)} {nameof(Key)} : {Key.Key} \t {nameof(ShapeElementType)} : {ShapeElementType}";

    public ITableItemShapeMarkViewModel OriginShapeMarkPointViewModel
    {
      get
      {
        // When no mark in the parent's mark table has a `GradingPointKey` equal to
        // `OriginGradingPointKey`, `FirstOrDefault` returns null. The cache then stays empty and
        // the search runs again on the next read.
        if (originShapeMarkPointViewModel is null)
        {
          ITableShapeMarkViewModel? shapeMarksViewModel = ParentViewModel.TableShapeMarkViewModel;
          return originShapeMarkPointViewModel = shapeMarksViewModel.Items.FirstOrDefault(itm => itm.GradingPointKey.Equals(OriginGradingPointKey));
        }

        return originShapeMarkPointViewModel;
      }
    }

    public bool? IsLeftSideShapeLinesVisible
    {
      get => isLeftSideShapeLinesVisible;
      set
      {
        if (IsLeftSideShapeLinesVisible != value)
        {
          isLeftSideShapeLinesVisible = value;
          OnAutoPropertyChanged();
        }
      }
    }

    public bool? IsRightSideShapeLinesVisible
    {
      get => isRightSideShapeLinesVisible;
      set
      {
        if (IsRightSideShapeLinesVisible != value)
        {
          isRightSideShapeLinesVisible = value;
          OnAutoPropertyChanged();
        }
      }
    }

    #region public properties

    /// <summary>
    /// Fetched from the factory once, when the instance is built, and never replaced.
    /// </summary>
    public IShapeElementTypeViewModel ShapeElementTypeViewModel { get; } = ViewModel.Factory.GetShapeElementTypeViewModel();

    public SingleShapeDataViewModel ParentViewModel { get; }

    /// <summary>
    /// Worked out again on every read. `First` throws if no item's Value matches the current
    /// `ShapeElementType`. `OnShapeElementChanged` raises a notification for it whenever the type
    /// changes.
    /// </summary>
    public IShapeElementTypeItemViewModel SelectedShapeElementTypeViewModel => ShapeElementTypeViewModel.Items.First(itm => itm.Value == ShapeElementType);

    /// <summary>
    /// Built with this element as parent and the data's anchor reference. After `Cleanup` clears
    /// the field, the next read builds a new instance.
    /// </summary>
    public IShapeElementAnchorViewModel ShapeElementAnchorViewModel => shapeElementAnchorViewModel ??= new ShapeElementAnchorViewModel(this, ShapeElementData.ElementAnchorRef);

    public IShapeElementFillOptionsViewModel ShapeElementFillOptionsViewModel => shapeElementFillOptionsViewModel ??= new ShapeElementFillOptionsViewModel(this, ShapeElementData.FillOptionsRef);

    public ISingleShapeDataViewModel SingleShapeDataViewModel => ParentViewModel;


    public ISteppingPresetRefViewModel SteppingPresetViewModel => steppingPresetRefViewModel  ??= new SteppingPresetRefViewModel(ShapeElementData.SteppingPreset);

    /// <summary>
    /// Stays null until `UseTableShapeLineViewModel` runs. It then wraps `TableItemShapeLines`
    /// read-only, so consumers see the adds and removes but cannot change the list.
    /// </summary>
    public ReadOnlyObservableCollection<ITableItemShapeLineViewModel>? TableItemShapeLineCollection { get; private set; }

    /// <summary>
    /// Stays null until `UseTableShapeLineViewModel`. `UpdateShapeLineItems` relies on it being set
    /// whenever there are keys to add.
    /// </summary>
    public ITableShapeLineViewModel? TableShapeLineViewModel { get; private set; }

    /// <summary>
    /// Narrows the list to the concrete item type so that `SortIndex` can be set on the items.
    /// </summary>
    internal IEnumerable<TableItemShapeLineViewModel> MyShapeLines => TableItemShapeLines.OfType<TableItemShapeLineViewModel>();

    public ISingleShapeStartDataViewModel SingleShapeStartDataViewModel { get; }

    /// <summary>
    /// Raised after every data Changed notification with the same arguments, including properties
    /// that the switch in `OnShapeElementChanged` does not handle.
    /// </summary>
    public event EventHandler<EventArgs<ShapeElementProperties>>? ItemChanged
    {
      add => itemChangedUiWeakEvent.Add(value);
      remove => itemChangedUiWeakEvent.Remove(value);
    }

    #endregion
    #region public methods

    /// <summary>
    /// Reads the backing fields rather than the properties, so only children that already exist are
    /// updated and none are created just to change language.
    /// </summary>
    public override void ChangeLanguage()
    {
      shapeElementFillOptionsViewModel?.ChangeLanguage();
      shapeElementAnchorViewModel?.ChangeLanguage();
      steppingPresetRefViewModel?.ChangeLanguage();
      base.ChangeLanguage();
    }

    /// <summary>
    /// Undoes the collection subscription made in `UseTableShapeLineViewModel` and the data
    /// subscription made in the constructor. It then cleans up and drops the existing children and
    /// clears all ItemChanged handlers. `TableItemShapeLines` and `TableShapeLineViewModel` keep
    /// their contents.
    /// </summary>
    public override void Cleanup()
    {
      if (TableShapeLineViewModel is not null)
      {
        TableShapeLineViewModel.Items.RemoveCollectionChanged(OnTableShapeLineChanged);
      }

      ShapeElementData.Changed -= OnShapeElementChanged;

      shapeElementFillOptionsViewModel?.Cleanup();
      shapeElementAnchorViewModel?.Cleanup();
      steppingPresetRefViewModel?.Cleanup();

      shapeElementFillOptionsViewModel = null;
      shapeElementAnchorViewModel = null;
      steppingPresetRefViewModel = null;
      originShapeMarkPointViewModel = null;
      itemChangedUiWeakEvent.Clear();
    }

    public override string ToString() => DebuggerDisplay;

    internal void UseTableShapeLineViewModel(ITableShapeLineViewModel tableShapeLineViewModel)
    {
      // Assigned before the subscription and the first sync, because `UpdateShapeLineItems` looks
      // up items to add in this table.
      TableShapeLineViewModel = tableShapeLineViewModel;

      TableShapeLineViewModel.Items.AddCollectionChanged(OnTableShapeLineChanged);

      UpdateShapeLineItems();
      // The read-only wrapper is created after the first sync, so consumers receive a list that is
      // already filled.
      TableItemShapeLineCollection = new ReadOnlyObservableCollection<ITableItemShapeLineViewModel>(TableItemShapeLines);
    }

    #endregion

    protected sealed override void SetBaseInformation()
    {
    }

    /// <summary>
    /// Maps each changed data property to notifications for the view model properties that read it,
    /// then forwards the event unchanged.
    /// </summary>
    private void OnShapeElementChanged(object? sender, EventArgs<ShapeElementProperties> e)
    {
      switch (e.Argument)
      {
        // case ShapeElementProperties.SetShapeLines: (other version)
        //   UpdateShapeLineItems();
        //   break;
        case ShapeElementProperties.Key:
          OnPropertyChanged(() => Key);
          break;
        case ShapeElementProperties.ShapeElementType:
          // `SelectedShapeElementTypeViewModel` and `IsFillOptionsEnable` are derived from the
          // type, so they are notified together with it.
          OnPropertyChanged(() => ShapeElementType);
          OnPropertyChanged(() => SelectedShapeElementTypeViewModel);
          OnPropertyChanged(() => IsFillOptionsEnable);
          break;
        case ShapeElementProperties.GeometryMirrorType:
          OnPropertyChanged(() => GeometryMirrorType);
          break;
        case ShapeElementProperties.AttributesMirrorType:
          OnPropertyChanged(() => AttributesMirrorType);
          break;
        case ShapeElementProperties.LineMirrorDirection:
          OnPropertyChanged(() => LineMirrorDirection);
          break;
        case ShapeElementProperties.StepWidthNarrowing:
          OnPropertyChanged(() => StepWidthNarrowing);
          break;
        case ShapeElementProperties.StepWidthWidening:
          OnPropertyChanged(() => StepWidthWidening);
          break;
        case ShapeElementProperties.IsStepHeightEvenNarrowing:
          OnPropertyChanged(() => IsStepHeightEvenNarrowing);
          break;
        case ShapeElementProperties.IsStepHeightEvenWidening:
          OnPropertyChanged(() => IsStepHeightEvenWidening);
          break;
        case ShapeElementProperties.IsCurveBindOffAllowed:
          OnPropertyChanged(() => IsCurveBindOffAllowed);
          break;
        case ShapeElementProperties.IsLocked:
          OnPropertyChanged(() => IsLocked);
          break;
        case ShapeElementProperties.IsVisible:
          OnPropertyChanged(() => IsVisible);
          break;
        case ShapeElementProperties.Name:
          OnPropertyChanged(() => Name);
          break;
        case ShapeElementProperties.MinStepHeightNarrowing:
          OnPropertyChanged(() => MinStepHeightNarrowing);
          break;
        case ShapeElementProperties.MinStepHeightWidening:
          OnPropertyChanged(() => MinStepHeightWidening);
          break;
        case ShapeElementProperties.RibWidth:
          OnPropertyChanged(() => RibWidth);
          break;
        case ShapeElementProperties.ZIndex:
          OnPropertyChanged(() => ZIndex);
          break;
        case ShapeElementProperties.ZIndexFadeOut:
          OnPropertyChanged(() => ZIndexFadeOut);
          break;
        case ShapeElementProperties.IsRasteringEnabled:
          OnPropertyChanged(() => IsRasteringEnabled);
          break;
        case ShapeElementProperties.StartHeightSteppingCalculation:
          OnPropertyChanged(() => StartHeightSteppingCalculation);
          break;
        case ShapeElementProperties.StartRowHeightFactor:
          OnPropertyChanged(() => StartRowHeightFactor);
          break;
        case ShapeElementProperties.StartRowHeightFactorOffset:
          OnPropertyChanged(() => StartRowHeightFactorOffset);
          break;
        // A stepping preset change can change which shape lines belong to the element, so it is
        // reported as a ShapeLineKeys change.
        // case ShapeElementProperties.SteppingPreset: (other version)
        //   OnPropertyChanged(() => ShapeLineKeys);
        //   break;
        case ShapeElementProperties.IsClockwiseTurningForLeftLines:
          OnPropertyChanged(() => IsClockwiseTurningForLeftLines);
          break;
        case ShapeElementProperties.IsClockwiseTurningForRightLines:
          OnPropertyChanged(() => IsClockwiseTurningForRightLines);
          break;
        case ShapeElementProperties.OriginGradingPointKey:
          OnPropertyChanged(() => OriginGradingPointKey);
          // The cache is cleared before the notification, so a binding that reads
          // `OriginShapeMarkPointViewModel` in response gets the mark for the new key.
          originShapeMarkPointViewModel = null;
          OnPropertyChanged(() => OriginShapeMarkPointViewModel);
          break;
      }

      // Forwarded for every argument value, whether or not a case above matched it.
      itemChangedUiWeakEvent.FireEvent(this, e);
    }

    /// <summary>
    /// Any change to the shared table, whatever its action, triggers a full key-based resync.
    /// </summary>
    private void OnTableShapeLineChanged(object? sender, NotifyCollectionChangedEventArgs e) => UpdateShapeLineItems();

    /// <summary>
    /// Compares keys to decide what to add and remove. Example: local items with keys [1,2,3] and
    /// `ShapeLineKeys` [3,4] remove 1 and 2, add the table item with key 4 if the table has one,
    /// and then set `SortIndex` 0 for key 3 and 1 for key 4.
    /// </summary>
    private void UpdateShapeLineItems()
    {
      // Both key lists are copied with `ToList`, so the deferred `Except` queries never enumerate
      // `TableItemShapeLines` while it is being changed. `Except` also returns each key only once,
      // so a duplicated key is added at most once.
      var keysInTableItemShapeLines = TableItemShapeLines.Select(itm => itm.Key.Key).ToList();
      var shapeLineKeysList = ShapeLineKeys.Select(itm => itm.Key).ToList();
      var keysToRemove = keysInTableItemShapeLines.Except(shapeLineKeysList);
      var keysToAdd = shapeLineKeysList.Except(keysInTableItemShapeLines);

      foreach (var keyToRemove in keysToRemove)
      {
        if (TableItemShapeLines.FirstOrDefault(itm => itm.Key.Key == keyToRemove) is { } itemToRemove)
        {
          Factory.RemoveSyncToUiThread(TableItemShapeLines, itemToRemove);
        }
      }

      foreach (var keyToAdd in keysToAdd)
      {
        // A key with no matching item in the shared table is skipped. If the table gains that item
        // later, its collection change runs this method again.
        if (TableShapeLineViewModel!.Items.FirstOrDefault(itm => itm.Key.Key == keyToAdd) is { } itemToAdd)
        {
          ((TableItemShapeLineViewModel)itemToAdd).SetShapeElementParent(this);
          // The found item is first told that this element is its parent, then added.
          Factory.AddSyncToUiThread(TableItemShapeLines, itemToAdd);
        }
      }

      // `ShapeLineKeys` is read from the data on each pass of this loop.
      var items = shapeLineKeysList.Count;
      var sortIndex = 0;
      for (var i = 0; i < items; i++)
      {
        if (MyShapeLines.FirstOrDefault(itm => itm.Key.Key == ShapeLineKeys[i].Key) is { } shapeLine)
        {
          shapeLine.SortIndex = sortIndex;
        }

        // The index advances even when a key has no local item, so each item's `SortIndex` equals
        // the position of its key in `ShapeLineKeys`.
        ++sortIndex;
      }
    }

    /// <summary>
    /// Passed on only if the fill options view model already exists; it is not created just for
    /// this.
    /// </summary>
    internal void OnPatternCollectionChanged(EventArgs<PatternElementsCollectionChangeType, IPatternElementData> eventArgs)
    {
      shapeElementFillOptionsViewModel?.OnPatternCollectionChanged(eventArgs);
    }

    #region properties, which access the shape element data

    #region IsCurveBindOffAllowed

    public bool IsCurveBindOffAllowed
    {
      get => ShapeElementData.IsCurveBindOffAllowed;
      set
      {
        if (IsCurveBindOffAllowed != value)
        {
          // Same pattern for every editable property below: compare with the current data value
          // and open a `SetShapeElement` transaction only on a difference, so no empty transaction
          // is recorded. The property notification is not raised here; it comes back through the
          // data's Changed event into `OnShapeElementChanged`.
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.IsCurveBindOffAllowed = value);
        }
      }
    }

    /// <summary>
    /// True only for the Area type; it is notified whenever the type changes.
    /// </summary>
    public bool IsFillOptionsEnable => ShapeElementType == ShapeElementType.Area;

    #endregion

    #region IsLocked

    public bool IsLocked
    {
      get => ShapeElementData.IsLocked;
      set
      {
        if (IsLocked != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.IsLocked = value);
        }
      }
    }

    #endregion

    #region IsVisible

    public bool IsVisible
    {
      get => ShapeElementData.IsVisible;
      set
      {
        if (IsVisible != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.IsVisible = value);
        }
      }
    }

    #endregion

    #region Name

    public string Name
    {
      get => ShapeElementData.Name;
      set
      {
        if (Name != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.Name = value);
        }
      }
    }

    #endregion

    #region OriginGradingPointKey

    public Key16 OriginGradingPointKey
    {
      get => ShapeElementData.OriginGradingPointKey;
      set
      {
        // `Key16` values are compared with `Equals`. A change also resets the cached origin mark,
        // through the Changed handling.
        if (!OriginGradingPointKey.Equals(value))
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.OriginGradingPointKey = value);
        }
      }
    }

    #endregion

    #region IsClockwiseTurningForLeftLines

    public bool IsClockwiseTurningForLeftLines
    {
      get => ShapeElementData.IsClockwiseTurningForLeftLines;
      set
      {
        if (IsClockwiseTurningForLeftLines != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.IsClockwiseTurningForLeftLines = value);
        }
      }
    }

    #endregion

    #region IsClockwiseTurningForRightLines

    public bool IsClockwiseTurningForRightLines
    {
      get => ShapeElementData.IsClockwiseTurningForRightLines;
      set
      {
        if (IsClockwiseTurningForRightLines != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.IsClockwiseTurningForRightLines = value);
        }
      }
    }

    #endregion

    #region IsIncreasing

    /// <summary>
    /// Read-only pass-through to the data. `OnShapeElementChanged` has no case that raises a
    /// notification for it.
    /// </summary>
    public bool IsIncreasing => ShapeElementData.IsIncreasing;

    #endregion

    #region IsRasteringEnabled

    public bool IsRasteringEnabled
    {
      get => ShapeElementData.IsRasteringEnabled;
      set
      {
        if (IsRasteringEnabled != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.IsRasteringEnabled = value);
        }
      }
    }

    #endregion

    #region IsStepHeightEvenNarrowing

    public bool IsStepHeightEvenNarrowing
    {
      get => ShapeElementData.IsStepHeightEvenNarrowing;
      set
      {
        if (IsStepHeightEvenNarrowing != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.IsStepHeightEvenNarrowing = value);
        }
      }
    }

    #endregion

    #region IsStepHeightEvenWidening

    public bool IsStepHeightEvenWidening
    {
      get => ShapeElementData.IsStepHeightEvenWidening;
      set
      {
        if (IsStepHeightEvenWidening != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.IsStepHeightEvenWidening = value);
        }
      }
    }

    #endregion

    #region Key

    public Key16 Key
    {
      get => ShapeElementData.Key;
      set
      {
        // A key change is reported through Changed like any other property, which refreshes
        // bindings on `Key`.
        if (!Key.Equals(value))
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.Key = value);
        }
      }
    }

    #endregion

    #region LineMirrorDirection

    public ShapeSteppingDirection LineMirrorDirection
    {
      get => ShapeElementData.LineMirrorDirection;
      set
      {
        if (LineMirrorDirection != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.LineMirrorDirection = value);
        }
      }
    }

    #endregion

    #region MinStepHeightNarrowing

    public int MinStepHeightNarrowing
    {
      get => ShapeElementData.MinStepHeightNarrowing;
      set
      {
        if (MinStepHeightNarrowing != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.MinStepHeightNarrowing = value);
        }
      }
    }

    #endregion

    #region MinStepHeightWidening

    public int MinStepHeightWidening
    {
      get => ShapeElementData.MinStepHeightWidening;
      set
      {
        if (MinStepHeightWidening != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.MinStepHeightWidening = value);
        }
      }
    }

    #endregion

    #region MirrorType

    public MirrorKind GeometryMirrorType
    {
      get => ShapeElementData.GeometryMirrorType;
      set
      {
        if (GeometryMirrorType != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.GeometryMirrorType = value);
        }
      }
    }

    #endregion

    #region AttributeMirrorType

    public MirrorKind AttributesMirrorType
    {
      get => ShapeElementData.AttributesMirrorType;
      set
      {
        if (AttributesMirrorType != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.AttributesMirrorType = value);
        }
      }
    }

    #endregion

    #region RibWidth

    public int RibWidth
    {
      get => ShapeElementData.RibWidth;
      set
      {
        if (RibWidth != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.RibWidth = value);
        }
      }
    }

    #endregion

    #region ShapeElementData

    public IShapeElementData ShapeElementData { get; }

    #endregion

    #region ShapeElementType
    public ShapeElementType ShapeElementType
    {
      get => ShapeElementData.ShapeElementType;
      set
      {
        if (ShapeElementType != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.ShapeElementType = value);
        }
      }
    }

    /// <summary>
    /// Evaluated on each read from the current type. A Rib element is offered only Rib, and any
    /// other element is offered every type except Rib, so this list never lets an element switch to
    /// or from Rib.
    /// </summary>
    public IEnumerable<IShapeElementTypeItemViewModel> ShapeElementTypeItemViewModels
    {
      get
      {
        if (false /* ParentViewModel.ParentViewModel.ParentViewModel.ShapeCollection.PatternProject.ProjectKind == PatternProjectKind.DummyCpd: other version */)
        {
          return ShapeElementTypeViewModel.Items.Where(itm => itm.Value != ShapeElementType.Rib && itm.Value != ShapeElementType.Contour);
        }

        if (ShapeElementData.ShapeElementType == ShapeElementType.Rib)
        {
          return ShapeElementTypeViewModel.Items.Where(itm => itm.Value == ShapeElementType.Rib);
        }

        return ShapeElementTypeViewModel.Items.Where(itm => itm.Value != ShapeElementType.Rib);
      }
    }

    #endregion

    #region ShapeLineKeys

    public Key16[] ShapeLineKeys
    {
      get => ShapeElementData.ShapeLineKeys;
      set
      {
        // Arrays are compared by reference. A new array with the same keys still opens a
        // transaction, while an array changed in place and assigned back is seen as unchanged.
        // Setting the keys does not itself call `UpdateShapeLineItems`.
        if (ShapeLineKeys != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.ShapeLineKeys = value);
        }
      }
    }

    #endregion

    #region ShapeLinesRef

    /// <summary>
    /// Pass-through to the data's shape line references, read fresh on each access.
    /// </summary>
    public IEnumerable<ITableItemRefShapeLine> ShapeLinesRef => ShapeElementData.ShapeLinesRef;

    #endregion

    #region StartHeightSteppingCalculation

    public ShapeElementReferencePosition StartHeightSteppingCalculation
    {
      get => ShapeElementData.StartHeightSteppingCalculation;
      set
      {
        if (StartHeightSteppingCalculation != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.StartHeightSteppingCalculation = value);
        }
      }
    }

    #endregion

    #region StartRowHeightFactor

    public ushort StartRowHeightFactor
    {
      get => ShapeElementData.StartRowHeightFactor;
      set
      {
        // Compares directly against the data value, which has the same effect as the other
        // setters; values are limited to the `ushort` range 0 to 65535.
        if (ShapeElementData.StartRowHeightFactor != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.StartRowHeightFactor = value);
        }
      }
    }

    #endregion

    #region StartRowHeightFactorOffset

    public ushort StartRowHeightFactorOffset
    {
      get => ShapeElementData.StartRowHeightFactorOffset;
      set
      {
        if (ShapeElementData.StartRowHeightFactorOffset != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.StartRowHeightFactorOffset = value);
        }
      }
    }

    #endregion

    #region SteppingPreset

    /// <summary>
    /// Read-only pass-through. The stepping preset view model wraps this same reference and is
    /// created once, on first use.
    /// </summary>
    public ISteppingPresetRef SteppingPreset => ShapeElementData.SteppingPreset;

    #endregion

    #region SteppingTextPositionsRef

    /// <summary>
    /// May be null; it is passed straight through from the data without a check.
    /// </summary>
    public ISteppingTextPositionsRef? SteppingTextPositionsRef => ShapeElementData.SteppingTextPositionsRef;

    #endregion

    #region StepWidthNarrowing

    public int StepWidthNarrowing
    {
      get => ShapeElementData.StepWidthNarrowing;
      set
      {
        if (StepWidthNarrowing != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.StepWidthNarrowing = value);
        }
      }
    }

    #endregion

    #region StepWidthWidening

    public int StepWidthWidening
    {
      get => ShapeElementData.StepWidthWidening;
      set
      {
        if (StepWidthWidening != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.StepWidthWidening = value);
        }
      }
    }

    #endregion

    #region ZIndex

    public int ZIndex
    {
      get => ShapeElementData.ZIndex;
      set
      {
        // Like the other setters, the new value is written only inside a transaction, and the
        // `ZIndex` notification arrives later through the data's Changed event.
        if (ZIndex != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.ZIndex = value);
        }
      }
    }

    #endregion

    #region ZIndexFadeOut

    public int ZIndexFadeOut
    {
      get => ShapeElementData.ZIndexFadeOut;
      set
      {
        if (ZIndexFadeOut != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.SetShapeElement, () => ShapeElementData.ZIndexFadeOut = value);
        }
      }
    }

    #endregion

    #endregion
  }
}
