/*
 * Builds the grid view model for a reclaiming setup table. It copies every item of the wrapped
 * setup table into the grid's item collection, then defines three columns: index, value and
 * description. Each column binds by property name to the item's properties. The item lists are
 * filled before the columns are defined.
 */
using System.Windows;
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.SetupEditor.ViewModel.Table.Reclaiming;

[HelpTopic(HelpTopicId.AT_SetupEd_Win_Desc_Table_Pnp_Adjustment)]
public sealed class SetupTableReclaimingViewModel : SetupTableBaseViewModel<SetupTableItemReclaiming>
{
	/// <summary>
	/// Each member identifies one column and is passed to that column wrapper's constructor.
	/// </summary>
	private enum Columns
	{
		Index,
		Value,
		Description
	}

	public SetupTableReclaimingViewModel(SetupTable<SetupTableItemReclaiming> setupTable)
		: base(setupTable)
	{
		// Each item of the setup table is added once, in the table's order.
		foreach (SetupTableItemReclaiming item in SetupTable.Items)
		{
			base.Items.Add(item);
		}
		// CanBeNull false keeps the index from being left empty, and the cell reads its validation
		// state from the item's IndexValidation property.
		base.ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Index)
		{
			Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.Index),
			CanBeNull = false,
			ValidationBindingPath = UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.IndexValidation),
			CellProperties = 
			{
				HorizontalAlignment = HorizontalAlignment.Right
			},
			ColumnProperties = 
			{
				TranslationKey = "PNPIndexHeaderTables",
				TranslationToolTipKey = "IndexLineTableHeader"
			}
		});
		// Values are limited to -27.9 through 27.9 in 0.1 steps and shown with one decimal; for
		// example, an entry of 3 displays as 3.0.
		base.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.Value)
		{
			Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.Value),
			DecimalPlaces = 1,
			MaxValue = 27.9,
			MinValue = -27.9,
			StepSize = 0.1,
			StringFormat = "0.0",
			CellProperties = 
			{
				HorizontalAlignment = HorizontalAlignment.Right
			},
			ColumnProperties = 
			{
				TranslationKey = "PNPValueHeaderTables",
				TranslationToolTipKey = "PNPValueTooltipTables"
			}
		});
		// The description column has no null constraint or range, so it accepts free text.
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
