/*
 * Builds the grid view model for an SFO init setup table. It copies the table's items into the
 * grid's item collection, then defines nine columns that bind by name to item properties. The
 * index column is read-only. Six of the correction, mode and count columns bind their enabled
 * state to each item's IsNotAtc property, so those cells can only be edited where that property is
 * true. Only the working correction and description columns stay editable regardless of that flag.
 */
using System.Windows;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Resources;

namespace Phx.Components.SetupEditor.ViewModel.Table.SFOInit;

[HelpTopic(HelpTopicId.AT_SetupEd_Win_Desc_Table_Sfoinit)]
public sealed class SetupTableSfoInitViewModel : SetupTableBaseViewModel<SetupTableItemSfoInit>
{
	/// <summary>
	/// Each member identifies one column and is passed to that column wrapper's constructor.
	/// </summary>
	private enum Columns
	{
		Index,
		WorkingCorrection,
		LoweringCorrection,
		CommuteCorrection,
		OperationMode,
		Windings,
		REC,
		PREC,
		Description
	}

	public SetupTableSfoInitViewModel(SetupTable<SetupTableItemSfoInit> setupTable)
		: base(setupTable)
	{
		// Each item of the setup table is added once, in the table's order.
		foreach (SetupTableItemSfoInit item in SetupTable.Items)
		{
			base.Items.Add(item);
		}
		// CanUserEdit false makes the index display-only. The non-null rule and the
		// IndexValidation binding still apply to the values the item holds.
		base.ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Index)
		{
			Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.Index),
			CanBeNull = false,
			ValidationBindingPath = UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.IndexValidation),
			CellProperties = 
			{
				HorizontalAlignment = HorizontalAlignment.Right,
				CanUserEdit = false
			},
			ColumnProperties = 
			{
				TranslationKey = "TableSfo_Column_Group",
				TranslationToolTipKey = "TableSfo_Column_Group_Tooltip"
			}
		});
		// The range is 0.2 to 99.5 in 0.1 steps, shown through the stringFormatOneDigit format.
		// This column has no IsEnabledBindingPath, so unlike the next two it stays editable when
		// IsNotAtc is false.
		base.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.WorkingCorrection)
		{
			Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.WorkingCorrection),
			StringFormat = stringFormatOneDigit,
			DecimalPlaces = 1,
			StepSize = 0.1,
			MaxValue = 99.5,
			MinValue = 0.2,
			CellProperties = 
			{
				HorizontalAlignment = HorizontalAlignment.Right
			},
			ColumnProperties = 
			{
				TranslationKey = "TableSfo_Column_WorkingCorrection",
				TranslationToolTipKey = "TableSfo_Column_WorkingCorrection_Tooltip"
			}
		});
		// The limits match the working correction column, but the cell is disabled on rows where
		// IsNotAtc is false.
		base.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.LoweringCorrection)
		{
			Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.LoweringCorrection),
			StringFormat = stringFormatOneDigit,
			DecimalPlaces = 1,
			StepSize = 0.1,
			MaxValue = 99.5,
			MinValue = 0.2,
			CellProperties = 
			{
				HorizontalAlignment = HorizontalAlignment.Right,
				IsEnabledBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.IsNotAtc)
			},
			ColumnProperties = 
			{
				TranslationKey = "TableSfo_Column_LoweringCorrection",
				TranslationToolTipKey = "TableSfo_Column_LoweringCorrection_Tooltip"
			}
		});
		// The limits and the IsNotAtc gating are the same as for the lowering correction column.
		base.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.CommuteCorrection)
		{
			Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.CommuteCorrection),
			StringFormat = stringFormatOneDigit,
			DecimalPlaces = 1,
			StepSize = 0.1,
			MaxValue = 99.5,
			MinValue = 0.2,
			CellProperties = 
			{
				HorizontalAlignment = HorizontalAlignment.Right,
				IsEnabledBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.IsNotAtc)
			},
			ColumnProperties = 
			{
				TranslationKey = "TableSfo_Column_CommuteCorrection",
				TranslationToolTipKey = "TableSfo_Column_CommuteCorrection_Tooltip"
			}
		});
		// The options come from each row's own OperatingModes collection, so rows can offer
		// different choices. The bound OperationMode holds the chosen option's "Value" property,
		// not the option object itself.
		base.ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(Columns.OperationMode)
		{
			Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.OperationMode),
			ItemsSourceBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.OperatingModes),
			ComboBoxItemTemplateSelector = ComboBoxSelectorResource.OperationModeSfoComboBoxDataTemplateSelector,
			SelectedValuePath = "Value",
			CellProperties = 
			{
				IsEnabledBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.IsNotAtc)
			},
			ColumnProperties = 
			{
				TranslationKey = "TableSfo_Column_OperationMode",
				TranslationToolTipKey = "TableSfo_Column_OperationMode_Tooltip"
			}
		});
		// Whole steps from 0 to 200 with no decimal places or string format set. User sorting is
		// turned off for this column.
		base.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.Windings)
		{
			Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.Windings),
			StepSize = 1.0,
			MaxValue = 200.0,
			MinValue = 0.0,
			CellProperties = 
			{
				HorizontalAlignment = HorizontalAlignment.Right,
				IsEnabledBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.IsNotAtc)
			},
			ColumnProperties = 
			{
				CanUserSort = false,
				TranslationKey = "TableSfoInit_Column_Windings",
				TranslationToolTipKey = "TableSfoInit_Column_Windings_Tooltip"
			}
		});
		// The range, step, disabled sorting and IsNotAtc gating are the same as for the windings
		// column.
		base.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.REC)
		{
			Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.REC),
			StepSize = 1.0,
			MaxValue = 200.0,
			MinValue = 0.0,
			CellProperties = 
			{
				HorizontalAlignment = HorizontalAlignment.Right,
				IsEnabledBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.IsNotAtc)
			},
			ColumnProperties = 
			{
				CanUserSort = false,
				TranslationKey = "TableSfo_Column_REC",
				TranslationToolTipKey = "TableSfo_Column_REC_Tooltip"
			}
		});
		// The same limits and gating as the REC column apply here.
		base.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.PREC)
		{
			Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.PREC),
			StepSize = 1.0,
			MaxValue = 200.0,
			MinValue = 0.0,
			CellProperties = 
			{
				HorizontalAlignment = HorizontalAlignment.Right,
				IsEnabledBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.IsNotAtc)
			},
			ColumnProperties = 
			{
				CanUserSort = false,
				TranslationKey = "TableSfoInit_Column_PREC",
				TranslationToolTipKey = "TableSfoInit_Column_PREC_Tooltip"
			}
		});
		// The description column has no range, null rule or enabled binding, so it is editable on
		// every row.
		base.ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Description)
		{
			Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.Description),
			ColumnProperties = 
			{
				TranslationKey = "DescriptionHeaderTables",
				TranslationToolTipKey = "DescriptionTooltipTables"
			}
		});
	}
}
