/*
 * Drives the yarn-to-color assignment grid. Each table item becomes a
 * TableItemYarnToColorAssignmentWrapperViewModel row in InternalItems, shown through
 * ListCollectionView. Rows are grouped by MainIndex into a main row with sub-rows: removing an
 * item or a coupling item removes every row that shares its MainIndex, and adding items refreshes
 * each row's CanEdit, because sub-row membership decides editability. The constructor seeds the
 * rows before building the columns, and several column settings are fixed at that point from the
 * project type, the design significance and InterProcessData flags. WT usage refresh runs only for
 * items marked IsUsed.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Data;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Pattern.StripePatternProject;
using Phx.Components.Data.PatternData.Pattern.ThermalPatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Fabric;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.Thermal;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnToColorAssignmentRef;
using Phx.Components.ViewModelFactory.Significance.JoinedPieceCutting;
using Phx.Components.ViewModelFactory.Significance.Stripes;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;

#endregion


namespace Phx.Components.UI.VmControls.Common.Tables.YarnToColorAssignmentRef
{
	public class TableYarnToColorAssignmentControlViewModel
		: TableBaseControlViewModel<ITableRefYarnToColorAssignment, ITableItemRefYarnToColorAssignment,
			ITableItemYarnToColorAssignmentViewModel, TableItemYarnToColorAssignmentWrapperViewModel>
	{
		#region Constructors and Finalizers

		/// <summary>
		/// Order matters: the command, then the view over InternalItems, then seeding through the
		/// Add handler (which also refreshes CanEdit), and the columns last.
		/// </summary>
		public TableYarnToColorAssignmentControlViewModel(ITableYarnToColorAssignmentViewModel tableBaseViewModel)
			: base(tableBaseViewModel)
		{
			this.ShowHideRowCommand = new ActionCommand<TableItemYarnToColorAssignmentWrapperViewModel>(this.OnShowHideRowCommandExecute);
			ListCollectionView = new ListCollectionView(InternalItems);
			this.OnTableBaseItemsChanged(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, TableBaseViewModel.Items));

			CreateColumns();
		}

		#endregion


		#region Public Properties

		/// <summary>
		/// True when the project is one of the six Coloria project types listed; it is re-evaluated
		/// on each read.
		/// </summary>
		public bool IsUsedInColoriaProject =>
			PatternProjectDataViewModel.Project is ColoriaCarpetProject
			|| PatternProjectDataViewModel.Project is ColoriaDesignProject
			|| PatternProjectDataViewModel.Project is ColoriaOrderProject
			|| PatternProjectDataViewModel.Project is ColoriaOrderImportProject
			|| PatternProjectDataViewModel.Project is ColoriaOrderImportTemplateProject
			|| PatternProjectDataViewModel.Project is ColoriaProductProject;
		/// <summary>
		/// True for joined piece cutting, stripe and thermal projects; it is re-evaluated on each
		/// read.
		/// </summary>
		public bool IsUsedInBarCalculationProject =>
			PatternProjectDataViewModel.Project is JoinedPieceCuttingProject
			|| PatternProjectDataViewModel.Project is StripeProject
			|| PatternProjectDataViewModel.Project is ThermalProject;

		/// <summary>
		/// Reading this getter has side effects: it calls UpdateWTUsage on every item marked IsUsed
		/// and returns true if there was at least one. With no rows, or no used rows, it returns
		/// false and updates nothing.
		/// </summary>
		public override bool UpdateItems
		{
			get
			{
				if (InternalItems == null)
				{
					return false;
				}
				bool updateItem = false;

				foreach (TableItemYarnToColorAssignmentWrapperViewModel tableItemYarnToColorAssignment in InternalItems)
				{
					if (tableItemYarnToColorAssignment.ItemViewModel.IsUsed)
					{
						tableItemYarnToColorAssignment.ItemViewModel.UpdateWTUsage();
						updateItem = true;
					}
				}
				return updateItem;
			}
		}

		public ListCollectionView ListCollectionView { get; private set; }

		public ActionCommand<TableItemYarnToColorAssignmentWrapperViewModel> ShowHideRowCommand { get; }

		#endregion


		#region Methods

		/// <summary>
		/// Highest YarnSortArrangement among the rows, or 0 when there are none. With ByLine
		/// sorting, rows whose YarnSortArrangement differs from their Page are skipped. Example:
		/// rows (arrangement 3, page 3) and (5, page 2) give 3 under ByLine and 5 otherwise.
		/// </summary>
		internal int GetMaxSortIndex()
		{
			int maxIndex = 0;

			foreach (var itm in InternalItems)
			{
				if (InterProcessData.SortArrangement == Common.BasicItemCoupling.BasicItemCouplingSortType.ByLine
					&& itm.ItemViewModel.YarnSortArrangement != itm.ItemViewModel.Page)
					continue;
				if (maxIndex < itm.ItemViewModel.YarnSortArrangement)
					maxIndex = itm.ItemViewModel.YarnSortArrangement;
			}

			return maxIndex;
		}

		internal sealed override void CreateColumns()
		{
			// Read-only key column; unlike the yarn table, it is not hidden by a flag.
			ColumnsSource.Add(
				new TextColumnPropertyWrapper(YarnToColorAssignmentColumns.Key)
				{
					Binding = Property.NameOf(() => DummyItem.ItemViewModel.Key),
					CellProperties = { CanUserEdit = false },
					ColumnProperties = { LocalizedName = "KEY" }
				});
			// The yarn picker cell stores YarnKey, and a YarnCellContentMaker built on this view
			// model renders the content.
			ColumnsSource.Add(new YarnCellColumnPropertyWrapper(YarnToColorAssignmentColumns.Yarn)
			{
				Binding = Property.NameOf(() => DummyItem.ItemViewModel.YarnKey),
				YarnCellContentMaker = new YarnCellContentMaker(this),
				ColumnProperties =
				{
					TranslationKey = "Table_YarnDefinition_ColumnHeaderYarn",
					TranslationToolTipKey = "Table_YarnDefinition_ColumnHeaderYarn_Tooltip",
				}
			});
			// This column and the next two show yarn data read-only; editing happens through the
			// Yarn column.
			ColumnsSource.Add(
				new TextColumnPropertyWrapper(YarnToColorAssignmentColumns.Yarn_Number)
				{
					Binding = Property.NameOf(() => DummyItem.ItemViewModel.Yarn_Number),
					CellProperties = { CanUserEdit = false },
					ColumnProperties =
					{
						TranslationKey = "Table_YarnUsage_ColumnHeaderYarn_Number",
						TranslationToolTipKey = "Table_YarnUsage_ColumnHeaderYarn_Number_Tooltip"
					}
				});
			ColumnsSource.Add(
				new TextColumnPropertyWrapper(YarnToColorAssignmentColumns.Yarn_Description)
				{
					Binding = Property.NameOf(() => DummyItem.ItemViewModel.Yarn_Description),
					CellProperties = { CanUserEdit = false },
					ColumnProperties =
					{
						TranslationKey = "Table_YarnUsage_ColumnHeaderYarnDescription",
						TranslationToolTipKey = "Table_YarnUsage_ColumnHeaderYarnDescription_Tooltip"
					}
				});
			// "#,##0.0" groups thousands and keeps one decimal, so 1234.56 is shown as 1,234.6
			// with the current culture's separators.
			ColumnsSource.Add(
				new TextColumnPropertyWrapper(YarnToColorAssignmentColumns.Yarn_Quality)
				{
					Binding = Property.NameOf(() => DummyItem.ItemViewModel.Yarn_Quality),
					Format = "#,##0.0",
					CellProperties =
					{
						CanUserEdit = false,
						HorizontalAlignment = System.Windows.HorizontalAlignment.Right
					},
					ColumnProperties =
					{
						TranslationKey = "Table_YarnUsage_ColumnHeaderYarn_Quality",
						TranslationToolTipKey = "Table_YarnUsage_ColumnHeaderYarn_Quality_Tooltip"
					}
				});
			// WT takes one decimal and steps of 0.1. It may be left empty only for joined piece
			// cutting or thermal projects, or when the design significance is stripe, joined piece
			// cutting or thermal; the value is fixed when the columns are built.
			ColumnsSource.Add(new NumberColumnPropertyWrapper(YarnToColorAssignmentColumns.WT)
			{
				Binding = Property.NameOf(() => DummyItem.ItemViewModel.WT),
				MinValue = ValueRanges.Table_YarnUsage_WT_MinValue,
				MaxValue = ValueRanges.Table_YarnUsage_WT_MaxValue,
				StepSize = 0.1,
				DecimalPlaces = 1,
				CanBeNull = PatternProjectDataViewModel.Project is JoinedPieceCuttingProject
							   || PatternProjectDataViewModel.Project is ThermalProject
							   || PatternProjectDataViewModel.Design.Significance
							   is StripeSignificance
							   or JoinedPieceCuttingSignificance
							   or ThermalSignificance
				,
				ColumnProperties =
				{
					IsAvailableInHeaderContextMenu = false,
					TranslationKey = "Table_YarnUsage_ColumnHeaderYarn_WT",
					TranslationToolTipKey = "Table_YarnUsage_ColumnHeaderYarn_WT_Tooltip"
				}
			});
			// An integer color number that cannot be empty and is kept within the ColorIndex range
			// constants.
			ColumnsSource.Add(new NumberColumnPropertyWrapper(YarnToColorAssignmentColumns.Color_No)
			{
				Binding = Property.NameOf(() => DummyItem.ItemViewModel.Color_No),
				DataType = typeof(int),
				CanBeNull = false,
				MinValue = ValueRanges.Table_YarnUsage_ColorIndex_MinValue,
				MaxValue = ValueRanges.Table_YarnUsage_ColorIndex_MaxValue,
				UseCommaAsDecimalSeparator = false,
				IgnoreCase = true,
				ColumnProperties =
				{
					TranslationKey = "Table_YarnUsage_ColumnHeaderColorNumber",
					TranslationToolTipKey = "Table_YarnUsage_ColumnHeaderColorNumber_Tooltip"
				}
			});
			// A picker cell that runs the row's PickColorCommand and shows the color with the
			// default color template.
			ColumnsSource.Add(new PickerColumnPropertyWrapper(YarnToColorAssignmentColumns.Color_Color)
			{
				CommandPath = Property.NameOf(() => DummyItem.PickColorCommand),
				PickerTemplate = Resources.DataGridCellDataTemplateResource.DefaultColorTemplate,
				CellProperties =
				{
					HorizontalAlignment = System.Windows.HorizontalAlignment.Center
				},
				ColumnProperties =
				{
					TranslationKey = "Table_YarnUsage_ColumnHeaderColor_Color",
					TranslationToolTipKey = "Table_YarnUsage_ColumnHeaderColor_Color_Tooltip"
				}
			});
			// "X6" renders an integer as six uppercase hex digits, for example 255 as 0000FF.
			ColumnsSource.Add(
				new TextColumnPropertyWrapper(YarnToColorAssignmentColumns.Color_EpsValue)
				{
					Binding = Property.NameOf(() => DummyItem.ItemViewModel.Color_EpsValue),
					Format = "X6",
					CellProperties = { HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right },
					ColumnProperties =
					{
						TranslationKey = "Table_YarnUsage_ColumnHeaderColor_EpsValue",
						TranslationToolTipKey = "Table_YarnUsage_ColumnHeaderColor_EpsValue_Tooltip"
					}
				});
			// This column and the fastness columns after it share one setup: whole numbers within
			// the ColorFastness range, not offered in the header context menu, and visible
			// according to InterProcessData.HideSensibleInformation at build time.
			ColumnsSource.Add(
				new NumberColumnPropertyWrapper(YarnToColorAssignmentColumns.ColorFastness_RubFastness)
				{
					Binding = Property.NameOf(() => DummyItem.ItemViewModel.ColorFastness_RubFastness),
					MinValue = ValueRanges.Table_YarnUsage_ColorFastness_MinValue,
					MaxValue = ValueRanges.Table_YarnUsage_ColorFastness_MaxValue,
					DecimalPlaces = 0,
					StepSize = 0.1,
					UseCommaAsDecimalSeparator = false,
					IgnoreCase = true,
					CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
					ColumnProperties =
					{
						IsAvailableInHeaderContextMenu = false,
						TranslationKey = "Table_YarnUsage_ColumnHeaderColorFastness_RubFastness",
						TranslationToolTipKey = "Table_YarnUsage_ColumnHeaderColorFastness_RubFastness_Tooltip",
						IsVisible = InterProcessData.HideSensibleInformation
					}
				});
			ColumnsSource.Add(
				new NumberColumnPropertyWrapper(YarnToColorAssignmentColumns.ColorFastness_WashingFastness)
				{
					Binding = Property.NameOf(() => DummyItem.ItemViewModel.ColorFastness_WashingFastness),
					MinValue = ValueRanges.Table_YarnUsage_ColorFastness_MinValue,
					MaxValue = ValueRanges.Table_YarnUsage_ColorFastness_MaxValue,
					DecimalPlaces = 0,
					StepSize = 0.1,
					UseCommaAsDecimalSeparator = false,
					IgnoreCase = true,
					CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
					ColumnProperties =
					{
						IsAvailableInHeaderContextMenu = false,
						TranslationKey = "Table_YarnUsage_ColumnHeaderColorFastness_WashingFastness",
						TranslationToolTipKey = "Table_YarnUsage_ColumnHeaderColorFastness_WashingFastness_Tooltip",
						IsVisible = InterProcessData.HideSensibleInformation
					}
				});
			ColumnsSource.Add(
				new NumberColumnPropertyWrapper(YarnToColorAssignmentColumns.ColorFastness_WetFastness)
				{
					Binding = Property.NameOf(() => DummyItem.ItemViewModel.ColorFastness_WetFastness),
					MinValue = ValueRanges.Table_YarnUsage_ColorFastness_MinValue,
					MaxValue = ValueRanges.Table_YarnUsage_ColorFastness_MaxValue,
					DecimalPlaces = 0,
					StepSize = 0.1,
					UseCommaAsDecimalSeparator = false,
					IgnoreCase = true,
					CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
					ColumnProperties =
					{
						IsAvailableInHeaderContextMenu = false,
						TranslationKey = "Table_YarnUsage_ColumnHeaderColorFastness_WetFastness",
						TranslationToolTipKey = "Table_YarnUsage_ColumnHeaderColorFastness_WetFastness_Tooltip",
						IsVisible = InterProcessData.HideSensibleInformation
					}
				});
			ColumnsSource.Add(
				new NumberColumnPropertyWrapper(YarnToColorAssignmentColumns.ColorFastness_PerspirationFastness)
				{
					Binding = Property.NameOf(() => DummyItem.ItemViewModel.ColorFastness_PerspirationFastness),
					MinValue = ValueRanges.Table_YarnUsage_ColorFastness_MinValue,
					MaxValue = ValueRanges.Table_YarnUsage_ColorFastness_MaxValue,
					DecimalPlaces = 0,
					StepSize = 0.1,
					UseCommaAsDecimalSeparator = false,
					IgnoreCase = true,
					CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
					ColumnProperties =
					{
						IsAvailableInHeaderContextMenu = false,
						TranslationKey = "Table_YarnUsage_ColumnHeaderColorFastness_PerspirationFastness",
						TranslationToolTipKey = "Table_YarnUsage_ColumnHeaderColorFastness_PerspirationFastness_Tooltip",
						IsVisible = InterProcessData.HideSensibleInformation
					}
				});
			ColumnsSource.Add(
				new NumberColumnPropertyWrapper(YarnToColorAssignmentColumns.ColorFastness_LightFastness)
				{
					Binding = Property.NameOf(() => DummyItem.ItemViewModel.ColorFastness_LightFastness),
					MinValue = ValueRanges.Table_YarnUsage_ColorFastness_MinValue,
					MaxValue = ValueRanges.Table_YarnUsage_ColorFastness_MaxValue,
					DecimalPlaces = 0,
					StepSize = 0.1,
					UseCommaAsDecimalSeparator = false,
					IgnoreCase = true,
					CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
					ColumnProperties =
					{
						IsAvailableInHeaderContextMenu = false,
						TranslationKey = "Table_YarnUsage_ColumnHeaderColorFastness_LightFastness",
						TranslationToolTipKey = "Table_YarnUsage_ColumnHeaderColorFastness_LightFastness_Tooltip",
						IsVisible = InterProcessData.HideSensibleInformation
					}
				});
			ColumnsSource.Add(
				new NumberColumnPropertyWrapper(YarnToColorAssignmentColumns.ColorFastness_Felting)
				{
					Binding = Property.NameOf(() => DummyItem.ItemViewModel.ColorFastness_Felting),
					MinValue = ValueRanges.Table_YarnUsage_ColorFastness_MinValue,
					MaxValue = ValueRanges.Table_YarnUsage_ColorFastness_MaxValue,
					DecimalPlaces = 0,
					StepSize = 0.1,
					UseCommaAsDecimalSeparator = false,
					IgnoreCase = true,
					CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
					ColumnProperties =
					{
						IsAvailableInHeaderContextMenu = false,
						TranslationKey = "Table_YarnUsage_ColumnHeaderColorFastness_Felting",
						TranslationToolTipKey = "Table_YarnUsage_ColumnHeaderColorFastness_Felting_Tooltip",
						IsVisible = InterProcessData.HideSensibleInformation
					}
				});
			// The only fastness column that takes its limits from the ColorFogtness range
			// constants.
			ColumnsSource.Add(
				new NumberColumnPropertyWrapper(YarnToColorAssignmentColumns.ColorFastness_UseWashDistances)
				{
					Binding = Property.NameOf(() => DummyItem.ItemViewModel.ColorFastness_UseWashDistances),
					MinValue = ValueRanges.Table_YarnUsage_ColorFogtness_MinValue,
					MaxValue = ValueRanges.Table_YarnUsage_ColorFogtness_MaxValue,
					DecimalPlaces = 0,
					StepSize = 0.1,
					UseCommaAsDecimalSeparator = false,
					IgnoreCase = true,
					CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
					ColumnProperties =
					{
						IsAvailableInHeaderContextMenu = false,
						TranslationKey = "Table_YarnUsage_ColumnHeaderColorFastness_UseWashDistances",
						TranslationToolTipKey = "Table_YarnUsage_ColumnHeaderColorFastness_UseWashDistances_Tooltip",
						IsVisible = InterProcessData.HideSensibleInformation
					}
				});
			ColumnsSource.Add(
				new NumberColumnPropertyWrapper(YarnToColorAssignmentColumns.ColorFastness_Worsting)
				{
					Binding = Property.NameOf(() => DummyItem.ItemViewModel.ColorFastness_Worsting),
					MinValue = ValueRanges.Table_YarnUsage_ColorFastness_MinValue,
					MaxValue = ValueRanges.Table_YarnUsage_ColorFastness_MaxValue,
					DecimalPlaces = 0,
					StepSize = 0.1,
					UseCommaAsDecimalSeparator = false,
					IgnoreCase = true,
					CellProperties = { HorizontalAlignment = System.Windows.HorizontalAlignment.Right },
					ColumnProperties =
					{
						IsAvailableInHeaderContextMenu = false,
						TranslationKey = "Table_YarnUsage_ColumnHeaderColorFastness_Worsting",
						TranslationToolTipKey = "Table_YarnUsage_ColumnHeaderColorFastness_Worsting_Tooltip",
						IsVisible = InterProcessData.HideSensibleInformation
					}
				});
			// The remark column binds WTRemark and uses its own YarnCellContentMaker instance.
			ColumnsSource.Add(
				new YarnToColorAssignmentRemarkColumnPropertyWrapper(YarnToColorAssignmentColumns.YarnToColorRemark)
				{
					Binding = Property.NameOf(() => DummyItem.ItemViewModel.WTRemark),
					YarnCellContentMaker = new YarnCellContentMaker(this),
					ColumnProperties =
					{
						TranslationKey = "Table_YarnUsage_ColumnHeader_WTRemark",
						TranslationToolTipKey = "Table_YarnUsage_ColumnHeader_WTRemark_Tooltip",
					}
				});
			ColumnsSource.Add(new TextColumnPropertyWrapper(YarnToColorAssignmentColumns.BlengthRemark)
			{
				ColumnProperties = { IsAvailableInHeaderContextMenu = false }
			});
		}

		/// <summary>
		/// Runs the base update first, then refreshes WT usage only on items marked IsUsed.
		/// </summary>
		internal override void UpdateWTUsage()
		{
			base.UpdateWTUsage();
			foreach (TableItemYarnToColorAssignmentWrapperViewModel tableItemYarnToColorAssignment in InternalItems)
			{
				if (tableItemYarnToColorAssignment.ItemViewModel.IsUsed)
				{
					tableItemYarnToColorAssignment.ItemViewModel.UpdateWTUsage();
				}
			}
		}

		/// <summary>
		/// Pasting overwrites only WT and YarnKey; color and fastness values of the target row stay
		/// as they are.
		/// </summary>
		protected override void CopyDataItemToItem(ITableItemRefYarnToColorAssignment clipboardItem, TableItemYarnToColorAssignmentWrapperViewModel wrapperItem)
		{
			wrapperItem.ItemViewModel.WT = clipboardItem.WT;
			wrapperItem.ItemViewModel.YarnKey = clipboardItem.YarnKey;
		}

		protected override string GetCopyPasteFormat()
		{
			return "YarnToColorAssignmentIndex";
		}

		/// <summary>
		/// A null list is returned unless the sort arrangement is Global, and with Global the live
		/// InternalItems is returned rather than a copy.
		/// </summary>
		protected override IList<TableItemYarnToColorAssignmentWrapperViewModel> GetItemsForSorting()
		{
			return InterProcessData.SortArrangement == Common.BasicItemCoupling.BasicItemCouplingSortType.Global ? InternalItems : null;
		}

		protected override TableItemYarnToColorAssignmentWrapperViewModel OnItemAdded(
			ITableItemYarnToColorAssignmentViewModel newItem)
		{
			return new TableItemYarnToColorAssignmentWrapperViewModel(this, newItem);
		}

		protected override void SetParentToItem(TableItemYarnToColorAssignmentWrapperViewModel newWrapper)
		{
			newWrapper.SetParent(this);
		}
		/// <summary>
		/// CanEdit is refreshed first, because a coupling change can add or remove sub-rows. For a
		/// Remove, every row whose MainIndex matches a removed item is dropped, enumerating a copy
		/// so that InternalItems can change during the loop. The base handler runs last, after the
		/// rows have been pruned.
		/// </summary>
		protected override void OnTableBaseBasicItemCouplingItemsChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			foreach (TableItemYarnToColorAssignmentWrapperViewModel itm in InternalItems)
			{
				itm.UpdateCanEdit();
			}
			foreach (ITableItemYarnToColorAssignmentViewModel itm in args.OldItems)
			{
				if (args.Action == NotifyCollectionChangedAction.Remove)
				{
					foreach (TableItemYarnToColorAssignmentWrapperViewModel internalItm in new List<TableItemYarnToColorAssignmentWrapperViewModel>(InternalItems))
					{
						// A copy is enumerated, so rows can be removed from InternalItems here.
						if (internalItm.ItemViewModel.MainIndex == itm.MainIndex)
							InternalItems.Remove(internalItm);
					}
				}
			}						
			base.OnTableBaseBasicItemCouplingItemsChanged(sender,args);			
		}
		/// <summary>
		/// For a Remove, only OldItems[0] is examined, and every row sharing its MainIndex is
		/// dropped, so removing a main item takes its sub-rows with it. For an Add, CanEdit is
		/// refreshed on all rows. Other actions go straight to the base handler, which runs after
		/// either case.
		/// </summary>
		protected override void OnTableBaseItemsChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			switch (args.Action)
			{
				case NotifyCollectionChangedAction.Remove:
					{
						if (args.OldItems[0] is ITableItemYarnToColorAssignmentViewModel itemViewModel)
						{
							foreach (TableItemYarnToColorAssignmentWrapperViewModel itm in new List<TableItemYarnToColorAssignmentWrapperViewModel>(InternalItems))
							{
								if (itm.ItemViewModel.MainIndex == itemViewModel.MainIndex)
								{
									this.InternalItems.Remove(itm);
								}
							}
						}
					}
					break;
				case NotifyCollectionChangedAction.Add:
					foreach (TableItemYarnToColorAssignmentWrapperViewModel itm in InternalItems)
					{
						itm.UpdateCanEdit();
					}
					break;
			}
			base.OnTableBaseItemsChanged(sender, args);
		}
		/// <summary>
		/// Flips the group's expanded state; the wrapper's setter then shows or hides the matching
		/// sub-rows.
		/// </summary>
		private void OnShowHideRowCommandExecute(TableItemYarnToColorAssignmentWrapperViewModel item)
		{
			item.IsShownSubItems = !item.IsShownSubItems;
		}

		#endregion
	}
}
