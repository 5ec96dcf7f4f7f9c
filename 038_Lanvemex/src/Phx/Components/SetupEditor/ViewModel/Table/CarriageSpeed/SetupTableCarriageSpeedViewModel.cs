/*
 * Builds the grid view model for the carriage speed table. The constructor copies the given
 * table's items into the inherited Items collection and then adds three columns in a fixed order:
 * index, speed and description. Each column binds to a property of the inherited DummyItem by name
 * through Property.NameOf. Headers and tooltips are given as translation keys. The index column
 * may not be null, is validated through IndexValidation, and is editable only where
 * IsNotStandardMsec is true. Its width is fixed at 55.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Framework;

namespace Phx.Components.SetupEditor.ViewModel.Table.CarriageSpeed
{
    /// <summary>
    /// Ties this view model to the help topic named by this id.
    /// </summary>
    [HelpTopic(HelpTopicId.GeschwindigkeitenTabelleHilfethemaF1)]
    public sealed class SetupTableCarriageSpeedViewModel : SetupTableBaseViewModel<SetupTableItemCarriageSpeed>
    {
        #region Eigenschaften

        /// <summary>Die Spalten von <see cref="SetupTableBaseViewModel{TItem}.Items"/></summary>
        private enum Columns
        {
            /// <summary>
            /// Each value names one column wrapper, in the same order in which the constructor adds
            /// the columns.
            /// </summary>
            Index,
            Speed,
            Description
        }

        #endregion

        #region Konstruktoren / Destruktor

        public SetupTableCarriageSpeedViewModel(SetupTable<SetupTableItemCarriageSpeed> tableCarriageSpeed)
            : base(tableCarriageSpeed)
        {
            // The base constructor has already run with the table before this loop reads
            // SetupTable.Items. An empty table leaves Items empty, but all three columns are still
            // defined.
            foreach (SetupTableItemCarriageSpeed item in SetupTable.Items)
            {
                Items.Add(item);
            }

            // Spaltendefinition des DataGrids
            ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Index)
            {
                Binding = Property.NameOf(() => DummyItem.MsecIndexString),
                CanBeNull = false,
                ValidationBindingPath = Property.NameOf(() => DummyItem.IndexValidation),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    IsEnabledBindingPath = Property.NameOf(()=>DummyItem.IsNotStandardMsec)
                },
                ColumnProperties =
                {
                    TranslationKey = "MSECIndexHeaderTables",
                    TranslationToolTipKey = "IndexLineTableHeader",
                    Width = new DataGridLength(55),
                    CanUserResize = false
                }
            });

            // Speed cells are numeric, limited by the SetupRanges minimum and maximum and changed
            // in steps of its increment. With two decimal places and the format "0.00", a value of
            // 1.5 shows as 1.50.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.Speed)
            {
                Binding = Property.NameOf(() => DummyItem.Speed),
                DecimalPlaces = 2,
                MaxValue = SetupRanges.Table_CarriageSpeed_Speed_MaxValue,
                MinValue = SetupRanges.Table_CarriageSpeed_Speed_MinValue,
                StepSize = SetupRanges.Table_CarriageSpeed_Speed_Increment,
                StringFormat = "0.00",
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right
                },
                ColumnProperties =
                {
                    TranslationKey = "SpeedUnitHeaderTables",
                    TranslationToolTipKey = "SpeedUnitTooltipTables"
                }
            });

            // Description is free text, with no validation path and no null restriction, unlike
            // the index column.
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


        #endregion
    }
}
