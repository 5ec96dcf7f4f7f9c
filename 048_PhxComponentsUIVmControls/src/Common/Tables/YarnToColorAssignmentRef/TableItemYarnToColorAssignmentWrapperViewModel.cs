/*
 * Wraps one yarn-to-color assignment item as a grid row and adds row grouping. Rows that share a
 * MainIndex form a group of one main row (IsSubItem false) and its sub-rows. The wrapper reads its
 * siblings through ParentViewModel.InternalItems: to derive HasShowAbleSubItems and CanEdit, and
 * to show or hide a group's sub-rows when IsShownSubItems changes. The parent calls UpdateCanEdit
 * whenever membership may have changed, because those derived values raise no change notice of
 * their own.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.Base.Pattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnToColorAssignmentRef;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.Data.PatternData.Pattern;

#endregion


namespace Phx.Components.UI.VmControls.Common.Tables.YarnToColorAssignmentRef
{
	public class TableItemYarnToColorAssignmentWrapperViewModel :
		TableItemBaseWrapperViewModel<ITableItemRefYarnToColorAssignment, ITableItemYarnToColorAssignmentViewModel>
	{
		#region Constructors and Finalizers

		/// <summary>
		/// Both start as true, so new groups are expanded and every row starts visible.
		/// </summary>
		private bool isShownSubItems = true;
		private bool isVisible = true;

		/// <summary>
		/// The base constructor is passed true as its second argument; ParentViewModel must be set
		/// before any property that scans siblings is read.
		/// </summary>
		public TableItemYarnToColorAssignmentWrapperViewModel(TableYarnToColorAssignmentControlViewModel parentViewModel,
			ITableItemYarnToColorAssignmentViewModel itemViewModel)
			: base(itemViewModel, true)
		{
			ParentViewModel = parentViewModel;
		}

		#endregion


		#region Public Properties

		/// <summary>
		/// Example: a main row with sub-rows gives false, a sub-row gives true, and a main row
		/// without sub-rows gives true.
		/// </summary>
		public bool CanEdit => !HasShowAbleSubItems || ItemViewModel.IsSubItem;

		public override DataColor ItemColor { get; set; }

		public TableYarnToColorAssignmentControlViewModel ParentViewModel { get; private set; }

		public override ushort SortIndex { get; set; }

		/// <summary>
		/// On a real change, sets IsVisible on every sub-row with the same MainIndex. A sub-row's
		/// own flag never reaches this loop, because only rows that are sub-items are matched.
		/// </summary>
		public bool IsShownSubItems
		{
			get { return isShownSubItems; }
			set
			{
				if (isShownSubItems != value)
				{
					isShownSubItems = value;

					foreach (var subItem in ParentViewModel.InternalItems.Where(itm => itm.ItemViewModel.MainIndex == ItemViewModel.MainIndex && itm.ItemViewModel.IsSubItem))
					{
						subItem.IsVisible = IsShownSubItems;
					}

					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsVisible
		{
			get { return isVisible; }
			set
			{
				if (IsVisible != value)
				{
					isVisible = value;
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Scans all parent rows on each read. It is true only for a main row that has at least one
		/// sub-row with its MainIndex.
		/// </summary>
		public bool HasShowAbleSubItems => !ItemViewModel.IsSubItem && ParentViewModel.InternalItems.Any(itm => itm.ItemViewModel.IsSubItem && itm.ItemViewModel.MainIndex == ItemViewModel.MainIndex);

		public bool IsMainItem => !ItemViewModel.IsSubItem;

		#endregion

		#region Methods

		public void SetParent(TableYarnToColorAssignmentControlViewModel tableYarnToColorAssignmentControlViewModel)
		{
			ParentViewModel = tableYarnToColorAssignmentControlViewModel;
		}

		internal override void InitItemViewModel()
		{
		}

		protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefYarnToColorAssignment, ITableItemYarnToColorAssignmentViewModel>> GetInternalItems()
		{
			return ParentViewModel.InternalItems;
		}
		/// <summary>
		/// Raises change notices for the two derived properties so bindings read them again after
		/// rows are added or removed.
		/// </summary>
		internal void UpdateCanEdit()
		{
			OnPropertyChanged(() => CanEdit);
			OnPropertyChanged(() => HasShowAbleSubItems);
		}

		protected override int GetMaxSortIndex()
		{
			return ParentViewModel.GetMaxSortIndex();
		}
		#endregion
	}
}
