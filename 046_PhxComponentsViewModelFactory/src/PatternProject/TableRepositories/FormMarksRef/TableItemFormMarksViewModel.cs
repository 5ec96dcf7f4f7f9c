/*
 * Presents one form-mark data row for editing and display. Each setter writes to the data item
 * inside a transaction, and only when the value really changes. Notifications do not come from the
 * setters: the data item raises TableItemChanged, and OnTableItemChanged turns that into property
 * notifications, refreshes the cached knitting action identifier, and forwards the change both to
 * this item's ItemChanged listeners and to the parent table. A mark points to either a knitting
 * element or a pattern element, and setting a non-empty value on one side clears the other. Index
 * is the item's position in the table and drives IndicatorText and sorting.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Media;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkAlignment;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;
using static Phx.Components.ViewModelFactory.Factory;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;

[DebuggerDisplay("{DebuggerDisplay}")]
public class TableItemFormMarksViewModel : TableItemRefBaseViewModel<TableFormMarksViewModel, ITableItemRefFormMarks>, ITableItemFormMarksViewModel
{
    #region constructors
    public TableItemFormMarksViewModel(TableFormMarksViewModel parentViewModel, ITableItemRefFormMarks tableDataItem) : base(parentViewModel, tableDataItem)
    {
        DataItem.TableItemChanged += OnTableItemChanged;
        // The parent has not added this item yet, so a table holding 3 items gives the new one
        // Index 4; the first item gets 1.
        Index = ParentViewModel.InternalItems.Count + 1;
    }
    #endregion

    #region properties
    public string DebuggerDisplay => $"{"TableItemFormMarksViewModel"} {"Key"} : {Key.Key}";

    public ISinglePatternDataViewModel? SinglePatternDataViewModel => this.ParentViewModel.SinglePatternDataViewModel;

    [JetBrains.Annotations.NotNull]
    public DataColor ItemColor
    {
        get => DataItem.ItemColor;
        set
        {
            if (ItemColor != value)
                TransactionManagerHelper.UseTransaction(TransactionId.ItemColorChange, () => DataItem.ItemColor = value);
        }
    }

    public UnionKeKeyOrId KnittingElement
    {
        get => DataItem.KnittingElement;
        set
        {
            // A value equal to the current one is ignored, so no transaction is opened and no
            // change event follows.
            if (KnittingElement != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ItemColorChange, () => DataItem.KnittingElement = value);
                // A non-empty knitting element clears the pattern element through its own setter,
                // which opens a second transaction.
                if (!value.IsEmpty)
                    PatternElement = default;
            }
        }
    }

    public UnionKeyOrId PatternElement
    {
        get => DataItem.PatternElement;
        set
        {
            if (PatternElement != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ItemColorChange, () => DataItem.PatternElement = value);
                // The same exclusion from the other side: a non-empty pattern element clears the
                // knitting element.
                if (!value.IsEmpty)
                    KnittingElement = default;
            }
        }
    }

    /// <summary>
    /// The order of assignment in the setter decides which side survives: if both parts are
    /// non-empty, setting PatternElement second clears the KnittingElement that was just written,
    /// so the pattern element wins.
    /// </summary>
    public (UnionKeKeyOrId KnittingElement , UnionKeyOrId PatternElement) ContentTupleForCopyPaste
    {
        get => new(KnittingElement, PatternElement);
        set
        {
            KnittingElement = value.Item1;
            PatternElement = value.Item2;
        }
    }

    public ShapeSideAnchor Anchor
    {
        get => DataItem.Anchor;
        set
        {
            if (Anchor != value)
                TransactionManagerHelper.UseTransaction(TransactionId.ItemColorChange, () => DataItem.Anchor = value);
        }
    }

    /// <summary>
    /// Index lives only in this view model and is not stored in the data item, so it is set without
    /// a transaction.
    /// </summary>
    public int Index
    {
        get => this.index;
        set
        {
            if (Index != value)
            {
                this.index = value;
                // IndicatorText is computed from Index, so it has to be announced together with
                // it.
                OnPropertyChanged(() => IndicatorText);
                OnAutoPropertyChanged();
            }
        }
    }

    #region used for sorting
    /// <summary>
    /// These members return constants or copy Index, which gives every form mark the same sorting
    /// shape as other table items.
    /// </summary>
    public int SortIndex => Index;

    public string IndicatorIconResource => string.Empty;

    public bool IsUsedInSintralFunction => false;

    public string DisplayText => string.Empty;
    #endregion

    public short OffsetX
    {
        get => DataItem.OffsetX;
        set
        {
            if (OffsetX != value)
                TransactionManagerHelper.UseTransaction(TransactionId.ItemColorChange, () => DataItem.OffsetX = value);
        }
    }

    public short OffsetY
    {
        get => DataItem.OffsetY;
        set
        {
            if (OffsetY != value)
                TransactionManagerHelper.UseTransaction(TransactionId.ItemColorChange, () => DataItem.OffsetY = value);
        }
    }

    public ushort ZIndex
    {
        get => DataItem.ZIndex;
        set
        {
            if (ZIndex != value)
                TransactionManagerHelper.UseTransaction(TransactionId.ItemColorChange, () => DataItem.ZIndex = value);
        }
    }

    public IEnumerable<IShapeMarkAlignmentItemViewModel> ShapeSideAnchorItems => ViewModel.Factory.GetShapeMarkAlignmentViewModel().Items;

    /// <summary>
    /// Built on first read and cached; when no knitting element is set, the pattern element is
    /// converted into the same key type and flagged as a pattern element.
    /// </summary>
    public IKnittingActionIdentifierViewModel KnittingElementKnittingActionIdentifierViewModel
    {
        get
        {
            if (this.fadeoutKeKnittingActionIdentifierViewModel == null)
            {
                UnionKeKeyOrId fadeoutKeKeyOrId = KnittingElement;
                bool isPatternElement = false;
                if (fadeoutKeKeyOrId.IsEmpty)
                {
                    fadeoutKeKeyOrId = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(PatternElement);
                    isPatternElement = true;
                }

                this.fadeoutKeKnittingActionIdentifierViewModel = new KnittingActionIdentifierViewModel(
                    ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel,
                    fadeoutKeKeyOrId,
                    isPatternElement,
                    false);
            }
            return this.fadeoutKeKnittingActionIdentifierViewModel;
        }
    }
    #endregion

    #region fields
    /// <summary>
    /// Stays null until KnittingElementKnittingActionIdentifierViewModel is first read;
    /// UpdateKnittingAction changes it only once it exists.
    /// </summary>
    private KnittingActionIdentifierViewModel fadeoutKeKnittingActionIdentifierViewModel;
    private int index = default;
    private readonly UiWeakEvent itemChangedUiWeakEvent = new();
    #endregion

    #region events
    public event EventHandler<EventArgs<TableItemRefFormMarksProperties>>? ItemChanged
    {
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }
    #endregion

    #region IHighlightMouseOverInformation
    /// <summary>
    /// A color set here that differs from the current one becomes a new DataColor and goes through
    /// ItemColor, so it is written in a transaction like any other edit.
    /// </summary>
    public Color IndicatorColor
    {
        get => ItemColor.Color;
        set
        {
            if (ItemColor.Color != value)
                ItemColor = new DataColor(value);
        }
    }

    public string IndicatorText => Index.ToString();
    #endregion

    #region methods
    /// <summary>
    /// Two form marks are ordered by key difference, e.g. keys 7 and 3 give 4, so key 3 sorts
    /// first; other objects use the base comparison.
    /// </summary>
    public override int CompareTo(object? obj) => obj is TableItemFormMarksViewModel model ? Key.Key - model.Key.Key : base.CompareTo(obj);

    /// <summary>
    /// Unhooks from the data item so it stops calling this object, then removes all ItemChanged
    /// subscribers.
    /// </summary>
    public override void Cleanup()
    {
        DataItem.TableItemChanged -= OnTableItemChanged;
        itemChangedUiWeakEvent.Clear();
    }

    /// <summary>
    /// Both the knitting element and the pattern element cases refresh the identifier, because
    /// either one can decide which key it shows.
    /// </summary>
    private void OnTableItemChanged(object? sender, EventArgs<TableItemRefFormMarksProperties> eventArgs)//wird von Datamodel aufgerufen
    {
        switch (eventArgs.Argument)
        {
            case TableItemRefFormMarksProperties.Key:
                OnPropertyChanged(() => Key);
                break;
            case TableItemRefFormMarksProperties.ItemColor:
                OnPropertyChanged(() => ItemColor);
                OnPropertyChanged(() => IndicatorColor);
                break;
            case TableItemRefFormMarksProperties.KnittingElement:
                OnPropertyChanged(() => KnittingElement);
                UpdateKnittingAction();
                break;
            case TableItemRefFormMarksProperties.PatternElement:
                OnPropertyChanged(() => PatternElement);
                UpdateKnittingAction();
                break;
            case TableItemRefFormMarksProperties.Anchor:
                OnPropertyChanged(() => Anchor);
                break;
            case TableItemRefFormMarksProperties.OffsetX:
                OnPropertyChanged(() => OffsetX);
                break;
            case TableItemRefFormMarksProperties.OffsetY:
                OnPropertyChanged(() => OffsetY);
                break;
            case TableItemRefFormMarksProperties.ZIndex:
                OnPropertyChanged(() => ZIndex);
                break;
            default:
                break;
        }

        // These two calls run for every argument, including ones not listed in the switch, so
        // listeners always learn about the change.
        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefFormMarksProperties>(eventArgs.Argument));
        ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefFormMarksProperties>(eventArgs.Argument));
    }

    /// <summary>
    /// Uses the same fallback as the lazy getter, so a cached identifier matches what a new one
    /// would show; with no cached identifier there is nothing to update.
    /// </summary>
    private void UpdateKnittingAction()
    {
        UnionKeKeyOrId fadeoutKeKeyOrId = KnittingElement;
        bool isPatternElement = false;
        if (fadeoutKeKeyOrId.IsEmpty)
        {
            fadeoutKeKeyOrId = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(PatternElement);
            isPatternElement = true;
        }

        if (this.fadeoutKeKnittingActionIdentifierViewModel != null)
        {
            // IsPatternElement is set before the key, so the key is read under the right kind once
            // it is assigned.
            this.fadeoutKeKnittingActionIdentifierViewModel.IsPatternElement = isPatternElement;
            this.fadeoutKeKnittingActionIdentifierViewModel.UnionKeKeyOrId = fadeoutKeKeyOrId;
        }
    }
    #endregion
}
