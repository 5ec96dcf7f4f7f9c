/*
 * Shows one yarn measure wheel setup table as two grids, one for the left side of the wheel and
 * one for the right. The constructor copies the table's items into the shared Items collection. It
 * then wraps that collection in two ListCollectionViews, split by each item's IsLeft flag. It also
 * builds a matching column list for each grid. Both grids edit the same item objects, so a change
 * made through either view lands in the same item of the table.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Phx.Components.Infrastructure;
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using static Phx.Components.UI.BasicControls.Helpers.Property;
using Phx.Components.UI.VmControls.Resources;

namespace Phx.Components.SetupEditor.ViewModel.Table.YarnMeasureWheel;

/// <summary>
/// View model for <see cref="SetupTable{TItem}"/>.
/// </summary>
[HelpTopic(HelpTopicId.Setup_Table_YarnMeasureWheel)]
public sealed class SetupTableYarnMeasureWheelViewModel : SetupTableBaseViewModel<SetupTableItemYarnMeasureWheel> {
    #region public properties

    /// <summary>
    /// The column source collection.
    /// </summary>
    public ObservableCollection<ColumnPropertyWrapper> ColumnsSourceLeft { get; set; } =
        new ObservableCollection<ColumnPropertyWrapper>();

    /// <summary>
    /// The column source collection.
    /// </summary>
    public ObservableCollection<ColumnPropertyWrapper> ColumnsSourceRight { get; set; } =
        new ObservableCollection<ColumnPropertyWrapper>();

    /// <summary>
    /// A collection that has been filtered to display only the configurations intended for the right side of the measuring wheel, the default model is with the sensor on the left side.
    /// </summary>
    public ListCollectionView RightCollection { get; }

    /// <summary>
    /// A collection that has been filtered to display only the configurations intended for the left side of the measuring wheel, the default model is with the sensor on the left side.
    /// </summary>
    public ListCollectionView LeftCollection { get; }

    #endregion

    #region construction and destruction

    /// <summary>
    /// Creates a new instance.
    /// </summary>
    /// <param name="setupTable">The setup table view model.</param>
    public SetupTableYarnMeasureWheelViewModel(SetupTable<SetupTableItemYarnMeasureWheel> setupTable)
        : base(setupTable) {
        // Items is filled before the views are created, so both filtered views see every row of
        // the table from the start.
        foreach (var item in SetupTable.Items) {
            Items.Add(item);
        }

        // Both views wrap the same Items collection; only their Filter differs. ListCollectionView
        // runs the filter when items are added or the view is refreshed. It does not run it when
        // IsLeft changes on an item that is already there, so such an item stays in its old view
        // until a refresh.
        LeftCollection = new ListCollectionView(Items) {
            Filter = LeftFilter
        };

        // Together with LeftCollection this splits the rows: each SetupTableItemYarnMeasureWheel
        // passes exactly one of the two filters.
        RightCollection = new ListCollectionView(Items) {
            Filter = RightFilter
        };

        #region Left side config

        // Each column's path comes from a lambda over DummyItem rather than a string literal. A
        // renamed item property therefore fails at compile time instead of leaving a dead binding.
        // The Columns value identifies the column, and the right grid reuses the same identifiers.
        ColumnsSourceLeft.Add(new TextColumnPropertyWrapper(Columns.Index) {
            Binding = NameOf(() => DummyItem.Index),
            ColumnProperties = {
                TranslationKey = "Tables_YarnMeasureWheel_Column_MainIndex",
                TranslationToolTipKey = "Tables_YarnMeasureWheel_Column_MainIndex_ToolTip"
            }
        });

        // The combo box lists the KeyValuePairs from PossibleYarnCarrier. SelectedValuePath is
        // Key, so the pair's key, not its string value, is written back to YYarnCarrierKey.
        ColumnsSourceLeft.Add(new ComboBoxColumnPropertyWrapper(Columns.Yc) {
            Binding = NameOf(() => DummyItem.YYarnCarrierKey),
            ItemsSourceBindingPath = NameOf(() => DummyItem.PossibleYarnCarrier),
            SelectedValuePath = nameof(KeyValuePair<object, string>.Key),
            ComboBoxItemTemplateSelector = (DataTemplateSelector)ComboBoxSelectorResource.YarnMeasurementWheelYCUComboBoxDataTemplateSelector,
            ColumnProperties = {
                TranslationKey = "Tables_YarnMeasureWheel_Column_YC",
                TranslationToolTipKey = "Tables_YarnMeasureWheel_Column_YC_ToolTip"
            }
        });

        // Works like the YC column but takes its choices from PossibleYarnCarrierUnit and writes
        // the chosen key into YCUNumber. It uses the same template selector as the YC column.
        ColumnsSourceLeft.Add(new ComboBoxColumnPropertyWrapper(Columns.Ycu) {
            Binding = NameOf(() => DummyItem.YCUNumber),
            ItemsSourceBindingPath = NameOf(() => DummyItem.PossibleYarnCarrierUnit),
            SelectedValuePath = nameof(KeyValuePair<object, string>.Key),
            ComboBoxItemTemplateSelector = (DataTemplateSelector)ComboBoxSelectorResource.YarnMeasurementWheelYCUComboBoxDataTemplateSelector,
            ColumnProperties = {
                TranslationKey = "Tables_YarnMeasureWheel_Column_YCU",
                TranslationToolTipKey = "Tables_YarnMeasureWheel_Column_YC_ToolTip"
            }
        });

        // DecimalPlaces and StepSize agree, so one step moves the last shown digit, for example
        // from 1.25 to 1.26. CanBeNull is false, so the cell needs a value within the ValueRanges
        // bounds.
        ColumnsSourceLeft.Add(new NumberColumnPropertyWrapper(Columns.Correction) {
            Binding = NameOf(() => DummyItem.Correction),
            DecimalPlaces = 2,
            CanBeNull = false,
            MaxValue = ValueRanges.Table_YarnMeasureWheel_Correction_MaxValue,
            MinValue = ValueRanges.Table_YarnMeasureWheel_Correction_MinValue,
            StepSize = 0.01,
            CellProperties = {
                        HorizontalAlignment = HorizontalAlignment.Right
                     },
            ColumnProperties = {
                TranslationKey = "Tables_YarnMeasureWheel_Column_CorrectionToLeft",
                TranslationToolTipKey = "Tables_YarnMeasureWheel_Column_CorrectionToLeft_ToolTip"
            }
        });

        // Last column of the left grid; the right grid adds the same column with the same shared
        // description translation keys.
        ColumnsSourceLeft.Add(new TextColumnPropertyWrapper(Columns.Description) {
            Binding = NameOf(() => DummyItem.Description),
            ColumnProperties = {
                TranslationKey = "DescriptionHeaderTables",
                TranslationToolTipKey = "DescriptionTooltipTables"
            }
        });

        #endregion

        #region Right side config

        // The right grid's columns mirror the left grid's one for one. Only the correction
        // column's translation keys differ.
        ColumnsSourceRight.Add(new TextColumnPropertyWrapper(Columns.Index) {
            Binding = NameOf(() => DummyItem.Index),
            ColumnProperties = {
                TranslationKey = "Tables_YarnMeasureWheel_Column_MainIndex",
                TranslationToolTipKey = "Tables_YarnMeasureWheel_Column_MainIndex_ToolTip"
            }
        });

        // Same carrier choice as in the left grid. It writes the selected key into YYarnCarrierKey
        // of the right-side item.
        ColumnsSourceRight.Add(new ComboBoxColumnPropertyWrapper(Columns.Yc) {
            Binding = NameOf(() => DummyItem.YYarnCarrierKey),
            ItemsSourceBindingPath = NameOf(() => DummyItem.PossibleYarnCarrier),
            SelectedValuePath = nameof(KeyValuePair<object, string>.Key),
            ComboBoxItemTemplateSelector = (DataTemplateSelector)ComboBoxSelectorResource.YarnMeasurementWheelYCUComboBoxDataTemplateSelector,
            ColumnProperties = {
                TranslationKey = "Tables_YarnMeasureWheel_Column_YC",
                TranslationToolTipKey = "Tables_YarnMeasureWheel_Column_YC_ToolTip"
            }
        });
        // Same carrier unit choice as in the left grid, writing the selected key into YCUNumber.
        ColumnsSourceRight.Add(new ComboBoxColumnPropertyWrapper(Columns.Ycu) {
            Binding = NameOf(() => DummyItem.YCUNumber),
            ItemsSourceBindingPath = NameOf(() => DummyItem.PossibleYarnCarrierUnit),
            SelectedValuePath = nameof(KeyValuePair<object, string>.Key),
            ComboBoxItemTemplateSelector = (DataTemplateSelector)ComboBoxSelectorResource.YarnMeasurementWheelYCUComboBoxDataTemplateSelector,
            ColumnProperties = {
                TranslationKey = "Tables_YarnMeasureWheel_Column_YCU",
                TranslationToolTipKey = "Tables_YarnMeasureWheel_Column_YC_ToolTip"
            }
        });

        // Binds the same Correction property with the same range and precision as the left grid.
        // Only the header and tooltip keys name the correction toward the right.
        ColumnsSourceRight.Add(new NumberColumnPropertyWrapper(Columns.Correction) {
            Binding = NameOf(() => DummyItem.Correction),
            DecimalPlaces = 2,
            CanBeNull = false,
            MaxValue = ValueRanges.Table_YarnMeasureWheel_Correction_MaxValue,
            MinValue = ValueRanges.Table_YarnMeasureWheel_Correction_MinValue,
            StepSize = 0.01,
            CellProperties = {
                        HorizontalAlignment = HorizontalAlignment.Right
                     },
            ColumnProperties = {
                TranslationKey = "Tables_YarnMeasureWheel_Column_CorrectionToRight",
                TranslationToolTipKey = "Tables_YarnMeasureWheel_Column_CorrectionToRight_ToolTip"
            }
        });

        // Closes the right grid's column list, which has the same five columns in the same order
        // as the left grid's.
        ColumnsSourceRight.Add(new TextColumnPropertyWrapper(Columns.Description) {
            Binding = NameOf(() => DummyItem.Description),
            ColumnProperties = {
                TranslationKey = "DescriptionHeaderTables",
                TranslationToolTipKey = "DescriptionTooltipTables"
            }
        });

        #endregion
    }

    #endregion

    #region private methods

    /// <summary>
    /// Filter method for the left collection of yarn measure wheel configurations.
    /// </summary>
    private bool LeftFilter(object obj) {
        // The type test keeps any object that is not a yarn measure wheel item out of the left
        // view; IsLeft true selects the left side.
        return obj is SetupTableItemYarnMeasureWheel item && item.IsLeft;
    }

    /// <summary>
    /// Filter method for the right collection of yarn measure wheel configurations.
    /// </summary>
    private bool RightFilter(object obj) {
        // Every yarn measure wheel item with IsLeft false shows here, so an item never sits in
        // both views or in neither.
        return obj is SetupTableItemYarnMeasureWheel item && !item.IsLeft;
    }

    #endregion

    /// <summary>
    /// Identifiers for columns of this table view model.
    /// </summary>
    enum Columns {
        /// <summary>
        /// The index column.
        /// </summary>
        Index,

        /// <summary>
        /// The YC-column.
        /// </summary>
        Yc,

        /// <summary>
        /// The YCU-column.
        /// </summary>
        Ycu,

        /// <summary>
        /// The correction column.
        /// </summary>
        Correction,

        /// <summary>
        /// The description column.
        /// </summary>
        Description
    }
}
