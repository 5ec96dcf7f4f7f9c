/*
 * Prepares a shape's lines for grading: it copies stepping from a main line to a sub line, adds
 * hand-knitting lines for widening after a start, reverses density ranges, and inserts
 * stitch-density transition lines. It also detects start lines, reorders an element's line keys so
 * its lowest main line comes last, and computes an element's anchor in cm and stitches. Most
 * methods read and change TableShapeLineClone, the cloned shape line table, together with the
 * ShapeLineKeys order of an element's ShapeElementData. AddTransitionLine and CalcAnchorPosition
 * pass running positions back to the caller through ref parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Extensions.UI;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.ShapeElementAnchor;
using Phx.Components.Business;
using Phx.Components.Business.Base;
using Phx.Components.Business.Extensions;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Dalranix.Cps.Shaping;
using Dalranix.Cps.Version;
using Dalranix.Cps.Common.Framework;
using System.Windows;

namespace Phx.Components.Business
{
    internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, ISingleShapeBusinessForGrading
    {
        #region Private Methods

        #region Phase 1 - Preparation Shape Element

        /// <summary>
        /// Copies each listed size, stepping, factor, hand-knitting, density and function-type
        /// property from the main line onto the sub line. Key, grading point and target position
        /// are not copied. AddTransitionLine uses this so a newly created sub line carries the main
        /// line's stepping.
        /// </summary>
        private void MoveSteppingFromMainLineToSubline(ITableItemRefShapeLine mainLineItem, ITableItemRefShapeLine subItem)
        {
            subItem.LineSizeXInStitches = mainLineItem.LineSizeXInStitches;
            subItem.LineSteppingXInStitches = mainLineItem.LineSteppingXInStitches;
            subItem.GroupFactor = mainLineItem.GroupFactor;
            subItem.SteppingFactor = mainLineItem.SteppingFactor;
            subItem.LineLocationForMainLine = mainLineItem.LineLocationForMainLine;
            subItem.IsStitchDensityTransitionForSubLine = mainLineItem.IsStitchDensityTransitionForSubLine;
            subItem.LineSteppingYInStitches = mainLineItem.LineSteppingYInStitches;
            subItem.LineSteppingRemainingXInStitches = mainLineItem.LineSteppingRemainingXInStitches;
            subItem.LineSteppingRemainingYInStitches = mainLineItem.LineSteppingRemainingYInStitches;
            subItem.LineSizeYInStitches = mainLineItem.LineSizeYInStitches;
            subItem.LineSizeXInCm = mainLineItem.LineSizeXInCm;
            subItem.LineSizeYInCm = mainLineItem.LineSizeYInCm;
            subItem.LineHandKnittingXInStitches = mainLineItem.LineHandKnittingXInStitches;
            subItem.LineHandKnittingYInCourses = mainLineItem.LineHandKnittingYInCourses;
            subItem.SteppingFactorHandKnitting = mainLineItem.SteppingFactorHandKnitting;
            subItem.IsHandKnittingSuppressFirstYForSubLine = mainLineItem.IsHandKnittingSuppressFirstYForSubLine;
            subItem.GroupFactorId = mainLineItem.GroupFactorId;
            subItem.StitchDensityKey = mainLineItem.StitchDensityKey;
            subItem.ShapeLineFunctionType = mainLineItem.ShapeLineFunctionType;
        }

        /// <summary>
        /// Only acts on a main line whose previous line is flagged IsStartForMainLine. It picks the
        /// line that holds the stepping, makes sure that line is a sub line, inserts a
        /// hand-knitting line after the main line's last sub item and flags the stepping line.
        /// </summary>
        private void ProcessWideningAfterStartInHandKnittingMethod(ITableItemShapeLineViewModel mainShapeline)
        {
            var shapeElementData = mainShapeline.ShapeElementDataViewModel.ShapeElementData;

            var prevLineKey = BasicShapeLineFcts.GetPreviousLineCom(TableShapeLineClone, shapeElementData, mainShapeline.Key, true);
            // Returns when no previous line exists (empty key) or when the previous line is not a
            // start for a main line, so only a widening that directly follows a start is handled.
            if (prevLineKey.Key == Key16.Empty.Key || TableShapeLineClone[prevLineKey].IsStartForMainLine == false)
                return;

            ITableItemRefShapeLine shapeLineToModify;
            // With existing sub lines, the stepping sits on the line that follows the main line in
            // key order, so that line is modified; otherwise the main line's own data item is
            // modified.
            if (mainShapeline.SubTableItemShapeLineCollection.Any())
            {
                var nextLineKey = BasicShapeLineFcts.GetNextLineCom(TableShapeLineClone, shapeElementData, mainShapeline.Key /* isAttachToMain: false - other version */);
                shapeLineToModify = TableShapeLineClone[nextLineKey];
            }
            else
                shapeLineToModify = mainShapeline.DataItem;
            if (shapeLineToModify == null)
                throw new Exception($"shapeLineToModify is null");

            // Nothing is done unless stepping is positive in both X and Y; for example,
            // LineSteppingXInStitches of 0 returns here.
            if (shapeLineToModify.LineSteppingXInStitches <= 0 || shapeLineToModify.LineSteppingYInStitches <= 0)
                return;

            // A main line without sub lines first has its stepping converted into a new sub line
            // inserted after it, and that sub line becomes the one to modify.
            if (!mainShapeline.SubTableItemShapeLineCollection.Any())
            {
                var subKey = BasicShapeLineFcts.ConvertMainLineSteppingToSubLine(shapeElementData, TableShapeLineClone, mainShapeline.Key, insertAfter: true /* toWidening: true - other version */, insertPosKey: mainShapeline.Key);
                shapeLineToModify = TableShapeLineClone[subKey];
            }

            // startKey is the last sub item in key order with this main line's MainIndex, so the
            // hand-knitting line goes after all of its sub lines. LINQ's Last throws
            // InvalidOperationException when no such item exists.
            var startKey = shapeElementData.ShapeLineKeys.Last(sl => TableShapeLineClone[sl].IsSubItem && TableShapeLineClone[sl].MainIndex == mainShapeline.MainIndex);
            BasicShapeLineFcts.CreateHandKnittingShapeLineForOmittedHeightGks(shapeElementData, TableShapeLineClone, shapeLineToModify.Key, insertAfter: true /* toWidening: true - other version */, insertPosKey: startKey);

            // Set after the hand-knitting line is created, so that line is built from the
            // unflagged values.
            shapeLineToModify.IsHandKnittingSuppressFirstYForSubLine = true;
        }

        /// <summary>
        /// Returns a new list in reverse order with each range's start and end Y swapped, keeping
        /// density, ZIndex and placement; the input list is not changed. For example, ranges 0→2
        /// and 2→5 become 5→2 and 2→0.
        /// </summary>
        private List<GradingCalculationKnittingRanges> ReverseAreaListForNegativeVectors(List<GradingCalculationKnittingRanges> subLinesAreaList)
        {
            List<GradingCalculationKnittingRanges> ret = new List<GradingCalculationKnittingRanges>();
            //invert values for decreasing sub ranges
            foreach (var range in subLinesAreaList)
            {
                ret.Insert(0, new GradingCalculationKnittingRanges(
                            range.EndYInCm, range.StartYInCm, range.StitchDensity,
                            range.ZIndex, range.KnittingRangePlacementDataViewModel));
            }
            return ret;
        }

        #endregion
      
        /// <summary>
        /// Creates a transition sub line that spans difference stitches with group and stepping
        /// factor 1, inserts it into the element's key order next to mainOrSubline and advances the
        /// running X position. postPositionX and previousLineWithStepping carry state between
        /// successive calls; afterwards previousLineWithStepping is mainOrSubline.
        /// </summary>
        private void AddTransitionLine(ref double postPositionX, ref ITableItemShapeLineViewModel previousLineWithStepping,
            ITableItemShapeLineViewModel mainOrSubline, int difference, ITableItemShapeLineViewModel mainShapeLine, double previousStitchDensitiyNeedles,
            double actualStitchDensitiyNeedles, bool transitionAfterLastSubline)
        {
            var transKey = this.TableShapeLineClone.GetFreeSubKey(mainOrSubline.Key);
            var transLine = this.TableShapeLineClone.CreateItem();
            transLine.Key = transKey;
            transLine.LineSizeXInStitches = difference;
            transLine.LineSteppingXInStitches = difference;
            transLine.GroupFactor = 1;
            transLine.SteppingFactor = 1;
            transLine.LineLocationForMainLine = mainShapeLine.LineLocationForMainLine;
            transLine.IsStitchDensityTransitionForSubLine = true;
            transLine.GradingPointKey = Key16.Empty; // no gradingpoint from grading relevant
            // The element counts as increasing when the main line's LineSizeYInStitches is 0 or
            // more, and the sign of difference is read against that. Size Y 10 with difference -3
            // gives narrowing, size Y -10 with difference -3 gives widening. A difference of 0
            // sets neither type.
            var shapeElementIsIncreasingX = mainShapeLine.LineSizeYInStitches >= 0;
            if ((shapeElementIsIncreasingX && difference < 0) || (!shapeElementIsIncreasingX && difference > 0))
            {
                // Narrowing
                transLine.ShapeLineFunctionType = ShapeLineFunctionType.MultiStepNarrowing;
                transLine.MultiStepNarrowing.JagType = ShapeMultiStepJagType.Default;
            }
            if ((shapeElementIsIncreasingX && difference > 0) || (!shapeElementIsIncreasingX && difference < 0))
            {
                // Widening
                transLine.ShapeLineFunctionType = ShapeLineFunctionType.MultiStepWidening;
            }
            // The transition starts from the grading start point when the previous stepped line is
            // start geometry, when it follows the last sub line, or when the previous sub line's
            // main line is start geometry; such lines get a fixed stepping factor.
            bool isFromStart = false;
            // Check if transition should be started from start point of the grading to avoid gaps/elements outside = paftmittel
            if (previousLineWithStepping.IsStartGeometry || transitionAfterLastSubline)
                isFromStart = true;
            else if (previousLineWithStepping.IsSubLine)
            {
                var prevMainLine = previousLineWithStepping.GetMainLine();
                if (prevMainLine == null)
                    throw new Exception($"prevMainLine is null");
                if (prevMainLine.IsStartGeometry)
                    isFromStart = true;
            }
            // Set fixed stepping factor for transition sub lines started from the start point
            if (isFromStart)
                transLine.IsSteppingFactorFixedForSubLine = true;

            // The transition line is in the table before the second GetFreeSubKey call below,
            // which asks for a sub key of the same main line.
            this.TableShapeLineClone.Add(transLine);
            // Set position of sub lines above the main line if using an exisiting sub item
            // Workflow if creating a new MainItem
            // First set this to true and set postion for shapeLine so that in the last step
            // it is possible to check if this is first transition sub line of this shape line and the last key was created new
            var elementData = mainOrSubline.ShapeElementDataViewModel.ShapeElementData;
            // For a main line, the transition key is placed relative to the main line. A new sub
            // line with a copy of the main line's stepping is then placed relative to the
            // transition key, using the negation of transitionAfterLastSubline as the flag. For a
            // sub line, only the transition key is inserted, with transitionAfterLastSubline
            // itself as the flag.
            if (mainOrSubline.IsMainLine)
            {
                elementData.InsertShapeLineKey(transKey, mainOrSubline.Key, true);
                // Create dummy sub line on main line position in cm and move the sub line (change the SortIndex)
                var subLine = this.TableShapeLineClone.CreateItem();
                var subKey = this.TableShapeLineClone.GetFreeSubKey(mainOrSubline.Key);
                subLine.Key = subKey;
                // Move points and correct values from main line to sub line
                MoveSteppingFromMainLineToSubline(mainOrSubline.DataItem, subLine);
                this.TableShapeLineClone.Add(subLine);
                elementData.InsertShapeLineKey(subKey, transKey, !transitionAfterLastSubline);
            }
            else
            {
                elementData.InsertShapeLineKey(transKey, mainOrSubline.Key, transitionAfterLastSubline);
            }
            // The transition's width in cm is how far the running position moves.
            // CalculateAbsolutePositionForTransitions converts the stitch difference using the
            // previous and current needle densities; for example, moving postPositionX from 12.0
            // to 12.6 gives LineSizeXInCm 0.6.
            var prevAbsPosX = postPositionX;
            postPositionX = CalculateAbsolutePositionForTransitions(postPositionX, difference, previousStitchDensitiyNeedles, actualStitchDensitiyNeedles);
            transLine.LineSizeXInCm = postPositionX - prevAbsPosX;

            previousLineWithStepping = mainOrSubline;
        }

        /// <summary>
        /// True for the element's left or right base line, for a line flagged as start for main
        /// line or start geometry, or for a line whose target Y matches 0 by
        /// HelpingMethods.EqualPosition. It reads the view model's DataTable, not
        /// TableShapeLineClone.
        /// </summary>
        private bool IsShapeLineFromStart(IShapeElementDataViewModel shapeElementDataViewModel, ITableItemShapeLineViewModel shapeLine)
        {
            var shapeLines = shapeLine.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable;

            var leftBaseLine = BasicShapeLineFcts.GetLeftBaseLineCom(shapeElementDataViewModel.ShapeElementData, shapeLines);
            var rightBaseLine = BasicShapeLineFcts.GetRightBaseLineCom(shapeElementDataViewModel.ShapeElementData, shapeLines);
            // && binds tighter than ||, so each null check guards only its own key comparison.
            if (leftBaseLine != null && shapeLine.Key.Key == leftBaseLine.Key.Key || rightBaseLine != null && shapeLine.Key.Key == rightBaseLine.Key.Key || shapeLine.IsStartForMainLine || shapeLine.IsStartGeometry || HelpingMethods.EqualPosition(0, shapeLine.TargetPositionInCm.Y, double.PositiveInfinity))
                return true;

            return false;
        }

        /// <summary>
        /// Checks only the base shape element's left and right base lines; it returns true if
        /// either one is flagged as start for main line or start geometry.
        /// </summary>
        private bool IsStartExisting()
        {
            var shapeLines = SingleShapeDataViewModel.TableShapeLineViewModel.DataTable;

            var leftBaseLine = BasicShapeLineFcts.GetLeftBaseLineCom(SingleShapeDataViewModel.BaseShapeElementDataViewModel.ShapeElementData, shapeLines);
            var rightBaseLine = BasicShapeLineFcts.GetRightBaseLineCom(SingleShapeDataViewModel.BaseShapeElementDataViewModel.ShapeElementData, shapeLines);
            if (leftBaseLine != null && (leftBaseLine.IsStartForMainLine || leftBaseLine.IsStartGeometry) ||
                rightBaseLine != null && (rightBaseLine.IsStartForMainLine || rightBaseLine.IsStartGeometry))
                return true;

            return false;
        }
        /// <summary>
        /// Rotates the element's ShapeLineKeys so the first main line at the lowest target Y ends
        /// the order, then rotates leading sub items to the end so the order begins with a non-sub
        /// line. An element with main lines in both the LeftHalf and RightHalf locations is left
        /// unchanged.
        /// </summary>
        private void PreProcessShapeElement(IShapeElementDataViewModel shapeElementDataViewModel)
        {
            // Check whether it is a one-piece start for which not all stitches are after the first line
            if (shapeElementDataViewModel.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.LeftHalf)
                &&shapeElementDataViewModel.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.RightHalf))
                return;

            // Lowest target Y among main lines; with no main lines DefaultIfEmpty yields
            // double.MaxValue.
            var minHeight = shapeElementDataViewModel.TableItemShapeLineCollection.Where(sl => sl.IsMainLine)
                .Select(line => line.TargetPositionInCm.Y).DefaultIfEmpty(double.MaxValue).Min();
            var minHeightMainLine = shapeElementDataViewModel.TableItemShapeLineCollection.Where(sl => sl.IsMainLine && sl.TargetPositionInCm.Y.Equals(minHeight));
            // last non sub line key
            var lastKey = shapeElementDataViewModel.ShapeElementData.ShapeLineKeys.Last(k => !TableShapeLineClone[k].IsSubItem);
            foreach (var shape in minHeightMainLine)
            {
                //variant 1: not shape line with start forMainLine or IsStart geometry (default)
                if (shape.Key.Key == lastKey.Key)
                    return;
            }
            //variant 2: last main line orientation is left, move first left line behind last line
            var lineToMove = shapeElementDataViewModel.TableItemShapeLineCollection.First(sl => sl.IsMainLine && sl.TargetPositionInCm.Y.Equals(minHeight));
            // Move lines before the first left line to end - in dubio for all lines
            for (int i = 0; i < shapeElementDataViewModel.ShapeElementData.ShapeLineKeys.Length; i++)
            {
                // Each pass checks the tail before moving the head key to the end; remove plus add
                // keeps the length fixed, so the loop is bounded. Keys A, B, C, D with lineToMove
                // B become B, C, D, A and then C, D, A, B, and the loop stops.
                var key = shapeElementDataViewModel.ShapeElementData.ShapeLineKeys[0];
                if (shapeElementDataViewModel.ShapeElementData.ShapeLineKeys[shapeElementDataViewModel.ShapeElementData.ShapeLineKeys.Length - 1].Key == lineToMove.Key.Key)
                    break;
                shapeElementDataViewModel.ShapeElementData.RemoveShapeLineKey(key);
                shapeElementDataViewModel.ShapeElementData.AddShapeLineKey(key);
            }
            // Move sublines before the first main line to end  - sublines should not exist if move doesn't work
            for (int i = 0; i < shapeElementDataViewModel.ShapeElementData.ShapeLineKeys.Length; i++)
            {
                // Leading sub items move to the end until a non-sub item is first; for example,
                // s1, s2, M1 becomes M1, s1, s2. The length bound stops the loop if every key is a
                // sub item.
                var key = shapeElementDataViewModel.ShapeElementData.ShapeLineKeys[0];
                if(!TableShapeLineClone[key].IsSubItem)
                    break;
                shapeElementDataViewModel.ShapeElementData.RemoveShapeLineKey(key);
                shapeElementDataViewModel.ShapeElementData.AddShapeLineKey(key);
            }
        }

        /// <summary>
        /// Finds a reference point in cm, snaps its Y and X to matching positions of other grading
        /// points, converts Y to stitches including the start and rounds X to whole stitches from
        /// the base element's origin. It then shifts the element's main lines by the resulting
        /// offset and writes the anchor to the anchor view model and the origin mark point.
        /// </summary>
        private void CalcAnchorPosition(IShapeElementDataViewModel shapeElementViewModel, IList<GradingCalculationKnittingRanges>? stitchDensityAreasByBaseElementShapeLines, ITableItemShapeLineViewModel? lastMainLeft, ITableItemShapeLineViewModel? lastMainRight, IList<IShapeElementDataViewModel> additionalShapeElementsOnMiddlePosition, ref Position<double> anchorPosition, ref Position<int> anchorPositionStitches, double widthtOneStitchStartDensity, double heightOneStitchBaseDensity)
        {
            // Density areas are computed on demand when the caller passes none.
            if (stitchDensityAreasByBaseElementShapeLines == null)
                stitchDensityAreasByBaseElementShapeLines = GetStitchDensityAreasByBaseElementShapeLines(null);

            #region calculate reference ShapeElement position

            var leftBaseLine = BasicShapeLineFcts.GetLeftBaseLineCom(shapeElementViewModel.ShapeElementData, TableShapeLineClone);
            var rightBaseLine = BasicShapeLineFcts.GetRightBaseLineCom(shapeElementViewModel.ShapeElementData, TableShapeLineClone);

            // check if base exists for shape element
            if (leftBaseLine != null && rightBaseLine != null)
            {
                // An element with both base lines anchors at its origin mark point; otherwise at
                // the last left main line, then the last right one. If none applies, the incoming
                // anchorPosition is kept.
                anchorPosition = shapeElementViewModel.OriginShapeMarkPointViewModel.TargetPositionInCm.ToPosition();
            }
            // anchor the base to last left line
            else if (lastMainLeft != null)
            {
                anchorPosition = lastMainLeft.TargetPositionInCm.ToPosition();
            }
            else if (lastMainRight != null)
            {
                anchorPosition = lastMainRight.TargetPositionInCm.ToPosition();
            }
            #endregion

            // Copy taken before any snapping, so the offset below includes the snapping and
            // rounding corrections.
            var anchorOldPosition = new Position<double>(anchorPosition.X, anchorPosition.Y);

            // offsetPosition == the offset that the anchor point must be corrected | correct the position because the line could be falling
            var offsetPosition = new Position<double>(0, 0);

            #region correct the gradingpoint y position if there comes a line on the same position
            // correct y position
            var newPosResult = IsSamePositionFromOtherGpAvailable(anchorPosition.Y, false, LineLocation.LeftHalf, heightOneStitchBaseDensity, false);
            // Item1 tells whether another grading point lies at a matching position, and Item2 is
            // that position; Y uses the base density's stitch height and X the start density's
            // stitch width.
            if (newPosResult.Item1)
                anchorPosition.Y = newPosResult.Item2;
            #endregion

            #region correct the gradingpoint x position if there comes a line on the same position
            // correct x position
            newPosResult = IsSamePositionFromOtherGpAvailable(anchorPosition.X, true, LineLocation.LeftHalf, widthtOneStitchStartDensity, false);
            if (newPosResult.Item1)
                anchorPosition.X = newPosResult.Item2;
            #endregion

            var densityTo = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;

            Tuple<int, double> anchorYStitchesAndPosition;
            var heightOneStitch = 0.0;
            // Returns the Y stitch count and the matching cm Y; heightOneStitch is also used
            // below, with densityTo / heightOneStitch as cm per stitch for X.
            anchorYStitchesAndPosition = GetYPositionInStitchesIncludingStartForElementAnchour(stitchDensityAreasByBaseElementShapeLines, anchorPosition.Y, shapeElementViewModel, out heightOneStitch);

            anchorPositionStitches.Y = anchorYStitchesAndPosition.Item1;
            var newAnchorPositionY = anchorYStitchesAndPosition.Item2; //To be the same to start. If shape element has a startshape without y needles the it must be the same
            anchorPosition.Y = newAnchorPositionY;
            // if shapeElement is an additional middle one or a startShape the placement of the anchor is of the x position always on the middle
            var elementAnchorViewModel = shapeElementViewModel.ShapeElementAnchorViewModel;
            // An element listed as an additional middle element gets X stitches 0, so its anchor X
            // is its own origin X and its lines are not shifted.
            if (additionalShapeElementsOnMiddlePosition.Contains(shapeElementViewModel))
            {
                anchorPositionStitches.X = 0;
                anchorPosition.X = (densityTo / heightOneStitch) * anchorPositionStitches.X + shapeElementViewModel.OriginShapeMarkPointViewModel.TargetPositionInCm.X;
            }
            else
            {
                // With densityTo 10 and heightOneStitch 40 (0.25 cm per stitch), an X of 5.3 cm
                // past the base origin gives 5.3*40/10 = 21.2, which rounds to 21 stitches, so X
                // becomes 5.25.
                anchorPositionStitches.X = (int)Math.Round((anchorPosition.X - SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.TargetPositionInCm.X) * heightOneStitch / densityTo, MidpointRounding.AwayFromZero);
                anchorPosition.X = (densityTo / heightOneStitch) * anchorPositionStitches.X + SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.TargetPositionInCm.X;

                // If the x position is not placed with the anchor then correct the shape element lines position with the offsetPosition
                offsetPosition.X = anchorOldPosition.X - anchorPosition.X;
                offsetPosition.Y = anchorOldPosition.Y - anchorPosition.Y;
                // Subtracting offset (old minus new) moves each main line by the same amount as
                // the anchor, for example by -0.05 cm in the case above, in SortIndex order.
                foreach (var item in shapeElementViewModel.TableItemShapeLineCollection.Where(itm => itm.IsMainLine).OrderBy(itm => itm.SortIndex))
                {
                    item.DataItem.SetAndMoveTargetX(item.TargetPositionInCm.X - offsetPosition.X, false);
                    item.DataItem.SetAndMoveTargetY(item.TargetPositionInCm.Y - offsetPosition.Y, false);
                }
            }
            // The snapped cm position and stitch position become the element's anchor; the origin
            // mark point, when present, gets the same values.
            elementAnchorViewModel.PositionElement = anchorPosition;
            elementAnchorViewModel.PositionElementAbsoluteStitches = anchorPositionStitches;

            // origin shape mark point is ussed for pattern object positioning (eg. stitch trim)
            if (shapeElementViewModel.OriginShapeMarkPointViewModel != null)
            {
                shapeElementViewModel.OriginShapeMarkPointViewModel.AbsolutePositionInCm = new Point(elementAnchorViewModel.PositionElement.X, elementAnchorViewModel.PositionElement.Y);
                shapeElementViewModel.OriginShapeMarkPointViewModel.TargetPositionInCm = new Point(elementAnchorViewModel.PositionElement.X, elementAnchorViewModel.PositionElement.Y);
                shapeElementViewModel.OriginShapeMarkPointViewModel.AbsolutePositionInStitches = elementAnchorViewModel.PositionElementAbsoluteStitches;
            }
        }
        #endregion
    }
}
