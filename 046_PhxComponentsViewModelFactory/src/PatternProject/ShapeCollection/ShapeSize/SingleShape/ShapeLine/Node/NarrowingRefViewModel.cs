/*
 * Presents one narrowing node of a shape line to the UI by wrapping an INarrowingRef model whose
 * nullable values (increase, width, look and filling key) fall back to inherited defaults. Each
 * Default* getter takes the line's own value where it checks it, then the main line's narrowing
 * view model, then the shape line table defaults. Writes go to the model inside a transaction. The
 * model's Changed event then drives OnNarrowingChanged, which raises PropertyChanged and re-fires
 * ItemChanged. Sub-lines listen to their main line's ItemChanged, and OnDefaultValuesChanged
 * handles table default changes, so inherited changes can reach the lines that inherit them.
 * Cleanup must run to detach both subscriptions and drop the cached filling view models.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using JetBrains.Annotations;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node
{
   public class NarrowingRefViewModel : BaseNodeViewModel, INarrowingRefViewModel
   {
      /// <summary>
      /// Cache for the knitting action item of DefaultFillingUnionKeyOrId. It is built on first
      /// read and cleared when the table default, the main line or the model reports a filling key
      /// change, and in Cleanup.
      /// </summary>
      private IKnittingActionViewModelBase defaultFillingKnittingActionViewModel;
      /// <summary>
      /// Cache for the item of this line's own filling key. It is filled only while
      /// FillingUnionKeyOrId has a value and is cleared when the model reports a new filling key.
      /// </summary>
      private IKnittingActionViewModelBase knittingActionViewModelBase;
      /// <summary>
      /// Created lazily. Once it exists, the change handlers push new own and default keys into it
      /// instead of rebuilding it.
      /// </summary>
      private KnittingActionIdentifierWithInheritanceAndPatternElementViewModel fillingKnittingActionIdentifierWithInheritanceViewModel;
      /// <summary>
      /// Backs ItemChanged and is cleared in Cleanup, so no listener stays attached after it.
      /// </summary>
      private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent("Narrowing ItemChanged");

      /// <summary>
      /// Subscribes to the model and, when a main line exists, to the main line's narrowing view
      /// model, so Cleanup has to be called to release both handlers.
      /// </summary>
      public NarrowingRefViewModel([NotNull] TableItemShapeLineViewModel parentViewModel, [NotNull] IDefaultShapeLineValuesViewModel defaultShapeLineValuesViewModel, [NotNull] INarrowingRef narrowingRef)
         : base(parentViewModel, defaultShapeLineValuesViewModel)
      {
         NarrowingRef                      =  narrowingRef;
         NarrowingRef.Changed             += OnNarrowingChanged;
         if(MainLine != null)
         {
            MainLine.NarrowingViewModel.ItemChanged += OnNarrowingMainLineChanged;
         }
      }

      #region Properties
      #region IFillingKnittingElement

      public IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel FillingKnittingActionIdentifierWithInheritanceViewModel
      {
         get
         {
            // Built on first access with the keys that are current at that moment; later key
            // changes reach it through the handlers below.
            if(fillingKnittingActionIdentifierWithInheritanceViewModel == null)
            {
               fillingKnittingActionIdentifierWithInheritanceViewModel = new KnittingActionIdentifierWithInheritanceAndPatternElementViewModel(RepositoryCollectionViewModel, FillingUnionKeyOrId, DefaultFillingUnionKeyOrId, null, (UnionKeyOrId)Key16.Empty);
            }

            return fillingKnittingActionIdentifierWithInheritanceViewModel;
         }
      }

      #endregion

      public INarrowingRef NarrowingRef { get; set; }

      public UnionKeKeyOrId DefaultFillingUnionKeyOrId
      {
         get
         {
            // Only a sub-line inherits the main line's own filling key. A main line, or a sub-line
            // whose main line has no key, uses the table default.
            if(ParentViewModel.IsSubLine && MainLine?.NarrowingViewModel.FillingUnionKeyOrId != null)
            {
               return MainLine.NarrowingViewModel.FillingUnionKeyOrId.Value;
            }

            return DefaultShapeLineValuesViewModel.NarrowingFillingUnionKeyOrId;
         }
      }

      public int DefaultIncrease
      {
         get
         {
            // The own value wins, so DefaultIncrease equals Increase once Increase is set.
            // Example: own null and main line Increase 3 gives 3 through the main line's
            // DefaultIncrease; if the main line also has null, the table's NarrowingIncrease is
            // used.
            if(Increase != null)
            {
               return Increase.Value;
            }

            if(MainLine != null)
            {
               return MainLine.NarrowingViewModel.DefaultIncrease;
            }

            return DefaultShapeLineValuesViewModel.NarrowingIncrease;
         }
      }

      public ShapeNarrowingLook DefaultShapeNarrowingLook
      {
         get
         {
            // Unlike DefaultWidth and DefaultIncrease, this does not look at the line's own look;
            // it takes the main line's own look, otherwise the table default.
            if(MainLine?.NarrowingViewModel.ShapeNarrowingLook != null)
            {
               return MainLine.NarrowingViewModel.ShapeNarrowingLook.Value;
            }

            return DefaultShapeLineValuesViewModel.NarrowingShapeNarrowingLook;
         }
      }

      public ushort DefaultWidth
      {
         get
         {
            // Follows the same chain as DefaultIncrease: own width, then the main line's
            // DefaultWidth (which runs its own chain), then the table's NarrowingWidth.
            if(Width != null)
            {
               return Width.Value;
            }

            if(MainLine != null)
            {
               return MainLine.NarrowingViewModel.DefaultWidth;
            }

            return DefaultShapeLineValuesViewModel.NarrowingWidth;
         }
      }

      public UnionKeKeyOrId? FillingUnionKeyOrId
      {
         get => NarrowingRef.FillingUnionKeyOrId;
         set
         {
            // Equal values are skipped, so no transaction is opened for them. PropertyChanged is
            // not raised here but later by OnNarrowingChanged, when the model reports the write.
            if(FillingUnionKeyOrId != value)
            {
               TransactionManagerHelper.UseTransaction(TransactionId.TableItemShapeLineViewModelTransaction, () => NarrowingRef.FillingUnionKeyOrId = value);
            }
         }
      }

      public UnionKeyOrId? FillingPatternElementKeyOrId
      {
         // Stored on the parent line's fade-out view model, not on the narrowing model, so nothing
         // in this class raises a change for it.
         get => ParentViewModel.FadeOutViewModel.FillingPatternElementKeyOrId;
         set
         {
            if(FillingPatternElementKeyOrId != value)
            {
               TransactionManagerHelper.UseTransaction(TransactionId.TableItemShapeLineViewModelTransaction, () => ParentViewModel.FadeOutViewModel.FillingPatternElementKeyOrId = value);
            }
         }
      }

      public UnionKeyOrId DefaultPatternElementKeyOrId
      {
         get
         {
            // Uses the same inheritance rule as DefaultFillingUnionKeyOrId, but reads the fade-out
            // view models and the table's fade-out default.
            if(ParentViewModel.IsSubLine && MainLine?.FadeOutViewModel.FillingPatternElementKeyOrId != null)
            {
               return MainLine.FadeOutViewModel.FillingPatternElementKeyOrId.Value;
            }

            return DefaultShapeLineValuesViewModel.FadeOutFillingPatternElementKeyOrId;
         }
      }

      #region INarrowingRefViewModel

      public int? Increase
      {
         get => NarrowingRef.Increase;
         set
         {
            if(Increase != value)
            {
               TransactionManagerHelper.UseTransaction(TransactionId.TableItemShapeLineViewModelTransaction, () => NarrowingRef.Increase = value);
            }
         }
      }

      public ShapeNarrowingLook? ShapeNarrowingLook
      {
         get => NarrowingRef.ShapeNarrowingLook;
         set
         {
            if(ShapeNarrowingLook != value)
            {
               TransactionManagerHelper.UseTransaction(TransactionId.TableItemShapeLineViewModelTransaction, () => NarrowingRef.ShapeNarrowingLook = value);
            }
         }
      }

      public ushort? Width
      {
         get => NarrowingRef.Width;
         set
         {
            if(Width != value)
            {
               TransactionManagerHelper.UseTransaction(TransactionId.TableItemShapeLineViewModelTransaction, () => NarrowingRef.Width = value);
            }
         }
      }

      /// <summary>
      /// Raised for every model change and for inherited changes that pass the checks below. The
      /// constructor subscribes a sub-line to this event on its main line.
      /// </summary>
      public event EventHandler<EventArgs<NarrowingRefProperties>> ItemChanged
      {
         add => itemChangedUiWeakEvent.Add(value); remove => itemChangedUiWeakEvent.Remove(value);
      }

      public IKnittingActionViewModelBase DefaultFillingKnittingActionViewModel
      {
         get
         {
            if(defaultFillingKnittingActionViewModel == null)
            {
               defaultFillingKnittingActionViewModel = RepositoryCollectionViewModel.GetKnittingActionItemViewModel(DefaultFillingUnionKeyOrId);
            }

            return defaultFillingKnittingActionViewModel;
         }
      }

      public IKnittingActionViewModelBase FillingKnittingActionViewModel
      {
         get
         {
            // Returns null without a lookup while the line inherits its filling. The cache is not
            // compared with the current key, so OnNarrowingChanged has to clear it on each key
            // change.
            if(FillingUnionKeyOrId != null)
            {
               if(knittingActionViewModelBase == null)
               {
                  knittingActionViewModelBase = RepositoryCollectionViewModel.GetKnittingActionItemViewModel(FillingUnionKeyOrId.Value);
               }

               return knittingActionViewModelBase;
            }

            return null;
         }
      }

      #endregion
      #endregion

      #region Methods

      #region ICleanup

      public override void Cleanup()
      {
         // Detaches both handlers added in the constructor and drops all three caches before the
         // base cleanup runs.
         NarrowingRef.Changed -= OnNarrowingChanged;
         if(MainLine?.NarrowingViewModel != null)
         {
            MainLine.NarrowingViewModel.ItemChanged -= OnNarrowingMainLineChanged;
         }
         fillingKnittingActionIdentifierWithInheritanceViewModel = null;
         knittingActionViewModelBase                             = null;
         defaultFillingKnittingActionViewModel                   = null;
         itemChangedUiWeakEvent.Clear();
         base.Cleanup();
      }

      #endregion

      #region ProcessDefaultChangedEvents

      /// <summary>
      /// Reacts to a table default change. It notifies the matching Default* property and re-fires
      /// ItemChanged only when ShouldPropertyChangedByDefaultChanged finds that the default is what
      /// this line shows.
      /// </summary>
      internal override void OnDefaultValuesChanged(object sender, EventArgs<DefaultShapeLineValueProperties> e)
      {
         switch(e.Argument)
         {
            case DefaultShapeLineValueProperties.NarrowingShapeNarrowingLook:
               if(this.ShouldPropertyChangedByDefaultChanged
               (m => m.ShapeNarrowingLook, () => OnPropertyChanged(() => DefaultShapeNarrowingLook)))
               {
                  itemChangedUiWeakEvent.FireEvent(this, new EventArgs<NarrowingRefProperties>(NarrowingRefProperties.ShapeNarrowingLook));
               }

               break;

            case DefaultShapeLineValueProperties.NarrowingWidth:
               if(this.ShouldPropertyChangedByDefaultChanged(m => m.Width, () => OnPropertyChanged(() => DefaultWidth)))
               {
                  itemChangedUiWeakEvent.FireEvent(this, new EventArgs<NarrowingRefProperties>(NarrowingRefProperties.Width));
               }

               break;

            case DefaultShapeLineValueProperties.NarrowingIncrease:
               if(this.ShouldPropertyChangedByDefaultChanged(m => m.Increase, () => OnPropertyChanged(() => DefaultIncrease)))
               {
                  itemChangedUiWeakEvent.FireEvent(this, new EventArgs<NarrowingRefProperties>(NarrowingRefProperties.Increase));
               }

               break;

            case DefaultShapeLineValueProperties.NarrowingFillingUnionKeyOrId:
               // The default cache is dropped even when this line sets its own key, as it is read
               // then too.
               defaultFillingKnittingActionViewModel = null;
               if(this.ShouldPropertyChangedByDefaultChanged(m => m.FillingUnionKeyOrId, () => OnPropertyChanged(() => DefaultFillingUnionKeyOrId), () =>
                  {
                     OnPropertyChanged(() => DefaultFillingKnittingActionViewModel);
                  }))
               {
                  if(fillingKnittingActionIdentifierWithInheritanceViewModel != null)
                  {
                     // Keeps an identifier view model that was already built in step with the new
                     // default. One that was never built reads the new default when it is first
                     // created.
                     fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultUnionKeKeyOrId = DefaultFillingUnionKeyOrId;
                  }
                  itemChangedUiWeakEvent.FireEvent(this, new EventArgs<NarrowingRefProperties>(NarrowingRefProperties.FillingUnionKeyOrId));
               }

               break;
         }
      }

      #endregion

      /// <summary>
      /// Every model change surfaces here. The own and Default* properties are raised, and the
      /// event is then forwarded unchanged to ItemChanged, even for arguments not listed.
      /// </summary>
      private void OnNarrowingChanged(object sender, EventArgs<NarrowingRefProperties> e)
      {
         switch(e.Argument)
         {
            case NarrowingRefProperties.ShapeNarrowingLook:
               OnPropertyChanged(() => ShapeNarrowingLook);
               OnPropertyChanged(() => DefaultShapeNarrowingLook);

               break;

            case NarrowingRefProperties.Width:
               OnPropertyChanged(() => Width);
               OnPropertyChanged(() => DefaultWidth);

               break;

            case NarrowingRefProperties.Increase:
               OnPropertyChanged(() => Increase);
               OnPropertyChanged(() => DefaultIncrease);

               break;

            case NarrowingRefProperties.FillingUnionKeyOrId:
               // The defaults are raised too because DefaultIncrease and DefaultWidth return the
               // own value when it is set, and the default filling item cache is rebuilt from the
               // key. The identifier view model takes the default again as well, since a default
               // change while the own key was set did not reach it.
               if(fillingKnittingActionIdentifierWithInheritanceViewModel != null)
               {
                  fillingKnittingActionIdentifierWithInheritanceViewModel.UnionKeKeyOrId = FillingUnionKeyOrId;
                  fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultUnionKeKeyOrId = DefaultFillingUnionKeyOrId;
               }
               // Clearing both caches makes the next read look up the items for the new keys.
               knittingActionViewModelBase                                           = null;
               defaultFillingKnittingActionViewModel                                 = null;
               OnPropertyChanged(() => FillingUnionKeyOrId);
               OnPropertyChanged(() => FillingKnittingActionViewModel);
               OnPropertyChanged(() => DefaultFillingUnionKeyOrId);
               OnPropertyChanged(() => DefaultFillingKnittingActionViewModel);

               break;
         }

         itemChangedUiWeakEvent.FireEvent(this, e);
      }

      /// <summary>
      /// Reacts to the main line's ItemChanged. It passes this line's own value to
      /// ShouldPropertyChangedByMainLineChanged, and only when that returns true does it re-fire
      /// the event to this line's own listeners, such as its sub-lines.
      /// </summary>
      private void OnNarrowingMainLineChanged(object sender, EventArgs<NarrowingRefProperties> e)
      {
         switch(e.Argument)
         {
            case NarrowingRefProperties.ShapeNarrowingLook:
               if(this.ShouldPropertyChangedByMainLineChanged(ShapeNarrowingLook, () => OnPropertyChanged(() => DefaultShapeNarrowingLook)))
               {
                  itemChangedUiWeakEvent.FireEvent(this, e);
               }

               break;

            case NarrowingRefProperties.Width:
               if(this.ShouldPropertyChangedByMainLineChanged(Width, () => OnPropertyChanged(() => DefaultWidth)))
               {
                  itemChangedUiWeakEvent.FireEvent(this, e);
               }

               break;

            case NarrowingRefProperties.Increase:
               if(this.ShouldPropertyChangedByMainLineChanged(Increase, () => OnPropertyChanged(() => DefaultIncrease)))
               {
                  itemChangedUiWeakEvent.FireEvent(this, e);
               }

               break;

            case NarrowingRefProperties.FillingUnionKeyOrId:
               // Cleared unconditionally for the same reason as in OnDefaultValuesChanged.
               defaultFillingKnittingActionViewModel = null;
               if(this.ShouldPropertyChangedByMainLineChanged(FillingUnionKeyOrId, () => OnPropertyChanged(() => DefaultFillingUnionKeyOrId), () =>
                  {
                     OnPropertyChanged(() => DefaultFillingKnittingActionViewModel);
                  }))
               {
                  if(fillingKnittingActionIdentifierWithInheritanceViewModel != null)
                  {
                     fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultUnionKeKeyOrId = DefaultFillingUnionKeyOrId;
                  }
                  itemChangedUiWeakEvent.FireEvent(this, e);
               }

               break;
         }
      }

      /// <summary>
      /// Returns true and runs the given notifications only when this line has no own value and,
      /// for a sub-line with a main line, the main line has none either. Example: a sub-line with
      /// Width null whose main line has Width 40 shows 40 through DefaultWidth, so a new table
      /// width changes nothing and the method returns false. A main line with Width null raises the
      /// notifications and returns true.
      /// </summary>
      private bool ShouldPropertyChangedByDefaultChanged<TValueType>(Func<INarrowingRefViewModel, TValueType?> getValueFunction, Action propertyChanged, Action property2Changed = null) where TValueType : struct
      {
         if(getValueFunction.Invoke(this) == null)
         {
            if(ParentViewModel.IsSubLine && MainLine != null)
            {
               if(getValueFunction.Invoke(MainLine.NarrowingViewModel) == null)
               {
                  propertyChanged();
                  property2Changed?.Invoke();

                  return true;
               }
            }
            else
            {
               propertyChanged();
               property2Changed?.Invoke();

               return true;
            }
         }

         return false;
      }

      #endregion
   }
}
