/*
 * Builds the header and description text of screen tips for elements drawn in the raster view:
 * anchors, shape elements, form pieces, body contours, control dimensions, knitting ranges, shape
 * lines and points, shape marks and startup areas. Each Init method takes a
 * ScreenTipWithErrorState and fills it from one model. It pulls labels from
 * TranslationManager.Translation, appends lines to a StringBuilder and writes the result to
 * Description at the end. Unit labels and values depend on grading properties such as the
 * hand-knitting method and the cm or inch input choice. Two private helpers resolve the module
 * name shown for shape line functions and fade-out, preferring a locally assigned knitting action
 * over an inherited default. For knitting ranges and shape lines in an error state, a suppressed
 * tool tip gets only the error text and is flagged as an error.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.RasterViews.ViewModels.Models.RasterShapeModels;
using Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Translation;



namespace Phx.Components.UI.RasterViews.Common.Helpers;

#pragma warning disable CS0618
/// <summary>
/// Holds no state: the methods only read the given models and write to the screen tip passed in, so
/// the text depends solely on the arguments and the current translations.
/// </summary>
internal static class DrawingVisualToolTipHelper
{
    /// <summary>
    /// Shows the pending form anchor position in stitches; N0 rounds each coordinate to a whole
    /// number with the current culture's group separators, e.g. X 1234.6 becomes "1,235" under an
    /// English culture.
    /// </summary>
    public static void InitScreenTipPendingFormAnchor(ScreenTipWithErrorState screenTip, Point anchorPointInStitches)
    {
        screenTip.Header = TranslationManager.Translation["RasterView_SingleShapeAnchor_TooltipHeader"];
        var description = new StringBuilder();
        description.AppendLine($"X {anchorPointInStitches.X:N0}  Y {anchorPointInStitches.Y:N0} " +
                               $"{TranslationManager.Translation["ShapeGradingProperties_RadioBttn_Stitch"]}");
        screenTip.Description = description.ToString();
    }

    /// <summary>
    /// The header is fixed; the description lists the display text of the element's type, found by
    /// matching the current type value against the available type item view models, followed by the
    /// fixed direction when one is set.
    /// </summary>
    internal static void InitScreenTipOfAdditionalShapeElement(ScreenTipWithErrorState screenTip,
        AdditionalShapeElementModel additionalShapeElementModel)
    {
        screenTip.Header = $"{TranslationManager.Translation["ShapeMainLineVectorGks_ShapeElement"]}";
        var description = new StringBuilder();
        var shapeElement = additionalShapeElementModel.ShapeElementDataViewModel.ShapeElementTypeItemViewModels
            .FirstOrDefault(item => item.Value == additionalShapeElementModel.ShapeElementDataViewModel.ShapeElementType);
        // If no item matches the current type, FirstOrDefault yields null and the type line is
        // omitted rather than failing.
        if (shapeElement is not null)
        {
            description.AppendLine($"{shapeElement.DisplayText}");
        }

        if (additionalShapeElementModel.FixedDirectionType != FixedDirectionType.None)
        {
            // The translation key is built from the enum member name, so every FixedDirectionType
            // member other than None needs a matching "FixedDirection_" entry followed by that
            // name.
            var fixedDirectionString = "FixedDirection_" + additionalShapeElementModel.FixedDirectionType.ToString();
            // The translated template receives the direction text as format argument {0};
            // AppendFormat does not end the line, hence the AppendLine that follows.
            description.AppendFormat(TranslationManager.Translation["ShapePointVectorGks_Fixed"].ToString(),
                TranslationManager.Translation[fixedDirectionString]);
            description.AppendLine();
        }

        if (false /* additionalShapeElementModel.ShapeElementDataViewModel.ShapeElementType == ShapeElementType.ColoredArea (other version) */)
        {
            if (!additionalShapeElementModel.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillColorViewModel.Key
                    .Equals(Key16.Empty))
            {
                var elementColor =
                    additionalShapeElementModel.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillColorViewModel.Description;
                description.AppendLine($"{TranslationManager.Translation["ShapeElement_FillColorTooltip"]}: {elementColor}");
            }
        }

        if (false /* additionalShapeElementModel.ShapeElementDataViewModel.ShapeElementType == ShapeElementType.ColoredArea (other version) */)
        {
            if (additionalShapeElementModel.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel
                    .FillingKnittingActionIdentifierViewModel.KnittingActionViewModel is
                IKnittingActionRepositoryLinkViewModel knittingActionRepositoryLinkViewModel)
            {
                description.AppendLine(
                    $"{TranslationManager.Translation["ShapeMarkPropertiesControl_Module"]}: {knittingActionRepositoryLinkViewModel.Name}");
            }
        }

        screenTip.Description = description.ToString();
    }

    /// <summary>
    /// Lists the form piece name, when a table item is linked, followed by its key, corner
    /// positions and the height and width of the surrounding rectangle; each label is padded with
    /// tabs so the values line up.
    /// </summary>
    internal static void InitScreenTipOfRasterShapeContour(ScreenTipWithErrorState screenTip,
        RasterShapeContourModel rasterShapeContourModel)
    {
        screenTip.Header = TranslationManager.Translation["Formpiece"].ToString();
        var description = new StringBuilder();
        // Without a table item view model only the name line is skipped; the position info is read
        // in every case.
        if (rasterShapeContourModel.TableItemFormPieceViewModel is not null)
        {
            description.AppendLine($"Name: \t\t\t{rasterShapeContourModel.TableItemFormPieceViewModel.Name}");
        }

        description.AppendLine($"FormPieceKey: \t\t{rasterShapeContourModel.FormPiecePositionInfo.FormPieceKey}");
        description.AppendLine($"LeftBottom Position: \t{rasterShapeContourModel.FormPiecePositionInfo.LeftBottomPos}");
        description.AppendLine($"RightTop Position: \t{rasterShapeContourModel.FormPiecePositionInfo.RightTopPos}");
        description.AppendLine($"HeightSurroundingRect: \t{rasterShapeContourModel.FormPiecePositionInfo.GetHeightSurroundingRect()}");
        description.AppendLine($"WidthSurroundingRect: \t{rasterShapeContourModel.FormPiecePositionInfo.GetWidthSurroundingRect()}");
        screenTip.Description = description.ToString();
    }

    /// <summary>
    /// Only a header naming the base shape kind; the description is set to an empty string so the
    /// tip shows no body text.
    /// </summary>
    internal static void InitScreenTipOfBodyContour(ScreenTipWithErrorState screenTip, string shapeKind)
    {
        screenTip.Header = $"{TranslationManager.Translation["SingleShapeTypePropertyControl_Label_BaseShapeKind"]}: {shapeKind}";
        screenTip.Description = string.Empty;
    }

    /// <summary>
    /// Reuses the already formatted dimension label text and swaps its unit marker character for a
    /// translated unit word.
    /// </summary>
    internal static void InitScreenTipOfControlDimension(ScreenTipWithErrorState screenTip, ControlDimensionModel controlDimensionModel,
        FormattedText dimensionText)
    {
        screenTip.Header = $"{TranslationManager.Translation["ShapeDimensioningVector_ControlDimension"]}";
        var description = new StringBuilder();
        // The unit from key SingleShapeViewModel_Touren applies only to vertical dimensions under
        // the hand-knitting method; horizontal dimensions, and every dimension without that
        // method, use the stitch unit. Each branch replaces a different marker character, so text
        // carrying the other marker passes through unchanged.
        if (controlDimensionModel.SingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel
                .IsHandKnittingMethod && !controlDimensionModel.TableItemControlDimensioningViewModel.IsHorizontal)
        {
            var newDimensionText = dimensionText.Text.Replace("Ǆ", $"{TranslationManager.Translation["SingleShapeViewModel_Touren"]}");
            description.AppendLine($"{newDimensionText}");
        }
        else
        {
            var newDimensionText = dimensionText.Text.Replace("Ǉ", $"{TranslationManager.Translation["ShapeGradingProperties_RadioBttn_Stitch"]}");
            description.AppendLine($"{newDimensionText}");
        }
        screenTip.Description = description.ToString();
    }

    /// <summary>
    /// The header is the knitting range label followed by the main number taken from the range's
    /// table item key; the sub number is discarded.
    /// </summary>
    internal static void InitScreenTipOfKnittingRangePlacement(ScreenTipWithErrorState screenTip,
        KnittingRangePlacementModel knittingRangePlacementModel)
    {
        var knittingRangePlacementDataViewModel = knittingRangePlacementModel.KnittingRangePlacementDataViewModel;
        knittingRangePlacementDataViewModel.KnittingRangePlacementData.KnittingRangeTableItemKey
            .GetKnittingRangeTypeMainAndSubNumber(out var mainKey, out _);
        var description = new StringBuilder();
        screenTip.Header = $"{TranslationManager.Translation["GksView2_KnittingArea_TooltipHeader"]} {mainKey}";
        // A negative height puts the error text on the first line of the description.
        if (knittingRangePlacementDataViewModel.IsHeightNegativeError)
        {
            description.AppendLine($"{TranslationManager.Translation["GradingView_KnittingRangeAssignment_ErrorNegativeHeight"]}");

            // When the tip is suppressed, only the error is shown and IsErrorState is set before
            // returning; otherwise the offset line follows the error line and IsErrorState is left
            // as it was.
            if (screenTip.IsToolTipSuppressed)
            {
                screenTip.Description = description.ToString();
                screenTip.IsErrorState = true;
                return;
            }
        }

        // The translated text serves as a composite format string, with the Y position in stitches
        // as argument {0}.
        description.AppendLine(string.Format($"{TranslationManager.Translation["ShapeGradingYarnView_KnittingAreaInfo_ToolTip_Offset"]}",
            knittingRangePlacementModel.KnittingRangePlacementDataViewModel.KnittingRangePlacementRasterDataViewModel
                .YPositionInStitches));
        screenTip.Description = description.ToString();
    }

    /// <summary>
    /// The header tells completion lines from ordinary shape lines. The description holds any error
    /// text, then the line size, curve type, function module and fade-out module.
    /// </summary>
    internal static void InitScreenTipOfMainLine(ScreenTipWithErrorState screenTip, MainShapeLineModel mainShapeLineModel)
    {
        screenTip.Header = mainShapeLineModel.TableItemShapeLineViewModel.IsCompletionLine
            ? $"{TranslationManager.Translation["ShapeMainLineVectorGks_CompletionShapeLine"]}"
            : $"{TranslationManager.Translation["ShapeMainLineVectorGks_ShapeLine"]}";
        var description = new StringBuilder();
        if (mainShapeLineModel.TableItemShapeLineViewModel?.ErrorState is not ShapeLineErrorState.None)
        {
            // Each known error state maps to its translated message; any other non-None value gets
            // a fixed, untranslated text.
            switch (mainShapeLineModel.TableItemShapeLineViewModel.ErrorState)
            {
                case ShapeLineErrorState.LineCrossing:
                    description.AppendLine($"{TranslationManager.Translation["GradingView_ShapeLine_ErrorStateLineCrossing"]}");
                    break;

                case ShapeLineErrorState.StartDataInconsitent:
                    description.AppendLine($"{TranslationManager.Translation["GradingView_ShapeLine_ErrorStateStartDataInconsitent"]}");
                    break;

                // case ShapeLineErrorState.NotSupportedStitchDensityDeviationForLineFunction: (other version)
                    // description.AppendLine(
                        // $"{TranslationManager.Translation["GradingView_ShapeLine_ErrorStateStitchDensitiyTransitionNotSupportedForLineFunction"]}");
                    // break;

                case ShapeLineErrorState.EndLineDeviation:
                    description.AppendLine($"{TranslationManager.Translation["GradingView_ShapeLine_ErrorStateEndLineDeviation"]}");
                    break;

                // case ShapeLineErrorState.InconsistentFunctionType: (other version)
                    // description.AppendLine($"{TranslationManager.Translation["GradingView_ShapeLine_ErrorInconsistentLineFunction"]}");
                    // break;

                default:
                    description.AppendLine("Unknown error state");
                    break;
            }

            // As with knitting ranges, a suppressed tip shows only the error and is flagged, while
            // an unsuppressed tip continues with the regular details below the error line.
            if (screenTip.IsToolTipSuppressed)
            {
                screenTip.Description = description.ToString();
                screenTip.IsErrorState = true;
                return;
            }
        }

        var shapeCollectionViewModel = mainShapeLineModel.SingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel;
        // Sizes are taken as absolute values, so lines running left or downward still report
        // positive deltas.
        var shapeLineSize = new Size(Math.Abs(mainShapeLineModel.TableItemShapeLineViewModel.LineSizeXInStitches),
            Math.Abs(mainShapeLineModel.TableItemShapeLineViewModel.LineSizeYInStitches));

        var isHandKnittingMethod = shapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsHandKnittingMethod;
        var unit = isHandKnittingMethod
            ? $"{TranslationManager.Translation["SingleShapeViewModel_Touren"]}"
            : $"{TranslationManager.Translation["ShapeGradingProperties_RadioBttn_Stitch"]}";
        var height = isHandKnittingMethod
            ? shapeLineSize.Height / 2
            : shapeLineSize.Height;
        // AppendFormat fills {0} to {3} with width, stitch label, height and unit; the line is
        // ended separately.
        description.AppendFormat("ΔX: {0} {1}   ΔY: {2} {3}",
            shapeLineSize.Width,
            TranslationManager.Translation["ShapeGradingProperties_RadioBttn_Stitch"],
            height,
            unit);
        description.AppendLine();

        description.Append($"{TranslationManager.Translation["CurveParameterControl_Label_CurveType"]}: ");
        description.AppendLine($"{mainShapeLineModel.TableItemShapeLineViewModel.ShapeCurveTypeForMainLineViewModel.DisplayText}");

        var functionModuleDescription = $"{TranslationManager.Translation["ShapeLineTable_Header_Module"]}: ";
        // The helper returns an empty string for function types it does not handle, which leaves
        // only the label on this line.
        functionModuleDescription += GetFunctionModuleDescription(mainShapeLineModel.TableItemShapeLineViewModel);
        description.AppendLine($"{functionModuleDescription}");

        var fadeOutModuleDescription = $"{TranslationManager.Translation["ShapeGradingProperties_Headline_FadeOut"]}: ";
        fadeOutModuleDescription +=
            GetLocalOrDefaultModuleDescription(mainShapeLineModel.TableItemShapeLineViewModel.FadeOutViewModel
                .FillingKnittingActionIdentifierWithInheritanceViewModel);
        description.AppendLine($"{fadeOutModuleDescription}");
        screenTip.Description = string.Empty;
        screenTip.Width = double.NaN;
        screenTip.Description = description.ToString();
    }

    /// <summary>
    /// Shows the absolute point position in cm or inch and, when set, its fixed direction for the
    /// current size.
    /// </summary>
    internal static void InitScreenTipOfShapeLinePoint(ScreenTipWithErrorState screenTip,
        MainShapeLinePointModel mainShapeLinePointModel)
    {
        screenTip.Header = $"{TranslationManager.Translation["ShapePointVectorGks_ShapePoint"]}";
        var description = new StringBuilder();

        // The position is read from the owning shape line's table item, not from the point model
        // itself.
        var xPositionInCm = mainShapeLinePointModel.MainShapeLineModel.TableItemShapeLineViewModel.AbsolutePositionXInCm;
        var yPositionInCm = mainShapeLinePointModel.MainShapeLineModel.TableItemShapeLineViewModel.AbsolutePositionYInCm;
        var unitInCmOrInch = $"{TranslationManager.Translation["OptionsDlgGradingControl_RadioButton_Cm"]}";
        var digitsAfterDecimalPoint = 1;
        // With inch input the values are divided by 2.54 and rounded to two decimals instead of
        // one, e.g. 12.7 cm shows as 5 inch, while 3.456 cm shows as 3.5 cm; the variables keep
        // their cm names after conversion.
        if (!mainShapeLinePointModel.SingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel
                .GradingPropertiesDataViewModel.IsInputInCm)
        {
            unitInCmOrInch = $"{TranslationManager.Translation["OptionsDlgGradingControl_RadioButton_Inch"]}";
            digitsAfterDecimalPoint = 2;
            xPositionInCm /= 2.54;
            yPositionInCm /= 2.54;
        }
        description.AppendLine(
            $"X: {Math.Round(xPositionInCm, digitsAfterDecimalPoint)} {unitInCmOrInch}   Y: {Math.Round(yPositionInCm, digitsAfterDecimalPoint)} {unitInCmOrInch}");

        // The fixed direction is resolved by GradingPointBusiness for the current size instead of
        // being read from a model property, unlike the shape element tip.
        var fixedDirection =
            mainShapeLinePointModel.SingleShapeViewModel.ShapingBase.GradingPointBusiness.GetFixedDirectionInCurrentSize(mainShapeLinePointModel
                .TableItemGradingPointViewModel);
        if (fixedDirection != FixedDirectionType.None)
        {
            var fixedDirectionString = "FixedDirection_" + fixedDirection.ToString();
            description.AppendFormat($"{TranslationManager.Translation["ShapePointVectorGks_Fixed"]}",
                TranslationManager.Translation[fixedDirectionString]);
            description.AppendLine();
        }

        screenTip.Description = description.ToString();
    }


    /// <summary>
    /// Sets only the description, leaving Header untouched, and returns the same text. The lines
    /// are the mark name, its stitch position and, when one is assigned, the module.
    /// </summary>
    internal static string InitScreenTipOfShapeMarkPoint(ScreenTipWithErrorState screenTip, ShapeMarkModelBase shapeMarkModelBase)
    {
        var description = new StringBuilder();
        var tableItemShapeMarkViewModel = shapeMarkModelBase.TableItemShapeMarkViewModel;
        description.AppendLine($"{shapeMarkModelBase.TableItemShapeMarkViewModel.DataItem.Name}");
        description.AppendLine($"X {shapeMarkModelBase.AbsolutePositionInStitches.X:N0}  Y {shapeMarkModelBase.AbsolutePositionInStitches.Y:N0}  " +
                               $"{TranslationManager.Translation["ShapeGradingProperties_RadioBttn_Stitch"]}");

        // The module line appears only when a knitting action is assigned to the mark.
        if (tableItemShapeMarkViewModel.KnittingActionIdentifierViewModel.KnittingActionViewModel is not null)
        {
            description.AppendLine(
                $"{TranslationManager.Translation["ShapeMarkPropertiesControl_Module"]}: {tableItemShapeMarkViewModel.KnittingActionIdentifierViewModel.KnittingActionViewModel.Name}");
        }

        screenTip.Description = description.ToString();
        return description.ToString();
    }

    /// <summary>
    /// The first line is the start module name; it is an empty line when no action is set, since a
    /// null name interpolates as empty text.
    /// </summary>
    internal static void InitScreenTipOfStartModule(ScreenTipWithErrorState screenTip, IStartDataRefViewModel startDataRefViewModel)
    {
        screenTip.Header = $"{TranslationManager.Translation["GksView_ScreenTipHeader_StartupArea"]}";
        var description = new StringBuilder();
        description.AppendLine($"{startDataRefViewModel.StartKnittingActionIdentifierViewModel.KnittingActionViewModel?.Name}");
        // With doubling enabled, the doubling module and the additional left and right widths are
        // added.
        if (startDataRefViewModel.UseDoubling)
        {
            description.AppendLine(
                $"{TranslationManager.Translation["DoublingDiaNewExpand"]}: {startDataRefViewModel.DoublingKnittingActionIdentifierViewModel.KnittingActionViewModel?.Name}");
            description.AppendLine(
                $"{TranslationManager.Translation["UserControls_StartConfigControl_AdditionalWidthLeft"]}: {startDataRefViewModel.DoublingWidthLeft}");
            description.AppendLine(
                $"{TranslationManager.Translation["UserControls_StartConfigControl_AdditionalWidthRight"]}: {startDataRefViewModel.DoublingWidthRight}");
        }
        screenTip.Description = description.ToString();
    }

    /// <summary>
    /// Accepts a null fabric piece; the tip then shows only the header and, on error, the
    /// inconsistency message.
    /// </summary>
    internal static void InitScreenTipOfStartupContour(ScreenTipWithErrorState screenTip, ITableItemFabricPieceViewModel fabricPieceViewModel,
        bool isError)
    {
        screenTip.Header = $"{TranslationManager.Translation["GksView_ScreenTipHeader_StartupArea"]}";
        var startDataRefViewModel = fabricPieceViewModel?.StartDataRefViewModel;
        var description = new StringBuilder();
        if (startDataRefViewModel is not null)
        {
            description.AppendLine($"{startDataRefViewModel.StartKnittingActionIdentifierViewModel.KnittingActionViewModel?.Name}");
            // The doubling line is added when the pattern and start stitch densities differ by
            // more than 0.01 needles, e.g. 12 against 10, while 12 against 12.005 counts as equal.
            // Doubling is inferred here from the densities, not from UseDoubling.
            if (Math.Abs(fabricPieceViewModel.StitchDensityPatternViewModel.Needles - fabricPieceViewModel.StitchDensityStartViewModel.Needles) >
                0.01)
            {
                description.AppendLine(
                    $"{TranslationManager.Translation["DoublingDiaNewExpand"]}: {startDataRefViewModel.DoublingKnittingActionIdentifierViewModel.KnittingActionViewModel?.Name}");
            }
        }

        // The error reuses the shape line start-data-inconsistent message and is appended after
        // any module lines.
        if (isError)
        {
            description.AppendLine($"{TranslationManager.Translation["GradingView_ShapeLine_ErrorStateStartDataInconsitent"]}");
        }
        screenTip.Description = description.ToString();
    }

    /// <summary>
    /// Picks the filling knitting action identifier that belongs to the line's function type and
    /// resolves its module name; function types without a case leave the result as an empty string.
    /// </summary>
    private static string GetFunctionModuleDescription(ITableItemShapeLineViewModel tableItemShapeLineViewModel)
    {
        var functionModuleDescription = string.Empty;
        switch (tableItemShapeLineViewModel.ShapeLineFunctionType)
        {
            // case ShapeLineFunctionType.None: (other version)
                // break;

            case ShapeLineFunctionType.Narrowing:
                functionModuleDescription =
                    GetLocalOrDefaultModuleDescription(tableItemShapeLineViewModel.NarrowingViewModel
                        .FillingKnittingActionIdentifierWithInheritanceViewModel);
                break;

            case ShapeLineFunctionType.Widening:
                functionModuleDescription =
                    GetLocalOrDefaultModuleDescription(tableItemShapeLineViewModel.WideningViewModel
                        .FillingKnittingActionIdentifierWithInheritanceViewModel);
                break;

            case ShapeLineFunctionType.MultiStepNarrowing:
                functionModuleDescription =
                    GetLocalOrDefaultModuleDescription(tableItemShapeLineViewModel.MultiStepNarrowingViewModel
                        .FillingKnittingActionIdentifierWithInheritanceViewModel);
                break;

            case ShapeLineFunctionType.MultiStepWidening:
                functionModuleDescription =
                    GetLocalOrDefaultModuleDescription(tableItemShapeLineViewModel.MultiStepWideningViewModel
                        .FillingKnittingActionIdentifierWithInheritanceViewModel);
                break;

            case ShapeLineFunctionType.BindOff:
            // Single-step and multi-step bind-off share BindOffViewModel.
            // case ShapeLineFunctionType.MultiStepBindOff: (other version)
                functionModuleDescription =
                    GetLocalOrDefaultModuleDescription(tableItemShapeLineViewModel.BindOffViewModel
                        .FillingKnittingActionIdentifierWithInheritanceViewModel);
                break;

            // This case also reads BindOffViewModel.
            // case ShapeLineFunctionType.BindOffWithRirShort: (other version)
                // functionModuleDescription =
                    // GetLocalOrDefaultModuleDescription(tableItemShapeLineViewModel.BindOffViewModel
                        // .FillingKnittingActionIdentifierWithInheritanceViewModel);
                // break;

            // case ShapeLineFunctionType.Automatic: (other version)
                // break;

            // case ShapeLineFunctionType.Separated: (other version)
                // break;
        }

        return functionModuleDescription;
    }

    /// <summary>
    /// Resolution order: an empty identifier gives the text from key
    /// YarnCarrierDialog_FPM_NoTechnicElementAssigned, then the locally set action name, then the
    /// inherited default name, and an empty string if neither exists.
    /// </summary>
    private static string GetLocalOrDefaultModuleDescription(
        IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel fillingKnittingActionIdentifierWithInheritanceViewModel)
    {
        // IsEmpty is checked first, so an empty identifier never shows a default name even when
        // one exists.
        if (fillingKnittingActionIdentifierWithInheritanceViewModel.IsEmpty)
        {
            return $"{TranslationManager.Translation["YarnCarrierDialog_FPM_NoTechnicElementAssigned"]}";
        }

        if (fillingKnittingActionIdentifierWithInheritanceViewModel.KnittingActionViewModel is not null)
        {
            return fillingKnittingActionIdentifierWithInheritanceViewModel.KnittingActionViewModel.Name;
        }

        if (fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultKnittingActionViewModel is not null)
        {
            return fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultKnittingActionViewModel.Name;
        }

        return string.Empty;
    }
}

#pragma warning restore CS0618
