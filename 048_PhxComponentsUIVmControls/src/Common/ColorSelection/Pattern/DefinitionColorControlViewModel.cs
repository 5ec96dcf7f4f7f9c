/*
 * Keeps a sorted list of definition colors in step with the project's color table and lets the
 * user pick or recolor them. The constructor subscribes to the table's Items collection and
 * replays its current contents as one Add event. OnColorViewModelItemsChanged then wraps every
 * definition-color entry in a ColorElementItem, and later adds and removes go through the same
 * handler. Picking a color through SelectColorCommand writes it into the global drawing attributes
 * when synchronization is on and raises ColorSelected. ChangeColorCommand opens a color dialog and
 * stores the chosen color inside a transaction, and Cleanup releases the items and detaches from
 * the table's collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.ColorSelection.Pattern;

public class DefinitionColorControlViewModel : ColorBaseViewModel
{

    #region Fields

    /// <summary>
    /// Backing field for IsWithGlobalStatusSynchronized; it starts false, so construction
    /// subscribes to global status only when true is passed.
    /// </summary>
    private bool isWithGlobalStatusSynchronized;
    /// <summary>
    /// Holds ColorSelected subscribers; OnColorSelected fires it with this view model as sender.
    /// </summary>
    private readonly UiWeakEvent colorSelectedWeakEvent = new("ColorSelected");

    #endregion

    #region Constructors

    public DefinitionColorControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, bool isWithGlobalStatusSynchronized, DrawingAttributeKind drawingAttributeKindInGlobalStatus)
    {
        // GlobalStatus must be set before IsWithGlobalStatusSynchronized, because setting that
        // property to true subscribes to GlobalStatus.DrawingAttributes.Changed.
        GlobalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

        IsWithGlobalStatusSynchronized = isWithGlobalStatusSynchronized;
        DrawingAttributeKindInGlobalStatus = drawingAttributeKindInGlobalStatus;
        
        // Items has to exist before the replay below, since OnItemAdded adds to it.
        Items = new ObservableCollection<ColorElementItem>();

        PatternProjectDataViewModel = patternProjectDataViewModel;
        TableColorViewModel = patternProjectDataViewModel.TableColorViewModel;

        TableColorViewModel.Items.AddCollectionChanged(OnColorViewModelItemsChanged);

        // Replays the entries already in the table as an Add event so they enter Items; only
        // entries added afterwards arrive through the subscription above.
        OnColorViewModelItemsChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableColorViewModel.Items));

        SelectColorCommand = new ActionCommand<ColorElementItem>(OnSelectColorCommandExecute);
        ChangeColorCommand = new ActionCommand<ITableItemColorViewModel>(OnChangeColorCommandExecute);

        // The view sorts Items by MainItem ascending; the null local only gives the lambda a typed
        // variable from which the property name is taken.
        ItemsView = new ListCollectionView(Items);
        ColorElementItem dummyItem = null;
        ItemsView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.MainItem), ListSortDirection.Ascending));
    }

    #endregion

    #region Properties

    public DrawingAttributeKind DrawingAttributeKindInGlobalStatus { get; }
    public IGlobalStatus GlobalStatus { get; }

    public bool IsWithGlobalStatusSynchronized
    {
        get => isWithGlobalStatusSynchronized;
        set
        {
            // The guard keeps the handler from being attached twice, or detached when it was never
            // attached.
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

    #endregion Properties

    #region Methods

    /// <summary>
    /// Cleans up each item before clearing the list, then detaches from the table's collection so
    /// later table changes no longer reach this instance.
    /// </summary>
    public void Cleanup()
    {
        Items.ForEach(itm => itm.Cleanup());
        Items.Clear();

        TableColorViewModel?.Items.RemoveCollectionChanged(OnColorViewModelItemsChanged);
    }

    /// <summary>
    /// Matches on the raw Key value and looks at top-level items only, not their sub-items; returns
    /// null when nothing matches.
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
    /// Unlike GetColorItem, this also searches each item's SubItems, so a key that belongs only to
    /// a sub-item still counts as present.
    /// </summary>
    private static bool IsItemInList(IEnumerable<ColorElementItem> list, Key16 key)
    {
        return list.Any(item => item.Key.Key == key.Key || item.SubItems.Any(itm => itm.Key.Key == key.Key));
    }

    /// <summary>
    /// Opens the color dialog seeded with the item's current color. On Ok, the transaction
    /// manager's active data contract is pointed at the item's color table while the transaction
    /// sets the new color, and is then restored. A null item skips straight to the dialog's
    /// Cleanup.
    /// </summary>
    private static void OnChangeColorCommandExecute(ITableItemColorViewModel colorItem)
    {
        var colorSelectionDialog = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();
        if (colorItem != null)
        {
            colorSelectionDialog.SelectedColor = colorItem.ItemColor.Color;

            colorSelectionDialog.DoModal(Application.Current.MainWindow);

            if (colorSelectionDialog.ExitState == DialogExitState.Ok)
            {
                var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
                var tmpDataContract = transactionManager.ActiveDataContract;
                transactionManager.ActiveDataContract = colorItem.TableColorViewModel.DataTable;

                using (new TransactionUnit(TransactionId.Id016X0014, true))
                {
                    colorItem.ItemColor = new DataColor(colorSelectionDialog.SelectedColor);
                }

                transactionManager.ActiveDataContract = tmpDataContract;
            }
        }

        colorSelectionDialog.Cleanup();
    }

    private void OnColorSelected(ColorElementItem e)
    {
        colorSelectedWeakEvent.FireEvent(this, e);
    }

    /// <summary>
    /// Handles only Add and Remove; Replace, Move and Reset change nothing here. OfType skips
    /// entries that are not ITableItemColorViewModel.
    /// </summary>
    private void OnColorViewModelItemsChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
    {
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
                    foreach (var oldItem in eventArgs.OldItems.OfType<ITableItemColorViewModel>())
                    {
                        OnItemRemoved(oldItem);
                    }
                }
                break;
        }
    }

    private void OnGlobalStateChange(object sender, EventArgs<DrawingAttributeKind> e)
    {
        if (false /* e.Argument == DrawingAttributeKind.FabricItem_VariousUse_Color: other version, no such attribute kind here */)
        {
            GlobalStatus.DrawingAttributes.TryGetValue(e.Argument, out var associatedDataItem);

            if (associatedDataItem is ITableItemRefColor item && IsItemInList(Items, item.Key))
            {
                SelectColorItem(Items, item.Key);
            }
            else
            {
                UnSelectColorItems(Items);
            }
        }
    }

    /// <summary>
    /// Only keys of the DefinitionColor type are taken, and each becomes its own top-level
    /// ColorElementItem with no grouping into sub-items.
    /// </summary>
    private void OnItemAdded(ITableItemColorViewModel newItem)
    {
        if (newItem.Key.GetTableColorType() == TableColorTypes.DefinitionColor)
        {
            Items.Add(new ColorElementItem(this, newItem));
        }
    }

    private void OnItemRemoved(ITableItemColorViewModel colorItemToRemove)
    {
        // Matches with Key.Equals; an entry that never entered Items, such as a color of another
        // type, is not found and is ignored.
        var foundItem = Items.FirstOrDefault(itm => itm.Key.Equals(colorItemToRemove.Key));
        if (foundItem != null)
        {
            foundItem.Cleanup();
            Items.Remove(foundItem);
        }
    }

    /// <summary>
    /// Subscriptions are kept in colorSelectedWeakEvent rather than in a delegate field of this
    /// class.
    /// </summary>
    public event EventHandler<ColorElementItem> ColorSelected
    {
        add => colorSelectedWeakEvent.Add(value);
        remove => colorSelectedWeakEvent.Remove(value);
    }

    /// <summary>
    /// Uses the key of ActiveItem to update global status, then reports the whole ColorElementItem
    /// to ColorSelected subscribers.
    /// </summary>
    private void OnSelectColorCommandExecute(ColorElementItem color)
    {
        SelectColor(color.ActiveItem.Key);

        OnColorSelected(color);
    }

    /// <summary>
    /// Keys of any other color type do nothing. A key found in the table toggles the configured
    /// drawing attribute with that entry's DataItem, and an unknown key removes the attribute; both
    /// happen only while synchronization is on.
    /// </summary>
    private void SelectColor(Key16 key)
    {
        if (key.GetTableColorType() == TableColorTypes.DefinitionColor)
        {
            var colorViewModel = TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(key));
            if (colorViewModel != null)
            {
                if (IsWithGlobalStatusSynchronized)
                    GlobalStatus.DrawingAttributes.Toggle(DrawingAttributeKindInGlobalStatus, colorViewModel.DataItem);
            }
            else
            {
                if (IsWithGlobalStatusSynchronized)
                    GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKindInGlobalStatus);
            }
        }
    }

    private void SelectColorItem(IEnumerable<ColorElementItem> colorElementItems, Key16 key)
    {
        // Materializes the sequence once unless it is already a list, since it is walked twice
        // below.
        var colorElementItemList = colorElementItems as IList<ColorElementItem> ?? colorElementItems.ToList();

        // Clears every current selection first, so at most the matching item ends up selected; if
        // no top-level item matches, none is selected.
        foreach (var item in colorElementItemList.Where(itm => itm.IsSelected))
        {
            item.IsSelected = false;
        }

        var colorItem = GetColorItem(colorElementItemList, key);
        if (colorItem != null)
        {
            colorItem.IsSelected = true;
        }
    }

    /// <summary>
    /// Only the first selected item is cleared, together with its sub-items.
    /// </summary>
    private void UnSelectColorItems(IEnumerable<ColorElementItem> colorElementItems)
    {
        var selectedItem = GetSelectedColorItem(colorElementItems);
        if (selectedItem != null)
        {
            selectedItem.IsSelected = false;
            selectedItem.UnSelectSubItems();
        }
    }

    #endregion Methods
}
