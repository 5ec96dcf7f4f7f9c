/*
 * Builds the grid view model for the SFYGA setup table: the constructor copies the table's items
 * into Items, sorts the rows by yarn carrier name and declares four columns. The Type column
 * writes FournisseurModelItem. The SFOI view model checks the property of that name on the first
 * TableSFYGA item when it picks its correction range.
 */
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using System.Windows;
using Phx.Components.UI.VmControls.Resources;

namespace Phx.Components.SetupEditor.ViewModel.Table.SFYGA;

[HelpTopic(HelpTopicId.ApplicationCommands_Tables_TableSFYGA)]
public sealed class SetupTableSfygaViewModel : SetupTableBaseViewModel<SetupTableSFYGAItem>
{
    #region Enumerations

    /// <summary>
    /// Column identifiers, one per column added below and in the same order.
    /// </summary>
    private enum Columns
    {
        YarnCarrierName,
        Group,
        Type,
        Description
    }

    #endregion Enumerations

    #region Constructors

    /// <summary>
    /// Initializes a new instance of <see cref="SetupTableSfygaViewModel"/>.
    /// </summary>
    public SetupTableSfygaViewModel(SetupTable<SetupTableSFYGAItem> setupTable) : base(setupTable)
    {
        // Each table item is added to Items before sorting and columns are set up.
        foreach (SetupTableSFYGAItem _setupTableItem in SetupTable.Items)
        {
            Items.Add(_setupTableItem);
        }

        // Rows appear in ascending yarn carrier name order, and that name is also registered for
        // live sorting.
        ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.YarnCarrierName));
        ListCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription(Property.NameOf(() => DummyItem.YarnCarrierName),
            System.ComponentModel.ListSortDirection.Ascending));

        // The carrier name is centered and fixed: users can neither edit it nor leave it empty.
        ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.YarnCarrierName)
        {
            Binding = Property.NameOf(() => DummyItem.YarnCarrierName),
            CanBeNull = false,
            CellProperties = { HorizontalAlignment = HorizontalAlignment.Center, CanUserEdit = false },
            ColumnProperties =
            {
                TranslationKey = "TableGroupRelation_Column_Yc",
                TranslationToolTipKey = "TableGroupRelation_Column_Yc_Tooltip"
            },
        });

        // Unlike the SFOI group column, this group cell can be edited, but it may not be left
        // empty.
        ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Group)
        {
            Binding = Property.NameOf(() => DummyItem.FournisseurGroup),
            CanBeNull = false,
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Center
            },
            ColumnProperties =
            {
                TranslationKey = "TableSfo_Column_Group",
                TranslationToolTipKey = "TableSfo_Column_Group_Tooltip"
            }
        });

        // Options come from each row's PossibleFournisseurModels. The chosen entry's Key, not the
        // entry itself, is stored in FournisseurModelItem.
        ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(Columns.Type)
        {
            Binding = Property.NameOf(() => DummyItem.FournisseurModelItem),
            ItemsSourceBindingPath = Property.NameOf(() => DummyItem.PossibleFournisseurModels),
            SelectedValuePath = "Key",
            ComboBoxItemTemplateSelector = ComboBoxSelectorResource.YarnMeasurementWheelYCUComboBoxDataTemplateSelector,
            ColumnProperties =
            {
                TranslationKey = "TableGroupRelation_Column_Type",
                TranslationToolTipKey = "TableGroupRelation_Column_Type_Tooltip"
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
}
