/*
 * Sets up the grid for the belt take-down table. The constructor copies each item of the wrapped
 * setup table into Items and appends four column definitions, one per Columns member. A combo box
 * picks the belt action for each row. The numeric value column is shown and enabled only while
 * that row's IsBeltValueEnable is true, which ties the value's use to the row's state.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.StaticRepositories.BeltActionType;
using System.Windows;
using Phx.Components.UI.VmControls.Resources;

namespace Phx.Components.SetupEditor.ViewModel.Table.TakeDownBelt
{
	[PublicAPI]
    [HelpTopic(HelpTopicId.SetupTakedown_Belt)]
	public sealed class SetupTableTakeDownBeltViewModel : SetupTableBaseViewModel<SetupTableItemTakeDownBelt>
	{
		public SetupTableTakeDownBeltViewModel(SetupTable<SetupTableItemTakeDownBelt> setupTable)
			: base(setupTable)
		{
			// Items starts with the same items, in the same order, as SetupTable.Items.
			foreach (SetupTableItemTakeDownBelt item in SetupTable.Items)
				Items.Add(item);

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
					TranslationKey = "SymbolView_ContexMenuTooltip_WazTypeWBF",
					TranslationToolTipKey = "IndexLineTableHeader",
				}
			});

			// This typed null is used only to name Value for SelectedValuePath, and the ! only
			// silences the nullability warning.
			IBeltActionTypeItemViewModel? dummyItem = null;
			// Each row offers its own BeltTypes list, and the cell stores the chosen entry's
			// Value.
			ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(Columns.BeltAction)
			{
				Binding = Property.NameOf(() => DummyItem.BeltAction),
				ComboBoxItemTemplateSelector = ComboBoxSelectorResource.TakeDownMainBeltActionComboBoxDataTemplateSelector,
				ItemsSourceBindingPath = Property.NameOf(() => DummyItem.BeltTypes),
				SelectedValuePath = Property.NameOf(() => dummyItem!.Value),
				ColumnProperties =
				{
					TranslationKey = "TakeDownMain_Column_BeltAction",
					TranslationToolTipKey = "TakeDownMain_Column_BeltAction_ToolTip"
				}
			});

			// The format has positive, negative and zero sections: 2.46 shows as 2.5, any negative
			// value shows as a lone dash, and 0 shows as 0.0. Both enabled and visible state bind
			// to IsBeltValueEnable, so a row that turns it off also hides the cell, and
			// BeltValueValidation checks each entry.
			ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.BeltValue)
			{
				Binding = Property.NameOf(() => DummyItem.BeltValue),
				ValidationBindingPath = Property.NameOf(() => DummyItem.BeltValueValidation),
				StringFormat = "0.0;-;0.0",
				OnlyUseDefaultValueInEditMode = true,
				CellProperties =
				{
					HorizontalAlignment = HorizontalAlignment.Center,
					IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsBeltValueEnable),
					IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsBeltValueEnable)
				},
				ColumnProperties =
				{
					TranslationKey = "TakeDownMain_Column_BeltValue",
					TranslationToolTipKey = "TakeDownMain_Column_BeltValue_ToolTip"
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

		/// <summary>
		/// These are the column identifiers handed to each wrapper, listed in the order the columns
		/// are added.
		/// </summary>
		private enum Columns
		{
			Index,
			BeltAction,
			BeltValue,
			Description
		}
	}
}
