/*
 * Builds the grid view model for the stitch length table of a setup file. The constructor copies
 * every item of the given table into Items. It then fills ColumnsSource with three columns in this
 * order: an index column, one value column and a description column. Which value column is used
 * depends on the parent's ShowStitchLengthInMm visibility flag, which is read while the view model
 * is built. Cells bind to properties of the item type by name.
 */
using System.Windows;
using Phx.Components.SetupEditor.SetupProject;
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Framework;
// other version (unused here): using SelectionUnit = Phx.Components.SetupEditor.SetupProject.Setup.Settings.SelectionUnit;

namespace Phx.Components.SetupEditor.ViewModel.Table.StitchLength;

[HelpTopic(HelpTopicId.ST1_Table_Stitch_Length)]
public sealed class SetupTableStitchLengthViewModel : SetupTableBaseViewModel<SetupTableItemStitchLength>
{
    #region Columns
    /// <summary>
    /// Keys passed to each column wrapper. Value and MmValue are alternatives, and the constructor
    /// adds only one of them.
    /// </summary>
    private enum Columns
    {
        Index,
        Value,
        MmValue,
        Description
    }
    #endregion

    #region Properties
    /// <summary>
    /// The owning file view model; the constructor reads the project visibility settings through it
    /// to choose the value column.
    /// </summary>
    public SetupFileViewModel ParentViewModel { get; }

        #endregion
    #region Constructors

    // ReSharper disable once SuggestBaseTypeForParameter
    public SetupTableStitchLengthViewModel(
        SetupFileViewModel parentViewModel,
        SetupTable<SetupTableItemStitchLength> setupTable)
        : base(setupTable)
    {
        ParentViewModel = parentViewModel;

        // Items keep the table's stored order. An empty table gives an empty grid, but all three
        // columns are still added.
        foreach (SetupTableItemStitchLength item in SetupTable.Items)
        {
            Items.Add(item);
        }

        // Different order than setup for usability of table view
        ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Index)
        {
            Binding = Property.NameOf(() => DummyItem.Index),
            CanBeNull = false,
            ValidationBindingPath = Property.NameOf(() => DummyItem.IndexValidation),
            CellProperties = {HorizontalAlignment = HorizontalAlignment.Right},
            ColumnProperties =
            {
                TranslationKey = SetupEditorDictionaryConstants.NPIndexHeaderTables,
                TranslationToolTipKey = SetupEditorDictionaryConstants.IndexLineTableHeader
            }
        });

        // When the flag is false, the column edits the raw NpValue within the NP limits and step
        // from SetupRanges. When it is true, the millimetre column below takes its place.
        if (!ParentViewModel.SetupProjectData.Visibility.ShowStitchLengthInMm)
        {
            // Positive and negative values both appear with two decimals, negative ones with their
            // minus sign, as in the stitch length group table.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.Value)
            {
                Binding = Property.NameOf(() => DummyItem.NpValue),
                DecimalPlaces = 2,
                StringFormat = stringFormatTwoDigits,
                MaxValue = SetupRanges.Table_StitchLength_NP_MaxValue,
                MinValue = SetupRanges.Table_StitchLength_NP_MinValue,
                StepSize = SetupRanges.Table_StitchLength_NP_Increment,
                CellProperties = {HorizontalAlignment = HorizontalAlignment.Right},
                ColumnProperties =
                {
                    TranslationKey = SetupEditorDictionaryConstants.SetupEditor_TableStitchLength_Column_NpValue,
                    TranslationToolTipKey =
                        SetupEditorDictionaryConstants.SetupEditor_TableStitchLength_Column_NpValue_Tooltip
                }
            });
        }
        else
        {
            // The millimetre view binds MmValue with two decimals and its own SetupRanges limits.
            // It uses the MmValue key, so it stays distinct from the raw value column.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.MmValue)
            {
                Binding =  Property.NameOf(() => DummyItem.MmValue),
                StringFormat = stringFormatTwoDigits,
                DecimalPlaces = 2,
                MaxValue = SetupRanges.Table_Cycle_Value_MaxValue,
                MinValue = SetupRanges.Table_Cycle_Value_MinValue,
                StepSize = SetupRanges.Table_Cycle_Value_Increment,
                CellProperties = { HorizontalAlignment = HorizontalAlignment.Right },
                ColumnProperties =
                {
                    TranslationKey = SetupEditorDictionaryConstants.SetupEditor_TableStitchLength_Column_MmValue,
                    TranslationToolTipKey =
                        SetupEditorDictionaryConstants.SetupEditor_TableStitchLength_Column_MmValue_Tooltip
                }
            });
        }

        // Description comes last and has no null rule or validation path, so it takes free text.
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
