/*
 * Wraps a shape element's fill and border options for UI binding. Each property getter reads
 * straight from the IShapeElementFillOptionsRef data object, and each setter writes back only when
 * the value differs, inside a transaction tagged TransactionFillOption. The setters raise no
 * notifications themselves. Instead, the data object's Changed event, subscribed in the
 * constructor, drives OnShapeElementFillOptionsChanged, which raises the matching PropertyChanged,
 * resets or refreshes cached child view models, and then forwards the event to ItemChanged
 * subscribers. Colour and knitting-action view models are built lazily by reaching five parent
 * levels up, and Cleanup removes the constructor's subscription and drops the caches.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.ShapeElementFillOptions
{
    public class ShapeElementFillOptionsViewModel : BindingBase, IShapeElementFillOptionsViewModel
    {
        /// <summary>
        /// Cached result of the colour-table lookup for BorderColorKey; reset to null when that key
        /// changes so the next read searches again.
        /// </summary>
        private ITableItemColorViewModel? borderColorViewModel;

        /// <summary>
        /// Built on the first read of BorderKnittingActionIdentifierViewModel and then kept; when
        /// BorderElement changes, its key is updated in place rather than the instance being
        /// replaced.
        /// </summary>
        private KnittingActionIdentifierViewModel? borderKnittingActionItemViewModel;

        /// <summary>
        /// Cached result of the colour-table lookup for FillColorKey; reset to null when that key
        /// changes.
        /// </summary>
        private ITableItemColorViewModel? fillColorViewModel;

        /// <summary>
        /// Null until FillingKnittingActionIdentifierViewModel is first read; while it is null,
        /// UpdateFillingKnittingAction does nothing.
        /// </summary>
        private KnittingActionIdentifierViewModel? fillingKnittingActionIdentifierViewModel;

        /// <summary>
        /// Holds the ItemChanged handlers in a UiWeakEvent rather than a plain delegate field;
        /// Cleanup clears them all at once.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public ShapeElementFillOptionsViewModel(
            ShapeElementDataViewModel shapeElementDataViewModel,
            IShapeElementFillOptionsRef shapeElementFillOptions)
        {
            // The parent is the start of the five-level chain used to reach the colour table, the
            // repository collection and the pattern element collection.
            this.ParentViewModel = shapeElementDataViewModel;
            this.ShapeElementFillOptions = shapeElementFillOptions;
            // From here on, every change to the data object reaches this instance, including
            // changes made through these setters; Cleanup removes this handler.
            this.ShapeElementFillOptions.Changed += this.OnShapeElementFillOptionsChanged;
        }

        internal ShapeElementDataViewModel ParentViewModel { get; }

        public BorderBehaviour BorderBehaviour
        {
            get
            {
                return this.ShapeElementFillOptions.BorderBehaviour;
            }

            set
            {
                // Comparing first means writing an unchanged value opens no transaction; the
                // PropertyChanged notification comes later from OnShapeElementFillOptionsChanged,
                // not from this setter.
                if (this.BorderBehaviour != value)
                {
                    // The lambda assigns and returns the value, so the write runs inside
                    // UseTransaction under the same TransactionFillOption id that every setter in
                    // this class uses.
                    TransactionManagerHelper.UseTransaction(TransactionId.TransactionFillOption, () =>
                    {
                        return this.ShapeElementFillOptions.BorderBehaviour = value;
                    });
                }
            }
        }

        public Key16 BorderColorKey
        {
            get
            {
                return this.ShapeElementFillOptions.BorderColorKey;
            }

            set
            {
                // Only the Key member of the two Key16 values is compared, so a value with an
                // equal Key is not written even if other members differ; BorderColorViewModel, by
                // contrast, matches with Equals on the whole key.
                if (this.BorderColorKey.Key != value.Key)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TransactionFillOption, () =>
                    {
                        return this.ShapeElementFillOptions.BorderColorKey = value;
                    });
                }
            }
        }

        /// <summary>
        /// Searches the colour table five parents up for the item whose key equals BorderColorKey.
        /// A hit is cached until the key changes, while a miss leaves the cache null, so the search
        /// repeats on every read. The ! only suppresses the nullability warning on
        /// TableColorViewModel.
        /// </summary>
        public ITableItemColorViewModel BorderColorViewModel => this.borderColorViewModel ??= this.ParentViewModel
            .ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel
            .TableColorViewModel!.Items.FirstOrDefault(itm =>
                                                           itm.Key.Equals(this.BorderColorKey));

        public UnionKeKeyOrId BorderElement
        {
            get
            {
                return this.ShapeElementFillOptions.BorderElement;
            }

            set
            {
                if (this.BorderElement != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TransactionFillOption, () =>
                    {
                        return this.ShapeElementFillOptions.BorderElement = value;
                    });
                }
            }
        }

        public short BorderHeightBottom
        {
            get
            {
                return this.ShapeElementFillOptions.BorderHeightBottom;
            }

            set
            {
                if (this.BorderHeightBottom != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TransactionFillOption, () =>
                    {
                        return this.ShapeElementFillOptions.BorderHeightBottom = value;
                    });
                }
            }
        }

        public short BorderHeightTop
        {
            get
            {
                return this.ShapeElementFillOptions.BorderHeightTop;
            }

            set
            {
                if (this.BorderHeightTop != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TransactionFillOption, () =>
                    {
                        return this.ShapeElementFillOptions.BorderHeightTop = value;
                    });
                }
            }
        }

        /// <summary>
        /// Created once with the BorderElement current at the first read; later BorderElement
        /// changes are pushed into this same instance by OnShapeElementFillOptionsChanged.
        /// </summary>
        public IKnittingActionIdentifierViewModel BorderKnittingActionIdentifierViewModel =>
            this.borderKnittingActionItemViewModel ??= new KnittingActionIdentifierViewModel(
                                                                                             this.ParentViewModel
                                                                                                 .ParentViewModel
                                                                                                 .ParentViewModel
                                                                                                 .ParentViewModel
                                                                                                 .ParentViewModel
                                                                                                 .RepositoryCollectionViewModel,
                                                                                             this.BorderElement);

        public short BorderWidthLeft
        {
            get
            {
                return this.ShapeElementFillOptions.BorderWidthLeft;
            }

            set
            {
                if (this.BorderWidthLeft != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TransactionFillOption, () =>
                    {
                        return this.ShapeElementFillOptions.BorderWidthLeft = value;
                    });
                }
            }
        }

        public short BorderWidthRight
        {
            get
            {
                return this.ShapeElementFillOptions.BorderWidthRight;
            }

            set
            {
                if (this.BorderWidthRight != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TransactionFillOption, () =>
                    {
                        return this.ShapeElementFillOptions.BorderWidthRight = value;
                    });
                }
            }
        }

        public Key16 FillColorKey
        {
            get
            {
                return this.ShapeElementFillOptions.FillColorKey;
            }

            set
            {
                // As with BorderColorKey, only the Key member decides whether a write happens.
                if (this.FillColorKey.Key != value.Key)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TransactionFillOption, () =>
                    {
                        return this.ShapeElementFillOptions.FillColorKey = value;
                    });
                }
            }
        }

        /// <summary>
        /// Same lookup as BorderColorViewModel, matched against FillColorKey; it is cached on a hit
        /// and retried on every read after a miss.
        /// </summary>
        public ITableItemColorViewModel FillColorViewModel => this.fillColorViewModel ??= this.ParentViewModel
            .ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel
            .TableColorViewModel!.Items.FirstOrDefault(itm =>
                                                           itm.Key.Equals(this.FillColorKey));

        public short FillDistanceStitchesX
        {
            get
            {
                return this.ShapeElementFillOptions.FillDistanceStitchesX;
            }

            set
            {
                if (this.FillDistanceStitchesX != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TransactionFillOption, () =>
                    {
                        return this.ShapeElementFillOptions.FillDistanceStitchesX = value;
                    });
                }
            }
        }

        public short FillDistanceStitchesY
        {
            get
            {
                return this.ShapeElementFillOptions.FillDistanceStitchesY;
            }

            set
            {
                if (this.FillDistanceStitchesY != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TransactionFillOption, () =>
                    {
                        return this.ShapeElementFillOptions.FillDistanceStitchesY = value;
                    });
                }
            }
        }

        public EdgingType FillEdgingType
        {
            get
            {
                return this.ShapeElementFillOptions.FillEdgingType;
            }

            set
            {
                if (this.FillEdgingType != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TransactionFillOption, () =>
                    {
                        return this.ShapeElementFillOptions.FillEdgingType = value;
                    });
                }
            }
        }

        public UnionKeKeyOrId FillKnittingElement
        {
            get
            {
                // Reads the data object's FillElement member; FillPatternElement is a separate
                // member with its own setter.
                return this.ShapeElementFillOptions.FillElement;
            }

            set
            {
                if (this.FillKnittingElement != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TransactionFillOption, () =>
                    {
                        return this.ShapeElementFillOptions.FillElement = value;
                    });
                }
            }
        }

        public FillKind FillKind
        {
            get
            {
                return this.ShapeElementFillOptions.FillKind;
            }

            set
            {
                if (this.FillKind != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TransactionFillOption, () =>
                    {
                        return this.ShapeElementFillOptions.FillKind = value;
                    });
                }
            }
        }

        public IKnittingActionIdentifierViewModel FillingKnittingActionIdentifierViewModel
        {
            get
            {
                // Built lazily, so nothing is created or updated until a binding first reads this
                // property.
                if (this.fillingKnittingActionIdentifierViewModel == null)
                {
                    var knitId = this.FillKnittingElement;
                    // The repository collection is taken from the same five-level parent chain as
                    // the border knitting action.
                    IRepositoryCollectionViewModel? repoVm = this.ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel
                                                                 .ParentViewModel.RepositoryCollectionViewModel;
                    this.fillingKnittingActionIdentifierViewModel =
                        new KnittingActionIdentifierViewModel(repoVm, knitId);
                    // Runs straight after construction so the new view model gets its final key
                    // and IsPatternElement flag, and forceUpdate makes it recompute its knitting
                    // action at once. For example, with an empty FillKnittingElement it is first
                    // built with that empty key, then switched to the converted FillPatternElement
                    // key with IsPatternElement set to true.
                    this.UpdateFillingKnittingAction(true);
                }

                return this.fillingKnittingActionIdentifierViewModel;
            }
        }

        public UnionKeyOrId FillPatternElement
        {
            get
            {
                return this.ShapeElementFillOptions.FillPatternElement;
            }

            set
            {
                if (this.FillPatternElement != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TransactionFillOption, () =>
                    {
                        return this.ShapeElementFillOptions.FillPatternElement = value;
                    });
                }
            }
        }

        public ShapeElementReferencePosition FillReferenceStartPosition
        {
            get
            {
                return this.ShapeElementFillOptions.FillReferenceStartPosition;
            }

            set
            {
                if (this.FillReferenceStartPosition != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TransactionFillOption, () =>
                    {
                        return this.ShapeElementFillOptions.FillReferenceStartPosition = value;
                    });
                }
            }
        }

        public bool IsJacquard
        {
            get
            {
                // IsJacquard maps to the data object's IsJacquardForYarnCalculation member.
                return this.ShapeElementFillOptions.IsJacquardForYarnCalculation;
            }

            set
            {
                if (this.IsJacquard != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TransactionFillOption, () =>
                    {
                        return this.ShapeElementFillOptions.IsJacquardForYarnCalculation =

                                          value;
                    });
                }
            }
        }

        public IShapeElementFillOptionsRef
            ShapeElementFillOptions { get; }

        public IShapeElementDataViewModel ShapeElementDataViewModel => this.ParentViewModel;

        public void ChangeLanguage()
        {
            // Only the Translation property is re-announced; the other properties are unaffected
            // by a language change.
            this.OnPropertyChanged(() => this.Translation);
        }

        public void AssignPatternElement(IPatternElementData patternElementData)
        {
            // The element is first added to the project's pattern element collection. Only when
            // that collection is an IPatternElementCollectionViewModel and AddPatternElement
            // returns true is FillPatternElement pointed at the new element's key, through its
            // transactional setter; otherwise the fill options stay as they were.
            if (this.ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel
                    .ParentViewModel.PatternElementCollectionViewModel is IPatternElementCollectionViewModel
                patternElemCollVm && patternElemCollVm.PatternElementCollection.AddPatternElement(patternElementData))
            {
                this.FillPatternElement = new UnionKeyOrId(patternElementData.Key);
            }
        }

        public event EventHandler<EventArgs<ShapeElementFillOptionsRefProperties>> ItemChanged
        {
            add
            {
                // Subscriptions go into the UiWeakEvent, and FireEvent at the end of
                // OnShapeElementFillOptionsChanged invokes them.
                this.itemChangedUiWeakEvent.Add(value);
            }

            remove
            {
                this.itemChangedUiWeakEvent.Remove(value);
            }
        }

        internal void OnPatternCollectionChanged(
            EventArgs<PatternElementsCollectionChangeType, IPatternElementData> eventArgs)
        {
            // The event arguments are not inspected; any collection change refreshes the filling
            // knitting action with forceUpdate, which does nothing if that view model has not been
            // built yet.
            this.UpdateFillingKnittingAction(true);
        }

        private void UpdateFillingKnittingAction(bool forceUpdate = false)
        {
            if (this.fillingKnittingActionIdentifierViewModel is not null)
            {
                var unionKey = this.FillKnittingElement;
                var isPatternElement = false;
                // An empty knitting-element key means the fill uses a pattern element instead, so
                // its key is converted into the same union form the view model takes.
                if (unionKey.IsEmpty)
                {
                    unionKey = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(this.FillPatternElement);
                    isPatternElement = true;
                }
                // The flag and the key are both written on every call, so going back from a
                // pattern element to a knitting element also resets IsPatternElement to false.
                this.fillingKnittingActionIdentifierViewModel.IsPatternElement = isPatternElement;
                this.fillingKnittingActionIdentifierViewModel.UnionKeKeyOrId = unionKey;

                // Without forceUpdate only the key and flag change; UpdateKnittingAction is called
                // only from the lazy getter and OnPatternCollectionChanged, which pass true.
                if (forceUpdate)
                {
                    this.fillingKnittingActionIdentifierViewModel.UpdateKnittingAction();
                }
            }
        }

        public void Cleanup()
        {
            // Undoes the subscription made in the constructor, so later changes to the data object
            // no longer reach this instance.
            this.ShapeElementFillOptions.Changed -= this.OnShapeElementFillOptionsChanged;
            // Dropping the cached view models means any later read of these properties rebuilds
            // them from the current keys.
            this.borderColorViewModel = null;
            this.fillColorViewModel = null;
            this.fillingKnittingActionIdentifierViewModel = null;
            // Removes every ItemChanged handler, so this instance fires to no one afterwards.
            this.itemChangedUiWeakEvent.Clear();
        }

        private void OnShapeElementFillOptionsChanged(
            object sender,
            EventArgs<ShapeElementFillOptionsRefProperties> e)
        {
            // Arguments with no matching case raise no PropertyChanged but still reach ItemChanged
            // below.
            switch (e.Argument)
            {
                case ShapeElementFillOptionsRefProperties.BorderBehaviour:
                    this.OnPropertyChanged(() => this.BorderBehaviour);
                    break;
                case ShapeElementFillOptionsRefProperties.BorderColorKey:
                    this.OnPropertyChanged(() => this.BorderColorKey);
                    // The cache is cleared before the notification so a binding that rereads
                    // BorderColorViewModel gets the item for the new key.
                    this.borderColorViewModel = null;
                    this.OnPropertyChanged(() => this.BorderColorViewModel);
                    break;
                case ShapeElementFillOptionsRefProperties.BorderElement:
                    this.OnPropertyChanged(() => this.BorderElement);
                    // If the border view model has not been built yet, nothing is updated; it will
                    // pick up the current BorderElement when first read.
                    if (this.borderKnittingActionItemViewModel is not null)
                    {
                        this.borderKnittingActionItemViewModel.UnionKeKeyOrId = this.BorderElement;
                    }

                    break;
                case ShapeElementFillOptionsRefProperties.BorderHeightBottom:
                    this.OnPropertyChanged(() => this.BorderHeightBottom);
                    break;
                case ShapeElementFillOptionsRefProperties.BorderHeightTop:
                    this.OnPropertyChanged(() => this.BorderHeightTop);
                    break;
                case ShapeElementFillOptionsRefProperties.BorderWidthLeft:
                    this.OnPropertyChanged(() => this.BorderWidthLeft);
                    break;
                case ShapeElementFillOptionsRefProperties.BorderWidthRight:
                    this.OnPropertyChanged(() => this.BorderWidthRight);
                    break;
                case ShapeElementFillOptionsRefProperties.FillColorKey:
                    this.OnPropertyChanged(() => this.FillColorKey);
                    // Same order as for the border colour: clear the cache, then notify.
                    this.fillColorViewModel = null;
                    this.OnPropertyChanged(() => this.FillColorViewModel);
                    break;
                case ShapeElementFillOptionsRefProperties.FillDistanceStitchesX:
                    this.OnPropertyChanged(() => this.FillDistanceStitchesX);
                    break;
                case ShapeElementFillOptionsRefProperties.FillDistanceStitchesY:
                    this.OnPropertyChanged(() => this.FillDistanceStitchesY);
                    break;
                case ShapeElementFillOptionsRefProperties.FillElement:
                    // A FillElement change is announced as FillPatternElement, and the filling
                    // view model's key and flag are refreshed without forceUpdate.
                    this.OnPropertyChanged(() => this.FillPatternElement);
                    this.UpdateFillingKnittingAction();
                    break;
                case ShapeElementFillOptionsRefProperties.FillEdgingType:
                    this.OnPropertyChanged(() => this.FillEdgingType);
                    break;
                // case ShapeElementFillOptionsRefProperties.FillKnittingElement: (other version)
                //     this.OnPropertyChanged(() => this.FillKnittingElement);
                //     this.UpdateFillingKnittingAction();
                //     break;
                case ShapeElementFillOptionsRefProperties.FillKind:
                    this.OnPropertyChanged(() => this.FillKind);
                    break;
                case ShapeElementFillOptionsRefProperties.FillReferenceStartPosition:
                    this.OnPropertyChanged(() => this.FillReferenceStartPosition);
                    break;
                case ShapeElementFillOptionsRefProperties.IsJacquardForYarnCalculation:
                    this.OnPropertyChanged(() => this.IsJacquard);
                    break;
            }

            // Runs after the switch for every change, passing the original event arguments on
            // unchanged.
            this.itemChangedUiWeakEvent.FireEvent(this, e);
        }
    }
}
