/*
 * Builds the grid model for the yarn-carrier table. The constructor copies the setup table's items
 * into Items, then adds five columns in a fixed order. The carrier name is shown read-only, and
 * the engaging widths Ua and Ub take their limits and step from SetupRanges; both are hidden when
 * the project's visibility flags mark an ADF machine. The clamping depth column Ncc takes its own
 * SetupRanges limits, a description column closes the row, and the Columns enum tags each
 * definition.
 */
using System;
using System.ComponentModel;

using ActiproSoftware.Windows.Controls.Grids;

using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;

namespace Phx.Components.SetupEditor.ViewModel.Table.YarnCarrier
{
    /// <summary>
    /// View model to handle the yarn-carrier
    /// </summary>
    public sealed class SetupTableYarnCarrierViewModel : SetupTableBaseViewModel<SetupTableItemYarnCarrier>
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="SetupTableYarnCarrierViewModel" /> class.
        /// </summary>
        public SetupTableYarnCarrierViewModel(SetupTable<SetupTableItemYarnCarrier> setupTable)
            : base(setupTable)
        {
            // Rows are copied once here, and their order and count follow SetupTable.Items at
            // construction time.
            foreach (var i in this.SetupTable.Items)
            {
                this.Items.Add(i);
            }

            // CanUserEdit is false, so the carrier name can be read but not changed in this grid;
            // it uses the same translation keys as the name combo box in the left width table.
            this.ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Index)
            {
                Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.Name),
                CellProperties =
                {
                    CanUserEdit = false
                },
                ColumnProperties =
                {
                    TranslationKey = "Table_Yc_Column_YarnCarrierSintralName_Header",
                    TranslationToolTipKey = "Table_Yc_Column_YarnCarrierSintralName_ToolTip"
                }
            });

            // IsVisible is a plain bool computed once here from IsAdfMachine, so the column keeps
            // the state the project had when this view model was built; for an ADF machine both Ua
            // and Ub are hidden while the clamping depth column stays visible.
            this.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.EngagingWidthLeft)
            {
                Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.EngagingWidthLeft),
                MinValue = Phx.Framework.SetupRanges.Table_YarnCarrier_Engaging_Ua_MinValue,
                MaxValue = Phx.Framework.SetupRanges.Table_YarnCarrier_Engaging_Ua_MaxValue,
                StepSize = Phx.Framework.SetupRanges.Table_YarnCarrier_Engaging_Ua_Increment,
                DecimalPlaces = 1,
                StringFormat = stringFormatOneDigit,
                CellProperties =
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                },
                ColumnProperties =
                {
                    LocalizedName = "Ua",
                    IsVisible = !this.SetupTable.SetupProjectData.Visibility.IsAdfMachine
                }
            });

            // Ub reads its own Ub min, max and increment constants, so the right width can be
            // given different limits from Ua without touching this code.
            this.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.EngagingWidthRight)
            {
                Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.EngagingWidthRight),
                MinValue = Phx.Framework.SetupRanges.Table_YarnCarrier_Engaging_Ub_MinValue,
                MaxValue = Phx.Framework.SetupRanges.Table_YarnCarrier_Engaging_Ub_MaxValue,
                StepSize = Phx.Framework.SetupRanges.Table_YarnCarrier_Engaging_Ub_Increment,
                DecimalPlaces = 1,
                StringFormat = stringFormatOneDigit,
                CellProperties =
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                },
                ColumnProperties =
                {
                    LocalizedName = "Ub",
                    IsVisible = !this.SetupTable.SetupProjectData.Visibility.IsAdfMachine
                }
            });

            //Clamping Depth
            this.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.NCCValue)
            {
                Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.NCCValue),
                MinValue = Phx.Framework.SetupRanges.Table_YarnCarrier_Engaging_ClampingDepth_MinValue,
                MaxValue = Phx.Framework.SetupRanges.Table_YarnCarrier_Engaging_ClampingDepth_MaxValue,
                StepSize = Phx.Framework.SetupRanges.Table_YarnCarrier_Engaging_ClampingDepth_Increment,
                CellProperties =
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                },
                ColumnProperties =
                {
                    LocalizedName = "Ncc"
                }
            });

            // Unlike the name column, the description does not set CanUserEdit to false, and it is
            // labelled through translation keys instead of a fixed name.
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
            /// <summary>
            /// NCCValue tags the clamping depth column, which sets neither DecimalPlaces nor
            /// StringFormat, unlike the two width columns.
            /// </summary>
            NCCValue,
            CabinetWidth,
            Description,
        }

        #endregion
    }
}
