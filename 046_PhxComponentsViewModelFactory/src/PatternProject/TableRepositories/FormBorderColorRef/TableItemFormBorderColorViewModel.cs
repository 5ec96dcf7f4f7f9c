/*
 * Presents one row of a form border color table to the UI. Each data-backed setter compares
 * against the current data value and, only when it differs, writes the data item inside a
 * ChangeFormBorderColorItem transaction. These setters raise no notifications themselves; the
 * constructor subscribes to the data item's TableItemChanged, and OnTableItemChanged turns each
 * reported property into the matching property notifications, refreshes any cached knitting action
 * identifier view models, and then raises this item's ItemChanged and the parent table's. Cleanup
 * unsubscribes from the data item and clears this item's subscribers.
 */
using System;
using System.Diagnostics;
using System.Linq;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.StaticRepositories.DirectionType;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef
{
  [DebuggerDisplay("{DebuggerDisplay}")]
  public class TableItemFormBorderColorViewModel : TableItemRefBaseViewModel<TableFormBorderColorViewModel, ITableItemRefFormBorderColor>, ITableItemFormBorderColorViewModel
  {
    /// <summary>
    /// Supplies the direction choices that DirectionTypeItemViewModel searches and maps back to
    /// Direction.
    /// </summary>
    public IDirectionTypeViewModel DirectionTypeViewModel { get; } = ViewModel.Factory.GetDirectionTypeViewModel();

    /// <summary>
    /// Both identifier view models stay null until first read; the update methods refresh them only
    /// once they exist.
    /// </summary>
    private KnittingActionIdentifierViewModel fadeoutJacquardKnittingActionIdentifierViewModel;
    private KnittingActionIdentifierViewModel fadeoutKeKnittingActionIdentifierViewModel;
    /// <summary>
    /// 1-based position shown as IndicatorText.
    /// </summary>
    private int index;
    private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

    public TableItemFormBorderColorViewModel(TableFormBorderColorViewModel parentViewModel, ITableItemRefFormBorderColor tableDataItem) : base(parentViewModel, tableDataItem)
    {
      this.DataItem.TableItemChanged += this.OnTableItemChanged;
      // The parent adds this item only after construction, so the count plus one is its position:
      // in an empty table the first item gets 1, and with two items present the next gets 3.
      this.Index = ParentViewModel.InternalItems.Count + 1;
    }

    public string DebuggerDisplay => $"{nameof(TableItemFormBorderColorViewModel)} {nameof(this.Key)} : {this.Key.Key}";
    public ISinglePatternDataViewModel SinglePatternDataViewModel => this.ParentViewModel.SinglePatternDataViewModel;
    public ITableStitchLengthViewModel TableStitchLengthViewModel => this.ParentViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel;

    /// <summary>Gets or sets the <see cref="Color"/>.</summary>
    [NotNull]
    public DataColor ItemColor
    {
      get => this.DataItem.ItemColor;

      set
      {
        if(this.ItemColor != value)
        {
          // Notifications for this change come from OnTableItemChanged, not from this setter.
          TransactionManagerHelper.UseTransaction(TransactionId.ChangeFormBorderColorItem, () => this.DataItem.ItemColor = value);
        }
      }
    }

    /// <inheritdoc/>
    public int Index
    {
      get => this.index;

      set
      {
        if(this.Index != value)
        {
          this.index = value;
          // IndicatorText is derived from Index, so it must be announced whenever Index changes.
          this.OnPropertyChanged(() => this.IndicatorText);
          this.OnAutoPropertyChanged();
        }
      }
    }

    public int SortIndex => this.Index;
    public bool IsUsedInSintralFunction => false;
    public string IndicatorIconResource => string.Empty;
    public string DisplayText => string.Empty;

    /// <inheritdoc/>
    public DirectionType Direction
    {
      get => this.DataItem.Direction;

      set
      {
        if(this.Direction != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.ChangeFormBorderColorItem, () => this.DataItem.Direction = value);
        }
      }
    }

    public IDirectionTypeItemViewModel DirectionTypeItemViewModel
    {
      // Finds the list entry whose value matches Direction; gives null when no entry has that
      // value.
      get => this.DirectionTypeViewModel.Items.FirstOrDefault(m => m.Value.HasValue && m.Value.Value == this.Direction);

      set
      {
        // A null selection or an entry without a value is ignored and leaves Direction unchanged.
        if(value != null && value.Value.HasValue && this.Direction != value.Value.Value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.ChangeFormBorderColorItem, () => this.DataItem.Direction = value.Value.Value);
        }
      }
    }

    /// <inheritdoc cref="ITableVariationViewModel.FadeoutKnittingElementKeyOrId"/>
    public UnionKeKeyOrId FadeoutKnittingElementKeyOrId
    {
      get => this.DataItem.FadeoutKnittingElementKeyOrId;

      set
      {
        if(this.FadeoutKnittingElementKeyOrId != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.ChangeFormBorderColorItem, () => this.DataItem.FadeoutKnittingElementKeyOrId = value);

          // The knitting element and pattern element fadeouts are kept exclusive: a non-empty
          // value here resets the pattern element fadeout to its default through its own setter,
          // which runs its own transaction.
          if(!value.IsEmpty)
          {
            this.FadeoutPatternElementKeyOrId = default;
          }
        }
      }
    }

    /// <inheritdoc cref="ITableVariationViewModel.FadeoutPatternElementKeyOrId"/>
    public UnionKeyOrId FadeoutPatternElementKeyOrId
    {
      get => this.DataItem.FadeoutPatternElementKeyOrId;

      set
      {
        if(this.FadeoutPatternElementKeyOrId != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.ChangeFormBorderColorItem, () => this.DataItem.FadeoutPatternElementKeyOrId = value);

          // The counterpart of the knitting element rule: a non-empty pattern element fadeout
          // resets the knitting element fadeout to its default.
          if(!value.IsEmpty)
          {
            this.FadeoutKnittingElementKeyOrId = default;
          }
        }
      }
    }

    public (UnionKeKeyOrId, UnionKeyOrId) FadeoutTupleForCopyPaste
    {
      get => (this.FadeoutKnittingElementKeyOrId, this.FadeoutPatternElementKeyOrId);

      set
      {
        // Order matters: the knitting element part is applied first, so a non-empty pattern
        // element part, applied second, can reset it through the exclusivity rule.
        this.FadeoutKnittingElementKeyOrId = value.Item1;
        this.FadeoutPatternElementKeyOrId = value.Item2;
      }
    }

    /// <inheritdoc cref="ITableVariationViewModel.FadeoutJacquardKnittingElementKeyOrId"/>
    public UnionKeKeyOrId FadeoutJacquardKnittingElementKeyOrId
    {
      get => this.DataItem.FadeoutJacquardKnittingElementKeyOrId;

      set
      {
        if(this.FadeoutJacquardKnittingElementKeyOrId != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.ChangeFormBorderColorItem, () => this.DataItem.FadeoutJacquardKnittingElementKeyOrId = value);
        }
      }
    }

    /// <inheritdoc cref="ITableVariationViewModel.FadeoutJacquardWidth"/>
    public ushort FadeoutJacquardWidth
    {
      get => this.DataItem.FadeoutJacquardWidth;

      set
      {
        if(this.FadeoutJacquardWidth != value)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.ChangeFormBorderColorItem, () => this.DataItem.FadeoutJacquardWidth = value);
        }
      }
    }

    public IKnittingActionIdentifierViewModel FadeoutKeKnittingActionIdentifierViewModel
    {
      get
      {
        // Built on first read from the knitting element fadeout; when that is empty, the pattern
        // element fadeout is converted and flagged as a pattern element. Later changes update this
        // same instance through UpdateFadeoutKnittingAction instead of replacing it.
        if(this.fadeoutKeKnittingActionIdentifierViewModel == null)
        {
          UnionKeKeyOrId unionKeKeyOrId = this.FadeoutKnittingElementKeyOrId;
          bool fadeoutIsPatternElement = false;

          if(unionKeKeyOrId.IsEmpty)
          {
            unionKeKeyOrId = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(this.FadeoutPatternElementKeyOrId);
            fadeoutIsPatternElement = true;
          }

          this.fadeoutKeKnittingActionIdentifierViewModel = new KnittingActionIdentifierViewModel(this.ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel, unionKeKeyOrId, fadeoutIsPatternElement);
        }

        return this.fadeoutKeKnittingActionIdentifierViewModel;
      }
    }

    public IKnittingActionIdentifierViewModel FadeoutJacquardKnittingActionIdentifierViewModel
    {
      get
      {
        if(this.fadeoutJacquardKnittingActionIdentifierViewModel == null)
        {
          // The jacquard fadeout is always a knitting element, so the pattern element flag is
          // false.
          this.fadeoutJacquardKnittingActionIdentifierViewModel = new KnittingActionIdentifierViewModel(this.ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel, this.FadeoutJacquardKnittingElementKeyOrId, false);
        }

        return this.fadeoutJacquardKnittingActionIdentifierViewModel;
      }
    }

    public Key16 StitchLengthKeyFront
    {
      get => this.DataItem.StitchLengthKeyFront;

      set
      {
        // Only the Key members are compared, so a value whose Key equals the current one is not
        // written even if it differs otherwise.
        if(this.StitchLengthKeyFront.Key != value.Key)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.ChangeFormBorderColorItem, () => this.DataItem.StitchLengthKeyFront = value);
        }
      }
    }

    public Key16 StitchLengthKeyRear
    {
      get => this.DataItem.StitchLengthKeyRear;

      set
      {
        if(this.StitchLengthKeyRear.Key != value.Key)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.ChangeFormBorderColorItem, () => this.DataItem.StitchLengthKeyRear = value);
        }
      }
    }

    public Key16 FormPieceKey
    {
      get => this.DataItem.FormPieceKey;

      set
      {
        if(this.FormPieceKey.Key != value.Key)
        {
          TransactionManagerHelper.UseTransaction(TransactionId.ChangeFormBorderColorItem, () => this.DataItem.FormPieceKey = value);
        }
      }
    }

    #region IComparable Members

    /// <inheritdoc/>
    public override int CompareTo(object obj) => (obj is TableItemFormBorderColorViewModel comareTo) ? this.Key.Key - comareTo.Key.Key : base.CompareTo(obj);

    #endregion

    #region Events

    /// <inheritdoc/>
    public event EventHandler<EventArgs<TableItemRefFormBorderColorProperties>> ItemChanged
    {
      add => this.itemChangedUiWeakEvent.Add(value);
      remove => this.itemChangedUiWeakEvent.Remove(value);
    }

    #endregion

    public System.Windows.Media.Color IndicatorColor
    {
      get => this.ItemColor.Color;

      // Goes through ItemColor, so the same unchanged-value check and transaction apply.
      set
      {
        if(this.ItemColor.Color != value)
        {
          this.ItemColor = new DataColor(value);
        }
      }
    }

    public string IndicatorText => this.Index.ToString();

    /// <summary>Cleanups the instance.</summary>
    public override void Cleanup()
    {
      // Detaching the handler stops the data item from calling back into this view model after
      // cleanup.
      this.DataItem.TableItemChanged -= this.OnTableItemChanged;
      this.itemChangedUiWeakEvent.Clear();
    }

    private void OnTableItemChanged(object sender, EventArgs<TableItemRefFormBorderColorProperties> eventArgs)
    {
      switch(eventArgs.Argument)
      {
        case TableItemRefFormBorderColorProperties.Key:
          this.OnPropertyChanged(() => this.Key);
          break;

        // IndicatorColor is derived from ItemColor, so both are announced.
        case TableItemRefFormBorderColorProperties.ItemColor:
          this.OnPropertyChanged(() => this.ItemColor);
          this.OnPropertyChanged(() => this.IndicatorColor);
          break;

        case TableItemRefFormBorderColorProperties.Direction:
          this.OnPropertyChanged(() => this.Direction);
          this.OnPropertyChanged(() => this.DirectionTypeItemViewModel);
          break;

        case TableItemRefFormBorderColorProperties.FadeoutKnittingElementKeyOrId:
          this.OnPropertyChanged(() => this.FadeoutKnittingElementKeyOrId);
          // Keeps the cached fadeout identifier in step with the new key.
          this.UpdateFadeoutKnittingAction();
          break;

        case TableItemRefFormBorderColorProperties.FadeoutPatternElementKeyOrId:
          this.OnPropertyChanged(() => this.FadeoutPatternElementKeyOrId);
          this.UpdateFadeoutKnittingAction();
          break;

        case TableItemRefFormBorderColorProperties.FadeoutJacquardKnittingElementKeyOrId:
          this.OnPropertyChanged(() => this.FadeoutJacquardKnittingElementKeyOrId);
          this.UpdateJacquardFadeout();
          break;

        case TableItemRefFormBorderColorProperties.FadeoutJacquardWidth:
          this.OnPropertyChanged(() => this.FadeoutJacquardWidth);
          break;

        case TableItemRefFormBorderColorProperties.StitchLengthKeyFront:
          this.OnPropertyChanged(() => this.StitchLengthKeyFront);
          break;

        case TableItemRefFormBorderColorProperties.StitchLengthKeyRear:
          this.OnPropertyChanged(() => this.StitchLengthKeyRear);
          break;

        case TableItemRefFormBorderColorProperties.FormPieceKey:
          this.OnPropertyChanged(() => this.FormPieceKey);
          break;
      }

      // Runs for every reported property, including ones without a case above, so listeners on the
      // item and on the table are always informed.
      this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefFormBorderColorProperties>(eventArgs.Argument));
      this.ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefFormBorderColorProperties>(eventArgs.Argument));
    }

    /// <summary>
    /// Repeats the getter's fallback from the knitting element fadeout to the converted pattern
    /// element fadeout, but does nothing until the identifier has been created by a first read.
    /// </summary>
    private void UpdateFadeoutKnittingAction()
    {
      UnionKeKeyOrId unionKeKeyOrId = this.FadeoutKnittingElementKeyOrId;
      bool isPatternElement = false;

      if(unionKeKeyOrId.IsEmpty)
      {
        unionKeKeyOrId = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(this.FadeoutPatternElementKeyOrId);
        isPatternElement = true;
      }

      if(this.fadeoutKeKnittingActionIdentifierViewModel != null)
      {
        this.fadeoutKeKnittingActionIdentifierViewModel.IsPatternElement = isPatternElement;
        this.fadeoutKeKnittingActionIdentifierViewModel.UnionKeKeyOrId = unionKeKeyOrId;
      }
    }

    private void UpdateJacquardFadeout()
    {
      // Does nothing if the jacquard identifier has never been read.
      if(this.fadeoutJacquardKnittingActionIdentifierViewModel != null)
      {
        this.fadeoutJacquardKnittingActionIdentifierViewModel.UnionKeKeyOrId = this.FadeoutJacquardKnittingElementKeyOrId;
      }
    }
  }
}
