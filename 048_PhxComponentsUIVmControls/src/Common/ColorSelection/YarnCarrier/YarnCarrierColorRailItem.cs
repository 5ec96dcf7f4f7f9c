/*
 * Groups up to four yarn-carrier elements as slots A to D of one numbered rail. It also maps a
 * rail position from 0 to 4 onto base positions of their yarn-carrier entries. Slots are filled
 * either at an explicit position or in the first free place, and each fill subscribes to the
 * entry's ItemChanged so that any change refreshes the rail and all its slots. Reading
 * RailBasePosition derives the value from slot D's entry. Writing it, once all four slots are
 * filled and moving is allowed, writes all four base positions inside one transaction.
 */
using System;
using System.Linq.Expressions;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Ui.VmControls.Base;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.ColorSelection.YarnCarrier;

public class YarnCarrierColorRailItem : BindingBase, ICleanup
{
    /// <summary>
    /// Matches the division and remainder by 4 used by the control view model when it sizes rails
    /// and places elements.
    /// </summary>
    public const int MaximalRailSlots = 4;
    private bool canMovePosition;
    private bool isAllowedInvalid;
    /// <summary>
    /// The last written position. Only GetBasePosition reads it, and the RailBasePosition getter
    /// ignores it.
    /// </summary>
    private int railBasePosition;
    private YarnCarrierColorElementItem ycSlotA;
    private YarnCarrierColorElementItem ycSlotB;
    private YarnCarrierColorElementItem ycSlotC;
    private YarnCarrierColorElementItem ycSlotD;

    public YarnCarrierColorRailItem(byte track, bool canMove = true)
    {
        TrackIndex = track;
        canMovePosition = canMove;
        // All slots are still empty here, so IsInitialized is false and no entry is written.
        RailBasePosition = 2;
    }

    /// <summary>
    /// Changing this only raises a RailBasePosition change. Entries are written on the next set of
    /// RailBasePosition.
    /// </summary>
    public bool CanMovePosition
    {
        get => canMovePosition;
        set
        {
            canMovePosition = value;
            OnPropertyChanged(() => RailBasePosition);
        }
    }

    public bool IsAllowedInvalid
    {
        get => isAllowedInvalid;
        set
        {
            isAllowedInvalid = value;
            for (var i = 0; i < MaximalRailSlots; i++)
                this[i].IsAllowedInvalid = value;
            OnAutoPropertyChanged();
            OnAllPropertiesChanged();
            OnPropertyChanged(() => IsValid);
            OnPropertyChanged(() => IsVisible);
        }
    }

    /// <summary>
    /// Scans slots A to D in order. The first slot that is empty or has no entry makes the rail
    /// valid. Otherwise the rail is valid if a slot before that point has an entry valid for the
    /// current machine.
    /// </summary>
    public bool IsValid
    {
        get
        {
            var valid = false;
            for (var i = 0; i < MaximalRailSlots; i++)
            {
                if (this[i]?.YcItem is null)
                    return true;
                if (this[i].YcItem.IsValidForCurrentMachine)
                {
                    valid = true;
                    break;
                }
            }

            return valid;
        }
    }

    public bool IsVisible => IsAllowedInvalid || IsValid;

    /// <summary>
    /// Placements outside 0 to 3 fall back to slot A.
    /// </summary>
    [NotNull]
    public YarnCarrierColorElementItem this[int placement] =>
        placement switch
        {
            0 => YcSlotA,
            1 => YcSlotB,
            2 => YcSlotC,
            3 => YcSlotD,
            _ => YcSlotA
        };

    /// <summary>
    /// Round trip example: setting 3 writes B04 to B07 into slots A to D. Reading then finds B07 in
    /// slot D and returns 3.
    /// </summary>
    public int RailBasePosition
    {
        get => GetRailPosition();
        set
        {
            railBasePosition = value;
            // Nothing is written until all four slots are filled and moving is allowed; the value
            // is still stored for later use.
            if (IsInitialized && CanMovePosition)
                SetBasePosition();
            OnAutoPropertyChanged();
        }
    }

    public byte TrackIndex { get; }

    public YarnCarrierColorElementItem YcSlotA
    {
        get => ycSlotA;
        set
        {
            // Assigning the same instance raises no change.
            if (YcSlotA != value)
            {
                ycSlotA = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public YarnCarrierColorElementItem YcSlotB
    {
        get => ycSlotB;
        set
        {
            if (YcSlotB != value)
            {
                ycSlotB = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public YarnCarrierColorElementItem YcSlotC
    {
        get => ycSlotC;
        set
        {
            if (YcSlotC != value)
            {
                ycSlotC = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public YarnCarrierColorElementItem YcSlotD
    {
        get => ycSlotD;
        set
        {
            if (YcSlotD != value)
            {
                ycSlotD = value;
                OnAutoPropertyChanged();
            }
        }
    }

    private bool IsInitialized => YcSlotA is not null && YcSlotB is not null && YcSlotC is not null && YcSlotD is not null;

    /// <summary>
    /// Unsubscribes each slot's entry before cleaning the element, so the entry no longer calls
    /// back into this rail.
    /// </summary>
    public void Cleanup()
    {
        for (var i = 0; i < MaximalRailSlots; i++)
        {
            if (this[i].YcItem is not null)
                this[i].YcItem.ItemChanged -= OnSlotChanged;
            this[i].Cleanup();
        }
    }

    private void FillSlotA(YarnCarrierColorElementItem colorElementItem)
    {
        YcSlotA = colorElementItem;
        if (YcSlotA.YcItem is not null)
            YcSlotA.YcItem.ItemChanged += OnSlotChanged;
    }

    private void FillSlotB(YarnCarrierColorElementItem colorElementItem)
    {
        YcSlotB = colorElementItem;
        if (YcSlotB.YcItem is not null)
            YcSlotB.YcItem.ItemChanged += OnSlotChanged;
    }

    private void FillSlotC(YarnCarrierColorElementItem colorElementItem)
    {
        YcSlotC = colorElementItem;
        if (YcSlotC.YcItem is not null)
            YcSlotC.YcItem.ItemChanged += OnSlotChanged;
    }

    private void FillSlotD(YarnCarrierColorElementItem colorElementItem)
    {
        YcSlotD = colorElementItem;
        if (YcSlotD.YcItem is not null)
            YcSlotD.YcItem.ItemChanged += OnSlotChanged;
    }

    /// <summary>
    /// Positions 0 to 3 select slots A to D; any other value is ignored. Each fill subscribes to
    /// the entry held at that moment.
    /// </summary>
    public void FillSlot(YarnCarrierColorElementItem colorElementItem, byte trackPosition)
    {
        switch (trackPosition)
        {
            case 0:
                FillSlotA(colorElementItem);
                break;
            case 1:
                FillSlotB(colorElementItem);
                break;
            case 2:
                FillSlotC(colorElementItem);
                break;
            case 3:
                FillSlotD(colorElementItem);
                break;
        }
    }

    /// <summary>
    /// Takes the first empty slot in the order A, B, C, D; an element added to a full rail is
    /// ignored.
    /// </summary>
    public void FillSlots(YarnCarrierColorElementItem colorElementItem)
    {
        if (YcSlotA is null)
            FillSlotA(colorElementItem);
        else if (YcSlotB is null)
            FillSlotB(colorElementItem);
        else if (YcSlotC is null)
            FillSlotC(colorElementItem);
        else if (YcSlotD is null)
            FillSlotD(colorElementItem);
    }

    /// <summary>
    /// Used by the control view model after DetatchEventsFromYcItems and reassignment, so it
    /// subscribes to the entries now held by the slots, then refreshes the rail.
    /// </summary>
    internal void AttatchEventsFromYcItems()
    {
        if (YcSlotA.YcItem is not null)
            YcSlotA.YcItem.ItemChanged += OnSlotChanged;
        if (YcSlotB.YcItem is not null)
            YcSlotB.YcItem.ItemChanged += OnSlotChanged;
        if (YcSlotC.YcItem is not null)
            YcSlotC.YcItem.ItemChanged += OnSlotChanged;
        if (YcSlotD.YcItem is not null)
            YcSlotD.YcItem.ItemChanged += OnSlotChanged;
        OnAllPropertiesChanged();
    }

    internal void DetatchEventsFromYcItems()
    {
        for (var i = 0; i < MaximalRailSlots; i++)
            if (this[i].YcItem is not null)
                this[i].YcItem.ItemChanged -= OnSlotChanged;
    }

    /// <summary>
    /// At position p the four slots get B(7-p) through B(10-p), so 0 gives B07 to B10, 2 gives B05
    /// to B08 and 4 gives B03 to B06. Any other stored position gives BasePosition.Zero.
    /// </summary>
    private BasePosition GetBasePosition(YarnCarrierOrder slotYarnCarrierOrder)
    {
        var result = BasePosition.Zero;
        switch (railBasePosition)
        {
            case 0:
                switch (slotYarnCarrierOrder)
                {
                    case YarnCarrierOrder.First:
                        result = BasePosition.B07;
                        break;
                    case YarnCarrierOrder.Second:
                        result = BasePosition.B08;
                        break;
                    case YarnCarrierOrder.Third:
                        result = BasePosition.B09;
                        break;
                    case YarnCarrierOrder.Fourth:
                        result = BasePosition.B10;
                        break;
                }

                break;
            case 1:
                switch (slotYarnCarrierOrder)
                {
                    case YarnCarrierOrder.First:
                        result = BasePosition.B06;
                        break;
                    case YarnCarrierOrder.Second:
                        result = BasePosition.B07;
                        break;
                    case YarnCarrierOrder.Third:
                        result = BasePosition.B08;
                        break;
                    case YarnCarrierOrder.Fourth:
                        result = BasePosition.B09;
                        break;
                }

                break;
            case 2:
                switch (slotYarnCarrierOrder)
                {
                    case YarnCarrierOrder.First:
                        result = BasePosition.B05;
                        break;
                    case YarnCarrierOrder.Second:
                        result = BasePosition.B06;
                        break;
                    case YarnCarrierOrder.Third:
                        result = BasePosition.B07;
                        break;
                    case YarnCarrierOrder.Fourth:
                        result = BasePosition.B08;
                        break;
                }

                break;
            case 3:
                switch (slotYarnCarrierOrder)
                {
                    case YarnCarrierOrder.First:
                        result = BasePosition.B04;
                        break;
                    case YarnCarrierOrder.Second:
                        result = BasePosition.B05;
                        break;
                    case YarnCarrierOrder.Third:
                        result = BasePosition.B06;
                        break;
                    case YarnCarrierOrder.Fourth:
                        result = BasePosition.B07;
                        break;
                }

                break;
            case 4:
                switch (slotYarnCarrierOrder)
                {
                    case YarnCarrierOrder.First:
                        result = BasePosition.B03;
                        break;
                    case YarnCarrierOrder.Second:
                        result = BasePosition.B04;
                        break;
                    case YarnCarrierOrder.Third:
                        result = BasePosition.B05;
                        break;
                    case YarnCarrierOrder.Fourth:
                        result = BasePosition.B06;
                        break;
                }

                break;
        }

        return result;
    }

    /// <summary>
    /// The inverse of GetBasePosition, read from slot D alone, because the fourth slot gets
    /// B(10-p). B10 maps to 0 and B06 to 4; any other value, or no slot D entry, gives 2.
    /// </summary>
    private int GetRailPosition()
    {
        var railBaseDisplayPosition = 2;
        if (YcSlotD?.YcItem is not null)
            switch (YcSlotD.YcItem.BasePosition)
            {
                case BasePosition.B06:
                    railBaseDisplayPosition = 4;
                    break;
                case BasePosition.B07:
                    railBaseDisplayPosition = 3;
                    break;
                case BasePosition.B08:
                    railBaseDisplayPosition = 2;
                    break;
                case BasePosition.B09:
                    railBaseDisplayPosition = 1;
                    break;
                case BasePosition.B10:
                    railBaseDisplayPosition = 0;
                    break;
            }

        return railBaseDisplayPosition;
    }

    /// <summary>
    /// IsValid depends on every slot's entry, so any entry change refreshes the rail and each
    /// filled slot, including its visibility.
    /// </summary>
    private void OnSlotChanged(object sender, System.EventArgs<TableItemRefYcProperties> e)
    {
        OnAllPropertiesChanged();
        if (YcSlotA is not null)
            YcSlotA.OnYcItemChanged();
        if (YcSlotB is not null)
            YcSlotB.OnYcItemChanged();
        if (YcSlotC is not null)
            YcSlotC.OnYcItemChanged();
        if (YcSlotD is not null)
            YcSlotD.OnYcItemChanged();
    }

    /// <summary>
    /// The four writes happen between StartTransaction and CloseTransaction under the one
    /// YarnCarrierItemsSetBasePosition id.
    /// </summary>
    private void SetBasePosition()
    {
        var dataManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
        dataManager.StartTransaction(TransactionId.YarnCarrierItemsSetBasePosition, Guid.Empty);
        dataManager.StartTask();
        SetBasePositionToSlots(YcSlotA, YarnCarrierOrder.First);
        SetBasePositionToSlots(YcSlotB, YarnCarrierOrder.Second);
        SetBasePositionToSlots(YcSlotC, YarnCarrierOrder.Third);
        SetBasePositionToSlots(YcSlotD, YarnCarrierOrder.Fourth);
        dataManager.CloseTransaction();
    }

    /// <summary>
    /// A slot without an entry is skipped, and the other slots are still written.
    /// </summary>
    private void SetBasePositionToSlots(YarnCarrierColorElementItem slot, YarnCarrierOrder slotYarnCarrierOrder)
    {
        if (slot.YcItem is not null)
            slot.YcItem.BasePosition = GetBasePosition(slotYarnCarrierOrder);
    }
}
