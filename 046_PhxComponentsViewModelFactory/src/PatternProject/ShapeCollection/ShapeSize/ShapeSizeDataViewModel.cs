/*
 * Wraps one shape size data object for the UI, passing property edits to it through transactions
 * and keeping one child view model per single shape. The constructor builds the children from the
 * data's current shapes, then subscribes to the data's events so that later additions and removals
 * update the same collection. Data property changes come back as PropertyChanged notifications and
 * are re-raised through ItemChanged. It also listens to the grading view model to report when it
 * becomes the selected size. Cleanup detaches all of these subscriptions and cleans up the
 * children.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.Grading;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.PrintData;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Infrastructure;
    using Phx.Components.UI.BasicControls.BaseClasses;
    using Phx.Components.UI.BasicControls.Validation;
    using Phx.Components.UI.BasicControls.Validation.Rules;
    using Phx.Components.ViewModelFactory.Base;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.BackgroundImageRef;
    using Phx.Components.ViewModelFactory.PatternProject.Status;
    using Phx.Extensions;
    using SingleShape;

    [DebuggerDisplay("{DebuggerDisplay}")]
    public class ShapeSizeDataViewModel : RepositoryBindingBase, IShapeSizeDataViewModel
    {
        /// <summary>
        /// Backs ItemChanged; OnShapeSizeChanged fires it after every change event from the data,
        /// whatever property it names.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// Step order matters: the item list must exist before it is filled and wrapped, and the
        /// status flags need the finished children.
        /// </summary>
        public ShapeSizeDataViewModel(ShapeCollectionViewModel parentViewModel, IShapeSizeData shapeSize)
        {
            ParentViewModel = parentViewModel;
            ShapeSize = shapeSize;
            TableBackgroundImageViewModel = new TableBackgroundImageViewModel(this, ShapeSize.TableBackgroundImage);

            // The grading view model may be null, and then no IsCurrent notifications are raised;
            // Cleanup repeats the same check before unsubscribing.
            if (ParentViewModel.GradingDataViewModel != null)
            {
                ParentViewModel.GradingDataViewModel.ItemChanged += OnGradingDataChanged;
            }

            // Created before InitSingleShapes fills it and before the read-only wrapper below is
            // built over it, so the wrapper shows the same items.
            SingleShapeItems = [];

            InitSingleShapes();

            SingleShapeCollection = new ReadOnlyObservableCollection<ISingleShapeDataViewModel>(SingleShapeItems);

            // Subscribed only after the initial fill, so shapes that already exist get their view
            // model once, from InitSingleShapes.
            ShapeSize.Changed += OnShapeSizeChanged;
            ShapeSize.SingleShapesCollectionChanged += OnSingleShapeCollectionChanged;

            // Runs after the children exist, because both init methods pass each child view model
            // to the status view models.
            InitUsedFlags();
            InitReferencedFlags();
        }

        /// <summary>
        /// Used by the DebuggerDisplay attribute and by ToString.
        /// </summary>
        public string DebuggerDisplay => $"{"ShapeSizeDataViewModel"} {"Name"} : {Name} \t {"SortIndex"} : {SortIndex}";

        /// <inheritdoc />
        public string Description
        {
            get => ShapeSize.Description;

            set
            {
                // An equal value opens no transaction. The setter raises no notification itself;
                // it comes back through OnShapeSizeChanged once the data raises Changed.
                if (Description != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.UpdateShapeSizeDescription, () => ShapeSize.Description = value);
                }
            }
        }

        /// <inheritdoc />
        public Guid Id
        {
            get => ShapeSize.Id;

            set
            {
                if (Id != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.UpdateShapeSizeDescription, () => ShapeSize.Id = value);
                }
            }
        }

        /// <inheritdoc />
        public bool IsBase
        {
            get => ShapeSize.IsBase;

            set
            {
                if (IsBase != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.UpdateShapeSizeDescription, () => ShapeSize.IsBase = value);
                }
            }
        }

        /// <inheritdoc />
        public bool IsCurrent => ShapeCollectionViewModel.GradingDataViewModel?.SelectedShapeSizeDataViewModel == this;

        public string Name
        {
            get => ShapeSize.Name;

            set
            {
                if (Name != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.UpdateGradingDescription, () => ShapeSize.Name = value);
                }
            }
        }

        /// <summary>
        /// Builds a new Validator on every read, so the denied names reflect the current sibling
        /// sizes; OnShapeSizeChanged raises a change for this property when Name changes so
        /// bindings read it again.
        /// </summary>
        public Validator NameValidation
        {
            get
            {
                Validator result = new Validator();
                result.AddRule(new DenyEmptyValueRule());
                BannedStringRule bannedStringRule = new BannedStringRule();
                bannedStringRule.BannedChars = "+-*/%&()[]={}!(\"§$`´@<>|;,:._#'~^°";
                result.AddRule(bannedStringRule);

                DenyValuesRule denyValuesRule = new DenyValuesRule();

                // Every size name in the collection except this one is denied; with sizes S, M, L
                // and this size M, the denied list is S and L. Remove drops only the first match,
                // so if another size also has this name it stays denied.
                List<string> denyedValues = ParentViewModel.ShapeSizeCollection.Select(size => size.Name).ToList();
                denyedValues.Remove(Name);
                denyValuesRule.DeniedValues = denyedValues;
                result.AddRule(denyValuesRule);

                return result;
            }
        }

        public ShapeCollectionViewModel ParentViewModel { get; }

        /// <inheritdoc />
        public IEnumerable<IShapeSizeLayout> PrintLayouts => ShapeSize.PrintLayouts;

        /// <inheritdoc />
        public IShapeCollectionViewModel ShapeCollectionViewModel => ParentViewModel;

        public IShapeSizeData ShapeSize { get; }
        public ReadOnlyObservableCollection<ISingleShapeDataViewModel> SingleShapeCollection { get; }

        /// <inheritdoc />
        public int SortIndex
        {
            get => ShapeSize.SortIndex;

            set
            {
                if (SortIndex != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.UpdateShapeSizeDescription, () => ShapeSize.SortIndex = value);
                }
            }
        }

        public ITableBackgroundImageViewModel TableBackgroundImageViewModel { get; }

        /// <inheritdoc />
        public IYarnConsumptionPreCalculationData YarnConsumption => ShapeSize.YarnConsumption;

        /// <summary>
        /// Filters to the concrete type; items of any other ISingleShapeDataViewModel type get no
        /// cleanup, language change or pattern forwarding.
        /// </summary>
        private IEnumerable<SingleShapeDataViewModel> MySingleShapes => SingleShapeItems.OfType<SingleShapeDataViewModel>();

        private AsyncObservableCollection<ISingleShapeDataViewModel> SingleShapeItems { get; }

        /// <inheritdoc />
        public event EventHandler<EventArgs<ShapeSizeProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        /// <summary>
        /// Undoes the constructor's subscriptions and releases the children; the data object itself
        /// is left as is.
        /// </summary>
        public override void Cleanup()
        {
            if (ParentViewModel.GradingDataViewModel != null)
            {
                ParentViewModel.GradingDataViewModel.ItemChanged -= OnGradingDataChanged;
            }

            ((TableBackgroundImageViewModel)TableBackgroundImageViewModel).Cleanup();
            // Children are cleaned up before the list is cleared, because MySingleShapes reads
            // that list.
            MySingleShapes.ForEach(itm => itm.Cleanup());
            SingleShapeItems.ClearSyncToUiThread();

            ShapeSize.Changed -= OnShapeSizeChanged;
            ShapeSize.SingleShapesCollectionChanged -= OnSingleShapeCollectionChanged;
        }

        /// <summary>
        /// Passes the language change to the background image and each child before refreshing this
        /// view model's own Translation binding.
        /// </summary>
        public override void ChangeLanguage()
        {
            ((TableBackgroundImageViewModel)TableBackgroundImageViewModel).ChangeLanguage();
            MySingleShapes.ForEach(itm => itm.ChangeLanguage());
            OnPropertyChanged(() => Translation);
        }

        public override string ToString() => DebuggerDisplay;

        /// <summary>
        /// Forwards a pattern element collection change to every concrete child view model.
        /// </summary>
        internal void OnPatternCollectionChanged(EventArgs<PatternElementsCollectionChangeType, Data.PatternData.KnittingElements.IPatternElementData> eventArgs)
        {
            foreach (var singleShape in MySingleShapes)
            {
                singleShape.OnPatternCollectionChanged(eventArgs);
            }
        }

        /// <summary>
        /// Creates one child per shape in the data's current list, in that order, with this view
        /// model as parent.
        /// </summary>
        private void InitSingleShapes()
        {
            foreach (var singleShape in ShapeSize.SingleShapes)
            {
                SingleShapeItems.Add(new SingleShapeDataViewModel(this, singleShape));
            }
        }

        /// <summary>
        /// Has the used information view model update its status for each child created during
        /// construction.
        /// </summary>
        private void InitUsedFlags()
        {
            var viewModels = SingleShapeItems.OfType<SingleShapeDataViewModel>();
            foreach (var viewModel in viewModels)
            {
                ((UsedInformationViewModel)ShapeCollectionViewModel.PatternProjectDataViewModel.StatusViewModel.UsedInformationViewModel).UpdateSingleShapeStatus(viewModel);
            }
        }

        /// <summary>
        /// Same pass as InitUsedFlags, for the referenced information view model.
        /// </summary>
        private void InitReferencedFlags()
        {
            foreach (var itm in SingleShapeItems.OfType<SingleShapeDataViewModel>())
            {
                ((StatusViewModel)ShapeCollectionViewModel.PatternProjectDataViewModel.StatusViewModel).ReferencedInformationViewModel.UpdateSingleShapeStatus(itm);
            }
        }

        /// <summary>
        /// Only a change of the selected size id can change IsCurrent, so other grading properties
        /// are ignored.
        /// </summary>
        private void OnGradingDataChanged(object sender, EventArgs<GradingDataProperties> e)
        {
            if (e.Argument == GradingDataProperties.SelectedShapeSizeId)
            {
                OnPropertyChanged(() => IsCurrent);
            }
        }

        /// <summary>
        /// Maps each data property to its view model property notification; a Name change also
        /// refreshes NameValidation, whose denied list depends on names.
        /// </summary>
        private void OnShapeSizeChanged(object sender, EventArgs<ShapeSizeProperties> e)
        {
            switch (e.Argument)
            {
                case ShapeSizeProperties.Name:
                    OnPropertyChanged(() => Name);
                    OnPropertyChanged(() => NameValidation);
                    break;
                case ShapeSizeProperties.IsBase:
                    OnPropertyChanged(() => IsBase);
                    break;
                case ShapeSizeProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;
                case ShapeSizeProperties.Id:
                    OnPropertyChanged(() => Id);
                    break;
                case ShapeSizeProperties.PrintLayouts:
                    OnPropertyChanged(() => PrintLayouts);
                    break;
                case ShapeSizeProperties.SortIndex:
                    OnPropertyChanged(() => SortIndex);
                    break;
            }

            // Fired for every argument, including ones the switch does not handle.
            itemChangedUiWeakEvent.FireEvent(this, e);
        }

        private void OnSingleShapeCollectionChanged(object sender, EventArgs<ShapeSizeSingleShapesChangeType, ISingleShapeData> e)
        {
            switch (e.FirstArgument)
            {
                // Only taken when no child already wraps this shape (compared by reference); an
                // Added event for a shape already present matches no case and does nothing.
                case ShapeSizeSingleShapesChangeType.Added when MySingleShapes.All(itm => itm.SingleShape != e.SecondArgument):
                    var singleShapeViewModel = new SingleShapeDataViewModel(this, e.SecondArgument);
                    // Added to the local list first, then the parent collection view model is told
                    // of the new child.
                    SingleShapeItems.AddSyncToUiThread(singleShapeViewModel);
                    ParentViewModel.OnSingleShapeCollectionChanged(CollectionChangeAction.Add, singleShapeViewModel);
                    break;
                case ShapeSizeSingleShapesChangeType.Removed:
                    var removedSingleShape = e.SecondArgument;
                    // Finds the child wrapping the removed shape by reference. The status view
                    // model is told of the removal afterwards, whether or not a child was found.
                    var viewToRemove = MySingleShapes.FirstOrDefault(itm => itm.SingleShape == removedSingleShape);
                    if (viewToRemove != null)
                    {
                        // The child is cleaned up before it leaves the list and before the parent
                        // collection view model is told of the removal.
                        viewToRemove.Cleanup();
                        SingleShapeItems.RemoveSyncToUiThread(viewToRemove);
                        ParentViewModel.OnSingleShapeCollectionChanged(CollectionChangeAction.Remove, viewToRemove);
                    }

                    ((StatusViewModel)ParentViewModel.ParentViewModel.StatusViewModel).HandleRemoveSingleShape(removedSingleShape);
                    break;
                // The size view model that owns the shape is looked up through the collection, so
                // it may differ from this one. The shape is removed from that owner's list before
                // UpdateParentSize and added back after it, so the list never holds it during the
                // parent switch.
                // case ShapeSizeSingleShapesChangeType.UpdatedInformation when ParentViewModel.GetSingleShapeViewModel(e.SecondArgument) is SingleShapeDataViewModel singleShapeDataViewModel: (other version: ShapeSizeSingleShapesChangeType holds no UpdatedInformation)
                //     singleShapeDataViewModel.ParentViewModel.SingleShapeItems.RemoveSyncToUiThread(singleShapeDataViewModel);
                //     singleShapeDataViewModel.UpdateParentSize();
                //     singleShapeDataViewModel.ParentViewModel.SingleShapeItems.AddSyncToUiThread(singleShapeDataViewModel);
                //     break;
            }
        }
    }
}
