/*
 * Keeps a sorted list of placeholder color entries in step with the project's color table and
 * links the user's choice to the global drawing attributes. The constructor subscribes to the
 * table and replays its current contents as an Add, so OnItemAdded wraps each placeholder color in
 * a ColorElementItem. Choosing an entry toggles the drawing attribute when synchronization is on
 * and raises ColorSelected. A later Color change in the global status comes back through
 * OnGlobalStateChange and updates IsSelected. Cleanup must be called to release the elements and
 * the table subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.ColorSelection.ColorSelectionParts.Placeholder
{
  public class PlaceholderColorControlViewModel : ColorBaseViewModel
  {
    #region Fields

    /// <summary>
    /// Stores ColorSelected handlers; OnColorSelected raises them with this instance as sender.
    /// </summary>
    private readonly UiWeakEvent colorSelectedWeakEvent = new UiWeakEvent("ColorSelected");
    /// <summary>
    /// Starts false, so the constructor's assignment subscribes to the global status only when true
    /// is passed in.
    /// </summary>
    private bool isWithGlobalStatusSynchronized;

    #endregion

    #region Constructors

    public PlaceholderColorControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel,
      bool isWithGlobalStatusSynchronized, DrawingAttributeKind drawingAttributeKindInGlobalStatus)
    {
      // Must be set before IsWithGlobalStatusSynchronized, because that setter subscribes to
      // GlobalStatus.DrawingAttributes.
      GlobalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
      IsWithGlobalStatusSynchronized = isWithGlobalStatusSynchronized;
      DrawingAttributeKindInGlobalStatus = drawingAttributeKindInGlobalStatus;
      Items = new ObservableCollection<ColorElementItem>();
      PatternProjectDataViewModel = patternProjectDataViewModel;
      TableColorViewModel = patternProjectDataViewModel.TableColorViewModel;
      // Listen for later table changes first, then replay the current table items as one Add with
      // a null sender, so existing placeholder colors appear in Items right away.
      TableColorViewModel.Items.AddCollectionChanged(OnColorViewModelItemsChanged);
      OnColorViewModelItemsChanged(null,
        new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableColorViewModel.Items));
      SelectColorCommand = new ActionCommand<ColorElementItem>(OnSelectColorCommandExecute);
      ChangeColorCommand = new ActionCommand<ITableItemColorViewModel>(OnChangeColorCommandExecute);

      // The view sorts Items ascending by MainItem; the null dummy only gives the lambda a typed
      // variable from which that property name is taken.
      ItemsView = new ListCollectionView(Items);
      ColorElementItem dummyItem = null;
      ItemsView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.MainItem),
        ListSortDirection.Ascending));
    }

    #endregion

    #region Public Properties

    public DrawingAttributeKind DrawingAttributeKindInGlobalStatus { get; }

    public IGlobalStatus GlobalStatus { get; }

    public bool IsWithGlobalStatusSynchronized
    {
      get
      {
        return isWithGlobalStatusSynchronized;
      }
      set
      {
        // Only a real change touches the event, so assigning true twice never adds the handler
        // twice, and assigning false when already false never removes it.
        if (IsWithGlobalStatusSynchronized != value)
        {
          isWithGlobalStatusSynchronized = value;
          if (IsWithGlobalStatusSynchronized)
          {
            GlobalStatus.DrawingAttributes.Changed += OnGlobalStateChange;
          }
          else
          {
            GlobalStatus.DrawingAttributes.Changed -= OnGlobalStateChange;
          }
        }
      }
    }

    public ObservableCollection<ColorElementItem> Items { get; }
    public ListCollectionView ItemsView { get; }

    public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }
    public ITableColorViewModel TableColorViewModel { get; }

    #endregion

    #region Public Methods and Operators

    /// <summary>
    /// Cleans and removes every element, then detaches from the color table's collection events.
    /// </summary>
    public void Cleanup()
    {
      Items.ForEach(itm => itm.Cleanup());
      Items.Clear();
      var colorViewModel = TableColorViewModel;
      colorViewModel?.Items.RemoveCollectionChanged(OnColorViewModelItemsChanged);
    }

    #endregion

    #region Public Events

    public event EventHandler<ColorElementItem> ColorSelected
    {
      add
      {
        colorSelectedWeakEvent.Add(value);
      }
      remove
      {
        colorSelectedWeakEvent.Remove(value);
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Matches only top-level elements by Key.Key; sub items are not searched.
    /// </summary>
    private static ColorElementItem GetColorItem(IEnumerable<ColorElementItem> collection, Key16 key)
    {
      return collection.FirstOrDefault(item => item.Key.Key == key.Key);
    }

    private static ColorElementItem GetSelectedColorItem(IEnumerable<ColorElementItem> colorElementItems)
    {
      return colorElementItems.FirstOrDefault(item => item.IsSelected);
    }

    /// <summary>
    /// True when the key belongs to a top-level element or to any of its sub items. Example: a key
    /// found only among sub items passes here, yet GetColorItem finds no top-level match, so
    /// SelectColorItem ends with every element unselected.
    /// </summary>
    private static bool IsItemInList(IEnumerable<ColorElementItem> list, Key16 key)
    {
      return list.Any(item => item.Key.Key == key.Key || item.SubItems.Any(itm => itm.Key.Key == key.Key));
    }

    /// <summary>
    /// Opens the color dialog modally on the main window, preset to the item's current color; a
    /// null item skips the dialog, but the dialog is still cleaned up.
    /// </summary>
    private static void OnChangeColorCommandExecute(ITableItemColorViewModel colorItem)
    {
      var colorSelectionDialog = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();
      if (colorItem != null)
      {
        colorSelectionDialog.SelectedColor = colorItem.ItemColor.Color;
        colorSelectionDialog.DoModal(System.Windows.Application.Current.MainWindow, true);
        if (colorSelectionDialog.ExitState == UI.BasicControls.Enums.DialogExitState.OK)
        {
          var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
          var oldDataContract = transactionManager.ActiveDataContract;
          // The change is recorded against the color table: its DataTable becomes the active data
          // contract for the ChangeColor transaction, and the previous contract is put back
          // afterwards.
          transactionManager.ActiveDataContract = colorItem.TableColorViewModel.DataTable;
          using (new TransactionUnit(TransactionId.ChangeColor, true))
          {
            colorItem.ItemColor = new DataColor(colorSelectionDialog.SelectedColor);
          }
          transactionManager.ActiveDataContract = oldDataContract;
        }
      }
      colorSelectionDialog.Cleanup();
    }

    private void OnColorSelected(ColorElementItem e)
    {
      colorSelectedWeakEvent.FireEvent(this, e);
    }

    private void OnColorViewModelItemsChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
    {
      // Only Add and Remove are handled; Replace, Move and Reset leave Items unchanged.
      switch (eventArgs.Action)
      {
        case NotifyCollectionChangedAction.Add:
          if (eventArgs.NewItems != null)
          {
            foreach (var newItem in eventArgs.NewItems.OfType<ITableItemColorViewModel>())
            {
              OnItemAdded(newItem);
            }
          }
          break;
        case NotifyCollectionChangedAction.Remove:
          if (eventArgs.OldItems != null)
          {
            foreach (var itemToRemove in eventArgs.OldItems.OfType<ITableItemColorViewModel>())
            {
              OnItemRemoved(itemToRemove);
            }
          }
          break;
      }
    }

    private void OnGlobalStateChange(object sender, EventArgs<DrawingAttributeKind> e)
    {
      const DrawingAttributeKind drawColorDrawingAttributeKind = DrawingAttributeKind.Color;

      // Reacts only to changes of the Color attribute; other kinds leave the selection as it is.
      if (e.Argument == drawColorDrawingAttributeKind)
      {
        // A missing value leaves value null, so the cast yields null and the selected element is
        // cleared.
        GlobalStatus.DrawingAttributes.TryGetValue(drawColorDrawingAttributeKind, out var value);
        var colorRefItem = value as ITableItemRefColor;
        if (colorRefItem == null || !IsItemInList(Items, colorRefItem.Key))
        {
          UnSelectColorItems(Items);
          return;
        }
        SelectColorItem(Items, colorRefItem.Key);
      }
    }

    private void OnItemAdded(ITableItemColorViewModel newItem)
    {
      // Only placeholder-type keys become elements; other table colors are ignored.
      if (newItem.Key.GetTableColorType() == TableColorTypes.PlaceHolderColor)
      {
        Items.Add(new ColorElementItem(this, newItem));
      }
    }

    private void OnItemRemoved(ITableItemColorViewModel colorItemToRemove)
    {
      // Matches by Key.Equals and removes at most one element, cleaning it up before removal.
      var elementItem = Items.FirstOrDefault(itm => itm.Key.Equals(colorItemToRemove.Key));
      if (elementItem != null)
      {
        elementItem.Cleanup();
        Items.Remove(elementItem);
      }
    }

    private void OnSelectColorCommandExecute(ColorElementItem color)
    {
      // Selection goes by the element's ActiveItem key; the event is raised with the element even
      // when synchronization is off or the key is not a placeholder.
      SelectColor(color.ActiveItem.Key);
      OnColorSelected(color);
    }

    private void SelectColor(Key16 key)
    {
      if (key.GetTableColorType() == TableColorTypes.PlaceHolderColor)
      {
        // With synchronization on, Toggle receives the table item's DataItem, while a key no
        // longer in the table removes the attribute instead; with synchronization off nothing
        // changes here.
        var colorViewModel = TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(key));
        if (colorViewModel != null)
        {
          if (IsWithGlobalStatusSynchronized)
          {
            GlobalStatus.DrawingAttributes.Toggle(DrawingAttributeKindInGlobalStatus, colorViewModel.DataItem);
          }
        }
        else
        {
          if (IsWithGlobalStatusSynchronized)
          {
            GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKindInGlobalStatus);
          }
        }
      }
    }

    private void SelectColorItem(IEnumerable<ColorElementItem> colorElementItems, Key16 key)
    {
      // Materialize once so the two passes below do not enumerate the source twice.
      var items = colorElementItems as IList<ColorElementItem> ?? colorElementItems.ToList();
      // Clear every current selection first, so at most one element ends up selected.
      foreach (var colorItem in items.Where(itm => itm.IsSelected))
      {
        colorItem.IsSelected = false;
      }

      var selectedColorItem = GetColorItem(items, key);
      if (selectedColorItem != null)
      {
        selectedColorItem.IsSelected = true;
      }
    }

    private void UnSelectColorItems(IEnumerable<ColorElementItem> colorElementItems)
    {
      // Only the first selected element and its sub items are cleared.
      var selectedColorItem = GetSelectedColorItem(colorElementItems);
      if (selectedColorItem != null)
      {
        selectedColorItem.IsSelected = false;
        selectedColorItem.UnSelectSubItems();
      }
    }

    #endregion
  }
}
