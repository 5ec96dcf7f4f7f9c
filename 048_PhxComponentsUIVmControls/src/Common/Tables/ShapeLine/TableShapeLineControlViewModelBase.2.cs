/*
 * Builds the column descriptors of the shape-line table as protected static factory methods, each
 * returning a freshly constructed wrapper keyed by a ShapeLineColumns value. Every descriptor
 * combines three parts: a binding path taken from a lambda over
 * DefaultTableItemShapeLineWrapperViewModel, cell settings for editing, alignment and the row flag
 * that enables the cell, and column settings for header text, tooltip, width and sorting. The
 * methods share no state and can be called in any order. Measurement, stitch and stepping values
 * come in X and Y pairs that share a format but each use their own coordinate range.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Helpers.DataHandling;
using Phx.Components.UI.BasicControls.Helpers.ViewModelBase;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tables.Base.DataInterfaces;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine;

/// <summary>
/// <para>Base for the table control view model for a shape line item.</para>
/// </summary>
public abstract partial class TableShapeLineControlViewModelBase :
    TableBaseControlViewModel,
    IHotkeyConfigurationTableShapeLine
{
    #region Methods

    #region Column Creation

    /// <summary>
    /// Read-only numeric column showing the wrapper's GroupFactor. Its header and tooltip are
    /// literal strings set through LocalizedName and LocalizedToolTip, while the unit columns
    /// further down use translation keys.
    /// </summary>
    protected static NumberColumnPropertyWrapper CreateColumnGroupFactorDev()
    {
        // Each call builds a new wrapper, so a caller can change the settings of the returned
        // column without touching columns built by other calls.
        return new(ShapeLineColumns.GroupFactorDev)
        {
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.GroupFactor),
            CellProperties =
            {
                CanUserEdit = false,
            },
            ColumnProperties =
            {
                LocalizedName = "GFAC",
                LocalizedToolTip = "dev: FactorRepeat",
            },
        };
    }

    /// <summary>
    /// Text column for GroupFactorId, reached through the row's ItemViewModel rather than through
    /// the wrapper itself. Editing is turned off, so the value is for display only.
    /// </summary>
    protected static TextColumnPropertyWrapper CreateColumnGroupFactorIdDev()
    {
        // The lambda path goes two levels deep, from the wrapper to ItemViewModel and then to
        // GroupFactorId. Renaming either member makes this line fail to compile.
        return new(ShapeLineColumns.GroupFactorIdDev)
        {
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.GroupFactorId),
            CellProperties =
            {
                CanUserEdit = false,
            },
            ColumnProperties =
            {
                LocalizedName = "GID",
                LocalizedToolTip = "dev: FactorRepeatGroupId",
            },
        };
    }

    /// <summary>
    /// Check-box column bound to IsHandKnittingSuppressFirstYForSubLine. It is the only column in
    /// this group that sets CanUserEdit to true, so the user toggles the value directly in the
    /// grid.
    /// </summary>
    protected static CheckBoxColumnPropertyWrapper CreateColumnIsHandKnittingSuppressFirstYForSubLine()
    {
        // CanUserSort is false here. The header shows the literal SY and a dev tooltip rather than
        // translated text.
        return new(ShapeLineColumns.IsHandKnittingSuppressFirstYForSubLine)
        {
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsHandKnittingSuppressFirstYForSubLine),
            CellProperties =
            {
                CanUserEdit = true,
            },
            ColumnProperties =
            {
                CanUserSort = false,
                LocalizedName = "SY",
                LocalizedToolTip = "dev: suppress first y?",
            },
        };
    }

    /// <summary>
    /// Centred, read-only Key column bound to ItemViewModel.Key. It is the only column here that
    /// sets a SortMemberPath, and that path is the same nested path as its binding. It leaves
    /// CanUserSort at the wrapper's default.
    /// </summary>
    protected static TextColumnPropertyWrapper CreateColumnKey()
    {
        // IsAvailableInHeaderContextMenu is false only on this column; every other column in this
        // group leaves that setting at its default.
        return new(ShapeLineColumns.Key)
        {
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.Key),
            CellProperties =
            {
                CanUserEdit = false,
                HorizontalAlignment = HorizontalAlignment.Center,
            },
            ColumnProperties =
            {
                SortMemberPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.Key),
                LocalizedName = "KEY",
                IsAvailableInHeaderContextMenu = false,
            },
        };
    }

    /// <summary>
    /// Hand-knitting width in whole stitches: zero decimals and a step of 1.0 within the X
    /// coordinate range. Its cells are enabled by the row's IsEnabledHandKnitting flag, which the Y
    /// column below also uses.
    /// </summary>
    protected static ShapeLineNumberColumnPropertyWrapper CreateColumnLineHandKnittingXInStitches()
    {
        // The header is built from an icon resource plus a translation key, with no
        // TranslationHeaderNameKey, unlike the cm, inch and stitch columns. Its width of 40
        // matches the other stitch-count columns.
        return new(ShapeLineColumns.LineHandKnittingXInStitches)
        {
            // ShapeInputType = ShapeInputType.HandKnittingInStitches, (other version: ShapeInputType holds no HandKnittingInStitches; the column keeps no input type)
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.LineHandKnittingXInStitches),
            MinValue = ValueRanges.Table_ShapeLine_CoordinateX_MinValue,
            MaxValue = ValueRanges.Table_ShapeLine_CoordinateX_MaxValue,
            DecimalPlaces = 0,
            StepSize = 1.0,
            CanBeNull = false,
            CellProperties =
            {
                IsEnabledBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsEnabledHandKnitting),
                HorizontalAlignment = HorizontalAlignment.Center,
            },
            ColumnProperties =
            {
                HeaderIconResource = "HandKnitStepTread16",
                TranslationToolTipKey = "WidthHandKnittingTooltipTables",
                TranslationKey = "WidthStepHeaderTables",
                IsVisible = true,
                CanUserSort = false,
                Width = 40,
            },
        };
    }

    /// <summary>
    /// Hand-knitting height in courses, bounded by the Y coordinate range instead of X. One decimal
    /// place with a step of 0.5 allows half courses: from 3.0, one step gives 3.5 and a second
    /// gives 4.0.
    /// </summary>
    protected static ShapeLineNumberColumnPropertyWrapper CreateColumnLineHandKnittingYInCourses()
    {
        // Uses the same IsEnabledHandKnitting flag as the width column, so both hand-knitting
        // cells of a row are enabled or disabled together. Only the icon and translation keys
        // differ from the X column.
        return new(ShapeLineColumns.LineHandKnittingYInCourses)
        {
            // ShapeInputType = ShapeInputType.HandKnittingInStitches, (other version: ShapeInputType holds no HandKnittingInStitches; the column keeps no input type)
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.LineHandKnittingYInCourses),
            MinValue = ValueRanges.Table_ShapeLine_CoordinateY_MinValue,
            MaxValue = ValueRanges.Table_ShapeLine_CoordinateY_MaxValue,
            DecimalPlaces = 1,
            StepSize = 0.5,
            CanBeNull = false,
            CellProperties =
            {
                IsEnabledBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsEnabledHandKnitting),
                HorizontalAlignment = HorizontalAlignment.Center,
            },
            ColumnProperties =
            {
                HeaderIconResource = "HandKnitStepRiser16",
                TranslationToolTipKey = "HeightHandKnittingTooltipTables",
                TranslationKey = "HeightStepHeaderTables",
                IsVisible = true,
                CanUserSort = false,
                Width = 40,
            },
        };
    }

    /// <summary>
    /// Read-only text column showing LineLocationForMainLine from the row's ItemViewModel. Its
    /// header is the literal LineLocation, set through LocalizedName.
    /// </summary>
    protected static TextColumnPropertyWrapper CreateColumnLineLocation()
    {
        // No alignment, width or sort setting is given, so this column keeps the wrapper's
        // defaults for all of them.
        return new TextColumnPropertyWrapper(
            ShapeLineColumns.LineLocationForMainLine)
        {
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.LineLocationForMainLine),
            CellProperties =
            {
                CanUserEdit = false,
            },
            ColumnProperties =
            {
                LocalizedName = "LineLocation",
            },
        };
    }

    /// <summary>
    /// Line width in centimetres, bounded by the X coordinate range and never null.
    /// </summary>
    protected static ShapeLineNumberColumnPropertyWrapper CreateColumnLineSizeXInCm()
    {
        // ShapeInputUnit.cm with one decimal and a 0.1 step, so a value moves from 12.3 to 12.4 in
        // one step. Cells are enabled by IsEnabledLine, the flag shared by all four cm and inch
        // columns.
        return new ShapeLineNumberColumnPropertyWrapper(ShapeLineColumns.LineSizeXInCm)
        {
            // ShapeInputType = ShapeInputType.LineSizeXyInMeasurement, (other version: ShapeInputType holds no LineSizeXyInMeasurement; the column keeps no input type)
            ShapeInputUnit = ShapeInputUnit.cm,
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.LineSizeXInCm),
            DecimalPlaces = 1,
            MinValue = ValueRanges.Table_ShapeLine_CoordinateX_MinValue,
            MaxValue = ValueRanges.Table_ShapeLine_CoordinateX_MaxValue,
            StepSize = 0.1,
            CanBeNull = false,
            CellProperties =
            {
                IsEnabledBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsEnabledLine),
                HorizontalAlignment = HorizontalAlignment.Center,
            },
            ColumnProperties =
            {
                TranslationKey = "cmUnitItem",
                TranslationToolTipKey = "WidthcmTooltipTables",
                TranslationHeaderNameKey = "WidthcmHeaderTables",
                IsVisible = true,
                CanUserSort = false,
                Width = 28,
            },
        };
    }

    /// <summary>
    /// Inch counterpart of the cm width column, with the same X range and IsEnabledLine flag. It
    /// uses ShapeInputUnit.inch with two decimals and a 0.01 step, so 1.25 becomes 1.26.
    /// </summary>
    protected static ShapeLineNumberColumnPropertyWrapper CreateColumnLineSizeXInInch()
    {
        // The unit label comes from TranslationKey and the header name from
        // TranslationHeaderNameKey. The width of 28 matches the cm columns and is narrower than
        // the 40 used for stitch counts.
        return new ShapeLineNumberColumnPropertyWrapper(ShapeLineColumns.LineSizeXInInch)
        {
            // ShapeInputType = ShapeInputType.LineSizeXyInMeasurement, (other version: ShapeInputType holds no LineSizeXyInMeasurement; the column keeps no input type)
            ShapeInputUnit = ShapeInputUnit.inch,
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.LineSizeXInInch),
            DecimalPlaces = 2,
            MinValue = ValueRanges.Table_ShapeLine_CoordinateX_MinValue,
            MaxValue = ValueRanges.Table_ShapeLine_CoordinateX_MaxValue,
            StepSize = 0.01,
            CanBeNull = false,
            CellProperties =
            {
                IsEnabledBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsEnabledLine),
                HorizontalAlignment = HorizontalAlignment.Center,
            },
            ColumnProperties =
            {
                TranslationKey = "InchUnitItem",
                TranslationToolTipKey = "WidthInchTooltipTables",
                TranslationHeaderNameKey = "WidthInchHeaderTables",
                IsVisible = true,
                CanUserSort = false,
                Width = 28,
            },
        };
    }

    /// <summary>
    /// Stitch width for the stitch input type, keyed LineSizeXInStitchesForInputTypeStitches. The
    /// display variant below binds the same LineSizeXInStitches property under a different id.
    /// </summary>
    protected static ShapeLineNumberColumnPropertyWrapper CreateColumnLineSizeXInStitches()
    {
        // Whole stitches only: zero decimals and a step of 1.0 within the X coordinate range.
        // Cells are enabled through the row's IsEnabledStitch flag.
        return new ShapeLineNumberColumnPropertyWrapper(ShapeLineColumns.LineSizeXInStitchesForInputTypeStitches)
        {
            // ShapeInputType = ShapeInputType.LineSizeXyInInstitches, (other version: ShapeInputType holds no LineSizeXyInInstitches; the column keeps no input type)
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.LineSizeXInStitches),
            MinValue = ValueRanges.Table_ShapeLine_CoordinateX_MinValue,
            MaxValue = ValueRanges.Table_ShapeLine_CoordinateX_MaxValue,
            DecimalPlaces = 0,
            StepSize = 1.0,
            CanBeNull = false,
            CellProperties =
            {
                IsEnabledBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsEnabledStitch),
                HorizontalAlignment = HorizontalAlignment.Center,
            },
            ColumnProperties =
            {
                TranslationKey = "StitchUnitItem",
                TranslationToolTipKey = "WidthStitchTooltipTables",
                TranslationHeaderNameKey = "WidthStitchHeaderTables",
                IsVisible = true,
                CanUserSort = false,
                Width = 40,
            },
        };
    }

    /// <summary>
    /// Display variant of the stitch width, with the same binding, range, format and keys as
    /// CreateColumnLineSizeXInStitches. It is keyed by the plain LineSizeXInStitches id, so both
    /// columns can exist in one table.
    /// </summary>
    protected static ShapeLineNumberColumnPropertyWrapper CreateColumnLineSizeXInStitchesForDisplay()
    {
        // The only difference is IsEnabledBindingPathFallBackValue set to false. That is the value
        // the enabled state takes when the IsEnabledStitch binding cannot supply one, so the cell
        // stays disabled in that case.
        return new ShapeLineNumberColumnPropertyWrapper(ShapeLineColumns.LineSizeXInStitches)
        {
            // ShapeInputType = ShapeInputType.LineSizeXyInInstitches, (other version: ShapeInputType holds no LineSizeXyInInstitches; the column keeps no input type)
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.LineSizeXInStitches),
            MinValue = ValueRanges.Table_ShapeLine_CoordinateX_MinValue,
            MaxValue = ValueRanges.Table_ShapeLine_CoordinateX_MaxValue,
            DecimalPlaces = 0,
            StepSize = 1.0,
            CanBeNull = false,
            CellProperties =
            {
                IsEnabledBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsEnabledStitch),
                IsEnabledBindingPathFallBackValue = false, // At Handknitting, value fallback from Stitch to Stepping
                HorizontalAlignment = HorizontalAlignment.Center,
            },
            ColumnProperties =
            {
                TranslationKey = "StitchUnitItem",
                TranslationToolTipKey = "WidthStitchTooltipTables",
                TranslationHeaderNameKey = "WidthStitchHeaderTables",
                IsVisible = true,
                CanUserSort = false,
                Width = 40,
            },
        };
    }

    /// <summary>
    /// The cm height column is the Y partner of the cm width. It uses the Y coordinate range, one
    /// decimal and a 0.1 step, and the same IsEnabledLine flag.
    /// </summary>
    protected static ShapeLineNumberColumnPropertyWrapper CreateColumnLineSizeYInCm()
    {
        // It shares cmUnitItem with the width column; only the tooltip and header name keys say
        // height. MinValue and MaxValue must stay on the Y constants, or heights would be bounded
        // by the width range.
        return new ShapeLineNumberColumnPropertyWrapper(ShapeLineColumns.LineSizeYInCm)
        {
            // ShapeInputType = ShapeInputType.LineSizeXyInMeasurement, (other version: ShapeInputType holds no LineSizeXyInMeasurement; the column keeps no input type)
            ShapeInputUnit = ShapeInputUnit.cm,
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.LineSizeYInCm),
            DecimalPlaces = 1,
            MinValue = ValueRanges.Table_ShapeLine_CoordinateY_MinValue,
            MaxValue = ValueRanges.Table_ShapeLine_CoordinateY_MaxValue,
            StepSize = 0.1,
            CanBeNull = false,
            CellProperties =
            {
                IsEnabledBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsEnabledLine),
                HorizontalAlignment = HorizontalAlignment.Center,
            },
            ColumnProperties =
            {
                TranslationKey = "cmUnitItem",
                TranslationToolTipKey = "HeightcmTooltipTables",
                TranslationHeaderNameKey = "HeightcmHeaderTables",
                IsVisible = true,
                CanUserSort = false,
                Width = 28,
            },
        };
    }

    /// <summary>
    /// Inch height with two decimals and a 0.01 step within the Y coordinate range, so 0.50 steps
    /// to 0.51.
    /// </summary>
    protected static ShapeLineNumberColumnPropertyWrapper CreateColumnLineSizeYInInch()
    {
        // Shares InchUnitItem, the width of 28 and IsEnabledLine with the inch width column. Only
        // the Height tooltip and header name keys differ.
        return new ShapeLineNumberColumnPropertyWrapper(ShapeLineColumns.LineSizeYInInch)
        {
            // ShapeInputType = ShapeInputType.LineSizeXyInMeasurement, (other version: ShapeInputType holds no LineSizeXyInMeasurement; the column keeps no input type)
            ShapeInputUnit = ShapeInputUnit.inch,
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.LineSizeYInInch),
            DecimalPlaces = 2,
            MinValue = ValueRanges.Table_ShapeLine_CoordinateY_MinValue,
            MaxValue = ValueRanges.Table_ShapeLine_CoordinateY_MaxValue,
            StepSize = 0.01,
            CanBeNull = false,
            CellProperties =
            {
                IsEnabledBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsEnabledLine),
                HorizontalAlignment = HorizontalAlignment.Center,
            },
            ColumnProperties =
            {
                TranslationKey = "InchUnitItem",
                TranslationToolTipKey = "HeightInchTooltipTables",
                TranslationHeaderNameKey = "HeightInchHeaderTables",
                IsVisible = true,
                CanUserSort = false,
                Width = 28,
            },
        };
    }

    /// <summary>
    /// Stitch height for the stitch input type, keyed LineSizeYInStitchesForInputTypeStitches. Like
    /// its display variant, it is bound to LineSizeYInStitches.
    /// </summary>
    protected static ShapeLineNumberColumnPropertyWrapper CreateColumnLineSizeYInStitches()
    {
        // Whole stitches: zero decimals and a step of 1.0 within the Y coordinate range, enabled
        // by IsEnabledStitch.
        return new ShapeLineNumberColumnPropertyWrapper(ShapeLineColumns.LineSizeYInStitchesForInputTypeStitches)
        {
            // ShapeInputType = ShapeInputType.LineSizeXyInInstitches, (other version: ShapeInputType holds no LineSizeXyInInstitches; the column keeps no input type)
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.LineSizeYInStitches),
            MinValue = ValueRanges.Table_ShapeLine_CoordinateY_MinValue,
            MaxValue = ValueRanges.Table_ShapeLine_CoordinateY_MaxValue,
            DecimalPlaces = 0,
            StepSize = 1.0,
            CanBeNull = false,
            CellProperties =
            {
                IsEnabledBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsEnabledStitch),
                HorizontalAlignment = HorizontalAlignment.Center,
            },
            ColumnProperties =
            {
                TranslationKey = "StitchUnitItem",
                TranslationToolTipKey = "HeightStitchTooltipTables",
                TranslationHeaderNameKey = "HeightStitchHeaderTables",
                IsVisible = true,
                CanUserSort = false,
                Width = 40,
            },
        };
    }

    /// <summary>
    /// Display variant of the stitch height, keyed by the plain LineSizeYInStitches id. It matches
    /// the input-type column except for the false fallback for its enabled state.
    /// </summary>
    protected static ShapeLineNumberColumnPropertyWrapper CreateColumnLineSizeYInStitchesForDisplay()
    {
        // Binding, range, format and translation keys must stay in step with
        // CreateColumnLineSizeYInStitches, because both columns show the same property.
        return new ShapeLineNumberColumnPropertyWrapper(ShapeLineColumns.LineSizeYInStitches)
        {
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.LineSizeYInStitches),
            MinValue = ValueRanges.Table_ShapeLine_CoordinateY_MinValue,
            MaxValue = ValueRanges.Table_ShapeLine_CoordinateY_MaxValue,
            DecimalPlaces = 0,
            StepSize = 1.0,
            CanBeNull = false,
            CellProperties =
            {
                IsEnabledBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsEnabledStitch),
                IsEnabledBindingPathFallBackValue = false, // At Handknitting, value fallback from Stitch to Stepping
                HorizontalAlignment = HorizontalAlignment.Center,
            },
            ColumnProperties =
            {
                TranslationKey = "StitchUnitItem",
                TranslationToolTipKey = "HeightStitchTooltipTables",
                TranslationHeaderNameKey = "HeightStitchHeaderTables",
                IsVisible = true,
                CanUserSort = false,
                Width = 40,
            },
        };
    }

    /// <summary>
    /// Read-only, centred text column bound to LineSteppingRemainingXInStitches and styled by the
    /// ShapeLineRestTextBlockStyle resource.
    /// </summary>
    protected static TextColumnPropertyWrapper CreateColumnLineSteppingRemainingXInStitches()
    {
        // Its width of 36 lies between the 28 of the measurement columns and the 40 of the stitch
        // columns. The header text RestHeaderTables is shared with the Y rest column, so only the
        // tooltip and header name keys distinguish X from Y.
        return new TextColumnPropertyWrapper(
            ShapeLineColumns.LineSteppingRemainingXInStitches)
        {
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.LineSteppingRemainingXInStitches),
            TextBlockStyle = "ShapeLineRestTextBlockStyle",
            CellProperties =
            {
                CanUserEdit = false,
                HorizontalAlignment = HorizontalAlignment.Center,
            },
            ColumnProperties =
            {
                CanUserSort = false,
                TranslationKey = "RestHeaderTables",
                TranslationToolTipKey = "WidthStepRestTooltipTables",
                TranslationHeaderNameKey = "WidthStepRestHeaderTables",
                Width = 36,
            },
        };
    }

    /// <summary>
    /// Y partner of the remaining-value column, bound to LineSteppingRemainingYInStitches, with the
    /// same style, width and read-only cell.
    /// </summary>
    protected static TextColumnPropertyWrapper CreateColumnLineSteppingRemainingYInStitches()
    {
        // Like the X rest column, it leaves IsVisible unset, while every
        // ShapeLineNumberColumnPropertyWrapper column in this group sets IsVisible to true.
        return new TextColumnPropertyWrapper(
            ShapeLineColumns.LineSteppingRemainingYInStitches)
        {
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.LineSteppingRemainingYInStitches),
            TextBlockStyle = "ShapeLineRestTextBlockStyle",
            CellProperties =
            {
                CanUserEdit = false,
                HorizontalAlignment = HorizontalAlignment.Center,
            },
            ColumnProperties =
            {
                CanUserSort = false,
                TranslationKey = "RestHeaderTables",
                TranslationToolTipKey = "HeightStepRestTooltipTables",
                TranslationHeaderNameKey = "HeightStepRestHeaderTables",
                Width = 36,
            },
        };
    }

    /// <summary>
    /// Stepping width for the steps input type, keyed LineSteppingXInStitchesForInputTypeSteps. It
    /// takes whole stitches within the X coordinate range and is enabled by IsEnabledStepping.
    /// </summary>
    protected static ShapeLineNumberColumnPropertyWrapper CreateColumnLineSteppingXInStitches()
    {
        // StepHeaderTables is the TranslationKey of all four stepping columns. The tooltip and
        // header name keys carry the Width wording that tells this column apart.
        return new ShapeLineNumberColumnPropertyWrapper(ShapeLineColumns.LineSteppingXInStitchesForInputTypeSteps)
        {
            // ShapeInputType = ShapeInputType.LineSteppingSizeInInstitches, (other version: ShapeInputType holds no LineSteppingSizeInInstitches; the column keeps no input type)
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.LineSteppingXInStitches),
            MinValue = ValueRanges.Table_ShapeLine_CoordinateX_MinValue,
            MaxValue = ValueRanges.Table_ShapeLine_CoordinateX_MaxValue,
            DecimalPlaces = 0,
            StepSize = 1.0,
            CanBeNull = false,
            CellProperties =
            {
                IsEnabledBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsEnabledStepping),
                HorizontalAlignment = HorizontalAlignment.Center,
            },
            ColumnProperties =
            {
                TranslationKey = "StepHeaderTables",
                TranslationToolTipKey = "WidthStepTooltipTables",
                TranslationHeaderNameKey = "WidthStepHeaderTables",
                IsVisible = true,
                CanUserSort = false,
                Width = 40,
            },
        };
    }

    /// <summary>
    /// Display variant of the stepping width, keyed by the plain LineSteppingXInStitches id and
    /// bound to the same property as the input-type column.
    /// </summary>
    protected static ShapeLineNumberColumnPropertyWrapper CreateColumnLineSteppingXInStitchesForDisplay()
    {
        // IsEnabledBindingPathFallBackValue is false, so the cell is disabled when
        // IsEnabledStepping supplies no value. All other settings must match
        // CreateColumnLineSteppingXInStitches.
        return new ShapeLineNumberColumnPropertyWrapper(ShapeLineColumns.LineSteppingXInStitches)
        {
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.LineSteppingXInStitches),
            MinValue = ValueRanges.Table_ShapeLine_CoordinateX_MinValue,
            MaxValue = ValueRanges.Table_ShapeLine_CoordinateX_MaxValue,
            DecimalPlaces = 0,
            StepSize = 1.0,
            CanBeNull = false,
            CellProperties =
            {
                IsEnabledBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsEnabledStepping),
                IsEnabledBindingPathFallBackValue = false,
                HorizontalAlignment = HorizontalAlignment.Center,
            },
            ColumnProperties =
            {
                TranslationKey = "StepHeaderTables",
                TranslationToolTipKey = "WidthStepTooltipTables",
                TranslationHeaderNameKey = "WidthStepHeaderTables",
                IsVisible = true,
                CanUserSort = false,
                Width = 40,
            },
        };
    }

    /// <summary>
    /// Stepping height for the steps input type, keyed LineSteppingYInStitchesForInputTypeSteps. It
    /// uses zero decimals, a step of 1.0 and the Y coordinate range, and is enabled by
    /// IsEnabledStepping.
    /// </summary>
    protected static ShapeLineNumberColumnPropertyWrapper CreateColumnLineSteppingYInStitches()
    {
        // Pairs with the stepping width column, sharing its width, format and enabling flag. Its
        // tooltip and header name keys use the Height wording.
        return new ShapeLineNumberColumnPropertyWrapper(ShapeLineColumns.LineSteppingYInStitchesForInputTypeSteps)
        {
            // ShapeInputType = ShapeInputType.LineSteppingSizeInInstitches, (other version: ShapeInputType holds no LineSteppingSizeInInstitches; the column keeps no input type)
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.LineSteppingYInStitches),
            MinValue = ValueRanges.Table_ShapeLine_CoordinateY_MinValue,
            MaxValue = ValueRanges.Table_ShapeLine_CoordinateY_MaxValue,
            DecimalPlaces = 0,
            StepSize = 1.0,
            CanBeNull = false,
            CellProperties =
            {
                IsEnabledBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsEnabledStepping),
                HorizontalAlignment = HorizontalAlignment.Center,
            },
            ColumnProperties =
            {
                TranslationKey = "StepHeaderTables",
                TranslationToolTipKey = "HeightStepTooltipTables",
                TranslationHeaderNameKey = "HeightStepHeaderTables",
                IsVisible = true,
                CanUserSort = false,
                Width = 40,
            },
        };
    }

    /// <summary>
    /// Display variant of the stepping height, keyed LineSteppingYInStitches. It is identical to
    /// the input-type column apart from its id and the false fallback for its enabled state.
    /// </summary>
    protected static ShapeLineNumberColumnPropertyWrapper CreateColumnLineSteppingYInStitchesForDisplay()
    {
        // As with the other display variants, the separate ShapeLineColumns id is what
        // distinguishes this column from its input-type twin, since both bind
        // LineSteppingYInStitches.
        return new ShapeLineNumberColumnPropertyWrapper(ShapeLineColumns.LineSteppingYInStitches)
        {
            Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.LineSteppingYInStitches),
            MinValue = ValueRanges.Table_ShapeLine_CoordinateY_MinValue,
            MaxValue = ValueRanges.Table_ShapeLine_CoordinateY_MaxValue,
            DecimalPlaces = 0,
            StepSize = 1.0,
            CanBeNull = false,
            CellProperties =
            {
                IsEnabledBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsEnabledStepping),
                IsEnabledBindingPathFallBackValue = false,
                HorizontalAlignment = HorizontalAlignment.Center,
            },
            ColumnProperties =
            {
                TranslationKey = "StepHeaderTables",
                TranslationToolTipKey = "HeightStepTooltipTables",
                TranslationHeaderNameKey = "HeightStepHeaderTables",
                IsVisible = true,
                CanUserSort = false,
                Width = 40,
            },
        };
    }

    #endregion Column Creation

    #endregion Methods
}
