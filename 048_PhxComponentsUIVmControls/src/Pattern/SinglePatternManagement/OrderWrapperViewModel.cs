/*
 * Presents one order as a selectable, expandable node whose children are
 * SinglePatternWrapperViewModel items kept in step with the order's pattern collection. Normally
 * changes flow from the model, with OnSinglePatternCollectionChanged adding or removing wrappers
 * as the order's SinglePatternCollection changes. While DragDrop.IsModifyCollectionWhileDrop is
 * set, the flow reverses: OnMySinglePatternCollectionChanged sees wrappers dropped into
 * SinglePatternManagementItems and asks IOrderManagement to move their patterns into this order.
 * Both paths end in SetAllSortIndex, which renumbers SortIndexInOrder, and SinglePatternView shows
 * the wrappers sorted by that index. Cleanup detaches the constructor's subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using GongSolutions.Wpf.DragDrop;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.VmControls.Pattern.SinglePatternManagement {
	public class OrderWrapperViewModel : BindingBase, ICleanup, ISelectable {
        #region Fields

        private bool isRenamingActive = false;
		private bool isSelected;
		private bool isExpanded = true;
		#endregion

		#region Constructor

		/// <inheritdoc />
		public OrderWrapperViewModel(SinglePatternManagementViewModel parentViewModel, IOrderDataViewModel orderDataViewModel) {
			this.ParentViewModel = parentViewModel;
			this.OrderDataViewModel = orderDataViewModel;
			// The model-level event is only acted on for the Moved change type; see
			// OnSinglePatternDataCollectionChanged.
			this.OrderDataViewModel.OrderData.SinglePatternsCollectionChanged += this.OnSinglePatternDataCollectionChanged;
			this.OrderDataViewModel.SinglePatternCollection.AddCollectionChanged(this.OnSinglePatternCollectionChanged);
			// Replays the patterns already in the order as one Add event, so a wrapper exists for
			// each before the view is built. This runs before the own CollectionChanged
			// subscription, so these initial adds never reach OnMySinglePatternCollectionChanged.
			// If a drop is in progress at that moment, the handler returns early and no wrappers
			// are created.
			this.OnSinglePatternCollectionChanged(this.OrderDataViewModel, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, this.OrderDataViewModel.SinglePatternCollection));

            // The view wraps the same collection instance, so later additions and removals appear
            // in it directly.
            var view = new System.Windows.Data.ListCollectionView(this.SinglePatternManagementItems);
			this.SinglePatternView = view;
			this.SinglePatternManagementItems.CollectionChanged += this.OnMySinglePatternCollectionChanged;
#pragma warning  disable CA1416, CS0219
            SinglePatternWrapperViewModel dummyItem = null;
			// The null dummyItem only gives Property.NameOf a typed expression to take the
			// property name from.
			view.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.SinglePatternDataViewModel.SortIndexInOrder), ListSortDirection.Ascending));
			// With live sorting, a change of SortIndexInOrder on an item re-sorts the view, so the
			// renumbering in SetAllSortIndex reorders the display without a Refresh.
			if(view.CanChangeLiveSorting) {
				view.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.SinglePatternDataViewModel.SortIndexInOrder));
				view.IsLiveSorting = true;
			}
		}
		#endregion

		#region Properties

		public bool IsRenamingActive
		{
			get { return this.isRenamingActive; }
			set
			{
				if (this.IsRenamingActive != value)
				{
					this.isRenamingActive = value;
					// Raises notification for every property, not just this one, so all bindings
					// on the wrapper re-read.
					this.OnAllPropertiesChanged();
				}
			}
		}
        
        public bool IsSelected {
			get {
				return this.isSelected;
			}
			// Selecting informs the parent, turns on its selection display and switches off group
			// selection on the grandparent. Deselecting only raises the notification and leaves
			// the parent's state unchanged.
			set {
				if (this.IsSelected != value) {
					this.isSelected = value;
					if (this.isSelected) {
						this.ParentViewModel.SetIsSelected(this);
						this.ParentViewModel.ShowSelection = true;
						this.ParentViewModel.ParentViewModel.DeactivateGroupSelection();
					}
					this.OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets the visibility of the expander.
		/// It will be Visible if SinglePattern are in the Order, otherwise it will be Hidden
		/// </summary>
		public System.Windows.Visibility IsExpanderVisible {
			// Hidden rather than Collapsed keeps the expander's layout space. There is no backing
			// field, so the handlers raise this property's notification after they change the
			// collection.
			get {
				if (this.SinglePatternManagementItems.Any())
					return System.Windows.Visibility.Visible;

				return System.Windows.Visibility.Hidden;
			}
		}

		/// <summary>
		/// Gets the OrderData model.
		/// </summary>
		[JetBrains.Annotations.NotNull]
		public IOrderDataViewModel OrderDataViewModel { get; }

        /// <summary>
        /// Gets the parent ViewModel.
        /// </summary>
        public SinglePatternManagementViewModel ParentViewModel { get; }

		/// <summary>
		/// Gets the collection of pattern wrapper view models.
		/// </summary>
		public ObservableCollection<SinglePatternWrapperViewModel> SinglePatternManagementItems { get; } = new ObservableCollection<SinglePatternWrapperViewModel>();

		/// <summary>
		///    Gets the <see cref="System.Windows.Data.ListCollectionView" />.
		/// </summary>
		public System.Windows.Data.ListCollectionView SinglePatternView { get; }
		public bool IsExpanded {
			get {
				return this.isExpanded;
			}
			set {
				if(this.IsExpanded != value) {
					this.isExpanded = value;
					this.OnAutoPropertyChanged();
				}
			}
		}

        #endregion

        #region Member functions

        #region Public functions

        /// <inheritdoc />
        public void Cleanup() {
            this.OrderDataViewModel.OrderData.SinglePatternsCollectionChanged -= this.OnSinglePatternDataCollectionChanged;
            this.OrderDataViewModel.SinglePatternCollection.RemoveCollectionChanged(this.OnSinglePatternCollectionChanged);
			// Replays the current patterns as a Remove, dropping each matching wrapper. If a drop
			// is in progress, the handler returns early and the wrappers stay.
			this.OnSinglePatternCollectionChanged(this.OrderDataViewModel, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, this.OrderDataViewModel.SinglePatternCollection));
			this.SinglePatternManagementItems.CollectionChanged -= this.OnMySinglePatternCollectionChanged;
		}

        #endregion

        #region Private functions

		/// <summary>
		/// Resolves the moved pattern's view model and then searches every order of the parent, not
		/// only this one, since the wrapper may belong to any order. The first match gets
		/// UpdateParentOrder. If no view model or no wrapper is found, nothing happens.
		/// </summary>
		private void OnSinglePatternDataCollectionChanged(object sender, System.EventArgs<SinglePatternsChangeType, ISinglePatternData> e) {
			switch (e.FirstArgument) {
				case SinglePatternsChangeType.Moved:
					var movedItem = this.ParentViewModel.PatternCollectionViewModel.GetSinglePatternViewModel(e.SecondArgument);

					if (movedItem != null)
					{
						SinglePatternWrapperViewModel itemToMove = null;

						foreach (var oItem in this.ParentViewModel.OrderItems)
						{
							itemToMove = oItem.SinglePatternManagementItems.FirstOrDefault(itm => itm.SinglePatternDataViewModel == movedItem);

							if (itemToMove != null)
								break;
						}

						itemToMove?.UpdateParentOrder();
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Acts only during a drop, when the drag-drop handler inserts wrappers here itself. An
		/// added wrapper whose ParentViewModel is another order means a cross-order drag, so the
		/// business layer moves the pattern into this order's data. Wrappers from this order need
		/// only the renumbering that follows every action.
		/// </summary>
		private void OnMySinglePatternCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			if (!DragDrop.IsModifyCollectionWhileDrop)
				return;

			switch (e.Action) {
				case NotifyCollectionChangedAction.Add:
					if (e.NewItems != null) {
						foreach (var item in e.NewItems.OfType<SinglePatternWrapperViewModel>()) {
							if(item.ParentViewModel != this) {
								DependencyInjectionFactory.GetInstance<IOrderManagement>().MovePatternBetweenOrders(item.SinglePatternDataViewModel.SinglePattern, this.OrderDataViewModel.OrderData);
								this.OnPropertyChanged(() => this.IsExpanderVisible);
							}
						}
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					break;
				case NotifyCollectionChangedAction.Move:
					break;
				case NotifyCollectionChangedAction.Reset:
					break;
				default:
					break;
			}

			this.SetAllSortIndex();
		}

		/// <summary>
		/// Writes 1-based positions in list order. For example, wrappers A, B, C get 1, 2, 3. After
		/// C is dropped to the front, the list is C, A, B and those get 1, 2, 3.
		/// </summary>
		private void SetAllSortIndex() {
			ushort sortIndex = 1;
			foreach (var singlePatternVm in this.SinglePatternManagementItems) {
				singlePatternVm.SinglePatternDataViewModel.SortIndexInOrder = sortIndex;
				sortIndex++;
			}
		}

		/// <summary>
		/// Ignores model events during a drop, because the wrapper list is then driven from
		/// OnMySinglePatternCollectionChanged. Each added view model gets a new wrapper parented to
		/// this order. Removals look up the wrapper by view model reference and skip any not
		/// present. Move and Reset leave the wrappers as they are, and the sort indices are
		/// renumbered afterwards in all cases.
		/// </summary>
		private void OnSinglePatternCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			if (DragDrop.IsModifyCollectionWhileDrop)
				return;

			switch (e.Action) {
				case NotifyCollectionChangedAction.Add:
					if (e.NewItems != null) {
						foreach (var itm in e.NewItems.OfType<ISinglePatternDataViewModel>()) {
							this.SinglePatternManagementItems.Add(new SinglePatternWrapperViewModel(this, itm));
							this.OnPropertyChanged(() => this.IsExpanderVisible);
						}
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					if (e.OldItems != null) {
						foreach (var oldItem in e.OldItems.OfType<ISinglePatternDataViewModel>()) {
							var itm = this.SinglePatternManagementItems.FirstOrDefault(i => i.SinglePatternDataViewModel == oldItem);
							if(itm != null) {
								this.SinglePatternManagementItems.Remove(itm);
								this.OnPropertyChanged(() => this.IsExpanderVisible);
							}
						}
					}
					break;
				case NotifyCollectionChangedAction.Move:
					break;
				case NotifyCollectionChangedAction.Reset:
					break;
				default:
					break;
			}
			this.SetAllSortIndex();
		}

        #endregion

        #endregion
    }
}
