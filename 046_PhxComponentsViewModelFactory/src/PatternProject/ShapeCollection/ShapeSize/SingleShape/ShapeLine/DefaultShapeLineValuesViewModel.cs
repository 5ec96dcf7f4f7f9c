/*
 * Wraps one IDefaultShapeLineValueData record as a bindable view model for the default shape-line
 * values under a grading-properties view model. Each value property reads straight through to the
 * data object. Its setter writes back only when the value differs, and does so inside
 * UseTransaction with a per-property TransactionId. The setters raise no notification themselves:
 * the constructor subscribes to the data's Changed event, and OnDefaultShapeLineValuesChanged
 * turns each reported DefaultShapeLineValueProperties member into OnPropertyChanged for the
 * matching property, then forwards the same arguments to ItemChanged subscribers. Two
 * knitting-action identifier view models are created lazily and kept in step from that same
 * handler, and Cleanup must be called to detach from the data object.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine
{
    public class DefaultShapeLineValuesViewModel : BindingBase, IDefaultShapeLineValuesViewModel
    {
        /// <summary>
        /// Stores the parent and the data object, then subscribes to
        /// DefaultShapeLineValues.Changed; defaultShapeLineValues must not be null because it is
        /// dereferenced at once, and the subscription stays in place until Cleanup removes it.
        /// </summary>
        public DefaultShapeLineValuesViewModel(GradingPropertiesDataViewModel gradingPropertiesDataViewModel, IDefaultShapeLineValueData defaultShapeLineValues)
        {
            ParentViewModel = gradingPropertiesDataViewModel;
            DefaultShapeLineValues = defaultShapeLineValues;

            // Without this subscription the value properties would never report changes, because
            // their setters only write to the data object and never call OnPropertyChanged.
            DefaultShapeLineValues.Changed += OnDefaultShapeLineValuesChanged;
        }

        /// <summary>
        /// Holds the ItemChanged handlers: the custom add and remove accessors route through this
        /// object instead of a compiler-generated delegate field, and the handler fires it and
        /// Cleanup empties it.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new("DefaultShapeLineValues - ItemChanged");
        public event EventHandler<EventArgs<DefaultShapeLineValueProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        /// <summary>
        /// The owning grading-properties view model; the lazily built identifier view models walk
        /// three ParentViewModel levels up from it to reach PatternProjectDataViewModel and its
        /// repository collection.
        /// </summary>
        public GradingPropertiesDataViewModel ParentViewModel { get; }

        /// <summary>
        /// Pattern shared by the value properties: the getter reads the data object, and the setter
        /// compares first so that an equal value starts no transaction. For example, assigning 5
        /// while the data holds 5 does nothing, while assigning 6 runs the write inside
        /// UseTransaction with this property's id. Bindings refresh only once the data object
        /// raises Changed for BindingOffFromStepWidth.
        /// </summary>
        public ushort BindingOffFromStepWidth
        {
            get => DefaultShapeLineValues.BindingOffFromStepWidth;

            set
            {
                if (BindingOffFromStepWidth != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_BindingOffFromStepWidth_Changed, () => DefaultShapeLineValues.BindingOffFromStepWidth = value);
                }
            }
        }

        public UnionKeKeyOrId BindOffKnittingElement
        {
            get => DefaultShapeLineValues.BindOffKnittingElement;

            set
            {
                if (BindOffKnittingElement != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_BindOffKnittingElement_Changed, () => DefaultShapeLineValues.BindOffKnittingElement = value);
                }
            }
        }

        /// <summary>
        /// The wrapped data record, read and written by the value properties; its Changed event is
        /// what drives their change notifications.
        /// </summary>
        public IDefaultShapeLineValueData DefaultShapeLineValues { get; }

        /// <summary>
        /// Wraps a data member with a different name, FadeOutFillingKnittingElementKeyOrId, so the
        /// handler has to map that member's notification back to this property's name.
        /// </summary>
        public UnionKeKeyOrId FadeOutFillingUnionKeyOrId
        {
            get => DefaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId;

            set
            {
                if (FadeOutFillingUnionKeyOrId != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_FadeOutFillingUnionKeyOrId_Changed, () => DefaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId = value);
                }
            }
        }

        public ushort FadeOutWidth
        {
            get => DefaultShapeLineValues.FadeOutWidth;

            set
            {
                if (FadeOutWidth != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_FadeOutWidth_Changed, () => DefaultShapeLineValues.FadeOutWidth = value);
                }
            }
        }

        /// <summary>
        /// Also named differently from its data member,
        /// FadeOutJacquardFillingKnittingElementKeyOrId, and mapped back to this name in the
        /// handler.
        /// </summary>
        public UnionKeKeyOrId JacquardFillingUnionKeyOrId
        {
            get => DefaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId;

            set
            {
                if (JacquardFillingUnionKeyOrId != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_FadeOutJacquardFillingUnionKeyOrId_Changed, () => DefaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId = value);
                }
            }
        }

        public ushort FadeOutJacquardWidth
        {
            get => DefaultShapeLineValues.FadeOutJacquardWidth;

            set
            {
                if (FadeOutJacquardWidth != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_FadeOutJacquardWidth_Changed, () => DefaultShapeLineValues.FadeOutJacquardWidth = value);
                }
            }
        }

        public UnionKeKeyOrId MultiStepNarrowingFillingUnionKeyOrId
        {
            get => DefaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId;

            set
            {
                if (MultiStepNarrowingFillingUnionKeyOrId != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_MultiStepNarrowingFillingUnionKeyOrId_Changed, () => DefaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId = value);
                }
            }
        }

        public UnionKeKeyOrId MultiStepWideningFillingUnionKeyOrId
        {
            get => DefaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId;

            set
            {
                if (MultiStepWideningFillingUnionKeyOrId != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_MultiStepWideningFillingUnionKeyOrId_Changed, () => DefaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId = value);
                }
            }
        }

        public UnionKeKeyOrId NarrowingFillingUnionKeyOrId
        {
            get => DefaultShapeLineValues.NarrowingFillingUnionKeyOrId;

            set
            {
                if (NarrowingFillingUnionKeyOrId != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_NarrowingFillingUnionKeyOrId_Changed, () => DefaultShapeLineValues.NarrowingFillingUnionKeyOrId = value);
                }
            }
        }

        /// <summary>
        /// An int, unlike the ushort widths, so negative values are passed to the data object
        /// unchanged; WideningIncrease follows the same rule.
        /// </summary>
        public int NarrowingIncrease
        {
            get => DefaultShapeLineValues.NarrowingIncrease;

            set
            {
                if (NarrowingIncrease != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_NarrowingIncrease_Changed, () => DefaultShapeLineValues.NarrowingIncrease = value);
                }
            }
        }

        /// <summary>
        /// Cached identifier view model that stays null until
        /// MultiStepNarrowingKnittingElementIdentifierViewModel is first read; the Changed handler
        /// updates it only once it exists.
        /// </summary>
        private KnittingActionIdentifierViewModel multiStepNarrowingKnittingElementIdentifierViewModel;
        public IKnittingActionIdentifierViewModel MultiStepNarrowingKnittingElementIdentifierViewModel
        {
            get
            {
                // The first read builds the instance from the repository collection three parents
                // up, the current MultiStepNarrowingFillingUnionKeyOrId and two false flags. Later
                // reads return that same instance, and the handler keeps its key current instead
                // of rebuilding it.
                multiStepNarrowingKnittingElementIdentifierViewModel ??= new(ParentViewModel.ParentViewModel.ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel,
                                                                                                            MultiStepNarrowingFillingUnionKeyOrId,
                                                                                                            false,
                                                                                                            false);

                return multiStepNarrowingKnittingElementIdentifierViewModel;
            }
        }

        /// <summary>
        /// Widening counterpart, created lazily from MultiStepWideningFillingUnionKeyOrId and
        /// synced from the handler the same way.
        /// </summary>
        private KnittingActionIdentifierViewModel multiStepWideningKnittingElementIdentifierViewModel;
        public IKnittingActionIdentifierViewModel MultiStepWideningKnittingElementIdentifierViewModel
        {
            get
            {
                multiStepWideningKnittingElementIdentifierViewModel ??= new(ParentViewModel.ParentViewModel.ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel,
                                                                                                            MultiStepWideningFillingUnionKeyOrId,
                                                                                                            false,
                                                                                                            false);

                return multiStepWideningKnittingElementIdentifierViewModel;
            }
        }

        public ShapeNarrowingLook NarrowingShapeNarrowingLook
        {
            get => DefaultShapeLineValues.NarrowingShapeNarrowingLook;

            set
            {
                if (NarrowingShapeNarrowingLook != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_NarrowingShapeNarrowingLook_Changed, () => DefaultShapeLineValues.NarrowingShapeNarrowingLook = value);
                }
            }
        }

        public ushort NarrowingWidth
        {
            get => DefaultShapeLineValues.NarrowingWidth;

            set
            {
                if (NarrowingWidth != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_NarrowingWidth_Changed, () => DefaultShapeLineValues.NarrowingWidth = value);
                }
            }
        }

        public ushort StitchLengthBorderWidthFront
        {
            get => DefaultShapeLineValues.StitchLengthBorderWidthFront;

            set
            {
                if (StitchLengthBorderWidthFront != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_StitchLengthBorderWidthFront_Changed, () => DefaultShapeLineValues.StitchLengthBorderWidthFront = value);
                }
            }
        }

        public ushort StitchLengthBorderWidthRear
        {
            get => DefaultShapeLineValues.StitchLengthBorderWidthRear;

            set
            {
                if (StitchLengthBorderWidthRear != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_StitchLengthBorderWidthRear_Changed, () => DefaultShapeLineValues.StitchLengthBorderWidthRear = value);
                }
            }
        }
        /// <summary>
        /// The Key16 properties and several below test for a change with Equals instead of !=, so
        /// whether a transaction runs depends on that type's Equals.
        /// </summary>
        public Key16 StitchLengthBorderKeyFront
        {
            get => DefaultShapeLineValues.StitchLengthBorderKeyFront;

            set
            {
                if (StitchLengthBorderKeyFront.Equals(value) == false)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_StitchLengthBorderKeyFront_Changed, () => DefaultShapeLineValues.StitchLengthBorderKeyFront = value);
                }
            }
        }

        public Key16 StitchLengthBorderKeyRear
        {
            get => DefaultShapeLineValues.StitchLengthBorderKeyRear;

            set
            {
                if (StitchLengthBorderKeyRear.Equals(value) == false)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_StitchLengthBorderKeyRear_Changed, () => DefaultShapeLineValues.StitchLengthBorderKeyRear = value);
                }
            }
        }

        /// <summary>
        /// Wraps the data's SteppingWidthNarrowing as a signed short, so negative widths are
        /// allowed; the handler raises its notification under this property's own name.
        /// </summary>
        public short SteppingWidhtNarrowing
        {
            get => DefaultShapeLineValues.SteppingWidthNarrowing;

            set
            {
                if (SteppingWidhtNarrowing.Equals(value) == false)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_SteppingWidthNarrowing_Changed, () => DefaultShapeLineValues.SteppingWidthNarrowing = value);
                }
            }
        }

        public short SteppingWidhtWidening
        {
            get => DefaultShapeLineValues.SteppingWidthWidening;

            set
            {
                if (SteppingWidhtWidening.Equals(value) == false)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_SteppingWidthWidening_Changed, () => DefaultShapeLineValues.SteppingWidthWidening = value);
                }
            }
        }

        public ShapeNarrowingLook MultiStepNarrowingShapeNarrowingLook
        {
            get => DefaultShapeLineValues.MultiStepNarrowingShapeNarrowingLook;

            set
            {
                if (MultiStepNarrowingShapeNarrowingLook.Equals(value) == false)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_MultiStepNarrowingShapeNarrowingLook_Changed, () => DefaultShapeLineValues.MultiStepNarrowingShapeNarrowingLook = value);
                }
            }
        }

        public ShapeOverlapWidthNarrowing MultiStepNarrowingShapeOverlapWidthNarrowing
        {
            get => DefaultShapeLineValues.MultiStepNarrowingShapeOverlapWidthNarrowing;

            set
            {
                if (MultiStepNarrowingShapeOverlapWidthNarrowing.Equals(value) == false)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_MultiStepNarrowingShapeOverlapWidthNarrowing_Changed, () => DefaultShapeLineValues.MultiStepNarrowingShapeOverlapWidthNarrowing = value);
                }
            }
        }

        /// <summary>
        /// Returns the same parent object as ParentViewModel, typed as the interface for consumers
        /// of IDefaultShapeLineValuesViewModel.
        /// </summary>
        public IGradingPropertiesDataViewModel GradingPropertiesDataViewModel => ParentViewModel;

        public RibType RibType
        {
            get => DefaultShapeLineValues.RibType;

            set
            {
                if (RibType != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_RibType_Changed, () => DefaultShapeLineValues.RibType = value);
                }
            }
        }

        public UnionKeKeyOrId WideningFillingUnionKeyOrId
        {
            get => DefaultShapeLineValues.WideningFillingUnionKeyOrId;

            set
            {
                if (WideningFillingUnionKeyOrId != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_WideningFillingUnionKeyOrId_Changed, () => DefaultShapeLineValues.WideningFillingUnionKeyOrId = value);
                }
            }
        }

        public int WideningIncrease
        {
            get => DefaultShapeLineValues.WideningIncrease;

            set
            {
                if (WideningIncrease != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_WideningIncrease_Changed, () => DefaultShapeLineValues.WideningIncrease = value);
                }
            }
        }

        public ShapeOverlapWidthWidening WideningShapeOverlapWidthWidening
        {
            get => DefaultShapeLineValues.WideningShapeOverlapWidthWidening;

            set
            {
                if (WideningShapeOverlapWidthWidening != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_WideningShapeOverlapWidthWidening_Changed, () => DefaultShapeLineValues.WideningShapeOverlapWidthWidening = value);
                }
            }
        }

        public ushort WideningWidth
        {
            get => DefaultShapeLineValues.WideningWidth;

            set
            {
                if (WideningWidth != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_WideningWidth_Changed, () => DefaultShapeLineValues.WideningWidth = value);
                }
            }
        }

        /// <summary>
        /// Separate from FadeOutFillingUnionKeyOrId: this property has type UnionKeyOrId, wraps
        /// FadeOutFillingPatternElementKeyOrId and gets its own case in the handler.
        /// </summary>
        public UnionKeyOrId FadeOutFillingPatternElementKeyOrId
        {
            get => DefaultShapeLineValues.FadeOutFillingPatternElementKeyOrId;

            set
            {
                if (FadeOutFillingPatternElementKeyOrId != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultShapeLine_FadeOutFillingUnionKeyOrId_Changed, () => DefaultShapeLineValues.FadeOutFillingPatternElementKeyOrId = value);
                }
            }
        }

        /// <summary>
        /// Reverses the constructor's subscription and drops the ItemChanged handlers. After this,
        /// changes to the data object reach neither the bindings nor ItemChanged listeners.
        /// </summary>
        public void Cleanup()
        {
            DefaultShapeLineValues.Changed -= OnDefaultShapeLineValuesChanged;

            // Removes all handlers registered through ItemChanged in one step, so subscribers are
            // released without each one unsubscribing.
            itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Raises a notification for Translation only, so bindings to translated text re-read it
        /// after a language switch; the value properties are not refreshed here.
        /// </summary>
        public void ChangeLanguage()
        {
            OnPropertyChanged(() => Translation);
        }

        /// <summary>
        /// Runs for each Changed event from the data object. Each case raises OnPropertyChanged for
        /// the single view-model property that wraps the reported member, so a NarrowingWidth
        /// change, for example, refreshes only NarrowingWidth bindings. Whichever case matches,
        /// ItemChanged then fires with the same argument.
        /// </summary>
        private void OnDefaultShapeLineValuesChanged(object sender, EventArgs<DefaultShapeLineValueProperties> e)
        {
            switch (e.Argument)
            {
                case DefaultShapeLineValueProperties.BindOffKnittingElement:
                    OnPropertyChanged(() => BindOffKnittingElement);
                    break;

                case DefaultShapeLineValueProperties.BindingOffFromStepWidth:
                    OnPropertyChanged(() => BindingOffFromStepWidth);
                    break;

                case DefaultShapeLineValueProperties.FadeOutWidth:
                    OnPropertyChanged(() => FadeOutWidth);
                    break;

                // In this case and the jacquard one below, the data member and the view-model
                // property have different names; the notification must use the view-model name, or
                // bindings to it would not refresh.
                case DefaultShapeLineValueProperties.FadeOutFillingKnittingElementKeyOrId:
                    OnPropertyChanged(() => FadeOutFillingUnionKeyOrId);
                    break;

                case DefaultShapeLineValueProperties.FadeOutJacquardWidth:
                    OnPropertyChanged(() => FadeOutJacquardWidth);
                    break;

                case DefaultShapeLineValueProperties.FadeOutJacquardFillingKnittingElementKeyOrId:
                    OnPropertyChanged(() => JacquardFillingUnionKeyOrId);
                    break;

                case DefaultShapeLineValueProperties.NarrowingShapeNarrowingLook:
                    OnPropertyChanged(() => NarrowingShapeNarrowingLook);
                    break;

                case DefaultShapeLineValueProperties.NarrowingWidth:
                    OnPropertyChanged(() => NarrowingWidth);
                    break;

                case DefaultShapeLineValueProperties.NarrowingIncrease:
                    OnPropertyChanged(() => NarrowingIncrease);
                    break;

                case DefaultShapeLineValueProperties.NarrowingFillingUnionKeyOrId:
                    OnPropertyChanged(() => NarrowingFillingUnionKeyOrId);
                    break;

                case DefaultShapeLineValueProperties.WideningShapeOverlapWidthWidening:
                    OnPropertyChanged(() => WideningShapeOverlapWidthWidening);
                    break;

                case DefaultShapeLineValueProperties.WideningWidth:
                    OnPropertyChanged(() => WideningWidth);
                    break;

                case DefaultShapeLineValueProperties.WideningIncrease:
                    OnPropertyChanged(() => WideningIncrease);
                    break;

                case DefaultShapeLineValueProperties.WideningFillingUnionKeyOrId:
                    OnPropertyChanged(() => WideningFillingUnionKeyOrId);
                    break;

                // Besides the notification, this pushes the new key into the cached identifier
                // view model so it matches the data. If that view model has not been built yet,
                // nothing is pushed, because its first read builds it with the current value.
                case DefaultShapeLineValueProperties.MultiStepNarrowingFillingUnionKeyOrId:
                    OnPropertyChanged(() => MultiStepNarrowingFillingUnionKeyOrId);

                    if (multiStepNarrowingKnittingElementIdentifierViewModel != null)
                    {
                        multiStepNarrowingKnittingElementIdentifierViewModel.UnionKeKeyOrId = MultiStepNarrowingFillingUnionKeyOrId;
                    }

                    break;

                // Same sync for widening: the notification goes out first, then the cached
                // identifier view model, if already built, gets the new key.
                case DefaultShapeLineValueProperties.MultiStepWideningFillingUnionKeyOrId:
                    OnPropertyChanged(() => MultiStepWideningFillingUnionKeyOrId);

                    if (multiStepWideningKnittingElementIdentifierViewModel != null)
                    {
                        multiStepWideningKnittingElementIdentifierViewModel.UnionKeKeyOrId = MultiStepWideningFillingUnionKeyOrId;
                    }

                    break;

                case DefaultShapeLineValueProperties.StitchLengthBorderKeyFront:
                    OnPropertyChanged(() => StitchLengthBorderKeyFront);
                    break;

                case DefaultShapeLineValueProperties.StitchLengthBorderKeyRear:
                    OnPropertyChanged(() => StitchLengthBorderKeyRear);
                    break;

                case DefaultShapeLineValueProperties.StitchLengthBorderWidthFront:
                    OnPropertyChanged(() => StitchLengthBorderWidthFront);
                    break;

                case DefaultShapeLineValueProperties.StitchLengthBorderWidthRear:
                    OnPropertyChanged(() => StitchLengthBorderWidthRear);
                    break;

                case DefaultShapeLineValueProperties.RibType:
                    OnPropertyChanged(() => RibType);
                    break;

                case DefaultShapeLineValueProperties.SteppingWidthNarrowing:
                    OnPropertyChanged(() => SteppingWidhtNarrowing);
                    break;

                case DefaultShapeLineValueProperties.SteppingWidthWidening:
                    OnPropertyChanged(() => SteppingWidhtWidening);
                    break;

                case DefaultShapeLineValueProperties.MultiStepNarrowingShapeNarrowingLook:
                    OnPropertyChanged(() => MultiStepNarrowingShapeNarrowingLook);
                    break;

                case DefaultShapeLineValueProperties.MultiStepNarrowingShapeOverlapWidthNarrowing:
                    OnPropertyChanged(() => MultiStepNarrowingShapeOverlapWidthNarrowing);
                    break;

                case DefaultShapeLineValueProperties.FadeOutFillingPatternElementKeyOrId:
                    OnPropertyChanged(()=> FadeOutFillingPatternElementKeyOrId);
                    break;

                // Members not listed above raise no property notification but still reach
                // ItemChanged listeners below.
                default:
                    break;
            }

            // Passes this view model as sender but keeps the data object's event arguments, so
            // listeners receive the changed member unchanged.
            itemChangedUiWeakEvent.FireEvent(this, e);
        }
    }
}
