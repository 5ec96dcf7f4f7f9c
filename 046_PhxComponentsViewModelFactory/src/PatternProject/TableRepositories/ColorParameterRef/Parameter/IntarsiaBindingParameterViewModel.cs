/*
 * Wraps an intarsia binding parameter reference from the table data, with separate left and right
 * binding type, direction and knitting element. Property reads, change-guarded transactional
 * setters and the Changed-to-OnParameterChanged path follow the same pattern as the other
 * parameter view models. For each side there is also a lazily built
 * KnittingActionIdentifierWithInheritanceViewModel. It is created from the repository collection,
 * the side's current element and a default obtained from GetDefaultKnittingElement with a selector
 * for that side. When a knitting element changes, the handler pushes the new element into that
 * identifier view model and hands OnKnittingElementChanged one lambda that computes a default for
 * an item and another that stores the result on that item's identifier view model.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter
{
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Infrastructure;
    using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
    using System;

    /// <summary>
    /// ViewModel representing a table color parameter reference for a intarsia binding.
    /// </summary>
    public class
        IntarsiaBindingParameterViewModel
        : BaseParameterViewModel, IIntarsiaBindingParameterViewModel
    {
        #region Constructor

        /// <summary>
        /// This constructor is for internal use only!!
        /// Creates a new IntarsiaBindingParameterViewModel object.
        /// </summary>
        /// <param name="internParentViewModel">The parent ViewModel.</param>
        /// <param name="parameterData">The parameter the ViewModel is the wrapper of.</param>
        public IntarsiaBindingParameterViewModel(
            TableItemColorParameterViewModel internParentViewModel,
            IIntarsiaBindingParameterRef parameterData)
            : base(internParentViewModel)
        {
            // ParameterData has to be assigned before the subscription below, because the
            // subscription goes through this property.
            this.ParameterData = parameterData;
            // The data object keeps this view model reachable through this handler until Cleanup
            // removes it.
            this.ParameterData.Changed += this.OnParameterChanged;
        }

        #endregion Constructor

        #region Properties

        /// <inheritdoc/>
        public BindingDirection? LeftBindingDirection
        {
            get => this.ParameterData.LeftBindingDirection;
            set
            {
                // Reads through the getter, so assigning the current value, null included, opens
                // no transaction.
                if (this.LeftBindingDirection != value)
                {
                    // This is a using declaration, so the transaction covers the data write and
                    // ends with the if block.
                    using var transactionUnit = new Data.TransactionUnit(
                        Data.TransactionId.ColorParameter_Changed,
                        /* transactionIsAffectingResources: true - other version: no resource flag here */
                        groupId: this.InternParentViewModel.TableColorParameterViewModel.UndoGroupId);

                    // No property change is raised here; notification comes from the data's
                    // Changed event handled in OnParameterChanged.
                    this.ParameterData.LeftBindingDirection = value;
                }
            }
        }

        /// <inheritdoc/>
        public UnionKeKeyOrId? LeftBindingKnittingElement
        {
            get => this.ParameterData.LeftBindingKnittingElement;
            set
            {
                // Compares nullable element identifiers; null against a set identifier counts as a
                // change.
                if (this.LeftBindingKnittingElement != value)
                {
                    using var transactionUnit = new Data.TransactionUnit(
                        Data.TransactionId.ColorParameter_Changed,
                        /* transactionIsAffectingResources: true - other version: no resource flag here */
                        groupId: this.InternParentViewModel.TableColorParameterViewModel.UndoGroupId);

                    // This write also leads, through OnParameterChanged, to the left identifier
                    // view model and the dependent defaults being updated.
                    this.ParameterData.LeftBindingKnittingElement = value;
                }
            }
        }

        /// <inheritdoc/>
        public IKnittingActionIdentifierWithInheritanceViewModel LeftBindingKnittingActionIdentifierWithInheritanceViewModel
        {
            get
            {
                // Built once on first read and reused after that; the current element and default
                // passed here are captured at creation, and later changes reach the instance only
                // through OnParameterChanged. After Cleanup the field is null, so the next read
                // builds a fresh instance.
                this.leftBindingUnionKeKeyOrIdViewModel ??= new KnittingActionIdentifierWithInheritanceViewModel(
                    this.InternParentViewModel.ParentViewModel.ParentViewModel.RepositoryCollectionViewModel,
                    this.LeftBindingKnittingElement,
                    this.GetDefaultKnittingElement(itm => itm.IntarsiaBindingViewModel.LeftBindingKnittingElement));
                return this.leftBindingUnionKeKeyOrIdViewModel;
            }
        }

        /// <inheritdoc/>
        public BindingType? LeftBindingType
        {
            get => this.ParameterData.LeftBindingType;
            set
            {
                // Same guard as the other setters: only a differing value opens a transaction.
                if (this.LeftBindingType != value)
                {
                    using var transactionUnit = new Data.TransactionUnit(
                        Data.TransactionId.ColorParameter_Changed,
                        /* transactionIsAffectingResources: true - other version: no resource flag here */
                        groupId: this.InternParentViewModel.TableColorParameterViewModel.UndoGroupId);

                    this.ParameterData.LeftBindingType = value;
                }
            }
        }

        /// <inheritdoc/>
        public IIntarsiaBindingParameterRef ParameterData { get; }

        /// <inheritdoc/>
        public BindingDirection? RightBindingDirection
        {
            get => this.ParameterData.RightBindingDirection;
            set
            {
                // Nullable enum comparison; null versus a member counts as different.
                if (this.RightBindingDirection != value)
                {
                    using var transactionUnit = new Data.TransactionUnit(
                        Data.TransactionId.ColorParameter_Changed,
                        /* transactionIsAffectingResources: true - other version: no resource flag here */
                        groupId: this.InternParentViewModel.TableColorParameterViewModel.UndoGroupId);

                    this.ParameterData.RightBindingDirection = value;
                }
            }
        }

        /// <inheritdoc/>
        public UnionKeKeyOrId? RightBindingKnittingElement
        {
            get => this.ParameterData.RightBindingKnittingElement;
            set
            {
                // Compares nullable element identifiers the same way as the left side.
                if (this.RightBindingKnittingElement != value)
                {
                    using var transactionUnit = new Data.TransactionUnit(
                        Data.TransactionId.ColorParameter_Changed,
                        /* transactionIsAffectingResources: true - other version: no resource flag here */
                        groupId: this.InternParentViewModel.TableColorParameterViewModel.UndoGroupId);

                    // This write also leads, through OnParameterChanged, to the right identifier
                    // view model and the dependent defaults being updated.
                    this.ParameterData.RightBindingKnittingElement = value;
                }
            }
        }

        /// <inheritdoc/>
        public IKnittingActionIdentifierWithInheritanceViewModel RightBindingKnittingActionIdentifierWithInheritanceViewModel
        {
            get
            {
                // Mirror of the left side, using the right element and a right-side selector for
                // the default.
                this.rightBindingUnionKeKeyOrIdViewModel ??= new KnittingActionIdentifierWithInheritanceViewModel(
                    this.InternParentViewModel.ParentViewModel.ParentViewModel.RepositoryCollectionViewModel,
                    this.RightBindingKnittingElement,
                    this.GetDefaultKnittingElement(itm => itm.IntarsiaBindingViewModel.RightBindingKnittingElement));
                return this.rightBindingUnionKeKeyOrIdViewModel;
            }
        }

        /// <inheritdoc/>
        public BindingType? RightBindingType
        {
            get => this.ParameterData.RightBindingType;
            set
            {
                // Equal values skip the transaction and the write.
                if (this.RightBindingType != value)
                {
                    using var transactionUnit = new Data.TransactionUnit(
                        Data.TransactionId.ColorParameter_Changed,
                        /* transactionIsAffectingResources: true - other version: no resource flag here */
                        groupId: this.InternParentViewModel.TableColorParameterViewModel.UndoGroupId);

                    this.ParameterData.RightBindingType = value;
                }
            }
        }

        #endregion Properties

        #region Events

        /// <inheritdoc />
        public event EventHandler<EventArgs<Data.PatternData.Tables.IntarsiaBindingParameterRefProperties>>
            ParameterChanged
        {
            // Handlers go into the UiWeakEvent field, not a compiler-generated delegate field.
            add =>
                parameterChangedUiWeakEvent.Add(value);
            remove =>
                parameterChangedUiWeakEvent.Remove(value);
        }

        /// <summary>
        /// Backing store for ParameterChanged, fired from OnParameterChanged and emptied by
        /// Cleanup.
        /// </summary>
        private readonly UiWeakEvent
            parameterChangedUiWeakEvent = new();
        /// <summary>
        /// Null until the left identifier property is first read, and reset to null by Cleanup.
        /// </summary>
        private KnittingActionIdentifierWithInheritanceViewModel? leftBindingUnionKeKeyOrIdViewModel;
        /// <summary>
        /// Null until the right identifier property is first read, and reset to null by Cleanup.
        /// </summary>
        private KnittingActionIdentifierWithInheritanceViewModel? rightBindingUnionKeKeyOrIdViewModel;

        #endregion Events

        #region Methods

        /// <inheritdoc />
        public override void Cleanup()
        {
            // Removes the handler added in the constructor.
            this.ParameterData.Changed -= this.OnParameterChanged;
            // Drops all ParameterChanged subscribers.
            this.parameterChangedUiWeakEvent.Clear();
            // Releases both cached identifier view models; a later read of either property creates
            // a new instance.
            this.leftBindingUnionKeKeyOrIdViewModel = null;
            this.rightBindingUnionKeKeyOrIdViewModel = null;
        }

        private void
            OnParameterChanged(
            object? sender,
            EventArgs<Data.PatternData.Tables.IntarsiaBindingParameterRefProperties> e)
        {
            // Each data property maps to its view model property; a value with no case raises no
            // property change but still reaches both events below.
            switch (e.Argument)
            {
                case Data.PatternData.Tables.IntarsiaBindingParameterRefProperties.LeftBindingType:
                    this.OnPropertyChanged(()
                        => this.LeftBindingType);
                    break;

                case Data.PatternData.Tables.IntarsiaBindingParameterRefProperties.RightBindingType:
                    this.OnPropertyChanged(()
                        => this.RightBindingType);
                    break;

                case Data.PatternData.Tables.IntarsiaBindingParameterRefProperties.LeftBindingDirection:
                    this.OnPropertyChanged(()
                        => this.LeftBindingDirection);
                    break;

                case Data.PatternData.Tables.IntarsiaBindingParameterRefProperties.RightBindingDirection:
                    {
                        this.OnPropertyChanged(()
                            => this.RightBindingDirection);
                        break;
                    }

                // Besides the property change, this case updates the left identifier view model.
                // Reading that property creates the instance if the UI never did, so this case can
                // allocate it.
                case Data.PatternData.Tables.IntarsiaBindingParameterRefProperties.LeftBindingKnittingElement:
                    this.OnPropertyChanged(()
                        => this.LeftBindingKnittingElement);
                    ((KnittingActionIdentifierWithInheritanceViewModel)this.LeftBindingKnittingActionIdentifierWithInheritanceViewModel)
                        .UnionKeKeyOrId = this.LeftBindingKnittingElement;
                    // The first lambda computes an item's left default through that item's own
                    // view model; the second stores it as DefaultUnionKeKeyOrId on that item's
                    // left identifier view model. Both cast p.IntarsiaBindingViewModel to this
                    // concrete class, so any other implementation there throws
                    // InvalidCastException.
                    this.OnKnittingElementChanged(p
                            => ((IntarsiaBindingParameterViewModel)p.IntarsiaBindingViewModel).GetDefaultKnittingElement(
                                itm => itm.IntarsiaBindingViewModel.LeftBindingKnittingElement),
                        (p, id) =>
                        {
                            ((KnittingActionIdentifierWithInheritanceViewModel)((IntarsiaBindingParameterViewModel)p.IntarsiaBindingViewModel)
                                .LeftBindingKnittingActionIdentifierWithInheritanceViewModel)
                          .DefaultUnionKeKeyOrId = id;
                        });
                    break;

                // Right-side counterpart of the left element case, using the right identifier view
                // model and a right-side selector.
                case Data.PatternData.Tables.IntarsiaBindingParameterRefProperties.RightBindingKnittingElement:
                    this.OnPropertyChanged(()
                        => this.RightBindingKnittingElement);
                    ((KnittingActionIdentifierWithInheritanceViewModel)this.RightBindingKnittingActionIdentifierWithInheritanceViewModel)
                        .UnionKeKeyOrId = this.RightBindingKnittingElement;
                    // Same two lambdas as the left case, reading and writing the right-side
                    // element and identifier view model.
                    this.OnKnittingElementChanged(p
                            => ((IntarsiaBindingParameterViewModel)p.IntarsiaBindingViewModel).GetDefaultKnittingElement(
                                itm => itm.IntarsiaBindingViewModel.RightBindingKnittingElement),
                        (p, id) =>
                        {
                            ((KnittingActionIdentifierWithInheritanceViewModel)((IntarsiaBindingParameterViewModel)p.IntarsiaBindingViewModel)
                                .RightBindingKnittingActionIdentifierWithInheritanceViewModel)
                          .DefaultUnionKeKeyOrId = id;
                        });
                    break;
            }

            // Re-raises the change with this view model as sender, passing the same enum value.
            this.parameterChangedUiWeakEvent.FireEvent(this, new EventArgs<Data.PatternData.Tables.IntarsiaBindingParameterRefProperties>(e.Argument));
            // Forwards the change to the grandparent view model with the same property argument.
            this.InternParentViewModel.ParentViewModel.FireParameterEvent(this, e.Argument);
        }

        #endregion Methods
    }
}
