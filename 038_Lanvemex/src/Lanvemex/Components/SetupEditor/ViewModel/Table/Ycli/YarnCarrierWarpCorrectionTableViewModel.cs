/*
 * Defines the columns of a grid that edits yarn carrier correction values and holds the rows that
 * grid shows. The constructor starts with an empty CorrectionValues collection and fills
 * ColumnsSource once through CreateColumns, so the column list is fixed for the life of the
 * instance. Each column binds to one property of SetupTableItemYcliCorrectionValue by name, takes
 * its limits from ValueRanges and its header and tooltip texts from translation keys. The
 * CorrectionValues setter replaces the rows as a whole, and the columns stay in place because they
 * do not depend on the rows.
 */
using System;
using System.Collections.ObjectModel;
using Phx.Components.Infrastructure;
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.SetupEditor.ViewModel.Table.Ycli;

/// <summary>
/// Has no base type; it exposes only the column definitions and the row collection for a grid to
/// bind to.
/// </summary>
[HelpTopic(HelpTopicId.Table)]
public sealed class YarnCarrierWarpCorrectionTableViewModel
{
    /// <summary>
    /// The columns source.
    /// </summary>
    public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; } = [];

    /// <summary>
    /// Initializes a new instance of the <see cref="YarnCarrierWarpCorrectionTableViewModel" /> class.
    /// </summary>
    public YarnCarrierWarpCorrectionTableViewModel()
    {
        // Starts empty so a caller can add rows or bind before any values are assigned; a later
        // set of CorrectionValues replaces this collection.
        CorrectionValues = [];

        // Must run only once per instance, because CreateColumns appends to ColumnsSource without
        // clearing it; a second call would duplicate all ten columns.
        CreateColumns();
    }

    /// <summary>
    /// Gets or sets the correction values.
    /// </summary>
    public ObservableCollection<SetupTableItemYcliCorrectionValue> CorrectionValues { get; set; }

    /// <summary>
    /// Adds ten columns in display order: the name, horizontal left and right corrections, the
    /// vertical correction with its laying start and end values, the swing correction with its
    /// laying start and end values, and the autarkic speed. Only the name column sets CanUserEdit
    /// to false; each of the other columns carries MinValue and MaxValue limits from ValueRanges.
    /// </summary>
    private void CreateColumns()
    {
        // Never assigned; it only gives the NameOf lambdas a typed target, so each binding path
        // comes from the real property name and follows a rename.
        SetupTableItemYcliCorrectionValue? dummyItem = null;
        // Custom .NET format with a positive and a negative section, one decimal each: 2.5 shows
        // as "2.5" and -2.5 as "-2.5"; zero uses the first section and shows "0.0".
        const string cStringFormat1 = "0.0;-0.0";
        // Three sections: positive values get two decimals (1.5 shows "1.50"), a negative value
        // shows only "-" because that section has no digit placeholder, and zero shows "0.00".
        const string cStringFormat2 = "0.00;-;0.00";

        // Identifies the row; CanUserEdit false keeps the name fixed while the correction values
        // beside it are edited.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.Name)
                          {
                              Binding = Property.NameOf(() => dummyItem.Name),
                              CellProperties =
                              {
                                  CanUserEdit = false
                              },
                              ColumnProperties =
                              {
                                  TranslationKey = "Table_Ycli_Column_YarnCarrierSintralName_Header",
                                  TranslationToolTipKey = "Table_Ycli_Column_YarnCarrierSintralName_ToolTip"
                              }
                          });
        // Horizontal left correction, limited by the Kla range; DecimalPlaces 1 and StepSize 0.1
        // match the one-decimal format, so one step moves the shown digit by one, e.g. 1.2 to 1.3.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.CorrectionValueHorizontalLeft)
                          {
                              Binding = Property.NameOf(() => dummyItem.CorrectionValueHorizontalLeft),
                              MinValue = ValueRanges.Table_Ycli_Kla_MinValue,
                              MaxValue = ValueRanges.Table_Ycli_Kla_MaxValue,
                              DecimalPlaces = 1,
                              StepSize = 0.1,
                              StringFormat = cStringFormat1,
                              CellProperties =
                              {
                                  HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                              },
                              ColumnProperties =
                              {
                                  TranslationKey = "KLAHeaderSubtables",
                                  TranslationToolTipKey = "KLATooltipSubtables"
                              }
                          });
        // Horizontal right correction, limited by its own Klb range rather than the Kla range used
        // for the left side.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.CorrectionValueHorizontalRight)
                          {
                              Binding = Property.NameOf(() => dummyItem.CorrectionValueHorizontalRight),
                              MinValue = ValueRanges.Table_Ycli_Klb_MinValue,
                              MaxValue = ValueRanges.Table_Ycli_Klb_MaxValue,
                              DecimalPlaces = 1,
                              StepSize = 0.1,
                              StringFormat = cStringFormat1,
                              CellProperties =
                              {
                                  HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                              },
                              ColumnProperties =
                              {
                                  TranslationKey = "KLBHeaderSubtables",
                                  TranslationToolTipKey = "KLBTooltipSubtables"
                              }
                          });
        // This column and the two laying columns after it share the CorrectionVertical range, so
        // changing that range affects all three.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.CorrectionValueVertical)
                          {
                              Binding = Property.NameOf(() => dummyItem.CorrectionValueVertical),
                              MinValue = ValueRanges.Table_Ycli_CorrectionVertical_MinValue,
                              MaxValue = ValueRanges.Table_Ycli_CorrectionVertical_MaxValue,
                              DecimalPlaces = 1,
                              StepSize = 0.1,
                              StringFormat = cStringFormat1,
                              CellProperties =
                              {
                                  HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                              },
                              ColumnProperties =
                              {
                                  TranslationKey = "YCLI_Column_CorrectionValueVertical",
                                  TranslationToolTipKey = "YCLI_Column_CorrectionValueVertical_ToolTip"
                              }
                          });
        // Vertical correction at the laying start, with the same limits, step and format as the
        // column above.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.CorrectionValueVerticalLayingStart)
                          {
                              Binding = Property.NameOf(() => dummyItem.CorrectionValueVerticalLayingStart),
                              MinValue = ValueRanges.Table_Ycli_CorrectionVertical_MinValue,
                              MaxValue = ValueRanges.Table_Ycli_CorrectionVertical_MaxValue,
                              DecimalPlaces = 1,
                              StepSize = 0.1,
                              StringFormat = cStringFormat1,
                              CellProperties =
                              {
                                  HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                              },
                              ColumnProperties =
                              {
                                  TranslationKey = "YCLI_Column_CorrectionValueVerticalLayingStart",
                                  TranslationToolTipKey = "YCLI_Column_CorrectionValueVerticalLayingStart_ToolTip"
                              }
                          });
        // Vertical correction at the laying end; it completes the vertical group of three columns.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.CorrectionValueVerticalLayingEnd)
                          {
                              Binding = Property.NameOf(() => dummyItem.CorrectionValueVerticalLayingEnd),
                              MinValue = ValueRanges.Table_Ycli_CorrectionVertical_MinValue,
                              MaxValue = ValueRanges.Table_Ycli_CorrectionVertical_MaxValue,
                              DecimalPlaces = 1,
                              StepSize = 0.1,
                              StringFormat = cStringFormat1,
                              CellProperties =
                              {
                                  HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                              },
                              ColumnProperties =
                              {
                                  TranslationKey = "YCLI_Column_CorrectionValueVerticalLayingEnd",
                                  TranslationToolTipKey = "YCLI_Column_CorrectionValueVerticalLayingEnd_ToolTip"
                              }
                          });
        // Swing correction; it and its two laying columns share the CorrectionSwing range.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.CorrectionSwing)
                          {
                              Binding = Property.NameOf(() => dummyItem.CorrectionSwing),
                              MinValue = ValueRanges.Table_Ycli_CorrectionSwing_MinValue,
                              MaxValue = ValueRanges.Table_Ycli_CorrectionSwing_MaxValue,
                              DecimalPlaces = 1,
                              StepSize = 0.1,
                              StringFormat = cStringFormat1,
                              CellProperties =
                              {
                                  HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                              },
                              ColumnProperties =
                              {
                                  TranslationKey = "YCLI_Column_CorrectionSwing",
                                  TranslationToolTipKey = "YCLI_Column_CorrectionSwing_ToolTip"
                              }
                          });
        // Swing correction at the laying start, with the same limits, step and format as the plain
        // swing column.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.CorrectionSwingLayingStart)
                          {
                              Binding = Property.NameOf(() => dummyItem.CorrectionSwingLayingStart),
                              MinValue = ValueRanges.Table_Ycli_CorrectionSwing_MinValue,
                              MaxValue = ValueRanges.Table_Ycli_CorrectionSwing_MaxValue,
                              DecimalPlaces = 1,
                              StepSize = 0.1,
                              StringFormat = cStringFormat1,
                              CellProperties =
                              {
                                  HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                              },
                              ColumnProperties =
                              {
                                  TranslationKey = "YCLI_Column_CorrectionSwingLayingStart",
                                  TranslationToolTipKey = "YCLI_Column_CorrectionSwingLayingStart_ToolTip"
                              }
                          });
        // Swing correction at the laying end, closing the swing group.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.CorrectionSwingLayingEnd)
                          {
                              Binding = Property.NameOf(() => dummyItem.CorrectionSwingLayingEnd),
                              MinValue = ValueRanges.Table_Ycli_CorrectionSwing_MinValue,
                              MaxValue = ValueRanges.Table_Ycli_CorrectionSwing_MaxValue,
                              DecimalPlaces = 1,
                              StepSize = 0.1,
                              StringFormat = cStringFormat1,
                              CellProperties =
                              {
                                  HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                              },
                              ColumnProperties =
                              {
                                  TranslationKey = "YCLI_Column_CorrectionSwingLayingEnd",
                                  TranslationToolTipKey = "YCLI_Column_CorrectionSwingLayingEnd_ToolTip"
                              }
                          });
        // Uses two decimals with step 0.05 and the three-section format, so 0.75 steps to 0.80 and
        // is shown as "0.80"; a negative value would show only "-".
        ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.AutarcicSpeed)
                          {
                              Binding = Property.NameOf(() => dummyItem.AutarcicSpeed),
                              MinValue = ValueRanges.Table_Ycli_CarriageSpeedAutarkic_MinValue,
                              MaxValue = ValueRanges.Table_Ycli_CarriageSpeedAutarkic_MaxValue,
                              DecimalPlaces = 2,
                              StepSize = 0.05,
                              StringFormat = cStringFormat2,
                              CellProperties =
                              {
                                  HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                              },
                              ColumnProperties =
                              {
                                  TranslationKey = "TableYCLI_Column_CarriageSpeedAutarkic",
                                  TranslationToolTipKey = "TableYCLI_Column_CarriageSpeedAutarkic_ToolTip"
                              }
                          });
    }

    /// <summary>
    /// Ids handed to each column wrapper; from Name = 1 on, the numbers follow the order in which
    /// CreateColumns adds the columns.
    /// </summary>
    private enum Columns
    {
        Index = 0,
        Name = 1,
        CorrectionValueHorizontalLeft = 2,
        CorrectionValueHorizontalRight = 3,
        CorrectionValueVertical = 4,
        CorrectionValueVerticalLayingStart = 5,
        CorrectionValueVerticalLayingEnd = 6,
        CorrectionSwing = 7,
        CorrectionSwingLayingStart = 8,
        CorrectionSwingLayingEnd = 9,
        AutarcicSpeed = 10
    }
}
