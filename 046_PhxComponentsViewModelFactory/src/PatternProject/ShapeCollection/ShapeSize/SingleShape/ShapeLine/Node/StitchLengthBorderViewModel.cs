/*
 * Exposes the front and rear stitch-length border settings of one shape line node. Each side has a
 * nullable table key and a nullable width, read from and written to the parent line's data item.
 * Writes run inside a transaction and are skipped when the value is unchanged. When this line has
 * no value of its own, the effective default comes from its main line (for keys, only on a sub
 * line) and otherwise from the shared default values. Changes from the parent line, the main line
 * and the default values all go through the same refresh steps: drop cached table lookups, update
 * any existing usage view models, then raise ItemChanged for the affected property.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;

/// <summary>
/// Front and rear follow the same pattern in every member, so a change to front handling usually
/// needs the matching rear change.
/// </summary>
public class StitchLengthBorderViewModel
   : BaseNodeViewModel,
      IStitchLengthBorderViewModel
{
   /// <summary>
   /// Table items resolved from the default keys and cached on first read; the handlers null them
   /// whenever a default key may have changed, so the next read searches again.
   /// </summary>
   private ITableItemStitchLengthViewModel? defaultFrontViewModel;
   private ITableItemStitchLengthViewModel? defaultRearViewModel;
   /// <summary>
   /// Table items for this line's own keys, cached the same way and cleared whenever the stored key
   /// changes.
   /// </summary>
   private ITableItemStitchLengthViewModel? frontViewModel;
   private ITableItemStitchLengthViewModel? rearViewModel;
   /// <summary>
   /// Created lazily with the keys current at that moment; after that, the change handlers keep
   /// their StitchLengthKey and DefaultStitchLengthKey up to date.
   /// </summary>
   private StitchLengthUsageWithInheritanceViewModel? stitchLengthUsageFrontViewModel;
   private StitchLengthUsageWithInheritanceViewModel? stitchLengthUsageRearViewModel;

   public StitchLengthBorderViewModel(TableItemShapeLineViewModel parentViewModel, IDefaultShapeLineValuesViewModel defaultShapeLineValuesViewModel)
      : base(parentViewModel, defaultShapeLineValuesViewModel)
   {
      // Own data changes arrive through the parent line. Main line changes are watched only when a
      // main line exists, and Cleanup removes both subscriptions the same way.
      ParentViewModel.ItemChanged += OnParentViewModelChanged;
      if (MainLine != null)
      {
         MainLine.ItemChanged += OnMainLineChanged;
      }
   }

   /// <summary>
   /// Handlers are kept in itemChangedUiWeakEvent rather than in a delegate field. The argument
   /// names which border property changed.
   /// </summary>
   public event EventHandler<EventArgs<StitchLengthBorderProperties>> ItemChanged
   {
      add => itemChangedUiWeakEvent.Add(value);
      remove => itemChangedUiWeakEvent.Remove(value);
   }


   /// <summary>
   /// Climbs five parents to the ancestor that owns the stitch length table. Because of the
   /// null-forgiving operators, a missing ancestor throws NullReferenceException instead of
   /// yielding null.
   /// </summary>
   public ITableStitchLengthViewModel TableStitchLengthViewModel => ParentViewModel.ParentViewModel!.ParentViewModel!.ParentViewModel!.ParentViewModel!.ParentViewModel!.TableStitchLengthViewModel;

   /// <summary>
   /// A failed lookup stores null, so ??= runs the search again on every read until a matching item
   /// exists.
   /// </summary>
   public ITableItemStitchLengthViewModel DefaultFrontViewModel =>
      defaultFrontViewModel ??= TableStitchLengthViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(DefaultKeyFront));

   public ITableItemStitchLengthViewModel DefaultRearViewModel =>
      defaultRearViewModel ??= TableStitchLengthViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(DefaultKeyRear));
   /// <summary>
   /// Built once with the keys at first access. Later key changes are pushed into this instance by
   /// the event handlers instead of recreating it.
   /// </summary>
   public IStitchLengthUsageWithInheritanceViewModel StitchLengthUsageFrontViewModel =>
      stitchLengthUsageFrontViewModel ??= new StitchLengthUsageWithInheritanceViewModel(TableStitchLengthViewModel, KeyFront, DefaultKeyFront);

   public IStitchLengthUsageWithInheritanceViewModel StitchLengthUsageRearViewModel =>
      stitchLengthUsageRearViewModel ??= new StitchLengthUsageWithInheritanceViewModel(TableStitchLengthViewModel, KeyRear, DefaultKeyRear);
   /// <inheritdoc />
   public Key16 DefaultKeyFront => ParentViewModel.IsSubLine && MainLine != null && MainLine.StitchLengthBorderViewModel.KeyFront.HasValue
      ? MainLine.StitchLengthBorderViewModel.KeyFront.Value
      : DefaultShapeLineValuesViewModel.StitchLengthBorderKeyFront;

   /// <inheritdoc />
   public Key16 DefaultKeyRear => ParentViewModel.IsSubLine && MainLine != null && MainLine.StitchLengthBorderViewModel.KeyRear.HasValue
      ? MainLine.StitchLengthBorderViewModel.KeyRear.Value
      : DefaultShapeLineValuesViewModel.StitchLengthBorderKeyRear;
   /// <inheritdoc />
   public ushort DefaultWidthFront => WidthFront ?? (MainLine != null
                                                          ? MainLine.StitchLengthBorderViewModel.DefaultWidthFront
                                                          : DefaultShapeLineValuesViewModel.StitchLengthBorderWidthFront);
   /// <inheritdoc />
   public ushort DefaultWidthRear => WidthRear ?? (MainLine != null
                                                        ? MainLine.StitchLengthBorderViewModel.DefaultWidthRear
                                                        : DefaultShapeLineValuesViewModel.StitchLengthBorderWidthRear);
   /// <inheritdoc />
   public ITableItemStitchLengthViewModel? FrontViewModel => KeyFront.HasValue ? frontViewModel ??= TableStitchLengthViewModel.Items.FirstOrDefault(MatchesKeyFront) : null;

   /// <inheritdoc />
   public Key16? KeyFront
   {
      // Keys and widths are read straight from the parent's data item, so null means the value is
      // not set on this line and a default applies.
      get => ParentViewModel.DataItem.StitchLengthBorderKeyFront;
      set
      {
         // Nullable Equals treats two nulls as equal, so assigning null to an unset key opens no
         // transaction.
         if (!KeyFront.Equals(value))
         {
            // The write happens inside a SetShapeLineNodeParameters transaction; the setter itself
            // raises no property notification.
            TransactionManagerHelper.UseTransaction(TransactionId.SetShapeLineNodeParameters, () => ParentViewModel.DataItem.StitchLengthBorderKeyFront = value);
         }
      }
   }

   /// <inheritdoc />
   public Key16? KeyRear
   {
      get => ParentViewModel.DataItem.StitchLengthBorderKeyRear;
      set
      {
         if (!KeyRear.Equals(value))
         {
            TransactionManagerHelper.UseTransaction(TransactionId.SetShapeLineNodeParameters, () => ParentViewModel.DataItem.StitchLengthBorderKeyRear = value);
         }
      }
   }
   /// <inheritdoc />
   public ITableItemStitchLengthViewModel? RearViewModel => KeyRear.HasValue ? rearViewModel ??= TableStitchLengthViewModel.Items.FirstOrDefault(MatchesKeyRear) : null;

   /// <inheritdoc />
   public ushort? WidthFront
   {
      get => ParentViewModel.DataItem.StitchLengthBorderWidthFront;
      set
      {
         // Same guard as the key setters: an unchanged width, null to null included, skips the
         // transaction.
         if (WidthFront != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.SetShapeLineNodeParameters,
                                                    () => ParentViewModel.DataItem.StitchLengthBorderWidthFront = value);
         }
      }
   }

   /// <inheritdoc />
   public ushort? WidthRear
   {
      get => ParentViewModel.DataItem.StitchLengthBorderWidthRear;
      set
      {
         if (WidthRear != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.SetShapeLineNodeParameters, () => ParentViewModel.DataItem.StitchLengthBorderWidthRear = value);
         }
      }
   }
   /// <inheritdoc />
   public override void Cleanup()
   {
      // Detaches exactly the handlers the constructor attached; MainLine is checked again because
      // it may be null.
      ParentViewModel.ItemChanged -= OnParentViewModelChanged;
      if (MainLine != null)
      {
         MainLine.ItemChanged -= OnMainLineChanged;
      }

      // Dropping the cached lookups and usage view models means any later read rebuilds them
      // through ??= from current data.
      stitchLengthUsageFrontViewModel = null;
      stitchLengthUsageRearViewModel = null;
      defaultFrontViewModel = null;
      defaultRearViewModel = null;
      frontViewModel = null;
      rearViewModel = null;
      // Removes every ItemChanged subscriber before the base cleanup runs.
      itemChangedUiWeakEvent.Clear();
      base.Cleanup();
   }

   /// <summary>
   /// A changed default only matters where nothing shadows it. The guard checks that this line, and
   /// on a sub line its main line too, leave the value unset.
   /// </summary>
   internal override void OnDefaultValuesChanged(object sender, EventArgs<DefaultShapeLineValueProperties> e)
   {
      switch (e.Argument)
      {
         case DefaultShapeLineValueProperties.StitchLengthBorderWidthFront:
            // When the guard returns true it has already raised WidthFront through the callback.
            // The block then raises the derived DefaultWidthFront and the ItemChanged event.
            if (this.ShouldPropertyChangedByDefaultChanged(m => m.StitchLengthBorderViewModel.WidthFront, () => OnPropertyChanged(() => WidthFront)))
            {
               OnPropertyChanged(() => WidthFront);
               // DefaultWidthFront is this line's own width if set, else the main line's
               // DefaultWidthFront, else the shared default. Example: own null and main line width
               // 40 gives 40; both null with no further main line gives the shared value.
               OnPropertyChanged(() => DefaultWidthFront);
               itemChangedUiWeakEvent.FireEvent(this, new EventArgs<StitchLengthBorderProperties>(StitchLengthBorderProperties.StitchLengthBorderWidthFront));
            }

            break;
         case DefaultShapeLineValueProperties.StitchLengthBorderWidthRear:
            if (this.ShouldPropertyChangedByDefaultChanged(m => m.StitchLengthBorderViewModel.WidthRear, () => OnPropertyChanged(() => WidthRear)))
            {
               OnPropertyChanged(() => WidthRear);
               OnPropertyChanged(() => DefaultWidthRear);
               itemChangedUiWeakEvent.FireEvent(this, new EventArgs<StitchLengthBorderProperties>(StitchLengthBorderProperties.StitchLengthBorderWidthRear));
            }

            break;
         case DefaultShapeLineValueProperties.StitchLengthBorderKeyFront:
            if (this.ShouldPropertyChangedByDefaultChanged(m => m.StitchLengthBorderViewModel.KeyFront, () => OnPropertyChanged(() => KeyFront)))
            {
               // Both cached items are dropped because the key in effect may now resolve to a
               // different table item. Raising FrontViewModel and DefaultFrontViewModel makes
               // bindings read them again.
               frontViewModel = null;
               defaultFrontViewModel = null;
               OnPropertyChanged(() => FrontViewModel);
               OnPropertyChanged(() => DefaultFrontViewModel);
               // A usage view model not yet created needs no update, because its lazy construction
               // reads the current keys.
               if (stitchLengthUsageFrontViewModel != null)
               {
                  stitchLengthUsageFrontViewModel.StitchLengthKey = KeyFront;
                  stitchLengthUsageFrontViewModel.DefaultStitchLengthKey = DefaultKeyFront;
               }

               itemChangedUiWeakEvent.FireEvent(this, new EventArgs<StitchLengthBorderProperties>(StitchLengthBorderProperties.StitchLengthBorderKeyFront));
            }

            break;
         case DefaultShapeLineValueProperties.StitchLengthBorderKeyRear:
            if (this.ShouldPropertyChangedByDefaultChanged(m => m.StitchLengthBorderViewModel.KeyRear, () => OnPropertyChanged(() => KeyRear)))
            {
               rearViewModel = null;
               defaultRearViewModel = null;
               OnPropertyChanged(() => RearViewModel);
               OnPropertyChanged(() => DefaultRearViewModel);

               if (stitchLengthUsageRearViewModel != null)
               {
                  stitchLengthUsageRearViewModel.StitchLengthKey = KeyRear;
                  stitchLengthUsageRearViewModel.DefaultStitchLengthKey = DefaultKeyRear;
               }

               itemChangedUiWeakEvent.FireEvent(this, new EventArgs<StitchLengthBorderProperties>(StitchLengthBorderProperties.StitchLengthBorderKeyRear));
            }

            break;
      }
   }

   /// <summary>
   /// Main line changes matter only to a line that inherits them.
   /// ShouldPropertyChangedByMainLineChanged gets this line's own value and the notification to
   /// raise, and its result gates the rest of each case.
   /// </summary>
   private void OnMainLineChanged(object? sender, EventArgs<TableItemShapeLineViewModelProperties> e)
   {
      switch (e.Argument)
      {
         case TableItemShapeLineViewModelProperties.StitchLengthBorderWidthFront:
            if (this.ShouldPropertyChangedByMainLineChanged(WidthFront, () => OnPropertyChanged(() => WidthFront)))
            {
               OnPropertyChanged(() => WidthFront);
               OnPropertyChanged(() => DefaultWidthFront);
               itemChangedUiWeakEvent.FireEvent(this, new EventArgs<StitchLengthBorderProperties>(StitchLengthBorderProperties.StitchLengthBorderWidthFront));
            }

            break;
         case TableItemShapeLineViewModelProperties.StitchLengthBorderWidthRear:
            if (this.ShouldPropertyChangedByMainLineChanged(WidthRear, () => OnPropertyChanged(() => WidthRear)))
            {
               OnPropertyChanged(() => WidthRear);
               OnPropertyChanged(() => DefaultWidthRear);
               itemChangedUiWeakEvent.FireEvent(this, new EventArgs<StitchLengthBorderProperties>(StitchLengthBorderProperties.StitchLengthBorderWidthRear));
            }

            break;
         case TableItemShapeLineViewModelProperties.StitchLengthBorderKeyFront:
            if (this.ShouldPropertyChangedByMainLineChanged(KeyFront, () => OnPropertyChanged(() => KeyFront)))
            {
               // A new main line key changes DefaultKeyFront on a sub line, so the default lookup
               // is cleared as well as the own one.
               frontViewModel = null;
               defaultFrontViewModel = null;
               OnPropertyChanged(() => FrontViewModel);
               OnPropertyChanged(() => DefaultFrontViewModel);
               if (stitchLengthUsageFrontViewModel != null)
               {
                  stitchLengthUsageFrontViewModel.StitchLengthKey = KeyFront;
                  stitchLengthUsageFrontViewModel.DefaultStitchLengthKey = DefaultKeyFront;
               }

               itemChangedUiWeakEvent.FireEvent(this, new EventArgs<StitchLengthBorderProperties>(StitchLengthBorderProperties.StitchLengthBorderKeyFront));
            }

            break;
         case TableItemShapeLineViewModelProperties.StitchLengthBorderKeyRear:
            if (this.ShouldPropertyChangedByMainLineChanged(KeyRear, () => OnPropertyChanged(() => KeyRear)))
            {
               rearViewModel = null;
               defaultRearViewModel = null;
               OnPropertyChanged(() => RearViewModel);
               OnPropertyChanged(() => DefaultRearViewModel);

               if (stitchLengthUsageRearViewModel != null)
               {
                  stitchLengthUsageRearViewModel.StitchLengthKey = KeyRear;
                  stitchLengthUsageRearViewModel.DefaultStitchLengthKey = DefaultKeyRear;
               }

               itemChangedUiWeakEvent.FireEvent(this, new EventArgs<StitchLengthBorderProperties>(StitchLengthBorderProperties.StitchLengthBorderKeyRear));
            }

            break;
      }
   }

   /// <summary>
   /// Changes to this line's own data always propagate without any inheritance check, because they
   /// alter the stored value itself.
   /// </summary>
   private void OnParentViewModelChanged(object? sender, EventArgs<TableItemShapeLineViewModelProperties> e)
   {
      switch (e.Argument)
      {
         // A width change also moves DefaultWidthFront, which returns the own width first.
         case TableItemShapeLineViewModelProperties.StitchLengthBorderWidthFront:
            OnPropertyChanged(() => WidthFront);
            OnPropertyChanged(() => DefaultWidthFront);
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<StitchLengthBorderProperties>(StitchLengthBorderProperties.StitchLengthBorderWidthFront));
            break;
         case TableItemShapeLineViewModelProperties.StitchLengthBorderWidthRear:
            OnPropertyChanged(() => WidthRear);
            OnPropertyChanged(() => DefaultWidthRear);
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<StitchLengthBorderProperties>(StitchLengthBorderProperties.StitchLengthBorderWidthRear));
            break;
         // A change of this line's own key raises the key and its effective default. It also
         // clears the cached table item, so FrontViewModel looks it up again with the new key.
         case TableItemShapeLineViewModelProperties.StitchLengthBorderKeyFront:
            frontViewModel = null;
            OnPropertyChanged(() => FrontViewModel);
            OnPropertyChanged(() => KeyFront);
            OnPropertyChanged(() => DefaultKeyFront);
            if (stitchLengthUsageFrontViewModel != null)
            {
               stitchLengthUsageFrontViewModel.StitchLengthKey = KeyFront;
               stitchLengthUsageFrontViewModel.DefaultStitchLengthKey = DefaultKeyFront;
            }

            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<StitchLengthBorderProperties>(StitchLengthBorderProperties.StitchLengthBorderKeyFront));
            break;
         case TableItemShapeLineViewModelProperties.StitchLengthBorderKeyRear:
            // Unlike the main line case, defaultRearViewModel stays cached here, because
            // DefaultKeyRear never reads this line's own key.
            rearViewModel = null;
            OnPropertyChanged(() => RearViewModel);
            OnPropertyChanged(() => KeyRear);
            OnPropertyChanged(() => DefaultKeyRear);
            if (stitchLengthUsageRearViewModel != null)
            {
               stitchLengthUsageRearViewModel.StitchLengthKey = KeyRear;
               stitchLengthUsageRearViewModel.DefaultStitchLengthKey = DefaultKeyRear;
            }

            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<StitchLengthBorderProperties>(StitchLengthBorderProperties.StitchLengthBorderKeyRear));
            break;
      }
   }

   /// <summary>
   /// Decides whether a default change is visible on this line. Example: own value null on a sub
   /// line whose main line value is null gives true. The main line value being set gives false. An
   /// own value being set always gives false. A line that is not a sub line, or has no main line,
   /// passes as soon as its own value is null.
   /// </summary>
   private bool ShouldPropertyChangedByDefaultChanged<TValueType>(Func<TableItemShapeLineViewModel, TValueType?> getValueFunction, Action propertyChanged)
      where TValueType : struct
   {
      if (getValueFunction.Invoke(ParentViewModel) == null)
      {
         if (ParentViewModel.IsSubLine && MainLine != null)
         {
            if (getValueFunction.Invoke(MainLine) == null)
            {
               // The callback runs before returning true, so callers find the base property
               // already raised.
               propertyChanged.Invoke();
               return true;
            }
         }
         else
         {
            propertyChanged.Invoke();
            return true;
         }
      }

      return false;
   }

   /// <summary>
   /// Backing store for the ItemChanged add and remove accessors and for every FireEvent call in
   /// the handlers.
   /// </summary>
   private readonly UiWeakEvent itemChangedUiWeakEvent = new();

   /// <summary>
   /// Used as FirstOrDefault predicates; each call compares against the key at search time, not the
   /// key at subscription or construction.
   /// </summary>
   private bool MatchesKeyFront(ITableItemStitchLengthViewModel itm) => itm.Key.Equals(KeyFront);

   private bool MatchesKeyRear(ITableItemStitchLengthViewModel itm) => itm.Key.Equals(KeyRear);
}
