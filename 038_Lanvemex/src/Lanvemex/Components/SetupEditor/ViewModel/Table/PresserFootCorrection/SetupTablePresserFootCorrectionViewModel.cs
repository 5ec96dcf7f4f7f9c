/*
 * Builds the grid model for a presser foot correction table. The constructor copies each table
 * item into Items in table order. It then adds six columns: a fixed-width index, four numeric
 * correction columns and a description. The four correction columns share the same range, step and
 * format and differ only in the bound property and the translation keys. Each block carries its
 * own copy of those settings, so a limit changed in one block stays unchanged in the others.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Framework;

namespace Phx.Components.SetupEditor.ViewModel.Table.PresserFootCorrection;

[HelpTopic(HelpTopicId.SetupPresserFootCorrectionTable)]
public sealed class SetupTablePresserFootCorrectionViewModel : SetupTableBaseViewModel<SetupTableItemPresserFootCorrection>
{
    public SetupTablePresserFootCorrectionViewModel(SetupTable<SetupTableItemPresserFootCorrection> tablePresserFootCorrection)
        : base(tablePresserFootCorrection)
    {
        // Rows are copied before the columns are defined and no item is filtered, so Items matches
        // SetupTable.Items one for one.
        foreach (SetupTableItemPresserFootCorrection item in SetupTable.Items)
        {
            Items.Add(item);
        }

        // Empty indexes are refused and errors come from IndexValidation. The column is fixed at
        // 55 device-independent pixels wide and cannot be resized.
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
                    TranslationKey = "ESCIIndexHeaderTables",
                    TranslationToolTipKey = "ESCIIndexTooltipTables",
                    Width = new DataGridLength(55),
                    CanUserResize = false,
                }
            }
        );

        // Corrections run from -120 to 120 in steps of 0.5, so the value moves 0, 0.5, 1.0 and so
        // on, and 480 steps cross the full range. Up to two decimals are allowed while the "0.0"
        // format shows one, so a stored 1.25 is displayed to one place only.
        ColumnsSource.Add(
            new NumberColumnPropertyWrapper(Columns.WPresserFootDown)
            {
                Binding = Property.NameOf(() => DummyItem.WPresserFootDownCorrectionNic32),
                DecimalPlaces = 2,
                MaxValue = 120,
                MinValue = -120,
                StepSize = 0.5,
                StringFormat = "0.0",
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                },
                ColumnProperties =
                {
                    TranslationKey = "SetupData_WPresserFootDownCorrection",
                    TranslationToolTipKey = "SetupData_Tooltip_WPresserFootDownCorrection",
                }
            }
        );

        // This column has the same limits, step and format as the W down column; only the binding
        // and the translation keys differ.
        ColumnsSource.Add(
            new NumberColumnPropertyWrapper(Columns.WPresserFootUp)
            {
                Binding = Property.NameOf(() => DummyItem.WPresserFootUpCorrectionNic32),
                DecimalPlaces = 2,
                MaxValue = 120,
                MinValue = -120,
                StepSize = 0.5,
                StringFormat = "0.0",
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                },
                ColumnProperties =
                {
                    TranslationKey = "SetupData_WPresserFootUpCorrection",
                    TranslationToolTipKey = "SetupData_Tooltip_WPresserFootUpCorrection",
                }
            }
        );

        // This column repeats the W columns' range of -120 to 120, step of 0.5 and "0.0" format,
        // here for the E down correction.
        ColumnsSource.Add(
            new NumberColumnPropertyWrapper(Columns.EPresserFootDown)
            {
                Binding = Property.NameOf(() => DummyItem.EPresserFootDownCorrectionNic32),
                DecimalPlaces = 2,
                MaxValue = 120,
                MinValue = -120,
                StepSize = 0.5,
                StringFormat = "0.0",
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                },
                ColumnProperties =
                {
                    TranslationKey = "SetupData_EPresserFootDownCorrection",
                    TranslationToolTipKey = "SetupData_Tooltip_EPresserFootDownCorrection",
                }
            }
        );

        // This column has the same settings again, for the E up correction, and is the last
        // numeric column before the description.
        ColumnsSource.Add(
            new NumberColumnPropertyWrapper(Columns.EPresserFootUp)
            {
                Binding = Property.NameOf(() => DummyItem.EPresserFootUpCorrectionNic32),
                DecimalPlaces = 2,
                MaxValue = 120,
                MinValue = -120,
                StepSize = 0.5,
                StringFormat = "0.0",
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                },
                ColumnProperties =
                {
                    TranslationKey = "SetupData_EPresserFootUpCorrection",
                    TranslationToolTipKey = "SetupData_Tooltip_EPresserFootUpCorrection",
                }
            }
        );

        // This column has no range, no non-null rule and no validation path set, unlike the index
        // and correction columns.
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
    /// There is one key per column, listed in the same order as the columns are added in the
    /// constructor.
    /// </summary>
    private enum Columns
    {
        Index,
        WPresserFootDown,
        WPresserFootUp,
        EPresserFootDown,
        EPresserFootUp,
        Description
    }
}
