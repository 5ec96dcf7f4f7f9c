/*
 * Models one line of a knitted shape in four linked forms: centimetres (LineX/LineY), stitches
 * (StitchX/StitchY), a repeated step with remainder (StepX/StepY times StepRepeat plus rests), and
 * hand-knitting values whose Y is half the step height. CalculateCoordinates derives the other
 * forms from one chosen base using the densities in Parameter, and the CoordinatesFrom/ToShapeLine
 * methods copy them to and from a table row. CalculateCurve splits StitchX/StitchY into a list of
 * step objects for a curve type, then adds bind-off, end-height, row-parity and hand-knitting
 * steps. The private fields _inputType, _destX, _destY and _mirrored carry state into its helpers.
 * Other methods match, merge, group and propose step lists.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure.Algorithms.IntLines;
using Phx.Infrastructure.Graphics;

namespace Phx.Components.Business
{
    /// <summary>
    /// Equality here (==, Equals) looks only at the runtime type, StepX, StepY and StepRepeat. Two
    /// steps with the same vector and repeat count therefore compare equal whatever their stitch,
    /// centimetre or parameter values. FindSameStep relies on this when it looks for repeated
    /// blocks.
    /// </summary>
    public class LineObject : ILineObject, IShapePart
    {
        /// <summary>
        /// Leaves Parameter and CurveParameter null. CalculateCurveProposals builds its candidate
        /// steps this way and only sets their step fields. Any call that reads densities or curve
        /// settings needs both assigned first.
        /// </summary>
        public LineObject()
        {
        }

        public LineObject(ITableItemRefShapeLine shapeLine)
        {
            // Stored values are copied as they are; nothing is recalculated and Parameter stays
            // null.
            CoordinatesFromShapeLine(shapeLine);
        }

        public LineObject(ITableItemRefShapeLine shapeLine, IShapeLineParameter param)
        {
            // Parameter is assigned before the copy, but the copied values are kept as stored and
            // not recalculated from it.
            Parameter = param;
            CoordinatesFromShapeLine(shapeLine);
        }

        /// <summary>
        /// Builds a generated step from a vector and repeat count; the rests keep their default of
        /// zero. Example with x=2, y=4, repeat=3 and a Parameter: Step is the base, so StitchX
        /// becomes 6, StitchY 12, LineX/LineY follow from the densities and the hand-knitting
        /// values are cleared. Without a Parameter only the three step fields are set.
        /// </summary>
        public LineObject(Int32 x, Int32 y, UInt16 repeat, IShapeLineParameter param)
        {
            Parameter = param;
            StepX = x;
            StepY = y;
            StepRepeat = repeat;

            // CalculateCoordinates reads the stitch densities of Parameter unconditionally, so it
            // must be skipped when no Parameter is given.
            if (Parameter != null)
            {
                CalculateCoordinates(CoordinateType.Step);
            }
        }

        /// <summary>
        /// Hand-knitting constructor used by CalculateHandKnitting. Note that y comes before x. The
        /// y value is in courses and becomes StepY = 2*y in UpdateNonHandKnitting. That method also
        /// derives the stitch and centimetre values, so Parameter must not be null.
        /// </summary>
        private LineObject(Double y, Double x, UInt16 repeat, Boolean suppressFirstY, IShapeLineParameter param)
        {
            Parameter = param;

            IsHandKnittingSuppressFirstY = suppressFirstY;
            HandKnittingX = x;
            HandKnittingY = y;
            HandKnittingRepeat = repeat;

            UpdateNonHandKnitting(suppressFirstY);
        }

        /// <summary>
        /// Loads all four coordinate sets, the flags and the row key from a table row without
        /// recalculating anything. Afterwards the forms agree only as far as the stored row did.
        /// </summary>
        public void CoordinatesFromShapeLine(ITableItemRefShapeLine shapeLine)
        {
            StepX = shapeLine.LineSteppingXInStitches;
            StepY = shapeLine.LineSteppingYInStitches;
            StepRepeat = shapeLine.SteppingFactor;
            StepXRest = shapeLine.LineSteppingRemainingXInStitches;
            StepYRest = shapeLine.LineSteppingRemainingYInStitches;

            StitchX = shapeLine.LineSizeXInStitches;
            StitchY = shapeLine.LineSizeYInStitches;

            LineX = shapeLine.LineSizeXInCm;
            LineY = shapeLine.LineSizeYInCm;

            HandKnittingX = shapeLine.LineHandKnittingXInStitches;
            HandKnittingY = shapeLine.LineHandKnittingYInCourses;
            HandKnittingRepeat = shapeLine.SteppingFactorHandKnitting;
            IsHandKnittingSuppressFirstY = shapeLine.IsHandKnittingSuppressFirstYForSubLine;
            IsHandKnittingSubstitutionRow = shapeLine.IsHandKnittingSubstitutionRowForSubLine;

            IsEndRowCompensationRow = shapeLine.IsEndRowCompensationRow;
            ShapeLineKey = shapeLine.Key;

            // A fresh curve parameter object is built on every call. Later changes to
            // CurveParameter, such as the bind-off width written by
            // CalculateBindOffOrStartWidthLength, therefore never reach the row.
            CurveParameter = CurveParameterFromShapeLine(shapeLine);
        }

        /// <summary>
        /// Der ShapeLine soll immer einem LineObject erzeugt werden. Die digitalen ShapeLines sollen nur für die Überleitung
        /// von Format 0 nach Format 1 genutzt werden, oder wenn man aus den Linien die Bandkankverläufe bilden möchte.
        /// </summary>
        /// <param name="shapeLine">ShapeLines</param>
        public void CoordinatesToShapeLine(ITableItemRefShapeLine shapeLine)
        {
            // Writes every form back unconditionally, even when Parameter is null, unlike the
            // overload below. ShapeLineKey and the curve parameters are not written back.
            shapeLine.LineSteppingXInStitches = StepX;
            shapeLine.LineSteppingYInStitches = StepY;
            shapeLine.SteppingFactor = StepRepeat;
            shapeLine.LineSteppingRemainingXInStitches = StepXRest;
            shapeLine.LineSteppingRemainingYInStitches = StepYRest;

            shapeLine.LineSizeXInStitches = StitchX;
            shapeLine.LineSizeYInStitches = StitchY;
            shapeLine.LineSizeXInCm = LineX;
            shapeLine.LineSizeYInCm = LineY;

            shapeLine.LineHandKnittingXInStitches = HandKnittingX;
            shapeLine.LineHandKnittingYInCourses = HandKnittingY;
            shapeLine.SteppingFactorHandKnitting = HandKnittingRepeat;
            shapeLine.IsHandKnittingSuppressFirstYForSubLine = IsHandKnittingSuppressFirstY;
            shapeLine.IsHandKnittingSubstitutionRowForSubLine = IsHandKnittingSubstitutionRow;

            shapeLine.IsEndRowCompensationRow = IsEndRowCompensationRow;
        }

        public void CoordinatesToShapeLine(ITableItemRefShapeLine shapeLine, CoordinateType suppressedCoordinateType)
        {
            // Nothing at all is written while Parameter is null. The suppressed type names the
            // form that must keep the value stored in the row, so derived values do not overwrite
            // it.
            if (Parameter != null)
            {
                // The centimetre block is skipped when any Line type is suppressed. Inside it,
                // suppressing StitchY leaves LineSizeXInCm unwritten and suppressing StitchX
                // leaves LineSizeYInCm unwritten.
                if ((suppressedCoordinateType != CoordinateType.Line) && (suppressedCoordinateType != CoordinateType.LineX) && (suppressedCoordinateType != CoordinateType.LineY))
                {
                    if (suppressedCoordinateType != CoordinateType.StitchY)
                    {
                        shapeLine.LineSizeXInCm = LineX;
                    }

                    if (suppressedCoordinateType != CoordinateType.StitchX)
                    {
                        shapeLine.LineSizeYInCm = LineY;
                    }
                }

                // The stitch block is skipped when any Stitch type is suppressed. Inside it,
                // suppressing LineY leaves the X stitches unwritten and suppressing LineX leaves
                // the Y stitches unwritten.
                if ((suppressedCoordinateType != CoordinateType.Stitch) && (suppressedCoordinateType != CoordinateType.StitchX) && (suppressedCoordinateType != CoordinateType.StitchY))
                {
                    if (suppressedCoordinateType != CoordinateType.LineY)
                    {
                        shapeLine.LineSizeXInStitches = StitchX;
                    }

                    if (suppressedCoordinateType != CoordinateType.LineX)
                    {
                        shapeLine.LineSizeYInStitches = StitchY;
                    }
                }

                // The whole stepping set, including both rests, is written or kept together. A
                // partial write would break StitchX = StepX*StepRepeat + StepXRest in the row.
                if (suppressedCoordinateType != CoordinateType.Step)
                {
                    shapeLine.LineSteppingXInStitches = StepX;
                    shapeLine.LineSteppingYInStitches = StepY;
                    shapeLine.SteppingFactor = StepRepeat;
                    shapeLine.LineSteppingRemainingXInStitches = StepXRest;
                    shapeLine.LineSteppingRemainingYInStitches = StepYRest;
                }

                if (suppressedCoordinateType != CoordinateType.HandKnitting)
                {
                    shapeLine.LineHandKnittingXInStitches = HandKnittingX;
                    shapeLine.LineHandKnittingYInCourses = HandKnittingY;
                    shapeLine.SteppingFactorHandKnitting = HandKnittingRepeat;
                }

                // These three flags belong to no coordinate form, so they are written whatever
                // type is suppressed.
                shapeLine.IsHandKnittingSuppressFirstYForSubLine = IsHandKnittingSuppressFirstY;
                shapeLine.IsHandKnittingSubstitutionRowForSubLine = IsHandKnittingSubstitutionRow;

                shapeLine.IsEndRowCompensationRow = IsEndRowCompensationRow;
            }
        }

        /// <summary>
        /// Berechnet die für das LineObject benötigten Parameter, ausgehend von der gegebenen Basiskoordinate.
        /// </summary>
        public bool CalculateCoordinates(CoordinateType baseCoordinates, ILineObject previousLine = null, IShapeLineParameter param = null, Boolean isPreviousLineStart = false, Int32 offset = 0)
        {
            // A non-null param replaces Parameter first; every case then reads Parameter, so it
            // must not be null. The chosen base is left as it is and the other forms are derived
            // from it. The method always returns true, and an unlisted enum value changes nothing.
            if (param != null)
            {
                Parameter = param;
            }

            switch (baseCoordinates)
            {
                case CoordinateType.LineX:
                case CoordinateType.LineY:
                case CoordinateType.Line:
                    // Any centimetre-based edit ends hand-knitting mode, so the suppression flag
                    // is reset together with the values cleared below.
                    IsHandKnittingSuppressFirstY = false;

                    // Centimetres to stitches, rounding halves away from zero. Example: LineX 10
                    // with StitchDensityX 50 per StitchDensityTo 10 gives 10*5 = 50 stitches.
                    StitchX = (Int32)Math.Round(LineX * (Parameter.StitchDensityX / Parameter.StitchDensityTo), MidpointRounding.AwayFromZero);

                    // With a height calculation kind other than Arbitrary and a Y target that is
                    // not forced, StitchY is rounded to a multiple of HeightFactor. Otherwise the
                    // factor is 1. HeightOffset is added afterwards, but only when the kind is not
                    // Arbitrary.
                    Int32 heightSteppingFactor = ((CurveParameter.HeightCalculationKind != HeightCalculationKind.Arbitrary) && !IsForcedToReachTargetY) ? CurveParameter.HeightFactor : 1;
                    Int32 heightCorrectionInStitches = (CurveParameter.HeightCalculationKind != HeightCalculationKind.Arbitrary) ? CurveParameter.HeightOffset : 0;

                    if (CurveParameter.HeightCalculationKind == HeightCalculationKind.LineEndRowToHeightFactor)
                    {
                        // Aligns the absolute end row rather than the line height. Example:
                        // LastAbsCoordinateYStitches 7, factor 4, offset 0 gives a correction of
                        // -3. A LineY worth 20 stitches then becomes round(23/4)=6, times 4 minus
                        // 3 = 21, and 7+21 = 28 is a multiple of 4.
                        heightCorrectionInStitches -= (LastAbsCoordinateYStitches % heightSteppingFactor);
                    }
                    else if (CurveParameter.HeightCalculationKind == HeightCalculationKind.LineHeightWithHeightFactor)
                    {
                        // For this kind the caller supplies the offset to remove instead of
                        // deriving it from the absolute position.
                        heightCorrectionInStitches -= offset;
                    }

                    // The correction is turned into centimetres, taken off LineY, and the rest is
                    // rounded in whole factor units before the correction is added back. StitchY
                    // minus the correction is therefore always a multiple of the factor.
                    Double heightFactorInCm = Parameter.StitchDensityTo * heightCorrectionInStitches / Parameter.StitchDensityY;
                    StitchY = (Int32)Math.Round((LineY - heightFactorInCm) * Parameter.StitchDensityY / Parameter.StitchDensityTo / heightSteppingFactor, MidpointRounding.AwayFromZero) *
                              heightSteppingFactor + heightCorrectionInStitches;

                    // The stepping is derived from the new stitches. The old hand-knitting values
                    // no longer match them and are cleared.
                    UpdateStepping();
                    ClearHandKnittingValues();

                    break;

                case CoordinateType.StitchX:
                case CoordinateType.StitchY:
                case CoordinateType.Stitch:
                    IsHandKnittingSuppressFirstY = false;

                    // Stitches to centimetres, rounded to two decimals. Example: 50 stitches at
                    // StitchDensityX 50 per StitchDensityTo 10 gives 10.00.
                    LineX = Math.Round(StitchX * (Parameter.StitchDensityTo / Parameter.StitchDensityX), 2, MidpointRounding.AwayFromZero);
                    LineY = Math.Round(StitchY * (Parameter.StitchDensityTo / Parameter.StitchDensityY), 2, MidpointRounding.AwayFromZero);
                    UpdateStepping();
                    ClearHandKnittingValues();

                    break;

                case CoordinateType.Step:
                    // The stepping is the base here, so it is kept unchanged and UpdateStepping is
                    // not called.
                    IsHandKnittingSuppressFirstY = false;

                    // Example: StepX 3, StepRepeat 4 and StepXRest 1 give StitchX 13.
                    StitchX = (StepX * StepRepeat) + StepXRest;
                    StitchY = (StepY * StepRepeat) + StepYRest;

                    LineX = Math.Round(StitchX * (Parameter.StitchDensityTo / Parameter.StitchDensityX), 2, MidpointRounding.AwayFromZero);
                    LineY = Math.Round(StitchY * (Parameter.StitchDensityTo / Parameter.StitchDensityY), 2, MidpointRounding.AwayFromZero);

                    ClearHandKnittingValues();

                    break;

                case CoordinateType.HandKnitting:

                    // Derives stepping, stitches and centimetres from the hand-knitting values.
                    // Whether the first Y is suppressed is decided from the previous line.
                    UpdateNonHandKnitting(previousLine, isPreviousLineStart);

                    break;
            }

            return true;
        }

        /// <summary>
        /// Berechnet den Kurvenverlauf für das gegeben Kurvenverhalten in Nadeln.
        /// </summary>
        public bool CalculateCurve(
                         ShapeInputType currentInputType,
                         ShapeCurveType curveType,
                         ILineObject prevLine,
                         Boolean handKnitting,
                         ref IList<ILineObject> stepList)
        {
            // Works in this order: early exits, optional bind-off step, row-parity decision,
            // reserved end height (the gore line), curve helper, reinsertion of the bind-off and
            // gore steps, parity correction, and hand-knitting conversion. It changes StitchX and
            // StitchY of this object by removing the bind-off width and the reserved height, so a
            // second call on the same object starts from the reduced values.
            LineObject step, startWidthOrBindOffLine = null, goreLine = null;

            // Variable, die bestimmt, ob die zu erstellende Linie nach oben oder nach unten gehen soll.
            // 1 für 'aufsteigend'; -1 für 'absteigend'
            Int32 yDirection = Math.Sign(StitchY);

            // Only JRSCurveInternal can report a result here; every other path keeps true.
            Boolean success = true;

            if (curveType == ShapeCurveType.Undefined)
            {
                // Returns before _inputType is set, so the input type from an earlier call stays
                // in place.
                return true;
            }

            _inputType = currentInputType;

            if (curveType == ShapeCurveType.UserDefined)
            {
                // For a user-defined curve the steps already in stepList are kept untouched, with
                // no hand-knitting conversion.
                return true;
            }

            // Die Behandlung für den Sonderfall, dass StitchX oder StitchY gleich null sind, muss auch erfolgen, wenn eine vordefinierte Schrittfolge vorliegt
            if ((curveType != ShapeCurveType.PresetStepping) && ((StitchX == 0) || (StitchY == 0)))
            {
                // A line with no width or no height becomes one step covering the whole vector.
                // PresetStepping is excluded because it refits the steps already in stepList.
                // Hand-knitting conversion still applies on this path.
                step = new LineObject(StitchX, StitchY, 1, Parameter);
                stepList.Add(step);

                if (handKnitting)
                {
                    ConvertToHandKnitting(ref stepList, prevLine);
                }

                return true;
            }

            // Bind-off needs the curve setting and a non-zero width, given either as a percentage
            // or in stitches.
            Boolean isBindOffAllowedForCurve = CurveParameter.IsCurveBindOffAllowed && ((CurveParameter.PercentualBindOffWidth > 0) || (CurveParameter.BindOffWidthInStitches > 0));

            // Die Abkettung wird aus dem wegzurechnenden Kurvenstück berechnet.
            // Bei einer fairIsle-Kurve hat mit zusätzlichen Schiebebewegungen kein Konzept umgesetzt.
            if ((curveType != ShapeCurveType.FairIsle) && isBindOffAllowedForCurve)
            {
                // FairIsle curves never get a bind-off step. The signed width comes back with the
                // sign of StitchX. Example: StitchX -20 with a result of -2 leaves -18 for the
                // curve.
                Int32 bindOffOrStartWidth = CalculateBindOffOrStartWidthLength();
                if (bindOffOrStartWidth != 0)
                {
                    // A flat step with height 0. Its IsInsertedByBindOff flag keeps its repeat
                    // fixed in PredefinedStepsCalculator and marks it for AddBindOffOrStartWidth.
                    startWidthOrBindOffLine = new LineObject(bindOffOrStartWidth, 0, 1, Parameter);
                    startWidthOrBindOffLine.CalculateCoordinates(CoordinateType.Step);
                    startWidthOrBindOffLine.IsInsertedByBindOff = true;

                    // zu errechnende Kurve wird an die x-Werte der Abkettung angepasst.
                    StitchX -= bindOffOrStartWidth;
                }
            }

            // A local copy, so the parity adjustment below does not change the stored curve
            // setting.
            var minStepHeightAtEnd = CurveParameter.MinStepHeightAtEnd;

            var useAlternatingStepH = false;
            // Decides whether step rows have to move to the other row parity. This applies only
            // when a parity option is chosen, the line is taller than one row and the curve is not
            // preset. Reading the branches together, the flag is set when the parity the option
            // names for this side (left or right) differs from the parity of the row the line
            // starts on.
            if ((curveType != ShapeCurveType.PresetStepping) && (SteppingHeight.Arbitrary != CurveParameter.SteppingHeightOption) && (Math.Abs(StitchY) > 1))
            {
                // For a rising line, IsStartingOnOddNumberedLine gives the start parity directly.
                if (StitchY >= 0)
                {
                    if (IsStartingOnOddNumberedLine)
                    {
                        if ((SteppingHeight.OnEvenNumberedRows == CurveParameter.SteppingHeightOption))
                        {
                            useAlternatingStepH = true;
                        }

                        if (IsOnLeftSide && (SteppingHeight.OnLeftEvenOnRightOddNumberedRows == CurveParameter.SteppingHeightOption))
                        {
                            useAlternatingStepH = true;
                        }

                        if (!IsOnLeftSide && (SteppingHeight.OnLeftOddOnRightEvenNumberedRows == CurveParameter.SteppingHeightOption))
                        {
                            useAlternatingStepH = true;
                        }
                    }
                    else
                    {
                        if ((SteppingHeight.OnOddNumberedRows == CurveParameter.SteppingHeightOption))
                        {
                            useAlternatingStepH = true;
                        }

                        if (IsOnLeftSide && (SteppingHeight.OnLeftOddOnRightEvenNumberedRows == CurveParameter.SteppingHeightOption))
                        {
                            useAlternatingStepH = true;
                        }

                        if (!IsOnLeftSide && (SteppingHeight.OnLeftEvenOnRightOddNumberedRows == CurveParameter.SteppingHeightOption))
                        {
                            useAlternatingStepH = true;
                        }
                    }
                }
                else
                {
                    // For a falling line the steps are built in reverse, so the start parity is
                    // combined with the parity of the height. An odd start with an even height, or
                    // an even start with an odd height, is handled like an odd start. The % 2 test
                    // works for negative StitchY, because a negative odd value gives -1, which is
                    // still not 0.
                    Boolean isStitchYEven = (StitchY % 2) == 0;

                    if ((IsStartingOnOddNumberedLine && isStitchYEven) || (!IsStartingOnOddNumberedLine && !isStitchYEven))
                    {
                        if ((SteppingHeight.OnEvenNumberedRows == CurveParameter.SteppingHeightOption))
                        {
                            useAlternatingStepH = true;
                        }

                        if (IsOnLeftSide && (SteppingHeight.OnLeftEvenOnRightOddNumberedRows == CurveParameter.SteppingHeightOption))
                        {
                            useAlternatingStepH = true;
                        }

                        if (!IsOnLeftSide && (SteppingHeight.OnLeftOddOnRightEvenNumberedRows == CurveParameter.SteppingHeightOption))
                        {
                            useAlternatingStepH = true;
                        }
                    }
                    else
                    {
                        if ((SteppingHeight.OnOddNumberedRows == CurveParameter.SteppingHeightOption))
                        {
                            useAlternatingStepH = true;
                        }

                        if (IsOnLeftSide && (SteppingHeight.OnLeftOddOnRightEvenNumberedRows == CurveParameter.SteppingHeightOption))
                        {
                            useAlternatingStepH = true;
                        }

                        if (!IsOnLeftSide && (SteppingHeight.OnLeftEvenOnRightOddNumberedRows == CurveParameter.SteppingHeightOption))
                        {
                            useAlternatingStepH = true;
                        }
                    }
                }
            }

            // Reserves MinStepHeightAtEnd rows as a separate vertical step, the gore line. With a
            // parity option, when the rows left after the reservation are odd, the reserved height
            // moves by one: down when alternating, up otherwise. Example: StitchY 21 and minimum 4
            // leave 17, so the reserve becomes 3 (18 left) or 5 (16 left).
            if ((minStepHeightAtEnd > 0) && (curveType != ShapeCurveType.PresetStepping))
            {
                if ((SteppingHeight.Arbitrary != CurveParameter.SteppingHeightOption) && ((StitchY - minStepHeightAtEnd) % 2 != 0))
                {
                    if (useAlternatingStepH)
                    {
                        minStepHeightAtEnd--;
                    }
                    else
                    {
                        minStepHeightAtEnd++;
                    }
                }

                // When the whole height fits into the reserve, the line stays one step plus any
                // bind-off. This path returns before the parity and hand-knitting steps.
                if (Math.Abs(StitchY) <= minStepHeightAtEnd)
                {
                    step = new LineObject(StitchX, StitchY, 1, Parameter);
                    stepList.Add(step);

                    if (startWidthOrBindOffLine != null)
                    {
                        AddBindOffOrStartWidth(yDirection, startWidthOrBindOffLine, ref stepList);
                    }

                    return true;
                }

                // The gore line has no width. Its height is taken out of StitchY, so the curve
                // helpers only distribute the remaining rows.
                goreLine = new LineObject(
                            0,
                            minStepHeightAtEnd * yDirection,
                            1,
                            Parameter);

                StitchY -= (minStepHeightAtEnd * yDirection);
            }

            // The helpers read this object's reduced StitchX/StitchY, CurveParameter and
            // _inputType. _mirrored is set here just before JRSCurveInternal needs it.
            switch (curveType)
            {
                case ShapeCurveType.Line:
                case ShapeCurveType.AngularInsideForm:
                case ShapeCurveType.AngularOutsideForm:
                    CalculateStraightAndAngledLine(curveType, ref stepList);
                    break;

                case ShapeCurveType.JCurve:
                case ShapeCurveType.SCurve:
                    _mirrored = false;
                    success = JRSCurveInternal(curveType, ref stepList);
                    break;

                case ShapeCurveType.JCurveMirrored:
                case ShapeCurveType.SCurveTurned:
                    _mirrored = true;
                    success = JRSCurveInternal(curveType, ref stepList);
                    break;

                case ShapeCurveType.FairIsle:
                    CalculateFairIsleSteps(ref stepList);
                    break;

                case ShapeCurveType.PresetStepping:
                    // Refits the steps already in stepList so that they add up to the current
                    // StitchX/StitchY, bending through the configured base points.
                    PredefinedStepsCalculator(StitchX, StitchY, ref stepList, CurveParameter.PredefinedStepsBasePoints);
                    break;
            }

            // The bind-off step is added after the curve, so the helpers work on the reduced
            // width. It goes first for rising lines and last for falling ones.
            if (startWidthOrBindOffLine != null)
            {
                AddBindOffOrStartWidth(yDirection, startWidthOrBindOffLine, ref stepList);
            }

            // The gore line goes at the end for rising lines and at the front for falling ones. It
            // is merged into a neighbouring step with the same vector by raising that step's
            // repeat count.
            if (goreLine != null)
            {
                if (yDirection > 0)
                {
                    if ((stepList.Count > 0) && (stepList[stepList.Count - 1].StepX == goreLine.StepX) && (stepList[stepList.Count - 1].StepY == goreLine.StepY))
                    {
                        stepList[stepList.Count - 1].StepRepeat += goreLine.StepRepeat;
                    }
                    else
                    {
                        stepList.Add(goreLine);
                    }
                }
                else
                {
                    if ((stepList.Count > 0) && (stepList[0].StepX == goreLine.StepX) && (stepList[0].StepY == goreLine.StepY))
                    {
                        stepList[0].StepRepeat += goreLine.StepRepeat;
                    }
                    else
                    {
                        stepList.Insert(0, goreLine);
                    }
                }
            }

            // Two passes move the step rows onto the other parity while keeping the total height.
            // The first pass, from the start end, takes one row off the first step that has
            // height; the second pass, from the far end, gives one row back. Example for a rising
            // [(2,4)x3]: the first pass gives [(2,3),(2,4)x2] and the second appends (0,1), still
            // 12 rows.
            if (useAlternatingStepH)
            {
                // Counted once, before either pass changes the list. Both passes use this count to
                // tell whether the list has more than one entry with height.
                Int32 linesWithOtherHeights = stepList.Count(line => line.StepY != 0);
                Boolean isResolved = false;

                Int32 i = (yDirection > 0) ? 0 : (stepList.Count - 1);
                do
                {
                    if (stepList[i].StepY != 0)
                    {
                        // A single-repeat step loses one row when other entries carry height. When
                        // it is the only one, it loses two rows, and one-row vertical steps are
                        // placed before it and at the end so the total stays the same. A one-row
                        // step that is the only one is left alone and the search goes on.
                        if (stepList[i].StepRepeat == 1)
                        {
                            if (linesWithOtherHeights > 1)
                            {
                                stepList[i].StepY -= yDirection;
                                isResolved = true;
                            }
                            else if (Math.Abs(stepList[i].StepY) > 1)
                            {
                                stepList[i].StepY -= yDirection * 2;

                                step = new LineObject(0, yDirection, 1, Parameter);
                                step.CalculateCoordinates(CoordinateType.Step);

                                stepList.Insert(i, step);

                                step = new LineObject(0, yDirection, 1, Parameter);
                                step.CalculateCoordinates(CoordinateType.Step);

                                stepList.Add(step);
                                isResolved = true;
                            }
                        }
                        else
                        {
                            // A repeated step gives up one repetition, which becomes a separate
                            // step one row lower. It goes before the original for rising lines and
                            // after it for falling ones, so it comes first in knitting order.
                            stepList[i].StepRepeat--;

                            step = new LineObject(stepList[i].StepX, stepList[i].StepY - yDirection, 1, Parameter);
                            step.CalculateCoordinates(CoordinateType.Step);

                            if (yDirection > 0)
                            {
                                stepList.Insert(i, step);
                            }
                            else
                            {
                                stepList.Insert(i + 1, step);
                            }

                            isResolved = true;
                        }
                    }

                    if (yDirection > 0)
                    {
                        i++;
                    }
                    else
                    {
                        i--;
                    }
                }
                while ((i >= 0) && (i < stepList.Count) && !isResolved);

                isResolved = false;
                i = (yDirection > 0) ? (stepList.Count - 1) : 0;
                do
                {
                    if (stepList[i].StepY != 0)
                    {
                        // When the step with height also has width, a one-row vertical step is
                        // placed beyond it in knitting order. A vertical step instead gets the row
                        // added directly, but only when more than one entry carries height.
                        if (stepList[i].StepX != 0)
                        {
                            step = new LineObject(0, yDirection, 1, Parameter);
                            step.CalculateCoordinates(CoordinateType.Step);

                            if (yDirection > 0)
                            {
                                stepList.Insert(i + 1, step);
                            }
                            else
                            {
                                stepList.Insert(i, step);
                            }

                            isResolved = true;
                        }
                        else
                        {
                            if (linesWithOtherHeights > 1)
                            {
                                stepList[i].StepY += yDirection;
                            }

                            isResolved = true;
                        }
                    }

                    if (yDirection > 0)
                    {
                        i--;
                    }
                    else
                    {
                        i++;
                    }
                }
                while ((i >= 0) && (i < stepList.Count) && !isResolved);
            }

            // Conversion comes last so that it also covers the bind-off, gore and parity steps.
            if (handKnitting)
            {
                ConvertToHandKnitting(ref stepList, prevLine);
            }

            return success;
        }

        public ShapeCurveType? GetShapeCurveType(List<(int X, int Y, int Count)> stepList, int stepWidth, int minStepHeightEnd, bool leftSide,
                                              SteppingHeight steppingHeight, bool isStartingOnOddNumberedLine, bool isIncreasing)
        {
            // Finds which generated curve type reproduces a given step list. It overwrites this
            // object's input type, stitches, flags and CurveParameter with test values, so calling
            // it is not free of side effects. FairIsle and PresetStepping are never returned, and
            // MinStepHeightAtEnd is stored but not read by the helpers called here.
            _inputType = ShapeInputType.Stitches;
            StitchX = 0;
            StitchY = 0;

            IsForcedToReachTargetX = true;
            IsForcedToReachTargetY = true;
            IsOnLeftSide = leftSide;
            IsToRightClockWise = true;
            IsStartingOnOddNumberedLine = isStartingOnOddNumberedLine;

            foreach (var step in stepList)
            {
                // The target vector is the sum of all steps. Example: (2,4)x3 and (1,2)x1 give
                // StitchX 7 and StitchY 14.
                StitchX += (step.X * step.Count);
                StitchY += (step.Y * step.Count);
            }

            Boolean directionCriterion = IsOnLeftSide;

            // Because directionCriterion equals leftSide, the two XORs with leftSide cancel out.
            // The result is (StitchX > 0) XOR !isIncreasing. Example: StitchX 6 and isIncreasing
            // true give true, which makes the helpers pick the widening step settings.
            IsToRightClockWise = ((directionCriterion ^ (StitchX > 0)) ^ leftSide) ^ !isIncreasing;

            // The candidates are tried in this order and the first exact match wins, so the order
            // decides between types that produce the same list.
            ShapeCurveType[] curveTypes =
            [
                ShapeCurveType.AngularInsideForm,
                ShapeCurveType.AngularOutsideForm,
                ShapeCurveType.SCurve,
                ShapeCurveType.JCurve,
                ShapeCurveType.JCurveMirrored,
                ShapeCurveType.Line
            ];

            // The same step width is used for widening and narrowing, and both minimum heights are
            // 1, so only the direction flag and the curve type change between candidates.
            CurveParameter = new LineObjectCurveParameter
            {
                BindOffWidthInStitches = 0,
                HeightCalculationKind = HeightCalculationKind.Arbitrary,
                MinStepHeightAtEnd = minStepHeightEnd,
                MinStepHeightNarrowing = 1,
                MinStepHeightWidening = 1,
                StepWidthNarrowing = stepWidth,
                StepWidthWidening = stepWidth,
                SteppingHeightOption = steppingHeight
            };

            foreach (var testingCurveType in curveTypes)
            {
                // Each candidate starts from an empty list, because the helpers append to the list
                // they are given.
                IList<ILineObject> stepListResult = new List<ILineObject>();

                if ((testingCurveType == ShapeCurveType.Line) || (testingCurveType == ShapeCurveType.AngularInsideForm) || (testingCurveType == ShapeCurveType.AngularOutsideForm))
                {
                    CalculateStraightAndAngledLine(testingCurveType, ref stepListResult);
                }
                else
                {
                    JRSCurveInternal(testingCurveType, ref stepListResult);
                }

                // Lists of different lengths cannot match. The flag below is set at the first
                // entry whose count, X or Y differs, and that rejects the candidate.
                if (stepListResult.Count == stepList.Count)
                {
                    Boolean match = false;
                    for (Int32 i = 0; i < stepList.Count; i++)
                    {
                        var t = stepList[i];
                        var l = stepListResult[i];
                        if (t.Count != l.StepRepeat || t.X != l.StepX || t.Y != l.StepY)
                        {
                            match = true;
                            break;
                        }
                    }

                    if (!match)
                    {
                        return testingCurveType;
                    }
                }
            }

            // No candidate reproduced the list exactly.
            return null;
        }

        public Int32 CalculateBindOffOrStartWidthLength()
        {
            Int32 result;
            // A percentage is used only for graded input without a fixed width. It is clamped to
            // at most 100 and applied to the absolute stitch width. Example: StitchX -37 at 10%
            // gives round(3.7) = 4.
            if (!CurveParameter.IsFixedBindOffWidthInStitches && (_inputType == ShapeInputType.Grading))
            {
                Double percentualBindOffValue = Math.Min(Math.Abs(CurveParameter.PercentualBindOffWidth), 100);
                result = Math.Abs((Int32)Math.Round(StitchX * percentualBindOffValue / 100.0, MidpointRounding.AwayFromZero));
            }
            else
            {
                result = CurveParameter.BindOffWidthInStitches;
            }

            // A narrowing line with negative StitchX always gets at least 2 stitches of bind-off,
            // even when the configured width is 0 or 1.
            Boolean narrowing = ((Parameter.LineFunction == ShapeLineFunction.Narrowing) || (Parameter.LineFunction == ShapeLineFunction.MultiStepNarrowing));
            if (StitchX < 0 && narrowing)
            {
                result = Math.Max(2, result);
            }

            // The result is stored back, so later calls that take the stitch branch reuse it.
            CurveParameter.BindOffWidthInStitches = result;
            // Signed like StitchX: a width of 4 on a narrowing line gives -4, and StitchX 0 always
            // gives 0.
            return result * Math.Sign(StitchX);
        }

        public IList<ILineObject> CalculateHandKnitting(ILineObject previousLine = null)
        {
            // Turns one step into one or two hand-knitting lines whose Y is in courses (StepY/2).
            // The total height stays the same. Example: StepX -2, StepY 4, repeat 3 with
            // suppression gives a substitution line of 4 rows plus a main line with StitchX -6 and
            // StitchY 2*2*(3-1) = 8, so 12 rows as before.
            List<ILineObject> result = new();

            LineObject handKnittingLine;
            Boolean suppressFirstY = SuppressFirstY(previousLine);
            // The suppressed first height becomes its own substitution line with no width and one
            // repeat.
            if (suppressFirstY)
            {
                handKnittingLine = new LineObject(StepY / 2.0, 0, 1, false, Parameter)
                {
                    IsHandKnittingSubstitutionRow = true,
                    IsInsertedByBindOff = IsInsertedByBindOff,
                    ShapeLineKey = ShapeLineKey,
                };

                result.Add(handKnittingLine);
            }

            // The main line has the step's width and repeat. When suppression applies it counts
            // one height fewer.
            handKnittingLine = new LineObject(StepY / 2.0, StepX, StepRepeat, suppressFirstY, Parameter)
            {
                IsInsertedByBindOff = IsInsertedByBindOff,
                ShapeLineKey = ShapeLineKey,
            };

            result.Add(handKnittingLine);

            return result;
        }

        public Boolean AreSignsOfXDifferent(CoordinateType baseCoordinates)
        {
            // Compares the sign of the X value that belongs to the given base with the sign of
            // LineX. This catches rounding that moves a small value to zero. Example: for a Line
            // base, LineX 0.05 that rounds to StitchX 0 gives signs 0 and 1, so the result is
            // true. Unknown types also give true.
            switch (baseCoordinates)
            {
                case CoordinateType.LineX:
                case CoordinateType.LineY:
                case CoordinateType.Line:
                    return Math.Sign(StitchX) != Math.Sign(LineX);
                case CoordinateType.StitchX:
                case CoordinateType.StitchY:
                case CoordinateType.Stitch:
                    return Math.Sign(StitchX) != Math.Sign(LineX);
                case CoordinateType.Step:
                    return Math.Sign(StepX) != Math.Sign(LineX);
                case CoordinateType.HandKnitting:
                    return Math.Sign(HandKnittingX) != Math.Sign(LineX);
                default:
                    return true;
            }
        }

        public IList<ILineObject> MergeSteps(IList<ILineObject> stepList)
        {
            // Public entry point; the merging is done by MergeStepsInternal.
            return MergeStepsInternal(stepList);
        }

        public IList<ILineObject> MergeStepsInternal(IList<ILineObject> stepList)
        {
            // Folds steps with no height into the step before them. It changes the given
            // LineObjects in place, and the returned list shares them with the input list. At the
            // end StitchX/StitchY of each kept step are recomputed as step times repeat; rests and
            // centimetres are not updated.
            IList<ILineObject> retVal = new List<ILineObject>();

            for (Int32 i = 0; i < stepList.Count; i++)
            {
                // evaluate stepList
                // add lines without height, to line below in retVal
                if (stepList[i].StepY == 0)
                {
                    // unfeasible break down lines with repeatCount > 1 to repeatCount = 1
                    if (stepList[i].StepRepeat > 1)
                    {
                        // A repeated flat step becomes one wider step. Example: (3,0)x2 becomes
                        // (6,0)x1, so it can be added to a single neighbour.
                        stepList[i].StepX *= stepList[i].StepRepeat;
                        stepList[i].StepRepeat = 1;
                    }

                    // merge with line before
                    if (i > 0)
                    {
                        // Merging happens only with a kept step that rises or is flat (StepY >=
                        // 0). A flat step that comes first, or follows a falling step, stays a
                        // separate entry.
                        Int32 j = retVal.Count - 1;

                        // only upwards steps and no other lines with height = 0 before
                        if (retVal[j].StepY >= 0)
                        {
                            // A single step simply gets wider. When it then equals the step before
                            // it, the two merge into one entry with the repeats added.
                            if (retVal[j].StepRepeat == 1)
                            {
                                retVal[j].StepX += stepList[i].StepX;

                                if (j > 0 && retVal[j].StepX == retVal[j - 1].StepX &&
                                    retVal[j].StepY == retVal[j - 1].StepY)
                                {
                                    retVal[j - 1].StepRepeat += retVal[j].StepRepeat;
                                    retVal.RemoveAt(j);
                                }

                                // skip following code, because we don't need to add LineObject to retVal
                                continue;
                            }
                            else
                            {
                                // take last step of retVal and modify it to be vertical => add it to line => substract it from retVal => don't add actual line to retVal
                                stepList[i].StepX += retVal.Last().StepX;
                                // A repeated predecessor gives up one repetition, which is
                                // combined with the flat width into a new step. Example: the last
                                // kept step (2,4)x3 followed by (3,0) becomes (2,4)x2 followed by
                                // (5,4).
                                stepList[i].StepY += retVal.Last().StepY;
                                retVal.Last().StepRepeat--;
                            }
                        }
                    }
                }

                // standard: add step to retVal
                retVal.Add(stepList[i]);
            }

            foreach (ILineObject line in retVal)
            {
                line.StitchX = line.StepX * line.StepRepeat;
                line.StitchY = line.StepY * line.StepRepeat;
            }

            return retVal;
        }

        public IList<IShapePart> GroupSteps(IList<ILineObject> stepList)
        {
            // Public entry point; the grouping is done by GroupStepsInternal.
            return GroupStepsInternal(stepList);
        }

        public IList<IShapePart> GroupStepsInternal(IList<ILineObject> stepList)
        {
            // Takes groups off the front until the list is empty, so the list passed in ends up
            // empty. The cast requires a List<ILineObject>; ExcessiveSubLines passes a copy for
            // this reason.
            IList<IShapePart> retVal = [];

            while (stepList.Count > 0)
            {
                retVal.Add(ExtractFirstGroup((List<ILineObject>)stepList));
            }

            return retVal;
        }

        public LineObjectCurveParameter CurveParameterFromShapeLine(ITableItemRefShapeLine shapeLine)
        {
            // Most settings come from CurveParameterForMainLine. The jag type, exact-hit flag,
            // pleat count and dart count come from MultiStepNarrowing.
            return new LineObjectCurveParameter
            {
                HeightCalculationKind = shapeLine.CurveParameterForMainLine.HeightCalculationKind,
                HeightFactor = shapeLine.CurveParameterForMainLine.HeightFactor,
                HeightOffset = shapeLine.CurveParameterForMainLine.HeightOffset,
                CountStepMarksFairIsle = shapeLine.CurveParameterForMainLine.CountStepMarksFairIsle,
                CountStepsFairIsle = shapeLine.CurveParameterForMainLine.CountStepsFairIsle,
                CountTypeFairIsle = shapeLine.CurveParameterForMainLine.CountTypeFairIsle,
                JagTypeFairIsle = shapeLine.MultiStepNarrowing.JagType,
                IsBindOffAndNarrowingInOneRow = shapeLine.CurveParameterForMainLine.IsBindOffAndNarrowingInOneRow,
                IsCurveBindOffAllowed = shapeLine.CurveParameterForMainLine.IsCurveBindOffAllowed,
                MinStepHeightAtEnd = shapeLine.CurveParameterForMainLine.MinStepHeightAtEnd,
                MinStepHeightNarrowing = shapeLine.CurveParameterForMainLine.MinStepHeightNarrowing,
                MinStepHeightWidening = shapeLine.CurveParameterForMainLine.MinStepHeightWidening,
                PercentualBindOffWidth = shapeLine.CurveParameterForMainLine.PercentualBindOffWidth,
                BindOffWidthInStitches = shapeLine.CurveParameterForMainLine.BindOffWidthInStitches,
                IsFixedBindOffWidthInStitches = shapeLine.CurveParameterForMainLine.IsFixedBindOffWidthInStitches,
                PredefinedStepsBasePoints = shapeLine.CurveParameterForMainLine.PredefinedStepsBasePoints,
                RibType = shapeLine.CurveParameterForMainLine.RibType,
                StepWidthNarrowing = shapeLine.CurveParameterForMainLine.StepWidthNarrowing,
                StepWidthNarrowingMax = shapeLine.CurveParameterForMainLine.StepWidthNarrowingMax,
                StepWidthNarrowingUpperLimit = shapeLine.CurveParameterForMainLine.StepWidthNarrowingUpperLimit,
                StepWidthWidening = shapeLine.CurveParameterForMainLine.StepWidthWidening,
                StepWidthWideningMax = shapeLine.CurveParameterForMainLine.StepWidthWideningMax,
                StepWidthWideningUpperLimit = shapeLine.CurveParameterForMainLine.StepWidthWideningUpperLimit,
                SteppingHeightOption = shapeLine.CurveParameterForMainLine.SteppingHeightOption,
                IsHitTargetPointExactly = shapeLine.MultiStepNarrowing.IsHitTargetPointExactly,
                PleatCount = shapeLine.MultiStepNarrowing.PleatCount,
                DartCount = shapeLine.MultiStepNarrowing.DartCount,
            };
        }

        private void ConvertToHandKnitting(ref IList<ILineObject> stepList, ILineObject prevLine)
        {
            // An empty list is kept as it is. Otherwise the caller's list is replaced by a new one
            // with one or two hand-knitting lines per step.
            if (!stepList.Any())
            {
                return;
            }

            List<ILineObject> result = new();

            foreach (ILineObject origLine in stepList)
            {
                // Each step is judged against the original step before it. The first step uses the
                // line passed in by the caller.
                result.AddRange(origLine.CalculateHandKnitting(prevLine));
                prevLine = origLine;
            }

            stepList = result;
        }

        /// <summary>
        /// Splits |StitchX| and |StitchY| into a number of steps of near-equal width and height.
        /// The extra width and height units are spread by Distribute, equal neighbours merge into
        /// repeats, and the last step is corrected so the sum hits the target. It uses
        /// _destX/_destY as absolute values and writes them over any earlier values.
        /// </summary>
        public void CalculateFairIsleSteps(ref IList<ILineObject> stepList)
        {
            Int32 stepsHoriz;
            Int32 stepsVert;

            Int32 stepsHorizHighestWidth = 0;     // erstellt erst in diesem Schritt eine Kurve aus gleichmäßigen Stufen

            // Raute soll erstellt werden
            Boolean xValueIsNegative = StitchX < 0;

            ShapeMultiStepCountType countType = CurveParameter.CountTypeFairIsle;

            ShapeMultiStepJagType jagType = ShapeMultiStepJagType.Default;

            // Diese Wiederholung wird gebraucht, wenn 'Raute' anders als 1 ist und der x-Wert kleiner als 0. In anderen Fällen wird der Parameter OverlapWidthFairIsle.
            Int32 repeatFactorForCurveTops = Math.Max(CurveParameter.CountStepMarksFairIsle, 1);
            // Only a negative X (narrowing) reads the jag type from the settings; for widening it
            // stays Default.
            if (xValueIsNegative)
            {
                jagType = CurveParameter.JagTypeFairIsle;

                if (false /* (jagType == ShapeMultiStepJagType.Narrowing) || (jagType == ShapeMultiStepJagType.Dart): other version, no such members here */)
                {
                    repeatFactorForCurveTops = Math.Max((Int32)CurveParameter.DartCount, 1);
                    countType = ShapeMultiStepCountType.CountStepMarks;
                }
                else
                {
                    repeatFactorForCurveTops = Math.Max(CurveParameter.CountStepMarksFairIsle, 1);
                }
            }

            Int32 overlapWidth = (Int32)((true /* Parameter.OverlapWidthFairIsle != ShapeOverlapWidthNarrowing.Off: other version, no such member here */ && (jagType != ShapeMultiStepJagType.Pleat))
                                     ? Parameter.OverlapWidthFairIsle
                                     : ShapeOverlapWidthNarrowing.One);

            // die Anzahl der horizontalen Stufen
            Int32 stepsHorizHighestWidthCount = jagType == ShapeMultiStepJagType.Pleat ? 1 : Math.Max(CurveParameter.CountStepsFairIsle, 1);
            Boolean bigColumnWidthOrRepeat = false /* countType == ShapeMultiStepCountType.CountBigColumnWidth: other version, no such member here */ || (jagType == ShapeMultiStepJagType.Pleat);

            // At least 1, so the divisions below never use zero.
            UInt16 pleatCount = Math.Max(CurveParameter.PleatCount, (UInt16)1);

            // The signs are kept apart from the absolute targets and applied again to each
            // generated step.
            Int32 xDirection = Math.Sign(StitchX);
            Int32 yDirection = Math.Sign(StitchY);

            _destX = Math.Abs(StitchX);
            _destY = Math.Abs(StitchY);

            if ((_inputType == ShapeInputType.Grading) && (jagType != ShapeMultiStepJagType.Default) && !CurveParameter.IsHitTargetPointExactly)
            {
                if (false /* (jagType == ShapeMultiStepJagType.Narrowing) || (jagType == ShapeMultiStepJagType.Dart): other version, no such members here */)
                {
                    // if the width can not be divided by 'Anzahl der Kurvenspitzen * overlap width' without rest from module,
                    // calculate the width of one point in such a way that it equal to whole part of calculated width for one point
                    if ((_destX % (repeatFactorForCurveTops * overlapWidth)) > 0)
                    {
                        _destX = ((Int32)Math.Round((Double)_destX / (repeatFactorForCurveTops * overlapWidth), MidpointRounding.AwayFromZero)) * repeatFactorForCurveTops * overlapWidth;
                    }
                }
                else if (jagType == ShapeMultiStepJagType.Pleat)
                {
                    // For a pleat jag with graded input and no exact hit, the width is rounded to
                    // a multiple of twice the pleat count. Example with pleat count 3: 20/6 = 3.33
                    // rounds to 3, so the width becomes 18.
                    if (_destX % (pleatCount * 2) > 0)
                    {
                        _destX = (Int32)Math.Round((Double)_destX / (pleatCount * 2), MidpointRounding.AwayFromZero) * CurveParameter.PleatCount * 2;
                    }
                }
            }
            else if ((overlapWidth > 1) && (_inputType == ShapeInputType.Grading) && !IsForcedToReachTargetX)
            {
                // Example with an overlap width of 2: a width of 13 becomes 14.
                _destX += _destX % overlapWidth;
            }

            if (!bigColumnWidthOrRepeat)
            {
                // The count is the width divided by the width of one mark group, rounded up.
                // Example: width 12 with one mark and overlap 2 gives 6 steps of width 2; width 13
                // gives 7.
                stepsHorizHighestWidthCount = _destX / (repeatFactorForCurveTops * overlapWidth);
                if ((stepsHorizHighestWidthCount * repeatFactorForCurveTops * overlapWidth) < _destX)
                {
                    stepsHorizHighestWidthCount++;
                }
                stepsHorizHighestWidth = repeatFactorForCurveTops * overlapWidth;
            }

            // Base height per step, before the parity adjustment.
            stepsVert = _destY / stepsHorizHighestWidthCount;

            Int32 restVertValue;
            Int32 restHorizValue;

            if (SteppingHeight.Arbitrary != CurveParameter.SteppingHeightOption)
            {
                // With a parity option, the base height is made even and the leftover rows are
                // counted in pairs. restVertValue is then the number of steps that get 2 extra
                // rows. Example: height 20 over 6 steps gives base 3, made even to 2, and
                // (20-12)/2 = 4 taller steps.
                stepsVert -= (stepsVert % 2);
                restVertValue = (_destY - (stepsHorizHighestWidthCount * stepsVert)) / 2;
            }
            else
            {
                restVertValue = _destY - (stepsHorizHighestWidthCount * stepsVert);
            }

            // The steps that keep the base height; 6-4 = 2 in the example above.
            Int32 stepsVertWithRightHeight = stepsHorizHighestWidthCount - restVertValue;

            if (stepsHorizHighestWidth == 0)
            {
                // On the path without a fixed width, the width is the quotient. With an overlap
                // above 1 it is cut to a multiple of the overlap, and the leftover is counted in
                // overlap units.
                stepsHorizHighestWidth = _destX / stepsHorizHighestWidthCount;
                if (overlapWidth > 1)
                {
                    stepsHorizHighestWidth -= (stepsHorizHighestWidth % overlapWidth);

                    restHorizValue = (_destX - (stepsHorizHighestWidthCount * stepsHorizHighestWidth)) / overlapWidth;
                }
                else
                {
                    restHorizValue = _destX - (stepsHorizHighestWidthCount * stepsHorizHighestWidth);
                }

                stepsHoriz = stepsHorizHighestWidthCount - restHorizValue;
            }
            else
            {
                restHorizValue = 0;
                stepsHoriz = stepsHorizHighestWidthCount;
            }

            Boolean[] useMoreWidth = new Boolean[stepsHorizHighestWidthCount];
            // true marks a step that gets one overlap of extra width.
            Distribute(restHorizValue, stepsHoriz, ref useMoreWidth);

            Boolean[] useMoreHeight = new Boolean[stepsHorizHighestWidthCount];
            Int32 resultHeight;
            Int32 resultWidth;

            // true marks a step that gets extra height: 1 row when the option is Arbitrary, 2
            // otherwise. In the example this gives heights 4,4,2,4,4,2, which add up to 20.
            Distribute(restVertValue, stepsVertWithRightHeight, ref useMoreHeight);

            // Width and height of the last step added. They start at Int32.MaxValue so that the
            // first step is always a new entry.
            Int32 i = Int32.MaxValue;
            Int32 j = Int32.MaxValue;

            for (Int32 index = 0; index < stepsHorizHighestWidthCount; index++)
            {
                if (useMoreHeight[index])
                {
                    resultHeight = stepsVert + ((SteppingHeight.Arbitrary == CurveParameter.SteppingHeightOption) ? 1 : 2);
                }
                else
                {
                    resultHeight = stepsVert;
                }

                if (useMoreWidth[index])
                {
                    resultWidth = stepsHorizHighestWidth + overlapWidth;
                }
                else
                {
                    resultWidth = stepsHorizHighestWidth;
                }

                if ((i == resultWidth) && (j == resultHeight))
                {
                    // Same width and height as the previous step: its repeat is raised instead of
                    // adding an entry, and its derived values are recalculated.
                    stepList[stepList.Count - 1].StepRepeat++;
                    stepList[stepList.Count - 1].CalculateCoordinates(CoordinateType.Step);
                }
                else
                {
                    LineObject step = new LineObject(resultWidth * xDirection, resultHeight * yDirection, 1, Parameter);
                    stepList.Add(step);

                    i = resultWidth;
                    j = resultHeight;
                }
            }

            // Korrektur des letzten Wertes der Liste, falls die Werte noch nicht komplett mit den Eingangswerten übereinstimmen
            Int32 stitchX = 0, stitchY = 0;
            // The achieved sum is compared with the signed target. The target may differ from
            // StitchX after the rounding above.
            foreach (ILineObject step in stepList)
            {
                stitchX += step.StepX * step.StepRepeat;
                stitchY += step.StepY * step.StepRepeat;
            }


            Int32 stitchXRest = (_destX * xDirection) - stitchX;
            Int32 stitchYRest = (_destY * yDirection) - stitchY;
            if ((stitchXRest != 0) || (stitchYRest != 0))
            {
                // The leftover goes into the last step. A repeated last step gives up one
                // repetition, which is added again as a separate step with the leftover included.
                if (stepList[stepList.Count - 1].StepRepeat == 1)
                {
                    stepList[stepList.Count - 1].StepX += stitchXRest;
                    stepList[stepList.Count - 1].StepY += stitchYRest;
                }
                else
                {
                    resultWidth = stepList[stepList.Count - 1].StepX + stitchXRest;
                    resultHeight = stepList[stepList.Count - 1].StepY + stitchYRest;

                    stepList[stepList.Count - 1].StepRepeat--;

                    LineObject step = new LineObject(resultWidth, resultHeight, 1, Parameter);
                    stepList.Add(step);
                }
            }
        }

        private void Distribute(Int32 trueCount, Int32 falseCount, ref Boolean[] result)
        {
            // Fills the first trueCount+falseCount entries with exactly falseCount false values,
            // spread evenly among the trues. Walking backwards, an entry is false when the whole
            // part of index*ratio drops. Example: 4 trues and 2 falses give ratio 1/3 and
            // T,T,F,T,T,F. With falseCount 0 every entry is true. The array must be at least that
            // long.
            Double ratio = (Double)falseCount / (trueCount + falseCount);
            Int32 lastPosition = Int32.MaxValue;

            for (Int32 index = trueCount + falseCount - 1; index >= 0; index--)
            {
                Double position = index * ratio;
                if ((falseCount > 0) && ((Int32)position < lastPosition))
                {
                    lastPosition = (Int32)position;
                    result[index] = false;
                }
                else
                {
                    result[index] = true;
                }
            }
        }

        /// <summary>
        /// Supplies the densities and stepping defaults. Most calculations read it without a null
        /// check.
        /// </summary>
        public IShapeLineParameter Parameter { get; set; }

        /// <summary>
        /// Curve settings read by CalculateCurve and its helpers. They are built per shape line or
        /// per GetShapeCurveType call.
        /// </summary>
        public LineObjectCurveParameter CurveParameter { get; set; }

        /// <summary>
        /// One step's width in stitches; negative means narrowing in the stepping helpers.
        /// </summary>
        public Int32 StepX { get; set; }

        public Int32 StepY { get; set; }

        /// <summary>
        /// How often StepX/StepY repeat. After a Step-based calculation StitchX = StepX*StepRepeat
        /// + StepXRest.
        /// </summary>
        public UInt16 StepRepeat { get; set; }

        /// <summary>
        /// Remainders not covered by the repeated steps. CalculateCurveProposals also uses the
        /// first entry's rests to hold the gap left to the target.
        /// </summary>
        public Int32 StepXRest { get; set; }

        public Int32 StepYRest { get; set; }

        public Int32 StitchX { get; set; }

        public Int32 StitchY { get; set; }

        public Double LineX { get; set; }

        public Double LineY { get; set; }

        /// <summary>
        /// Hand-knitting width; converting it truncates to whole stitches.
        /// </summary>
        public Double HandKnittingX { get; set; }

        /// <summary>
        /// Hand-knitting height in courses; StepY is twice this value.
        /// </summary>
        public Double HandKnittingY { get; set; }

        public UInt16 HandKnittingRepeat { get; set; }

        /// <summary>
        /// When set, the hand-knitting line counts one repeat fewer in StitchY.
        /// </summary>
        public Boolean IsHandKnittingSuppressFirstY { get; set; }

        public Boolean IsHandKnittingSubstitutionRow { get; set; }

        /// <summary>
        /// When set, graded input must reach the target X exactly instead of rounding the step
        /// count.
        /// </summary>
        public Boolean IsForcedToReachTargetX { get; set; }

        public Boolean IsForcedToReachTargetY { get; set; }

        /// <summary>
        /// Constant false for this type.
        /// </summary>
        public Boolean IsEnabledInCurveProposalTable => false;

        public Boolean IsOnLeftSide { get; set; }

        public Boolean IsStartingOnOddNumberedLine { get; set; }

        public Boolean IsRepeatFactorFixed { get; set; }

        public Int32 CurrentLineIndex { get; set; }

        public Boolean IsEndRowCompensationRow { get; set; }

        /// <summary>
        /// Picks the widening settings when true and the narrowing settings when false in the curve
        /// helpers.
        /// </summary>
        public Boolean IsToRightClockWise { get; set; }

        /// <summary>
        /// Absolute end row of the line before this one, in stitches; only the
        /// LineEndRowToHeightFactor case reads it.
        /// </summary>
        public Int32 LastAbsCoordinateYStitches { get; set; }

        public Key16 ShapeLineKey { get; set; }

        /// <summary>
        /// Marks a step added or enlarged for bind-off; PredefinedStepsCalculator keeps its repeat
        /// fixed.
        /// </summary>
        public Boolean IsInsertedByBindOff { get; set; }

        public static Boolean operator ==(LineObject first, LineObject second)
        {
            // Two references to the same object, or two nulls, are equal. A null left side is
            // unequal to anything else, and other cases go to Equals.
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            if (first is null)
            {
                return false;
            }

            return first.Equals(second);
        }

        public static Boolean operator !=(LineObject first, LineObject second)
        {
            return !(first == second);
        }

        public override Boolean Equals(Object obj)
        {
            // Requires the same runtime type and equal StepX, StepY and StepRepeat. Rests,
            // stitches, centimetres and Parameter are not compared.
            if ((obj == null) || (obj.GetType() != GetType()) || (StepX != ((ILineObject)obj).StepX) || (StepY != ((ILineObject)obj).StepY) || (StepRepeat != ((ILineObject)obj).StepRepeat))
            {
                return false;
            }

            return true;
        }

        public override Int32 GetHashCode()
        {
            return base.GetHashCode();
        }

        public Boolean SuppressFirstY(ILineObject previousLine, Boolean isPreviousLineStart = false)
        {
            // Decides whether the first height of a hand-knitting line is replaced by a
            // substitution row. It never applies without a previous line, with any zero
            // hand-knitting value, or when either line is already a substitution row.
            if ((previousLine == null) || (HandKnittingX == 0) || (HandKnittingY == 0) || (HandKnittingRepeat == 0) || IsHandKnittingSubstitutionRow || previousLine.IsHandKnittingSubstitutionRow)
            {
                return false;
            }

            // A non-positive configured value falls back to 3.
            Int32 maxNarrowingStep = Parameter.MaxNarrowingStep;
            if (maxNarrowingStep <= 0)
            {
                maxNarrowingStep = 3;
            }

            // After a rising vertical step, any line with width suppresses its first height.
            if ((previousLine.StepX == 0) && (previousLine.StepY > 0) && (HandKnittingX != 0))
            {
                return true;
            }

            // After a flat narrowing step wider than the maximum, a narrowing line suppresses its
            // first height. Example with maximum 3: a previous StepX of -4 triggers this, -3 does
            // not.
            if ((previousLine.StepY == 0) && (previousLine.StepX < -maxNarrowingStep) && (HandKnittingX < 0))
            {
                return true;
            }

            // Directly after the start line, when FirstWideningAfterStartSteppingLogic has its
            // default value, a widening line suppresses its first height.
            if (isPreviousLineStart && (Parameter.FirstWideningAfterStartSteppingLogic == default) && (HandKnittingX > 0))
            {
                return true;
            }

            return false;
        }

        #region privates

        /// <summary>
        /// Target vector of the curve helpers, overwritten on each call. FairIsle stores absolute
        /// values; JRSCurveInternal stores signed ones.
        /// </summary>
        private Int32 _destX;
        private Int32 _destY;
        /// <summary>
        /// Set by CalculateCurve before JRSCurveInternal; true flips which half or end of the curve
        /// gets the wide or tall steps.
        /// </summary>
        private Boolean _mirrored;

        /// <summary>
        /// The Grading value turns on rounding instead of reaching the target exactly when the
        /// matching IsForcedToReachTarget flag is off.
        /// </summary>
        private ShapeInputType _inputType;

        private void UpdateStepping()
        {
            // A line with no width or no height is a single step with no rest.
            if ((StitchX == 0) || (StitchY == 0))
            {
                StepX = StitchX;
                StepY = StitchY;
                StepRepeat = 1;
                StepXRest = 0;
                StepYRest = 0;
            }
            else if ((SteppingStepWidth != 0) && (SteppingStepHeight != 0))
            {
                // With both step width and step height configured, the step is fixed and the
                // repeat is the smaller quotient. Example: StitchX -10, StitchY 25, width 2,
                // height 4 give StepX -2, StepY 4, repeat min(5,6) = 5 and rests 0 and 5.
                StepX = Math.Abs(SteppingStepWidth) * Math.Sign(StitchX);
                StepY = Math.Abs(SteppingStepHeight) * Math.Sign(StitchY);
                StepRepeat = (UInt16)Math.Min(StitchX / StepX, StitchY / StepY);
                StepXRest = StitchX - (StepX * StepRepeat);
                StepYRest = StitchY - (StepY * StepRepeat);
            }
            else if (SteppingStepWidth != 0)
            {
                CalculateSteppingFixedWidth(SteppingStepWidth);
            }
            else if (SteppingStepHeight != 0)
            {
                // The configured height is capped at the line height, so at least one step fits.
                CalculateSteppingFixedHeight(Math.Min(SteppingStepHeight, Math.Abs(StitchY)));
            }
            else if (Math.Abs(StitchX) > Math.Abs(StitchY))
            {
                // With nothing configured, a flat line uses steps one row high and a steep line
                // uses steps one stitch wide.
                CalculateSteppingFixedHeight(1);
            }
            else
            {
                CalculateSteppingFixedWidth(1);
            }
        }

        private void CalculateSteppingFixedWidth(Int32 stepWidth)
        {
            // Fixed width; the height is the slope times the width, truncated and at least 1.
            // Example: StitchX 7, StitchY 20, width 2 give StepY 5, repeat min(3,4) = 3 and rests
            // 1 and 5.
            StepX = Math.Abs(stepWidth) * Math.Sign(StitchX);
            Double stepHeight = Math.Abs((Double)StitchY * StepX / StitchX);
            StepY = Math.Max((Int32)stepHeight, 1) * Math.Sign(StitchY);
            StepRepeat = (UInt16)Math.Min(Math.Abs(StitchX / StepX), Math.Abs(StitchY / StepY));
            StepXRest = StitchX - (StepX * StepRepeat);
            StepYRest = StitchY - (StepY * StepRepeat);
        }

        private void CalculateSteppingFixedHeight(Int32 stepHeight)
        {
            // Fixed height; the width is truncated from the slope and is at least 1. Example:
            // StitchX 20, StitchY 6, height 1 give StepX 3, repeat min(6,6) = 6 and rests 2 and 0.
            StepY = stepHeight * Math.Sign(StitchY);
            Double stepWidth = Math.Abs((Double)StitchX * StepY / StitchY);
            StepX = Math.Max((Int32)stepWidth, 1) * Math.Sign(StitchX);
            StepRepeat = (UInt16)Math.Min(Math.Abs(StitchX / StepX), Math.Abs(StitchY / StepY));
            StepXRest = StitchX - (StepX * StepRepeat);
            StepYRest = StitchY - (StepY * StepRepeat);
        }

        /// <summary>
        /// A StitchX of zero or less counts as narrowing for both stepping settings.
        /// </summary>
        private Int32 SteppingStepWidth => StitchX <= 0 ? Parameter.Stepping.StepWidthNarrowing : Parameter.Stepping.StepWidthWidening;

        private Int32 SteppingStepHeight => StitchX <= 0 ? Parameter.Stepping.StepHeightNarrowing : Parameter.Stepping.StepHeightWidening;

        private Int32 MinStepHeight
        {
            // Uses the same sign rule for the curve minimum heights, except that zero counts as
            // narrowing only through the else branch.
            get => StitchX > 0 ? CurveParameter.MinStepHeightWidening : CurveParameter.MinStepHeightNarrowing;
            set
            {
                if (StitchX > 0)
                {
                    CurveParameter.MinStepHeightWidening = value;
                }
                else
                {
                    CurveParameter.MinStepHeightNarrowing = value;
                }
            }
        }

        private Boolean JRSCurveInternal(ShapeCurveType curveType, ref IList<ILineObject> stepList)
        {
            // Builds J and S curves in one of two regimes. A flat curve keeps every step at the
            // minimum height and varies the widths; a steep curve keeps every step at maxStepWidth
            // and varies the heights. The growth follows i squared times a factor, an S is two
            // halves sorted in opposite order, and equal neighbours merge into repeats. It always
            // returns true.
            Int32 yDirection = Math.Sign(StitchY);
            Int32 xDirection = Math.Sign(StitchX);

            _destX = StitchX;
            _destY = StitchY;

            // The direction flag picks the widening or narrowing step width and minimum height.
            Int32 maxStepWidth = IsToRightClockWise ? CurveParameter.StepWidthWidening : CurveParameter.StepWidthNarrowing;

            Int32 minStepHeight = IsToRightClockWise ? CurveParameter.MinStepHeightWidening : CurveParameter.MinStepHeightNarrowing;

            Int32 cumulatedOperations = 0;
            Int32 stepMultiplier = 1;

            // With a parity option, heights are handled in pairs of rows. Both values are 2, and
            // the minimum height is counted in those units below.
            Int32 alternatingStepHeightModifier = 1;
            if (SteppingHeight.Arbitrary != CurveParameter.SteppingHeightOption)
            {
                stepMultiplier = 2;
                alternatingStepHeightModifier = 2;
            }

            // Falls einer der Werte X oder Y des Vektors gleich 0 ist, dann soll eine Linie in Richtung des jeweils anderen Wertes erstellt werden
            if (_destY == 0 || _destX == 0)
            {
                // With no width or no height the curve is a single step covering the whole vector.
                stepList.Add(new LineObject(_destX, _destY, 1, Parameter));
                return true;
            }

            // Turns the minimum height into units, rounding up: with modifier 2, 5 rows become 1+2
            // = 3 units and 4 rows become 2 units. A result of 0 becomes 1.
            minStepHeight = (minStepHeight % alternatingStepHeightModifier) + (minStepHeight / alternatingStepHeightModifier);
            if (minStepHeight == 0)
            {
                minStepHeight = 1;
            }

            Int32 requiredStepWidth;

            // Falls die maximale Stufenbreite als 0 angegeben ist, dann soll die Breite autom. bestimmt werden
            if (maxStepWidth == 0)
            {
                // With no configured width, the width is estimated at 1.5 times |X| per available
                // step, rounded up. Example: |X| 30, |Y| 20, minimum 1, multiplier 2 give 90/20 =
                // 4, plus 1 because 90 % 20 is not 0, so 5.
                requiredStepWidth = (Int32)(Math.Abs(_destX) * (Double)stepMultiplier * 1.5 / Math.Abs(_destY / minStepHeight));
                if ((Math.Abs(_destX) * (Double)stepMultiplier * 1.5 % Math.Abs(_destY)) > 0)
                {
                    requiredStepWidth++;
                }
            }
            else
            {
                // The narrowest width that fits |X| into |Y|/(multiplier*minimum) steps, rounded
                // up. Example: |X| 30, |Y| 20, multiplier 2, minimum 1 give 10 steps, so a width
                // of 3.
                requiredStepWidth = (Int32)(Math.Abs(_destX) / (Math.Abs((Double)_destY) / (stepMultiplier * minStepHeight)));
                if ((Math.Abs(_destX) % (Math.Abs((Double)_destY) / (stepMultiplier * minStepHeight))) > 0)
                {
                    requiredStepWidth++;
                }
            }

            // The configured width only counts when it is at least the required one.
            maxStepWidth = Math.Max(maxStepWidth, requiredStepWidth);

            // The height one step of that width would need, rounded up. Example: |X| 30, |Y| 20,
            // width 3 give 2.
            Int32 stepHeightForStepWidth = Math.Abs(_destY) * maxStepWidth / Math.Abs(_destX);
            if ((Math.Abs(_destY) * maxStepWidth % Math.Abs(_destX)) > 0)
            {
                stepHeightForStepWidth++;
            }

            Int32 cumulatedSteps;
            Int32 i;

            // hier wird die Kurve sehr flach
            if ((requiredStepWidth > 3) || ((Parameter?.LineFunction == ShapeLineFunction.Gore) && (stepHeightForStepWidth <= 2)))
            {
                // Flat regime: the number of steps of minimum height that fit into |Y|. Example:
                // |Y| 16 with 1 unit of 2 rows gives 8.
                cumulatedSteps = Math.Abs(_destY) / (minStepHeight * alternatingStepHeightModifier);

                if ((curveType == ShapeCurveType.SCurve) || (curveType == ShapeCurveType.SCurveTurned))
                {
                    // Flat S: each half gets width increments from floor(i squared times d), plus
                    // 1 stitch each. Example: |X| 40 and 8 steps give mid 4, d = (20-4)/16 = 1 and
                    // halves 2,4,6,8. Sorted and combined this is 8,6,4,2,2,4,6,8, and the merge
                    // makes the two 2s one entry with repeat 2.
                    Double midIndex = cumulatedSteps / 2.0;
                    if (cumulatedSteps > 1)
                    {
                        List<Int32> firstHalf = new();
                        List<Int32> secondHalf = new();

                        Double d = ((Math.Abs(_destX / 2)) - midIndex) / (Math.Pow(midIndex, 2));

                        // unten ist viel Platz
                        for (i = 1; i <= (cumulatedSteps / 2); i++)
                        {
                            Int32 t = (Int32)(Math.Pow(i, 2) * d) - cumulatedOperations;
                            firstHalf.Add(t + 1);
                            secondHalf.Add(t + 1);
                            cumulatedOperations += t;
                        }

                        // With an odd step count, the width not yet used becomes the middle step.
                        // With an even count it is added to the last entry of the first half.
                        if ((cumulatedSteps % 2) > 0)
                        {
                            firstHalf.Add(Math.Abs(_destX) - firstHalf.Sum() - secondHalf.Sum());
                        }
                        else
                        {
                            firstHalf[(cumulatedSteps / 2) - 1] += Math.Abs(_destX) - firstHalf.Sum() - secondHalf.Sum();
                        }

                        firstHalf.Sort();
                        secondHalf.Sort();

                        // Sorting both halves and then reversing one decides which end of the
                        // curve gets the widest steps.
                        if (_mirrored)
                        {
                            secondHalf.Reverse();
                        }
                        else
                        {
                            firstHalf.Reverse();
                        }

                        firstHalf.AddRange(secondHalf);

                        UInt16 repeat = 1;
                        Int32 lastXStep = firstHalf.First();
                        for (i = 1; i < firstHalf.Count; i++)
                        {
                            if (lastXStep != firstHalf[i])
                            {
                                stepList.Add(new LineObject(lastXStep * xDirection, minStepHeight * alternatingStepHeightModifier * yDirection, repeat, Parameter));
                                repeat = 1;
                            }
                            else
                            {
                                repeat++;
                            }

                            lastXStep = firstHalf[i];
                        }

                        stepList.Add(new LineObject(lastXStep * xDirection,
                                                    minStepHeight * alternatingStepHeightModifier * yDirection,
                                                    repeat,
                                                    Parameter));

                        // Rows left after whole minimum-height steps become one vertical step at
                        // the front.
                        Int32 restY = Math.Abs(_destY) - (cumulatedSteps * minStepHeight * alternatingStepHeightModifier);
                        if (restY > 0)
                        {
                            stepList.Insert(0, new LineObject(0, restY * yDirection, 1, Parameter));
                        }
                    }
                    else
                    {
                        stepList.Add(new LineObject(_destX, _destY, 1, Parameter));
                    }
                }
                else if ((curveType == ShapeCurveType.JCurve) || (curveType == ShapeCurveType.JCurveMirrored))
                {
                    if (cumulatedSteps > 1)
                    {
                        List<Int32> steps = [];

                        // Flat J: width increments follow round(i squared times a), plus 1 each,
                        // with a = (|X|-n)/n squared. Example: |X| 20 and 4 steps give 2,4,6,8.
                        // They are sorted so the widest step comes first.
                        double a = (Math.Abs(_destX) - cumulatedSteps) / Math.Pow(cumulatedSteps, 2);
                        for (i = 1; i <= cumulatedSteps; i++)
                        {
                            var t = (Int32)Math.Round((Math.Pow(i, 2) * a)) - cumulatedOperations;
                            steps.Add(t + 1);
                            cumulatedOperations += t;
                        }

                        steps.Sort();
                        steps.Reverse();

                        UInt16 repeat = 1;
                        Int32 lastXStep = steps.First();
                        for (i = 1; i < steps.Count; i++)
                        {
                            if (lastXStep != steps[i])
                            {
                                stepList.Add(new LineObject(lastXStep * xDirection, minStepHeight * alternatingStepHeightModifier * yDirection, repeat, Parameter));
                                repeat = 1;
                            }
                            else
                            {
                                repeat++;
                            }
                            lastXStep = steps[i];
                        }

                        stepList.Add(new LineObject(lastXStep * xDirection, minStepHeight * alternatingStepHeightModifier * yDirection, repeat, Parameter));

                        // Rows left over become a vertical step, at the front when mirrored and at
                        // the end otherwise.
                        Int32 restY = Math.Abs(_destY) - (cumulatedSteps * minStepHeight * alternatingStepHeightModifier);
                        if (restY > 0)
                        {
                            if (_mirrored)
                            {
                                stepList.Insert(0, new LineObject(0, restY * yDirection, 1, Parameter));
                            }
                            else
                            {
                                stepList.Add(new LineObject(0, restY * yDirection, 1, Parameter));
                            }
                        }
                    }
                    else
                    {
                        stepList.Add(new LineObject(_destX, _destY, 1, Parameter));
                    }

                    // Mirrored and falling each reverse the list once, so both together leave it
                    // as built.
                    if (_mirrored ^ (yDirection == -1))
                    {
                        stepList = ReverseStepList(stepList);
                    }
                }

                return true;
            }

            // hier wird die Kurve eher steil
            {
                // Steep regime: at least a width of 1, so the step count below never divides by
                // zero.
                if (maxStepWidth == 0)
                {
                    maxStepWidth = 1;
                }

                // Graded input that need not reach X rounds the step count; otherwise it is
                // rounded up. Example: |X| 10 and width 3 give 3 or 4 steps.
                if ((_inputType == ShapeInputType.Grading) && !IsForcedToReachTargetX)
                {
                    cumulatedSteps = (Int32)Math.Round((Double)Math.Abs(_destX) / maxStepWidth, MidpointRounding.AwayFromZero);
                }
                else
                {
                    cumulatedSteps = Math.Abs(_destX) / maxStepWidth;
                    if ((Math.Abs(_destX) % maxStepWidth) > 0)
                    {
                        cumulatedSteps++;
                    }
                }

                if ((curveType == ShapeCurveType.SCurve) || (curveType == ShapeCurveType.SCurveTurned))
                {
                    Double midIndex = cumulatedSteps / 2.0;
                    if (cumulatedSteps > 1)
                    {
                        List<Int32> firstHalf = new();
                        List<Int32> secondHalf = new();

                        // Steep S: step heights are built in multiplier units on top of the
                        // minimum. Example: |Y| 40, 4 steps, minimum 1, multiplier 2 give mid 2, a
                        // = (20-4)/4/2 = 2 and halves 6,14. Combined this is 6,14,14,6, which adds
                        // up to 40.
                        double a = ((Math.Abs(_destY / 2)) - (midIndex * minStepHeight * stepMultiplier)) / Math.Pow(midIndex, 2) / stepMultiplier;

                        // unten ist viel Platz
                        for (i = 1; i <= (cumulatedSteps / 2); i++)
                        {
                            Int32 result = (Int32)(Math.Pow(i, 2) * a) - cumulatedOperations;
                            firstHalf.Add((result * stepMultiplier) + (minStepHeight * stepMultiplier));
                            secondHalf.Add((result * stepMultiplier) + (minStepHeight * stepMultiplier));
                            cumulatedOperations += result;
                        }

                        Int32 additionalLine = 0;
                        Int32 restToAdd = Math.Abs(_destY) - firstHalf.Sum() - secondHalf.Sum();

                        // The leftover height goes into the middle step. If that makes the middle
                        // step not a multiple of the multiplier, one row comes off it and is added
                        // back later as a one-row vertical step.
                        if ((cumulatedSteps % 2) > 0)
                        {
                            if ((restToAdd % stepMultiplier) > 0)
                            {
                                additionalLine = 1;
                            }

                            firstHalf.Add(restToAdd - additionalLine);
                        }
                        else
                        {
                            firstHalf[(cumulatedSteps / 2) - 1] += restToAdd;
                            if ((firstHalf[(cumulatedSteps / 2) - 1] % stepMultiplier) > 0)
                            {
                                additionalLine = 1;
                            }

                            firstHalf[(cumulatedSteps / 2) - 1] -= additionalLine;
                        }

                        firstHalf.Sort();
                        secondHalf.Sort();

                        if (_mirrored)
                        {
                            firstHalf.Reverse();
                        }
                        else
                        {
                            secondHalf.Reverse();
                        }

                        firstHalf.AddRange(secondHalf);

                        UInt16 repeat = 1;
                        Int32 lastYStep = firstHalf.First();
                        for (i = 1; i < firstHalf.Count; i++)
                        {
                            if (lastYStep != firstHalf[i])
                            {
                                stepList.Add(new LineObject(maxStepWidth * xDirection, lastYStep * yDirection, repeat, Parameter));
                                repeat = 1;
                            }
                            else
                            {
                                repeat++;
                            }
                            lastYStep = firstHalf[i];
                        }

                        // When X divides evenly, or graded input need not reach it, the last step
                        // has full width. Otherwise the last repetition becomes a narrower step;
                        // example: |X| 10, width 3 and 4 steps give a last width of 1.
                        if ((Math.Abs(_destX) == (cumulatedSteps * maxStepWidth)) || (!IsForcedToReachTargetX && (_inputType == ShapeInputType.Grading)))
                        {
                            stepList.Add(new LineObject(maxStepWidth * xDirection, lastYStep * yDirection, repeat, Parameter));
                        }
                        else
                        {
                            if (repeat > 1)
                            {
                                stepList.Add(new LineObject(maxStepWidth * xDirection, lastYStep * yDirection, (UInt16)(repeat - 1), Parameter));
                            }

                            Int32 restX = Math.Abs(_destX) - ((cumulatedSteps - 1) * maxStepWidth);
                            stepList.Add(new LineObject(restX * xDirection, lastYStep * yDirection, 1, Parameter));
                        }

                        if (_mirrored ^ (yDirection == -1))
                        {
                            stepList = ReverseStepList(stepList);
                        }

                        // The one-row step is added after any reversal, so it always comes first.
                        if (additionalLine != 0)
                        {
                            stepList.Insert(0, new LineObject(0, yDirection, 1, Parameter));
                        }
                    }
                    else
                    {
                        stepList.Add(new LineObject(_destX, _destY, 1, Parameter));
                    }
                }
                else if ((curveType == ShapeCurveType.JCurve) || (curveType == ShapeCurveType.JCurveMirrored))
                {
                    if ((cumulatedSteps > 1) && (_destY != 0))
                    {
                        List<Int32> steps = [];
                        // Steep J: n-1 heights follow the same pattern and are sorted ascending;
                        // the last step takes the rest. Example: |Y| 30, 4 steps, minimum 1,
                        // multiplier 2 give 2,6,10, then 30-18 = 12.
                        double a = (Math.Abs(_destY) - (cumulatedSteps * minStepHeight * stepMultiplier)) / Math.Pow(cumulatedSteps, 2) / stepMultiplier;

                        for (i = 1; i < cumulatedSteps; i++)
                        {
                            Int32 result = (Int32)(Math.Pow(i, 2) * a) - cumulatedOperations;
                            steps.Add((result * stepMultiplier) + (minStepHeight * stepMultiplier));
                            cumulatedOperations += result;
                        }

                        steps.Sort();
                        steps.Add(Math.Abs(_destY) - steps.Sum());
                        UInt16 repeat = 1;
                        Int32 lastYStep = steps.First();
                        for (i = 1; i < steps.Count; i++)
                        {
                            if (lastYStep != steps[i])
                            {
                                stepList.Add(new LineObject(maxStepWidth * xDirection, lastYStep * yDirection, repeat, Parameter));
                                repeat = 1;
                            }
                            else
                            {
                                repeat++;
                            }
                            lastYStep = steps[i];
                        }

                        if ((Math.Abs(_destX) == (cumulatedSteps * maxStepWidth)) || (!IsForcedToReachTargetX && (_inputType == ShapeInputType.Grading)))
                        {
                            // A final height that is not a multiple of the multiplier is split.
                            // The even part merges into the previous step when their vectors
                            // match, and the odd rows become a vertical step at the front when
                            // mirrored or at the end otherwise.
                            Int32 div = lastYStep % stepMultiplier;
                            if (div == 0)
                            {
                                stepList.Add(new LineObject(maxStepWidth * xDirection, lastYStep * yDirection, repeat, Parameter));
                            }
                            else
                            {
                                ILineObject lastStep = stepList.Last();
                                if ((lastStep.StepX == maxStepWidth * xDirection) && (lastStep.StepY == (lastYStep - div) * yDirection))
                                {
                                    lastStep.StepRepeat += 1;
                                }
                                else
                                {
                                    stepList.Add(new LineObject(maxStepWidth * xDirection, (lastYStep - div) * yDirection, 1, Parameter));
                                }

                                if (_mirrored)
                                {
                                    stepList.Insert(0, new LineObject(0, div * yDirection, 1, Parameter));
                                }
                                else
                                {
                                    stepList.Add(new LineObject(0, div * yDirection, 1, Parameter));
                                }
                            }
                        }
                        else
                        {
                            // X does not divide evenly and must be reached: the last repetition
                            // becomes a step of width restX.
                            if (repeat > 1)
                            {
                                stepList.Add(new LineObject(maxStepWidth * xDirection, lastYStep * yDirection, (UInt16)(repeat - 1), Parameter));
                            }

                            Int32 restX = Math.Abs(_destX) - ((cumulatedSteps - 1) * maxStepWidth);
                            Int32 div = lastYStep % stepMultiplier;
                            if (div == 0)
                            {
                                stepList.Add(new LineObject(restX * xDirection, lastYStep * yDirection, 1, Parameter));
                            }
                            else
                            {
                                stepList.Add(new LineObject(restX * xDirection, (lastYStep - div) * yDirection, 1, Parameter));

                                if (_mirrored)
                                {
                                    stepList.Insert(0, new LineObject(0, div * yDirection, 1, Parameter));
                                }
                                else
                                {
                                    stepList.Add(new LineObject(0, div * yDirection, 1, Parameter));
                                }
                            }
                        }
                    }
                    else
                    {
                        stepList.Add(new LineObject(_destX, _destY, 1, Parameter));
                    }

                    if (_mirrored ^ (yDirection == -1))
                    {
                        stepList = ReverseStepList(stepList);
                    }
                }
            }

            return true;
        }

        private void CalculateStraightAndAngledLine(ShapeCurveType curveType, ref IList<ILineObject> stepList)
        {
            // Builds a straight or angular line from steps of one width, or of two widths that
            // differ by one stitch, at the minimum height. Falling lines are built as if rising
            // and reversed on each exit. With a parity option, an odd row is set aside and added
            // back as a final one-row step.
            if ((StitchX == 0) || (StitchY == 0))
            {
                stepList.Add(new LineObject(StitchX, StitchY, 1, Parameter));
                return;
            }

            Int32 height = Math.Sign(StitchY);
            Int32 width = Math.Sign(StitchX);
            Boolean toRightClockWise = IsToRightClockWise;
            Int32 modifierOfStepWidthHeight = (SteppingHeight.Arbitrary != CurveParameter.SteppingHeightOption) ? 2 : 1;

            Int32 xAbs = Math.Abs(StitchX);
            Int32 yAbs = Math.Abs(StitchY);
            Boolean restOfHeightDivIsNonZero = false;

            // An odd height loses one row here. If nothing is left, the line becomes a flat step
            // followed by a one-row step.
            if ((yAbs % modifierOfStepWidthHeight) > 0)
            {
                yAbs--;
                restOfHeightDivIsNonZero = true;

                if (yAbs == 0)
                {
                    stepList.Add(new LineObject(StitchX, 0, 1, Parameter));
                    stepList.Add(new LineObject(0, height, 1, Parameter));

                    // also break; Linie ist mit Schritten ohne Höhe viel besser, glaube ich
                    if (height < 0)
                    {
                        stepList = ReverseStepList(stepList);
                    }

                    return;
                }
            }

            // A configured width of 0 counts as 1.
            Int32 stepWidth = toRightClockWise ? CurveParameter.StepWidthWidening : CurveParameter.StepWidthNarrowing;
            if (stepWidth == 0)
            {
                stepWidth = 1;
            }

            // A line narrower than one step is a single step when X must be reached. For graded
            // input that need not reach it and is more than 2 stitches short, only the height is
            // kept. Otherwise it goes on like any line.
            if (xAbs < stepWidth)
            {
                if ((_inputType != ShapeInputType.Grading) || IsForcedToReachTargetX)
                {
                    stepList.Add(new LineObject(xAbs * width, yAbs * height, 1, Parameter));
                    if (restOfHeightDivIsNonZero)
                    {
                        stepList.Add(new LineObject(0, height, 1, Parameter));
                    }

                    // also break; Linie ist mit Schritten ohne Höhe viel besser, glaube ich
                    if (height < 0)
                    {
                        stepList = ReverseStepList(stepList);
                    }

                    return;
                }

                if (stepWidth - xAbs > 2 && !IsForcedToReachTargetX)
                {
                    stepList.Add(new LineObject(0, yAbs * height, 1, Parameter));

                    return;
                }
            }

            // A zero minimum becomes 1 and an odd one becomes even under a parity option. It is
            // then capped at the usable height.
            Int32 minStepHeight = toRightClockWise ? CurveParameter.MinStepHeightWidening : CurveParameter.MinStepHeightNarrowing;
            if (minStepHeight == 0)
            {
                minStepHeight = 1;
            }

            // falls die kleinste Stufenhöhe wegen der Stufen ohne Höhe nicht ungerade ist, macht man hier weiter
            if ((minStepHeight % modifierOfStepWidthHeight) > 0)
            {
                minStepHeight += 1;
            }

            minStepHeight = Math.Min(minStepHeight, yAbs);

            // The step count is |X| over the width. The remainder adds a step when X must be
            // reached; for graded input only when it is more than half a width. Example: |X| 10,
            // width 4 give 3 steps, or 2 under grading.
            Int32 stepCount = xAbs / stepWidth;
            if ((xAbs % stepWidth) > 0)
            {
                if ((IsForcedToReachTargetX) || (_inputType != ShapeInputType.Grading))
                {
                    stepCount += 1;
                }
                else if ((xAbs % stepWidth) > (stepWidth / 2))
                {
                    stepCount += 1;
                }
            }

            if (stepCount == 0)
            {
                // At least one step, so widths and heights can be divided.
                stepCount = 1;
            }

            // Too many steps for the height: the count drops to the number of minimum-height steps
            // and the width is shared between width1 and width1+1. Example: |X| 17, |Y| 8, minimum
            // 2 give 4 steps, one of width 5 and three of width 4. amountWidth1 counts the wider
            // steps.
            if ((stepCount * minStepHeight) > yAbs)
            {
                stepCount = Math.Max(yAbs / minStepHeight, 1);

                Int32 width1 = xAbs / stepCount;
                Int32 width2 = width1 + 1;

                UInt16 amountWidth1 = (UInt16)(xAbs % stepCount);
                UInt16 amountWidth2 = (UInt16)(stepCount - amountWidth1);

                Int32 subStepHeight = 0;
                // Rows that do not fill a whole minimum step are kept as an extra vertical step
                // only for non-graded input, or when Y is forced and no odd row was set aside.
                if (((!restOfHeightDivIsNonZero) && IsForcedToReachTargetY) || (_inputType != ShapeInputType.Grading))
                {
                    subStepHeight = yAbs % minStepHeight;
                }

                // letzte Gerade entsteht im linken Bereich der Lin
                if (amountWidth1 == 0)
                {
                    // All steps are equally wide, so one repeated step is enough.
                    stepList.Add(new LineObject(width1 * width, minStepHeight * height, amountWidth2, Parameter));

                    if (restOfHeightDivIsNonZero)
                    {
                        stepList.Add(new LineObject(0, height, 1, Parameter));
                    }

                    if (subStepHeight > 0)
                    {
                        stepList.Add(new LineObject(0, subStepHeight * height, 1, Parameter));
                    }

                    // also break; Linie ist mit Schritten ohne Höhe viel besser, glaube ich
                    if (height < 0)
                    {
                        stepList = ReverseStepList(stepList);
                    }

                    return;
                }

                if (curveType != ShapeCurveType.Line)
                {
                    // Angular forms put the wider steps first or last. Which end depends on the
                    // inside/outside form combined with the direction.
                    if ((curveType == ShapeCurveType.AngularInsideForm) ^ toRightClockWise)
                    {
                        stepList.Add(new LineObject(width2 * width, minStepHeight * height, amountWidth1, Parameter));
                        stepList.Add(new LineObject(width1 * width, minStepHeight * height, amountWidth2, Parameter));

                        if (restOfHeightDivIsNonZero)
                        {
                            stepList.Add(new LineObject(0, height, 1, Parameter));
                        }

                        if (subStepHeight > 0)
                        {
                            stepList.Add(new LineObject(0, subStepHeight * height, 1, Parameter));
                        }

                        // also break; Linie ist mit Schritten ohne Höhe viel besser, glaube ich
                        if (height < 0)
                        {
                            stepList = ReverseStepList(stepList);
                        }

                        return;
                    }

                    stepList.Add(new LineObject(width1 * width, minStepHeight * height, amountWidth2, Parameter));
                    stepList.Add(new LineObject(width2 * width, minStepHeight * height, amountWidth1, Parameter));

                    if (restOfHeightDivIsNonZero)
                    {
                        stepList.Add(new LineObject(0, height, 1, Parameter));
                    }

                    if (subStepHeight > 0)
                    {
                        stepList.Add(new LineObject(0, subStepHeight * height, 1, Parameter));
                    }

                    // also break; Linie ist mit Schritten ohne Höhe viel besser, glaube ich
                    if (height < 0)
                    {
                        stepList = ReverseStepList(stepList);
                    }

                    return;
                }

                (UInt16 amount, Int32 width)  steps = amountWidth1 > amountWidth2 ? (amountWidth1, width2) : (amountWidth2, width1);
                (UInt16 amount, Int32 width)  steps2 = amountWidth1 > amountWidth2 ? (amountWidth2, width1) : (amountWidth1, width2);

                // A straight line interleaves the more frequent width with the rarer one. When the
                // larger count is a multiple of the smaller, the pattern is even; example: 3 and 1
                // give (4,2)x3 then (5,2)x1. Equal counts also land here, so the next test never
                // divides by zero.
                if ((steps.amount % steps2.amount) == 0)
                {
                    UInt16 step = (UInt16)(steps.amount / steps2.amount);

                    for (UInt16 j = 0; j < steps2.amount; j++)
                    {
                        stepList.Add(new LineObject(steps.width * width, minStepHeight * height, step, Parameter));
                        stepList.Add(new LineObject(steps2.width * width, minStepHeight * height, 1, Parameter));
                    }

                    if (restOfHeightDivIsNonZero)
                    {
                        stepList.Add(new LineObject(0, height, 1, Parameter));
                    }

                    if (subStepHeight > 0)
                    {
                        stepList.Add(new LineObject(0, subStepHeight * height, 1, Parameter));
                    }

                    // also break; Linie ist mit Schritten ohne Höhe viel besser, glaube ich
                    if (height < 0)
                    {
                        stepList = ReverseStepList(stepList);
                    }

                    return;
                }

                // When the smaller count is a multiple of the difference, every divHalf-th run
                // gets one extra. Example: 5 and 4 give runs of 2,1,1,1 between the four rarer
                // steps.
                if ((steps2.amount % (steps.amount - steps2.amount)) == 0)
                {
                    Int32 divHalf = steps2.amount / (steps.amount - steps2.amount);

                    for (UInt16 j = 0; j < steps2.amount; ++j)
                    {
                        UInt16 additional = (UInt16)(j % divHalf == 0 ? 2 : 1);

                        stepList.Add(new LineObject(steps.width * width, minStepHeight * height, additional, Parameter));
                        stepList.Add(new LineObject(steps2.width * width, minStepHeight * height, 1, Parameter));
                    }

                    if (restOfHeightDivIsNonZero)
                    {
                        stepList.Add(new LineObject(0, height, 1, Parameter));
                    }

                    if (subStepHeight > 0)
                    {
                        stepList.Add(new LineObject(0, subStepHeight * height, 1, Parameter));
                    }

                    // also break; Linie ist mit Schritten ohne Höhe viel besser, glaube ich
                    if (height < 0)
                    {
                        stepList = ReverseStepList(stepList);
                    }

                    return;
                }

                // Otherwise the frequent steps are spread over count+1 runs by rounding j*ratio.
                // Example: 7 and 3 give runs of 2,2,1 and a final 2.
                Double stepperWidthStems = (Double)steps.amount / (steps2.amount + 1);
                UInt16 cumulatedOperations = 0;

                for (Int32 j = 1; j <= steps2.amount; j++)
                {
                    UInt16 additional = (UInt16)(Math.Round(stepperWidthStems * j, MidpointRounding.AwayFromZero) - cumulatedOperations);
                    cumulatedOperations += additional;

                    stepList.Add(new LineObject(steps.width * width, minStepHeight * height, additional, Parameter));
                    stepList.Add(new LineObject(steps2.width * width, minStepHeight * height, 1, Parameter));
                }

                stepList.Add(new LineObject(steps.width * width, minStepHeight * height, (UInt16)(steps.amount - cumulatedOperations), Parameter));

                if (restOfHeightDivIsNonZero)
                {
                    stepList.Add(new LineObject(0, height, 1, Parameter));
                }

                if (subStepHeight > 0)
                {
                    stepList.Add(new LineObject(0, subStepHeight * height, 1, Parameter));
                }

                Boolean reduceLines = false;
                // Above 99 entries, the lines that remain after grouping repeats are counted. When
                // that count also exceeds 99, the list is rebuilt with at most 10 runs of the
                // rarer width.
                if (stepList.Count > 99)
                {
                    reduceLines = ExcessiveSubLines(stepList);
                }

                if (reduceLines)
                {
                    stepList = [];

                    Int32 shortLineCount = Math.Min(steps2.amount, (UInt16)10);
                    Double longLineRatio = steps.amount / (shortLineCount + 1.0);
                    Double shortLineRatio = steps2.amount / (Double)shortLineCount;

                    UInt16 cumulatedLongLineLength = 0;
                    UInt16 cumulatedShortLineLength = 0;

                    for (Double j = 1; j <= shortLineCount; j++)
                    {
                        UInt16 lastLength = (UInt16)((UInt16)Math.Round(j * longLineRatio, 0, MidpointRounding.AwayFromZero) - cumulatedLongLineLength);
                        stepList.Add(new LineObject(steps.width * width, minStepHeight * height, lastLength, Parameter));
                        cumulatedLongLineLength += lastLength;

                        UInt16 lastShortLineLength = (UInt16)((UInt16)Math.Round(j * shortLineRatio, 0, MidpointRounding.AwayFromZero) - cumulatedShortLineLength);
                        stepList.Add(new LineObject(steps2.width * width, minStepHeight * height, lastShortLineLength, Parameter));
                        cumulatedShortLineLength += lastShortLineLength;
                    }

                    stepList.Add(new LineObject(steps.width * width, minStepHeight * height, (UInt16)(steps.amount - cumulatedLongLineLength), Parameter));

                    if (restOfHeightDivIsNonZero)
                    {
                        stepList.Add(new LineObject(0, height, 1, Parameter));
                    }

                    if (subStepHeight > 0)
                    {
                        stepList.Add(new LineObject(0, subStepHeight * height, 1, Parameter));
                    }

                    if (height < 0)
                    {
                        stepList = ReverseStepList(stepList);
                    }

                    return;
                }

                if (height < 0)
                {
                    stepList = ReverseStepList(stepList);
                }
            }
            else
            {
                // für mehrere Kurvenpunkte
                Int32 yMinEachStep = yAbs / modifierOfStepWidthHeight / stepCount;
                // Enough height for one step per width: every step has full width and the heights
                // differ by at most one unit. Example: |Y| 20, modifier 2, 3 steps give one step
                // of 8 rows and two of 6.
                Int32 yMinEachStepWidth = yMinEachStep + 1;
                UInt16 circulatedAdditionalStepWithWidth = (UInt16)((yAbs / modifierOfStepWidthHeight) % stepCount);
                UInt16 circulatedAdditionalStep = (UInt16)(stepCount - circulatedAdditionalStepWithWidth);

                // The last step takes the width remainder when X must be reached, and full width
                // otherwise. Example: |X| 10 and width 4 give 4,4,2.
                Int32 lastXRest = ((_inputType != ShapeInputType.Grading) || IsForcedToReachTargetX) ? (xAbs % stepWidth) : stepWidth;
                if (lastXRest == 0)
                {
                    lastXRest = stepWidth;
                }

                if (circulatedAdditionalStepWithWidth == 0)
                {
                    // All heights are equal; only the last step can be narrower.
                    if (lastXRest == stepWidth)
                    {
                        stepList.Add(new LineObject(stepWidth * width, (yMinEachStep * height) * modifierOfStepWidthHeight, circulatedAdditionalStep, Parameter));
                    }
                    else
                    {
                        if (circulatedAdditionalStep > 1)
                        {
                            stepList.Add(new LineObject(stepWidth * width, (yMinEachStep * height) * modifierOfStepWidthHeight, (UInt16)(circulatedAdditionalStep - 1), Parameter));
                        }

                        stepList.Add(new LineObject(lastXRest * width, (yMinEachStep * modifierOfStepWidthHeight) * height, 1, Parameter));
                    }

                    if (restOfHeightDivIsNonZero)
                    {
                        stepList.Add(new LineObject(0, height, 1, Parameter));
                    }

                    if (height < 0)
                    {
                        stepList = ReverseStepList(stepList);
                    }

                    return;
                }

                if (curveType != ShapeCurveType.Line)
                {
                    // Angular forms put the taller steps first or last. Which end depends on the
                    // form combined with the direction.
                    if ((curveType == ShapeCurveType.AngularOutsideForm) ^ toRightClockWise)
                    {
                        stepList.Add(new LineObject(stepWidth * width, yMinEachStepWidth * height * modifierOfStepWidthHeight, circulatedAdditionalStepWithWidth, Parameter));

                        if (lastXRest == stepWidth)
                        {
                            stepList.Add(new LineObject(stepWidth * width, (yMinEachStep * height) * modifierOfStepWidthHeight, circulatedAdditionalStep, Parameter));
                        }
                        else
                        {
                            if (circulatedAdditionalStep > 1)
                            {
                                stepList.Add(new LineObject(stepWidth * width, (yMinEachStep * height) * modifierOfStepWidthHeight, (UInt16)(circulatedAdditionalStep - 1), Parameter));
                            }

                            stepList.Add(new LineObject(lastXRest * width, (yMinEachStep * modifierOfStepWidthHeight) * height, 1, Parameter));
                        }

                        if (restOfHeightDivIsNonZero)
                        {
                            stepList.Add(new LineObject(0, height, 1, Parameter));
                        }

                        if (height < 0)
                        {
                            stepList = ReverseStepList(stepList);
                        }

                        return;
                    }

                    stepList.Add(new LineObject(stepWidth * width, (yMinEachStep * height) * modifierOfStepWidthHeight, circulatedAdditionalStep, Parameter));

                    if (lastXRest == stepWidth)
                    {
                        stepList.Add(new LineObject(stepWidth * width, yMinEachStepWidth * height * modifierOfStepWidthHeight, circulatedAdditionalStepWithWidth, Parameter));
                    }
                    else
                    {
                        if (circulatedAdditionalStepWithWidth > 1)
                        {
                            stepList.Add(new LineObject(stepWidth * width, yMinEachStepWidth * height * modifierOfStepWidthHeight, (UInt16)(circulatedAdditionalStepWithWidth - 1), Parameter));
                        }

                        stepList.Add(new LineObject(lastXRest * width, yMinEachStepWidth * modifierOfStepWidthHeight * height, 1, Parameter));
                    }

                    if (restOfHeightDivIsNonZero)
                    {
                        stepList.Add(new LineObject(0, height, 1, Parameter));
                    }

                    if (height < 0)
                    {
                        stepList = ReverseStepList(stepList);
                    }

                    return;
                }

                (UInt16 amount, Int32 value)  steps = (circulatedAdditionalStepWithWidth > circulatedAdditionalStep) ? (circulatedAdditionalStepWithWidth, yMinEachStepWidth) : (circulatedAdditionalStep, yMinEachStep);
                (UInt16 amount, Int32 value)  steps2 = (circulatedAdditionalStepWithWidth > circulatedAdditionalStep) ? (circulatedAdditionalStep, yMinEachStep) : (circulatedAdditionalStepWithWidth, yMinEachStepWidth);

                // A straight line interleaves the frequent height with the rare one, in the same
                // patterns as the width case above. The last rare step carries the width
                // remainder.
                if ((steps.amount % steps2.amount) == 0)
                {
                    Int32 div = steps.amount / steps2.amount;

                    for (Int32 j = 0; j < steps2.amount; j++)
                    {
                        stepList.Add(new LineObject(stepWidth * width, (steps.value * height) * modifierOfStepWidthHeight, (UInt16)div, Parameter));
                        Int32 additionalStepWidth = ((j == (steps2.amount - 1)) ? lastXRest : stepWidth);
                        stepList.Add(new LineObject(additionalStepWidth * width, (steps2.value * height) * modifierOfStepWidthHeight, 1, Parameter));
                    }

                    if (restOfHeightDivIsNonZero)
                    {
                        stepList.Add(new LineObject(0, height, 1, Parameter));
                    }

                    if (height < 0)
                    {
                        stepList = ReverseStepList(stepList);
                    }

                    return;
                }

                if ((steps2.amount % (steps.amount - steps2.amount)) == 0)
                {
                    Int32 divHalf = steps2.amount / (steps.amount - steps2.amount);

                    for (Int32 j = 0; j < steps2.amount; j++)
                    {
                        UInt16 additinal = (UInt16)((j % divHalf == 0) ? 2 : 1);

                        stepList.Add(new LineObject(stepWidth * width, (steps.value * height) * modifierOfStepWidthHeight, additinal, Parameter));
                        Int32 additionalStepWithWidth = ((j == (steps2.amount - 1)) ? lastXRest : stepWidth);
                        stepList.Add(new LineObject(additionalStepWithWidth * width, (steps2.value * height) * modifierOfStepWidthHeight, 1, Parameter));
                    }

                    if (restOfHeightDivIsNonZero)
                    {
                        stepList.Add(new LineObject(0, height, 1, Parameter));
                    }

                    if (height < 0)
                    {
                        stepList = ReverseStepList(stepList);
                    }

                    return;
                }

                // General spread over count+1 runs. Here every interleaved step has full width,
                // and the width remainder goes to the final run.
                Double stepperStemsWidths = (Double)steps.amount / (Double)(steps2.amount + 1);
                UInt16 cumulatedOperations = 0;

                for (Int32 j = 1; j <= steps2.amount; j++)
                {
                    UInt16 rest = (UInt16)((Int32)Math.Round(stepperStemsWidths * j, MidpointRounding.AwayFromZero) - cumulatedOperations);
                    cumulatedOperations += rest;

                    stepList.Add(new LineObject(stepWidth * width, (steps.value * height) * modifierOfStepWidthHeight, rest, Parameter));
                    stepList.Add(new LineObject(stepWidth * width, (steps2.value * height) * modifierOfStepWidthHeight, 1, Parameter));
                }

                // The final run has full width when there is no remainder, or when graded input
                // need not reach X. Otherwise its last repetition becomes narrower.
                if ((lastXRest == stepWidth) || !((_inputType != ShapeInputType.Grading) || IsForcedToReachTargetX))
                {
                    stepList.Add(new LineObject(stepWidth * width, (steps.value * height) * modifierOfStepWidthHeight, (UInt16)(steps.amount - cumulatedOperations), Parameter));

                    if (restOfHeightDivIsNonZero)
                    {
                        stepList.Add(new LineObject(0, height, 1, Parameter));
                    }
                }
                else
                {
                    if ((steps.amount - cumulatedOperations) > 1)
                    {
                        stepList.Add(new LineObject(stepWidth * width, (steps.value * height) * modifierOfStepWidthHeight, (UInt16)(steps.amount - cumulatedOperations - 1), Parameter));
                    }

                    stepList.Add(new LineObject(lastXRest * width, (steps.value * height) * modifierOfStepWidthHeight, 1, Parameter));

                    if (restOfHeightDivIsNonZero)
                    {
                        stepList.Add(new LineObject(0, height, 1, Parameter));
                    }
                }

                // The same limit of 99 lines applies here, and the rebuild keeps the width
                // remainder on the last step.
                Boolean reduceLines = false;
                if (stepList.Count > 99)
                {
                    reduceLines = ExcessiveSubLines(stepList);
                }

                if (reduceLines)
                {
                    stepList = [];

                    Int32 shortLineCount = Math.Min(steps2.amount, (UInt16)10);
                    Double longLineRatio = (Double)steps.amount / (shortLineCount + 1);
                    Double shortLineRatio = (Double)steps2.amount / shortLineCount;

                    UInt16 cumulatedLongLineLength = 0;
                    UInt16 cumulatedShortLineLength = 0;

                    for (Int32 j = 1; j <= shortLineCount; j++)
                    {
                        UInt16 lastLength = (UInt16)((UInt16)Math.Round(j * longLineRatio, 0, MidpointRounding.AwayFromZero) - cumulatedLongLineLength);
                        stepList.Add(new LineObject(stepWidth * width, (steps.value * height) * modifierOfStepWidthHeight, lastLength, Parameter));
                        cumulatedLongLineLength += lastLength;

                        UInt16 lastShortLineLength = (UInt16)((UInt16)Math.Round(j * shortLineRatio, 0, MidpointRounding.AwayFromZero) - cumulatedShortLineLength);
                        stepList.Add(new LineObject(stepWidth * width, (steps2.value * height) * modifierOfStepWidthHeight, lastShortLineLength, Parameter));
                        cumulatedShortLineLength += lastShortLineLength;
                    }

                    if (lastXRest == stepWidth)
                    {
                        stepList.Add(new LineObject(stepWidth * width, (steps.value * height) * modifierOfStepWidthHeight, (UInt16)(steps.amount - cumulatedLongLineLength), Parameter));

                        if (restOfHeightDivIsNonZero)
                        {
                            stepList.Add(new LineObject(0, height, 1, Parameter));
                        }

                        if (height < 0)
                        {
                            stepList = ReverseStepList(stepList);
                        }

                        return;
                    }

                    if ((steps.amount - cumulatedLongLineLength) > 1)
                    {
                        stepList.Add(new LineObject(stepWidth * width, (steps.value * height) * modifierOfStepWidthHeight, (UInt16)(steps.amount - cumulatedLongLineLength - 1), Parameter));
                    }

                    stepList.Add(new LineObject(lastXRest * width, (steps.value * height) * modifierOfStepWidthHeight, 1, Parameter));

                    if (restOfHeightDivIsNonZero)
                    {
                        stepList.Add(new LineObject(0, height, 1, Parameter));
                    }

                    if (height < 0)
                    {
                        stepList = ReverseStepList(stepList);
                    }

                    return;
                }

                if (height < 0)
                {
                    stepList = ReverseStepList(stepList);
                }
            }
        }

        private void ClearHandKnittingValues()
        {
            // Resets every hand-knitting value, so SuppressFirstY returns false for this line
            // until they are set again.
            IsHandKnittingSuppressFirstY = false;
            HandKnittingX = 0;
            HandKnittingY = 0;
            HandKnittingRepeat = 0;
        }

        private void UpdateNonHandKnitting(Boolean suppressFirstY)
        {
            // The hand-knitting Y is in courses, so the step height is twice it. HandKnittingX is
            // truncated before it is multiplied. Example: X -2, Y 1.5, repeat 4 with suppression
            // give StitchX -8, StitchY 1.5*2*3 = 9, StepY 3 and no rests.
            IsHandKnittingSuppressFirstY = suppressFirstY;

            StitchX = (Int32)HandKnittingX * HandKnittingRepeat;
            StitchY = (Int32)(HandKnittingY * 2 * (IsHandKnittingSuppressFirstY ? (HandKnittingRepeat - 1) : HandKnittingRepeat));

            LineX = Math.Round(StitchX * (Parameter.StitchDensityTo / Parameter.StitchDensityX), 2, MidpointRounding.AwayFromZero);
            LineY = Math.Round(StitchY * (Parameter.StitchDensityTo / Parameter.StitchDensityY), 2, MidpointRounding.AwayFromZero);

            StepX = (Int32)HandKnittingX;
            StepY = (Int32)(HandKnittingY * 2);
            StepRepeat = HandKnittingRepeat;
            StepXRest = 0;
            StepYRest = 0;
        }

        private void UpdateNonHandKnitting(ILineObject previousLine, Boolean isPreviousLineStart)
        {
            // Same calculation as the overload above, but the flag comes from the previous line.
            IsHandKnittingSuppressFirstY = SuppressFirstY(previousLine, isPreviousLineStart);

            StitchX = (Int32)HandKnittingX * HandKnittingRepeat;
            StitchY = (Int32)(HandKnittingY * 2 * (IsHandKnittingSuppressFirstY ? (HandKnittingRepeat - 1) : HandKnittingRepeat));

            LineX = Math.Round(StitchX * (Parameter.StitchDensityTo / Parameter.StitchDensityX), 2, MidpointRounding.AwayFromZero);
            LineY = Math.Round(StitchY * (Parameter.StitchDensityTo / Parameter.StitchDensityY), 2, MidpointRounding.AwayFromZero);

            StepX = (Int32)HandKnittingX;
            StepY = (Int32)(HandKnittingY * 2);
            StepRepeat = HandKnittingRepeat;
            StepXRest = 0;
            StepYRest = 0;
        }

        #region GroupSteps

        private static IShapePart ExtractFirstGroup(List<ILineObject> stepList)
        {
            // Removes exactly the lines the found group covers: one for a single line, and parts
            // times repeat for a group.
            IShapePart result = FindFirstGroup(stepList);

            if (result is ILineObject)
            {
                stepList.RemoveAt(0);
            }
            if (result is IGroupedLineObjects groupedLineObject)
            {
                stepList.RemoveRange(0, groupedLineObject.ShapeParts.Count * groupedLineObject.RepeatFactor);
            }

            return result;
        }

        private static IShapePart FindFirstGroup(List<ILineObject> lineList)
        {
            // Looks for the shortest prefix of length n whose next n lines match it, and extends
            // the repeat while further blocks match. Example: A,B,A,B,A,B,C gives [A,B] with
            // repeat 3, and C stays. Blocks are compared with the == of GroupedLineObjects.
            Int32 @in = FindSameStep(lineList, 1);

            // The first line has no matching copy in the first half, so it stands alone.
            if (@in < 0)
            {
                return lineList[0];
            }

            do
            {
                // Candidate length @in: the block at 0 and the block at @in both have @in lines.
                // That fits because FindSameStep searches no further than half the list.
                GroupedLineObjects result = new(lineList.GetRange(0, @in), 2);
                GroupedLineObjects result2 = new(lineList.GetRange(@in, @in), 2);

                if (result == result2)
                {
                    Int32 lineCount = result.ShapeParts.Count;

                    @in += lineCount;

                    // Further blocks are only checked while a whole block still fits before the
                    // end of the list.
                    while ((@in + lineCount) <= lineList.Count)
                    {
                        result2 = new GroupedLineObjects(lineList.GetRange(@in, lineCount), result.RepeatFactor);

                        if (result != result2)
                        {
                            break;
                        }

                        @in += lineCount;
                        result.RepeatFactor += 1;
                    }

                    return result;
                }
            }
            while ((@in = FindSameStep(lineList, @in + 1)) > 0);

            return lineList[0];
        }

        private static Int32 FindSameStep(List<ILineObject> lineList, Int32 searchStartIndex)
        {
            // A match must equal the first line by the LineObject == and use the same stitch
            // density key, so Parameter must be set. Entries that are not LineObjects become null
            // under as, and two nulls compare equal.
            for (Int32 i = searchStartIndex; i <= (lineList.Count / 2); ++i)
            {
                if ((lineList[i] as LineObject == lineList[0] as LineObject) && (lineList[i].Parameter.StitchDensityKey.Key == lineList[0].Parameter.StitchDensityKey.Key))
                {
                    return i;
                }
            }

            return -1;
        }

        #endregion

        private void AddBindOffOrStartWidth(Int32 yDirection, LineObject bindOffOrStartLine, ref IList<ILineObject> stepList)
        {
            // A rising line knits the bind-off first and a falling line knits it last. A neighbour
            // with the same vector absorbs the bind-off by raising its repeat, and is then flagged
            // as well.
            if (yDirection > 0)
            {
                // Abkettung in die Kurve einsetzen. Zuerst wird kontrolliert, ob der erste Wert der Liste den gleichen Wert hat, wie die Stufe mit Höhe = 0
                if (stepList.Count > 0 && stepList[0].StepX == bindOffOrStartLine.StepX && stepList[0].StepY == bindOffOrStartLine.StepY)
                {
                    stepList[0].StepRepeat += bindOffOrStartLine.StepRepeat;
                    stepList[0].IsInsertedByBindOff = true;
                }
                else
                {
                    stepList.Insert(0, bindOffOrStartLine);
                }
            }
            else
            {
                if (stepList.Count > 0 && stepList[stepList.Count - 1].StepX == bindOffOrStartLine.StepX && stepList[stepList.Count - 1].StepY == bindOffOrStartLine.StepY)
                {
                    stepList[stepList.Count - 1].StepRepeat += bindOffOrStartLine.StepRepeat;
                    stepList[stepList.Count - 1].IsInsertedByBindOff = true;
                }
                else
                {
                    stepList.Add(bindOffOrStartLine);
                }
            }
        }

        private static void PredefinedStepsCalculator(
            Int32 dX,
            Int32 dY,
            ref IList<ILineObject> stepList,
            IList<Position<Int32>> basePoints)
        {
            // Refits the current steps to reach (dX, dY), bending through base points given in
            // percent. Steps flagged for bind-off or fixed repeat pass their repeat on; all others
            // pass 0. Results are written back by index, and an empty list is left unchanged.
            IntVector2d goalPoint = new IntVector2d(dX, dY);

            RepeatedIntVector2d[] resultVectors = stepList.Count > 0 ? new RepeatedIntVector2d[stepList.Count] : null;

            if (resultVectors != null)
            {
                for (Int32 j = 0; j < resultVectors.Length; j++)
                {
                    resultVectors[j] = new RepeatedIntVector2d(new IntVector2d(stepList[j].StepX, stepList[j].StepY), (stepList[j].IsInsertedByBindOff || stepList[j].IsRepeatFactorFixed) ? stepList[j].StepRepeat : 0);
                }
            }

            FloatVector2d[] bendPoints = null;
            if (basePoints != null)
            {
                Int32 bendPointCount = basePoints.Count;
                if (bendPointCount > 0)
                {
                    bendPoints = new FloatVector2d[bendPointCount];

                    for (Int32 i = 0; i < bendPoints.Length; i++)
                    {
                        // Ausdrücke mit Fließkommazahlen erzewungen (1f - ...), um Probleme bzgl. Casten von Translationen aus NRC vorzubeugen
                        Single x = dX > 0 ? (1f - (basePoints[i].X / 100f)) : (basePoints[i].X / 100f);
                        // Percent base points become fractions from 0 to 1, mirrored by the signs:
                        // X uses 1-p when dX is positive, and Y uses 1-p when dY is negative.
                        // Example: (25,75) with both positive gives (0.75, 0.75).
                        Single y = dY > 0 ? (basePoints[i].Y / 100f) : (1f - (basePoints[i].Y / 100f));
                        bendPoints[i] = new FloatVector2d(x, y);
                    }
                }
            }

            // als Bezugspunkt wird (0,0), das Ziel wird relativ angegeben --> muss nicht angepasst werden
            if (resultVectors != null)
            {
                PolylineApproximationManager apprManager = new PolylineApproximationManager(resultVectors, goalPoint, bendPoints);

                RepeatedIntVector2d[] result;
                apprManager.CalculateApproximation(out result);

                for (Int32 i = 0; i < result.Length; i++)
                {
                    // Each step takes the fitted vector and repeat, and its stitch totals are
                    // updated. Rests and centimetres keep their old values.
                    stepList[i].StepRepeat = (UInt16)result[i].RepeatCount;
                    stepList[i].StepX = result[i].Vector.X;
                    stepList[i].StepY = result[i].Vector.Y;
                    stepList[i].StitchX = stepList[i].StepX * stepList[i].StepRepeat;
                    stepList[i].StitchY = stepList[i].StepY * stepList[i].StepRepeat;
                }
            }
        }

        private IList<ILineObject> ReverseStepList(IList<ILineObject> stepList)
        {
            // Returns a new list with the same objects in reverse order, so callers reassign their
            // list instead of changing it in place.
            IList<ILineObject> resultList = [];

            foreach (ILineObject line in stepList.Reverse())
            {
                resultList.Add(line);
            }

            return resultList;
        }

        private Boolean ExcessiveSubLines(IList<ILineObject> stepList)
        {
            Int32 countSubLines = 0;
            // Counts lines after grouping repeats: a group counts its parts once, whatever its
            // repeat. Grouping empties the list it gets, so it works on a copy.
            IList<IShapePart> shapeList = GroupSteps(stepList.ToList());

            foreach (IShapePart shape in shapeList)
            {
                if (shape is LineObject)
                {
                    countSubLines++;
                }
                else if (shape is GroupedLineObjects groupedLines)
                {
                    countSubLines += groupedLines.ShapeParts.Count;
                }

                if (countSubLines > 99)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region KurvenvorschlagBA

        /// <summary>
        /// Picks the step width family in DetermineStepping: widths of 1, or doubled widths of 2.
        /// </summary>
        private enum CurveProposalVariant : byte
        {
            VariantFromNarrwowingWidth1 = 1,
            VariantFromNarrwowingWidth2 = 2
        }

        public IList<KeyValuePair<IList<ILineObject>, IList<Position<Int32>>>> CalculateCurveProposals(Int32 dX, Int32 dY, Int32 startWidthOrBindOff)
        {
            // Builds candidate curves for every base point set and variant, fits them to the
            // target, drops duplicates and poorer fits, and sorts the rest by the slope of the
            // first curve step. An odd dY moves up by one: 7 becomes 8 and -7 becomes -6.
            if ((dY % 2) != 0)
            {
                dY += 1;
            }

            List<KeyValuePair<IList<ILineObject>, IList<Position<Int32>>>> result = [];

            Int32 proposalCount = 0, proposalCountWithRes = 0, proposalCountEnd = 0;

            // Falls bereits die Breite oder Höhe gleich 0 ist, soll auf die Kurve erstellt werden.
            if (dX == 0 || dY == 0)
            {
                return result;
            }

            // The bind-off width comes off the magnitude of X: dX -20 with 3 gives -17. When there
            // is a bind-off step, the first curve step is at index 1.
            Int32 dXCalc = dX < 0 ? dX + startWidthOrBindOff : dX - startWidthOrBindOff;
            Int32 firstCurveIndex = (startWidthOrBindOff != 0) ? 1 : 0;
            // Fifteen sets: four computed curves and eleven fixed point lists.
            List<List<Position<Int32>>> basePointsLists = GetBasePoints();

            // für alle Basis-Punkte Kurven erstellen,
            foreach (List<Position<Int32>> basePointsList in basePointsLists)
            {
                // für alle Varianten die Kurve erstellen.
                foreach (CurveProposalVariant variant in Enum.GetValues(typeof(CurveProposalVariant)))
                {
                    // Ergebnis Stepping, jedes Mal neu erstellt
                    IList<ILineObject> steppingList = new List<ILineObject>();

                    // Variable, in der die letzte Position gespeichert wird; Erster und letzter Punkt fest vorgegeben
                    Position<Int32> lastPosition = new Position<Int32>(0, 0);

                    // Stepping-Berechnung, für jeden Basispunkt wird das Stepping für das letzte Teilstück und der jetzige Teil erstellt.
                    foreach (Position<Int32> newPosition in basePointsList)
                    {
                        // Each segment between consecutive base points adds two candidate step
                        // vectors, or one for a segment with no width or no height.
                        List<Tuple<Int32, Int32>> lastList = DetermineStepping(dY, dXCalc, lastPosition, newPosition, variant);
                        foreach (Tuple<Int32, Int32> pair in lastList)
                        {
                            // Tuple in das Format der VISION.LineObjects konvertieren.
                            ILineObject lo = new LineObject();
                            // Candidate steps have repeat 0, so the fit decides every repeat.
                            lo.StepY = pair.Item1;
                            lo.StepX = pair.Item2;
                            steppingList.Add(lo);
                        }

                        // letzte vergangene Position mit aktueller, für den nächsten Schritt, vergleichen
                        lastPosition.X = newPosition.X;
                        // The current point becomes the start of the next segment; the curve runs
                        // from (0,0) to (100,100).
                        lastPosition.Y = newPosition.Y;
                    }

                    List<Tuple<Int32, Int32>> newList = DetermineStepping(dY, dXCalc, lastPosition, new Position<Int32>(100, 100), variant);
                    foreach (Tuple<Int32, Int32> pair in newList)
                    {
                        LineObject lo = new LineObject();
                        lo.StepY = pair.Item1;
                        lo.StepX = pair.Item2;
                        steppingList.Add(lo);
                    }

                    // Orders the candidates by slope and leaves each slope in its LineX. The final
                    // sort reads it from there.
                    steppingList = SortSteppingList(steppingList, basePointsList);

                    // Drops a step that repeats its neighbour or has no vector. The entry at index
                    // 0 is never removed by this loop.
                    for (Int32 j = 0; j < steppingList.Count - 1; ++j)
                    {
                        if (((steppingList[j].StepY == steppingList[j + 1].StepY) && (steppingList[j].StepX == steppingList[j + 1].StepX)) ||
                            ((steppingList[j + 1].StepY == 0) && (steppingList[j + 1].StepX == 0)))
                        {
                            steppingList.RemoveAt(j + 1);
                            j--;
                        }
                    }

                    PredefinedStepsCalculator(dXCalc, dY, ref steppingList, basePointsList);  // Stepping wird hier berechnet

                    // Steps the fit gave no repeat are removed.
                    for (Int32 k = 0; k < steppingList.Count; k++)
                    {
                        if (steppingList[k].StepRepeat == 0)
                        {
                            steppingList.RemoveAt(k);
                            k--;
                        }
                    }

                    Int32 checkX = 0, checkY = 0;
                    Boolean exceedsMaxBendDistance = false;

                    for (Int32 k = 0; k < steppingList.Count; k++)
                    {
                        checkY += steppingList[k].StepY * steppingList[k].StepRepeat;
                        checkX += steppingList[k].StepX * steppingList[k].StepRepeat;
                    }

                    if ((checkX != dXCalc) || (checkY != dY))
                    {
                        // Falls nach der Berechnung die X- und Y-Koordinaten nicht mit den erwünschten übereinstimmen, dann bedeutet es,
                        // dass die 100er Basis-Punkte noch nicht erreicht wurden und noch maximaler Abstand eingehalten werden muss.
                        LineObject additionalMaxBendDeltaLine = new LineObject();

                        // A gap to the target is filled by one extra step. On each axis only a gap
                        // in the direction of travel counts; overshoot is left alone.
                        if (((dY > 0) && ((dY - checkY) > 0)) || ((dY < 0) && ((dY - checkY) < 0)))
                        {
                            additionalMaxBendDeltaLine.StepY = dY - checkY;
                        }

                        if (((dXCalc > 0) && ((dXCalc - checkX) > 0)) || ((dXCalc < 0) && ((dXCalc - checkX) < 0)))
                        {
                            additionalMaxBendDeltaLine.StepX = dXCalc - checkX;
                        }

                        if ((additionalMaxBendDeltaLine.StepY != 0) || (additionalMaxBendDeltaLine.StepX != 0))
                        {
                            additionalMaxBendDeltaLine.StepRepeat = 1;

                            steppingList.Add(additionalMaxBendDeltaLine);

                            // Marks the first entry when a compensation step was added; the
                            // filters below read this mark.
                            steppingList[0].IsEndRowCompensationRow = true;
                        }

                        // Berechnete Koordinaten in die 1. Zeile der Kurve schreiben.
                        steppingList[0].StepXRest = dXCalc - checkX;
                        // The signed gap is kept in the first entry's rests, including axes that
                        // were not compensated.
                        steppingList[0].StepYRest = dY - checkY;
                    }
                    else
                    {
                        // Falls die X- und Y-Koordinaten übereinstimmen, dann bedeutet es, dass die erste Linie einem der Punkte (= erreichen der 100% im BasePointList) entspricht und der max. Abstand vorgegeben ist.
                        exceedsMaxBendDistance = true;
                    }

                    // Added after the fit, so the bind-off keeps its width and its fixed repeat of
                    // 1.
                    if (startWidthOrBindOff != 0)
                    {
                        // Falls eine Abkettung bzw. ein Starteinzug vorgegeben ist, dann wird eine neue Linie hinzugefürgt, bei der nur die Breite gezählt ist und der StepRepeat-Wert fest ist.
                        LineObject tempLine = new LineObject();
                        tempLine.StepY = 0;
                        tempLine.StepX = dX < 0 ? -startWidthOrBindOff : startWidthOrBindOff;
                        tempLine.StepRepeat = 1;
                        tempLine.IsRepeatFactorFixed = true;

                        steppingList.Insert(0, tempLine);
                    }

                    Boolean isAlreadyInList = false;

                    // wenn eine Kurve mit gleichen Stepping bereits existiert, dann wird diese Kurve nicht verwendet
                    foreach (KeyValuePair<IList<ILineObject>, IList<Position<Int32>>> prev in result)
                    {
                        // A proposal whose steps and repeats match an earlier one exactly is
                        // dropped.
                        if (prev.Key.Count == steppingList.Count)
                        {
                            isAlreadyInList = true;
                            for (Int32 i = 0; i < prev.Key.Count; i++)
                            {
                                if ((prev.Key[i].StepX != steppingList[i].StepX) ||
                                    (prev.Key[i].StepY != steppingList[i].StepY) ||
                                     prev.Key[i].StepRepeat != steppingList[i].StepRepeat)
                                {
                                    isAlreadyInList = false;
                                    break;
                                }
                            }

                            if (isAlreadyInList)
                            {
                                break;
                            }
                        }
                    }

                    if (!isAlreadyInList)
                    {
                        proposalCount++;

                        if (exceedsMaxBendDistance)
                        {
                            proposalCountWithRes++;
                        }

                        if (steppingList[firstCurveIndex].IsEndRowCompensationRow)
                        {
                            proposalCountEnd++;
                        }

                        // Um die fertige Kurve zu bekommen müssen noch die Stepping in die zwei Handstrick-Werte umgewandelt werden.
                        foreach (ILineObject line in steppingList)
                        {
                            // The hand-knitting Y is half the step height, in courses.
                            line.HandKnittingX = line.StepX;
                            line.HandKnittingY = line.StepY / 2.0;
                            line.HandKnittingRepeat = line.StepRepeat;
                        }

                        // The list is copied, but the LineObjects in it are shared.
                        KeyValuePair<IList<ILineObject>, IList<Position<Int32>>> kurve = new KeyValuePair<IList<ILineObject>, IList<Position<Int32>>>(steppingList.ToList(), basePointsList);
                        result.Add(kurve);
                    }
                }
            }

            if (proposalCountWithRes > 0)
            {
                for (Int32 j = 0; j < proposalCount; j++)
                {
                    // When any proposal hit the target exactly, only those with no positive gap
                    // and no compensation step stay. Otherwise, when any had a compensation step,
                    // only those with no positive gap stay.
                    if ((result[j].Key[firstCurveIndex].StepXRest <= 0) && (result[j].Key[firstCurveIndex].StepYRest <= 0) && !result[j].Key[firstCurveIndex].IsEndRowCompensationRow)
                    {
                        continue;
                    }

                    result.RemoveAt(j);
                    j--;
                    proposalCount--;
                }
            }
            else if (proposalCountEnd > 0)
            {
                for (Int32 j = 0; j < proposalCount; j++)
                {
                    // max. Abstand eingehalten
                    if ((result[j].Key[firstCurveIndex].StepXRest <= 0) && (result[j].Key[firstCurveIndex].StepYRest <= 0))
                    {
                        continue;
                    }

                    result.RemoveAt(j);
                    j--;
                    proposalCount--;
                }
            }

            for (Int32 j = 0; j < proposalCount; j++)
            {
                Boolean removeCode = false;
                // Proposals with a flat or vertical step strictly inside the curve are dropped.
                // The loop stops once two or fewer remain.
                if (result[j].Key.Count > 2)
                {
                    for (Int32 i = 1; i < result[j].Key.Count - 1; i++)
                    {
                        if ((result[j].Key[i].StepX == 0) || (result[j].Key[i].StepY == 0))
                        {
                            removeCode = true;
                            break;
                        }
                    }
                }

                if (removeCode)
                {
                    result.RemoveAt(j);
                    j--;
                    proposalCount--;
                }

                if (proposalCount <= 2)
                {
                    break;
                }
            }

            if (startWidthOrBindOff == 0)
            {
                // Sorted by the slope kept in LineX of the first curve step.
                result = result.OrderBy(l => l.Key[0].LineX).ToList();
            }
            else
            {
                result = result.OrderBy(l => l.Key[1].LineX).ToList();
            }

            return result;
        }

        // sortiert die Liste. Falls erster Basispunkt über der Winkelhalbierenden liegt, dann wird die Liste absteigend sortiert, ansonsten aufsteigend.
        private static IList<ILineObject> SortSteppingList(IList<ILineObject> steppingList, List<Position<Int32>> basePointsList)
        {
            // Slope |StepY/StepX| is stored in LineX; a vertical step gets 1000000 and a flat one
            // 0. When the first base point lies above the diagonal (Y > X) the list is sorted
            // steepest first, otherwise flattest first. The list passed in is cleared and a new
            // one is returned.
            foreach (ILineObject line in steppingList)
            {
                if (line.StepX != 0 && line.StepY != 0)
                {
                    line.LineX = Math.Abs((Double)line.StepY / (Double)line.StepX);
                }
                else if (line.StepX == 0)
                {
                    line.LineX = 1000000;
                }
                else
                {
                    line.LineX = 0;
                }
            }

            if (basePointsList[0].Y > basePointsList[0].X)
            {
                List<ILineObject> newList = steppingList.OrderByDescending(l => l.LineX).ToList();
                steppingList.Clear();
                steppingList = newList;
            }
            else
            {
                List<ILineObject> newList = steppingList.OrderBy(l => l.LineX).ToList();
                steppingList.Clear();
                steppingList = newList;
            }

            return steppingList;
        }

        // Berechnet das Stepping für zwei Punkte
        private static List<Tuple<Int32, Int32>> DetermineStepping(Int32 totalHeight, Int32 totalWidth, Position<Int32> lastPosition, Position<Int32> newPosition, CurveProposalVariant variant)
        {
            // Returns (height, width) pairs whose slopes frame the slope of one segment between
            // two percent positions. Example: height 40 and width -20 from (0,0) to (25,75) give
            // 30 over -5, a ratio of 6. Variant 1 then gives (6,-1) and (8,-1), and variant 2
            // gives (12,-2) and (16,-2).
            List<Tuple<Int32, Int32>> steppingList = new List<Tuple<Int32, Int32>>();

            // Falls einer der Parameter 0 ist, dann braucht der nur eine Stitch oder Line-Kurve berechnet werden.
            if (totalHeight == 0 || totalWidth == 0)
            {
                steppingList.Add(new Tuple<Int32, Int32>(totalHeight, totalWidth));
                return steppingList;
            }

            // die tatsächliche Höhe und Breite wird bestimmt.
            Int32 localHeight = 0, localWidth = 0;
            // The segment size is the percentage of the total, truncated by integer division.
            if ((newPosition.Y - lastPosition.Y) != 0)
            {
                localHeight = (totalHeight * (newPosition.Y - lastPosition.Y)) / 100;
            }

            if ((newPosition.X - lastPosition.X) != 0)
            {
                localWidth = (totalWidth * (newPosition.X - lastPosition.X)) / 100;
            }

            // Falls einer der Teil-Braite oder Höhe 0 ist, dann wird die Kurve mit nur einer Stepping erstellt
            if (localHeight == 0 || localWidth == 0)
            {
                // A segment with no height or no width becomes one vector, which may be (0,0).
                steppingList.Add(new Tuple<Int32, Int32>(localHeight, localWidth));
                return steppingList;
            }

            // Vorzeichen der Breite und Höhe wird ermittelt; Aufstieg nach rechts oder links
            Int32 widthDirecton = totalWidth > 0 ? 1 : -1;
            Int32 heightDirection = totalHeight > 0 ? 1 : -1;

            // Prozentual-Verhältnis berechnen
            Double ratioHeightToWidth = Math.Abs((Double)localHeight / (Double)localWidth);

            // Steep segments: steckR ends up even, so both heights are even. An even ratio r gives
            // r and r+2, and an odd one r-1 and r+1.
            if (ratioHeightToWidth >= 1)
            {
                Int32 steckR = (Int32)ratioHeightToWidth;
                steckR = (steckR % 2) == 0 ? steckR + 2 : steckR + 1;

                if (ratioHeightToWidth <= 2)
                {
                    // Variante Breite1
                    if (variant == CurveProposalVariant.VariantFromNarrwowingWidth1)
                    {
                        // For a ratio up to 2, the pair is fixed at slopes 1 and 2 (width 1) or 2
                        // and 4 (width 2).
                        steppingList.Add(new Tuple<Int32, Int32>(heightDirection, widthDirecton));
                        steppingList.Add(new Tuple<Int32, Int32>(2 * heightDirection, widthDirecton));
                    }
                    // Variante Breite2
                    else if (variant == CurveProposalVariant.VariantFromNarrwowingWidth2)
                    {
                        steppingList.Add(new Tuple<Int32, Int32>(2 * heightDirection, 2 * widthDirecton));
                        steppingList.Add(new Tuple<Int32, Int32>(4 * heightDirection, 2 * widthDirecton));
                    }
                }
                else // Steigung höher als 2
                {
                    // Variante Breite1
                    if (variant == CurveProposalVariant.VariantFromNarrwowingWidth1)
                    {
                        steppingList.Add(new Tuple<Int32, Int32>((steckR - 2) * heightDirection, widthDirecton));
                        steppingList.Add(new Tuple<Int32, Int32>(steckR * heightDirection, widthDirecton));
                    }
                    // Variante Breite2
                    else if (variant == CurveProposalVariant.VariantFromNarrwowingWidth2)
                    {
                        steppingList.Add(new Tuple<Int32, Int32>(2 * (steckR - 2) * heightDirection, 2 * widthDirecton));
                        steppingList.Add(new Tuple<Int32, Int32>(2 * steckR * heightDirection, 2 * widthDirecton));
                    }
                }
            }
            else // Steigung flacher als 1
            {
                Double ratioWidthToHeight = Math.Abs((Double)localWidth / (Double)localHeight);

                // Variante Steigung1
                if (ratioHeightToWidth > 0.5)
                {
                    // Flat segments use one-row steps whose widths frame the slope. Above 0.5 the
                    // widths are 1 and 2.
                    steppingList.Add(new Tuple<Int32, Int32>(heightDirection, widthDirecton));
                    steppingList.Add(new Tuple<Int32, Int32>(heightDirection, 2 * widthDirecton));
                }
                // Variante Steigung3
                else if (ratioHeightToWidth < 0.5 && ratioHeightToWidth > 0.33333333333333331)
                {
                    // Between one third and one half the widths are 2 and 3.
                    steppingList.Add(new Tuple<Int32, Int32>(heightDirection, 2 * widthDirecton));
                    steppingList.Add(new Tuple<Int32, Int32>(heightDirection, 3 * widthDirecton));
                }
                // Variante Steigung2
                else
                {
                    // Flatter segments use width 3 and the truncated inverse ratio. Example: ratio
                    // 0.2 gives widths 3 and 5.
                    steppingList.Add(new Tuple<Int32, Int32>(heightDirection, 3 * widthDirecton));
                    steppingList.Add(new Tuple<Int32, Int32>(heightDirection, (Int32)ratioWidthToHeight * widthDirecton));
                }
            }

            return steppingList;
        }

        // Erstellt die 4 logische Listen für die Koordinaten der Real-Basespoints.
        private static List<List<Position<Int32>>> GetBasePoints()
        {
            // Every set lists points in percent between the fixed ends (0,0) and (100,100); each
            // point is clamped to 0..100.
            List<List<Position<Int32>>> basePointsLists = new List<List<Position<Int32>>>();

            // linear-quadratisch
            List<Position<Int32>> newPointList = new List<Position<Int32>>();
            // Quadratic set: y = x squared over 100 at x = 20,40,60,80, giving 4,16,36,64.
            for (Int32 i = 20; i <= 80; i += 20)
            {
                Double a = i * i;
                a /= 10000.0;
                a *= 100;
                newPointList.Add(CheckAndSetBasePoints(i, (Int32)a));
            }

            basePointsLists.Add(newPointList);

            // linear-Wurzel
            List<Position<Int32>> pointList = new List<Position<Int32>>();
            // Root set: y = 10 times the square root of x, truncated, giving 44,63,77,89.
            for (Int32 i = 20; i <= 80; i += 20)
            {
                Double a = Math.Sqrt(i);
                a /= Math.Sqrt(100);
                a *= 100;
                pointList.Add(CheckAndSetBasePoints(i, (Int32)a));
            }

            basePointsLists.Add(pointList);

            // SQR_VC
            List<Position<Int32>> pointList3 = new List<Position<Int32>>();

            // Rotating (-100,0) by 2 to 92 degrees in steps of 10 gives points on a quarter circle
            // around (100,0). At 2 degrees this is (1,3). At 92 degrees X works out to 103 and is
            // clamped to 100.
            Position<Double> sp = new Position<Double>(-100, 0);
            for (Int32 i = 2; i <= 99; i += 10)
            {
                Position<Double> result = new Position<Double>();
                Double a = (Math.PI * i) / 180;
                result.X = sp.X * Math.Cos(a) - (sp.Y * Math.Sin(a));
                result.Y = sp.Y * Math.Cos(a) + (sp.X * Math.Sin(a));
                pointList3.Add(CheckAndSetBasePoints((Int32)result.X + 100, (Int32)Math.Abs(result.Y)));
            }

            basePointsLists.Add(pointList3);

            // SQR_HT
            List<Position<Int32>> pointList4 = new List<Position<Int32>>();

            // Rotating (0,-100) gives the matching quarter circle around (0,100). At 2 degrees
            // this is (3,1).
            Position<Double> sp2 = new Position<Double>(0, -100);
            for (Int32 i = 2; i <= 99; i += 10)
            {
                Position<Double> result = new Position<Double>();
                Double a = (Math.PI * i) / 180;
                result.X = sp2.X * Math.Cos(a) - (sp2.Y * Math.Sin(a));
                result.Y = sp2.Y * Math.Cos(a) + (sp2.X * Math.Sin(a));
                pointList4.Add(CheckAndSetBasePoints((Int32)result.X, 100 - (Int32)Math.Abs(result.Y)));
            }

            basePointsLists.Add(pointList4);

            // manuelle Eingabe
            List<Position<Int32>> pointList5 = [new(10, 40), new(33, 70), new(66, 90), new(86, 97)];
            // Fixed point sets; each is used as it stands.
            basePointsLists.Add(pointList5);

            List<Position<Int32>> pointList6 = [new(18, 26), new(50, 75)];
            basePointsLists.Add(pointList6);

            List<Position<Int32>> pointList7 = [new(25, 50), new(50, 75)];
            basePointsLists.Add(pointList7);

            List<Position<Int32>> pointList8 = [new(25, 75)];
            basePointsLists.Add(pointList8);

            List<Position<Int32>> pointList9 = [new(33, 33), new(66, 66)];
            basePointsLists.Add(pointList9);

            List<Position<Int32>> pointList10 = [new(25, 25), new(50, 50)];
            basePointsLists.Add(pointList10);

            List<Position<Int32>> pointList11 = [new(50, 50), new(75, 75)];
            basePointsLists.Add(pointList11);

            List<Position<Int32>> pointList12 = [new(50, 25), new(75, 50)];
            basePointsLists.Add(pointList12);

            List<Position<Int32>> pointList13 = [new(50, 25), new(82, 75)];
            basePointsLists.Add(pointList13);

            List<Position<Int32>> pointList14 = [new(75, 25)];
            basePointsLists.Add(pointList14);

            List<Position<Int32>> pointList15 = [new(25, 33), new(75, 66)];
            basePointsLists.Add(pointList15);

            return basePointsLists;
        }

        /// <summary>
        /// Clamps both coordinates to 0..100, so computed points stay inside the percent square.
        /// </summary>
        private static Position<Int32> CheckAndSetBasePoints(Int32 x, Int32 y)
        {
            if (x < 0)
            {
                x = 0;
            }

            if (x > 100)
            {
                x = 100;
            }

            if (y < 0)
            {
                y = 0;
            }

            if (y > 100)
            {
                y = 100;
            }

            return new Position<Int32>(x, y);
        }

        public struct Result
        {
            public Int32 LineCount;
            public Line Line1;
            public Line Line2;
            public Line Line3;
        }

        public struct Line
        {
            public Int32 XStart;
            public Int32 YStart;
            public Int32 Dx;
            public Int32 Dy;
            public Int32 RepeatCount;
        }
        #endregion
    }
}
