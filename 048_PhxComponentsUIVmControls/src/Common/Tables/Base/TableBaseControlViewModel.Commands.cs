using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Helpers.DragDrop;
using Phx.Components.UI.Dialogs.Common.UsedInformation;
using Phx.Components.UI.Dialogs.Common.UsedInformation.Helper;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.VmControls.Common.Tables.Base;

// The command handlers of the table base with single-pattern rows that its constructor wires and
// that no file of the first commit holds: the table's items and the rows, copy, paste as new item,
// remove, moving a row, the usages dialog and the sub rows of single patterns. They follow the
// same handlers of the table base without single-pattern rows (TableBaseControlViewModel.4.cs);
// a main row carries its item, a single-pattern row one node of it.
public abstract partial class TableBaseControlViewModel<TDataTable, TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel, TWrapperItem>
{
  /// <summary>
  /// Keeps the rows in step with the table: a new item gets its main row and a row for each node of
  /// a single pattern it already holds; a removed item takes its rows along.
  /// </summary>
  internal void OnTableBaseItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
  {
    switch (e.Action)
    {
      case NotifyCollectionChangedAction.Add when e.NewItems != null:
        foreach (var newItemViewModel in e.NewItems.OfType<TItemViewModel>())
        {
          var mainWrapper = OnItemAdded(newItemViewModel, newItemViewModel.MainNodeViewModel);
          InternalItems.Add(mainWrapper);

          var singlePatternNodes = newItemViewModel.NodeCollection
            .Where(node => !Equals(node, newItemViewModel.MainNodeViewModel))
            .ToList();
          if (singlePatternNodes.Count > 0)
          {
            CreateAndAddSinglePatternItems(mainWrapper, singlePatternNodes);
          }
        }

        break;

      case NotifyCollectionChangedAction.Remove when e.OldItems != null:
        OnItemsRemoved(e.OldItems.OfType<TItemViewModel>().ToList());
        break;
    }
  }

  /// <summary>
  /// Puts the items of the selected rows on the clipboard, main items as they are, single-pattern
  /// rows with the key of their single pattern (OnCopyCommandCanExecute allows one kind only).
  /// </summary>
  private void OnCopyCommandExecute(IList parameter)
  {
    var itemsToCopy = parameter.OfType<TWrapperItem>().ToList();
    var copyPasteFormat = new CopyPasteFormat<TDataTableItem>(itemsToCopy.First().Type);
    copyPasteFormat.Items = itemsToCopy.Select(itm => itm.ItemViewModel.DataItem).ToList();
    if (copyPasteFormat.WrapperType == WrapperType.SinglePatternItem)
    {
      copyPasteFormat.CurrentSinglePatternNode = itemsToCopy.Select(itm => (ushort)itm.CurrentNodeViewModel.SinglePatternKey).ToList();
    }

    var xml = copyPasteFormat.Save();
    // The clipboard may be held by another process; the copy is then dropped.
    try
    {
      Clipboard.SetData(GetCopyPasteFormat(copyPasteFormat.WrapperType), xml.ToString());
    }
    catch
    {
    }
  }

  /// <summary>
  /// Adds a copy of each main item on the clipboard as a new item, all in one undo step, and
  /// selects the new rows.
  /// </summary>
  private void OnPasteAsNewItemCommandExecute()
  {
    var format = GetCopyPasteFormat(WrapperType.MainItem);
    if (!Clipboard.ContainsData(format))
    {
      return;
    }

    var copyPasteFormat = new CopyPasteFormat<TDataTableItem>(WrapperType.MainItem);
    var data = YElement.Parse((string)Clipboard.GetData(format));
    if (copyPasteFormat.Load(data, TableBaseViewModel.DataTable))
    {
      using (new TransactionUnit(TransactionId.PasteToTable))
      {
        foreach (var clipboardItem in copyPasteFormat.Items)
        {
          var newItem = TableBaseViewModel.CreateItem();
          clipboardItem.CopyTo(newItem);
          var newItemViewModel = TableBaseViewModel.AddItem(newItem);
          if (newItemViewModel != null)
          {
            SelectAndScrollToItem(InternalItems.FirstOrDefault(itm => itm.IsMainItem && itm.ItemViewModel.Equals(newItemViewModel)));
          }
        }
      }
    }
  }

  /// <summary>
  /// Removes the items of the selected main rows that the table lets go and the single-pattern
  /// nodes of the selected single-pattern rows, in one undo step.
  /// </summary>
  private void OnRemoveItemCommandExecute(IList parameter)
  {
    if (parameter == null)
    {
      return;
    }

    var itemsToRemove = parameter.OfType<TWrapperItem>().ToList();
    using (new TransactionUnit(TransactionId.DeleteTableItems))
    {
      // A row of a single pattern whose item is already gone from the table (its rows go with it)
      // leaves the item as it is.
      foreach (var wrapper in itemsToRemove.Where(itm => itm.IsSinglePatternItem && itm.CurrentNodeViewModel != null &&
                                                         TableBaseViewModel.Items.Contains(itm.ItemViewModel)))
      {
        wrapper.ItemViewModel.DataItem.RemoveNode(wrapper.CurrentNodeViewModel.SinglePatternKey);
      }

      foreach (var wrapper in itemsToRemove.Where(itm => itm.IsMainItem && TableBaseViewModel.CanRemoveItem(itm.ItemViewModel)))
      {
        TableBaseViewModel.RemoveItem(wrapper.ItemViewModel);
      }
    }
  }

  /// <summary>
  /// Moves the dragged row to the place of the row it is dropped on and numbers the rows to sort
  /// 1, 2, 3, ... again.
  /// </summary>
  private void OnDragDropRowCommandExecute(DropParameter item)
  {
    if (item.SourceItem is not TWrapperItem sourceViewModel || item.TargetItem is not TWrapperItem targetViewModel)
    {
      return;
    }

    using (new TransactionUnit(TransactionId.Undefined_ItemWillBeMoved))
    {
      var rows = GetItemsForSorting().OrderBy(itm => itm.ItemViewModel.SortIndex).ToList();
      rows.Remove(sourceViewModel);
      // The sort index is 1-based; the place is kept within the list.
      var index = Math.Max(0, Math.Min(targetViewModel.ItemViewModel.SortIndex - 1, rows.Count));
      rows.Insert(index, sourceViewModel);

      for (var i = 0; i < rows.Count; i++)
      {
        rows[i].ItemViewModel.SortIndex = (ushort)(i + 1);
      }
    }
  }

  /// <summary>
  /// Shows where the items of the selected rows are used, one entry per row.
  /// </summary>
  private void OnShowUsagesCommandExecute(IList parameter)
  {
    var dictionary = new Dictionary<UsedInformationDialogHelper, IEnumerable<IRepositoryBindingBase>>();
    foreach (var item in parameter.OfType<TWrapperItem>().Where(itm => itm.ItemViewModel != null))
    {
      var key = new UsedInformationDialogHelper
      {
        IndicatorColor = item.Color,
        IndicatorText = item.ItemViewModel.ParentViewModel.DisplayName,
        IconResource = item.ItemViewModel.ParentViewModel.IconResource
      };
      dictionary.Add(key, PatternProjectDataViewModel.StatusViewModel.UsedInformationViewModel.GetUsedReferences(item.ItemViewModel).ToList());
    }

    if (dictionary.Any())
    {
      var dialog = DependencyInjectionFactory.GetInstance<IUsedInformationDialog>();
      dialog.Init(dictionary);
      dialog.DoModal(Application.Current.MainWindow);
    }
  }

  /// <summary>
  /// A single pattern can be given to the selected main rows whose item has no node of it yet.
  /// </summary>
  private bool OnCreateSinglePatternSubItemCommandCanExecute(CreateSinglePatternValue value)
  {
    return value?.SinglePatternDataViewModel != null && value.Items != null &&
           GetMainItemsWithoutNode(value.Items, value.SinglePatternDataViewModel).Any();
  }

  private void OnCreateSinglePatternSubItemCommandExecute(CreateSinglePatternValue value)
  {
    CreateSinglePatternNodes(value.Items, value.SinglePatternDataViewModel);
  }

  /// <summary>
  /// The current single pattern can be given to the selected main rows whose item has no node of
  /// it yet.
  /// </summary>
  private bool OnCreateCurrentSinglePatternSubItemCommandCanExecute(IList parameter)
  {
    var currentSinglePattern = PatternProjectDataViewModel.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel;
    return parameter != null && currentSinglePattern != null &&
           GetMainItemsWithoutNode(parameter, currentSinglePattern).Any();
  }

  private void OnCreateCurrentSinglePatternSubItemCommandExecute(IList parameter)
  {
    CreateSinglePatternNodes(parameter, PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel);
  }

  private static IEnumerable<TWrapperItem> GetMainItemsWithoutNode(IList items, ISinglePatternDataViewModel singlePatternDataViewModel)
  {
    return items.OfType<TWrapperItem>()
      .Where(itm => itm.IsMainItem && itm.ItemViewModel != null &&
                    itm.ItemViewModel.DataItem.Nodes.All(node => node.SinglePatternKey != singlePatternDataViewModel.Key));
  }

  /// <summary>
  /// Adds a node of the single pattern to each such item, in one undo step; the main row adds the
  /// row of the new node when its item's nodes change.
  /// </summary>
  private void CreateSinglePatternNodes(IList items, ISinglePatternDataViewModel singlePatternDataViewModel)
  {
    var mainItems = GetMainItemsWithoutNode(items, singlePatternDataViewModel).ToList();
    using (new TransactionUnit(TransactionId.Undefined_pattern_was_modified))
    {
      foreach (var mainItem in mainItems)
      {
        var dataItem = mainItem.ItemViewModel.DataItem;
        dataItem.AddNode(dataItem.CreateNode(singlePatternDataViewModel.SinglePattern));
      }
    }
  }
}
