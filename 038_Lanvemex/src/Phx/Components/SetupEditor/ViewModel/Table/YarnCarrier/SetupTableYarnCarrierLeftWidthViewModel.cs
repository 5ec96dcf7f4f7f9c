/*
 * Builds the grid model for the yarn-carrier left width table. The constructor first copies the
 * setup table's items into Items, then adds four column definitions in a fixed order. The first is
 * a combo box for the carrier name, whose choices come from each row's PossibleYarnCarrier. The
 * next two are numeric engaging width columns labelled Oa and Ob, limited to -8 to 8 in steps of
 * 0.5 with one decimal. The last is a free-text description, and each column is tagged with a
 * member of the private Columns enum.
 */
using System;
using System.ComponentModel;

using ActiproSoftware.Windows.Controls.Grids;

using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.VmControls.Resources;

namespace Phx.Components.SetupEditor.ViewModel.Table.YarnCarrier
{
    /// <summary>
    /// View model to handle the left width of the yarn-carrier depending on the front/back width.
    /// </summary>
    public sealed class SetupTableYarnCarrierLeftWidthViewModel : SetupTableBaseViewModel<SetupTableItemYarnCarrierLeftWidth>
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="SetupTableYarnCarrierLeftWidthViewModel" /> class.
        /// </summary>
        public SetupTableYarnCarrierLeftWidthViewModel(SetupTable<SetupTableItemYarnCarrierLeftWidth> setupTable)
            : base(setupTable)
        {
            // Items is filled before any column exists, in the order SetupTable.Items yields them;
            // an empty table gives a grid with headers and no rows.
            foreach (var i in this.SetupTable.Items)
            {
                this.Items.Add(i);
            }

            // The cell shows the row's Name, while the list of choices is read through the
            // PossibleYarnCarrier path, so each row supplies its own options; the shared template
            // selector decides how each choice is drawn.
            this.ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(Columns.Index)
            {
                Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.Name),
                ItemsSourceBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.PossibleYarnCarrier),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.YarnCarrierYCUComboBoxDataTemplateSelector,
                ColumnProperties =
                {
                    TranslationKey = "Table_Yc_Column_YarnCarrierSintralName_Header",
                    TranslationToolTipKey = "Table_Yc_Column_YarnCarrierSintralName_ToolTip"
                }
            });

            // Left Wheel Holder / Right Wheel Holder
            var engagingWheelHolderHorizontalBindingLeft = new NumberColumnPropertyWrapper(Columns.EngagingWidthLeft)
            {
                Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.EngagingWidthLeft),
                // Note: at least 8 is needed for NP582
                MinValue = -8,
                MaxValue = 8,
                StepSize = 0.5,
                DecimalPlaces = 1,
                StringFormat = stringFormatOneDigit,
                CellProperties =
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                },
                ColumnProperties =
                {
                    LocalizedName = "Oa"
                }
            };
            // With -8 to 8 and a step of 0.5 the range holds 33 values, from -8.0 through 0.0 to
            // 8.0, and one decimal place is enough to show each half step.
            this.ColumnsSource.Add(engagingWheelHolderHorizontalBindingLeft);

            // The right width repeats the left column's limits and format and differs only in its
            // bound property and its fixed label Ob, so a change to one range should be mirrored
            // here to keep the pair alike.
            var engagingWheelHolderHorizontalBindingRight = new NumberColumnPropertyWrapper(Columns.EngagingWidthRight)
            {
                Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.EngagingWidthRight),
                MinValue = -8,
                MaxValue = 8,
                StepSize = 0.5,
                DecimalPlaces = 1,
                StringFormat = stringFormatOneDigit,
                CellProperties =
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                },
                ColumnProperties =
                {
                    LocalizedName = "Ob"
                }
            };
            this.ColumnsSource.Add(engagingWheelHolderHorizontalBindingRight);

            // The description is labelled through translation keys rather than a fixed name and
            // carries no range.
            this.ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Description)
            {
                Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.Description),
                ColumnProperties =
                {
                    TranslationKey = "DescriptionHeaderTables",
                    TranslationToolTipKey = "DescriptionTooltipTables"
                }
            });
        }

        #region Column Enum
        /// <summary>
        /// Enumerates the columns.
        /// </summary>
        private enum Columns
        {
            Index,
            EngagingWidthLeft,
            EngagingWidthRight,
            CabinetWidth,
            Description,
        }

        #endregion
    }
}
