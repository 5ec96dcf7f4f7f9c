/*
 * Builds the editor grid for a racking-correction setup table by copying the table's rows into the
 * base class's Items and declaring fifteen columns in ColumnsSource. Each column is keyed by a
 * member of the private RackingCorrectionColumns enum and is added in the same order as that enum.
 * Each column binds to a property of the base class's DummyItem. The data columns are grouped by
 * bed: the rear needle bed, a single divided-bed speed, then the additional front bed and the
 * additional rear bed. Most groups have a direction combo box followed by correction, speed and
 * overracking number columns.
 */
namespace Phx.Components.SetupEditor.ViewModel.Table.RackingCorrection;

using Dalranix.Cps.DataBasics;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.StaticRepositories.DirectionType;
using Phx.Framework;

using System.Windows.Controls;
using Phx.Components.UI.VmControls.Resources;

/// <summary>
/// Links the view model to the racking-correction table-editor help topic; the class itself only
/// sets up rows and columns in its constructor, and all other behaviour comes from
/// SetupTableBaseViewModel.
/// </summary>
[HelpTopic(HelpTopicId.IDH_INFOPOINT_EA_TABLE_EDITOR_RACKING_CORRECTION)]
public sealed class SetupTableRackingCorrectionViewModel : SetupTableBaseViewModel<SetupTableItemRackingCorrection>
{
    /// <summary>
    /// Fills Items before any column is declared, so the grid has rows and column definitions once
    /// construction ends.
    /// </summary>
    public SetupTableRackingCorrectionViewModel(SetupTable<SetupTableItemRackingCorrection> setupTable)
        : base(setupTable)
    {
        // Copies the rows once, in table order; rows added to SetupTable.Items after construction
        // are not picked up by this loop.
        foreach (var setupItem in this.SetupTable.Items)
        {
            this.Items.Add(setupItem);
        }

        // The index column is the only one with CanBeNull set to false, and the only one with a
        // ValidationBindingPath, which points at IndexValidation. It has a fixed width of 55 that
        // the user cannot resize, which keeps the narrow, right-aligned index from being
        // stretched.
        this.ColumnsSource.Add(new TextColumnPropertyWrapper(RackingCorrectionColumns.Index)
        {
            Binding = Property.NameOf(() => DummyItem.Index),
            CanBeNull = false,
            ValidationBindingPath = Property.NameOf(() => DummyItem.IndexValidation),
            CellProperties =
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
            },
            ColumnProperties =
            {
                TranslationKey = "VCIIndexHeaderTables",
                TranslationToolTipKey = "IndexLineTableHeader",
                Width = new DataGridLength(55),
                CanUserResize = false,
            },
        });

        // A typed local used only inside the NameOf lambdas below, so that SelectedValuePath can
        // be written against IDirectionTypeItemViewModel.Value; its value stays null and is never
        // assigned.
        IDirectionTypeItemViewModel? dummyItem = null;
        // Direction combo box for the rear needle bed. Its options come from each row's
        // DirectionTypeItems, and the Value member of the chosen item is mapped through
        // SelectedValuePath. CanBeNull is true, so a row may leave the direction unset.
        this.ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(RackingCorrectionColumns.DirectionNeedleBedRear)
        {
            Binding = Property.NameOf(() => DummyItem.DirectionNeedleBedRear),
            ItemsSourceBindingPath = Property.NameOf(() => DummyItem.DirectionTypeItems),
            CanBeNull = true,
            SelectedValuePath = Property.NameOf(() => dummyItem.Value),
            ComboBoxItemTemplateSelector = ComboBoxSelectorResource.DirectionTypeTemplateSelector,
            ColumnProperties =
            {
                TranslationKey = "DirectionVKHeaderTables",
                TranslationToolTipKey = "DirectionVKTooltipTables",
            },
        });

        // Correction on the rear needle bed. It uses the generic correction constants, while the
        // additional front and rear beds use their own AdditionalFront and AdditionalRear ranges.
        // Entry is bounded by SetupRanges min and max, and StepSize sets the increment.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.CorrectionNeedleBedRear)
        {
            Binding = Property.NameOf(() => DummyItem.CorrectionNeedleBedRear),
            CanBeNull = true,
            MaxValue = SetupRanges.Table_RackingCorrection_Correction_MaxValue,
            MinValue = SetupRanges.Table_RackingCorrection_Correction_MinValue,
            StepSize = SetupRanges.Table_RackingCorrection_Correction_Increment,
            CellProperties =
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
            },
            ColumnProperties =
            {
                TranslationKey = "VKHeaderTables",
                TranslationToolTipKey = "VKTooltipTables",
            },
        });

        // Rear needle bed speed, bounded and stepped by the generic speed constants in
        // SetupRanges; null is allowed, like every data column after the index.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.SpeedNeedleBedRear)
        {
            Binding = Property.NameOf(() => DummyItem.SpeedNeedleBedRear),
            CanBeNull = true,
            MaxValue = SetupRanges.Table_RackingCorrection_Speed_MaxValue,
            MinValue = SetupRanges.Table_RackingCorrection_Speed_MinValue,
            StepSize = SetupRanges.Table_RackingCorrection_Speed_Increment,
            CellProperties =
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
            },
            ColumnProperties =
            {
                TranslationKey = "VVHeaderTables",
                TranslationToolTipKey = "VVTooltipTables",
            },
        });

        // Overracking on the rear needle bed, using the generic overracking range. Its header key
        // is the plus/minus variant, which pairs it with the other overracking columns below.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.OverrackingNeedleBedRear)
        {
            Binding = Property.NameOf(() => DummyItem.OverrackingNeedleBedRear),
            CanBeNull = true,
            MaxValue = SetupRanges.Table_RackingCorrection_Overracking_MaxValue,
            MinValue = SetupRanges.Table_RackingCorrection_Overracking_MinValue,
            StepSize = SetupRanges.Table_RackingCorrection_Overracking_Increment,
            CellProperties =
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
            },
            ColumnProperties =
            {
                TranslationKey = "VPlusMinusHeaderTables",
                TranslationToolTipKey = "VPlusMinusTooltipTables",
            },
        });

        // The divided-bed group has only this speed column, with no direction, correction or
        // overracking, and its range comes from the Speed_Additional constants.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.SpeedAdditionalBedDivided)
        {
            Binding = Property.NameOf(() => DummyItem.SpeedAdditionalBedDivided),
            CanBeNull = true,
            MaxValue = SetupRanges.Table_RackingCorrection_Speed_Additional_MaxValue,
            MinValue = SetupRanges.Table_RackingCorrection_Speed_Additional_MinValue,
            StepSize = SetupRanges.Table_RackingCorrection_Speed_Additional_Increment,
            CellProperties =
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
            },
            ColumnProperties =
            {
                TranslationKey = "VVZHeaderTables",
                TranslationToolTipKey = "VVZTooltipTables",
            },
        });

        // Starts the additional front bed group. It reuses the same DirectionTypeItems source,
        // SelectedValuePath and template selector as the rear needle bed direction, so both combo
        // boxes offer identical choices.
        this.ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(RackingCorrectionColumns.DirectionAdditionalBedFront)
        {
            Binding = Property.NameOf(() => DummyItem.DirectionAdditionalBedFront),
            CanBeNull = true,
            ItemsSourceBindingPath = Property.NameOf(() => DummyItem.DirectionTypeItems),
            SelectedValuePath = Property.NameOf(() => dummyItem.Value),
            ComboBoxItemTemplateSelector = ComboBoxSelectorResource.DirectionTypeTemplateSelector,
            ColumnProperties =
            {
                TranslationKey = "DirectionVZVKHeaderTables",
                TranslationToolTipKey = "DirectionVZVKTooltipTables",
            },
        });

        // Correction on the additional front bed, limited by the AdditionalFront correction range
        // rather than the generic one at the rear needle bed.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.CorrectionAdditionalBedFront)
        {
            Binding = Property.NameOf(() => DummyItem.CorrectionAdditionalBedFront),
            CanBeNull = true,
            MaxValue = SetupRanges.Table_RackingCorrection_Correction_AdditionalFront_MaxValue,
            MinValue = SetupRanges.Table_RackingCorrection_Correction_AdditionalFront_MinValue,
            StepSize = SetupRanges.Table_RackingCorrection_Correction_AdditionalFront_Increment,
            CellProperties =
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
            },
            ColumnProperties =
            {
                TranslationKey = "VZVKHeaderTables",
                TranslationToolTipKey = "VZVKTooltipTables",
            },
        });

        // Speed on the additional front bed. Its range constants are separate from both the
        // generic speed and the divided-bed speed, so changing one range does not affect the
        // others.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.SpeedAdditionalBedFront)
        {
            Binding = Property.NameOf(() => DummyItem.SpeedAdditionalBedFront),
            CanBeNull = true,
            MaxValue = SetupRanges.Table_RackingCorrection_Speed_AdditionalFront_MaxValue,
            MinValue = SetupRanges.Table_RackingCorrection_Speed_AdditionalFront_MinValue,
            StepSize = SetupRanges.Table_RackingCorrection_Speed_AdditionalFront_Increment,
            CellProperties =
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
            },
            ColumnProperties =
            {
                TranslationKey = "VVZVHeaderTables",
                TranslationToolTipKey = "VVZVTooltipTables",
            },
        });

        // Overracking on the additional front bed, using the AdditionalFront overracking min, max
        // and step.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.OverrackingAdditionalBedFront)
        {
            Binding = Property.NameOf(() => DummyItem.OverrackingAdditionalBedFront),
            CanBeNull = true,
            MaxValue = SetupRanges.Table_RackingCorrection_Overracking_AdditionalFront_MaxValue,
            MinValue = SetupRanges.Table_RackingCorrection_Overracking_AdditionalFront_MinValue,
            StepSize = SetupRanges.Table_RackingCorrection_Overracking_AdditionalFront_Increment,
            CellProperties =
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
            },
            ColumnProperties =
            {
                TranslationKey = "VZVPlusMinusHeaderTables",
                TranslationToolTipKey = "VZVPlusMinusTooltipTables",
            },
        });

        // Starts the additional rear bed group with the same direction combo box setup as the two
        // groups before it; only the binding and the translation keys differ.
        this.ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(RackingCorrectionColumns.DirectionAdditionalBedRear)
        {
            Binding = Property.NameOf(() => DummyItem.DirectionAdditionalBedRear),
            CanBeNull = true,
            ItemsSourceBindingPath = Property.NameOf(() => DummyItem.DirectionTypeItems),
            SelectedValuePath = Property.NameOf(() => dummyItem.Value),
            ComboBoxItemTemplateSelector = ComboBoxSelectorResource.DirectionTypeTemplateSelector,
            ColumnProperties =
            {
                TranslationKey = "DirectionVZRearKHeaderTables",
                TranslationToolTipKey = "DirectionVZRearKTooltipTables",
            },
        });

        // Correction on the additional rear bed, bounded by the AdditionalRear correction
        // constants.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.CorrectionAdditionalBedRear)
        {
            Binding = Property.NameOf(() => DummyItem.CorrectionAdditionalBedRear),
            CanBeNull = true,
            MaxValue = SetupRanges.Table_RackingCorrection_Correction_AdditionalRear_MaxValue,
            MinValue = SetupRanges.Table_RackingCorrection_Correction_AdditionalRear_MinValue,
            StepSize = SetupRanges.Table_RackingCorrection_Correction_AdditionalRear_Increment,
            CellProperties =
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
            },
            ColumnProperties =
            {
                TranslationKey = "VZRearKHeaderTables",
                TranslationToolTipKey = "VZRearKTooltipTables",
            },
        });

        // Speed on the additional rear bed, bounded and stepped by the AdditionalRear speed
        // constants.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.SpeedAdditionalBedRear)
        {
            Binding = Property.NameOf(() => DummyItem.SpeedAdditionalBedRear),
            CanBeNull = true,
            MaxValue = SetupRanges.Table_RackingCorrection_Speed_AdditionalRear_MaxValue,
            MinValue = SetupRanges.Table_RackingCorrection_Speed_AdditionalRear_MinValue,
            StepSize = SetupRanges.Table_RackingCorrection_Speed_AdditionalRear_Increment,
            CellProperties =
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
            },
            ColumnProperties =
            {
                TranslationKey = "VVRearVHeaderTables",
                TranslationToolTipKey = "VVRearVTooltipTables",
            },
        });

        // Overracking on the additional rear bed, the last numeric column; like the others it
        // accepts null and keeps the right alignment used for numbers.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.OverrackingAdditionalBedRear)
        {
            Binding = Property.NameOf(() => DummyItem.OverrackingAdditionalBedRear),
            CanBeNull = true,
            MaxValue = SetupRanges.Table_RackingCorrection_Overracking_AdditionalRear_MaxValue,
            MinValue = SetupRanges.Table_RackingCorrection_Overracking_AdditionalRear_MinValue,
            StepSize = SetupRanges.Table_RackingCorrection_Overracking_AdditionalRear_Increment,
            CellProperties =
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
            },
            ColumnProperties =
            {
                TranslationKey = "VZRearPlusMinusHeaderTables",
                TranslationToolTipKey = "VZRearPlusMinusTooltipTables",
            },
        });

        // Free-text description in the last column. It sets no CanBeNull, validation path, width
        // or alignment, so the wrapper's own defaults apply to all of these.
        this.ColumnsSource.Add(new TextColumnPropertyWrapper(RackingCorrectionColumns.Description)
        {
            Binding = Property.NameOf(() => DummyItem.Description),
            ColumnProperties =
            {
                TranslationKey = "DescriptionHeaderTables",
                TranslationToolTipKey = "DescriptionTooltipTables",
            },
        });
    }

    /// <summary>
    /// Column keys passed to each wrapper's constructor. Only Index has an explicit value, so the
    /// members number 0 to 14 in declaration order, matching the order in which the columns are
    /// added above.
    /// </summary>
    private enum RackingCorrectionColumns
    {
        /// <summary>
        /// Because only this member is pinned, inserting a member anywhere below shifts every later
        /// value by one. For example, Description is 14 now and would become 15.
        /// </summary>
        Index = 0,
        DirectionNeedleBedRear,
        CorrectionNeedleBedRear,
        SpeedNeedleBedRear,
        OverrackingNeedleBedRear,
        /// <summary>
        /// Sits between the rear needle bed group and the additional front bed group, matching the
        /// single divided-bed speed column in the constructor.
        /// </summary>
        SpeedAdditionalBedDivided,
        DirectionAdditionalBedFront,
        CorrectionAdditionalBedFront,
        SpeedAdditionalBedFront,
        OverrackingAdditionalBedFront,
        DirectionAdditionalBedRear,
        CorrectionAdditionalBedRear,
        SpeedAdditionalBedRear,
        OverrackingAdditionalBedRear,
        /// <summary>
        /// Last key, value 14; a new column appended after it takes 15 and leaves every existing
        /// value unchanged.
        /// </summary>
        Description,
    }
}
