namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Infrastructure;
    using Phx.Components.UI.ApplicationService;
    using Phx.Components.UI.BasicControls.ActionCommands;
    using Phx.Components.UI.BasicControls.BaseClasses;
    using Phx.Components.UI.BasicControls.Extensions;
    using Phx.Components.ViewModelFactory.Base;
    using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;
    using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
    using Phx.Components.ViewModelFactory.StaticRepositories.ShapeInputType;
    using Phx.Components.ViewModelFactory.StaticRepositories.ShapeInputUnit;
    using Phx.Extensions;

    /// <summary>
    /// View model of one single shape of a shape size: wraps its shape elements, its shape line and
    /// shape mark tables and the pending forms that place it in single patterns, and mirrors the
    /// data's changes as property changes and <see cref="ItemChanged"/>.
    /// </summary>
    public class SingleShapeDataViewModel : RepositoryBindingBase, ISingleShapeDataViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent("SingleShapeDataViewModel - ItemChanged");

        private readonly MouseOverCounter mouseOverCounter = new MouseOverCounter();

        private bool hasHighlightMouseOver;

        private bool hasDocumentFocus;

        private bool hasDocumentSelection;

        private bool hasDocumentOpen;

        private bool isUsed;

        private bool isReferenced;

        private IKnittingActionIdentifierViewModel fillingKnittingActionIdentifierViewModel;

        public SingleShapeDataViewModel(ShapeSizeDataViewModel parentViewModel, ISingleShapeData singleShape)
        {
            ParentViewModel = parentViewModel;
            SingleShape = singleShape;

            MetaDataViewModel = new SingleShapeMetaDataViewModel(this, SingleShape.MetaData);
            SingleShapeStartDataViewModel = new SingleShapeStartDataViewModel(SingleShape.Start);

            // The mark table comes first: the line table and the shape elements look their marks up
            // in it.
            TableShapeMarkViewModel = new TableShapeMarkViewModel(this, SingleShape.TableShapeMark);
            TableShapeLineViewModel = new TableShapeLineViewModel(this, TableShapeMarkViewModel, SingleShape.TableShapeLine);

            ShapeElementItems = new AsyncObservableCollection<IShapeElementDataViewModel>();
            ShapeElementCollection = new ReadOnlyObservableCollection<IShapeElementDataViewModel>(ShapeElementItems);
            PendingFormItems = new AsyncObservableCollection<IPendingFormDataViewModel>();
            PendingFormCollection = new ReadOnlyObservableCollection<IPendingFormDataViewModel>(PendingFormItems);
            FreeTableItemShapeMarkItems = new AsyncObservableCollection<ITableItemShapeMarkViewModel>();
            FreeTableItemShapeMarkCollection = new ReadOnlyObservableCollection<ITableItemShapeMarkViewModel>(FreeTableItemShapeMarkItems);
            UpdateFreeTableItemShapeMarks();
            TableShapeMarkViewModel.Items.AddCollectionChanged(OnTableShapeMarkChanged);

            foreach (IShapeElementData shapeElement in SingleShape.AllShapeElements)
            {
                AddShapeElement(shapeElement);
            }

            OpenLineShapeViewCommand = new ActionRibbonCommand(OnOpenLineShapeViewCommandExecute);
            OpenSingleShapePropertiesCommand = new ActionRibbonCommand(OnOpenSingleShapePropertiesCommandExecute);

            // Both handlers are removed in Cleanup; until then the data keeps this view model alive.
            SingleShape.Changed += OnSingleShapeChanged;
            SingleShape.ShapeElementsCollectionChanged += OnShapeElementsCollectionChanged;
        }

        #region Properties

        public ActionRibbonCommand OpenLineShapeViewCommand { get; }

        public ActionRibbonCommand OpenSingleShapePropertiesCommand { get; }

        /// <summary>
        /// The size view model that holds this shape. It changes when the data moves the shape to
        /// another size (<see cref="UpdateParentSize"/>).
        /// </summary>
        public ShapeSizeDataViewModel ParentViewModel { get; private set; }

        public ISingleShapeData SingleShape { get; }

        public IShapeSizeDataViewModel ShapeSizeDataViewModel => ParentViewModel;

        public IShapeCollectionViewModel ShapeCollectionViewModel => ParentViewModel.ShapeCollectionViewModel;

        public IShapeCollection ShapeData => SingleShape.ShapeCollection;

        public ISingleShapeMetaDataViewModel MetaDataViewModel { get; }

        public ISingleShapeStartDataViewModel SingleShapeStartDataViewModel { get; }

        public ITableShapeLineViewModel TableShapeLineViewModel { get; }

        public ITableShapeMarkViewModel TableShapeMarkViewModel { get; }

        public ReadOnlyObservableCollection<IShapeElementDataViewModel> ShapeElementCollection { get; }

        /// <summary>
        /// The view model of the data's base shape element; null while the shape has none.
        /// </summary>
        public IShapeElementDataViewModel BaseShapeElementDataViewModel =>
            ShapeElementItems.FirstOrDefault(itm => itm.ShapeElementData == SingleShape.BaseShapeElement);

        /// <summary>
        /// The shape marks of the mark table whose kind is <see cref="ShapeMarkKind.Free"/>, that
        /// is, that hang on no shape line.
        /// </summary>
        public ReadOnlyObservableCollection<ITableItemShapeMarkViewModel> FreeTableItemShapeMarkCollection { get; }

        public ReadOnlyObservableCollection<IPendingFormDataViewModel> PendingFormCollection { get; }

        /// <summary>
        /// One entry per single pattern that places this shape: its first pending form and how many
        /// pending forms of that single pattern place it.
        /// </summary>
        public Dictionary<IPendingFormDataViewModel, int> DistinctPendingFormCollection =>
            PendingFormItems.GroupBy(itm => itm.SinglePatternDataViewModel)
                            .ToDictionary(group => group.First(), group => group.Count());

        public bool IsUsedInAnySinglePattern => PendingFormItems.Count > 0;

        public bool IsUsedInManySinglePatterns => PendingFormItems.Select(itm => itm.SinglePatternDataViewModel).Distinct().Count() > 1;

        /// <summary>
        /// The rastered form of the first pending form that places this shape; null while no single
        /// pattern places it.
        /// </summary>
        public IPatternElementData RasterrizedSingleShape => PendingFormItems.FirstOrDefault()?.RasteredForm;

        public Guid Id => SingleShape.Id;

        public Key16 Key
        {
            get => SingleShape.Key;
            set
            {
                if (!Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SingleShapeDataViewModel, () => SingleShape.Key = value);
                }
            }
        }

        public int Width => SingleShape.Width;

        public int Height => SingleShape.Height;

        public int SortIndex
        {
            get => SingleShape.SortIndex;
            set
            {
                if (SortIndex != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SingleShapeDataViewModel, () => SingleShape.SortIndex = value);
                }
            }
        }

        public Key16 FabricPieceKey
        {
            get => SingleShape.FabricPieceKey;
            set
            {
                if (!FabricPieceKey.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SingleShapeDataViewModel, () => SingleShape.FabricPieceKey = value);
                }
            }
        }

        /// <summary>
        /// The fabric piece of the grading table with this shape's fabric piece key; null if the
        /// table has none with that key.
        /// </summary>
        public ITableItemFabricPieceViewModel FabricPieceViewModel =>
            ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(FabricPieceKey));

        public Key16 FillColorKey
        {
            get => SingleShape.FillColorKey;
            set
            {
                if (!FillColorKey.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SingleShapeDataViewModel, () => SingleShape.FillColorKey = value);
                }
            }
        }

        /// <summary>
        /// The colour of the project's colour table with the fill colour key; null if there is none.
        /// </summary>
        public ITableItemColorViewModel FillColorViewModel =>
            PatternProjectDataViewModel.TableColorViewModel?.Items.FirstOrDefault(itm => itm.Key.Equals(FillColorKey));

        public UnionKeKeyOrId FillKnittingElementOrNeedleAction
        {
            get => SingleShape.FillKnittingElementOrNeedleAction;
            set
            {
                if (!FillKnittingElementOrNeedleAction.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SingleShapeDataViewModel, () => SingleShape.FillKnittingElementOrNeedleAction = value);
                }
            }
        }

        public UnionKeyOrId FillPatternElement
        {
            get => SingleShape.FillPatternElement;
            set
            {
                if (!FillPatternElement.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SingleShapeDataViewModel, () => SingleShape.FillPatternElement = value);
                }
            }
        }

        /// <summary>
        /// Created at first access from the fill knitting element; later changes of the fill reach
        /// it through <see cref="OnSingleShapeChanged"/>.
        /// </summary>
        public IKnittingActionIdentifierViewModel FillingKnittingActionIdentifierViewModel =>
            fillingKnittingActionIdentifierViewModel ??= new KnittingActionIdentifierViewModel(
                PatternProjectDataViewModel.RepositoryCollectionViewModel, FillKnittingElementOrNeedleAction);

        public FirstWideningAfterStartSteppingLogic FirstWideningAfterStartSteppingLogic
        {
            get => SingleShape.FirstWideningAfterStartSteppingLogic;
            set
            {
                if (FirstWideningAfterStartSteppingLogic != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SingleShapeDataViewModel, () => SingleShape.FirstWideningAfterStartSteppingLogic = value);
                }
            }
        }

        public ShapeInputType ShapeInputType
        {
            get => SingleShape.ShapeInputType;
            set
            {
                if (ShapeInputType != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SingleShapeDataViewModel, () => SingleShape.ShapeInputType = value);
                }
            }
        }

        /// <summary>
        /// Fetched from the factory on every access rather than held in a field.
        /// </summary>
        public IShapeInputTypeViewModel ShapeInputTypeViewModel => ViewModel.Factory.GetShapeInputTypeViewModel();

        public IShapeInputTypeItemViewModel SelectedShapeInputTypeItemViewModel
        {
            // Null when no item of the list matches the current input type.
            get => ShapeInputTypeViewModel.Items.FirstOrDefault(itm => itm.Value == ShapeInputType);
            set
            {
                // A null selection, which a list control can send while it rebuilds its items, is
                // ignored.
                if (value != null && value.Value != ShapeInputType)
                {
                    ShapeInputType = value.Value;
                }
            }
        }

        /// <summary>
        /// A single shape has no input unit of its own: it is the user input unit of the grading
        /// properties of its shape collection.
        /// </summary>
        public ShapeInputUnit ShapeInputUnit
        {
            get => ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.UserInputUnit;
            set => ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.UserInputUnit = value;
        }

        public IShapeInputUnitViewModel ShapeInputUnitViewModel => ViewModel.Factory.GetShapeInputUnitViewModel();

        public IShapeInputUnitItemViewModel SelectedShapeInputUnitItemViewModel
        {
            get => ShapeInputUnitViewModel.Items.FirstOrDefault(itm => itm.Value == ShapeInputUnit);
            set
            {
                if (value != null && value.Value != ShapeInputUnit)
                {
                    ShapeInputUnit = value.Value;
                }
            }
        }

        public double StitchDensityX
        {
            get => SingleShape.StitchDensityX;
            set
            {
                if (StitchDensityX != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SingleShapeDataViewModel, () => SingleShape.StitchDensityX = value);
                }
            }
        }

        public double StitchDensityY
        {
            get => SingleShape.StitchDensityY;
            set
            {
                if (StitchDensityY != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SingleShapeDataViewModel, () => SingleShape.StitchDensityY = value);
                }
            }
        }

        public double StitchDensityTo
        {
            get => SingleShape.StitchDensityTo;
            set
            {
                if (StitchDensityTo != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SingleShapeDataViewModel, () => SingleShape.StitchDensityTo = value);
                }
            }
        }

        public short UnevenNumberedWidth
        {
            get => SingleShape.UnevenNumberedWidth;
            set
            {
                if (UnevenNumberedWidth != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SingleShapeDataViewModel, () => SingleShape.UnevenNumberedWidth = value);
                }
            }
        }

        /// <summary>
        /// Set by the used information of the project's status (<see cref="UpdateUsedFlag"/>).
        /// </summary>
        public bool IsUsed => isUsed;

        /// <summary>
        /// Set by the referenced information of the project's status (<see cref="UpdateReferencedFlag"/>).
        /// </summary>
        public bool IsReferenced => isReferenced;

        public bool HasHighlightMouseOver
        {
            get => hasHighlightMouseOver;
            private set
            {
                if (HasHighlightMouseOver != value)
                {
                    hasHighlightMouseOver = value;
                    OnAutoPropertyChanged(nameof(HasHighlightMouseOver));
                }
            }
        }

        public bool HasDocumentFocus
        {
            get => hasDocumentFocus;
            private set
            {
                if (HasDocumentFocus != value)
                {
                    hasDocumentFocus = value;
                    OnAutoPropertyChanged(nameof(HasDocumentFocus));
                }
            }
        }

        public bool HasDocumentSelection
        {
            get => hasDocumentSelection;
            private set
            {
                if (HasDocumentSelection != value)
                {
                    hasDocumentSelection = value;
                    OnAutoPropertyChanged(nameof(HasDocumentSelection));
                }
            }
        }

        public bool HasDocumentOpen
        {
            get => hasDocumentOpen;
            private set
            {
                if (HasDocumentOpen != value)
                {
                    hasDocumentOpen = value;
                    OnAutoPropertyChanged(nameof(HasDocumentOpen));
                }
            }
        }

        private IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel.ParentViewModel.ParentViewModel;

        private AsyncObservableCollection<IShapeElementDataViewModel> ShapeElementItems { get; }

        private IEnumerable<ShapeElementDataViewModel> MyShapeElements => ShapeElementItems.OfType<ShapeElementDataViewModel>();

        private AsyncObservableCollection<IPendingFormDataViewModel> PendingFormItems { get; }

        private AsyncObservableCollection<ITableItemShapeMarkViewModel> FreeTableItemShapeMarkItems { get; }

        #endregion

        public event EventHandler<EventArgs<SingleShapeProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        #region Methods

        /// <summary>
        /// Adds the new shape mark to the mark table as a free mark and returns its view model; the
        /// free marks follow the table.
        /// </summary>
        public ITableItemShapeMarkViewModel AddFreeTableItemShapeMark(ITableItemRefShapeMark newTableItemShapeMark)
        {
            newTableItemShapeMark.ShapeMarkKind = ShapeMarkKind.Free;
            return TableShapeMarkViewModel.AddItem(newTableItemShapeMark);
        }

        /// <summary>
        /// Creates a new shape mark of the mark table with a free key; it is not added yet.
        /// </summary>
        public ITableItemRefShapeMark CreateTableItemShapeMark() => TableShapeMarkViewModel.CreateItem();

        /// <summary>
        /// The view model of the given line of the line table; null if the table has none for it.
        /// </summary>
        public ITableItemShapeLineViewModel GetShapeLineItemViewModel(ITableItemRefShapeLine tableRefShapeLineItem) =>
            TableShapeLineViewModel.Items.FirstOrDefault(itm => itm.DataItem == tableRefShapeLineItem);

        /// <summary>
        /// The view model of the line of the line table that carries the given mark (its mark keys hold
        /// the mark's key, as the form's shape marks find their line); null if no line carries it.
        /// </summary>
        public ITableItemShapeLineViewModel GetShapeLineItemViewModel(ITableItemShapeMarkViewModel tableItemShapeMark) =>
            TableShapeLineViewModel.Items.FirstOrDefault(itm => itm.DataItem.ShapeMarkKeys.Contains(tableItemShapeMark.Key));

        public bool IsUsing(IPatternElementData patternElement) => SingleShape.IsUsing(patternElement);

        public void RemoveAdditionalShapeElement(IShapeElementData shapeElement)
        {
            TransactionManagerHelper.UseTransaction(TransactionId.SingleShapeDataViewModel, () => SingleShape.RemoveAdditionalShapeElement(shapeElement));
        }

        /// <summary>
        /// Removes the shape mark from the mark table as far as the table allows it (nothing may
        /// reference it).
        /// </summary>
        public void RemoveTableItemShapeMark(ITableItemShapeMarkViewModel tableItemShapeMarkToRemove)
        {
            TableShapeMarkViewModel.RemoveItem(tableItemShapeMarkToRemove);
        }

        public void SetDocumentFocus(bool value) => HasDocumentFocus = value;

        public void SetDocumentOpen(bool value) => HasDocumentOpen = value;

        public void SetDocumentSelection(bool value) => HasDocumentSelection = value;

        /// <summary>
        /// The counter decides the highlight, so overlapping enter and leave calls do not clear it
        /// early.
        /// </summary>
        public void SetHighlightMouseOver(bool value)
        {
            HasHighlightMouseOver = mouseOverCounter.SetHighlightMouseOver(value);
        }

        public override void ChangeLanguage()
        {
            ((TableShapeLineViewModel)TableShapeLineViewModel).ChangeLanguage();
            ((TableShapeMarkViewModel)TableShapeMarkViewModel).ChangeLanguage();
            MyShapeElements.ForEach(itm => itm.ChangeLanguage());
            OnPropertyChanged(() => Translation);
        }

        /// <summary>
        /// Detaches from the data and cleans up the child view models; after this call the instance
        /// gets no more change notifications.
        /// </summary>
        public override void Cleanup()
        {
            SingleShape.Changed -= OnSingleShapeChanged;
            SingleShape.ShapeElementsCollectionChanged -= OnShapeElementsCollectionChanged;
            TableShapeMarkViewModel.Items.RemoveCollectionChanged(OnTableShapeMarkChanged);

            MyShapeElements.ForEach(itm => itm.Cleanup());
            Factory.ClearSyncToUiThread(ShapeElementItems);
            ((TableShapeLineViewModel)TableShapeLineViewModel).Cleanup();
            ((TableShapeMarkViewModel)TableShapeMarkViewModel).Cleanup();
            ((RepositoryBindingBase)MetaDataViewModel).Cleanup();
            ((RepositoryBindingBase)SingleShapeStartDataViewModel).Cleanup();
            itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Called by the single pattern when one of its pending forms places this shape.
        /// </summary>
        internal void AddPendingFormItem(IPendingFormDataViewModel pendingFormDataViewModel)
        {
            if (!PendingFormItems.Contains(pendingFormDataViewModel))
            {
                Factory.AddSyncToUiThread(PendingFormItems, pendingFormDataViewModel);
                OnPendingFormsChanged();
            }
        }

        /// <summary>
        /// Called by the single pattern when one of its pending forms is removed.
        /// </summary>
        internal void RemovePendingFormItem(IPendingFormDataViewModel pendingFormDataViewModel)
        {
            if (PendingFormItems.Contains(pendingFormDataViewModel))
            {
                Factory.RemoveSyncToUiThread(PendingFormItems, pendingFormDataViewModel);
                OnPendingFormsChanged();
            }
        }

        /// <summary>
        /// Forwards a pattern-collection change to the shape elements.
        /// </summary>
        internal void OnPatternCollectionChanged(EventArgs<PatternElementsCollectionChangeType, IPatternElementData> eventArgs)
        {
            MyShapeElements.ForEach(itm => itm.OnPatternCollectionChanged(eventArgs));
        }

        /// <summary>
        /// Takes as parent the size view model of the collection whose size data now holds this
        /// shape; the parent stays as it is if no size holds it.
        /// </summary>
        internal void UpdateParentSize()
        {
            var newParent = ParentViewModel.ParentViewModel.ShapeSizeCollection
                                           .OfType<ShapeSizeDataViewModel>()
                                           .FirstOrDefault(itm => itm.ShapeSize.SingleShapes.Contains(SingleShape));

            if (newParent != null && newParent != ParentViewModel)
            {
                ParentViewModel = newParent;
                OnPropertyChanged(() => ShapeSizeDataViewModel);
            }
        }

        /// <summary>
        /// A repeated value is ignored, so no notification runs.
        /// </summary>
        internal void UpdateUsedFlag(bool used)
        {
            if (isUsed != used)
            {
                isUsed = used;
                OnPropertyChanged(() => IsUsed);
            }
        }

        internal void UpdateReferencedFlag(bool referenced)
        {
            if (isReferenced != referenced)
            {
                isReferenced = referenced;
                OnPropertyChanged(() => IsReferenced);
            }
        }

        private void AddShapeElement(IShapeElementData shapeElement)
        {
            var shapeElementViewModel = new ShapeElementDataViewModel(this, shapeElement);
            shapeElementViewModel.UseTableShapeLineViewModel(TableShapeLineViewModel);
            Factory.AddSyncToUiThread(ShapeElementItems, shapeElementViewModel);
        }

        private void OnTableShapeMarkChanged(object sender, NotifyCollectionChangedEventArgs e) => UpdateFreeTableItemShapeMarks();

        /// <summary>
        /// Brings the free marks in line with the free marks of the mark table; marks that stay are
        /// kept, so bindings stay on the same objects.
        /// </summary>
        private void UpdateFreeTableItemShapeMarks()
        {
            var freeMarks = TableShapeMarkViewModel.Items.Where(itm => itm.ShapeMarkKind == ShapeMarkKind.Free).ToList();

            foreach (var itemToRemove in FreeTableItemShapeMarkItems.Except(freeMarks).ToList())
            {
                Factory.RemoveSyncToUiThread(FreeTableItemShapeMarkItems, itemToRemove);
            }

            foreach (var itemToAdd in freeMarks.Except(FreeTableItemShapeMarkItems).ToList())
            {
                Factory.AddSyncToUiThread(FreeTableItemShapeMarkItems, itemToAdd);
            }
        }

        private void OnPendingFormsChanged()
        {
            OnPropertyChanged(() => IsUsedInAnySinglePattern);
            OnPropertyChanged(() => IsUsedInManySinglePatterns);
            OnPropertyChanged(() => DistinctPendingFormCollection);
            OnPropertyChanged(() => RasterrizedSingleShape);
        }

        private void OnOpenLineShapeViewCommandExecute()
        {
            DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.OpenView(new OpenLineShapeViewParameter
            {
                SingleShapeData = SingleShape,
            });
        }

        private void OnOpenSingleShapePropertiesCommandExecute()
        {
            DependencyInjectionFactory.GetInstance<IApplicationService>().DialogContainerService.SingleShapePropertiesDialogService.OpenDialog(this);
        }

        /// <summary>
        /// Shape elements added to or removed from the data get or lose their view model; a shape
        /// element that already has one is not wrapped twice.
        /// </summary>
        private void OnShapeElementsCollectionChanged(object sender, EventArgs<SingleShapeShapeElementsChangeType, IShapeElementData> e)
        {
            switch (e.FirstArgument)
            {
                case SingleShapeShapeElementsChangeType.Added when MyShapeElements.All(itm => itm.ShapeElementData != e.SecondArgument):
                    AddShapeElement(e.SecondArgument);
                    break;
                case SingleShapeShapeElementsChangeType.Removed:
                    var shapeElementViewModel = MyShapeElements.FirstOrDefault(itm => itm.ShapeElementData == e.SecondArgument);
                    if (shapeElementViewModel != null)
                    {
                        shapeElementViewModel.Cleanup();
                        Factory.RemoveSyncToUiThread(ShapeElementItems, shapeElementViewModel);
                    }

                    break;
            }
        }

        /// <summary>
        /// Each data property change is mirrored as a property change of this view model, then
        /// passed on to the ItemChanged listeners.
        /// </summary>
        private void OnSingleShapeChanged(object sender, EventArgs<SingleShapeProperties> e)
        {
            switch (e.Argument)
            {
                case SingleShapeProperties.SortIndex:
                    OnPropertyChanged(() => SortIndex);
                    break;
                case SingleShapeProperties.FabricPieceKey:
                    OnPropertyChanged(() => FabricPieceKey);
                    OnPropertyChanged(() => FabricPieceViewModel);
                    break;
                case SingleShapeProperties.ShapeInputType:
                    OnPropertyChanged(() => ShapeInputType);
                    OnPropertyChanged(() => SelectedShapeInputTypeItemViewModel);
                    break;
                case SingleShapeProperties.ShapeInputUnit:
                    OnPropertyChanged(() => ShapeInputUnit);
                    OnPropertyChanged(() => SelectedShapeInputUnitItemViewModel);
                    break;
                case SingleShapeProperties.SteppingLogic:
                    OnPropertyChanged(() => FirstWideningAfterStartSteppingLogic);
                    break;
                case SingleShapeProperties.StitchDensityX:
                    OnPropertyChanged(() => StitchDensityX);
                    break;
                case SingleShapeProperties.StitchDensityY:
                    OnPropertyChanged(() => StitchDensityY);
                    break;
                case SingleShapeProperties.StitchDensityTo:
                    OnPropertyChanged(() => StitchDensityTo);
                    break;
                case SingleShapeProperties.UnevenNumberedWidth:
                    OnPropertyChanged(() => UnevenNumberedWidth);
                    break;
                case SingleShapeProperties.FillKnittingElementOrNeedleAction:
                    if (fillingKnittingActionIdentifierViewModel != null)
                    {
                        fillingKnittingActionIdentifierViewModel.UnionKeKeyOrId = FillKnittingElementOrNeedleAction;
                    }

                    OnPropertyChanged(() => FillKnittingElementOrNeedleAction);
                    break;
                case SingleShapeProperties.FillPatternElement:
                    OnPropertyChanged(() => FillPatternElement);
                    break;
                case SingleShapeProperties.FillColorKey:
                    OnPropertyChanged(() => FillColorKey);
                    OnPropertyChanged(() => FillColorViewModel);
                    break;
                case SingleShapeProperties.Width:
                    OnPropertyChanged(() => Width);
                    break;
                case SingleShapeProperties.Height:
                    OnPropertyChanged(() => Height);
                    break;
                case SingleShapeProperties.BaseShapeElement:
                    OnPropertyChanged(() => BaseShapeElementDataViewModel);
                    break;
                case SingleShapeProperties.Key:
                    OnPropertyChanged(() => Key);
                    break;
            }

            itemChangedUiWeakEvent.FireEvent(this, e);
        }

        #endregion
    }
}
