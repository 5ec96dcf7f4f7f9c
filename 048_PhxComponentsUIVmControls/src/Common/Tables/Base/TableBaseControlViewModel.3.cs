/*
 * Drives a grid of table items. Each data item gets a wrapper in InternalItems, and its
 * single-pattern sub-rows get wrappers of their own, each linked to its main wrapper. The
 * constructor builds the copy, paste, add, remove, sort, value-mode and template commands, creates
 * InternalItems and hooks its change handler, then picks a sort comparer and listens to pattern
 * collection changes, which Cleanup stops again. When the active filter changes, the selected
 * index is saved under the old filter before the switch and restored from the new filter's slot
 * afterwards. Clicks on global status cells go through SetItemToGlobalStatus into
 * GlobalStatus.DrawingAttributes, and the Update/Reset overrides copy that state back onto each
 * wrapper's flags. Derived classes supply filtering, selection, columns, wrapper creation and
 * paste targets through the abstract members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Helpers.DragDrop;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Pattern.AddMultipleTableEntries;
using Phx.Components.UI.VmControls.Common.Helpers;
using Phx.Components.UI.VmControls.Pattern.SinglePatternGroupSelection;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.Status;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SinglePatternGroupRef;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.Tables.Base;

public abstract partial class
  TableBaseControlViewModel<TDataTable, TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel, TWrapperItem> :
    TableBaseControlViewModel<TDataTableItem>
  where TDataTable : ITableRefBase<TDataTableItem>
  where TDataTableItem : ITableItemRefParameterBase<TDataNode>
  where TItemViewModel : ITableItemRefParameterBaseViewModel<TDataTableItem, TNodeViewModel, TDataNode>
  where TDataNode : ITableItemRefNodeBase
  where TNodeViewModel : ITableItemNodeBaseViewModel<TDataNode>
  where TWrapperItem : TableItemBaseWrapperViewModel<TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel>
{
  /// <summary>
  /// Used only as the target of Property.NameOf expressions, which turn its member paths into
  /// binding path strings for columns and live filtering.
  /// </summary>
  internal static readonly TWrapperItem DummyItem;

  /// <summary>
  /// Holds the view built by the last read of GroupListCollectionView; it stays null until a read
  /// happens while a pattern collection exists.
  /// </summary>
  private ListCollectionView groupListCollectionView;

  public bool IsTableFilterSetupAvailable { get; }
  protected bool IsItemsInitialized { get; set; }
  /// <summary>
  /// These four indices are indexed by filter: BeforeActiveTableFilterChanged writes the slot of
  /// the filter being left, and AfterActiveTableFilterChanged reads the slot of the filter being
  /// entered.
  /// </summary>
  protected int SelectedIndexSetupValues { get; set; }
  protected int SelectedIndexFirmwareValues { get; set; }
  protected int SelectedIndexOwnValues { get; set; }
  protected int SelectedIndexUsedValues { get; set; }

  /// <summary>
  /// Reads the application setting on every get, so it always matches the current
  /// ApplicationSettings value.
  /// </summary>
  public bool IsUserTemplateEditor => ApplicationSettings.ApplicationKind == ApplicationKind.UserTemplateEditor;

  /// <summary>
  /// Runs after ActiveTableFilter has its new value. The view is refiltered first so that the
  /// restored index refers to the rows of the new filter. Each wrapper then updates its drag and
  /// drop state. The remembered index for the new filter is chosen and restored, columns are
  /// updated, and finally the grid's row and cell selection is cleared.
  /// </summary>
  protected override void AfterActiveTableFilterChanged()
  {
    UpdateListCollectionFilter();

    InternalItems.ForEach(itm => { itm.UpdateDragDrop(); });

    // Any filter outside the four cases below leaves moveTo at 0, so the selection goes back to
    // the first index.
    int moveTo = 0;
    switch (ActiveTableFilter)
    {
      // Example: leaving AllValues at row 7 stores 7 in SelectedIndexUsedValues. Entering
      // WorkingValues then restores SelectedIndexOwnValues, which is still 0 if that filter was
      // never left before.
      case TableFilter.WorkingValues:
        moveTo = SelectedIndexOwnValues;
        break;

      case TableFilter.FirmwareValues:
        moveTo = SelectedIndexFirmwareValues;
        break;

      case TableFilter.SetupValues:
        moveTo = SelectedIndexSetupValues;
        break;

      case TableFilter.AllValues:
        moveTo = SelectedIndexUsedValues;
        break;
    }

    // RestoreSelectedIndex is abstract; the derived table decides how the index maps onto its
    // rows.
    RestoreSelectedIndex(moveTo);
    UpdateColumnVisibility();

    // The null-conditional calls make this a no-op when no grid is attached yet.
    CurrentDataGrid?.UnselectAll();
    CurrentDataGrid?.UnselectAllCells();
  }

  /// <summary>
  /// Called while ActiveTableFilter still holds the old filter, so the current selection is stored
  /// under the filter being left. If this ran after the switch, the index would overwrite the wrong
  /// slot.
  /// </summary>
  protected override void BeforeActiveTableFilterChanged()
  {
    // GetSelectedIndex is supplied by the derived class and should return the index that
    // RestoreSelectedIndex can later accept.
    var selectedIndex = GetSelectedIndex();
    switch (ActiveTableFilter)
    {
      case TableFilter.WorkingValues:
        SelectedIndexOwnValues = selectedIndex;
        break;

      case TableFilter.FirmwareValues:
        SelectedIndexFirmwareValues = selectedIndex;
        break;

      case TableFilter.SetupValues:
        SelectedIndexSetupValues = selectedIndex;
        break;

      case TableFilter.AllValues:
        SelectedIndexUsedValues = selectedIndex;
        break;
    }
  }

  /// <summary>
  /// Called by OnPatternCollectionChanged after a working-mode change, once CustomSort has been
  /// replaced.
  /// </summary>
  protected abstract void UpdateCustomSortComparer();
  /// <summary>
  /// Receives the index saved for the filter that has just become active, or 0 for a filter without
  /// a slot.
  /// </summary>
  protected abstract void RestoreSelectedIndex(int moveTo);
  /// <summary>
  /// Called first in AfterActiveTableFilterChanged, so the derived filter must already reflect the
  /// new ActiveTableFilter.
  /// </summary>
  protected abstract void UpdateListCollectionFilter();
  protected abstract int GetSelectedIndex();
  internal abstract void CreateColumns();
  protected abstract void SetParentToItem(TWrapperItem newWrapper);

  /// <summary>
  /// The base class is built from the table view model's PatternProjectDataViewModel. That object
  /// is read again further down, by SetSortComparer and by the subscription to
  /// PatternCollectionChanged, so it must not be null.
  /// </summary>
  protected TableBaseControlViewModel(
    ITableRefParameterBaseViewModel<TDataTable, TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel>
      tableBaseViewModel)
    : base(tableBaseViewModel.PatternProjectDataViewModel)
  {
    // The filter switch clears the grid selection itself in AfterActiveTableFilterChanged, so this
    // base-class flag is turned off here.
    ClearSelectionOnCurrentDataGridChange = false;

    IsTableFilterSetupAvailable = false; // other version: PatternProjectKind.Normal / Invisible (no such kinds here)
    
    var isUserTemplateEditor = ApplicationSettings.ApplicationKind == ApplicationKind.UserTemplateEditor;
    if (isUserTemplateEditor)
    {
      IsTableFilterSetupAvailable = false;
    }

    TableBaseViewModel = tableBaseViewModel;
    // Connects changes of the table view model's item list to OnTableBaseItemsChanged, which keeps
    // the wrapper rows in step with the data.
    TableBaseViewModel.Items.AddCollectionChanged(OnTableBaseItemsChanged);

    // Copy and Paste take the grid's selected items as an IList. Their hot keys come from the hot
    // key configuration registered for IHotkeyConfigurationTableControlBase, so HandleHotKey and
    // the context menu share the same bindings.
    CopyCommand = new ActionRibbonCommand<IList>(OnCopyCommandExecute, OnCopyCommandCanExecute)
    {
      LabelTranslationKey = "CopyTableControlContextMenu",
      HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Copy, typeof(IHotkeyConfigurationTableControlBase))
    };

    PasteCommand = new ActionRibbonCommand<IList>(OnPasteCommandExecute, OnPasteCommandCanExecute)
    {
      LabelTranslationKey = "PasteTableControlContextMenu",
      HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Paste, typeof(IHotkeyConfigurationTableControlBase))
    };

    // Whether this command is enabled depends only on the clipboard holding data in the main item
    // format; the rows that are selected do not matter.
    PasteAsNewItemCommand = new ActionCommand(OnPasteAsNewItemCommandExecute, OnPasteAsNewItemCommandCanExecute);
    AddItemCommand = new ActionCommand(OnAddItemCommandExecute);
    // This command takes a CreateSinglePatternValue parameter, while the command below works on
    // the selected rows as an IList.
    CreateSinglePatternSubItemCommand =
      new ActionCommand<CreateSinglePatternValue>(OnCreateSinglePatternSubItemCommandExecute,
        OnCreateSinglePatternSubItemCommandCanExecute);
    CreateCurrentSinglePatternSubItemCommand = new ActionCommand<IList>(OnCreateCurrentSinglePatternSubItemCommandExecute,
      OnCreateCurrentSinglePatternSubItemCommandCanExecute);

    AddMultipleItemsCommand = new ActionCommand(OnAddMultipleItemsCommandExecute);

    // The same removal handler also runs when the grid removes rows from InternalItems; see
    // OnItemsCollectionChanged.
    RemoveItemCommand = new ActionRibbonCommand<IList>(OnRemoveItemCommandExecute, OnRemoveItemCommandCanExecute)
    {
      LabelTranslationKey = "RemoveTableControlContextMenu",
      HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Delete, typeof(IHotkeyConfigurationTableControlBase)),
      ImageSourceSmallKey = "Delete16"
    };
    ShowAllSubItemsCommand = new ActionCommand(OnShowAllSubItemsCommandExecute);
    HideAllSubItemsCommand = new ActionCommand(OnHideAllSubItemsCommandExecute);
    // ReorderItems reuses the handler of this command, turning a sort index change into a drop
    // onto the row that already holds that index.
    DragDropRowCommand = new ActionCommand<DropParameter>(OnDragDropRowCommandExecute);

    ChangeToDirectValueCommand = new ActionRibbonCommand<IList>(OnChangeToDirectValueCommandExecute,
      OnChangeToDirectValueCommandCanExecute)
    {
      LabelTranslationKey = "Table_ChangeToDirectValue"
    };

    ChangeToIndexValueCommand = new ActionRibbonCommand<IList>(OnChangeToIndexValueCommandExecute,
      OnChangeToIndexValueCommandCanExecute)
    {
      LabelTranslationKey = "Table_ChangeToIndexValue"
    };

    ResetSortCommand = new ActionRibbonCommand(OnResetSortCommandExecute) { LabelTranslationKey = "Table_ResetColumnSort" };
    LoadValuesFromDalranixTemplateCommand = new ActionRibbonCommand<IList>(OnLoadValuesFromDalranixTemplateCommandExecute, OnLoadValuesFromDalranixTemplateCommandCanExecute)
    {
      LabelTranslationKey = "Table_LoadValuesFromDalranixTemplate"
    };
        
    ShowUsagesCommand = new ActionRibbonCommand<IList>(OnShowUsagesCommandExecute, OnShowUsagesCommandCanExecute)
    {
      LabelTranslationKey = "Open_ShowUsages_Dialog"
    };

    // Enabled only while at least one main row's item view model reports IsUsed as false.
    RemoveUnusedEntriesCommand = new ActionRibbonCommand(OnRemoveUnusedEntriesCommandExecute, OnRemoveUnusedEntriesCommandCanExecute)
    {
      LabelTranslationKey = "ColorParameterTable_ContextMenu_DeleteUnUsedColors",
      ImageSourceSmallKey = "Delete16"
    };

    // Every add or remove on InternalItems, including rows added or deleted directly in the grid,
    // passes through OnItemsCollectionChanged from now on.
    InternalItems = new ObservableCollection<TWrapperItem>();
    InternalItems.CollectionChanged += OnItemsCollectionChanged;
    ColumnsSource = new ObservableCollection<ColumnPropertyWrapper>();

    // Chooses CustomSort before any rows exist, so the first sort already uses the right comparer.
    SetSortComparer();

    // Without a pattern collection there is nothing to listen to; Cleanup makes the same null
    // check before it unsubscribes.
    if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
    {
      PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollectionChanged += OnPatternCollectionChanged;
    }
  }

  /// <summary>
  /// Registers the properties that make a ListCollectionView filter each row again as soon as one
  /// of them changes, with no full refresh. WPF applies LiveFilteringProperties only while
  /// IsLiveFiltering is turned on for that view. The casts only choose which interface member the
  /// name is taken from.
  /// </summary>
  protected void AddTestFilterLiveFilterProperties(ListCollectionView listCollectionView)
  {
    listCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => DummyItem.IsSubItemVisible));
    listCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => DummyItem.ResolvedVisibility));
    listCollectionView.LiveFilteringProperties.Add(
      Property.NameOf(() => ((ITableItemRefBaseViewModel)DummyItem.ItemViewModel).IsUsed));
    listCollectionView.LiveFilteringProperties.Add(
      Property.NameOf(() => ((ITableItemRefParameterBaseViewModel)DummyItem.ItemViewModel).IsFavorite));
    listCollectionView.LiveFilteringProperties.Add(
      Property.NameOf(() => ((ITableItemRefParameterBaseViewModel)DummyItem.ItemViewModel).IsInSetup));
    listCollectionView.LiveFilteringProperties.Add(
      Property.NameOf(() => ((ITableItemRefParameterBaseViewModel)DummyItem.ItemViewModel).IsUsedInSintralFunction));
    listCollectionView.LiveFilteringProperties.Add(
      Property.NameOf(() => ((ITableItemNodeBaseViewModel)DummyItem.CurrentNodeViewModel).SinglePatternDataViewModel.IsCurrent));
    listCollectionView.LiveFilteringProperties.Add(
      Property.NameOf(() => ((ITableItemNodeBaseViewModel)DummyItem.CurrentNodeViewModel).PatternProjectDataViewModel
        .StatusViewModel.ReportingState));

    // The current single pattern property exists only when a pattern collection is loaded, so it
    // is watched only in that case.
    if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
    {
      listCollectionView.LiveFilteringProperties.Add(
        Property.NameOf(() => ((ITableItemNodeBaseViewModel)DummyItem.CurrentNodeViewModel).PatternProjectDataViewModel
          .PatternCollectionViewModel.CurrentSinglePatternDataViewModel));
    }
  }

  /// <summary>
  /// Unsubscribes the handler added in the constructor before the base cleanup runs. It uses the
  /// same null check, so this is skipped when no subscription was made.
  /// </summary>
  public override void Cleanup()
  {
    if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
    {
      PatternProjectDataViewModel.PatternCollectionViewModel.PatternCollectionChanged -= OnPatternCollectionChanged;
    }

    base.Cleanup();
  }

  /// <summary>
  /// Static handler for a pick-up. Only a pick-up of type TableItem that hits a wrapper of this table
  /// sets the global front status; anything else is ignored.
  /// </summary>
  internal static void PickItem(PickUpType pickUpType, object obj)
  {
    if (pickUpType == PickUpType.TableItem && obj is TWrapperItem wrapperItem)
    {
      GlobalStatusHelper.SetTableItemToGlobalStatus(wrapperItem.ItemViewModel.DataItem);
    }
  }

  /// <summary>
  /// Same filter as PickItem, but it stores the item as rear content. It needs an instance because
  /// the drawing kind depends on this table's TableKind.
  /// </summary>
  internal void PickItemRear(PickUpType pickUpType, object obj)
  {
    if (pickUpType == PickUpType.TableItem && obj is TWrapperItem wrapperItem)
    {
      SetItemToGlobalStatusRear(wrapperItem);
    }
  }

  /// <summary>
  /// Three cases: no pattern collection gives the orders comparer; a collection with
  /// IsWorkingWithOrders set also gives the orders comparer; any other collection gives the groups
  /// comparer. Example: a collection working with groups only ends at the groups comparer.
  /// </summary>
  private void SetSortComparer()
  {
    if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
    {
      if (PatternProjectDataViewModel.PatternCollectionViewModel.IsWorkingWithOrders)
      {
        CustomSort = new TableWorkWithOrdersCustomSort<TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel, TWrapperItem>();
        return;
      }

      CustomSort = new TableWorkWithGroupsCustomSort<TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel, TWrapperItem>();
      return;
    }

    CustomSort = new TableWorkWithOrdersCustomSort<TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel, TWrapperItem>();
  }

  /// <summary>
  /// CustomSort is rebuilt for every pattern collection property change. The derived
  /// UpdateCustomSortComparer runs only when one of the two working-mode properties changed.
  /// </summary>
  private void OnPatternCollectionChanged(object sender, EventArgs<PatternCollectionProperties> e)
  {
    SetSortComparer();

    switch (e.Argument)
    {
      case PatternCollectionProperties.IsWorkingWithOrders: // other version: PatternKind (the way of working)
      case PatternCollectionProperties.IsWorkingWithGroups:
      // other version: PatternCollectionProperties.GroupKeyList (no such property here)
      // case PatternCollectionProperties.GroupKeyList:
      {
        UpdateCustomSortComparer();
        break;
      }
    }
  }

  /// <summary>
  /// Collapses only rows that have sub-rows to show, currently show them, and are visible
  /// themselves; other rows keep their state.
  /// </summary>
  private void OnHideAllSubItemsCommandExecute()
  {
    foreach (var item in InternalItems)
    {
      if (item.HasShowAbleSubItems && item.IsShownSubItems && item.IsSubItemVisible)
      {
        item.IsShownSubItems = false;
      }
    }
  }

  /// <summary>
  /// Handles changes made to InternalItems by the grid as well as by this class. Added blank rows
  /// are turned into real items, and removed rows go through the remove command if it allows them.
  /// Column visibility is refreshed after every kind of change, including moves and resets.
  /// </summary>
  private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
  {
    switch (e.Action)
    {
      case NotifyCollectionChangedAction.Add when e.NewItems != null:
      {
        // A wrapper with a null ItemViewModel is a blank row from the grid; one new table item is
        // created per such row.
        // The blank rows are replaced after this change event has finished, because the collection
        // cannot be changed while it raises its own event.
        var blankWrappers = e.NewItems.OfType<TWrapperItem>().Where(itm => itm.ItemViewModel == null).ToList();
        // BeginInvoke puts the replacement on the dispatcher queue, so it runs after this event
        // has returned.
        if (blankWrappers.Count > 0)
        {
          Application.Current.Dispatcher.BeginInvoke(new Action(() =>
          {
            foreach (var wrapperItem in blankWrappers)
            {
              // The handler is detached while the blank row is removed, so the removal does not
              // come back here as a Remove and reach OnRemoveItemCommandExecute. It is then
              // attached again, and one real item is added for each blank row.
              InternalItems.CollectionChanged -= OnItemsCollectionChanged;
              InternalItems.Remove(wrapperItem);
              InternalItems.CollectionChanged += OnItemsCollectionChanged;
              OnAddItemCommandExecute();
            }
          }));
        }

        break;
      }
      // OldItems can contain wrappers the table refuses to remove. The can-execute check lets the
      // removal run only when at least one of them can be removed or is a single-pattern row.
      case NotifyCollectionChangedAction.Remove:
      {
        if (OnRemoveItemCommandCanExecute(e.OldItems))
        {
          OnRemoveItemCommandExecute(e.OldItems);
        }

        break;
      }
    }

    // Runs for each action, including Move and Reset, which the switch does not handle.
    UpdateColumnVisibility();
  }

  /// <summary>
  /// A copy needs at least one wrapper in the selection, and all of them must be of the same kind.
  /// Example: two main rows give true; one main row with one single-pattern row gives false.
  /// </summary>
  private static bool OnCopyCommandCanExecute(IList parameter)
  {
    if (parameter == null)
    {
      return false;
    }

    var itemsToWorkWith = parameter.OfType<TWrapperItem>().ToList();
    if (itemsToWorkWith.Count == 0)
    {
      return false;
    }

    return itemsToWorkWith.All(itm => itm.Type == WrapperType.MainItem) ||
           itemsToWorkWith.All(itm => itm.Type == WrapperType.SinglePatternItem);
  }

  private bool OnPasteAsNewItemCommandCanExecute(object obj)
  {
    return Clipboard.ContainsData(GetCopyPasteFormat(WrapperType.MainItem));
  }

  /// <summary>
  /// Pasting needs a non-empty selection of one kind and clipboard data in the format of that kind.
  /// Main rows check the main item format, single-pattern rows check the sub-item format, and a
  /// mixed selection returns false without looking at the clipboard.
  /// </summary>
  private bool OnPasteCommandCanExecute(IList parameter)
  {
    if (parameter == null)
    {
      return false;
    }

    var itemsToWorkWith = parameter.OfType<TWrapperItem>().ToList();

    if (itemsToWorkWith.Count == 0)
    {
      return false;
    }

    var areMainItems = itemsToWorkWith.All(itm => itm.Type == WrapperType.MainItem);
    var areSinglePatternSubItems = itemsToWorkWith.All(itm => itm.Type == WrapperType.SinglePatternItem);

    var result = areMainItems
      ? Clipboard.ContainsData(GetCopyPasteFormat(WrapperType.MainItem))
      : areSinglePatternSubItems && Clipboard.ContainsData(GetCopyPasteFormat(WrapperType.SinglePatternItem));

    return result;
  }

  /// <summary>
  /// Relies on OnPasteCommandCanExecute: the list is non-empty and of one kind, and the clipboard
  /// holds that kind's format, so the first wrapper's Type is the type of every target. The
  /// clipboard text is parsed, and Load checks it against this table's DataTable. If Load reports
  /// invalid data, nothing is changed.
  /// </summary>
  private void OnPasteCommandExecute(IList parameter)
  {
    var itemsToOverwrite = parameter.OfType<TWrapperItem>().ToList();

    var copyPasteFormat = new CopyPasteFormat<TDataTableItem>(itemsToOverwrite.First().Type);

    var input = Clipboard.GetData(GetCopyPasteFormat(copyPasteFormat.WrapperType));

    // The clipboard entry is cast to string, so the data written under this format has to be text.
    var data = YElement.Parse((string)input);
    var isValid = copyPasteFormat.Load(data, TableBaseViewModel.DataTable);
    if (isValid)
    {
      // All overwrites share one transaction, so they undo together.
      using (new TransactionUnit(TransactionId.PasteToTable))
      {
        var index = 0;
        foreach (var itemToOverwrite in itemsToOverwrite)
        {
          //Setting this property in case we reach the end of the copied items --> Starting at the beginning again. This is helpful if we copy a single ItemRef multiple times
          var clipboardItem = copyPasteFormat.Items[index];
          var clipboardIndex = index;
          // Cycles through the clipboard entries. Example: with 2 copied items and 5 targets, the
          // targets get entries 0, 1, 0, 1, 0.
          index = index + 1 < copyPasteFormat.Items.Count ? index + 1 : 0;

          switch (copyPasteFormat.WrapperType)
          {
            case WrapperType.MainItem:
              CopyItemToMainItem(clipboardItem, itemToOverwrite);
              break;

            case WrapperType.SinglePatternItem:
              // The sub-item branch reads CurrentSinglePatternNode at the index of clipboardItem,
              // so each target gets the node key that belongs to its clipboard entry.
              CopyItemToSinglePatternItem(clipboardItem, itemToOverwrite,
                copyPasteFormat.CurrentSinglePatternNode[clipboardIndex]);
              break;
          }
        }
      }
    }
  }

  protected abstract void CopyItemToMainItem(TDataTableItem clipboardItem, TWrapperItem wrapperItem);

  protected abstract void CopyItemToSinglePatternItem(TDataTableItem clipboardItem, TWrapperItem wrapperItem,
    ushort singlePatternKey);

  protected abstract string GetCopyPasteFormat(WrapperType wrapperType);

  /// <summary>
  /// Counterpart of OnHideAllSubItemsCommandExecute: it expands only visible rows that have
  /// sub-rows and are collapsed now.
  /// </summary>
  private void OnShowAllSubItemsCommandExecute()
  {
    foreach (var item in InternalItems)
    {
      if (item.HasShowAbleSubItems && !item.IsShownSubItems && item.IsSubItemVisible)
      {
        item.IsShownSubItems = true;
      }
    }
  }

  /// <summary>
  /// Picks the first wrapper in InternalItems order whose ItemViewModel equals the given one, then
  /// selects it and scrolls it into view. If no wrapper matches, nothing happens.
  /// </summary>
  public void ScrollAndSelectedItem(TItemViewModel itemViewModel)
  {
    var itemToSelect = InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(itemViewModel));
    if (itemToSelect != null)
    {
      RequestBringIntoView(itemToSelect);
    }
  }

  /// <summary>
  /// The order of steps matters. RequestBringIntoView unselects every wrapper except the first
  /// listed one, so the loop at the end has to mark the other listed wrappers as selected again.
  /// With an empty list there is no scrolling and every wrapper is unselected.
  /// </summary>
  public void ScrollAndSelectedItem(List<TWrapperItem> itemViewModel)
  {
    var first = itemViewModel.FirstOrDefault();

    if (first != null)
    {
      RequestBringIntoView(first);
    }

    InternalItems.Except(itemViewModel).ForEach(itm => { itm.UnSelect(); });

    //Note: Not the best way, but this will set the IsSelected flag of the itemViewModel the View. We need this if this function is called by Control 'Output' for 'ColorChangerList'
    itemViewModel.ForEach(itm => { itm.SetIsSelected(); });
  }

  /// <summary>
  /// Set the item to first Row and select it.
  /// </summary>
  protected virtual void RequestBringIntoView(TWrapperItem itemToSelect)
  {
    // Except uses the default equality of the wrappers, so only wrappers that are not equal to
    // itemToSelect are unselected.
    InternalItems.Except(new[] { itemToSelect }).ForEach(itm => { itm.UnSelect(); });
    ScrollToItem(itemToSelect);
    itemToSelect.SetIsSelected();
  }

  public ActionRibbonCommand<IList> LoadValuesFromDalranixTemplateCommand { get; }
  public ActionRibbonCommand ResetSortCommand { get; }
  public ActionRibbonCommand<IList> ShowUsagesCommand { get; }

  /// <summary>
  /// Non-wrapper entries in the selection are dropped by OfType. For each selected wrapper, its
  /// data item is passed to the template manager together with the project data.
  /// </summary>
  private void OnLoadValuesFromDalranixTemplateCommandExecute(IList parameter)
  {
    // All template reloads share one transaction, so they undo together.
    // other version: rows of the event list (IsEventListElement) were skipped (no event list here)
    var itemsToUpdate = parameter.OfType<TWrapperItem>().ToList();
    // The manager is resolved from dependency injection once per execution, not once per row.
    var manager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
    using (new TransactionUnit(TransactionId.TableLoadValuesFromDalranixTemplate))
    {
      foreach (var item in itemsToUpdate)
      {
        manager.ReloadTemplateValues(PatternProjectDataViewModel.PatternProjectData, item.ItemViewModel.DataItem);
      }
    }
  }

  /// <summary>
  /// Enabled when the selection has at least one wrapper with an item view model. Blank grid rows,
  /// whose ItemViewModel is null, do not count.
  /// </summary>
  private static bool OnShowUsagesCommandCanExecute(IList parameter)
  {
    if (parameter == null)
    {
      return false;
    }

    var itemsToWorkWith = parameter.OfType<TWrapperItem>().ToList();

    switch (itemsToWorkWith.Count)
    {
      case 0:
        return false;
      default:
      {
        return itemsToWorkWith.Any(itm => itm.ItemViewModel != null);
      }
    }
  }

  /// <summary>
  /// Any non-empty selection of wrappers enables the template reload.
  /// </summary>
  private static bool OnLoadValuesFromDalranixTemplateCommandCanExecute(IList parameter)
  {
    if (parameter == null)
    {
      return false;
    }

    var itemsToWorkWith = parameter.OfType<TWrapperItem>().ToList();

    switch (itemsToWorkWith.Count)
    {
      case 0:
        return false;
      default:
      {
        return true; // other version: itemsToWorkWith.Any(itm => !itm.IsEventListElement) (no event list here)
      }
    }
  }

  public ActionRibbonCommand<IList> ChangeToIndexValueCommand { get; }
  public ActionRibbonCommand<IList> ChangeToDirectValueCommand { get; }

  /// <summary>
  /// Every selected row must be a main row that allows the change. A single sub-row or a single
  /// main row that refuses it disables the command for the whole selection.
  /// </summary>
  private static bool OnChangeToIndexValueCommandCanExecute(IList parameter)
  {
    if (parameter == null)
    {
      return false;
    }

    var itemsToWorkWith = parameter.OfType<TWrapperItem>().ToList();

    switch (itemsToWorkWith.Count)
    {
      case 0:
        return false;
      default:
      {
        return itemsToWorkWith.All(
          itm => itm.Type == WrapperType.MainItem &&
                 itm.CanChangeToIndexValue);
      }
    }
  }

  /// <summary>
  /// Each wrapper carries out the change itself. The can-execute check is not repeated here, so
  /// callers should call CanExecute first, as the command binding does.
  /// </summary>
  private static void OnChangeToIndexValueCommandExecute(IList parameter)
  {
    var itemsToChange = parameter.OfType<TWrapperItem>().ToList();

    foreach (var wrapper in itemsToChange)
    {
      wrapper.ChangeToIndexValue();
    }
  }

  private static void OnChangeToDirectValueCommandExecute(IList parameter)
  {
    var itemsToChange = parameter.OfType<TWrapperItem>().ToList();

    foreach (var wrapper in itemsToChange)
    {
      wrapper.ChangeToDirectValue();
    }
  }

  /// <summary>
  /// Same rule as the index-value check, but it uses CanChangeToDirectValue.
  /// </summary>
  private static bool OnChangeToDirectValueCommandCanExecute(IList parameter)
  {
    if (parameter == null)
    {
      return false;
    }

    var itemsToWorkWith = parameter.OfType<TWrapperItem>().ToList();

    switch (itemsToWorkWith.Count)
    {
      case 0:
        return false;
      default:
      {
        return itemsToWorkWith.All(
          itm => itm.Type == WrapperType.MainItem &&
                 itm.CanChangeToDirectValue);
      }
    }
  }

  /// <summary>
  /// Returns null when no pattern collection is loaded, so bindings to it show no orders in that
  /// case.
  /// </summary>
  public IEnumerable OrderListCollectionView => PatternProjectDataViewModel.PatternCollectionViewModel
    ?.DynamicOrderListCollectionView;

  /// <summary>
  /// While a pattern collection exists, every read builds a new ListCollectionView from a new group
  /// list, so two reads return different views. Without a collection, the last view built is
  /// returned, or null if none was built.
  /// </summary>
  public ListCollectionView GroupListCollectionView
  {
    get
    {
      if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
      {
        groupListCollectionView = new ListCollectionView(CreateGroupSelectionList());
      }

      return groupListCollectionView;
    }
  }

  /// <summary>
  /// Handles Paste and Copy only while the current grid has keyboard focus. With rows selected, the
  /// row command runs when allowed and the key is reported as handled either way. With no rows
  /// selected, the grid's own paste or copy command is used, and the key still goes on to the base
  /// handler.
  /// </summary>
  public override bool HandleHotKey(KeyEventArgs e)
  {
    var hotkeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);
    switch (hotkeyAction)
    {
      case HotkeyActions.Paste:
        if (CurrentDataGrid != null && CurrentDataGrid.IsKeyboardFocusWithin)
        {
          // Returns true even when the paste is not allowed, so a key press on a row selection
          // never reaches the base handler.
          if (CurrentDataGrid.SelectedItems.Count > 0)
          {
            if (PasteCommand.CanExecute(CurrentDataGrid.SelectedItems))
            {
              PasteCommand.Execute(CurrentDataGrid.SelectedItems);
            }

            return true;
          }

          if (CurrentDataGrid.PasteCommand.CanExecute())
          {
            CurrentDataGrid.PasteCommand.Execute();
          }
        }

        break;

      case HotkeyActions.Copy:
        if (CurrentDataGrid != null && CurrentDataGrid.IsKeyboardFocusWithin)
        {
          if (CurrentDataGrid.SelectedItems.Count > 0)
          {
            if (CopyCommand.CanExecute(CurrentDataGrid.SelectedItems))
            {
              CopyCommand.Execute(CurrentDataGrid.SelectedItems);
            }

            return true;
          }

          if (CurrentDataGrid.CopyCommand.CanExecute())
          {
            CurrentDataGrid.CopyCommand.Execute();
          }
        }

        break;
    }

    return base.HandleHotKey(e);
  }

  /// <summary>
  /// The grid's headers and texts are translated again before the base class reacts to the language
  /// change.
  /// </summary>
  public override void OnLanguageChanged()
  {
    CurrentDataGrid?.TranslationChanged();
    base.OnLanguageChanged();
  }

  public ActionCommand AddItemCommand { get; }
  public ActionCommand AddMultipleItemsCommand { get; }
  public ActionCommand<CreateSinglePatternValue> CreateSinglePatternSubItemCommand { get; }
  public ActionCommand<IList> CreateCurrentSinglePatternSubItemCommand { get; }

  public bool CanAddSinglePatternItems
  {
    get
    {
      if (PatternProjectDataViewModel.PatternCollectionViewModel == null)
      {
        return false;
      }

      // other version: PatternProjectKind.Normal / Invisible (no such kinds here)
      if (false &&
          PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel != null)
      {
        return true; // other version: ReportingState != ReportingState.None (no such state here)
      }

      return false;
    }
  }

  public bool CanAddMultipleSinglePatternItems
  {
    get
    {
      if (PatternProjectDataViewModel.PatternCollectionViewModel == null)
      {
        return false;
      }

      // other version: PatternProjectKind.Normal / Invisible, ReportingState.None (no such kinds here)
      return false;
    }
  }

  /// <summary>
  /// Filled by the derived CreateColumns; each entry describes one grid column.
  /// </summary>
  public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; }
  public ActionRibbonCommand<IList> CopyCommand { get; }
  public ActionRibbonCommand RemoveUnusedEntriesCommand { get; }
  public ActionCommand<DropParameter> DragDropRowCommand { get; }
  public ActionCommand HideAllSubItemsCommand { get; }
  /// <summary>
  /// Holds main rows and their single-pattern sub-rows in one flat list, which the grid shows.
  /// </summary>
  public ObservableCollection<TWrapperItem> InternalItems { get; }
  public ActionCommand PasteAsNewItemCommand { get; }
  public ActionRibbonCommand<IList> PasteCommand { get; }
  public ActionRibbonCommand<IList> RemoveItemCommand { get; }
  public ActionCommand ShowAllSubItemsCommand { get; }

  public ITableRefParameterBaseViewModel<TDataTable, TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel>
    TableBaseViewModel { get; }

  /// <summary>
  /// Given the rows the grid is about to delete, returns the list of rows to delete: main rows
  /// whose item view model CanRemoveItem accepts, and single-pattern rows. The second argument is
  /// ignored.
  /// </summary>
  public Func<IList, bool, IList> PreviewDeleteItemsProperty => (inputItemsToDelete, _) =>
  {
    var inputItems = inputItemsToDelete.OfType<TWrapperItem>().ToList();
    var itemsToDelete = inputItems
      .Where(itm => TableBaseViewModel.CanRemoveItem(itm.ItemViewModel) || itm.IsSinglePatternItem)
      .ToList();
    itemsToDelete.AddRange(inputItems.Where(itm => itm.IsSinglePatternItem));
    return itemsToDelete;
  };

  /// <summary>
  /// The table kind decides which drawing attribute kind the global status methods below use.
  /// </summary>
  internal override TableKind GetTableKind()
  {
    return TableBaseViewModel.TableKind;
  }

  /// <summary>
  /// Looks up the drawing attribute stored for this table kind. Returns true only when the stored
  /// content is a single ITableItemRefBase equal to this wrapper's data item; a missing entry or
  /// content of another type gives false.
  /// </summary>
  internal bool IsItemInGlobalStatus(TWrapperItem wrapperItem)
  {
    var drawingKind = GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(TableBaseViewModel.TableKind);
    GlobalStatus.DrawingAttributes.TryGetValue(drawingKind, out object content);
    if (content is ITableItemRefBase)
    {
      return wrapperItem.ItemViewModel.DataItem.Equals(content);
    }

    return false;
  }

  /// <summary>
  /// Returns the drawing attribute kind used for the rear status. For every table kind it keeps the
  /// value that GetDrawingAttributeKind gives for the front.
  /// </summary>
  private Business.DrawingAttributeKind GetDrawingAttributeRearKind()
  {
    var drawingAttributeRearKind =
      GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(TableBaseViewModel.TableKind);
    switch (TableBaseViewModel.TableKind)
    {
      // other version: TableKind.InspectionPictureRepository, InspectionTextRepository,
      // FilterCasualNumberRepository (no such kinds here)
      // case TableKind.InspectionPictureRepository:
      //   drawingAttributeRearKind = Business.DrawingAttributeKind.TableInspectionPicture;
      //   break;
      // case TableKind.InspectionTextRepository:
      //   drawingAttributeRearKind = Business.DrawingAttributeKind.TableInspectionText;
      //   break;
      // case TableKind.FilterCasualNumberRepository: // --> Pause Menu
      //   drawingAttributeRearKind = Business.DrawingAttributeKind.TableMenuPauseEntrySelectIndex;
      //   break;
    }

    return drawingAttributeRearKind;
  }

  /// <summary>
  /// IgnoreGlobalStatusChange is true while this method changes GlobalStatus, and is reset at the
  /// end after SyncGlobalStatusToItems has copied the new state onto the wrappers. Ctrl together
  /// with equal front and rear kinds adds the item. Otherwise the default branch toggles the item,
  /// or sets or clears front and rear separately when the kinds differ.
  /// </summary>
  internal void SetItemToGlobalStatus(TWrapperItem wrapperItem)
  {
    IgnoreGlobalStatusChange = true;

    var globalStatusDrawingKind =
      GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(TableBaseViewModel.TableKind);
    var globalStatusRearDrawingKind = GetDrawingAttributeRearKind();

    // Modifiers must be exactly Control; Ctrl together with Shift or Alt takes the else branch.
    if (Keyboard.Modifiers == ModifierKeys.Control &&
        (globalStatusDrawingKind == globalStatusRearDrawingKind))
        // other version: DrawingAttributeKind.SinglePatternPicture / SinglePatternText and
        // machine-type rows (IsMachineModelTypeRepositoryMachineType) (no such kinds here)
    {
      SetItemToGlobalStatusAdditive(wrapperItem);
    }
    else
    {
      var tableKind = TableBaseViewModel.TableKind;
      switch (globalStatusDrawingKind)
      {
        // other version: DrawingAttributeKind.CubicInterpolatorPicture, TableMenuPauseEntrySelectIndex,
        // TableMenuPauseEntryList, TableRecipeControl, ColorParameterTable (no such kinds here); each
        // stored a one-element list, replacing any earlier selection with this single item.
        // case Business.DrawingAttributeKind.CubicInterpolatorPicture: // --> Pause Menu: Move up and down icon
        //   GlobalStatus.DrawingAttributes.Add(globalStatusDrawingKind, new List<TDataTableItem>
        //   {
        //     wrapperItem.ItemViewModel.DataItem
        //   });
        //   break;
        //
        //   case Business.DrawingAttributeKind.TableMenuPauseEntrySelectIndex:
        //   case Business.DrawingAttributeKind.TableMenuPauseEntryList: // --> Pause Menu: List icon
        //   GlobalStatus.DrawingAttributes.Add(globalStatusDrawingKind, new List<TDataTableItem>
        //   {
        //     wrapperItem.ItemViewModel.DataItem
        //   });
        //   break;
        //
        // case Business.DrawingAttributeKind.TableRecipeControl:
        //   GlobalStatus.DrawingAttributes.Add(globalStatusDrawingKind, new List<TDataTableItem>
        //   {
        //     wrapperItem.ItemViewModel.DataItem
        //   });
        //   break;
        //
        // case Business.DrawingAttributeKind.ColorParameterTable:
        //   GlobalStatus.DrawingAttributes.Add(globalStatusDrawingKind, new List<TDataTableItem>
        //   {
        //     wrapperItem.ItemViewModel.DataItem
        //   });
        //   break;

        default:
        {
          // With one shared kind, a click adds the item to that attribute or removes it from it.
          if (globalStatusDrawingKind == globalStatusRearDrawingKind)
          {
            GlobalStatus.DrawingAttributes.Toggle(globalStatusDrawingKind, wrapperItem.ItemViewModel.DataItem);
          }
          else
          {
            // With separate kinds, the wrapper's front and rear flags decide which attribute
            // receives the item. The rear kind is fetched again before the rear is written.
            if (wrapperItem.IsInGlobalStatusFront)
            {
              GlobalStatusHelper.SetTableItemToGlobalStatus(wrapperItem.ItemViewModel.DataItem);
            }

            if (wrapperItem.IsInGlobalStatusRear)
            {
              globalStatusDrawingKind = GetDrawingAttributeRearKind();
              GlobalStatusHelper.SetTableItemToGlobalStatus(wrapperItem.ItemViewModel.DataItem,
                globalStatusDrawingKind);
            }

            // A row flagged for neither front nor rear is toggled in each attribute that currently
            // has an entry. Attributes without an entry are left alone.
            if (!wrapperItem.IsInGlobalStatusFront && !wrapperItem.IsInGlobalStatusRear)
            {
              if (GlobalStatus.DrawingAttributes.ContainsKey(globalStatusDrawingKind))
              {
                GlobalStatus.DrawingAttributes.Toggle(globalStatusDrawingKind,
                  wrapperItem.ItemViewModel.DataItem);
              }

              globalStatusDrawingKind = GetDrawingAttributeRearKind();
              if (GlobalStatus.DrawingAttributes.ContainsKey(globalStatusDrawingKind))
              {
                GlobalStatus.DrawingAttributes.Toggle(globalStatusDrawingKind,
                  wrapperItem.ItemViewModel.DataItem);
              }
            }
          }
          
          break;
        }
      }
    }

    // Copies the state that is now in DrawingAttributes onto the wrapper flags shown in the grid.
    SyncGlobalStatusToItems();

    IgnoreGlobalStatusChange = false;
  }

  /// <summary>
  /// Collects the data items of all wrappers flagged IsInGlobalStatus and adds the clicked item if
  /// it is not already among them. For every table kind, the default branch passes only the clicked
  /// item to DrawingAttributes.Add under the table's drawing kind.
  /// </summary>
  internal void SetItemToGlobalStatusAdditive(TWrapperItem wrapperItem)
  {
    var oldItemsInGlobalStatus = InternalItems
      .Where(itm => itm.IsInGlobalStatus)
      .Select(itm => itm.ItemViewModel.DataItem)
      .ToList();
    if (!oldItemsInGlobalStatus.Contains(wrapperItem.ItemViewModel.DataItem))
    {
      oldItemsInGlobalStatus.Add(wrapperItem.ItemViewModel.DataItem);
    }

    var currentDrawingKind = GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(TableBaseViewModel.TableKind);

    switch (TableBaseViewModel.TableKind)
    {
      // other version: TableKind.SinglePatternPictureRepository / SinglePatternTextRepository (no
      // such kinds here) kept the whole list
      // case TableKind.SinglePatternPictureRepository:
      //   GlobalStatus.DrawingAttributes.Add(currentDrawingKind, oldItemsInGlobalStatus);
      //   break;
      // case TableKind.SinglePatternTextRepository:
      //   GlobalStatus.DrawingAttributes.Add(currentDrawingKind, oldItemsInGlobalStatus);
      //   break;
      default:
        GlobalStatus.DrawingAttributes.Add(currentDrawingKind, wrapperItem.ItemViewModel.DataItem);
        break;
    }
  }

  /// <summary>
  /// Stores the item under the rear drawing kind. Unlike SetItemToGlobalStatus, it does not set
  /// IgnoreGlobalStatusChange and does not sync the wrapper flags.
  /// </summary>
  internal void SetItemToGlobalStatusRear(TWrapperItem wrapperItem)
  {
    var tableKind = TableBaseViewModel.TableKind;
    var globalStatusDrawingKind = GetDrawingAttributeRearKind();

    GlobalStatus.DrawingAttributes.Add(globalStatusDrawingKind, wrapperItem.ItemViewModel.DataItem);
  }

  /// <summary>
  /// Create and add a entry for each new Item
  /// </summary>
  /// <param name="wrapperItem"></param>
  /// <param name="newItems"></param>
  internal void CreateAndAddSinglePatternItems(TWrapperItem wrapperItem, List<TNodeViewModel> newItems)
  {
    // For each node, a wrapper is created from the main row's item view model. It is added to the
    // main wrapper's SubItems and linked back through MainItem before it goes into InternalItems.
    // The grid therefore only sees fully linked sub-rows, and OnItemsCollectionChanged passes over
    // them unless their ItemViewModel is null.
    foreach (var newItem in newItems)
    {
      var newWrapperItem = OnItemAdded(wrapperItem.ItemViewModel, newItem);
      wrapperItem.SubItems.Add(newWrapperItem);
      newWrapperItem.MainItem = wrapperItem;

      InternalItems.Add(newWrapperItem);
    }
  }

  /// <summary>
  /// ToList takes a copy first, because removing from InternalItems while enumerating it would
  /// throw. Each wrapper is cleaned up after it has been removed.
  /// </summary>
  internal virtual void OnItemsRemoved(List<TItemViewModel> itemsToRemove)
  {
    foreach (var itemToRemove in itemsToRemove)
    {
      //This is done for the wrapper and all of his sub items
      foreach (var wrapperToRemove in InternalItems
                 .Where(itm => itm.ItemViewModel.Equals(itemToRemove))
                 .ToList())
      {
        // This Remove raises OnItemsCollectionChanged with the removed wrapper as OldItems.
        InternalItems.Remove(wrapperToRemove);
        wrapperToRemove.Cleanup();
      }
    }
  }

  /// <summary>
  /// This is an iterator, so nothing is removed until the caller enumerates the result. Only the
  /// first wrapper per node is removed, and nodes without a wrapper are skipped.
  /// </summary>
  internal IEnumerable<TWrapperItem> OnRemoveSinglePatternItems(List<TNodeViewModel> oldItems)
  {
    foreach (var nodeViewModel in oldItems)
    {
      var wrapperToRemove = InternalItems.FirstOrDefault(itm => itm.CurrentNodeViewModel.Equals(nodeViewModel));
      if (wrapperToRemove != null)
      {
        InternalItems.Remove(wrapperToRemove);
        wrapperToRemove.Cleanup();
        yield return wrapperToRemove;
      }
    }
  }

  /// <summary>
  /// Builds the wrapper for an item view model and one of its nodes. CreateAndAddSinglePatternItems
  /// uses it to build sub-rows.
  /// </summary>
  protected abstract TWrapperItem OnItemAdded(TItemViewModel newItem, TNodeViewModel currentNode);

  /// <summary>
  /// For drag and Drop operation. Update the other items SortIndex manually
  /// </summary>
  /// <param name="wrapperItem"></param>
  /// <param name="newSortIndex"></param>
  internal void ReorderItems(TWrapperItem wrapperItem, int newSortIndex)
  {
    // Finds the sortable row that already holds the target index and treats the move as a drop
    // onto that row. Example: moving a row to index 3 behaves like dropping it on the row whose
    // SortIndex is 3. If no row holds that index, nothing happens.
    var existingSortIndexItemViewModel =
      GetItemsForSorting().FirstOrDefault(x => x.ItemViewModel.SortIndex == newSortIndex);

    if (existingSortIndexItemViewModel != null)
    {
      OnDragDropRowCommandExecute(new DropParameter(wrapperItem, existingSortIndexItemViewModel));
    }
  }

  /// <summary>
  /// Returns the highest SortIndex among the sortable rows, or 1 when there are none.
  /// GetItemsForSorting is called twice here.
  /// </summary>
  internal int GetMaxSortIndex()
  {
    if (GetItemsForSorting().Any())
    {
      return GetItemsForSorting().Max(x => x.ItemViewModel.SortIndex);
    }

    return 1;
  }

  protected abstract IList<TWrapperItem> GetItemsForSorting();

  /// <summary>
  /// Set only by SetSortComparer, which the constructor and every pattern collection change call.
  /// </summary>
  internal IComparer CustomSort { get; private set; }

  /// <summary>
  /// The data item is created and handed to the table view model. A null result means the item was
  /// not added, so nothing is selected. Otherwise the wrapper already present for the new view
  /// model is looked up, then selected and scrolled to.
  /// </summary>
  protected virtual void OnAddItemCommandExecute()
  {
    var newDataItem = TableBaseViewModel.CreateItem();
    var newItemViewModel = TableBaseViewModel.AddItem(newDataItem);
    if (newItemViewModel != null)
    {
      var newWrapperItem = InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));
      SelectAndScrollToItem(newWrapperItem);
    }
  }

  /// <summary>
  /// Shows the modal dialog over the main window. Only an Ok exit adds items, and a count of 0 adds
  /// none. Each item is added on its own, and none of the new rows is selected.
  /// </summary>
  private void OnAddMultipleItemsCommandExecute()
  {
    var dialog = DependencyInjectionFactory.GetInstance<IAddMultipleTableEntriesDialog>();
    dialog.DoModal(Application.Current.MainWindow, false);
    if (dialog.ExitState == DialogExitState.Ok)
    {
      for (var index = 0; index < dialog.TableEntriesToAdd; index++)
      {
        var newDataItem = TableBaseViewModel.CreateItem();
        TableBaseViewModel.AddItem(newDataItem);
      }
    }
  }

  /// <summary>
  /// True when at least one entry is a main row whose item the table can remove, or is a
  /// single-pattern row. Non-wrapper entries are ignored.
  /// </summary>
  protected virtual bool OnRemoveItemCommandCanExecute(IList items)
  {
    return items.OfType<TWrapperItem>()
      .Any(itm => TableBaseViewModel.CanRemoveItem(itm.ItemViewModel) || itm.IsSinglePatternItem);
  }

  /// <summary>
  /// The unused main rows are collected into a list first, so removing items during the loop does
  /// not affect the query over InternalItems.
  /// </summary>
  private void OnRemoveUnusedEntriesCommandExecute()
  {
    var unusedItems = InternalItems
      .Where(itm => itm.IsMainItem && !((ITableItemRefBaseViewModel)itm.ItemViewModel).IsUsed)
      .ToList();

    foreach (var unusedItem in unusedItems)
    {
      TableBaseViewModel.RemoveItem(unusedItem.ItemViewModel);
    }
  }

  private bool OnRemoveUnusedEntriesCommandCanExecute(object obj)
  {
    return InternalItems.Any(itm => itm.IsMainItem && !((ITableItemRefBaseViewModel)itm.ItemViewModel).IsUsed);
  }

  /// <summary>
  /// For every group in the group table, collects the single patterns of all orders whose group key
  /// equals the group's key. Example: if two orders each contain a pattern with key 5, both end up
  /// in group 5's list. A group with no patterns still gets an entry with an empty list. Returns an
  /// empty list when no pattern collection exists.
  /// </summary>
  private List<SinglePatternGroupSelectionViewModel> CreateGroupSelectionList()
  {
    var groupSelectionList = new List<SinglePatternGroupSelectionViewModel>();
    var patternCollectionViewModel = PatternProjectDataViewModel.PatternCollectionViewModel;
    if (patternCollectionViewModel == null)
    {
      return groupSelectionList;
    }

    foreach (ITableItemSinglePatternGroupViewModel groupViewModel in patternCollectionViewModel
               .PatternProjectDataViewModel.TableSinglePatternGroupViewModel.Items)
    {
      var singlePatternsOfGroup = new List<ISinglePatternDataViewModel>();
      foreach (IOrderDataViewModel order in patternCollectionViewModel.OrderCollection)
      {
        foreach (ISinglePatternDataViewModel singlePattern in order.SinglePatternCollection)
        {
          if (singlePattern.GroupKey.Key == ((ITableItemRefBaseViewModel)groupViewModel).Key.Key)
          {
            singlePatternsOfGroup.Add(singlePattern);
          }
        }
      }

      var groupSelection = new SinglePatternGroupSelectionViewModel(groupViewModel, singlePatternsOfGroup,
        patternCollectionViewModel.PatternCollection.IsWorkingWithGroups);
      groupSelectionList.Add(groupSelection);
    }

    return groupSelectionList;
  }

  /// <summary>
  /// Clears all three global status flags on every wrapper, sub-rows included.
  /// </summary>
  protected override void ResetGlobalStatus()
  {
    foreach (var item in InternalItems)
    {
      item.SetIsInGlobalStatus(false);
      item.SetIsInGlobalFrontStatus(false);
      item.SetIsInGlobalRearStatus(false);
    }
  }

  /// <summary>
  /// Front and rear are compared separately, so one row can be marked as both when the same item is
  /// front and rear content.
  /// </summary>
  protected override void UpdateGlobalStatus(TDataTableItem globalStatusContentFront, TDataTableItem globalStatusContentRear)
  {
    foreach (var item in InternalItems)
    {
      var isInGlobalStatusFront = item.ItemViewModel.DataItem.Equals(globalStatusContentFront);
      var isInGlobalStatusRear = item.ItemViewModel.DataItem.Equals(globalStatusContentRear);

      item.SetIsInGlobalFrontStatus(isInGlobalStatusFront);
      item.SetIsInGlobalRearStatus(isInGlobalStatusRear);
    }
  }

  protected override void UpdateGlobalStatusFront(TDataTableItem globalStatusContentFront)
  {
    foreach (var item in InternalItems)
    {
      var isInGlobalStatusFront = item.ItemViewModel.DataItem.Equals(globalStatusContentFront);

      item.SetIsInGlobalFrontStatus(isInGlobalStatusFront);
    }
  }

  protected override void UpdateGlobalStatusRear(TDataTableItem globalStatusContentRear)
  {
    foreach (var item in InternalItems)
    {
      var isInGlobalStatusRear = item.ItemViewModel.DataItem.Equals(globalStatusContentRear);

      item.SetIsInGlobalRearStatus(isInGlobalStatusRear);
    }
  }

  /// <summary>
  /// Wrappers without a data item are skipped and keep their current flag; every other wrapper is
  /// set by equality with the given content.
  /// </summary>
  protected override void UpdateGlobalStatus(TDataTableItem globalStatusContentFront)
  {
    foreach (var item in InternalItems)
    {
      if (item.ItemViewModel.DataItem != null)
      {
        var isInGlobalStatus = item.ItemViewModel.DataItem.Equals(globalStatusContentFront);
        item.SetIsInGlobalStatus(isInGlobalStatus);
      }
    }
  }

  /// <summary>
  /// Each wrapper is compared with every listed item. Example: with 50 rows and 3 items this makes
  /// up to 150 Equals calls.
  /// </summary>
  protected override void UpdateGlobalStatus(IList<TDataTableItem> itemsInGlobalStatus)
  {
    foreach (var wrapperItem in InternalItems)
    {
      var isInGlobalStatus = itemsInGlobalStatus.Any(itm => wrapperItem.ItemViewModel.DataItem.Equals(itm));
      wrapperItem.SetIsInGlobalStatus(isInGlobalStatus);
    }
  }

  #region DataGridColumnConfiguration

  /// <summary>
  /// The combined global status column. It is shown and enabled only on main rows; the fallback
  /// keeps it disabled when the binding gives no value. Its header cannot be sorted, resized or
  /// hidden from the header menu.
  /// </summary>
  protected ColumnPropertyWrapper CreateColumnIsInGlobalStatus(Enum columnEnum)
  {
    return new CheckBoxColumnPropertyWrapper(columnEnum)
    {
      Binding = Property.NameOf(() => DummyItem.IsInGlobalStatus),
      IconResource = "GsAttributeBoth16",
      CellProperties =
      {
        IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
        IsEnabledBindingPathFallBackValue = false,
        IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
      },
      ColumnProperties =
      {
        IsAvailableInHeaderContextMenu = false,
        CanUserResize = false,
        CanUserSort = false,
        HeaderIconResource = "GsAttributeBoth16",
        TranslationToolTipKey = "GlobalStateFrontRearTooltipTables"
      }
    };
  }

  /// <summary>
  /// Expander column. The extra bindings let each cell know whether its row has sub-rows and
  /// whether they are shown now.
  /// </summary>
  protected ShowSubItemsColumnPropertyWrapper CreateColumnIsShownSubItems(Enum columnEnum)
  {
    return new ShowSubItemsColumnPropertyWrapper(columnEnum)
    {
      Binding = Property.NameOf(() => DummyItem.IsShownSubItems),
      IsShownSubItemsBinding = new Binding(Property.NameOf(() => DummyItem.IsShownSubItems)),
      HasShowAbleSubItemsBinding = new Binding(Property.NameOf(() => DummyItem.HasShowAbleSubItems)),
      ColumnProperties =
      {
        IsAvailableInHeaderContextMenu = false,
        CanUserResize = false,
        CanUserSort = false,
        TranslationToolTipKey = "TableBaseControlViewModel_ShowHideRegionColumn_ToolTip",
        HeaderIconResource = "IsShownSubItems16"
      }
    };
  }

  /// <summary>
  /// Sorting this column orders the rows by the item's IsUsed value, not by colour. Copy and paste
  /// use the hex colour text. The button runs the row's ChangeColorCommand and appears only on main
  /// rows.
  /// </summary>
  protected ButtonColumnPropertyWrapper CreateColumnColorPicker(Enum columnEnum)
  {
    var filterCondition = Property.NameOf(() => ((ITableItemRefBaseViewModel)DummyItem.ItemViewModel).IsUsed);
    return new ButtonColumnPropertyWrapper(columnEnum)
    {
      Binding = string.Empty,
      CommandParameterPath = string.Empty,
      CommandPath = Property.NameOf(() => DummyItem.ChangeColorCommand),
      ButtonTemplate = DataGridCellDataTemplateResource.ColorPickerParameterDataTemplate,
      CanBeNull = false,
      CellProperties =
      {
        IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
        IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
        ToolTipBindingPath = Property.NameOf(() => DummyItem.ColorToolTip)
      },
      ColumnProperties =
      {
        IsAvailableInHeaderContextMenu = false,
        CanUserResize = false,
        TranslationToolTipKey = "ColorTooltipTables",
        Width = new DataGridLength(34),
        SortMemberPath = filterCondition,
        CopyPasteBindingPath = Property.NameOf(() => DummyItem.ColorInHex)
      }
    };
  }

  /// <summary>
  /// The binding path comes from the caller, so each table chooses which property the template
  /// reads.
  /// </summary>
  protected CustomTemplateColumnPropertyWrapper CreateColumnIsFirmware(Enum columnEnum, string bindingPath)
  {
    return new CustomTemplateColumnPropertyWrapper(columnEnum)
    {
      Binding = bindingPath,
      CustomDataTemplate = DataGridCellDataTemplateResource.TableTemplateVisibilityDataTemplate,
      ColumnProperties =
      {
        CanUserResize = false,
        CanUserSort = true,
        HeaderIconResource = "FirmwareKe16",
        TranslationToolTipKey = "TemplateCol_Tooltip"
      }
    };
  }

  /// <summary>
  /// Editable on main rows only; other rows show the value but have the cell disabled.
  /// </summary>
  protected CheckBoxColumnPropertyWrapper CreateColumnIsInSetup(Enum columnEnum)
  {
    var filterCondition = Property.NameOf(() => ((ITableItemRefParameterBaseViewModel)DummyItem.ItemViewModel).IsInSetup);
    return new CheckBoxColumnPropertyWrapper(columnEnum)
    {
      Binding = filterCondition,
      CellProperties = { CanUserEdit = true, IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsMainItem) },
      ColumnProperties =
      {
        CanUserResize = false,
        CanUserSort = true,
        HeaderIconResource = "InSetup16",
        TranslationToolTipKey = "SColTooltipTables"
      }
    };
  }

  /// <summary>
  /// Read-only display of the wrapper's IsSelected flag. LocalizedName is used in place of a
  /// translation key.
  /// </summary>
  protected CheckBoxColumnPropertyWrapper CreateColumnIsSelected(Enum columnEnum)
  {
    return new CheckBoxColumnPropertyWrapper(columnEnum)
    {
      Binding = Property.NameOf(() => DummyItem.IsSelected),
      CellProperties =
      {
        CanUserEdit = false,
      },
      ColumnProperties =
      {
        CanUserResize = false,
        IsVisible = true,
        CanUserSort = true,
        LocalizedName = "IsSelected"
      }
    };
  }

  /// <summary>
  /// Same read-only display as above, but for IsSelectedInternal.
  /// </summary>
  protected CheckBoxColumnPropertyWrapper CreateColumnIsSelectedInternal(Enum columnEnum)
  {
    return new CheckBoxColumnPropertyWrapper(columnEnum)
    {
      Binding = Property.NameOf(() => DummyItem.IsSelectedInternal),
      CellProperties =
      {
        CanUserEdit = false,
      },
      ColumnProperties =
      {
        CanUserResize = false,
        IsVisible = true,
        CanUserSort = true,
        LocalizedName = "IsSelectedInternal"
      }
    };
  }

  /// <summary>
  /// Editable on main rows only; the header and tooltip use translation keys.
  /// </summary>
  protected CheckBoxColumnPropertyWrapper CreateColumnIsOverwritable(Enum columnEnum)
  {
    var filterCondition = Property.NameOf(() => ((ITableItemRefParameterBaseViewModel)DummyItem.ItemViewModel).IsOverwritable);
    return new CheckBoxColumnPropertyWrapper(columnEnum)
    {
      Binding = filterCondition,
      CellProperties = { CanUserEdit = true, IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsMainItem) },
      ColumnProperties =
      {
        CanUserResize = false,
        CanUserSort = true,
        TranslationKey = "OColHeaderTables",
        TranslationToolTipKey = "OColTooltipTables"
      }
    };
  }

  /// <summary>
  /// Same pattern as the other editable check columns, bound to the favourite flag.
  /// </summary>
  protected CheckBoxColumnPropertyWrapper CreateColumnIsFavorite(Enum columnEnum)
  {
    var filterCondition = Property.NameOf(() => ((ITableItemRefParameterBaseViewModel)DummyItem.ItemViewModel).IsFavorite);
    return new CheckBoxColumnPropertyWrapper(columnEnum)
    {
      Binding = filterCondition,
      CellProperties = { CanUserEdit = true, IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsMainItem) },
      ColumnProperties =
      {
        CanUserResize = false,
        CanUserSort = true,
        TranslationKey = "FColHeaderTables",
        TranslationToolTipKey = "FColTooltipTables"
      }
    };
  }

  /// <summary>
  /// Same pattern, bound to the from-template flag.
  /// </summary>
  protected CheckBoxColumnPropertyWrapper CreateColumnIsFromTemplate(Enum columnEnum)
  {
    var filterCondition = Property.NameOf(() => ((ITableItemRefParameterBaseViewModel)DummyItem.ItemViewModel).IsFromTemplate);
    return new CheckBoxColumnPropertyWrapper(columnEnum)
    {
      Binding = filterCondition,
      CellProperties = { CanUserEdit = true, IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsMainItem) },
      ColumnProperties =
      {
        CanUserResize = false,
        CanUserSort = true,
        TranslationKey = "UserTemplateColHeaderTemplate",
        TranslationToolTipKey = "UserTemplateColHeaderTemplateTooltip"
      }
    };
  }

  /// <summary>
  /// Bound to the description of the row's current node, so sub-rows show their own node's text.
  /// </summary>
  protected TextColumnPropertyWrapper CreateColumnDescription(Enum columnEnum)
  {
    var filterCondition = Property.NameOf(() => ((ITableItemNodeBaseViewModel)DummyItem.CurrentNodeViewModel).Description);
    return new TextColumnPropertyWrapper(columnEnum)
    {
      Binding = filterCondition,
      ColumnProperties =
      {
        TranslationKey = "DescriptionHeaderTables",
        TranslationToolTipKey = "DescriptionTooltipTables"
      }
    };
  }

  /// <summary>
  /// Main rows can edit the name, and the cell is checked against the item's MatchingNameValidation
  /// value.
  /// </summary>
  protected TextColumnPropertyWrapper CreateColumnMatchingName(Enum columnEnum)
  {
    var filterCondition = Property.NameOf(() => ((ITableItemRefParameterBaseViewModel)DummyItem.ItemViewModel).MatchingName);
    var validationCondition = Property.NameOf(() => ((ITableItemRefParameterBaseViewModel)DummyItem.ItemViewModel).MatchingNameValidation);

    return new TextColumnPropertyWrapper(columnEnum)
    {
      Binding = filterCondition,
      ValidationBindingPath = validationCondition,
      CellProperties = { CanUserEdit = true, IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsMainItem) },
      ColumnProperties =
      {
        TranslationKey = "LocalizerNameHeaderTables",
        TranslationToolTipKey = "LocalizerNameTooltipTables"
      }
    };
  }

  /// <summary>
  /// Shown only on single-pattern rows and sorted by SinglePatternName; the cell itself cannot be
  /// edited.
  /// </summary>
  protected CustomTemplateColumnPropertyWrapper CreateColumnSinglePattern(Enum columnEnum)
  {
    return new CustomTemplateColumnPropertyWrapper(columnEnum)
    {
      CustomDataTemplate = DataGridCellDataTemplateResource.DesignRegionDataTemplate,

      CellProperties =
      {
        IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsSinglePatternItem),
        ToolTipDataTemplate = DataGridCellDataTemplateResource.DesignRegionToolTipTemplate,
        CanUserEdit = false,
      },
      ColumnProperties =
      {
        IsAvailableInHeaderContextMenu = false,
        TranslationKey = "TableBaseControlViewModel_SinglePatternColumn",
        TranslationToolTipKey = "TableBaseControlViewModel_RegionColumn_ToolTip",
        SortMemberPath = Property.NameOf(() => DummyItem.SinglePatternName),
      }
    };
  }

  /// <summary>
  /// Clears the sort arrow on each column of the current grid. Does nothing when no grid is
  /// attached.
  /// </summary>
  protected virtual void OnResetSortCommandExecute()
  {
    var dataGrid = CurrentDataGrid;
    if (dataGrid == null)
    {
      return;
    }

    dataGrid.Columns.ForEach(itm => { itm.SortDirection = null; });
  }

  /// <summary>
  /// Empty by default. It is called after each filter change and after each change to
  /// InternalItems, so derived tables can show or hide columns there.
  /// </summary>
  protected virtual void UpdateColumnVisibility()
  {
  }

  /// <summary>
  /// Rear-only counterpart of the combined global status column, with the same main-row rules.
  /// </summary>
  protected CheckBoxColumnPropertyWrapper CreateColumnIsInGlobalStatusRear(Enum columnEnum)
  {
    return new CheckBoxColumnPropertyWrapper(columnEnum)
    {
      Binding = Property.NameOf(() => DummyItem.IsInGlobalStatusRear),
      IconResource = "GsAttributeRear16",
      CellProperties =
      {
        IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
        IsEnabledBindingPathFallBackValue = false,
        IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
      },
      ColumnProperties =
      {
        IsAvailableInHeaderContextMenu = false,
        CanUserResize = false,
        CanUserSort = false,
        HeaderIconResource = "GsAttributeRear16",
        TranslationToolTipKey = "GlobalStateRearTooltipTables"
      }
    };
  }

  /// <summary>
  /// The key column accepts whole numbers from 1 to 65535, that is the ushort range without 0. It
  /// is editable and sortable only in the template editor and sorts by KeyAsUshort, so keys come in
  /// numeric order. IsKeyColumnShown is read once, when the column is created.
  /// </summary>
  protected NumberColumnPropertyWrapper CreateColumnKey(Enum columnEnum)
  {
    var filterConditionKey = Property.NameOf(() => ((ITableItemRefBaseViewModel)DummyItem.ItemViewModel).Key);
    var filterConditionKeyAsUshort =
      Property.NameOf(() => ((ITableItemRefBaseViewModel)DummyItem.ItemViewModel).KeyAsUshort);

    return new NumberColumnPropertyWrapper(columnEnum)
    {
      Binding = filterConditionKey,
      MinValue = 1,
      DecimalPlaces = 0,
      StepSize = 1,
      MaxValue = 65535,
      CanBeNull = false,
      CellProperties =
      {
        CanUserEdit = TableBaseControlViewModel.IsTemplateEditor,
        HorizontalAlignment = HorizontalAlignment.Right,
        IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
      },
      ColumnProperties =
      {
        IsAvailableInHeaderContextMenu = false,
        IsVisible = IsKeyColumnShown,
        LocalizedName = "KEY",
        TranslationToolTipKey = "Key",
        CanUserSort = TableBaseControlViewModel.IsTemplateEditor,
        SortMemberPath = filterConditionKeyAsUshort
      }
    };
  }

  /// <summary>
  /// Front-only counterpart of the combined global status column, with the same main-row rules.
  /// </summary>
  protected CheckBoxColumnPropertyWrapper CreateColumnIsInGlobalStatusFront(Enum columnEnum)
  {
    return new CheckBoxColumnPropertyWrapper(columnEnum)
    {
      Binding = Property.NameOf(() => DummyItem.IsInGlobalStatusFront),
      IconResource = "GsAttributeFront16",
      CellProperties =
      {
        IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
        IsEnabledBindingPathFallBackValue = false,
        IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
      },
      ColumnProperties =
      {
        IsAvailableInHeaderContextMenu = false,
        CanUserResize = false,
        CanUserSort = false,
        HeaderIconResource = "GsAttributeFront16",
        TranslationToolTipKey = "GlobalStateFrontTooltipTables"
      }
    };
  }

  /// <summary>
  /// Each row's upper limit comes from its own MaxSortIndex, and the lower limit is 1. The header
  /// cannot be sorted, because the order is set through the sort index itself.
  /// </summary>
  protected NumberColumnPropertyWrapper CreateColumnSortIndexColumn(Enum columnEnum)
  {
    return new NumberColumnPropertyWrapper(columnEnum)
    {
      Binding = Property.NameOf(() => DummyItem.SortIndex),
      DecimalPlaces = 0,
      CanBeNull = false,
      MaxValueBindingPath = Property.NameOf(() => DummyItem.MaxSortIndex),
      MinValue = 1,
      StepSize = 1,
      CellProperties =
      {
        HorizontalAlignment = HorizontalAlignment.Right
      },
      ColumnProperties =
      {
        IsAvailableInHeaderContextMenu = false,
        TranslationKey = "Table_SortIndex_Column",
        TranslationToolTipKey = "TableBaseControlViewModel_SortIndexColumn_ToolTip",
        CanUserSort = false
      }
    };
  }

  #endregion
}
