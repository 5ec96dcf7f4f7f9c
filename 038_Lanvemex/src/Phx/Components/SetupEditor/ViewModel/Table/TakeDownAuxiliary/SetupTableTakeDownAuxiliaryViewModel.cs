/*
 * Sets up the grid for the auxiliary take-down table. The constructor copies each item of the
 * wrapped setup table into Items, then appends six column definitions to ColumnsSource, one per
 * Columns member. Every column finds its cell value by a property name taken from a lambda over
 * DummyItem or a typed local, so the compiler checks the names instead of relying on typed
 * strings. The three numeric columns take their limits and step sizes from SetupRanges. All
 * headers and tooltips are given as translation keys.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.StaticRepositories.TakeDownAuxiliaryOpenInstruction;
using Phx.Components.ViewModelFactory.StaticRepositories.WMNType;
using Phx.Framework;
using System.Windows;
using Phx.Components.UI.VmControls.Resources;

namespace Phx.Components.SetupEditor.ViewModel.Table.TakeDownAuxiliary
{
	[PublicAPI]
	[HelpTopic(HelpTopicId.SetupTakedown_AuxiliaryWindLines)]
	public sealed class SetupTableTakeDownAuxiliaryViewModel : SetupTableBaseViewModel<SetupTableItemTakeDownAuxiliary>
	{
		/// <summary>
		/// The base constructor runs first with the table, so SetupTable is ready for the copy
		/// below.
		/// </summary>
		public SetupTableTakeDownAuxiliaryViewModel(SetupTable<SetupTableItemTakeDownAuxiliary> setupTable)
			: base(setupTable)
		{
			// Items starts with the same items, in the same order, as SetupTable.Items, and an
			// empty table gives an empty grid.
			foreach (SetupTableItemTakeDownAuxiliary item in SetupTable.Items)
				Items.Add(item);

			// Index must always hold a value, and each edit is also checked against the row's
			// IndexValidation property.
			ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Index)
			{
				Binding = Property.NameOf(() => DummyItem.Index),
				CanBeNull = false,
				ValidationBindingPath = Property.NameOf(() => DummyItem.IndexValidation),
				CellProperties =
				{
					HorizontalAlignment = HorizontalAlignment.Center,
				},
				ColumnProperties =
				{
					TranslationKey = "WPlusFHeaderTables",
					TranslationToolTipKey = "IndexLineTableHeader",
				}
			});

			// This typed null is used only so the lambda below can name Value as the
			// selected-value path, and the ! only silences the nullability warning.
			IWmnTypeItemViewModel? dummyItem = null;
			// Each row supplies its own choice list through TakeDownAuxiliaryOpenInstructionItems,
			// and the cell stores the chosen entry's Value rather than the entry itself.
			ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(Columns.TakeDownAuxiliaryOpenInstruction)
			{
				Binding = Property.NameOf(() => DummyItem.TakeDownAuxiliaryOpenInstruction),
				ComboBoxItemTemplateSelector = ComboBoxSelectorResource.TakeDownAuxiliaryOpenInstructionComboBoxDataTemplateSelector,
				ItemsSourceBindingPath = Property.NameOf(() => DummyItem.TakeDownAuxiliaryOpenInstructionItems),
				SelectedValuePath = Property.NameOf(() => dummyItem!.Value),
				ColumnProperties =
				{
					TranslationKey = "TakeDownAuxiliaryOpenInstruction_Column",
					TranslationToolTipKey = "TakeDownAuxiliaryOpenInstruction_Column_ToolTip"
				}
			});

			// DecimalPlaces 0 keeps entries whole, and CanBeNull lets the cell stay empty. The
			// Wplus range from SetupRanges bounds the input and sets the increment.
			ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.RotationSpeed)
			{
				Binding = Property.NameOf(() => DummyItem.RotationSpeed),
				DecimalPlaces = 0,
				OnlyUseDefaultValueInEditMode = true,
				CanBeNull = true,
				MaxValue = SetupRanges.Table_MainTakeDown_Auxiliary_Wplus_MaxValue,
				MinValue = SetupRanges.Table_MainTakeDown_Auxiliary_Wplus_MinValue,
				StepSize = SetupRanges.Table_MainTakeDown_Auxiliary_Wplus_Increment,
				CellProperties =
				{
					HorizontalAlignment = HorizontalAlignment.Center,
				},
				ColumnProperties =
				{
					TranslationKey = "WPlusEqualsHeaderTables",
					TranslationToolTipKey = "WPlusEqualsTooltipTables",
				}
			});

			// This uses the same whole-number, nullable setup as RotationSpeed, limited by the
			// WplusP range.
			ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.Pressure)
			{
				Binding = Property.NameOf(() => DummyItem.Pressure),
				DecimalPlaces = 0,
				OnlyUseDefaultValueInEditMode = true,
				CanBeNull = true,
				MaxValue = SetupRanges.Table_MainTakeDown_Auxiliary_WplusP_MaxValue,
				MinValue = SetupRanges.Table_MainTakeDown_Auxiliary_WplusP_MinValue,
				StepSize = SetupRanges.Table_MainTakeDown_Auxiliary_WplusP_Increment,
				CellProperties =
				{
					HorizontalAlignment = HorizontalAlignment.Center,
				},
				ColumnProperties =
				{
					TranslationKey = "WPlusPHeaderTables",
					TranslationToolTipKey = "WPlusPTooltipTables",
				}
			});

			// This uses the same whole-number, nullable setup, limited by the WplusC range.
			ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.SystemNumber)
			{
				Binding = Property.NameOf(() => DummyItem.SystemNumber),
				DecimalPlaces = 0,
				OnlyUseDefaultValueInEditMode = true,
				CanBeNull = true,
				MaxValue = SetupRanges.Table_MainTakeDown_Auxiliary_WplusC_MaxValue,
				MinValue = SetupRanges.Table_MainTakeDown_Auxiliary_WplusC_MinValue,
				StepSize = SetupRanges.Table_MainTakeDown_Auxiliary_WplusC_Increment,
				CellProperties =
				{
					HorizontalAlignment = HorizontalAlignment.Center,
				},
				ColumnProperties =
				{
					TranslationKey = "WPlusCHeaderTables",
					TranslationToolTipKey = "WPlusCTooltipTables",
				}
			});

			// This is free text, with no validation path or null restriction set here.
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

		/// <summary>
		/// These are the identifiers passed to each column wrapper: one member per column, listed
		/// in the order the columns are added.
		/// </summary>
		private enum Columns
		{
			Index,
			TakeDownAuxiliaryOpenInstruction,
			RotationSpeed,
			Pressure,
			SystemNumber,
			Description
		}
	}
}
