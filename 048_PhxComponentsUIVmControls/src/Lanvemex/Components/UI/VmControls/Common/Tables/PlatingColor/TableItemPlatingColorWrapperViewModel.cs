/*
 * Wraps one plating-color table row for binding, pairing the row's item view model with the
 * table's TablePlatingColorControlViewModel. Each of eight numbered slots exposes three things.
 * The first is a copy-paste tuple of color key, YPI key and weft-yarn flags that writes back to
 * the row inside a transaction. The second is a ColorSelectionViewModel fetched from the parent on
 * every read. The third is a drop-down flag whose change makes bindings re-read that slot.
 * Selection and global-status flags are held here, and the parent changes them through internal
 * methods that either notify or, in the WithoutUpdate variants, set fields silently.
 */
using System;
using System.Windows.Media;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;

namespace Phx.Components.UI.VmControls.Common.Tables.PlatingColor;

public class TableItemPlatingColorWrapperViewModel(TablePlatingColorControlViewModel parentViewModel,
    ITableItemPlatingColorViewModel itemViewModel) : BindingBase, IChangeableColor
{
    /// <summary>
    /// Command is wrapper for undo - redo capability
    /// </summary>
    public ActionCommand<IChangeableColor> ChangeColorCommand => ParentViewModel.ChangeColorCommand;
    
    /// <summary>
    /// Snapshot of slot 1 as (color key, YPI key, weft-yarn flags). The getter builds a new tuple
    /// on every read, so pasting one row's tuple into another copies all three values at once.
    /// </summary>
    public Tuple<Key16, Key16, WeftYarnFlags> CopyPasteSlot1
    {
        get => new(ItemViewModel.Color1Key, ItemViewModel.Ypi1Key, ItemViewModel.WeftYarnFlags1);
        set
        {
            // Writes happen only when at least one of the three parts differs. Pasting a tuple
            // equal to the current values opens no transaction and changes nothing.
            if (!ItemViewModel.Color1Key.Equals(value.Item1) ||
                !ItemViewModel.Ypi1Key.Equals(value.Item2) ||
                !ItemViewModel.WeftYarnFlags1.Equals(value.Item3))
            {
                using TransactionUnit _ = new(TransactionId.ChangeInkoLayerSlot1from8With16Colors, true);
                // These assignments run inside the TransactionUnit scope declared just above,
                // which is disposed at the end of the if block, so all three item changes fall
                // within one transaction.
                ItemViewModel.Color1Key = value.Item1;
                ItemViewModel.Ypi1Key = value.Item2;
                ItemViewModel.WeftYarnFlags1 = value.Item3;
            }
        }
    }

    /// <summary>
    /// Slots 2 to 8 repeat slot 1's pattern against their own numbered item properties, each with
    /// its own TransactionId.
    /// </summary>
    public Tuple<Key16, Key16, WeftYarnFlags> CopyPasteSlot2
    {
        get => new(ItemViewModel.Color2Key, ItemViewModel.Ypi2Key, ItemViewModel.WeftYarnFlags2);
        set
        {
            if (!ItemViewModel.Color2Key.Equals(value.Item1) ||
                !ItemViewModel.Ypi2Key.Equals(value.Item2) ||
                !ItemViewModel.WeftYarnFlags2.Equals(value.Item3))
            {
                using TransactionUnit _ = new(TransactionId.ChangeInkoLayerSlot2from8With16Colors, true);
                ItemViewModel.Color2Key = value.Item1;
                ItemViewModel.Ypi2Key = value.Item2;
                ItemViewModel.WeftYarnFlags2 = value.Item3;
            }
        }
    }
    public Tuple<Key16, Key16, WeftYarnFlags> CopyPasteSlot3
    {
        get => new(ItemViewModel.Color3Key, ItemViewModel.Ypi3Key, ItemViewModel.WeftYarnFlags3);
        set
        {
            if (!ItemViewModel.Color3Key.Equals(value.Item1) ||
                !ItemViewModel.Ypi3Key.Equals(value.Item2) ||
                !ItemViewModel.WeftYarnFlags3.Equals(value.Item3))
            {
                using TransactionUnit _ = new(TransactionId.ChangeInkoLayerSlot3from8With16Colors, true);
                ItemViewModel.Color3Key = value.Item1;
                ItemViewModel.Ypi3Key = value.Item2;
                ItemViewModel.WeftYarnFlags3 = value.Item3;
            }
        }
    }
    public Tuple<Key16, Key16, WeftYarnFlags> CopyPasteSlot4
    {
        get => new(ItemViewModel.Color4Key, ItemViewModel.Ypi4Key, ItemViewModel.WeftYarnFlags4);
        set
        {
            if (!ItemViewModel.Color4Key.Equals(value.Item1) ||
                !ItemViewModel.Ypi4Key.Equals(value.Item2) ||
                !ItemViewModel.WeftYarnFlags4.Equals(value.Item3))
            {
                using TransactionUnit _ = new(TransactionId.ChangeInkoLayerSlot4from8With16Colors, true);
                ItemViewModel.Color4Key = value.Item1;
                ItemViewModel.Ypi4Key = value.Item2;
                ItemViewModel.WeftYarnFlags4 = value.Item3;
            }
        }
    }
    public Tuple<Key16, Key16, WeftYarnFlags> CopyPasteSlot5
    {
        get => new(ItemViewModel.Color5Key, ItemViewModel.Ypi5Key, ItemViewModel.WeftYarnFlags5);
        set
        {
            if(!ItemViewModel.Color5Key.Equals(value.Item1) ||
               !ItemViewModel.Ypi5Key.Equals(value.Item2) ||
               !ItemViewModel.WeftYarnFlags5.Equals(value.Item3))
            {
                using TransactionUnit _ = new(TransactionId.ChangeInkoLayerSlot5With8Colors, true);
                ItemViewModel.Color5Key = value.Item1;
                ItemViewModel.Ypi5Key = value.Item2;
                ItemViewModel.WeftYarnFlags5 = value.Item3;
            }
        }
    }
    public Tuple<Key16, Key16, WeftYarnFlags> CopyPasteSlot6
    {
        get => new(ItemViewModel.Color6Key, ItemViewModel.Ypi6Key, ItemViewModel.WeftYarnFlags6);
        set
        {
            if (!ItemViewModel.Color6Key.Equals(value.Item1) ||
                !ItemViewModel.Ypi6Key.Equals(value.Item2) ||
                !ItemViewModel.WeftYarnFlags6.Equals(value.Item3))
            {
                using TransactionUnit _ = new(TransactionId.ChangeInkoLayerSlot6With8Colors, true);
                ItemViewModel.Color6Key = value.Item1;
                ItemViewModel.Ypi6Key = value.Item2;
                ItemViewModel.WeftYarnFlags6 = value.Item3;
            }
        }
    }
    public Tuple<Key16, Key16, WeftYarnFlags> CopyPasteSlot7
    {
        get => new(ItemViewModel.Color7Key, ItemViewModel.Ypi7Key, ItemViewModel.WeftYarnFlags7);
        set
        {
            if (!ItemViewModel.Color7Key.Equals(value.Item1) ||
                !ItemViewModel.Ypi7Key.Equals(value.Item2) ||
                !ItemViewModel.WeftYarnFlags7.Equals(value.Item3))
            {
                using TransactionUnit _ = new(TransactionId.ChangeInkoLayerSlot7With8Colors, true);
                ItemViewModel.Color7Key = value.Item1;
                ItemViewModel.Ypi7Key = value.Item2;
                ItemViewModel.WeftYarnFlags7 = value.Item3;
            }
        }
    }
    
    public Tuple<Key16, Key16, WeftYarnFlags> CopyPasteSlot8
    {
        get => new(ItemViewModel.Color8Key, ItemViewModel.Ypi8Key, ItemViewModel.WeftYarnFlags8);
        set
        {
            if (!ItemViewModel.Color8Key.Equals(value.Item1) ||
                !ItemViewModel.Ypi8Key.Equals(value.Item2) ||
                !ItemViewModel.WeftYarnFlags8.Equals(value.Item3))
            {
                using TransactionUnit _ = new(TransactionId.ChangeInkoLayerSlot8With8Colors, true);
                ItemViewModel.Color8Key = value.Item1;
                ItemViewModel.Ypi8Key = value.Item2;
                ItemViewModel.WeftYarnFlags8 = value.Item3;
            }
        }
    }

    private bool isInGlobalStatus;
    /// <summary>
    /// A new value is stored and notified, and then this wrapper is reported to the parent through
    /// SetItemToGlobalStatus. Assigning an equal value does nothing.
    /// </summary>
    public bool IsInGlobalStatus
    {
        get => isInGlobalStatus;
        set
        {
            if (IsInGlobalStatus != value)
            {
                isInGlobalStatus = value;
                OnAutoPropertyChanged();
                // Called after the field is stored, so the parent already sees the new value if it
                // reads this wrapper.
                ParentViewModel.SetItemToGlobalStatus(this); 
            }
        }
    }

    public ITableItemPlatingColorViewModel ItemViewModel { get; } = itemViewModel;
    public TablePlatingColorControlViewModel ParentViewModel { get; } = parentViewModel;
    
    /// <summary>
    /// Not cached: each read asks the parent for a selection view model for slot number 1 to 8. A
    /// change notification for SlotN therefore makes bindings fetch a fresh one.
    /// </summary>
    public ColorSelectionViewModel Slot1 => ParentViewModel.GetColorSelectionViewModel(this, 1);
    public ColorSelectionViewModel Slot2 => ParentViewModel.GetColorSelectionViewModel(this, 2);
    public ColorSelectionViewModel Slot3 => ParentViewModel.GetColorSelectionViewModel(this, 3);
    public ColorSelectionViewModel Slot4 => ParentViewModel.GetColorSelectionViewModel(this, 4);
    public ColorSelectionViewModel Slot5 => ParentViewModel.GetColorSelectionViewModel(this, 5);
    public ColorSelectionViewModel Slot6 => ParentViewModel.GetColorSelectionViewModel(this, 6);
    public ColorSelectionViewModel Slot7 => ParentViewModel.GetColorSelectionViewModel(this, 7);
    public ColorSelectionViewModel Slot8 => ParentViewModel.GetColorSelectionViewModel(this, 8);


    /// <summary>
    /// Reads the row's indicator color but writes ItemColor, so the change check compares against
    /// the indicator. A write that differs replaces the item color with a new DataColor built from
    /// the value.
    /// </summary>
    public Color Color
    {
        get => ItemViewModel.TableItemColorViewModel.IndicatorColor;
        set
        {
            if (Color != value)
            {
                ItemViewModel.TableItemColorViewModel.ItemColor = new DataColor(value);
                // A manual color choice switches off automatic plating color for the row.
                ItemViewModel.IsAutomaticPlatingColor = false;
            }
        }
    }

    private bool isSlot1DropDownOpen;
    /// <summary>
    /// Opening or closing slot 1's drop-down also raises a change for Slot1, so the bound view asks
    /// the parent for a new selection view model. Slots 2 to 8 behave the same way.
    /// </summary>
    public bool IsSlot1DropDownOpen
    {
        get => isSlot1DropDownOpen;
        set
        {
            if (IsSlot1DropDownOpen != value)
            {
                isSlot1DropDownOpen = value;
                OnPropertyChanged(() => Slot1);
                OnAutoPropertyChanged();
            }
        }
    }

    private bool isSlot2DropDownOpen;
    public bool IsSlot2DropDownOpen
    {
        get => isSlot2DropDownOpen;
        set
        {
            if (IsSlot2DropDownOpen != value)
            {
                isSlot2DropDownOpen = value;
                OnPropertyChanged(() => Slot2);
                OnAutoPropertyChanged();
            }
        }
    }

    private bool isSlot3DropDownOpen;
    public bool IsSlot3DropDownOpen
    {
        get => isSlot3DropDownOpen;
        set
        {
            if (IsSlot3DropDownOpen != value)
            {
                isSlot3DropDownOpen = value;
                OnPropertyChanged(() => Slot3);
                OnAutoPropertyChanged();
            }
        }
    }

    private bool isSlot4DropDownOpen;
    public bool IsSlot4DropDownOpen
    {
        get => isSlot4DropDownOpen;
        set
        {
            if (IsSlot4DropDownOpen != value)
            {
                isSlot4DropDownOpen = value;
                OnPropertyChanged(() => Slot4);
                OnAutoPropertyChanged();
            }
        }
    }

    private bool isSlot5DropDownOpen;
    public bool IsSlot5DropDownOpen
    {
        get => isSlot5DropDownOpen;
        set
        {
            if (IsSlot5DropDownOpen != value)
            {
                isSlot5DropDownOpen = value;
                OnPropertyChanged(() => Slot5);
                OnAutoPropertyChanged();
            }
        }
    }
    
    private bool isSlot6DropDownOpen;
    public bool IsSlot6DropDownOpen
    {
        get => isSlot6DropDownOpen;
        set
        {
            if (IsSlot6DropDownOpen != value)
            {
                isSlot6DropDownOpen = value;
                OnPropertyChanged(() => Slot6);
                OnAutoPropertyChanged();
            }
        }
    }
    
    private bool isSlot7DropDownOpen;
    public bool IsSlot7DropDownOpen
    {
        get => isSlot7DropDownOpen;
        set
        {
            if (IsSlot7DropDownOpen != value)
            {
                isSlot7DropDownOpen = value;
                OnPropertyChanged(() => Slot7);
                OnAutoPropertyChanged();
            }
        }
    }
    
    private bool isSlot8DropDownOpen;
    public bool IsSlot8DropDownOpen
    {
        get => isSlot8DropDownOpen;
        set
        {
            if (IsSlot8DropDownOpen != value)
            {
                isSlot8DropDownOpen = value;
                OnPropertyChanged(() => Slot8);
                OnAutoPropertyChanged();
            }
        }
    }

    private bool isSelected;
    /// <summary>
    /// Read-only for bindings; only the internal methods below change it.
    /// </summary>
    public bool IsSelected => isSelected;
    
    private bool isSelectedInternal;
    /// <summary>
    /// The setter stores and notifies on every assignment, even an unchanged one, and leaves
    /// IsSelected alone. The two flags can therefore differ until one of the methods below sets
    /// them together.
    /// </summary>
    public bool IsSelectedInternal
    {
        get => isSelectedInternal;
        set
        {
            isSelectedInternal = value;
            OnAutoPropertyChanged();
        }
    }
    /// <summary>
    /// Sets both flags and raises both notifications only when not already selected. If isSelected
    /// is already true, isSelectedInternal is left as it is.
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
    /// Sets both flags with no notifications, so bound views keep showing the old state until
    /// something else raises a change.
    /// </summary>
    internal void SetIsSelectedWithoutUpdate()
    {
        isSelected = true;
        isSelectedInternal = true;
    }

    /// <summary>
    /// Silent counterpart of UnSelect: clears both flags without notifying.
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
    /// Clears each flag separately and notifies only for a flag that was set. For example, a row
    /// with just IsSelectedInternal true raises a single change.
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
    /// Stores and notifies without the equality check and without calling the parent's
    /// SetItemToGlobalStatus. This lets the parent update rows through this method without being
    /// called back.
    /// </summary>
    internal void SetIsInGlobalStatus(bool newValue)
    {
        isInGlobalStatus = newValue;
        OnPropertyChanged(() => IsInGlobalStatus);
    }
}
