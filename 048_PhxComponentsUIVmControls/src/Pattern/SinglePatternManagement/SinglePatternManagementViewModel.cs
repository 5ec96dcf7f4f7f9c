/*
 * Backs a tool window that shows the project's orders as a tree of OrderWrapperViewModel items,
 * each holding its single-pattern wrappers, and offers the commands that act on them. The
 * constructor replays the current order and shape-size collections as Add events and subscribes to
 * later changes, so OrderItems and the per-size single-shape subscriptions follow the model;
 * Cleanup unwinds the same subscriptions. OrderListCollectionView presents OrderItems sorted by
 * each order's SortIndex, and after a drag-and-drop move those indices are rewritten to match the
 * new list order. Selection spans both tree levels through SetIsSelected, SetIsUnselected and
 * HandleHotKey, and the rename and delete paths find their targets by reading the IsSelected
 * flags. Most work goes to the application's order, single-pattern and dialog services, and
 * several commands then ask the parent view model to resynchronize its visibility.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

using GongSolutions.Wpf.DragDrop;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Pattern.ChangeNameBeforeCreation;
using Phx.Components.UI.Dialogs.Pattern.NewSinglePattern;
using Phx.Components.UI.Dialogs.Pattern.OrderProperties;
using Phx.Components.UI.Dialogs.Pattern.QuickSinglePatternAction;
using Phx.Components.UI.VmControls.Pattern.PatternManagement;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.YarnChangeView;
using Phx.Extensions;
using Phx.InterProcessCommunication;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Pattern.SinglePatternManagement
{
    /// <summary>
    /// Implements IDragSource itself so the view can hand drag operations to it; every drag member
    /// forwards to a DefaultDragHandler, and CanStartDrag adds one extra check first.
    /// </summary>
    [HelpTopic(HelpTopicId.Pattern_Toolwindow_SinglePatternManagement)]
    public class SinglePatternManagementViewModel :
        ToolWindowContentViewModelBase,
        IHotkeyConfigurationOrderManagementViewModel,
        IDragSource
    {
        #region Fields

        /// <summary>
        /// Backing value for ShowSelection; it starts false and is switched by OnActivated and
        /// OnDeactivated.
        /// </summary>
        private bool showSelection;

        #endregion

        #region Constructors

        /// <summary>
        /// The order of steps matters: commands exist before any wrapper is created, existing
        /// orders are turned into wrappers before the sorted view is built over OrderItems, and the
        /// drop handler is attached only after that initial fill.
        /// </summary>
        public SinglePatternManagementViewModel(IPatternCollectionViewModel patternCollectionViewModel, PatternManagementViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            PatternCollectionViewModel = patternCollectionViewModel;
            ShapeCollectionViewModel = patternCollectionViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel;

            InitializeCommands();

            // Replays every existing order as an Add event so each gets an OrderWrapperViewModel;
            // the subscription on the next line then handles orders added or removed later.
            OnOrderCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, PatternCollectionViewModel.OrderCollection));
            PatternCollectionViewModel.OrderCollection.AddCollectionChanged(OnOrderCollectionChanged);

            // Never assigned; it only gives the lambdas below a typed receiver so the SortIndex
            // property path can be named for the sort description.
            OrderWrapperViewModel dummyItem = null;
            // Reacts to OrderItems itself being reordered, which the drag-and-drop library does on
            // a drop; see OnMyOrderCollectionChanged.
            OrderItems.CollectionChanged += OnMyOrderCollectionChanged;
            OrderListCollectionView = new ListCollectionView(OrderItems);
            // Rows are shown by ascending SortIndex, so the displayed order comes from the model's
            // indices rather than from a wrapper's position in OrderItems.
            OrderListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.OrderDataViewModel.SortIndex), ListSortDirection.Ascending));
            // Live sorting is switched on only when the view supports it; then a changed SortIndex
            // moves its row immediately, otherwise the sort is reapplied only when the view
            // refreshes.
            if (OrderListCollectionView.CanChangeLiveSorting)
            {
                OrderListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.OrderDataViewModel.SortIndex));
                OrderListCollectionView.IsLiveSorting = true;
            }

            // Subscribes first and then replays the existing sizes as Add, which attaches
            // OnSingleShapeCollectionChanged to each size's single-shape list.
            ShapeCollectionViewModel.ShapeSizeCollection.AddCollectionChanged(OnShapeSizeCollectionChanged);
            OnShapeSizeCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ShapeCollectionViewModel.ShapeSizeCollection));
            // Keeps UseMcJacquardMode bindings current when the interprocess flag changes; Cleanup
            // unregisters the same handler.
            InterProcessData.RegisterNotifyUseMcJacquardMode(OnUseMcJacquardChanged);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Rebuilt on every read; OnSingleShapeCollectionChanged raises change notification for
        /// this and AnySingleShape whenever any size's single-shape list changes.
        /// </summary>
        public IEnumerable<ISingleShapeDataViewModel> AllSingleShapes => ShapeCollectionViewModel.GetAllSingleShapeViewModels();

        public bool AnySingleShape => AllSingleShapes.Any();

        /// <summary>
        /// Resolved from the dependency-injection factory on each access rather than kept in a
        /// field.
        /// </summary>
        public static IApplicationService ApplicationService => DependencyInjectionFactory.GetInstance<IApplicationService>();

        /// <summary>
        /// Reads and writes straight through to the pattern collection model; the setter acts only
        /// on a real change, and then also asks the parent view model to resynchronize visibility.
        /// </summary>
        public bool IsWorkingWithGroups
        {
            get => PatternCollectionViewModel.PatternCollection.IsWorkingWithGroups;
            set
            {
                if (IsWorkingWithGroups != value)
                {
                    PatternCollectionViewModel.PatternCollection.IsWorkingWithGroups = value;
                    OnAutoPropertyChanged();
                    ParentViewModel.SynchronizeVisibility();
                }
            }
        }

        /// <summary>
        /// Same write-through as IsWorkingWithGroups but without the parent sync; a value changed
        /// elsewhere reaches bindings through SynchronizeVisibility.
        /// </summary>
        public bool IsWorkingWithOrders
        {
            get => PatternCollectionViewModel.PatternCollection.IsWorkingWithOrders;
            set
            {
                if (IsWorkingWithOrders != value)
                {
                    PatternCollectionViewModel.PatternCollection.IsWorkingWithOrders = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public ListCollectionView OrderListCollectionView { get; }

        /// <summary>
        /// Holds one wrapper per order of the pattern collection's OrderCollection, kept in step by
        /// OnOrderCollectionChanged.
        /// </summary>
        public ObservableCollection<OrderWrapperViewModel> OrderItems { get; } = new ObservableCollection<OrderWrapperViewModel>();

        public PatternManagementViewModel ParentViewModel { get; }

        public IPatternCollectionViewModel PatternCollectionViewModel { get; }

        public IShapeCollectionViewModel ShapeCollectionViewModel { get; }

        public bool ShowSelection
        {
            get => showSelection;
            set
            {
                if (ShowSelection != value)
                {
                    showSelection = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Counts selected single-pattern wrappers across all orders and returns true as soon as a
        /// second one is found, without scanning the rest. Example: one selected pattern in order A
        /// and one in order B gives true; a single selected pattern gives false.
        /// </summary>
        public bool MultipleSinglePatternsSelected
        {
            get
            {
                int counter = 0;
                foreach (OrderWrapperViewModel orderItem in OrderItems)
                {
                    foreach (SinglePatternWrapperViewModel singlePatternItem in orderItem.SinglePatternManagementItems)
                    {
                        if (singlePatternItem.IsSelected)
                        {
                            ++counter;
                        }
                        if (counter > 1)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Mc-Jacquard mode applies when the interprocess flag is set (the Arline3Sectional
        /// exception is another product line's project kind).
        /// </summary>
        public bool UseMcJacquardMode =>
            InterProcessData.GetUseMcJacquardMode() && true /* ParentViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.Arline3Sectional - other product line: no such project kind here */;

        #endregion

        #region Methods

        /// <summary>
        /// Clears only the order-level selection; single-pattern wrappers keep their flags.
        /// </summary>
        internal void SetOrdersUnselected()
        {
            foreach (OrderWrapperViewModel orderWrapperViewModel in OrderItems)
            {
                orderWrapperViewModel.IsSelected = false;
            }
        }

        /// <summary>
        /// MultipleSinglePatternsSelected has no backing field and cannot notify on its own, so its
        /// change notification is raised here on request.
        /// </summary>
        public void UpdateMultipleSinglePatternsSelected()
        {
            OnPropertyChanged(() => MultipleSinglePatternsSelected);
        }

        #region ViewModelBase Members

        /// <summary>
        /// Cleans up each wrapper, then mirrors the constructor: replays the orders as a Remove
        /// event, detaches every subscription and then empties the list.
        /// </summary>
        public override void Cleanup()
        {
            // Wrappers are cleaned while OrderItems still holds them, because the Remove replay
            // below takes them out of the list.
            OrderItems.ForEach(item => { item.Cleanup(); });

            OnOrderCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, PatternCollectionViewModel.OrderCollection));
            PatternCollectionViewModel.OrderCollection.RemoveCollectionChanged(OnOrderCollectionChanged);

            // Empties the list even of wrappers the Remove replay did not match.
            OrderItems.Clear();

            // Unsubscribes from the outer collection before replaying the sizes as Remove, which
            // detaches OnSingleShapeCollectionChanged from each size's single-shape list.
            ShapeCollectionViewModel.ShapeSizeCollection.RemoveCollectionChanged(OnShapeSizeCollectionChanged);
            OnShapeSizeCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, ShapeCollectionViewModel.ShapeSizeCollection));
            InterProcessData.UnregisterNotifyUseMcJacquardMode(OnUseMcJacquardChanged);

            base.Cleanup();
        }

        /// <summary>
        /// Maps the key through HotkeyConfiguration for this view model; the three tree-item
        /// actions are handled here and any other action goes to the base class.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            HotkeyActions hotKeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);
            switch (hotKeyAction)
            {
                case HotkeyActions.RenameCursorTreeItem:

                    // Both lookups run before either is used, and only the first selected item of
                    // each kind counts.
                    OrderWrapperViewModel currentOrderViewModel = OrderItems.FirstOrDefault(itm => itm.IsSelected);
                    SinglePatternWrapperViewModel currentSinglePatternViewModel = GetAllSinglePatternItems().FirstOrDefault(itm => itm.IsSelected);

                    // A selected order wins over a selected single pattern; the order is
                    // deselected once its renaming starts. With nothing selected the key is
                    // reported as not handled.
                    if (currentOrderViewModel != null)
                    {
                        currentOrderViewModel.IsRenamingActive = true;
                        currentOrderViewModel.IsSelected = false;
                    }
                    else if (currentSinglePatternViewModel != null)
                    {
                        currentSinglePatternViewModel.SinglePatternDataViewModel.IsRenamingActive = true;
                    }

                    if (currentOrderViewModel == null && currentSinglePatternViewModel == null)
                    {
                        return false;
                    }

                    return true;

                case HotkeyActions.DeleteCursorTreeItem:

                    // With a selected order, removal goes through RemoveOrderCommand so its
                    // CanExecute rule (not renaming, IsYcViewOpen not set) still applies.
                    OrderWrapperViewModel currentOrderViewModelForDelete = OrderItems.FirstOrDefault(itm => itm.IsSelected);
                    if (currentOrderViewModelForDelete != null)
                    {
                        if (RemoveOrderCommand.CanExecute(currentOrderViewModelForDelete))
                        {
                            RemoveOrderCommand.Execute(currentOrderViewModelForDelete);

                            return true;
                        }
                    }
                    else
                    {
                        // Without a selected order, the number of selected single patterns picks
                        // the path: exactly one uses that pattern's own remove command, more than
                        // one uses RemoveMultipleSinglePatternCommand with its confirmation box,
                        // none removes nothing.
                        List<SinglePatternWrapperViewModel> singlePatternItems = GetAllSinglePatternItems()
                            .Where(itm => itm.IsSelected)
                            .ToList();

                        if (singlePatternItems.Any() && singlePatternItems.Count() == 1)
                        {
                            if (singlePatternItems.First().SinglePatternDataViewModel.RemoveSinglePatternCommand.CanExecute())
                            {
                                singlePatternItems.First().SinglePatternDataViewModel.RemoveSinglePatternCommand.Execute();
                                return true;
                            }
                        }
                        else if (singlePatternItems.Any() && singlePatternItems.Count() > 1)
                        {
                            RemoveMultipleSinglePatternCommand.Execute();
                        }
                    }

                    return false;

                case HotkeyActions.EscapeTreeItemSelection:

                    // Escape clears selection at both levels and always reports the key as
                    // handled.
                    OrderItems.ForEach(itm => itm.IsSelected = false);
                    GetAllSinglePatternItems().ForEach(itm => itm.IsSelected = false);

                    return true;
            }

            return base.HandleHotKey(e);
        }

        public override void OnActivated()
        {
            // ShowSelection follows the tool window's activation: true here, false in
            // OnDeactivated.
            ShowSelection = true;
        }

        public override void OnDeactivated()
        {
            ShowSelection = false;
        }

        #endregion

        /// <summary>
        /// Selects one item and clears the others according to the modifier keys. Example: with
        /// pattern P1 selected, a plain click on P2 leaves only P2 selected; a Ctrl-click on P2
        /// keeps P1 and P2 selected but still clears any selected order.
        /// </summary>
        public void SetIsSelected(ISelectable selectableItem)
        {
            List<ISelectable> itemsToUnselect = new();
            foreach (OrderWrapperViewModel orderItem in OrderItems)
            {
                itemsToUnselect.Add(orderItem);
                // Ctrl or Shift held keeps existing single-pattern selections so several patterns
                // can be selected; orders are cleared in every case.
                if ((Keyboard.Modifiers & ModifierKeys.Control) == 0 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0)
                {
                    foreach (SinglePatternWrapperViewModel singlePatternItem in orderItem.SinglePatternManagementItems)
                    {
                        itemsToUnselect.Add(singlePatternItem);
                    }
                }
            }

            foreach (ISelectable item in itemsToUnselect)
            {
                // The target itself is skipped so it is not set false just before being set true.
                if (item != selectableItem)
                {
                    item.IsSelected = false;
                }
            }
            selectableItem.IsSelected = true;
        }

        /// <summary>
        /// Clears IsSelected on every order and single-pattern wrapper, regardless of modifier
        /// keys.
        /// </summary>
        public void SetIsUnselected()
        {
            List<ISelectable> itemsToUnselect = new();
            foreach (OrderWrapperViewModel orderItem in OrderItems)
            {
                itemsToUnselect.Add(orderItem);
                foreach (SinglePatternWrapperViewModel singlePatternItem in orderItem.SinglePatternManagementItems)
                {
                    itemsToUnselect.Add(singlePatternItem);
                }
            }

            foreach (ISelectable item in itemsToUnselect)
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        /// Raises IsWorkingWithOrders again so bindings pick up a value changed in the model rather
        /// than through this property's setter.
        /// </summary>
        public void SynchronizeVisibility()
        {
            OnPropertyChanged(() => IsWorkingWithOrders);
        }

        /// <summary>
        /// Returns a flattened snapshot list; wrappers added or removed afterwards are not
        /// reflected in it.
        /// </summary>
        private IEnumerable<SinglePatternWrapperViewModel> GetAllSinglePatternItems()
        {
            List<SinglePatternWrapperViewModel> result = new();
            foreach (OrderWrapperViewModel orderItem in OrderItems)
            {
                result.AddRange(orderItem.SinglePatternManagementItems);
            }

            return result;
        }

        /// <summary>
        /// Called from the constructor before any wrapper exists.
        /// </summary>
        private void InitializeCommands()
        {
            InitializeSinglePatternCommands();
            InitializeTechnicCommands();
            InitializeMachineCommands();
            InitializeOrderCommands();
        }

        /// <summary>
        /// Reset sort indizes for all orders.
        /// </summary>
        private void OnMyOrderCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Acts only while the drag-and-drop library reports it is modifying the collection
            // during a drop, so ordinary adds and removes of wrappers leave SortIndex untouched.
            if (GongSolutions.Wpf.DragDrop.DragDrop.IsModifyCollectionWhileDrop)
            {
                // All index writes run inside one TransactionUnit with the SortOrders id, grouping
                // them as a single transaction.
                using (new TransactionUnit(TransactionId.SortOrders))
                {
                    // Indices are renumbered from the new list positions, starting at 1. Example:
                    // after a drop leaves the list as B, A, C, B gets 1, A gets 2 and C gets 3,
                    // and the sorted view shows that order.
                    ushort sortIndexForOrderWrapperViewModel = 1; // Start ordering from 1
                    foreach (OrderWrapperViewModel item in OrderItems)
                    {
                        item.OrderDataViewModel.SortIndex = sortIndexForOrderWrapperViewModel;
                        sortIndexForOrderWrapperViewModel++;
                    }
                }
            }
        }

        private void OnOrderCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled; Replace, Move and Reset events change nothing here.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        // A new wrapper is created for each added order; items that are not
                        // IOrderDataViewModel are skipped.
                        foreach (IOrderDataViewModel newItem in e.NewItems.OfType<IOrderDataViewModel>())
                        {
                            OrderItems.Add(new OrderWrapperViewModel(this, newItem));
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (IOrderDataViewModel oldItem in e.OldItems.OfType<IOrderDataViewModel>())
                        {
                            // Wrappers are matched by reference to the order view model, and an
                            // order with no wrapper is ignored; the removed wrapper's Cleanup is
                            // not called here.
                            OrderWrapperViewModel itemForRemove = OrderItems.FirstOrDefault(itm => itm.OrderDataViewModel == oldItem);
                            if (itemForRemove != null)
                            {
                                OrderItems.Remove(itemForRemove);
                            }
                        }
                    }
                    break;
            }
        }

        private void OnShapeSizeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled, mirroring OnOrderCollectionChanged.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (IShapeSizeDataViewModel item in e.NewItems.OfType<IShapeSizeDataViewModel>())
                        {
                            // Each size's single-shape list is watched so AllSingleShapes and
                            // AnySingleShape are re-raised when shapes come or go.
                            item.SingleShapeCollection.AddCollectionChanged(OnSingleShapeCollectionChanged);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (IShapeSizeDataViewModel item in e.OldItems.OfType<IShapeSizeDataViewModel>())
                        {
                            item.SingleShapeCollection.RemoveCollectionChanged(OnSingleShapeCollectionChanged);
                        }
                    }
                    break;
            }
        }

        private void OnSingleShapeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Notification only; AllSingleShapes is rebuilt from the shape collection on the next
            // read.
            OnPropertyChanged(() => AllSingleShapes);
            OnPropertyChanged(() => AnySingleShape);
        }

        private void OnUseMcJacquardChanged(InterProcessDataKey key)
        {
            // The key argument is not inspected; any notification re-raises UseMcJacquardMode.
            OnPropertyChanged(() => UseMcJacquardMode);
        }

        #region DragDropHandler

        /// <summary>
        /// Library default handler that does the actual drag work; this class forwards to it and
        /// adds the IsYcViewOpen check.
        /// </summary>
        private readonly IDragSource defaultDragHandler = new DefaultDragHandler();

        /// <summary>
        /// Starts the drag.
        /// </summary>
        /// <param name="dragInfo">The drag info.</param>
        public void StartDrag(IDragInfo dragInfo)
        {
            this.defaultDragHandler.StartDrag(dragInfo);
        }

        /// <summary>
        /// Determines whether this instance [can start drag] the specified data object.
        /// </summary>
        /// <param name="dragInfo">The drag info.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can start drag] the specified drag info; otherwise, <c>false</c>.
        /// </returns>
        public bool CanStartDrag(IDragInfo dragInfo)
        {
            // No drag may start while any order has IsYcViewOpen set; only otherwise is the
            // default handler asked.
            if (OrderItems.Any(itm => itm.OrderDataViewModel.IsYcViewOpen))
            {
                return false;
            }

            return this.defaultDragHandler.CanStartDrag(dragInfo);
        }

        /// <summary>
        /// Times to move the data object.
        /// </summary>
        /// <param name="dropInfo">The drop info.</param>
        public void Dropped(IDropInfo dropInfo)
        {
            this.defaultDragHandler.Dropped(dropInfo);
        }

        /// <summary>
        /// Called when a drag is cancelled. Performs cleanup of any internal state.
        /// </summary>
        public void DragCancelled()
        {
            this.defaultDragHandler.DragCancelled();
        }

        /// <summary>
        /// Tries the catch occurred exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public bool TryCatchOccurredException(Exception exception)
        {
            return this.defaultDragHandler.TryCatchOccurredException(exception);
        }

        #endregion

        #endregion

        #region Machine - Commands

        private void InitializeMachineCommands()
        {
        }

        #endregion

        #region Order - Commands

        public ActionRibbonCommand CollapseAllOrdersCommand { get; private set; }

        public ActionRibbonCommand CreateOrderCommand { get; private set; }

        public ActionRibbonCommand<OrderWrapperViewModel> CreateSequenceCommand { get; private set; }

        public ActionRibbonCommand<OrderWrapperViewModel> DuplicateOrderCommand { get; private set; }

        public ActionRibbonCommand ExpandAllOrdersCommand { get; private set; }

        public ActionRibbonCommand<OrderWrapperViewModel> OpenOrderPropertiesCommand { get; private set; }

        public ActionRibbonCommand<OrderWrapperViewModel> RemoveOrderCommand { get; private set; }

        public ActionRibbonCommand<OrderWrapperViewModel> RenameOrderCommand { get; private set; }

        private void InitializeOrderCommands()
        {
            // Label and image values are translation and resource keys. The delete and rename
            // hotkeys come from the same configuration entries that HandleHotKey maps for this
            // view model type.
            CreateOrderCommand = new ActionRibbonCommand(OnCreateOrderCommandExecute) { LabelTranslationKey = "RegionManagementDialog_CreateOrder", ImageSourceSmallKey = "NewOrder16" };
            DuplicateOrderCommand = new ActionRibbonCommand<OrderWrapperViewModel>(OnDuplicateOrderCommandExecute /* executeWithNullParameter: true - runs with a null parameter anyway (no can-execute check) */) { LabelTranslationKey = "RegionManagementDialog_DuplicateOrder" };
            RemoveOrderCommand = new ActionRibbonCommand<OrderWrapperViewModel>(OnRemoveOrderCommandExecute, OnRemoveOrderCommandCanExecute, true)
            {
                LabelTranslationKey = "DeleteOrderCommand",
                ImageSourceSmallKey = "Delete16",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DeleteCursorTreeItem, typeof(IHotkeyConfigurationOrderManagementViewModel))
            };
            RenameOrderCommand = new ActionRibbonCommand<OrderWrapperViewModel>(OnRenameOrderCommandExecute) { LabelTranslationKey = "RenameOrderToolwinMenuItem", HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.RenameCursorTreeItem, typeof(IHotkeyConfigurationOrderManagementViewModel)) };
            OpenOrderPropertiesCommand = new ActionRibbonCommand<OrderWrapperViewModel>(OnOpenOrderPropertiesCommandExecute) { LabelTranslationKey = "ContextMenu_Properties" };
            CollapseAllOrdersCommand = new ActionRibbonCommand(OnCollapseAllOrdersCommandExecute) { LabelTranslationKey = "SinglePatternManagement_ContextMenu_CollapseAllOrders" };
            ExpandAllOrdersCommand = new ActionRibbonCommand(OnExpandAllOrdersCommandExecute) { LabelTranslationKey = "SinglePatternManagement_ContextMenu_ExpandAllOrders" };
            // CreateSequenceCommand is enabled only when OnCreateSequenceCommandCanExecute finds a
            // Sintral file for every single pattern of the order.
            CreateSequenceCommand = new ActionRibbonCommand<OrderWrapperViewModel>(OnCreateSequenceCommandExecute, OnCreateSequenceCommandCanExecute) { LabelTranslationKey = "CreateSintralSequenceTitle", ImageSourceSmallKey = "SequenceEditor16" };
        }

        private void OnCollapseAllOrdersCommandExecute()
        {
            OrderItems.ForEach(itm => { itm.IsExpanded = false; });
        }

        private void OnCreateOrderCommandExecute()
        {
            ApplicationService.OrderService.CreateNewOrder(PatternCollectionViewModel);
            ParentViewModel.SynchronizeVisibility();

            // After the service call, selects the wrapper whose order Key sorts highest among all
            // current wrappers.
            OrderItems.OrderBy(x => x.OrderDataViewModel.Key).Last().IsSelected = true;
        }

        private bool OnCreateSequenceCommandCanExecute(OrderWrapperViewModel orderWrapperViewModel)
        {
            // Starts true and turns false for any single pattern without a Sintral file, so an
            // order with no single patterns yields true; the loop continues after the first false.
            bool result = true;
            foreach (ISinglePatternData singlePatternData in orderWrapperViewModel.OrderDataViewModel.OrderData.OrderedSinglePatterns)
            {
                if (!singlePatternData.KnitProgram.IsSintralFileExist)
                {
                    result = false;
                }
            }

            return result;
        }

        private void OnCreateSequenceCommandExecute(OrderWrapperViewModel orderWrapperViewModel)
        {
            // Resolves the application service directly, the same lookup the ApplicationService
            // property performs, and hands the order to ExtractOrder.
            DependencyInjectionFactory.GetInstance<IApplicationService>().OrderService.ExtractOrder(orderWrapperViewModel.OrderDataViewModel);
        }

        private void OnDuplicateOrderCommandExecute(OrderWrapperViewModel orderWrapperViewModel)
        {
            // A null parameter does nothing.
            if (orderWrapperViewModel != null)
            {
                // compute unique name
                List<string> nameList = orderWrapperViewModel.OrderDataViewModel.OrderData.PatternCollection.Orders.Select(itm => itm.Name).ToList();
                // The proposal is checked against every order name in the same pattern collection.
                // Example: duplicating "Main" while "Main 1" exists proposes "Main 2".
                string uniqueName = CreateUniqueName(orderWrapperViewModel.OrderDataViewModel.Name, nameList);

                // show dialog to allow order name change
                IChangeNameBeforeCreationDialog nameForCreatingInputDialog = DependencyInjectionFactory.GetInstance<IChangeNameBeforeCreationDialog>();
                nameForCreatingInputDialog.DialogHeader = Translation["RegionManagementDialog_DuplicateOrder"].ToString();
                nameForCreatingInputDialog.NameForCreation = uniqueName;
                // AlreadyUsedNames receives the same list the proposal was checked against.
                nameForCreatingInputDialog.AlreadyUsedNames = nameList;
                nameForCreatingInputDialog.Topmost = true;
                nameForCreatingInputDialog.DoModal();

                // Nothing is duplicated unless the dialog closes with Ok; the order is copied
                // first and the chosen name assigned to the copy afterwards.
                if (nameForCreatingInputDialog.ExitState == DialogExitState.Ok)
                {
                    IOrderData newOrderData = ApplicationService.OrderService.DuplicateOrder(orderWrapperViewModel.OrderDataViewModel);
                    newOrderData.Name = nameForCreatingInputDialog.NameForCreation;

                    // Change name of single patterns that are copied from an existing order
                    foreach (ISinglePatternData singlePattern in newOrderData.SinglePatterns)
                    {
                        // Each copied single pattern is renamed to the text returned for its
                        // current name plus "_1"; example: a text of "Front" becomes "Front_1".
                        // Unlike the order name, this name is not checked against existing names.
                        string singlePatternLanguageFreeName = TranslationManager.GetTextByGID(singlePattern.Name);
                        singlePattern.Name = singlePatternLanguageFreeName + "_1";
                    }

                    ParentViewModel.SynchronizeVisibility();
                }
            }
        }

        private void OnExpandAllOrdersCommandExecute()
        {
            OrderItems.ForEach(itm => { itm.IsExpanded = true; });
        }

        private void OnOpenOrderPropertiesCommandExecute(OrderWrapperViewModel orderWrapperViewModel)
        {
            // A null parameter is ignored; the dialog receives the order's data view model.
            if (orderWrapperViewModel != null)
            {
                ApplicationService.DialogContainerService.OrderPropertiesDialogService.OpenDialog(orderWrapperViewModel.OrderDataViewModel);
            }
        }

        private bool OnRemoveOrderCommandCanExecute(OrderWrapperViewModel orderWrapperViewModel)
        {
            // Blocks removal for a null parameter, while the order is being renamed, or while its
            // IsYcViewOpen is set; HandleHotKey checks this before deleting by key.
            return orderWrapperViewModel != null && !orderWrapperViewModel.IsRenamingActive && !orderWrapperViewModel.OrderDataViewModel.IsYcViewOpen;
        }

        private void OnRemoveOrderCommandExecute(OrderWrapperViewModel orderWrapperViewModel)
        {
            if (orderWrapperViewModel == null)
            {
                return;
            }

            // OrderItems is not edited here; the wrapper leaves the list only when the order
            // collection raises a Remove event.
            ApplicationService.OrderService.RemoveOrder(orderWrapperViewModel.OrderDataViewModel);
            ParentViewModel.SynchronizeVisibility();
        }

        private void OnRenameOrderCommandExecute(OrderWrapperViewModel orderWrapperViewModel)
        {
            if (orderWrapperViewModel != null)
            {
                // Only switches on inline renaming on the wrapper; a null parameter is ignored.
                orderWrapperViewModel.IsRenamingActive = true;
            }
        }

        #endregion

        #region SinglePattern - Commands

        public ActionRibbonCommand<OrderWrapperViewModel> CreateNewSinglePatternCommand { get; private set; }
        public ActionRibbonCommand<OrderWrapperViewModel> CreateNewSingleKwPatternCommand { get; private set; }

        public ActionRibbonCommand<SinglePatternWrapperViewModel> RenameSinglePatternCommand { get; private set; }

        public ActionRibbonCommand RemoveMultipleSinglePatternCommand { get; private set; }

        public ActionRibbonCommand ImportSinglePatternCommand { get; private set; }

        /// <summary>
        /// Always appends a number, starting at 1, even when originalName itself is unused, and
        /// stops at the first free suffix. Example: "Order" with "Order 1" and "Order 2" taken
        /// returns "Order 3".
        /// </summary>
        private static string CreateUniqueName(string originalName, List<string> nameList)
        {
            int counter = 0;
            string newName;

            do
            {
                counter++;
                newName = originalName + " " + counter;
            }
            while (nameList.Contains(newName));

            return newName;
        }

        private void InitializeSinglePatternCommands()
        {
            // Both create commands share OnCreateNewSinglePatternCommandCanExecute as their enable
            // check.
            CreateNewSinglePatternCommand = new ActionRibbonCommand<OrderWrapperViewModel>(OnCreateNewSinglePatternCommandExecute, OnCreateNewSinglePatternCommandCanExecute)
            {
                LabelTranslationKey = "NewRmContextMenu",
                ImageSourceSmallKey = "NewPattern16"
            };
            CreateNewSingleKwPatternCommand = new ActionRibbonCommand<OrderWrapperViewModel>(OnCreateNewSingleKwPatternCommandExecute, OnCreateNewSinglePatternCommandCanExecute)
            {
                LabelTranslationKey = "NewSingleKwPatternDialog_Title", ImageSourceSmallKey = "NewPattern16"
            };

            RenameSinglePatternCommand = new ActionRibbonCommand<SinglePatternWrapperViewModel>(OnRenameSinglePatternCommandExecute)
            {
                LabelTranslationKey = "RenamePatternToolwinMenuItem", HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.RenameCursorTreeItem, typeof(IHotkeyConfigurationOrderManagementViewModel))
            };
            ImportSinglePatternCommand = new ActionRibbonCommand(OnImportSinglePatternCommandExecute)
            {
                LabelTranslationKey = "ImportPattern",
                ScreenTipDescriptionTranslationKey = "ImportPatternTooltip",
                ScreenTipHeaderTranslationKey = "ImportPatternTooltipHeader",
                ImageSourceSmallKey = "ImportSpfM1_V216",
                ImageSourceLargeKey = "ImportSpfM1_V216"
            };
            // The delete hotkey for this command is looked up under
            // IHotkeyConfigurationShapeListViewModel, not under the order-management interface
            // used by the other commands.
            RemoveMultipleSinglePatternCommand = new ActionRibbonCommand(OnRemoveMultipleSinglePatternCommandExecute)
            {
                ImageSourceSmallKey = "Delete16",
                LabelTranslationKey = "SinglePatternControl_DeleteSinglePatterns",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DeleteCursorTreeItem, typeof(IHotkeyConfigurationShapeListViewModel))
            };
        }

        private void OnImportSinglePatternCommandExecute()
        {
            // Imports into the whole project through the order service, passing false as the
            // second argument.
            ApplicationService.OrderService.ImportPatterns(PatternCollectionViewModel.PatternProjectDataViewModel, false);
        }

        private bool OnCreateNewSinglePatternCommandCanExecute(OrderWrapperViewModel parentOrderWrapperViewModel)
        {
            // Disabled while the target order's IsYcViewOpen is set; shared by the standard and Kw
            // create commands.
            return !parentOrderWrapperViewModel.OrderDataViewModel.IsYcViewOpen;
        }

        private void OnCreateNewSinglePatternCommandExecute(OrderWrapperViewModel parentOrderWrapperViewModel)
        {
            // Initializes the dialog for the target order, shows it modally over the main window
            // and calls Cleanup once it returns, whatever the exit state.
            INewSinglePatternDialog dialog = DependencyInjectionFactory.GetInstance<INewSinglePatternDialog>();
            dialog.Init(parentOrderWrapperViewModel.OrderDataViewModel, Key16.Empty);
            dialog.DoModal(Application.Current.MainWindow, false);
            dialog.Cleanup();
        }

        private void OnCreateNewSingleKwPatternCommandExecute(OrderWrapperViewModel parentOrderWrapperViewModel)
        { 
            
            // Same sequence as OnCreateNewSinglePatternCommandExecute, using the Kw dialog type.
            INewSingleKwPatternDialog dialog = DependencyInjectionFactory.GetInstance<INewSingleKwPatternDialog>();
            dialog.Init(parentOrderWrapperViewModel.OrderDataViewModel, Key16.Empty);
            dialog.DoModal(Application.Current.MainWindow, false);
            dialog.Cleanup();
        }

        private void OnRenameSinglePatternCommandExecute(SinglePatternWrapperViewModel singlePatternWrapperViewModel)
        {
            // Starts inline renaming on the pattern's data view model; a null parameter is
            // ignored.
            if (singlePatternWrapperViewModel != null)
            {
                singlePatternWrapperViewModel.SinglePatternDataViewModel.IsRenamingActive = true;
            }
        }

        private void OnRemoveMultipleSinglePatternCommandExecute()
        {
            // Collects every selected single pattern across all orders, lists their display names
            // in a confirmation box and removes them only on Yes.
            List<SinglePatternWrapperViewModel> itemsForRemove = new List<SinglePatternWrapperViewModel>();
            foreach (OrderWrapperViewModel orderItem in OrderItems)
            {
                foreach (SinglePatternWrapperViewModel singlePatternItem in orderItem.SinglePatternManagementItems)
                {
                    if (singlePatternItem.IsSelected)
                    {
                        itemsForRemove.Add(singlePatternItem);
                    }
                }
            }

            StringBuilder messageText = new StringBuilder();
            messageText.AppendLine(Translation["SinglePatterns_Remove_MessageText"].ToString());
            messageText.AppendLine(Translation["SinglePattern_Remove_ActionCannotBeUndone"].ToString());

            // Each name gets its own "- " line; the last one is appended without a line break so
            // the text does not end in an empty line. Example: patterns A and B give "- A", a line
            // break, then "- B".
            for (int i = 0; i < itemsForRemove.Count; i++)
            {
                if (itemsForRemove.Count == i + 1)
                {
                    messageText.Append("- " + itemsForRemove[i].SinglePatternDataViewModel.DisplayName);
                }
                else
                {
                    messageText.AppendLine("- " + itemsForRemove[i].SinglePatternDataViewModel.DisplayName);
                }
            }

            string singlePattenCaption = Translation["SinglePatternControl_DeleteSinglePatterns"].ToString();

            // With nothing selected the box still appears, listing no names, and Yes then removes
            // nothing.
            if (PhxMessageBox.Show(messageText.ToString(), singlePattenCaption, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
            {
                foreach (SinglePatternWrapperViewModel singlePattern in itemsForRemove)
                {
                    ApplicationService.SinglePatternService.RemoveSinglePattern(singlePattern.SinglePatternDataViewModel, false);
                    // After each removal, an order left with no single patterns is removed from
                    // the pattern collection directly, so the confirmed deletion leaves no empty
                    // order behind.
                    if (!singlePattern.SinglePatternDataViewModel.OrderDataViewModel.SinglePatternCollection.Any())
                    {
                        PatternCollectionViewModel.PatternCollection.RemoveOrder(singlePattern.SinglePatternDataViewModel.OrderDataViewModel.OrderData);
                    }
                }

                // Runs once after all removals, in line with the warning line in the message that
                // the action cannot be undone.
                DependencyInjectionFactory.GetInstance<ITransactionManager>().Reset();
            }
        }

        #endregion

        #region Technic - Commands

        /// <summary>
        /// A plain ActionCommand rather than a ribbon command, created without a can-execute check.
        /// </summary>
        public ActionCommand<SinglePatternWrapperViewModel> OpenQuickSinglePatternActionPopupCommand { get; private set; }

        private void InitializeTechnicCommands()
        {
            OpenQuickSinglePatternActionPopupCommand = new ActionCommand<SinglePatternWrapperViewModel>(OnOpenQuickSinglePatternActionPopupCommandExecute);
        }
        private void OnOpenQuickSinglePatternActionPopupCommandExecute(SinglePatternWrapperViewModel obj)
        {
            // Opens the quick-action dialog for the wrapper's single-pattern data view model.
            ApplicationService.DialogContainerService.QuickSinglePatternActionDialogService.OpenDialog(obj.SinglePatternDataViewModel);
        }
        #endregion
    }
}
