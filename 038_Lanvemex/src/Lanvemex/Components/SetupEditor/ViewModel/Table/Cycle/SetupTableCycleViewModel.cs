/*
 * Builds the grid model for a cycle table. The constructor copies every item of the wrapped setup
 * table into Items, in table order, and then adds three column definitions: index, value and
 * description. Each column is bound to a property name taken from DummyItem. No state is kept
 * beyond what the constructor fills in, so rows and columns are fixed once construction finishes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Framework;

namespace Phx.Components.SetupEditor.ViewModel.Table.Cycle;

[HelpTopic(HelpTopicId.SetupCycleTable)]
public sealed class SetupTableCycleViewModel : SetupTableBaseViewModel<SetupTableItemCycle>
{
    public SetupTableCycleViewModel(SetupTable<SetupTableItemCycle> setupTable)
        : base(setupTable)
    {
        // Items is filled before any column is added, and nothing is filtered out, so rows keep
        // the same order as SetupTable.Items.
        foreach (SetupTableItemCycle item in SetupTable.Items)
        {
            Items.Add(item);
        }

        // The index cell refuses an empty value and reports its errors through IndexValidation;
        // the column cannot be resized.
        ColumnsSource.Add(
            new TextColumnPropertyWrapper(Columns.Index)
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
                    TranslationKey = "SetupEditor_TableCycle_Column_IndexName",
                    TranslationToolTipKey = "IndexLineTableHeader",
                    CanUserResize = false,
                }
            }
        );

        // Zero decimal places make the value a whole number. It is kept between the SetupRanges
        // cycle minimum and maximum and moves by the cycle increment.
        ColumnsSource.Add(
            new NumberColumnPropertyWrapper(Columns.Value)
            {
                Binding = Property.NameOf(() => DummyItem.Value),
                DecimalPlaces = 0,
                MaxValue = SetupRanges.Table_Cycle_Value_MaxValue,
                MinValue = SetupRanges.Table_Cycle_Value_MinValue,
                StepSize = SetupRanges.Table_Cycle_Value_Increment,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                },

                ColumnProperties =
                {
                    TranslationKey = "RSValueHeaderTables",
                    TranslationToolTipKey = "RSValueTooltipTables",
                }
            }
        );
        ColumnsSource.Add(
            new TextColumnPropertyWrapper(Columns.Description)
            {
                Binding = Property.NameOf(() => DummyItem.Description),
                ColumnProperties =
                {
                    TranslationKey = "DescriptionHeaderTables",
                    TranslationToolTipKey = "DescriptionTooltipTables",
                }
            }
        );
    }

    /// <summary>
    /// These are the keys handed to the column wrappers, with one member for each of the three
    /// columns.
    /// </summary>
    private enum Columns
    {
        Index,
        Value,
        Description,
    }
}
