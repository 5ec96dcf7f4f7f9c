/*
 * Builds the header and description text of the screen tips and tool tips shown over the elements
 * of the shape grading views: mark points, shape lines and their points, dimensions, knitting
 * ranges, start areas and a few others. Most Init methods take a ScreenTipWithErrorState and a
 * view model, set Header from TranslationManager, collect the description lines in a StringBuilder
 * and assign Description from it. CreateToolTipOfMarkPoint and ShapeDeviationPointInfo return the
 * text instead. Lengths are read from the view models in centimetres and are divided by 2.54 and
 * shown with one more decimal when the grading properties say input is not in cm. In the shape
 * line and knitting range tips, error text can end the method early with IsErrorState set when the
 * tip's IsToolTipSuppressed flag is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.Language;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.GksViews.Common.Decorators.Painters;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.Utilities;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeElementType;
using Phx.Locale.Interfaces;
using Phx.Translation;

namespace Phx.Components.UI.GksViews.Common.Helpers
{
    /// <summary>
    /// All members are static and the class holds no fields, so the methods can be called in any
    /// order and each one rebuilds its tip from the current view model values.
    /// </summary>
    internal static class ToolTipHelper
    {
        #region Tooltips
        /// <summary>
        /// Only the header is set and the anchor view model is not read; the description is set to
        /// empty so that text from an earlier use of the same screen tip object is replaced.
        /// </summary>
        public static void InitScreenTipOfAnchor(ScreenTipWithErrorState screenTip, AnchorViewModelBase anchorViewModelBase)
        {
            screenTip.Header = TranslationManager.Translation
                [LanguageIdentifiers.ShapeMarkContentAlignmentHeaderTables].ToString();
            screenTip.Description = string.Empty;
        }

        /// <summary>
        /// Builds the mark point text line by line: the mark's name, its position, the fixed
        /// direction if there is one, and the module name if a knitting action is assigned. The
        /// caller receives a plain string, because this method does not touch a screen tip.
        /// </summary>
        internal static string CreateToolTipOfMarkPoint( ShapeMarkViewModelBase shapeMarkViewModelBase )
        {
            StringBuilder stringBuilder = new StringBuilder();

            var tableItemShapeMarkViewModel = shapeMarkViewModelBase.TableItemShapeMarkViewModel;
            
            // The code treats both offsets at the shape line as centimetres; they are divided by
            // 2.54 further down only when the grading input is in inches.
            double xValueInCm = tableItemShapeMarkViewModel.OffsetXInUnitAtShapeLine;
            double yValueInCm = tableItemShapeMarkViewModel.OffsetYInUnitAtShapeLine;
            string unitStringInCmOrInches = TranslationManager.Translation[LanguageIdentifiers.OptionsDlgGradingControl_RadioButton_Cm].ToString();
            // One decimal for cm; the inch branch below raises it to two, together with the unit
            // label.
            int roundAccuracy = 1;

            // Example: an offset of 12.7 stays 12.7 cm in cm mode, and in inch mode becomes 12.7 /
            // 2.54 = 5, printed with two-decimal rounding and the translated inch label.
            if ( !shapeMarkViewModelBase.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsInputInCm )
            {
                unitStringInCmOrInches = TranslationManager.Translation[LanguageIdentifiers.OptionsDlgGradingControl_RadioButton_Inch].ToString();
                roundAccuracy = 2;
                xValueInCm = xValueInCm / 2.54;
                yValueInCm = yValueInCm / 2.54;
            }
            

            stringBuilder.AppendLine(
                $"{shapeMarkViewModelBase.TableItemShapeMarkViewModel.DataItem.Name}");

            // In stitch view the absolute position is shown instead of the offsets, formatted with
            // N0, which gives whole numbers with group separators, e.g. 1234.6 prints as 1,235 in
            // an English culture.
            if (shapeMarkViewModelBase.GksSingleShapeViewModel.GksViewViewModelBase.IsViewInStitchUnit)
            {
                stringBuilder.AppendLine(
                $"Position: X {shapeMarkViewModelBase.AbsolutePositionInCmOrStitches.X:N0}  Y {shapeMarkViewModelBase.AbsolutePositionInCmOrStitches.Y:N0}  {TranslationManager.Translation["StitchUnitItem"]}");
            }
            else
            {
                // Outside stitch view the converted offsets are rounded separately, and each one
                // is followed by the unit label chosen above.
                stringBuilder.AppendLine($"X {Math.Round( xValueInCm, roundAccuracy )} {unitStringInCmOrInches}  Y {Math.Round( yValueInCm, roundAccuracy )} {unitStringInCmOrInches}");
            }

            AppendDimensionInfo(shapeMarkViewModelBase, stringBuilder);

            // Non means no fixed direction and adds nothing. Any other member is turned into a
            // translation key by prefixing "FixedDirection_" to the enum member's name. The Fixed
            // text is used as a format string whose {0} receives the translated direction.
            if (shapeMarkViewModelBase.FixedDirectionTypeOfPoint != FixedDirectionType.Non)
            {
                string directionStringKey = "FixedDirection_" + shapeMarkViewModelBase.FixedDirectionTypeOfPoint.ToString();
                stringBuilder.AppendFormat(TranslationManager.Translation[LanguageIdentifiers.ShapePointVectorGks_Fixed].ToString(),
                TranslationManager.Translation[directionStringKey]);
                // AppendFormat writes no line end, so this closes the direction line before the
                // module line.
                stringBuilder.AppendLine();
            }
            
            // Only the assigned module's name is shown; a null knitting action view model adds no
            // module line.
            if (tableItemShapeMarkViewModel.KnittingActionIdentifierViewModel.KnittingActionViewModel != null)
            {
                stringBuilder.AppendLine($"{TranslationManager.Translation["ShapeMarkPropertiesControl_Module"]}: {tableItemShapeMarkViewModel.KnittingActionIdentifierViewModel.KnittingActionViewModel.Name}");
            }
            
            return stringBuilder.ToString();
        }
        
        /// <summary>
        /// Sets the header to the shape element label, then lists the element's type name and its
        /// fixed moving direction, if any, in the description.
        /// </summary>
        internal static void InitScreenTipOfAdditionalShapeElement(ScreenTipWithErrorState screenTip, AdditionalShapeElementViewModel
                                                                       additionalShapeElementViewModel)
        {
            screenTip.Header = TranslationManager.Translation["ShapeMainLineVectorGks_ShapeElement"].ToString();

            StringBuilder stringBuilder = new StringBuilder();

            // Takes the first type item whose Value equals the element's current ShapeElementType,
            // which gives the display text of that type.
            IShapeElementTypeItemViewModel shapeElementTypeItemViewModel =
                additionalShapeElementViewModel.ShapeElementDataViewModel.ShapeElementTypeItemViewModels.FirstOrDefault(
                    item =>
                        item.Value ==
                        additionalShapeElementViewModel.ShapeElementDataViewModel.ShapeElementType);

            // When no item matches, the type line is left out and the description may start with
            // the direction line or be empty.
            if (shapeElementTypeItemViewModel != null)
            {
                stringBuilder.AppendLine($"{shapeElementTypeItemViewModel.DisplayText}");
            }

            // Uses the same "FixedDirection_" key scheme as the mark points, but reads
            // MovingFixedDirectionType of the element.
            if (additionalShapeElementViewModel.MovingFixedDirectionType != FixedDirectionType.Non)
            {
                string directionStringKey = "FixedDirection_" + additionalShapeElementViewModel.MovingFixedDirectionType.ToString();
                stringBuilder.AppendFormat(TranslationManager.Translation[LanguageIdentifiers.ShapePointVectorGks_Fixed].ToString(), TranslationManager.Translation[directionStringKey]);
                stringBuilder.AppendLine();
            }
            

            if (false /* other version: additionalShapeElementViewModel.ShapeElementDataViewModel.ShapeElementType ==
                ShapeElementType.Fill (ShapeElementType holds no Fill) */)
            {
                if (!additionalShapeElementViewModel.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillColorViewModel.Key.Equals(Key16.Empty)) // add fill color info
                {
                    string fillColorInfo = additionalShapeElementViewModel.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillColorViewModel.Description;
                    stringBuilder.AppendLine(
                        $"{TranslationManager.Translation["ShapeElement_FillColorTooltip"]}: {fillColorInfo}");
                }
            }
            

            if ((false /* other version: additionalShapeElementViewModel.ShapeElementDataViewModel.ShapeElementType ==
                 ShapeElementType.Fill (ShapeElementType holds no Fill) */) && additionalShapeElementViewModel.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillingKnittingActionIdentifierViewModel.KnittingActionViewModel != null)
            {
                stringBuilder.AppendLine($"{TranslationManager.Translation["ShapeMarkPropertiesControl_Module"]}: {additionalShapeElementViewModel.ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.FillingKnittingActionIdentifierViewModel.KnittingActionViewModel.Name}");
            }
           
            // Written last, so the tip shows every line collected above at once.
            screenTip.Description = stringBuilder.ToString();
        }

        /// <summary>
        /// The shape kind arrives as ready text from the caller and is put into the header after
        /// the base shape kind label; the description is emptied.
        /// </summary>
        internal static void InitScreenTipOfBodyContour(ScreenTipWithErrorState screenTip, string shapeKind)
        {
            screenTip.Header = $"{TranslationManager.Translation["SingleShapeTypePropertyControl_Label_BaseShapeKind"]}: {shapeKind}";

            screenTip.Description = string.Empty;
        }

        /// <summary>
        /// Copies the text of the FormattedText already drawn for the dimension into the
        /// description, after replacing one fixed character in it with a translated unit word.
        /// </summary>
        internal static void InitScreenTipOfControlDimension(ScreenTipWithErrorState screenTip, ControlDimensionViewModel controlDimensionViewModel, FormattedText dimensionText)
        {
            screenTip.Header = TranslationManager.Translation
                [LanguageIdentifiers.ShapeDimensioningVector_ControlDimension].ToString();

            StringBuilder stringBuilder = new StringBuilder();

            // Chooses between the two replacements: only a vertical dimension (IsHorizontal false)
            // under the hand knitting method gets the Touren label.
            var isHandKnittingMethod =
                controlDimensionViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel
                    .GradingDataViewModel.GradingPropertiesDataViewModel.IsHandKnittingMethod;
            if (isHandKnittingMethod && !controlDimensionViewModel.IsHorizontal)
            {
                // The hand knitting case swaps its marker character for the translated Touren
                // text; the rest of the dimension text is kept as drawn.
                string newValue = dimensionText.Text.Replace("Ǆ",
                    TranslationManager.Translation[LanguageIdentifiers.SingleShapeViewModel_Touren].ToString());
                stringBuilder.AppendLine($"{newValue}");
            }
            else
            {
                // Every other case, including all horizontal dimensions, swaps a different marker
                // character for the translated stitch label.
                string newValue = dimensionText.Text.Replace("Ǉ",
                    TranslationManager.Translation[
                        LanguageIdentifiers.ShapeGradingProperties_RadioBttn_Stitch].ToString());
                stringBuilder.AppendLine($"{newValue}");
            }
            
            screenTip.Description = stringBuilder.ToString();
        }

        /// <summary>
        /// Lists the formula and measurement behind the dimension with the converted length, then
        /// any stitch correction and whether it is the main dimension.
        /// </summary>
        internal static void InitScreenTipOfGradingDimension(ScreenTipWithErrorState screenTip, GradingDimensionViewModel gradingDimensionViewModel)
        {
            screenTip.Header = TranslationManager.Translation[LanguageIdentifiers.ShapeDimensioningVector_Dimension].ToString();

            StringBuilder stringBuilder = new StringBuilder();

            string unitCmOrInch =
                TranslationManager.Translation[LanguageIdentifiers.OptionsDlgGradingControl_RadioButton_Cm].ToString();
            int roundAccuracy = 1;
            // DimensionLengthInCm is converted once here and reused by both the formula and the
            // measurement lines below.
            double lengthInCmOrInches = gradingDimensionViewModel.DimensionLengthInCm;
            
            if (!gradingDimensionViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsInputInCm)
            {
                unitCmOrInch = TranslationManager.Translation[LanguageIdentifiers
                    .OptionsDlgGradingControl_RadioButton_Inch].ToString();
                roundAccuracy = 2;
                // Example: 25.4 cm becomes 10 inches, and Math.Round then uses two decimals, so 10
                // is printed with the inch label.
                lengthInCmOrInches /= 2.54;
            }
            
            // For a formula-driven dimension, a Formula header line is written first, followed by
            // the formula's description and the rounded length.
            if (gradingDimensionViewModel.ConcreteDimensioningViewModel.TableItemDimensioningViewModel.IsDependentOnFormula)
            {
                stringBuilder.AppendLine(TranslationManager.Translation
                    [LanguageIdentifiers.ShapePointVectorGks_Formel].ToString());

                stringBuilder.AppendLine($"{gradingDimensionViewModel.ConcreteDimensioningViewModel.TableItemDimensioningViewModel.MeasurementOrFormulaBaseViewModel.Description}: {Math.Round(lengthInCmOrInches, roundAccuracy)} {unitCmOrInch}");
            }

            // Both the formula lines and this measurement line can appear together, each with the
            // same rounded length.
            var measurementViewModel = gradingDimensionViewModel.ConcreteDimensioningViewModel
                .TableItemDimensioningViewModel.MeasurementViewModel;
            if ( measurementViewModel != null)
            {
                // The measurement description is looked up through GetTextByGID rather than the
                // Translation indexer.
                String dimensionText = $"{TranslationManager.GetTextByGID(measurementViewModel.Description)}: {Math.Round(lengthInCmOrInches, roundAccuracy)} {unitCmOrInch}";
                stringBuilder.AppendLine(dimensionText);
            }

            // Zero leaves the correction line out; any other value, negative ones included, is
            // inserted into the translated correction format and then followed by a space and the
            // stitch label.
            if (gradingDimensionViewModel.SizeSpecificDimensioningViewModel.CorrectionInStitches != 0 )
            {
                stringBuilder.AppendFormat(
                    TranslationManager.Translation[LanguageIdentifiers.ShapeDimensioningVector_CorrectionValue]
                        .ToString(), gradingDimensionViewModel.SizeSpecificDimensioningViewModel.CorrectionInStitches);
                
                stringBuilder.Append(" " + TranslationManager.Translation
                    [LanguageIdentifiers.ShapeGradingProperties_RadioBttn_Stitch].ToString());
                // AppendFormat and Append write no line end, so the correction line is closed here
                // before the main dimension line.
                stringBuilder.AppendLine();
            }
            
            // The main dimension note is added as the last line only for the master dimension.
            if ( gradingDimensionViewModel.IsMasterDimension )
            {
                stringBuilder.AppendLine(TranslationManager.Translation
                    [LanguageIdentifiers.ShapeDimensioningVector_MainDimension].ToString());
            }
            
            screenTip.Description = stringBuilder.ToString();
        }

        /// <summary>
        /// Header shows the knitting range type; the description holds the negative height error,
        /// if any, and the rounded Y offset of the range.
        /// </summary>
        internal static void InitScreenTipOfKnittingRangePlacement(ScreenTipWithErrorState screenTip, KnittingRangePlacementViewModel
                                                                       knittingRangePlacementViewModel)
        {
            var knittingRangePlacementDataViewModel = knittingRangePlacementViewModel.KnittingRangePlacementDataViewModel;
         
            // Splits the range table key into type and sub number; only the type is used, and it
            // is placed after the knitting area label in the header.
            knittingRangePlacementDataViewModel.KnittingRangePlacementData.KnittingRangeTableItemKey.GetKnittingRangeTypeMainAndSubNumber( 
                out var knittingRangeType,
                out var knittingRangeSubNumber);

            StringBuilder stringBuilder = new StringBuilder();

            screenTip.Header =
                $"{TranslationManager.Translation["GksView2_KnittingArea_TooltipHeader"]} {knittingRangeType}";

            // With a negative height error the error message is written first, before the offset
            // line.
            if (knittingRangePlacementDataViewModel.IsHeightNegativeError)
            {
                stringBuilder.AppendLine(TranslationManager.Translation[
                    LanguageIdentifiers.GradingView_KnittingRangeAssignment_ErrorNegativeHeight].ToString());
                // When the tip is suppressed, only the error text is shown and IsErrorState is
                // set, returning before the offset line; otherwise the offset line follows the
                // error text and IsErrorState is not touched.
                if (screenTip.IsToolTipSuppressed)
                {
                    screenTip.Description = stringBuilder.ToString();
                    screenTip.IsErrorState = true;
                    return;
                }
            }

            // The Y position is rounded to one decimal in every case, with no cm or inch switch;
            // e.g. 12.36 prints as 12.4 inside the translated offset format.
            stringBuilder.AppendLine(string.Format(
                TranslationManager.Translation[LanguageIdentifiers.ShapeGradingYarnView_KnittingAreaInfo_ToolTip_Offset]
                    .ToString(), Math.Round(knittingRangePlacementViewModel.YPositionInCmOrStitches, 1)));
            
            screenTip.Description = stringBuilder.ToString();
        }

        /// <summary>
        /// Header names the shape mark point of a line; the description holds the module name if an
        /// action is assigned and, in stitch view only, the whole-number absolute position.
        /// </summary>
        internal static void InitScreenTipOfLineDependentShapeMark(ScreenTipWithErrorState screenTip, LineDependentShapeMarkViewModel lineDependentShapeMarkViewModel)
        {
            screenTip.Header = TranslationManager.Translation[LanguageIdentifiers.ShapeMarkVectorGks_ShapeMarkPointOfLine].ToString();

            var functionModuleVm = lineDependentShapeMarkViewModel.TableItemShapeMarkViewModel.KnittingActionIdentifierViewModel.KnittingActionViewModel;
            var stringBuilder = new StringBuilder();

            // A null knitting action view model leaves out the module text entirely.
            if (functionModuleVm != null)
            {
                stringBuilder.AppendFormat("{0}: {1}", TranslationManager.Translation["ShapeMarkPropertiesControl_Module"], functionModuleVm.Name);
            }

            // Outside stitch view no position is added, so the description may be empty.
            if (lineDependentShapeMarkViewModel.GksSingleShapeViewModel.GksViewViewModelBase.IsViewInStitchUnit)
            {
                stringBuilder.AppendLine(
                $"Position: X {lineDependentShapeMarkViewModel.AbsolutePositionInCmOrStitches.X:N0}  Y {lineDependentShapeMarkViewModel.AbsolutePositionInCmOrStitches.Y:N0}  {TranslationManager.Translation["StitchUnitItem"]}");
            }

            screenTip.Description = stringBuilder.ToString();
        }

        /// <summary>
        /// Describes a main shape line: an optional error message, the curve length in shaping
        /// grading, ΔX and ΔY, the curve type, the function module and the fade-out module.
        /// </summary>
        internal static void InitScreenTipOfMainLine(ScreenTipWithErrorState screenTip, MainShapeLineViewModel mainShapeLineViewModel)
        {
            // Completion lines and ordinary shape lines get different translated headers.
            screenTip.Header = (mainShapeLineViewModel.TableItemShapeLineViewModel.IsCompletionLine ? TranslationManager.Translation[LanguageIdentifiers.ShapeMainLineVectorGks_CompletionShapeLine] : TranslationManager.Translation[LanguageIdentifiers.ShapeMainLineVectorGks_ShapeLine]).ToString();

            var stringBuilder = new StringBuilder();

            // Each known ShapeLineErrorState maps to its own translated message; any other value
            // falls to the default branch and shows a fixed English text.
            if (mainShapeLineViewModel.IsLineError)
            {
               
                switch (mainShapeLineViewModel.TableItemShapeLineViewModel.ErrorState)
                {
                    case ShapeLineErrorState.LineCrossing:
                        stringBuilder.AppendLine(TranslationManager.Translation[LanguageIdentifiers.GradingView_ShapeLine_ErrorStateLineCrossing].ToString());
                        break;
                    case ShapeLineErrorState.StartDataInconsitent:
                        stringBuilder.AppendLine(TranslationManager.Translation[LanguageIdentifiers.GradingView_ShapeLine_ErrorStateStartDataInconsitent].ToString());
                        break;
                    case ShapeLineErrorState.StitchDensitiyTransitionNotSupportedForLineFunction:
                        stringBuilder.AppendLine(TranslationManager.Translation[LanguageIdentifiers.GradingView_ShapeLine_ErrorStateStitchDensitiyTransitionNotSupportedForLineFunction].ToString());
                        break;
                    case ShapeLineErrorState.EndLineDeviation:
                        stringBuilder.AppendLine(TranslationManager.Translation[LanguageIdentifiers.GradingView_ShapeLine_ErrorStateEndLineDeviation].ToString());
                        break;
                    case ShapeLineErrorState.InconsistentLineFunction:
                        stringBuilder.AppendLine(TranslationManager.Translation[LanguageIdentifiers.GradingView_ShapeLine_ErrorInconsistentLineFunction].ToString());
                        break;
                    case ShapeLineErrorState.LineInsideStart:
                        stringBuilder.AppendLine(TranslationManager.Translation[LanguageIdentifiers.GradingView_ShapeLine_ErrorStateLineInsideStart].ToString());
                        break;
                    default:
                        stringBuilder.AppendLine("Unknown error state");
                        break;
                }
                // A suppressed tip shows only the error message and sets IsErrorState, returning
                // before the measurements; otherwise the error stays as the first line and the
                // rest follows.
                if (screenTip.IsToolTipSuppressed)
                {
                    screenTip.Description = stringBuilder.ToString();
                    screenTip.IsErrorState = true;
                    return;
                }
            }

            var shapeCollectionViewModel = mainShapeLineViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel;
            
            // Starts as the cm label and is changed to inches in the shaping grading branch when
            // input is not in cm.
            string unitStringInCmOrInches = TranslationManager.Translation[LanguageIdentifiers.OptionsDlgGradingControl_RadioButton_Cm].ToString();
            // If the selected shape line is a main shape line of a shaping grading case, the length of the corresponding shape line is displayed.
            if (mainShapeLineViewModel.GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness is IShapingGrading)
            {
                // The length line is added only when the view's shaping business is an
                // IShapingGrading.
                int roundAccurace = 1;
                
                bool isInCm = shapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel
                    .IsInputInCm;
                double valueInCmOrInches = mainShapeLineViewModel.TableItemShapeLineViewModel.EffectiveCurveLengthInCm;
                
                
                if (!isInCm)
                {
                    unitStringInCmOrInches = TranslationManager.Translation[LanguageIdentifiers.OptionsDlgGradingControl_RadioButton_Inch].ToString();
                    roundAccurace = 2;
                    valueInCmOrInches /= 2.54;
                }
                    
                // Rounding happens after conversion; e.g. 25.4 cm gives 25.4 in cm mode and 10 in
                // inch mode.
                valueInCmOrInches = Math.Round(valueInCmOrInches, roundAccurace);
                // The Length text is a format string that receives the rounded value as {0} and
                // the unit label as {1}.
                stringBuilder.AppendFormat(TranslationManager.Translation[LanguageIdentifiers.ShapeMainLineVectorGks_Length].ToString(), valueInCmOrInches, unitStringInCmOrInches);
                stringBuilder.AppendLine();
            }

            string numberOfStitchesOrToursStr;
            
            bool isHandKnittingMethod = shapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel
                .IsHandKnittingMethod;
            if (!isHandKnittingMethod)
            {
                numberOfStitchesOrToursStr = TranslationManager.Translation[LanguageIdentifiers.ShapeGradingProperties_RadioBttn_Stitch].ToString();
            }
            else
            {
                numberOfStitchesOrToursStr = TranslationManager.Translation[LanguageIdentifiers.SingleShapeViewModel_Touren].ToString();
            }
            // ΔY is halved and labelled with Touren for the hand knitting method, while ΔX always
            // counts stitches. Example: a total stitch size of 30 by 40 gives ΔX 30 stitches and
            // ΔY 40 stitches, or ΔY 20 Touren for hand knitting.
            double verticalValue = isHandKnittingMethod ? mainShapeLineViewModel.TotalStitchSize.Height / 2d : mainShapeLineViewModel.TotalStitchSize.Height;
            
            stringBuilder.AppendFormat("ΔX: {0} {1}   ΔY: {2} {3}", mainShapeLineViewModel.TotalStitchSize.Width,
                                       TranslationManager.Translation[LanguageIdentifiers.ShapeGradingProperties_RadioBttn_Stitch], verticalValue,
                                       numberOfStitchesOrToursStr); 
            stringBuilder.AppendLine();

            // The label and the curve type's display text end up on one line, because Append
            // writes no line end.
            stringBuilder.Append($"{TranslationManager.Translation[LanguageIdentifiers.CurveParameterControl_Label_CurveType]}: ");
            stringBuilder.AppendLine(mainShapeLineViewModel.TableItemShapeLineViewModel.ShapeCurveTypeForMainLineViewModel.DisplayText);
            
            string functionModuleInfo = $"{TranslationManager.Translation[LanguageIdentifiers.ShapeLineTable_Header_Module]}: ";
            // The module name depends on the line's function type; see
            // GetFunctionModuleDescription.
            functionModuleInfo += GetFunctionModuleDescription(mainShapeLineViewModel.TableItemShapeLineViewModel);
            stringBuilder.AppendLine(functionModuleInfo);

            string fadeOutInfo = $"{TranslationManager.Translation[LanguageIdentifiers.ShapeGradingProperties_Headline_FadeOut]}: ";
            // The fade-out module uses the same empty, local, then default order as the function
            // modules.
            fadeOutInfo += GetLocalOrDefaultModuleDescription(mainShapeLineViewModel.TableItemShapeLineViewModel.FadeOutViewModel.FillingKnittingActionIdentifierWithInheritanceViewModel);
            stringBuilder.AppendLine(fadeOutInfo);

            
            // Width NaN lets WPF size the tip to its content, and the description is emptied first
            // and then set to the full text.
            screenTip.Description = string.Empty;
            screenTip.Width = double.NaN;
            screenTip.Description = stringBuilder.ToString();
        }

        /// <summary>
        /// Picks the filling knitting action of the sub view model that matches the line's function
        /// type and returns its module text.
        /// </summary>
        private static string GetFunctionModuleDescription(ITableItemShapeLineViewModel tableItemShapeLineViewModel)
        {
            string functionModuleInfo = string.Empty;
           
            // Narrowing, Widening, their multi-step forms and BindOff each read their own sub view
            // model; any other function type keeps the empty string, so the Module label is shown
            // with nothing after it.
            switch (tableItemShapeLineViewModel.ShapeLineFunctionType)
            {
                case ShapeLineFunctionType.Narrowing:
                    functionModuleInfo = GetLocalOrDefaultModuleDescription(tableItemShapeLineViewModel.NarrowingViewModel
                                                                                .FillingKnittingActionIdentifierWithInheritanceViewModel);
                    break;
                case ShapeLineFunctionType.Widening:
                    functionModuleInfo = GetLocalOrDefaultModuleDescription(tableItemShapeLineViewModel.WideningViewModel
                                                                                .FillingKnittingActionIdentifierWithInheritanceViewModel);
                    break;
                case ShapeLineFunctionType.MultiStepNarrowing:
                    functionModuleInfo = GetLocalOrDefaultModuleDescription(tableItemShapeLineViewModel
                                                                                .MultiStepNarrowingViewModel
                                                                                .FillingKnittingActionIdentifierWithInheritanceViewModel);
                    break;
                case ShapeLineFunctionType.MultiStepWidening:
                    functionModuleInfo = GetLocalOrDefaultModuleDescription(tableItemShapeLineViewModel
                                                                                .MultiStepWideningViewModel
                                                                                .FillingKnittingActionIdentifierWithInheritanceViewModel);
                    break;
                // case ShapeLineFunctionType.Closing: (other version: ShapeLineFunctionType holds no Closing)
                case ShapeLineFunctionType.BindOff:
                    functionModuleInfo = GetLocalOrDefaultModuleDescription(tableItemShapeLineViewModel.BindOffViewModel
                                                                                .FillingKnittingActionIdentifierWithInheritanceViewModel);
                    break;
                // case ShapeLineFunctionType.PartialClosing: (other version: ShapeLineFunctionType holds no PartialClosing)
                    // functionModuleInfo = GetLocalOrDefaultModuleDescription(tableItemShapeLineViewModel.BindOffViewModel
                                                                                // .FillingKnittingActionIdentifierWithInheritanceViewModel);
                    // break;
            }

            return functionModuleInfo;
        }

        /// <summary>
        /// Returns text in this order: the translated no-technique-element note when the identifier
        /// is empty, else the local action's name, else the default action's name, else an empty
        /// string.
        /// </summary>
        private static string GetLocalOrDefaultModuleDescription(IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel fillingKnittingActionIdentifierWithInheritanceViewModel)
        {
            // IsEmpty is checked before the two view models, so an empty identifier never shows a
            // default name even if one exists.
            if (fillingKnittingActionIdentifierWithInheritanceViewModel.IsEmpty)
            {
                return $"{TranslationManager.Translation
                    [LanguageIdentifiers.YarnCarrierDialog_FPM_NoTechnicElementAssigned]}";
            }
            
            if (fillingKnittingActionIdentifierWithInheritanceViewModel.KnittingActionViewModel != null)
            {
                return fillingKnittingActionIdentifierWithInheritanceViewModel.KnittingActionViewModel.Name;
            }
            
            if (fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultKnittingActionViewModel != null)
            {
                return fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultKnittingActionViewModel.Name;
            }
            
            return string.Empty;
        }
        
        /// <summary>
        /// Lists a shape line point's absolute position in cm or inches, its fixed direction, and
        /// the deviation details when the point deviates.
        /// </summary>
        internal static void InitScreenTipOfShapeLinePoint(ScreenTipWithErrorState screenTip, MainShapeLinePointViewModel
                                                               mainShapeLinePointViewModel)
        {
            screenTip.Header = TranslationManager.Translation[LanguageIdentifiers.ShapePointVectorGks_ShapePoint].ToString();

            StringBuilder stringBuilder = new StringBuilder();
            // The absolute position of the point comes from the line's table item and is read in
            // cm.
            double xValueInCm = mainShapeLinePointViewModel.TableItemShapeLineViewModel
                .AbsolutePositionXInCm;
            double yValueInCm = mainShapeLinePointViewModel.TableItemShapeLineViewModel
                .AbsolutePositionYInCm;
            string unitStringInCmOrInches = TranslationManager.Translation[LanguageIdentifiers.OptionsDlgGradingControl_RadioButton_Cm].ToString();
            int roundAccuracy = 1;

            if (!mainShapeLinePointViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel
                    .ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsInputInCm)
            {
                unitStringInCmOrInches = TranslationManager.Translation[LanguageIdentifiers.OptionsDlgGradingControl_RadioButton_Inch].ToString();
                roundAccuracy = 2;
                xValueInCm = xValueInCm / 2.54;
                // Example: an X of 5.08 cm becomes 2 inches, printed with two-decimal rounding.
                yValueInCm = yValueInCm / 2.54;
            }

            stringBuilder.AppendLine($"X: {Math.Round(xValueInCm, roundAccuracy)} {unitStringInCmOrInches}   Y: {Math.Round(yValueInCm, roundAccuracy)} {unitStringInCmOrInches}");
            
            if (mainShapeLinePointViewModel.FixedDirectionTypeOfPoint != FixedDirectionType.Non)
            {
                string directionStringKey = "FixedDirection_" + mainShapeLinePointViewModel.FixedDirectionTypeOfPoint.ToString();
                stringBuilder.AppendFormat(TranslationManager.Translation[LanguageIdentifiers.ShapePointVectorGks_Fixed].ToString(), TranslationManager.Translation[directionStringKey]);
                stringBuilder.AppendLine();
            }

            AppendDimensionInfo(mainShapeLinePointViewModel, stringBuilder);

            // A blank line separates the deviation block, whose own text comes from
            // ShapeDeviationPointInfo.
            if (mainShapeLinePointViewModel.IsPointDeviation)
            {
                stringBuilder.AppendLine();
                stringBuilder.AppendLine(ShapeDeviationPointInfo(mainShapeLinePointViewModel));
            }

            screenTip.Description = stringBuilder.ToString();
        }

        /// <summary>
        /// Header names the startup area; the description holds the start module and, when doubling
        /// is used, the doubling module and the extra widths on the left and right.
        /// </summary>
        internal static void InitScreenTipOfStartModule(ScreenTipWithErrorState screenTip,
            IStartDataRefViewModel startDataRefViewModel)
        {
            screenTip.Header = TranslationManager.Translation
                [LanguageIdentifiers.GksView_ScreenTipHeader_StartupArea].ToString();

            StringBuilder stringBuilder = new StringBuilder();
            // The ?. operator yields null when no knitting action is assigned, which interpolates
            // as an empty line.
            stringBuilder.AppendLine($"{startDataRefViewModel.StartKnittingActionIdentifierViewModel.KnittingActionViewModel?.Name}");
            if ( startDataRefViewModel.UseDoubling )
            {
                // The doubling widths are printed as stored, with no unit label or rounding.
                stringBuilder.AppendLine($"{TranslationManager.Translation["DoublingDiaNewExpand"]}: {startDataRefViewModel.DoublingKnittingActionIdentifierViewModel.KnittingActionViewModel?.Name}");
                stringBuilder.AppendLine($"{TranslationManager.Translation["UserControls_StartConfigControl_AdditionalWidthLeft"]}: {startDataRefViewModel.DoublingWidthLeft}");
                stringBuilder.AppendLine($"{TranslationManager.Translation["UserControls_StartConfigControl_AdditionalWidthRight"]}: {startDataRefViewModel.DoublingWidthRight}");
            }
            
            screenTip.Description = stringBuilder.ToString();
        }

        /// <summary>
        /// Like InitScreenTipOfStartModule, but reads the start data from the fabric piece, bases
        /// the doubling line on the stitch densities, and can add the inconsistent start data
        /// message.
        /// </summary>
        internal static void InitScreenTipOfStartupContour(ScreenTipWithErrorState screenTip,
                                                                ITableItemFabricPieceViewModel? fabricPieceViewModel,
                                                                bool isError)
        {
            screenTip.Header = TranslationManager.Translation
                [LanguageIdentifiers.GksView_ScreenTipHeader_StartupArea].ToString();

            // A null fabric piece or missing start data gives a null reference, and then only the
            // error line can appear.
            IStartDataRefViewModel? startDataRefViewModel = fabricPieceViewModel?.StartDataRefViewModel;

            StringBuilder stringBuilder = new StringBuilder();
            if (startDataRefViewModel != null)
            {
                stringBuilder.AppendLine($"{startDataRefViewModel.StartKnittingActionIdentifierViewModel.KnittingActionViewModel?.Name}");
               
                // The fabric piece is non-null here because the start data came from it. The
                // doubling module is listed only when pattern and start densities differ by more
                // than 0.01 needles; e.g. 7 and 7.005 count as equal, 7 and 5 do not.
                if (Math.Abs(fabricPieceViewModel.StitchDensityPatternViewModel.Needles -
                             fabricPieceViewModel.StitchDensityStartViewModel.Needles) > 0.01)
                {
                    stringBuilder.AppendLine(
                        $"{TranslationManager.Translation["DoublingDiaNewExpand"]}: {startDataRefViewModel.DoublingKnittingActionIdentifierViewModel.KnittingActionViewModel?.Name}");
                }
            }
            // The error line is added with or without start data, and it is always the last line.
            if (isError)
            {
                stringBuilder.AppendLine(TranslationManager.Translation[LanguageIdentifiers.GradingView_ShapeLine_ErrorStateStartDataInconsitent].ToString());
            }
            
            screenTip.Description = stringBuilder.ToString();
        }

        /// <summary>
        /// Shows the horizontal size of the transition line in whole stitches between two
        /// translated texts.
        /// </summary>
        internal static void InitScreenTipOfStitchDensityTransition(ScreenTipWithErrorState screenTip, StitchDensityTransitionViewModel stitchDensityTransitionViewModel)
        {
            screenTip.Header = TranslationManager.Translation
                [LanguageIdentifiers.ShapeMarkVectorGks_StitchDensityTransition].ToString();
        
            StringBuilder description = new StringBuilder();
            // {1:N0} rounds LineSizeXInStitches to a whole number with group separators, so 12.6
            // prints as 13.
            description.AppendFormat("{0} {1:N0} {2}",
                TranslationManager.Translation[LanguageIdentifiers.GksView_StitchDensityTransitionTooltip1],
                stitchDensityTransitionViewModel.TableItemShapeLineViewModel.LineSizeXInStitches,
                TranslationManager.Translation[LanguageIdentifiers.StitchInputFormatContextSubMenuLineTable]);
            description.AppendLine();
            screenTip.Description = description.ToString();
        }

        /// <summary>
        /// Returns a header line and the X and Y distances between the deviation point and the
        /// point's absolute position, each with its stitch offset; a distance that is too small
        /// gives no line.
        /// </summary>
        internal static string ShapeDeviationPointInfo(MainShapeLinePointViewModel mainShapeLinePointViewModel)
        {
            var stringBuilder = new StringBuilder();
          
            stringBuilder.AppendLine(TranslationManager.Translation[LanguageIdentifiers.ShapeDeviationPoint_ToolTipHeader].ToString());
            // Distances are absolute, so the direction of the deviation does not matter; e.g.
            // deviation X 10.3 against position X 10.0 gives 0.3.
            double xValueInCm = Math.Abs(mainShapeLinePointViewModel.DeviationPointInCm.X -
                                         mainShapeLinePointViewModel.AbsolutePositionInCmOrStitches.X);
            double yValueInCm = Math.Abs(mainShapeLinePointViewModel.DeviationPointInCm.Y -
                                         mainShapeLinePointViewModel.AbsolutePositionInCmOrStitches.Y);
            string unitStringInCmOrInches = TranslationManager.Translation[LanguageIdentifiers.OptionsDlgGradingControl_RadioButton_Cm].ToString();
            int roundAccurace = 1;

            var shapeCollectionViewModel = mainShapeLinePointViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel;
            if (!shapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsInputInCm)
            {
                unitStringInCmOrInches = TranslationManager.Translation[LanguageIdentifiers.OptionsDlgGradingControl_RadioButton_Inch].ToString();
                roundAccurace = 2;
                xValueInCm = xValueInCm / 2.54;
                yValueInCm = yValueInCm / 2.54;
            }

            // Stitch offsets come ready from the view model and are printed as absolute values
            // next to the cm or inch distance.
            System.Windows.Point stitchOffset = mainShapeLinePointViewModel.DeviationOffsetInStitches;

            // Display only if there is a difference
            if (xValueInCm > 0.1)
            {
                // The 0.1 threshold is compared after any inch conversion, so in inch mode a gap
                // must be over 0.1 inch (0.254 cm); with the example above, 0.3 cm is shown and a
                // Y gap of 0 is not.
                stringBuilder.AppendLine($"∆X: {Math.Round(xValueInCm, roundAccurace)} {unitStringInCmOrInches} ({Math.Abs(stitchOffset.X)} {TranslationManager.Translation[LanguageIdentifiers.ShapeGradingProperties_RadioBttn_Stitch]})");
            }

            if (yValueInCm > 0.1)
            {
                // The mode is read only when a Y line is written; it selects the Touren label and
                // halves the vertical offset, e.g. 6 stitches become 3 Touren.
                bool isHandKnittingMethod = shapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel
                    .IsHandKnittingMethod;

                string numberOfStitchesOrToursStr = isHandKnittingMethod ? TranslationManager.Translation[LanguageIdentifiers.SingleShapeViewModel_Touren].ToString() : TranslationManager.Translation[LanguageIdentifiers.ShapeGradingProperties_RadioBttn_Stitch].ToString();
                
                double verticalstitchOffset = isHandKnittingMethod ? mainShapeLinePointViewModel.DeviationOffsetInStitches.Y / 2d : 
                                                  mainShapeLinePointViewModel.DeviationOffsetInStitches.Y;
                
                stringBuilder.AppendLine($"∆Y: {Math.Round(yValueInCm, roundAccurace)} {unitStringInCmOrInches} ({Math.Abs(verticalstitchOffset)} {numberOfStitchesOrToursStr})");
            }
            
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Only the header is set, and the background image view model is not read; the description
        /// is emptied.
        /// </summary>
        internal static void InitScreenTipOfBackgroundImage(ScreenTipWithErrorState screenTip, BackgroundImageViewModel backgroundImageViewModel)
        {
            screenTip.Header = TranslationManager.Translation["GradingView_BackgroundImage_ScreenTip"];

            screenTip.Description = string.Empty;
        }
        #endregion
        
        private static void AppendDimensionDescription(StringBuilder stringBuilder, IEnumerable<ITableItemMeasurementViewModel> measurementViewModels)
        {
            int counter = 0;
            stringBuilder.Append(" ");
            foreach (ITableItemMeasurementViewModel measurementVm in measurementViewModels)
            {
                if ( measurementVm.IsFormula )
                {
                    stringBuilder.Append(TranslationManager.Translation[
                        LanguageIdentifiers.ShapePointVectorGks_Formel]);
                    stringBuilder.Append(" ");
                    
                }
                if ( counter > 0)
                {
                    stringBuilder.Append(", ");
                }
                stringBuilder.Append(TranslationManager.GetTextByGID(measurementVm.Description));

                counter++;
            }

            stringBuilder.AppendLine();
        }

        private static void AppendDimensionInfo(IGksGradingPoint gradingPoint, 
                                                StringBuilder stringBuilder)
        {
        }

        /// <summary>
        /// The header is a fixed literal; the description holds only the fixed direction line, or
        /// is empty when the direction is Non.
        /// </summary>
        internal static void InitScreenTipOfGradingPointsGroup(ScreenTipWithErrorState screenTip, GradingPointsGroupViewModel gradingPointsGroupViewModel)
        {
            screenTip.Header = "Points";
            
            StringBuilder stringBuilder = new StringBuilder();

            if (gradingPointsGroupViewModel.MovingFixedDirectionType != FixedDirectionType.Non)
            {
                // Uses the group's MovingFixedDirectionType with the same "FixedDirection_" key
                // scheme and Fixed format string as the other fixed direction lines.
                string directionStringKey = "FixedDirection_" + gradingPointsGroupViewModel.MovingFixedDirectionType.ToString();
                stringBuilder.AppendFormat(TranslationManager.Translation[LanguageIdentifiers.ShapePointVectorGks_Fixed].ToString(), TranslationManager.Translation[directionStringKey]);
                stringBuilder.AppendLine();
            }
            
            screenTip.Description = stringBuilder.ToString();
        }
    }
}
