/*
 * Builds the grid for YPI items. The constructor copies the setup table's items into Items and
 * then registers six columns in the order of the Columns enum: an index, a left width and height
 * offset, a right width and height offset, and a description. Each of the four numeric columns
 * shows and accepts one decimal place. Each takes its step, minimum and maximum from its own group
 * of SetupRanges constants, so limits can be changed per column without touching the others.
 */
using System.Windows;

using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Framework;

namespace Phx.Components.SetupEditor.ViewModel.Table.Ypi;

/// <summary>
/// This class is the view model of the YPI positions table.
/// </summary>
[HelpTopic(HelpTopicId.YarnFeederPositionsTableYPI)]
public sealed class SetupTableYpiViewModel : SetupTableBaseViewModel<SetupTableItemYpi>
{
    /// <summary>
    /// Defines the columns of the setup table.
    /// </summary>
    private enum Columns
    {
        /// <summary>
        /// The index column.
        /// </summary>
        Index,
        /// <summary>
        /// The engaging width left column.
        /// </summary>
        EngagingWidthLeft,
        /// <summary>
        /// The height offset to left column.
        /// </summary>
        HeightOffsetToLeft,
        /// <summary>
        /// The engaging width right column.
        /// </summary>
        EngagingWidthRight,
        /// <summary>
        /// The height offset to right column.
        /// </summary>
        HeightOffsetToRight,
        /// <summary>
        /// The description column.
        /// </summary>
        Description
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SetupTableYpiViewModel"/> class.
    /// </summary>
    /// <param name="setupTable">The setup table.</param>
    public SetupTableYpiViewModel(SetupTable<SetupTableItemYpi> setupTable) : base(setupTable)
    {
        // Items mirrors the setup table's items in their stored order before any column is
        // defined.
        foreach (var setupTableItemYpi in SetupTable.Items)
        {
            Items.Add(setupTableItemYpi);
        }

        #region Setup columns

        // Unlike a plain display column, this index can't be null and stays editable.
        // ValidationBindingPath points the cell's validation state at the separate IndexValidation
        // property of each item, so the displayed value and its error state come from two
        // different properties.
        ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Index)
        {
            Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.Index),
            CanBeNull = false,
            ValidationBindingPath = UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.IndexValidation),
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Right,
            },
            ColumnProperties =
            {
                TranslationKey = "YPIIndexHeaderTables",
                TranslationToolTipKey = "IndexLineTableHeader"
            }
        });

        // StringFormat and DecimalPlaces = 1 work as a pair: one fixes how the value is shown, the
        // other how precisely it can be entered. Changing one without the other makes the display
        // and the input disagree. The limits come from the MeshWidthToLeft constants even though
        // the column binds EngagingWidthLeft.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.EngagingWidthLeft)
        {
            Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.EngagingWidthLeft),
            StringFormat = stringFormatOneDigit,
            DecimalPlaces = 1,
            StepSize = SetupRanges.Table_YarnCarrier_YPI_MeshWidthToLeft_Increment,
            MaxValue = SetupRanges.Table_YarnCarrier_YPI_MeshWidthToLeft_MaxValue,
            MinValue = SetupRanges.Table_YarnCarrier_YPI_MeshWidthToLeft_MinValue,
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Right,
            },
            ColumnProperties =
            {
                TranslationKey = "EngagingWidthLeftHeaderTables",
                TranslationToolTipKey = "EngagingWidthLeftTooltipTables",
            }
        });

        // Same one-decimal setup, with step and limits taken from the HeightOffsetToLeft
        // constants.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.HeightOffsetToLeft)
        {
            Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.HeightOffsetToLeft),
            StringFormat = stringFormatOneDigit,
            DecimalPlaces = 1,
            StepSize = SetupRanges.Table_YarnCarrier_YPI_HeightOffsetToLeft_Increment,
            MaxValue = SetupRanges.Table_YarnCarrier_YPI_HeightOffsetToLeft_MaxValue,
            MinValue = SetupRanges.Table_YarnCarrier_YPI_HeightOffsetToLeft_MinValue,
            CellProperties = { HorizontalAlignment = HorizontalAlignment.Right, },
            ColumnProperties =
            {
                TranslationKey = "HeightOffsetToLeftHeaderTables",
                TranslationToolTipKey = "HeightOffsetToLeftTooltipTables",
            }
        });

        // Mirrors the left width column and takes its step and limits from the MeshWidthToRight
        // constants.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.EngagingWidthRight)
        {
            Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.EngagingWidthRight),
            StringFormat = stringFormatOneDigit,
            DecimalPlaces = 1,
            StepSize = SetupRanges.Table_YarnCarrier_YPI_MeshWidthToRight_Increment,
            MaxValue = SetupRanges.Table_YarnCarrier_YPI_MeshWidthToRight_MaxValue,
            MinValue = SetupRanges.Table_YarnCarrier_YPI_MeshWidthToRight_MinValue,
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Right,
            },
            ColumnProperties =
            {
                TranslationKey = "EngagingWidthRightHeaderTables",
                TranslationToolTipKey = "EngagingWidthRightTooltipTables",
            }
        });

        // Mirrors the left height offset column, with step and limits from the HeightOffsetToRight
        // constants.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.HeightOffsetToRight)
        {
            Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.HeightOffsetToRight),
            StringFormat = stringFormatOneDigit,
            DecimalPlaces = 1,
            StepSize = SetupRanges.Table_YarnCarrier_YPI_HeightOffsetToRight_Increment,
            MaxValue = SetupRanges.Table_YarnCarrier_YPI_HeightOffsetToRight_MaxValue,
            MinValue = SetupRanges.Table_YarnCarrier_YPI_HeightOffsetToRight_MinValue,
            CellProperties = { HorizontalAlignment = HorizontalAlignment.Right, },
            ColumnProperties =
            {
                TranslationKey = "HeightOffsetToRightHeaderTables",
                TranslationToolTipKey = "HeightOffsetToRightTooltipTables",
            }
        });

        // The description column is added last, so it appears after the numeric pairs in the grid.
        // It has no alignment or editability settings and keeps the wrapper's defaults for both.
        ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Description)
        {
            Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.Description),
            ColumnProperties =
            {
                TranslationKey = "DescriptionHeaderTables",
                TranslationToolTipKey = "DescriptionTooltipTables",
            }
        });

        #endregion
    }
}
