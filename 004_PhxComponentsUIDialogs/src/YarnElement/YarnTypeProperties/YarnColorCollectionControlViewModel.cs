/*
 * Wraps each yarn color combination of an IYarnColorCollectionViewModel in a
 * YarnColorCombinationControlViewModel and shows the wrappers in a view sorted by SortIndex. The
 * wrapper list follows the source collection through its collection-changed handler and is never
 * edited directly. Add and remove commands change the underlying collection data, and the wrappers
 * appear or disappear as a result. Reordering, whether by the shift commands or by drag and drop,
 * only swaps SortIndex values between neighbours, and the sorted view reorders itself from those
 * values. Removing a combination also renumbers the remaining combination indices, the selected
 * color variant and the table's yarn-to-color references so they stay contiguous.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Phx.Components.UI.Dialogs.YarnElement.YarnTypeProperties;

/// <summary>
/// Defines the <see cref="YarnColorCollectionControlViewModel"/> class.
/// </summary>
public class YarnColorCollectionControlViewModel : BindingBase, GongSolutions.Wpf.DragDrop.IDropTarget
{
    #region Fields

    #endregion

    #region Constructors 

    /// <summary>
    /// Initializes a new instance of the <see cref="YarnColorCollectionControlViewModel"/> class.
    /// </summary>
    /// <param name="yarnColorCollectionViewModel">The yarnColorCollectionViewModel.</param>
    public YarnColorCollectionControlViewModel(IYarnColorCollectionViewModel yarnColorCollectionViewModel)
    {
        // The source collection must be assigned before subscribing, because both the subscription
        // and the initial replay at the end read it.
        YarnColorCollectionViewModel = yarnColorCollectionViewModel;
        YarnColorCollectionViewModel.YarnColorCombinationCollection.AddCollectionChanged(OnYarnColorCombinationChanged);
        AddCollectionCommand = new ActionCommand(OnAddCollectionCommandExecute);
        RemoveCollectionCommand = new ActionCommand<YarnColorCombinationControlViewModel>(OnRemoveCollectionCommandExecute, OnRemoveCollectionCommandCanExecute);
        ShiftElementToRightCommand = new ActionCommand<YarnColorCombinationControlViewModel>(OnChangePositionToR);
        ShiftElementToLeftCommand = new ActionCommand<YarnColorCombinationControlViewModel>(OnChangePositionToL);
        // The wrapper list must exist before the replay at the end of the constructor, because the
        // Add branch of the handler writes into it.
        YarnColorCombinationViewModels = new ObservableCollection<YarnColorCombinationControlViewModel>();
        // defaultItem stays null; it only gives the lambdas below a typed property path for
        // Property.NameOf.
        YarnColorCombinationControlViewModel defaultItem = default;
        YarnColorCombinationView = new ListCollectionView(YarnColorCombinationViewModels);
        // Sorts ascending by SortIndex, so SortIndex alone decides the display order, not the
        // position in YarnColorCombinationViewModels.
        YarnColorCombinationView.SortDescriptions.Add(new(Property.NameOf(() => defaultItem.YarnColorCombinationViewModel.SortIndex), System.ComponentModel.ListSortDirection.Ascending));
        // Live sorting is turned on only where the view supports it; it makes a changed SortIndex
        // move the item without a manual refresh.
        if (YarnColorCombinationView.CanChangeLiveSorting)
        {
            YarnColorCombinationView.LiveSortingProperties.Add(Property.NameOf(() => defaultItem.YarnColorCombinationViewModel.SortIndex));
            YarnColorCombinationView.IsLiveSorting = true;
        }
        // Feeds the current source collection through the Add branch, so combinations that already
        // exist get wrappers the same way later additions do.
        OnYarnColorCombinationChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, YarnColorCollectionViewModel.YarnColorCombinationCollection));
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the value of the YarnColorCombinationViewModel property.
    /// </summary>
    public ObservableCollection<YarnColorCombinationControlViewModel> YarnColorCombinationViewModels { get; }

    /// <summary>
    /// Gets the value of the YarnColorCombinationView property.
    /// </summary>
    public ListCollectionView YarnColorCombinationView { get; }

    #endregion Properties

    #region Properties

    /// <summary>
    /// Gets the value of the YarnColorCollectionViewModel property.
    /// </summary>
    public IYarnColorCollectionViewModel YarnColorCollectionViewModel { get; }

    #endregion

    #region Commands

    #region AddCommand

    /// <summary>
    /// Gets the value of the AddCollectionCommand property.
    /// </summary>
    public ActionCommand AddCollectionCommand { get; }

    #endregion AddCommand

    #region RemoveCommand

    /// <summary>
    /// Gets the value of the RemoveCollectionCommand property.
    /// </summary>
    public ActionCommand<YarnColorCombinationControlViewModel> RemoveCollectionCommand { get; }

    #endregion RemoveCommand

    #region ShiftElementToRightCommand

    /// <summary>
    /// Gets the value of the ShiftElementToRightCommand property.
    /// </summary>
    public ActionCommand<YarnColorCombinationControlViewModel> ShiftElementToRightCommand { get; }

    #endregion ShiftElementToRightCommand

    #region ShiftElementToLeftCommand

    /// <summary>
    /// Gets the value of the ShiftElementToLeftCommand property.
    /// </summary>
    public ActionCommand<YarnColorCombinationControlViewModel> ShiftElementToLeftCommand { get; }

    #endregion ShiftElementToLeftCommand

    #endregion Commands

    #region DragOver

    /// <summary>
    /// handels the dragOver function for drag'n'drop operations
    /// </summary>
    /// <param name="dropInfo">The dropInfo.</param>
    public void DragOver(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo)
    {
        // Both values are read with a soft cast, so anything that is not a combination wrapper
        // becomes null and does not qualify.
        var sourceItem = dropInfo.Data as YarnColorCombinationControlViewModel;
        var targetItem = dropInfo.TargetItem as YarnColorCombinationControlViewModel;

        // A move is offered only between two wrappers of the same collection control; otherwise
        // the drop info is left as it is.
        if (sourceItem != null && targetItem != null && sourceItem.ParentViewModel == targetItem.ParentViewModel)
        {
            dropInfo.DropTargetAdorner = GongSolutions.Wpf.DragDrop.DropTargetAdorners.Highlight;
            dropInfo.Effects = DragDropEffects.Move;
        }
    }

    #endregion DragOver

    #region Drop

    /// <summary>
    /// handles the Drop function for drag'n'drop operations
    /// </summary>
    /// <param name="dropInfo">The dropInfo.</param>
    public void Drop(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo)
    {
        // dropInfo supplies the dragged wrapper as Data and the hovered wrapper as TargetItem, the
        // same pair that DragOver checks.
        YarnColorCombinationControlViewModel itemToChangePositionWithDrop = (YarnColorCombinationControlViewModel)dropInfo.Data;
        YarnColorCombinationControlViewModel TargetItem = (YarnColorCombinationControlViewModel)dropInfo.TargetItem;
        int Pos = itemToChangePositionWithDrop.YarnColorCombinationViewModel.SortIndex;
        int destPos = TargetItem.YarnColorCombinationViewModel.SortIndex;
        // Walks the dragged item one neighbour swap at a time until it reaches the target's
        // SortIndex. For example, Pos 1 and destPos 3 give two right moves, 1→2→3, and each move
        // shifts the item it passes down by one. Pos is counted locally rather than read again, so
        // the loop ends even if a swap finds no neighbour.
        while (Pos != destPos)
        {
            if (Pos < destPos)
            {
                ChangePositionTo(itemToChangePositionWithDrop, MoveDirection.ToRight);
                Pos++;
            }
            else if (Pos > destPos)
            {
                ChangePositionTo(itemToChangePositionWithDrop, MoveDirection.ToLeft);
                Pos--;
            }
        }
    }

    #endregion Drop

    #region Callback

    private void OnYarnColorCombinationChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Only Add and Remove are mirrored; other actions such as Replace, Move or Reset leave the
        // wrapper list unchanged.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                {
                    if (e.NewItems != null)
                    {
                        // OfType skips entries that are not IYarnColorCombinationViewModel, and
                        // each new wrapper gets this control as its parent.
                        foreach (IYarnColorCombinationViewModel itm in e.NewItems.OfType<IYarnColorCombinationViewModel>())
                        {
                            YarnColorCombinationViewModels.Add(new(this, itm));
                        }
                    }
                    break;
                }
            case NotifyCollectionChangedAction.Remove:
                {
                    if (e.OldItems != null)
                    {
                        foreach (IYarnColorCombinationViewModel oldItem in e.OldItems.OfType<IYarnColorCombinationViewModel>())
                        {
                            // The wrapper is matched by reference to the combination view model it
                            // wraps.
                            var yarnColorGroupControlViewModels = YarnColorCombinationViewModels.FirstOrDefault(itm => itm.YarnColorCombinationViewModel == oldItem);
                            YarnColorCombinationViewModels.Remove(yarnColorGroupControlViewModels);
                        }
                    }
                    break;
                }
        }
    }
    #endregion

    #region Helper 
    /// <summary>
    /// remove selected YarnColorCombinationViewModel.
    /// </summary>
    /// <param name="yarnColorCombinationControlViewModel">The yarnColorCombinationControlViewModel.</param>
    private void OnRemoveCollectionCommandExecute(YarnColorCombinationControlViewModel yarnColorCombinationControlViewModel)
    {
        // All of the changes below are grouped under a single RemoveYarnColorCombination
        // transaction.
        using (TransactionUnit transactionUnit = new(TransactionId.RemoveYarnColorCombination))
        {
            var yarnColorCombinationData = yarnColorCombinationControlViewModel.YarnColorCombinationViewModel.YarnColorCombinationData;
            YarnColorCollectionViewModel.YarnColorCollectionData.RemoveYarnColorCombinationData(yarnColorCombinationData);
            // The index is read from the removed data and used to close the gap it leaves.
            var index = yarnColorCombinationData.Index;

            // Every combination above the removed index moves down by one. For example, indices
            // 0,1,2,3 with 1 removed become 0,1,2. The removed item itself has Index equal to
            // index, so it is not matched.
            foreach (IYarnColorCombinationViewModel itm in YarnColorCollectionViewModel.YarnColorCombinationCollection.Where(itm => itm.Index > index))
            {
                itm.YarnColorCombinationData.Index--;
            }

            // A selection at or above the removed index moves down by one. For example, with index
            // 1 removed, a selection of 1 becomes 0 and a selection of 3 becomes 2.
            if (YarnColorCollectionViewModel.SelectedColorVariant >= index)
            {
                YarnColorCollectionViewModel.SelectedColorVariant--;
            }

            var ElementVM = YarnColorCollectionViewModel.YarnElementViewModel;
            var tablevm = YarnColorCollectionViewModel.YarnElementViewModel.YarnCollectionViewModel;
            // Without a yarn collection view model there is no table to renumber, so only the
            // collection itself is updated.
            if (tablevm != null)
            {
                foreach (var yarnToColorAssignmentViewModel in tablevm.PatternProjectDataViewModel.TableYarnToColorAssignmentViewModel.Items)
                {
                    // Only references to this element's yarn key with a color variant above the
                    // removed index are shifted; references to other yarns are left alone.
                    if (yarnToColorAssignmentViewModel.YarnReferenceKey.Key.Equals(ElementVM.YarnKey.Key) && yarnToColorAssignmentViewModel.YarnReferenceKey.ColorVariant > index)
                    {
                        // The reference key is replaced with a new one that keeps Key and Kind and
                        // lowers ColorVariant by one, for example variant 3 becoming 2.
                        yarnToColorAssignmentViewModel.YarnReferenceKey = new(yarnToColorAssignmentViewModel.YarnReferenceKey.Key, yarnToColorAssignmentViewModel.YarnReferenceKey.Kind, yarnToColorAssignmentViewModel.YarnReferenceKey.ColorVariant - 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// removing is allowed only if an item is given and it is not referenced
    /// </summary>
    /// <param name="itemToRemove">The itemToRemove.</param>
    /// <returns>if[true]Remove command is allowed,else [false] </returns>
    private bool OnRemoveCollectionCommandCanExecute(YarnColorCombinationControlViewModel itemToRemove) => itemToRemove != null && !itemToRemove.YarnColorCombinationViewModel.IsReferenced;

    /// <summary>
    /// Create a new YarnColorCombinationViewModel and add to the  YarnColorCollectionViewModel.YarnColorCombinationCollection  
    /// </summary>
    private void OnAddCollectionCommandExecute()
    {
        // The new combination is created from the collection data, named "New" and given one color
        // with default values before it is added. The wrapper list is not touched here; the
        // wrapper only appears through the collection-changed handler.
        var yarnColorCombinationData = YarnColorCollectionViewModel.YarnColorCollectionData.CreateNewYarnColorCombinationData();
        yarnColorCombinationData.Name = "New";
        var yarnColorData = yarnColorCombinationData.CreateNewYarnColorData();
        yarnColorData.InitDefaults();
        // Visual effect elements (another version's yarn element kind) got Ka set to 1 instead of the default from InitDefaults.
        if (false /* YarnColorCollectionViewModel.YarnElementViewModel.ElementKind == YarnElementKind.VisualEffectElement: other version, YarnElementKind holds no visual effect element */)
        {
            yarnColorData.Ka = 1;
        }
        yarnColorCombinationData.AddYarnColorData(yarnColorData);
        YarnColorCollectionViewModel.YarnColorCollectionData.AddYarnColorCombinationData(yarnColorCombinationData);
    }

    /// <summary>
    /// Change position of the given yarn color
    /// </summary>
    /// <param name="itemToChangePosition">The itemToChangePosition[YarnColorCombinationControlViewModel]</param>
    /// <param name="direction">The direction to move the YarnColor [MoveDirection]</param>
    private void ChangePositionTo(YarnColorCombinationControlViewModel itemToChangePosition, MoveDirection direction)
    {
        // The names describe positions after the swap. itemToRight ends with the higher SortIndex
        // and itemToLeft with the lower one.
        YarnColorCombinationControlViewModel itemToRight = null, itemToLeft = null;

        switch (direction)
        {
            case MoveDirection.ToLeft:
                itemToLeft = itemToChangePosition;
                // Moving left: the neighbour is the item whose SortIndex is one lower. For
                // example, the item at 2 swaps with the item at 1.
                itemToRight = YarnColorCombinationViewModels.FirstOrDefault(itm => itm.YarnColorCombinationViewModel.SortIndex == itemToLeft.YarnColorCombinationViewModel.SortIndex - 1);
                break;
            case MoveDirection.ToRight:
                itemToRight = itemToChangePosition;
                // Moving right: the neighbour is the item whose SortIndex is one higher.
                itemToLeft = YarnColorCombinationViewModels.FirstOrDefault(itm => itm.YarnColorCombinationViewModel.SortIndex == itemToRight.YarnColorCombinationViewModel.SortIndex + 1);
                break;
        }

        // At either end there is no neighbour, so nothing changes.
        if (itemToLeft == null || itemToRight == null)
        {
            return;
        }

        // The two SortIndex values are exchanged by one step each. For example, moving the item at
        // 2 to the left gives the neighbour 1→2 and the item 2→1, and the live-sorted view
        // reorders itself from that.
        itemToRight.YarnColorCombinationViewModel.SortIndex++;
        itemToLeft.YarnColorCombinationViewModel.SortIndex--;
    }

    /// <summary>
    /// the method for the moveRight commnad
    /// </summary>
    /// <param name="yarnColorCombinationControlViewModel"></param>
    private void OnChangePositionToR(YarnColorCombinationControlViewModel yarnColorCombinationControlViewModel)
    {
        ChangePositionTo(yarnColorCombinationControlViewModel, MoveDirection.ToRight);
    }

    /// <summary>
    /// the method for the moveLeft commnad
    /// </summary>
    /// <param name="yarnColorCombinationControlViewModel"></param>
    private void OnChangePositionToL(YarnColorCombinationControlViewModel yarnColorCombinationControlViewModel)
    {
        ChangePositionTo(yarnColorCombinationControlViewModel, MoveDirection.ToLeft);
    }

    #endregion Helper 

    #region Enumerations

    /// <summary>
    /// Enum to decide in wich direction to move the given yarn color
    /// </summary>
    private enum MoveDirection
    {
        /// <summary>
        /// ToLeft lowers the moved item's SortIndex by one and ToRight raises it by one.
        /// </summary>
        ToLeft,
        ToRight
    }

    #endregion
}
