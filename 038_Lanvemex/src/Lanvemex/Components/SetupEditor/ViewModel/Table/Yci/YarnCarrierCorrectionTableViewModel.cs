/*
 * Builds the column descriptions for a data grid that edits yarn carrier correction rows, and
 * exposes the rows themselves as an observable collection. The constructor creates an empty row
 * collection and then calls CreateColumns, which fills ColumnsSource with thirteen wrappers, one
 * per Columns member and in the same order as the enum. Each wrapper names the row property it
 * binds to through a lambda over a null local typed as the row class. Numeric columns take their
 * minimum, maximum and step from SetupRanges. Some columns let each row's ModifyParent.isYci
 * decide whether a cell may be empty, and the rest fix that setting to false.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Framework;

namespace Phx.Components.SetupEditor.ViewModel.Table.Yci
{
    [HelpTopic((HelpTopicId)197217)]
    public sealed class YarnCarrierCorrectionTableViewModel
    {
        /// <summary>
        ///   The column enumeration.
        /// </summary>
        private enum Columns
        {
            /// <summary>
            /// Only the first member has an explicit value and the rest count up from it, so each
            /// value equals the member's position, for example CorrectionValueLeft is 1 and
            /// IsAutomaticAdjust is 12; CreateColumns adds the columns in this same order.
            /// </summary>
            Index = 0,

            CorrectionValueLeft,

            CorrectionValueRight,

            IntarsiaCorrectionValueLeft,

            IntarsiaCorrectionValueRight,

            EngagingWidth,

            HeightOffset,

            CarriageSpeed,

            CarriageSpeedReduction,

            CorrectionValueRaised,

            CorrectionValueLowered,

            CarriageSpeedAutarkic,

            IsAutomaticAdjust
        }
        /// <summary>
        /// Get-only and created empty, so the instance never changes; CreateColumns only adds to
        /// it, and as an ObservableCollection it raises change notifications for those additions.
        /// </summary>
        public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; } = [];

        public YarnCarrierCorrectionTableViewModel()
        {
            // Assigned before the columns are built, although no column definition reads it; the
            // property is settable, so a caller may later replace it with another collection.
            CorrectionValues = [];

            // Called once from the constructor; since CreateColumns only appends, a second call
            // would add every column again.
            CreateColumns();
        }

        /// <summary>
        /// Gets or sets the sintral correction values table.
        /// </summary>
        public ObservableCollection<SetupTableItemYciCorrectionValue> CorrectionValues { get; set; }

        /// <summary>
        /// Each column is an object initializer passed the matching Columns member, with binding
        /// path, limits, null rule, decimal places, display format, alignment and translation keys
        /// for header and tooltip.
        /// </summary>
        private void CreateColumns()
        {
            // Never assigned; it gives the Property.NameOf lambdas a typed receiver, so each
            // Binding names a property of SetupTableItemYciCorrectionValue without a real row.
            SetupTableItemYciCorrectionValue yarnCarrierCorrectionItem = null;
            // A .NET custom format with a positive and a negative section, each with one decimal
            // place: 2.34 shows as "2.3" and -1.5 as "-1.5".
            string numberColumnFormatHalfTurn = "0.0;-0.0";
            // Three sections for positive, negative and zero values; the negative section has no
            // digit placeholder, so any negative value shows as "-" alone, while 1.5 shows as
            // "1.50" and zero as "0.00".
            string numberColumnFormatVelocity = "0.00;-;0.00";
            // The first column shows the row's Name, right-aligned and read-only, and sets no
            // range, step or format.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.Index)
            {
                Binding = Property.NameOf(() => yarnCarrierCorrectionItem.Name),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    CanUserEdit = false,
                },
                ColumnProperties =
                {
                    TranslationKey = "Table_Yc_Column_YarnCarrierSintralName_Header",
                    TranslationToolTipKey = "Table_Yc_Column_YarnCarrierSintralName_ToolTip",
                }
            });
            // Left correction value with one decimal place; CanBeNullBinding binds to each row's
            // ModifyParent.isYci, so whether the cell may be empty is decided per row rather than
            // fixed for the column.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.CorrectionValueLeft)
            {
                Binding = Property.NameOf(() => yarnCarrierCorrectionItem.CorrectionValueLeft),
                MinValue = SetupRanges.Table_YarnCarrier_YCI_Ka_MinValue,
                MaxValue = SetupRanges.Table_YarnCarrier_YCI_Ka_MaxValue,
                StepSize = SetupRanges.Table_YarnCarrier_YCI_Ka_Increment,
                CanBeNullBinding = new Binding(Property.NameOf(() => yarnCarrierCorrectionItem.ModifyParent.isYci)),
                DecimalPlaces = 1,
                StringFormat = numberColumnFormatHalfTurn,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    TranslationKey = "KAHeaderSubtables",
                    TranslationToolTipKey = "KATooltipSubtables",
                }
            });
            // Right-hand counterpart of the previous column, with its own Kb limits and the same
            // per-row null rule and one-decimal format.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.CorrectionValueRight)
            {
                Binding = Property.NameOf(() => yarnCarrierCorrectionItem.CorrectionValueRight),
                MinValue = SetupRanges.Table_YarnCarrier_YCI_Kb_MinValue,
                MaxValue = SetupRanges.Table_YarnCarrier_YCI_Kb_MaxValue,
                StepSize = SetupRanges.Table_YarnCarrier_YCI_Kb_Increment,
                CanBeNullBinding = new Binding(Property.NameOf(() => yarnCarrierCorrectionItem.ModifyParent.isYci)),
                DecimalPlaces = 1,
                StringFormat = numberColumnFormatHalfTurn,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    TranslationKey = "KBHeaderSubtables",
                    TranslationToolTipKey = "KBTooltipSubtables",
                }
            });
            // Intarsia left correction value, using the Kia limits and the same per-row null rule
            // as the two columns before it.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.IntarsiaCorrectionValueLeft)
            {
                Binding = Property.NameOf(() => yarnCarrierCorrectionItem.IntarsiaCorrectionValueLeft),
                MinValue = SetupRanges.Table_YarnCarrier_YCI_Kia_MinValue,
                MaxValue = SetupRanges.Table_YarnCarrier_YCI_Kia_MaxValue,
                StepSize = SetupRanges.Table_YarnCarrier_YCI_Kia_Increment,
                CanBeNullBinding = new Binding(Property.NameOf(() => yarnCarrierCorrectionItem.ModifyParent.isYci)),
                DecimalPlaces = 1,
                StringFormat = numberColumnFormatHalfTurn,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    TranslationKey = "KIAHeaderSubtables",
                    TranslationToolTipKey = "KIATooltipSubtables",
                }
            });
            // Intarsia right correction value, using the Kib limits; it is the last column of the
            // four whose null rule follows ModifyParent.isYci.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.IntarsiaCorrectionValueRight)
            {
                Binding = Property.NameOf(() => yarnCarrierCorrectionItem.IntarsiaCorrectionValueRight),
                MinValue = SetupRanges.Table_YarnCarrier_YCI_Kib_MinValue,
                MaxValue = SetupRanges.Table_YarnCarrier_YCI_Kib_MaxValue,
                StepSize = SetupRanges.Table_YarnCarrier_YCI_Kib_Increment,
                CanBeNullBinding = new Binding(Property.NameOf(() => yarnCarrierCorrectionItem.ModifyParent.isYci)),
                DecimalPlaces = 1,
                StringFormat = numberColumnFormatHalfTurn,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    TranslationKey = "KIBHeaderSubtables",
                    TranslationToolTipKey = "KIBTooltipSubtables",
                }
            });
            // CanBeNull is fixed to false here, so unlike the four correction columns before it
            // this cell can never be left empty, whatever isYci holds.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.EngagingWidth)
            {
                Binding = Property.NameOf(() => yarnCarrierCorrectionItem.EngagingWidth),
                MinValue = SetupRanges.Table_YarnCarrier_YCI_EngagingWidth_MinValue,
                MaxValue = SetupRanges.Table_YarnCarrier_YCI_EngagingWidth_MaxValue,
                StepSize = SetupRanges.Table_YarnCarrier_YCI_EngagingWidth_Increment,
                CanBeNull = false,
                DecimalPlaces = 1,
                StringFormat = numberColumnFormatHalfTurn,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    TranslationKey = "YCI_Column_EngagingWidth",
                    TranslationToolTipKey = "YCI_Column_EngagingWidth_ToolTip",
                }
            });
            // Same fixed non-null rule and one-decimal format as EngagingWidth, with its own
            // HeightOffset limits.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.HeightOffset)
            {
                Binding = Property.NameOf(() => yarnCarrierCorrectionItem.HeightOffset),
                MinValue = SetupRanges.Table_YarnCarrier_YCI_HeightOffset_MinValue,
                MaxValue = SetupRanges.Table_YarnCarrier_YCI_HeightOffset_MaxValue,
                StepSize = SetupRanges.Table_YarnCarrier_YCI_HeightOffset_Increment,
                CanBeNull = false,
                DecimalPlaces = 1,
                StringFormat = numberColumnFormatHalfTurn,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    TranslationKey = "YCI_Column_HeightOffset",
                    TranslationToolTipKey = "YCI_Column_HeightOffset_ToolTip",
                }
            });
            // Two decimal places with the velocity format, so negatives show only as "-"; its null
            // rule again follows each row's ModifyParent.isYci.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.CarriageSpeed)
            {
                Binding = Property.NameOf(() => yarnCarrierCorrectionItem.CarriageSpeed),
                MinValue = SetupRanges.Table_YarnCarrier_YCI_MSEC_MinValue,
                MaxValue = SetupRanges.Table_YarnCarrier_YCI_MSEC_MaxValue,
                StepSize = SetupRanges.Table_YarnCarrier_YCI_MSEC_Increment,
                CanBeNullBinding = new Binding(Property.NameOf(() => yarnCarrierCorrectionItem.ModifyParent.isYci)),
                DecimalPlaces = 2,
                StringFormat = numberColumnFormatVelocity,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    TranslationKey = "MSECHeaderSubtables",
                    TranslationToolTipKey = "MSECTooltipSubtables",
                }
            });
            // Zero decimal places and no StringFormat, so only whole steps are shown; the per-row
            // null rule follows ModifyParent.isYci.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.CarriageSpeedReduction)
            {
                Binding = Property.NameOf(() => yarnCarrierCorrectionItem.CarriageSpeedReduction),
                MinValue = SetupRanges.Table_YarnCarrier_YCI_V_MinValue,
                MaxValue = SetupRanges.Table_YarnCarrier_YCI_V_MaxValue,
                StepSize = SetupRanges.Table_YarnCarrier_YCI_V_Increment,
                CanBeNullBinding = new Binding(Property.NameOf(() => yarnCarrierCorrectionItem.ModifyParent.isYci)),
                DecimalPlaces = 0,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    TranslationKey = "VHeaderSubtables",
                    TranslationToolTipKey = "VTooltipSubtables",
                }
            });
            // Correction value for the raised case, never empty and shown with one decimal place
            // within its own limits.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.CorrectionValueRaised)
            {
                Binding = Property.NameOf(() => yarnCarrierCorrectionItem.CorrectionValueRaised),
                MinValue = SetupRanges.Table_YarnCarrier_YCI_CorrectionValueRaised_MinValue,
                MaxValue = SetupRanges.Table_YarnCarrier_YCI_CorrectionValueRaised_MaxValue,
                StepSize = SetupRanges.Table_YarnCarrier_YCI_CorrectionValueRaised_Increment,
                CanBeNull = false,
                DecimalPlaces = 1,
                StringFormat = numberColumnFormatHalfTurn,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    TranslationKey = "TableYci_Column_CorrectionValueRaised",
                    TranslationToolTipKey = "TableYci_Column_CorrectionValueRaised_ToolTip",
                }
            });
            // Counterpart of the raised column for the lowered case, with the same fixed non-null
            // rule and one-decimal format.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.CorrectionValueLowered)
            {
                Binding = Property.NameOf(() => yarnCarrierCorrectionItem.CorrectionValueLowered),
                MinValue = SetupRanges.Table_YarnCarrier_YCI_CorrectionValueLowered_MinValue,
                MaxValue = SetupRanges.Table_YarnCarrier_YCI_CorrectionValueLowered_MaxValue,
                StepSize = SetupRanges.Table_YarnCarrier_YCI_CorrectionValueLowered_Increment,
                CanBeNull = false,
                DecimalPlaces = 1,
                StringFormat = numberColumnFormatHalfTurn,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    TranslationKey = "TableYci_Column_CorrectionValueLowered",
                    TranslationToolTipKey = "TableYci_Column_CorrectionValueLowered_ToolTip",
                }
            });
            // Uses the velocity format and two decimal places like CarriageSpeed, but CanBeNull is
            // fixed to false instead of following isYci, and its limits come from separate
            // MSECAutarkic ranges.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.CarriageSpeedAutarkic)
            {
                Binding = Property.NameOf(() => yarnCarrierCorrectionItem.CarriageSpeedAutarkic),
                MinValue = SetupRanges.Table_YarnCarrier_YCI_MSECAutarkic_MinValue,
                MaxValue = SetupRanges.Table_YarnCarrier_YCI_MSECAutarkic_MaxValue,
                StepSize = SetupRanges.Table_YarnCarrier_YCI_MSECAutarkic_Increment,
                CanBeNull = false,
                DecimalPlaces = 2,
                StringFormat = numberColumnFormatVelocity,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    TranslationKey = "TableYci_Column_CarriageSpeedAutarkic",
                    TranslationToolTipKey = "TableYci_Column_CarriageSpeedAutarkic_ToolTip",
                }
            });
            // The last column is a check box bound to IsAutomaticAdjust; it sets no range, step,
            // null rule, alignment or format, only its binding and translation keys.
            ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(Columns.IsAutomaticAdjust)
            {
                Binding = Property.NameOf(() => yarnCarrierCorrectionItem.IsAutomaticAdjust),
                ColumnProperties =
                {
                    TranslationKey = "TableYci_Column_IsAutomaticAdjust",
                    TranslationToolTipKey = "TableYci_Column_IsAutomaticAdjust_ToolTip",
                }
            });
        }
    }
}
