/*
 * Backs a pair of left and right distance tables for the multi-step narrowing or widening items of
 * the parent's start data, depending on Type. Rows are view models held in MultiNarrowItems or
 * MultiWidenItems, and they are kept in step with the model by handling its collection-changed
 * events. Rows already in the model are fed through the same handler as Added events. LeftItems
 * and RightItems are filtered, live-sorted views of that one collection, split by Side and ordered
 * by Index. Add, remove and drag-drop commands change only the model and renumber each side's
 * Index values from 1, and the views follow through events and live sorting. Combo-box choices are
 * refreshed from the knitting element that the start data refers to, and Cleanup detaches every
 * handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using ActiproSoftware.Windows.Extensions;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Helpers.DragDrop;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.UI.VmControls.Shape;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthNarrowing;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthWidening;
using Phx.Extensions;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;

namespace Phx.Components.UI.VmControls.Common.StartConfig;

public class StartConfigRefDistanceViewModel : BindingBase, ICleanup, IHotKeyClient, IHotkeyConfigurationTableControlBase
{
  /// <summary>
  /// Backing field for CurrentDataGrid. Because the setter ignores null, it keeps the last grid
  /// that reported a selection.
  /// </summary>
  private DataGridBase? currentDataGrid;

  /// <summary>
  /// The order of steps matters here. ColumnsSource must exist before the column builders add to
  /// it, and the left and right views must exist before the sort setup below uses them. Only
  /// Narrowing and Widening assign LeftItems and RightItems, so Type is expected to be one of these
  /// two values.
  /// </summary>
  public StartConfigRefDistanceViewModel(StartConfigRefControlViewModel parentViewModel, DistanceTableKind type)
  {
    ParentViewModel = parentViewModel;
    Type = type;

    // These repository view models are fetched once and kept as they are. Update does not replace
    // them.
    ShapeNarrowingLookViewModel = ViewModel.Factory.GetShapeNarrowingLookViewModel();
    ShapeOverlapWidthNarrowingViewModel = ViewModel.Factory.GetShapeOverlapWidthNarrowingViewModel();
    ShapeOverlapWidthWideningViewModel = ViewModel.Factory.GetShapeOverlapWidthWideningViewModel();

    ParentViewModel.StartData.Changed += OnStartDataChanged;

    // Each update call does work only when Type matches its own kind, so calling both fills the
    // choice lists for whichever table this is.
    UpdateNarrowKnittingElementDependencies();
    UpdateWidenKnittingElementDependencies();

    SelectionChangedCommand = new ActionCommand<DataGridBase>(OnSelectionChangedCommandExecute);

    ColumnsSource = new ObservableCollection<ColumnPropertyWrapper>();

    InitializeCommands();
    switch (Type)
    {
      case DistanceTableKind.Narrowing:
        CreateMultiNarrowColumns();
        // Both views wrap the same collection, and only their filter decides the side. The views
        // are created before existing items are replayed, so each replayed row is filtered as it
        // arrives.
        LeftItems = new ListCollectionView(MultiNarrowItems) { Filter = LeftNarrowFilter };
        RightItems = new ListCollectionView(MultiNarrowItems) { Filter = RightNarrowFilter };
        ParentViewModel.StartData.MultiStepNarrowingItemsCollectionChanged += OnMultiStepNarrowingCollectionChanged;
        foreach (IMultiStepNarrowingItemRef multiStepNarrowingItem in ParentViewModel.StartData.MultiStepNarrowingItems)
        {
          // Items already present in the model are fed to the change handler as Added events,
          // which builds one row per item.
          OnMultiStepNarrowingCollectionChanged(this, new EventArgs<MultiStepNarrowingItemsChangeType, IMultiStepNarrowingItemRef>(MultiStepNarrowingItemsChangeType.Added, multiStepNarrowingItem));
        }

        break;

      case DistanceTableKind.Widening:
        CreateMultiWidenColumns();
        LeftItems = new ListCollectionView(MultiWidenItems) { Filter = LeftWideningFilter };
        RightItems = new ListCollectionView(MultiWidenItems) { Filter = RightWideningFilter };
        ParentViewModel.StartData.MultiStepWideningItemsCollectionChanged += OnMultiStepWideningCollectionChanged;
        foreach (IMultiStepWideningItemRef multiStepWideningItem in ParentViewModel.StartData.MultiStepWideningItems)
        {
          OnMultiStepWideningCollectionChanged(this, new EventArgs<MultiStepWideningItemsChangeType, IMultiStepWideningItemRef>(MultiStepWideningItemsChangeType.Added, multiStepWideningItem));
        }

        break;
    }

    // This null local is used only inside the Property.NameOf lambdas to obtain property names.
    // The same names are applied to widening rows, which relies on them exposing Index and Side
    // under the same names.
    MultiNarrowItemRefViewModel dummyItem = null!;
    LeftItems.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.Index), ListSortDirection.Ascending));
    // With live sorting and filtering on, the views move a row when it reports a change of Index
    // or Side. This is how the renumbering done by moves, adds and removes shows up in the grids
    // without a refresh.
    LeftItems.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.Index));
    LeftItems.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.Side));
    LeftItems.IsLiveSorting = true;
    LeftItems.IsLiveFiltering = true;

    RightItems.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.Index), ListSortDirection.Ascending));
    RightItems.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.Index));
    RightItems.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.Side));
    RightItems.IsLiveSorting = true;
    RightItems.IsLiveFiltering = true;
  }

  /// <summary>
  /// Starts as an empty list so it is never null. It is replaced with the grid's own selection on
  /// each selection change.
  /// </summary>
  [NotNull]
  public IList<DataGridCellInfo> SelectedDataGridCells { get; private set; } = Enumerable.Empty<DataGridCellInfo>().ToList();

  [NotNull]
  public IList SelectedDataGridItems { get; private set; } = Enumerable.Empty<object>().ToList();

  /// <summary>
  /// Gets the multi narrow items.
  /// </summary>
  public ObservableCollection<MultiNarrowItemRefViewModel> MultiNarrowItems { get; } = new();

  /// <summary>
  /// Gets the multi widen items.
  /// </summary>
  public ObservableCollection<MultiWidenItemRefViewModel> MultiWidenItems { get; } = new();

  public IList<IShapeNarrowingLookItemViewModel> PossibleShapeNarrowingLookItemViewModels { get; } = new List<IShapeNarrowingLookItemViewModel>();

  public IList<IShapeOverlapWidthNarrowingItemViewModel> PossibleShapeOverlapWidthNarrowingItemViewModels { get; } = new List<IShapeOverlapWidthNarrowingItemViewModel>();

  public IList<IShapeOverlapWidthWideningItemViewModel> PossibleShapeOverlapWidthWideningItemViewModels { get; } = new List<IShapeOverlapWidthWideningItemViewModel>();

  public ActionCommand<DataGridBase> SelectionChangedCommand { get; }

  /// <summary>
  /// Copy and paste are taken from whichever grid last reported a selection change.
  /// </summary>
  public ActionRibbonCommand CopyCommand { get; set; }
  public ActionRibbonCommand PasteCommand { get; set; }
  /// <summary>
  /// The grid that last reported a selection. HandleHotKey uses it to decide whether the delete key
  /// applies.
  /// </summary>
  public DataGridBase? CurrentDataGrid
  {
    get => currentDataGrid;
    set
    {
      if (value is not null)
      {
        currentDataGrid = value;
      }
    }
  }

  /// <summary>
  /// The command parameter is the grid selection. AddItem acts only when that selection resolves to
  /// exactly one row.
  /// </summary>
  public ActionRibbonCommand<IList> AddItemLeftAfterCommand { get; private set; }

  public ActionRibbonCommand<IList> AddItemLeftBeforeCommand { get; private set; }

  public ActionRibbonCommand<IList> AddItemRightAfterCommand { get; private set; }

  public ActionRibbonCommand<IList> AddItemRightBeforeCommand { get; private set; }

  /// <summary>
  /// Filled once in the constructor: a distance column plus two combo columns for narrowing, or a
  /// distance column plus one combo column for widening.
  /// </summary>
  public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; }

  public ActionCommand<DropParameter> DragDropRowCommand { get; private set; }

  public ListCollectionView LeftItems { get; }

  /// <summary>
  /// Gets the remove item command.
  /// </summary>
  public ActionRibbonCommand<IEnumerable> RemoveItemCommand { get; private set; }

  public ListCollectionView RightItems { get; }

  /// <summary>
  /// Gets the shape narrowing look view model.
  /// </summary>
  public IShapeNarrowingLookViewModel ShapeNarrowingLookViewModel { get; set; }

  /// <summary>
  /// Gets the shape narrowing overlap width narrowing view model.
  /// </summary>
  public IShapeOverlapWidthNarrowingViewModel ShapeOverlapWidthNarrowingViewModel { get; set; }
  public IShapeOverlapWidthWideningViewModel ShapeOverlapWidthWideningViewModel { get; set; }

  public StartConfigRefControlViewModel ParentViewModel { get; }

  /// <summary>
  /// Commands and update methods read Type on every call. The views, columns and collection
  /// subscription are chosen only once, in the constructor.
  /// </summary>
  public DistanceTableKind Type { get; set; }

  /// <summary>
  /// Detaches the handlers for both collection events, whichever Type is active, then cleans up
  /// every row in both collections.
  /// </summary>
  public void Cleanup()
  {
    ParentViewModel.StartData.Changed -= OnStartDataChanged;
    ParentViewModel.StartData.MultiStepWideningItemsCollectionChanged -= OnMultiStepWideningCollectionChanged;
    ParentViewModel.StartData.MultiStepNarrowingItemsCollectionChanged -= OnMultiStepNarrowingCollectionChanged;
    MultiWidenItems.ForEach(itm => itm.Cleanup());
    MultiNarrowItems.ForEach(itm => itm.Cleanup());
  }

  /// <summary>
  /// Returns true whenever the delete action arrives while focus is inside the current grid, even
  /// when removal cannot execute. In that case the key is treated as handled. All other keys return
  /// false.
  /// </summary>
  public bool HandleHotKey(KeyEventArgs e)
  {
    HotkeyActions action = HotkeyConfiguration.GetHotKeyAction(this, e);
    if (CurrentDataGrid != null && CurrentDataGrid.IsKeyboardFocusWithin && action == HotkeyActions.DeleteAction)
    {
      if (RemoveItemCommand.CanExecute(CurrentDataGrid.SelectedItems))
      {
        RemoveItemCommand.Execute(CurrentDataGrid.SelectedItems);
      }

      return true;
    }

    return false;
  }



  public void HandlePreviewKeyUp(KeyEventArgs e)
  {
  }

  public void HandlePreviewKeyDown(KeyEventArgs e)
  {
  }

  /// <summary>
  /// A null grid is ignored, so the previous selection, commands and current grid stay in place.
  /// </summary>
  private void OnSelectionChangedCommandExecute(DataGridBase? tableDataGridBase)
  {
    if (tableDataGridBase == null)
    {
      return;
    }

    SelectedDataGridCells = tableDataGridBase.SelectedCells;
    SelectedDataGridItems = tableDataGridBase.SelectedItems;
    CopyCommand = tableDataGridBase.CopyCommand;
    PasteCommand = tableDataGridBase.PasteCommand;

    CurrentDataGrid = tableDataGridBase;
  }

  /// <summary>
  /// Updates the view model with the specified start data.
  /// </summary>
  /// <param name="startData">The start data.</param>
  public void Update(IStartData startData)
  {
    // Moves the Changed subscription from the parent's current start data to the given one. This
    // assumes ParentViewModel.StartData is the object subscribed to so far.
    ParentViewModel.StartData.Changed -= OnStartDataChanged;
    startData.Changed += OnStartDataChanged;
    switch (Type)
    {
      case DistanceTableKind.Widening:
        ParentViewModel.StartData.MultiStepWideningItemsCollectionChanged -= OnMultiStepWideningCollectionChanged;
        startData.MultiStepWideningItemsCollectionChanged += OnMultiStepWideningCollectionChanged;
        // Old rows are cleaned up before the collection is cleared. The rows are then rebuilt by
        // replaying every item that ParentViewModel.StartData holds at this point as an Added
        // event.
        MultiWidenItems.ForEach(itm => itm.Cleanup());
        MultiWidenItems.Clear();
        foreach (IMultiStepWideningItemRef multiStepWideningItem in ParentViewModel.StartData.MultiStepWideningItems)
        {
          OnMultiStepWideningCollectionChanged(this, new EventArgs<MultiStepWideningItemsChangeType, IMultiStepWideningItemRef>(MultiStepWideningItemsChangeType.Added, multiStepWideningItem));
        }

        break;

      case DistanceTableKind.Narrowing:
        ParentViewModel.StartData.MultiStepNarrowingItemsCollectionChanged -= OnMultiStepNarrowingCollectionChanged;
        startData.MultiStepNarrowingItemsCollectionChanged += OnMultiStepNarrowingCollectionChanged;
        MultiNarrowItems.ForEach(itm => itm.Cleanup());
        MultiNarrowItems.Clear();
        foreach (IMultiStepNarrowingItemRef multiStepNarrowingItem in ParentViewModel.StartData.MultiStepNarrowingItems)
        {
          OnMultiStepNarrowingCollectionChanged(this, new EventArgs<MultiStepNarrowingItemsChangeType, IMultiStepNarrowingItemRef>(MultiStepNarrowingItemsChangeType.Added, multiStepNarrowingItem));
        }

        break;
    }

    // The choice lists are refreshed after the rows are rebuilt. Each call returns early unless
    // Type matches its kind.
    UpdateNarrowKnittingElementDependencies();
    UpdateWidenKnittingElementDependencies();
  }

  /// <summary>
  /// Creates a model item on the given side and appends it with the next Index. The model's Added
  /// event creates the row, and then the row is moved next to the single selected row. Example: the
  /// side has rows with Index 1, 2 and 3, and the selected row has Index 2, so the new item gets
  /// Index 4. For "before", the move gives 1, new, 2, 3. For "after", the item is moved onto the
  /// row with Index 3, giving 1, 2, new, 3. If nothing is added, no change message is sent.
  /// </summary>
  private void AddItem(IList referenceItem, bool before, MultiStepSide side)
  {
    var mustPublishChangeMessage = false;
    if (GetContextMenuItem(referenceItem) is { } item)
    {
      switch (Type)
      {
        case DistanceTableKind.Narrowing:
          IMultiStepNarrowingItemRef newNarrowingItem = ParentViewModel.StartData.CreateMultiStepNarrowingItem();
          newNarrowingItem.Side = side;
          // Counts existing rows on this side to give the new item the next Index. Example: three
          // left rows give the new item Index 4, which places it last.
          newNarrowingItem.Index = (ushort)(MultiNarrowItems.Count(itm => itm.Side == side) + 1);

          var multiNarrowItem = item as MultiNarrowItemRefViewModel;
          ParentViewModel.StartData.AddMultiStepNarrowingItem(newNarrowingItem);

          // The row is found by its model reference. It exists here only if the model raised Added
          // on the UI thread during the add; otherwise the handler posts the row later, the lookup
          // returns null, and the item stays last.
          var newMultiNarrowItem = MultiNarrowItems.FirstOrDefault(itm => itm.MultiNarrowItem == newNarrowingItem);
          if (multiNarrowItem != null && newMultiNarrowItem != null)
          {
            if (before)
            {
              if (newNarrowingItem.Index > multiNarrowItem.Index)
              {
                OnDragDropRowCommandExecute(new DropParameter(newMultiNarrowItem, multiNarrowItem));
              }
            }
            else if (newNarrowingItem.Index != multiNarrowItem.Index + 1)
            {
              // The move inserts the new item at the slot of the row currently following the
              // reference row, which places it directly after the reference.
              MultiNarrowItemRefViewModel targetItem = MultiNarrowItems.FirstOrDefault(itm => itm.Index == multiNarrowItem.Index + 1);
              OnDragDropRowCommandExecute(new DropParameter(newMultiNarrowItem, targetItem));
            }
          }

          mustPublishChangeMessage = true;
          break;

        case DistanceTableKind.Widening:
          IMultiStepWideningItemRef newWideningItem = ParentViewModel.StartData.CreateMultiStepWideningItem();
          newWideningItem.Side = side;
          newWideningItem.Index = (ushort)(MultiWidenItems.Count(itm => itm.Side == side) + 1);

          var multiWidenItem = item as MultiWidenItemRefViewModel;
          ParentViewModel.StartData.AddMultiStepWideningItem(newWideningItem);

          var actualWidenItem = MultiWidenItems.FirstOrDefault(itm => itm.MultiWidenItem == newWideningItem);
          if (multiWidenItem != null && actualWidenItem != null)
          {
            if (before)
            {
              if (newWideningItem.Index > multiWidenItem.Index)
              {
                OnDragDropRowCommandExecute(new DropParameter(actualWidenItem, multiWidenItem));
              }
            }
            else
            {
              // This mirrors the narrowing case. The new item is moved onto the row after the
              // reference, unless the reference row is already last.
              if (newWideningItem.Index != multiWidenItem.Index + 1)
              {
                MultiWidenItemRefViewModel mulItem = MultiWidenItems.First(itm => itm.Index == multiWidenItem.Index + 1);
                OnDragDropRowCommandExecute(new DropParameter(actualWidenItem, mulItem));
              }

              // This reads the new item's Index again after any move above. A second move onto the
              // reference row happens only if the item now sits below the reference.
              if (newWideningItem.Index < multiWidenItem.Index)
              {
                OnDragDropRowCommandExecute(new DropParameter(actualWidenItem, multiWidenItem));
              }
            }
          }

          mustPublishChangeMessage = true;
          break;
      }
    }

    if (mustPublishChangeMessage)
    {
      PublishChangeMessage();
    }
  }

  /// <summary>
  /// Column bindings are property names of the row type. The combo columns take their choices from
  /// this view model through each row's StartConfigDistanceViewModel, so every row shares one set
  /// of choices.
  /// </summary>
  private void CreateMultiNarrowColumns()
  {
    MultiNarrowItemRefViewModel dummyItem = null!;
    ColumnsSource.Add(new NumberColumnPropertyWrapper(DataGridCellTemplate.NumberCellTemplate)
    {
      Binding = Property.NameOf(() => dummyItem.Distance),
      DecimalPlaces = 0,
      MaxValue = 9999,
      MinValue = -9999,
      StepSize = 1,
      CellProperties = { HorizontalAlignment = HorizontalAlignment.Right },
      ColumnProperties = { TranslationKey = "StartConfig_NarrowingDistance_Column", TranslationToolTipKey = "StartConfig_NarrowingDistance_Column_ToolTip" },
    });

    ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(DataGridCellTemplate.ComboBoxCellTemplate)
    {
      Binding = Property.NameOf(() => dummyItem.SelectedNarrowingLookItem),
      ComboBoxItemTemplateSelector = ComboBoxSelectorResource.ShapeNarrowingLookTemplateSelector,
      ItemsSourceBindingPath = Property.NameOf(() => dummyItem.StartConfigDistanceViewModel.PossibleShapeNarrowingLookItemViewModels),
      ColumnProperties = { TranslationKey = "StartConfig_NarrowingLook_Column", TranslationToolTipKey = "StartConfig_NarrowingLook_Column_ToolTip" },
    });

    ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(DataGridCellTemplate.ComboBoxCellTemplate)
    {
      Binding = Property.NameOf(() => dummyItem.SelectedNarrowingOverlapWidthItem),
      ComboBoxItemTemplateSelector = ComboBoxSelectorResource.DataGridShapeOverlapWidthNarrowingTemplateSelector,
      ItemsSourceBindingPath = Property.NameOf(() => dummyItem.StartConfigDistanceViewModel.PossibleShapeOverlapWidthNarrowingItemViewModels),
      ColumnProperties = { TranslationKey = "StartConfig_NarrowingOverlapWidth_Column", TranslationToolTipKey = "StartConfig_NarrowingOverlapWidth_Column_ToolTip" },
    });
  }

  /// <summary>
  /// Widening has no look column, so it has only the distance column and the overlap-width column.
  /// </summary>
  private void CreateMultiWidenColumns()
  {
    MultiWidenItemRefViewModel dummyItem = null!;
    ColumnsSource.Add(new NumberColumnPropertyWrapper(DataGridCellTemplate.NumberCellTemplate)
    {
      Binding = Property.NameOf(() => dummyItem.Distance),
      DecimalPlaces = 0,
      MaxValue = 9999,
      MinValue = -9999,
      StepSize = 1,
      CellProperties = { HorizontalAlignment = HorizontalAlignment.Right },
      ColumnProperties = { TranslationKey = "StartConfig_WideningDistance_Column", TranslationToolTipKey = "StartConfig_WideningDistance_Column_ToolTip" },
    });

    ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(DataGridCellTemplate.ComboBoxCellTemplate)
    {
      Binding = Property.NameOf(() => dummyItem.SelectedWideningOverlapWidthItem),
      ComboBoxItemTemplateSelector = ComboBoxSelectorResource.ShapeWideningOverlapWidthTemplateSelector,
      ItemsSourceBindingPath = Property.NameOf(() => dummyItem.StartConfigDistanceViewModel.PossibleShapeOverlapWidthWideningItemViewModels),
      ColumnProperties = { TranslationKey = "StartConfig_WideningOverlapWidth_Column", TranslationToolTipKey = "StartConfig_WideningOverlapWidth_Column_ToolTip" },
    });
  }

  /// <summary>
  /// Resolves a selection to a single row. A non-generic IList must hold exactly one item. A cell
  /// list counts only when all its cells belong to one row item. Empty or multi-row selections
  /// return null. A cell list that also implements IList takes the first branch, where a single
  /// cell is not a BindingBase and so gives null.
  /// </summary>
  private static BindingBase? GetContextMenuItem(IEnumerable parameter)
  {
    BindingBase? result = null;
    if (parameter is IList list)
    {
      if (list.Count == 1)
      {
        result = list[0] as BindingBase;
      }
    }
    else
    {
      if (parameter is IList<DataGridCellInfo> cellInfos)
      {
        // Grouping by the cell's row item turns several selected cells in one row into one group.
        // Example: three cells of the same row give a count of 1.
        if (cellInfos.GroupBy(itm => itm.Item).Count() == 1)
        {
          result = cellInfos[0].Item as BindingBase;
        }
      }
    }

    return result;
  }

  /// <summary>
  /// Initializes the commands.
  /// </summary>
  private void InitializeCommands()
  {
    // The left and right commands share label keys and differ only in the side passed to AddItem.
    AddItemLeftAfterCommand = new ActionRibbonCommand<IList>(OnAddItemLeftAfterCommandExecute, null, true) { LabelTranslationKey = "StartConfig_AddNewDistanceItemAfter_Command" };
    AddItemLeftBeforeCommand = new ActionRibbonCommand<IList>(OnAddItemLeftBeforeCommandExecute, null, true) { LabelTranslationKey = "StartConfig_AddNewDistanceItemBefore_Command" };
    RemoveItemCommand = new ActionRibbonCommand<IEnumerable>(OnRemoveItemCommandExecute, null, true) { LabelTranslationKey = "StartConfig_RemoveDistanceItem_Command" };
    AddItemRightAfterCommand = new ActionRibbonCommand<IList>(OnAddItemRightAfterCommandExecute, null, true) { LabelTranslationKey = "StartConfig_AddNewDistanceItemAfter_Command" };
    AddItemRightBeforeCommand = new ActionRibbonCommand<IList>(OnAddItemRightBeforeCommandExecute, null, true) { LabelTranslationKey = "StartConfig_AddNewDistanceItemBefore_Command" };

    // Drag-drop and AddItem both end in this handler, which is what reorders rows.
    DragDropRowCommand = new ActionCommand<DropParameter>(OnDragDropRowCommandExecute);
  }

  /// <summary>
  /// Rows of the other kind or the other side are excluded. The same applies to the right-side
  /// filters below.
  /// </summary>
  private static bool LeftNarrowFilter(object o) => o is MultiNarrowItemRefViewModel itm && itm.Side == MultiStepSide.Left;
  private static bool LeftWideningFilter(object o) => o is MultiWidenItemRefViewModel itm && itm.Side == MultiStepSide.Left;

  /// <summary>
  /// Reorders within the target's side so that the source takes the target's slot, then renumbers
  /// the side 1 to n. Example: rows a1, b2, s3 with target a gives s, a, b. Rows s1, b2, c3 with
  /// target c gives b, c, s, because after removing s the insert position 2 equals the count and
  /// the item is appended.
  /// </summary>
  private void MoveNarrowItems(MultiNarrowItemRefViewModel source, MultiNarrowItemRefViewModel target)
  {
    // Move in the model collection + update underlying indices for left and right source indices
    List<IMultiStepNarrowingItemRef> modelItms = ParentViewModel.StartData.MultiStepNarrowingItems
      .Where(itm => itm.Side == target.Side)
      .OrderBy(itm => itm.Index)
      .ToList();

    modelItms.Remove(source.MultiNarrowItem); // remove source item

    // insert source item before/after target item
    modelItms.Insert(modelItms.Count > target.Index - 1 ? target.Index - 1 : modelItms.Count, source.MultiNarrowItem);

    // write new indices
    for (ushort i = 0; i < modelItms.Count; i++)
    {
      modelItms[i].Index = (ushort)(i + 1);
    }
  }

  /// <summary>
  /// Same algorithm as MoveNarrowItems, applied to the widening model items.
  /// </summary>
  private void MoveWidenItems(MultiWidenItemRefViewModel source, MultiWidenItemRefViewModel target)
  {
    // Move in the model collection + update underlying indices for left and right source indices
    List<IMultiStepWideningItemRef> widenItems = ParentViewModel.StartData.MultiStepWideningItems
      .Where(itm => itm.Side == target.Side)
      .OrderBy(itm => itm.Index)
      .ToList();

    widenItems.Remove(source.MultiWidenItem);
    widenItems.Insert(widenItems.Count > target.Index - 1 ? target.Index - 1 : widenItems.Count, source.MultiWidenItem);

    //save new indices
    for (ushort i = 0; i < widenItems.Count; i++)
    {
      widenItems[i].Index = (ushort)(i + 1);
    }
  }

  private void OnAddItemLeftAfterCommandExecute(IList selectedItems)
  {
    AddItem(selectedItems, false, MultiStepSide.Left);
  }

  private void OnAddItemLeftBeforeCommandExecute(IList selectedItems)
  {
    AddItem(selectedItems, true, MultiStepSide.Left);
  }

  private void OnAddItemRightAfterCommandExecute(IList selectedItems)
  {
    AddItem(selectedItems, false, MultiStepSide.Right);
  }

  private void OnAddItemRightBeforeCommandExecute(IList selectedItems)
  {
    AddItem(selectedItems, true, MultiStepSide.Right);
  }

  /// <summary>
  /// Source and target must both be rows of the active kind, otherwise nothing happens. Only the
  /// model is reordered, inside a TransactionUnit for ChangeTables that is disposed once all index
  /// writes are done.
  /// </summary>
  private void OnDragDropRowCommandExecute(DropParameter item)
  {
    switch (Type)
    {
      case DistanceTableKind.Narrowing:
        if (item.SourceItem is not MultiNarrowItemRefViewModel source)
        {
          break;
        }

        if (item.TargetItem is not MultiNarrowItemRefViewModel target)
        {
          break;
        }

        using (new TransactionUnit(TransactionId.ChangeTables))
        {
          MoveNarrowItems(source, target);
        }

        break;

      case DistanceTableKind.Widening:
        if (item.SourceItem is not MultiWidenItemRefViewModel sourceItem)
        {
          break;
        }

        if (item.TargetItem is not MultiWidenItemRefViewModel targetItem)
        {
          break;
        }

        using (new TransactionUnit(TransactionId.ChangeTables))
        {
          MoveWidenItems(sourceItem, targetItem);
        }

        break;
    }
  }

  /// <summary>
  /// Handles changes of the multi-step narrowing items.
  /// </summary>
  /// <param name="sender">The sender.</param>
  /// <param name="e">The <see cref="EventArgs{T}"/> instance containing the event data.</param>
  private void OnMultiStepNarrowingCollectionChanged(object sender, EventArgs<MultiStepNarrowingItemsChangeType, IMultiStepNarrowingItemRef> e)
  {
    // Model events may arrive off the UI thread. They are re-posted asynchronously to the UI
    // dispatcher, so the row collection bound to the views is changed only there and the row may
    // appear after the raising call returns.
    if (!ApplicationSettings.UIDispatcher.CheckAccess())
    {
      ApplicationSettings.UIDispatcher.BeginInvoke(() => OnMultiStepNarrowingCollectionChanged(sender, e));
    }
    else
    {
      switch (e.FirstArgument)
      {
        // The constructor and Update reuse the Added kind to replay existing model items into rows.
        case MultiStepNarrowingItemsChangeType.Added:
          MultiNarrowItems.Add(new MultiNarrowItemRefViewModel(this, e.SecondArgument));
          break;

        case MultiStepNarrowingItemsChangeType.Removed:
          // The row is matched by its model reference. An item with no row is ignored, and change
          // kinds other than Added and Removed are ignored too.
          MultiNarrowItemRefViewModel? multiNarrowItem = MultiNarrowItems
            .FirstOrDefault(itm => itm.MultiNarrowItem == e.SecondArgument);
          if (multiNarrowItem is not null)
          {
            MultiNarrowItems.Remove(multiNarrowItem);
            // The row is removed from the collection before it is cleaned up.
            multiNarrowItem.Cleanup();
          }

          break;
      }
    }
  }

  /// <summary>
  /// Handles changes of the multi-step widening items.
  /// </summary>
  /// <param name="sender">The sender.</param>
  /// <param name="e">The <see cref="EventArgs{T}"/> instance containing the event data.</param>
  private void OnMultiStepWideningCollectionChanged(object sender, EventArgs<MultiStepWideningItemsChangeType, IMultiStepWideningItemRef> e)
  {
    // Same dispatcher rule and row mapping as the narrowing handler, applied to widening rows.
    if (!ApplicationSettings.UIDispatcher.CheckAccess())
    {
      ApplicationSettings.UIDispatcher.BeginInvoke(() => OnMultiStepWideningCollectionChanged(sender, e));
    }
    else
    {
      switch (e.FirstArgument)
      {
        case MultiStepWideningItemsChangeType.Added:
          MultiWidenItems.Add(new MultiWidenItemRefViewModel(this, e.SecondArgument));
          break;

        case MultiStepWideningItemsChangeType.Removed:
          // The row is matched by its model reference, and the event is ignored when no row holds
          // that item.
          MultiWidenItemRefViewModel? multiWidenItem = MultiWidenItems
            .FirstOrDefault(itm => itm.MultiWidenItem == e.SecondArgument);
          if (multiWidenItem is not null)
          {
            MultiWidenItems.Remove(multiWidenItem);
            multiWidenItem.Cleanup();
          }

          break;
      }
    }
  }

  /// <summary>
  /// Called when [remove item command execute].
  /// </summary>
  /// <param name="selectedItems">The selected rows.</param>
  private void OnRemoveItemCommandExecute(IEnumerable selectedItems)
  {
    // Removes each selected row of the active kind from the model. The rows themselves disappear
    // through the Removed event. After each deletion that row's side is renumbered to close the
    // gap. Example: left rows 1, 2, 3 with row 2 deleted leave 1 and 3, which become 1 and 2. A
    // single change message is published if anything was deleted.
    var mustPublishChangeMessage = false;
    // The selection is copied first so that the loop does not enumerate a collection that changes
    // as rows are removed.
    List<BindingBase> multiNarrowItemRefViewModels = selectedItems.OfType<BindingBase>().ToList();
    foreach (BindingBase item in multiNarrowItemRefViewModels)
    {
      if (item is null)
      {
        continue;
      }

      switch (Type)
      {
        case DistanceTableKind.Narrowing:
          if (item is not MultiNarrowItemRefViewModel multiNarrowItem)
          {
            continue;
          }

          // Renumbering below relies on the deleted item being gone from MultiStepNarrowingItems
          // when this call returns.
          ParentViewModel.StartData.DeleteMultiStepNarrowingItem(multiNarrowItem.MultiNarrowItem);

          // re-write indexes, to match underlying instances
          List<IMultiStepNarrowingItemRef> modelItms = ParentViewModel.StartData.MultiStepNarrowingItems
            .Where(itm => itm.Side == multiNarrowItem.Side)
            .OrderBy(itm => itm.Index)
            .ToList();

          for (ushort i = 0; i < modelItms.Count; i++)
          {
            modelItms[i].Index = (ushort)(i + 1);
          }

          mustPublishChangeMessage = true;
          break;

        case DistanceTableKind.Widening:
          if (item is not MultiWidenItemRefViewModel multiWidenItem)
          {
            continue;
          }

          // As with narrowing, the widening side is renumbered right after each deletion.
          ParentViewModel.StartData.DeleteMultiStepWideningItem(multiWidenItem.MultiWidenItem);

          // re-write indexes, to match underlying instances
          List<IMultiStepWideningItemRef> widenItms = ParentViewModel.StartData.MultiStepWideningItems
            .Where(itm => itm.Side == multiWidenItem.Side)
            .OrderBy(itm => itm.Index)
            .ToList();

          for (ushort i = 0; i < widenItms.Count; i++)
          {
            widenItms[i].Index = (ushort)(i + 1);
          }

          mustPublishChangeMessage = true;
          break;
      }
    }

    if (mustPublishChangeMessage)
    {
      PublishChangeMessage();
    }
  }

  /// <summary>
  /// Only the two element keys matter here. The doubling key feeds the narrowing choices, and the
  /// inverse doubling key feeds the widening choices. Other property changes are ignored.
  /// </summary>
  private void OnStartDataChanged(object sender, EventArgs<StartDataProperties> e)
  {
    switch (e.Argument)
    {
      case StartDataProperties.DoublingElementKeyOrId:
        UpdateNarrowKnittingElementDependencies();
        break;

      case StartDataProperties.InverseDoublingElementKeyOrId:
        UpdateWidenKnittingElementDependencies();
        break;
    }
  }

  /// <summary>
  /// Skipped when the parent has no single-shape view model, so edits then send no editor change
  /// message.
  /// </summary>
  private void PublishChangeMessage()
  {
    if (ParentViewModel.SingleShapeDataViewModel != null)
    {
      EventAggregator.Publish(new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape));
    }
  }

  private static bool RightNarrowFilter(object o) => o is MultiNarrowItemRefViewModel itm && itm.Side == MultiStepSide.Right;
  private static bool RightWideningFilter(object o) => o is MultiWidenItemRefViewModel itm && itm.Side == MultiStepSide.Right;

  /// <summary>
  /// Rebuilds the narrowing choice lists from the first regionized module of the knitting action
  /// item that DoublingElementKeyOrId refers to. If no module is found, the lists are left as they
  /// were.
  /// </summary>
  private void UpdateNarrowKnittingElementDependencies()
  {
    if (Type == DistanceTableKind.Narrowing)
    {
      var knittingActionItemViewModel = ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(ParentViewModel.StartData.DoublingElementKeyOrId);
      IRegionizedModuleViewModel regionizedModuleViewModel = (knittingActionItemViewModel as IModuleViewModelBase)?.RegionizedModuleViewModels.FirstOrDefault();
      if (regionizedModuleViewModel != null)
      {
        // Both lists are cleared and refilled in place, because the combo columns bind to these
        // same list instances.
        PossibleShapeOverlapWidthNarrowingItemViewModels.Clear();
        PossibleShapeNarrowingLookItemViewModels.Clear();

        IList<IShapeNarrowingLookItemViewModel> possibleShapeNarrowingLookItemViewModels = regionizedModuleViewModel.ModuleNarrowingInfoViewModel.PossibleShapeNarrowingLookItemViewModels;
        IList<IShapeOverlapWidthNarrowingItemViewModel> newPossibleShapeOverlapWidthNarrowingItemViewModels = regionizedModuleViewModel.ModuleNarrowingInfoViewModel.PossibleShapeOverlapWidthNarrowingItemViewModels;

        PossibleShapeNarrowingLookItemViewModels.AddRange(possibleShapeNarrowingLookItemViewModels);
        PossibleShapeOverlapWidthNarrowingItemViewModels.AddRange(newPossibleShapeOverlapWidthNarrowingItemViewModels);
      }
    }
  }

  /// <summary>
  /// Rebuilds the widening overlap-width choices from the element that
  /// InverseDoublingElementKeyOrId refers to. Unlike the narrowing version, it clears first, so
  /// when no module is found the list ends up empty.
  /// </summary>
  private void UpdateWidenKnittingElementDependencies()
  {
    if (Type == DistanceTableKind.Widening)
    {
      var knittingActionItemViewModel = ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(ParentViewModel.StartData.InverseDoublingElementKeyOrId);
      IRegionizedModuleViewModel regionizedModuleViewModel = (knittingActionItemViewModel as IModuleViewModelBase)?.RegionizedModuleViewModels.FirstOrDefault();

      PossibleShapeOverlapWidthWideningItemViewModels.Clear();
      if (regionizedModuleViewModel != null)
      {
        IList<IShapeOverlapWidthWideningItemViewModel> newPossibleShapeOverlapWidthWideningItemViewModels = regionizedModuleViewModel.ModuleWideningInfoViewModel.PossibleShapeOverlapWidthWideningItemViewModels;
        PossibleShapeOverlapWidthWideningItemViewModels.AddRange(newPossibleShapeOverlapWidthWideningItemViewModels);
      }
    }
  }
}
