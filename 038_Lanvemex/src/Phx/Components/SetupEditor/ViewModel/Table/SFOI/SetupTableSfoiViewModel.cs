/*
 * Builds the grid view model for the SFOI setup table: the constructor copies the table's items
 * into Items, sorts them by group and declares eight columns bound to properties of each item. The
 * value range of the three correction columns is chosen from the first entry of the project's
 * TableSFYGA table. That choice has to happen before the columns are declared. Several cells are
 * enabled only while the row's IsNotAtc is true.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.StaticRepositories.OperationMode;
using System.Linq;
using System.Windows;
using Phx.Components.UI.VmControls.Resources;

namespace Phx.Components.SetupEditor.ViewModel.Table.SFOI;

[HelpTopic(HelpTopicId.ApplicationCommands_Tables_TableSFOI)]
public sealed class SetupTableSfoiViewModel : SetupTableBaseViewModel<SetupTableItemSfo>
{
	#region Fields

	/// <summary>
	/// Default bounds for the three correction columns. Each number column copies these values when
	/// it is created, so only values set before then take effect.
	/// </summary>
	private double minValue = 0.2;
	private double maxValue = 99.9;

	#endregion Fields

	#region Enumerations

	/// <summary>
	/// Column identifiers, one per column added in the constructor and in the same order.
	/// </summary>
	private enum Columns
	{
		Index,
		Group,
		WorkingCorrection,
		LoweringCorrection,
		CommuteCorrection,
		OperationMode,
		REC,
		Description
	}

	#endregion Enumerations

	#region Constructors

	/// <summary>
	/// initializes <see cref="SetupTableSfoiViewModel"/>
	/// </summary>
	public SetupTableSfoiViewModel(SetupTable<SetupTableItemSfo> setupTable)
        : base(setupTable)
    {
	    foreach (var _setupTableItem in SetupTable.Items)
	    {
		    Items.Add(_setupTableItem);
	    }

	    // Must run before the number columns are built. Called after them, the columns would keep
	    // 0.2 to 99.9 even when the range should be 0.5 to 100.
	    UpdateTableMinMaxValues();

	    // Rows are shown in ascending group order, and the group property is also registered for
	    // live sorting.
	    ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.FournisseurGroup));
	    ListCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription(Property.NameOf(() => DummyItem.FournisseurGroup),
		    System.ComponentModel.ListSortDirection.Ascending));

	    // Read-only and non-nullable; the cell's validation state comes from each item's
	    // IndexValidation.
	    ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Index)
	    {
		    Binding = Property.NameOf(() => DummyItem.Index),
		    CanBeNull = false,
		    ValidationBindingPath = Property.NameOf(() => DummyItem.IndexValidation),
		    CellProperties =
		    {
			    HorizontalAlignment = HorizontalAlignment.Center,
			    CanUserEdit = false,
		    },
		    ColumnProperties =
		    {
			    TranslationKey = "TableSfo_Column_Name",
			    TranslationToolTipKey = "TableSfo_Column_Name_Tooltip"
		    }
	    });

	    ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Group)
	    {
		    Binding = Property.NameOf(() => DummyItem.FournisseurGroup),
		    CanBeNull = false,
		    CellProperties =
		    {
			    HorizontalAlignment = HorizontalAlignment.Center,
			    CanUserEdit = false
		    },
		    ColumnProperties =
		    {
			    TranslationKey = "TableSfo_Column_Group",
			    TranslationToolTipKey = "TableSfo_Column_Group_Tooltip"
		    }
	    });

	    // One decimal place with steps of 0.1 inside the range chosen above, for example 0.2 to
	    // 99.9 when no TableSFYGA check applied.
	    ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.WorkingCorrection)
	    {
			Binding = Property.NameOf(() => DummyItem.WorkingCorrection),
			StringFormat = stringFormatOneDigit,
			DecimalPlaces = 1,
			StepSize = 0.1,
			MaxValue = maxValue,
		    MinValue = minValue,
			CellProperties =
			{
				HorizontalAlignment = HorizontalAlignment.Center
			},
		    ColumnProperties =
		    {
			    TranslationKey = "TableSfo_Column_WorkingCorrection",
			    TranslationToolTipKey = "TableSfo_Column_WorkingCorrection_Tooltip"
		    }
		});

	    // Unlike the working correction, this column and the ones up to REC are enabled per row
	    // only while the item's IsNotAtc is true.
	    ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.LoweringCorrection)
	    {
		    Binding = Property.NameOf(() => DummyItem.LoweringCorrection),
		    StringFormat = stringFormatOneDigit,
		    DecimalPlaces = 1,
		    StepSize = 0.1,
		    MaxValue = maxValue,
		    MinValue = minValue,
		    CellProperties =
		    {
			    HorizontalAlignment = HorizontalAlignment.Center,
			    IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsNotAtc)
		    },
		    ColumnProperties =
		    {
			    TranslationKey = "TableSfo_Column_LoweringCorrection",
			    TranslationToolTipKey = "TableSfo_Column_LoweringCorrection_Tooltip"
		    }
	    });

	    ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.CommuteCorrection)
	    {
		    Binding = Property.NameOf(() => DummyItem.CommuteCorrection),
		    StringFormat = stringFormatOneDigit,
		    DecimalPlaces = 1,
		    StepSize = 0.1,
		    MaxValue = maxValue,
		    MinValue = minValue,
		    CellProperties =
		    {
			    HorizontalAlignment = HorizontalAlignment.Center,
			    IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsNotAtc)
		    },
		    ColumnProperties =
		    {
			    TranslationKey = "TableSfo_Column_CommuteCorrection",
			    TranslationToolTipKey = "TableSfo_Column_CommuteCorrection_Tooltip"
		    }
	    });

	    // Choices come from the row's own OperatingModes list, and the chosen entry's Value is
	    // written to OperationMode.
	    ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(Columns.OperationMode)
	    {
		    Binding = Property.NameOf(() => DummyItem.OperationMode),
		    ItemsSourceBindingPath = Property.NameOf(() => DummyItem.OperatingModes),
		    ComboBoxItemTemplateSelector =
			    ComboBoxSelectorResource.OperationModeSfoComboBoxDataTemplateSelector,
		    SelectedValuePath = "Value",
		    CellProperties =
		    {
			    IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsNotAtc)
		    },
		    ColumnProperties =
		    {
			    TranslationKey = "TableSfo_Column_OperationMode",
			    TranslationToolTipKey = "TableSfo_Column_OperationMode_Tooltip"
		    }
	    });

	    // Whole-number steps from 0 to 200, a range the TableSFYGA check does not affect; users
	    // cannot sort by this column.
	    ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.REC)
	    {
		    Binding = Property.NameOf(() => DummyItem.REC),
		    StepSize = 1,
		    MaxValue = 200,
		    MinValue = 0,
		    CellProperties =
		    {
			    HorizontalAlignment = HorizontalAlignment.Center,
			    IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsNotAtc)
		    },
		    ColumnProperties =
		    {
			    CanUserSort = false,
			    TranslationKey = "TableSfo_Column_REC",
			    TranslationToolTipKey = "TableSfo_Column_REC_Tooltip"
		    }
	    });

	    ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Description)
	    {
		    Binding = Property.NameOf(() => DummyItem.Description),
		    ColumnProperties =
		    {
			    TranslationKey = "DescriptionHeaderTables",
			    TranslationToolTipKey = "DescriptionTooltipTables"
		    }
	    });
	}

	#endregion Constructors

	#region Private Methods

	/// <summary>
	/// Only the first TableSFYGA item is checked. If its FournisseurModelItem equals 5, the range
	/// becomes 0.5 to 100. Otherwise, or if that table is empty, the defaults stay. Since only the
	/// constructor calls this, later TableSFYGA edits leave an existing view model's ranges
	/// unchanged.
	/// </summary>
	private void UpdateTableMinMaxValues()
	{
		var _ycGroups = SetupTable.SetupProjectData.TableSFYGA.Items;

		// Also keeps First() from throwing on an empty sequence.
		if (!_ycGroups.Any())
			return;

		if (_ycGroups.First().FournisseurModelItem == 5)
		{
			maxValue = 100;
			minValue = 0.5;
		}
    }

	#endregion Private Methods
}
