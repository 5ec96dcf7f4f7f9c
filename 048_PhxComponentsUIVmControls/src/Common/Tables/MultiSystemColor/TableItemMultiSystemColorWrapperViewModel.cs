/*
 * Wraps one multi-system color table item so that a grid row can bind to its six color slots, its
 * indicator color, and its selection and global-status flags. Slot edits made through the
 * CopyPaste properties are written to the item inside a transaction unit. The item's ItemChanged
 * event then comes back through OnItemChanged, which pushes the new key into the matching slot's
 * color selection view model. Slot view models, the change-color command and global-status
 * handling come from the parent table view model. Cleanup must be called to detach from the item's
 * event.
 */
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;

namespace Phx.Components.UI.VmControls.Common.Tables.MultiSystemColor;

public class TableItemMultiSystemColorWrapperViewModel : BindingBase, IChangeableColor
{
    private bool isInGlobalStatus;
    /// <summary>
    /// Open state of each slot's drop-down, with one flag for each slot from 1 to 6.
    /// </summary>
    private bool isSlot1DropDownOpen;
    private bool isSlot2DropDownOpen;
    private bool isSlot3DropDownOpen;
    private bool isSlot4DropDownOpen;
    private bool isSlot5DropDownOpen;
    private bool isSlot6DropDownOpen;
    /// <summary>
    /// isSelected is exposed read-only, while isSelectedInternal mirrors it but can also be set
    /// directly through IsSelectedInternal.
    /// </summary>
    private bool isSelected;
    private bool isSelectedInternal;

    /// <summary>
    /// Subscribing to ItemChanged lets slot and knitting-mode changes reach the bindings. The
    /// item's event keeps a reference to this wrapper until Cleanup removes the handler.
    /// </summary>
    public TableItemMultiSystemColorWrapperViewModel(TableMultiSystemColorControlViewModel parentViewModel, ITableItemMultiSystemColorViewModel itemViewModel)
    {
        ParentViewModel = parentViewModel;
        ItemViewModel = itemViewModel;
        ItemViewModel.ItemChanged += OnItemChanged;
    }

    /// <summary>
    /// Both mode flags are re-notified together when the knitting mode changes. Because they
    /// compare against different enum values, at most one of them is true.
    /// </summary>
    public bool IsMultiSystemKnittingEven => ItemViewModel.MultiSystemKnitting == MultiSystem.Even;

    public bool IsMultiSystemKnittingOptimized => ItemViewModel.MultiSystemKnitting == MultiSystem.Optimized;

    public ActionCommand<IChangeableColor> ChangeColorCommand => ParentViewModel.ChangeColorCommand;

    public Color Color
    {
        // The color is read through the IIndicatorViewModel interface of the item's color view
        // model, but the setter writes ItemColor as a new DataColor. The equality check skips the
        // write when the color is unchanged.
        get => ((IIndicatorViewModel)ItemViewModel.TableItemColorViewModel).IndicatorColor;
        set
        {
            if (Color != value)
            {
                ItemViewModel.TableItemColorViewModel.ItemColor = new DataColor(value);
            }
        }
    }

    /// <summary>
    /// Each CopyPasteSlot property wraps a slot's Key16 in a one-element tuple, and each read
    /// creates a new tuple. The setter writes only when the key differs, and it does so inside a
    /// TransactionUnit.
    /// </summary>
    public Tuple<Key16> CopyPasteSlot1
    {
        get => new Tuple<Key16>(ItemViewModel.Color1Key);
        set
        {
            if (!ItemViewModel.Color1Key.Equals(value.Item1))
            {
                // The key is assigned while the unit is alive, and the using block disposes the
                // unit right after the assignment.
                using (new TransactionUnit(TransactionId.ColorTablesChangeColor1, true))
                {
                    ItemViewModel.Color1Key = value.Item1;
                }
            }
        }
    }

    public Tuple<Key16> CopyPasteSlot2
    {
        get => new Tuple<Key16>(ItemViewModel.Color2Key);
        set
        {
            if (!ItemViewModel.Color2Key.Equals(value.Item1))
            {
                using (new TransactionUnit(TransactionId.ColorTablesChangeColor2, true))
                {
                    ItemViewModel.Color2Key = value.Item1;
                }
            }
        }
    }

    public Tuple<Key16> CopyPasteSlot3
    {
        get => new Tuple<Key16>(ItemViewModel.Color3Key);
        set
        {
            if (!ItemViewModel.Color3Key.Equals(value.Item1))
            {
                using (new TransactionUnit(TransactionId.ColorTablesChangeColor3, true))
                {
                    ItemViewModel.Color3Key = value.Item1;
                }
            }
        }
    }

    public Tuple<Key16> CopyPasteSlot4
    {
        get => new Tuple<Key16>(ItemViewModel.Color4Key);
        set
        {
            if (!ItemViewModel.Color4Key.Equals(value.Item1))
            {
                using (new TransactionUnit(TransactionId.ColorTablesChangeColor4, true))
                {
                    ItemViewModel.Color4Key = value.Item1;
                }
            }
        }
    }

    public Tuple<Key16> CopyPasteSlot5
    {
        get => new Tuple<Key16>(ItemViewModel.Color5Key);
        set
        {
            if (!ItemViewModel.Color5Key.Equals(value.Item1))
            {
                using (new TransactionUnit(TransactionId.ColorTablesChangeColor4, true))
                {
                    ItemViewModel.Color5Key = value.Item1;
                }
            }
        }
    }

    public Tuple<Key16> CopyPasteSlot6
    {
        get => new Tuple<Key16>(ItemViewModel.Color6Key);
        set
        {
            if (!ItemViewModel.Color6Key.Equals(value.Item1))
            {
                using (new TransactionUnit(TransactionId.ColorTablesChangeColor4, true))
                {
                    ItemViewModel.Color6Key = value.Item1;
                }
            }
        }
    }

    /// <summary>
    /// Each drop-down flag raises a change notification only when its value actually changes.
    /// </summary>
    public bool IsSlot1DropDownOpen
    {
        get => isSlot1DropDownOpen;
        set
        {
            if (IsSlot1DropDownOpen != value)
            {
                isSlot1DropDownOpen = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsSlot2DropDownOpen
    {
        get => isSlot2DropDownOpen;
        set
        {
            if (IsSlot2DropDownOpen != value)
            {
                isSlot2DropDownOpen = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsSlot3DropDownOpen
    {
        get => isSlot3DropDownOpen;
        set
        {
            if (IsSlot3DropDownOpen != value)
            {
                isSlot3DropDownOpen = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsSlot4DropDownOpen
    {
        get => isSlot4DropDownOpen;
        set
        {
            if (IsSlot4DropDownOpen != value)
            {
                isSlot4DropDownOpen = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsSlot5DropDownOpen
    {
        get => isSlot5DropDownOpen;
        set
        {
            if (IsSlot5DropDownOpen != value)
            {
                isSlot5DropDownOpen = value;
                OnAutoPropertyChanged();
            }
        }
    }
    
    public bool IsSlot6DropDownOpen
    {
        get => isSlot6DropDownOpen;
        set
        {
            if (IsSlot6DropDownOpen != value)
            {
                isSlot6DropDownOpen = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsInGlobalStatus
    {
        get => isInGlobalStatus;

        set
        {
            if (IsInGlobalStatus != value)
            {
                isInGlobalStatus = value;
                OnAutoPropertyChanged();
                // The parent is told to apply global status only on a real change, after bindings
                // have been notified.
                ParentViewModel.SetItemToGlobalStatus(this);
            }
        }
    }

    public ITableItemMultiSystemColorViewModel ItemViewModel { get; }

    public TableMultiSystemColorControlViewModel ParentViewModel { get; }

    /// <summary>
    /// Each slot property asks the parent on every read, passing this wrapper and the slot number
    /// from 1 to 6. OnItemChanged reads these properties to push new keys.
    /// </summary>
    public ColorSelectionViewModel Slot1 => ParentViewModel.GetColorSelectionViewModel(this, 1);

    public ColorSelectionViewModel Slot2 => ParentViewModel.GetColorSelectionViewModel(this, 2);

    public ColorSelectionViewModel Slot3 => ParentViewModel.GetColorSelectionViewModel(this, 3);

    public ColorSelectionViewModel Slot4 => ParentViewModel.GetColorSelectionViewModel(this, 4);

    public ColorSelectionViewModel Slot5 => ParentViewModel.GetColorSelectionViewModel(this, 5);

    public ColorSelectionViewModel Slot6 => ParentViewModel.GetColorSelectionViewModel(this, 6);

    /// <summary>
    /// Removes the ItemChanged handler. Without this call the item keeps this wrapper referenced
    /// and keeps updating its slots.
    /// </summary>
    public void Cleanup()
    {
        ItemViewModel.ItemChanged -= OnItemChanged;
    }

    /// <summary>
    /// Changed only through SetIsSelected, SetIsSelectedWithoutUpdate, UnSelect and
    /// UnSelectWithoutUpdate.
    /// </summary>
    public bool IsSelected => isSelected;

    public bool IsSelectedInternal
    {
        get => isSelectedInternal;
        // Unlike the other setters, this one notifies even when the value is unchanged, and it
        // leaves isSelected as it is.
        set
        {
            isSelectedInternal = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Sets and notifies both flags, but only when isSelected is false. For example, with
    /// isSelected true and isSelectedInternal false, nothing changes.
    /// </summary>
    internal void SetIsSelected()
    {
        if (!isSelected)
        {
            isSelected = true;
            isSelectedInternal = true;
            OnPropertyChanged(() => IsSelected);
            OnPropertyChanged(() => IsSelectedInternal);
        }
    }

    /// <summary>
    /// Sets both flags without raising notifications, so bound views keep showing the old state
    /// until something notifies them.
    /// </summary>
    internal void SetIsSelectedWithoutUpdate()
    {
        isSelected = true;
        isSelectedInternal = true;
    }

    /// <summary>
    /// Clears both flags without notifications; the checks only skip redundant writes.
    /// </summary>
    internal void UnSelectWithoutUpdate()
    {
        if (isSelected)
        {
            isSelected = false;
        }

        if (isSelectedInternal)
        {
            isSelectedInternal = false;
        }
    }

    /// <summary>
    /// Clears each flag that is set and notifies only for the flags that actually changed.
    /// </summary>
    internal void UnSelect()
    {
        if (isSelected)
        {
            isSelected = false;
            OnPropertyChanged(() => IsSelected);
        }

        if (isSelectedInternal)
        {
            isSelectedInternal = false;
            OnPropertyChanged(() => IsSelectedInternal);
        }
    }

    /// <summary>
    /// Always notifies, even when the value is unchanged. Unlike the IsInGlobalStatus setter, it
    /// never calls SetItemToGlobalStatus on the parent.
    /// </summary>
    internal void SetIsInGlobalStatus(bool newValue)
    {
        isInGlobalStatus = newValue;
        OnPropertyChanged(() => IsInGlobalStatus);
    }

    /// <summary>
    /// Routes each changed item property to its slot. A ColorNKey change sets the new key on the
    /// SlotN selection view model, which is fetched from the parent. A knitting-mode change
    /// re-notifies both mode flags, and any other property is ignored.
    /// </summary>
    private void OnItemChanged(object sender, EventArgs<TableItemRefMultiSystemColorProperties> e)
    {
        switch (e.Argument)
        {
            case TableItemRefMultiSystemColorProperties.Color1Key:
                Slot1.SetSelectedKey(ItemViewModel.Color1Key);
                break;
            case TableItemRefMultiSystemColorProperties.Color2Key:
                Slot2.SetSelectedKey(ItemViewModel.Color2Key);
                break;
            case TableItemRefMultiSystemColorProperties.Color3Key:
                Slot3.SetSelectedKey(ItemViewModel.Color3Key);
                break;
            case TableItemRefMultiSystemColorProperties.Color4Key:
                Slot4.SetSelectedKey(ItemViewModel.Color4Key);
                break;
            case TableItemRefMultiSystemColorProperties.Color5Key:
                Slot5.SetSelectedKey(ItemViewModel.Color5Key);
                break;
            case TableItemRefMultiSystemColorProperties.Color6Key:
                Slot6.SetSelectedKey(ItemViewModel.Color6Key);
                break;
            case TableItemRefMultiSystemColorProperties.MultiSystemKnitting:
                OnPropertyChanged(() => IsMultiSystemKnittingEven);
                OnPropertyChanged(() => IsMultiSystemKnittingOptimized);
                break;
        }
    }
}
