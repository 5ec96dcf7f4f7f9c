/*
 * Builds the grid view model for the second stitch length table. The constructor copies each table
 * item into Items and then adds an index column, a value column and a description column, in that
 * order. Unlike the first stitch length view model, it takes no parent view model and has no unit
 * switch, so its value column is the same every time.
 */
using System.Windows;
using Phx.Components.SetupEditor.SetupProject;
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Framework;
// other version (unused here): using SelectionUnit = Phx.Components.SetupEditor.SetupProject.Setup.Settings.SelectionUnit;

namespace Phx.Components.SetupEditor.ViewModel.Table.StitchLengthSecond;

[HelpTopic(HelpTopicId.ST1_Table_Stitch_Length_Second)]
public sealed class SetupTableStitchLengthSecondViewModel : SetupTableBaseViewModel<SetupTableItemStitchLengthSecond>
{
    #region Columns
    /// <summary>
    /// Column keys. There is a single value column, so no millimetre variant exists here.
    /// </summary>
    private enum Columns
    {
        Index,
        Value,
        Description
    }
    #endregion
    #region Constructors

    public SetupTableStitchLengthSecondViewModel(SetupTable<SetupTableItemStitchLengthSecond> setupTable) : base(setupTable)
    {
        // Items keep the table's stored order. An empty table still gets all three columns.
        foreach (SetupTableItemStitchLengthSecond item in SetupTable.Items)
        {
            Items.Add(item);
        }

        // Different order than setup for usability of table view
        ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Index)
        {
            Binding = Property.NameOf(() => DummyItem.Index),
            CanBeNull = false,
            ValidationBindingPath = Property.NameOf(() => DummyItem.IndexValidation),
            CellProperties = { HorizontalAlignment = HorizontalAlignment.Right },
            ColumnProperties =
            {
                TranslationKey = SetupEditorDictionaryConstants.NPSIndexHeaderTables,
                TranslationToolTipKey = SetupEditorDictionaryConstants.IndexLineTableHeader
            }
        });

        // The limits are fixed literals rather than SetupRanges entries: -8 up to 0 in steps of
        // 0.1, shown with one decimal. Stepping up once from -8 gives -7.9, and the range holds 81
        // values.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.Value)
        {
            Binding = Property.NameOf(() => DummyItem.Value),
            DecimalPlaces = 1,
            MaxValue = 0,
            MinValue = -8,
            StepSize = 0.1,
            StringFormat = "0.0",
            CellProperties = { HorizontalAlignment = HorizontalAlignment.Right },
            ColumnProperties =
            {
                TranslationKey = SetupEditorDictionaryConstants.NPSValueHeaderTables,
                TranslationToolTipKey = SetupEditorDictionaryConstants.NPSValueTooltipTables
            }
        });

        // Description is free text with no null rule or validation path.
        ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Description)
        {
            Binding = Property.NameOf(() => DummyItem.Description),
            ColumnProperties =
            {
                TranslationKey = SetupEditorDictionaryConstants.DescriptionHeaderTables,
                TranslationToolTipKey = SetupEditorDictionaryConstants.DescriptionTooltipTables
            }
        });
    }



    #endregion
}
