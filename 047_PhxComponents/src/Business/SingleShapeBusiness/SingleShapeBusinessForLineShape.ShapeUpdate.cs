/*
 * Recalculates a single shape of a line-shaped fabric piece, first in stitches and then in
 * centimetres, and then refreshes its raster information and thumbnail. For each shape element,
 * the main lines of the left and right half are walked in SortIndex order from the element anchor,
 * adding each line size to a running position. Each half is closed by exactly one completion line,
 * and the two completion lines are given a common X. The clockwise turning direction of each
 * element is set from the finished stitch positions. After that, knitting ranges are built once
 * and used to turn every anchor, line, sub line and mark into cm. The flags in
 * Shaping.IgnoreUpdate decide whether the calculation part, the raster part, both or neither run,
 * and all steps share the view model stored in the SingleShapeDataViewModel property.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Phx.Components.Business.Base;
using Phx.Components.Business.Extensions;
using Phx.Components.Business.LineShape;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Extensions.UI;

namespace Phx.Components.Business.SingleShapeBusiness
{
	/// <summary>
	/// Business class for SingleShape in line shaping.
	/// </summary>
	internal partial class SingleShapeBusinessForLineShape : SingleShapeBusinessBase, ISingleShapeBusinessForLineShape
	{
		/// <summary>
		/// Update the single shape for line shape.
		/// </summary>
		/// <param name="singleShapeDataViewModel"></param>
		public void UpdateSingeShapeForLineShape(ISingleShapeDataViewModel singleShapeDataViewModel)
		{
			// Stored in the property first, because every later step of this method reads the
			// shape through SingleShapeDataViewModel rather than through the parameter.
			SingleShapeDataViewModel = singleShapeDataViewModel;
			// The dimension is reset before any early return. A shape without shape lines keeps 0
			// × 0, and otherwise the calculation part sets it again from the line positions.
			SingleShapeDataViewModel.SingleShape.SetDimension(0, 0);
			
			if ((false /* SingleShapeDataViewModel.BaseShapeElementDataViewModel.GeometryMirrorType == MirrorKind.XminusY (other version) */) != (SingleShapeDataViewModel.FabricPieceViewModel.IsUnevenWidthAvailable))
			{
				SingleShapeDataViewModel.FabricPieceViewModel.IsUnevenWidthAvailable = false /* SingleShapeDataViewModel.BaseShapeElementDataViewModel.GeometryMirrorType == MirrorKind.XminusY (other version) */;
				// When uneven width is switched off on a base element with no mirroring, an uneven
				// numbered width is cleared too, so the two flags cannot disagree.
				if (SingleShapeDataViewModel.BaseShapeElementDataViewModel.GeometryMirrorType == MirrorKind.None && SingleShapeDataViewModel.FabricPieceViewModel.IsUnevenNumberedWidth)
				{
					SingleShapeDataViewModel.FabricPieceViewModel.IsUnevenNumberedWidth = false;
				}
			}

			// Returning here also skips rasterizing, so a shape with no shape lines gets no new
			// raster data or thumbnail.
			if (!singleShapeDataViewModel.SingleShape.TableShapeLine.Any()) return; // Font does not contain shape lines

			// With Ignore.Calculation set, positions, dimension and marks are left as they are;
			// rasterizing below is gated separately and may still run.
			if (!Shaping.IgnoreUpdate.HasFlag(Ignore.Calculation))
			{
				#region Shape updates for single shape for line shape
				if (!singleShapeDataViewModel.SingleShape.TableShapeLine.Any())
					return;

				SingleShapeDataViewModel = singleShapeDataViewModel;

				if (Shaping.IgnoreUpdate.HasFlag(Ignore.Calculation))
					return;

				foreach (var element in SingleShapeDataViewModel.ShapeElementCollection)
				{
					// In this case (Stitches input) we have one shape element only. No one has to update the anchor.
					if (true /* element.ShapeElementType != ShapeElementType.Stitches (other version) */
						&& element.ShapeLinesRef.Any()
						&& element.SingleShapeDataViewModel.BaseShapeElementDataViewModel.ShapeLinesRef.Any())
					{
						// The anchor is only updated when both this element and the base element
						// have shape line references; otherwise the current anchor stitches are
						// used as they are.
						UpdateAnchorForLineShape(element);
					}

					// Per-half results collected during the loop below and combined afterwards. A
					// half whose completion line cannot be created keeps these initial values and
					// a null line.
					var leftCompletionLinePos = Position<int>.Empty;
					var rightCompletionLinePos = Position<int>.Empty;
					ITableItemShapeLineViewModel? leftCompletionLine = null;
					ITableItemShapeLineViewModel? rightCompletionLine = null;
					var leftCompletionLineVStitches = 0;
					var rightCompletionLineVStitches = 0;
					// Both chains start from the anchor's absolute stitch position, so left and
					// right lines share one starting point.
					var elementAbsolutePositionYInStitches = false /* element.ShapeElementType == ShapeElementType.Stitches (other version) */ ? 0 : element.ShapeElementAnchorViewModel.PositionElementAbsoluteStitchesY;
					var elementAbsolutePositionXInStitches = false /* element.ShapeElementType == ShapeElementType.Stitches (other version) */ ? 0 : element.ShapeElementAnchorViewModel.PositionElementAbsoluteStitchesX;

					#region Update line shape attribute "AbsolutePositionInStitches"
					// Every LineLocation value is visited, but only LeftHalf and RightHalf do any
					// work.
					foreach (LineLocation lineLocation in System.Enum.GetValues(typeof(LineLocation)))
					{
						if (lineLocation == LineLocation.LeftHalf || lineLocation == LineLocation.RightHalf)
						{
							var absoluteStitchesX = elementAbsolutePositionXInStitches;
							var absoluteStitchesY = elementAbsolutePositionYInStitches;

							if (lineLocation == LineLocation.RightHalf)
							{
								// The odd-numbered-width row check runs only for an element that
								// has lines placed on the right half. The first right main line by
								// SortIndex is the one tested.
								if (element.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.RightHalf))
								{
									var firstLine = element.TableItemShapeLineCollection.Where(sl => sl.IsMainLine
										&& sl.LineLocationForMainLine == lineLocation).OrderBy(sl => sl.SortIndex).First();
									var isUnevenNumberedWidthUpdated = false;

									if (SingleShapeDataViewModel.FabricPieceViewModel.IsUnevenNumberedWidth
									    && false /* element.GeometryMirrorType == MirrorKind.XminusY (other version) */
									    && absoluteStitchesX == 0)
									{
										// Even numbered row
										if (!firstLine.DataItem.IsRowForOddNumberedWidthForMainLine)
										{
											Shaping.ShapeLineBusinessInternal.InsertRowForOddNumberedWidth(element);
											isUnevenNumberedWidthUpdated = true;
										}
									}
									else
									{
										// Odd numbered row
										if (firstLine.DataItem.IsRowForOddNumberedWidthForMainLine)
										{
											// A first right main line that is flagged as the extra
											// row for odd numbered width is removed from the
											// element.
											Shaping.ShapeLineBusinessInternal.RemoveRowForOddNumberedWidth(firstLine, element);
											isUnevenNumberedWidthUpdated = true;
										}
									}

									if (isUnevenNumberedWidthUpdated && false /* element.ShapeElementType == ShapeElementType.Stitches (other version) */)
									{
										// Update VStart/VEnd module parameter
										var lastLine = element.TableItemShapeLineCollection.Where(sl => sl.IsMainLine
											 && sl.LineLocationForMainLine == LineLocation.LeftHalf && !sl.IsCompletionLine).
											OrderBy(sl => sl.SortIndex).LastOrDefault();

										if (lastLine is not null && lastLine.LineSizeYInStitches < 0)
										{
											var tableItemShapeMark = lastLine.TableItemShapeMarkCollection.FirstOrDefault(sm => sm.PositionAtShapeLine == ShapeMarkLinePos.AtEndPosition);
											if (tableItemShapeMark is null)
											{
												var tableItemShape = lastLine.CreateTableItemShapeMark();
												tableItemShapeMark = lastLine.TableItemShapeMarkCollection.FirstOrDefault(sm => sm.Key.Key == tableItemShape.Key.Key);
											}

											if (tableItemShapeMark is not null)
											{
												Shaping.FabricPieceBusinessBaseInternal.GetVStartModule(singleShapeDataViewModel, tableItemShapeMark, 
													singleShapeDataViewModel.FabricPieceViewModel.IsUnevenNumberedWidth);
											}
										}
									}
								}
							}

							// Main lines of this half, excluding completion lines, in SortIndex
							// order. Each stored position is the end point of its line, so lines
							// must be summed in this order.
							foreach (var singleShapeLine in element.TableItemShapeLineCollection.Where(itm => itm.IsMainLine
								&& itm.LineLocationForMainLine == lineLocation && !itm.IsCompletionLine).OrderBy(itm => itm.SortIndex))
							{
								// Base and line positions are reinitialised before the curve is
								// recalculated, so no values from an earlier pass are carried
								// over.
								singleShapeLine.DataItem.InitBasePosition();
								singleShapeLine.DataItem.InitLinePosition();

								// Calculate shape line point values
								var shapeLineParameter = BasicShapeLineFcts.GetShapeLineParameterCom(SingleShapeDataViewModel.SingleShape, element.ShapeElementData, singleShapeLine.DataItem);
								if (element.SingleShapeDataViewModel.ShapeInputType == ShapeInputType.Stitches)
								{
									// A line counts as a simple segment only when all of these
									// hold: it has a mirrored view model; its stepping height
									// alternates even/odd rows between the sides; both its X and Y
									// sizes are nonzero; and its curve type is neither
									// PresetStepping nor UserDefined.
									var isSimpleLineSegment = singleShapeLine.ShapeLineMirroredViewModel is not null // No completion line
										// App rule: Stitches input and we have no simple line with 1px. Only control points of a cubic curve is used to generate a stitches curve.
										&& ((singleShapeLine.CurveParameterForMainLine.SteppingHeightOption == SteppingHeight.OnLeftEvenOnRightOddNumberedRows
										|| singleShapeLine.CurveParameterForMainLine.SteppingHeightOption == SteppingHeight.OnLeftOddOnRightEvenNumberedRows)
											&& (singleShapeLine.LineSizeXInStitches != 0 && singleShapeLine.LineSizeYInStitches != 0 && singleShapeLine.ShapeCurveTypeForMainLine != ShapeCurveType.PresetStepping)
											&& singleShapeLine.ShapeCurveTypeForMainLine != ShapeCurveType.UserDefined);

									if (isSimpleLineSegment)
									{
										// Reset "Mirrored kay" pro sub line
										foreach (var subLine in singleShapeLine.SubTableItemShapeLineCollection)
										{
											// For a simple segment, the mirrored key of every sub
											// line is cleared before CalculateCurveLiS builds the
											// curve again.
											subLine.ShapeLineMirroredKey = Key16.Empty;
										}
									}

									// In this case the curve will be calculated to exact X(VL)- and Y(HL)-values.
									BasicShapeLineFcts.CalculateCurveLiS(SingleShapeDataViewModel.SingleShape, element.ShapeElementData, 
										SingleShapeDataViewModel.TableShapeLineViewModel.DataTable, 
										singleShapeLine.Key, singleShapeLine.ShapeCurveTypeForMainLine, isSimpleLineSegment, shapeLineParameter);
								}

								// X goes through the helper because the knit direction differs per
								// half and with IsIncreasing. Y is a plain sum: for an anchor Y of
								// 10 and line heights of 5 then 3, the stored Y values are 15 and
								// 18.
								absoluteStitchesX = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(absoluteStitchesX,
									singleShapeLine.LineSizeXInStitches, element.IsIncreasing, lineLocation);
								absoluteStitchesY += singleShapeLine.LineSizeYInStitches;

								singleShapeLine.DataItem.AbsolutePositionInStitches = new(absoluteStitchesX, absoluteStitchesY);

								// Fix absolute position for input type "VL and HL of shape lines"
								if (singleShapeDataViewModel.ShapeInputType != ShapeInputType.Stitches)
								{
									// For every input type other than Stitches, the computed
									// position is pinned for all sizes.
									singleShapeLine.IsAbsolutePositionXFixedAllSizes = true;
									singleShapeLine.IsAbsolutePositionYFixedAllSizes = true;
								}
							}

							// Only the first completion line of this half is used. If there is
							// none, InsertCompletionLine creates one, and an empty key means none
							// could be made, so this half is skipped.
							var completionLine = element.TableItemShapeLineCollection.FirstOrDefault(sl => sl.IsCompletionLine && sl.LineLocationForMainLine == lineLocation);

							if (completionLine is null)
							{
								var tableItemKey = InsertCompletionLine(element, lineLocation);
								if (tableItemKey.Key == Key16.Empty.Key)
									continue;

								completionLine = SingleShapeDataViewModel.GetShapeLineItemViewModel(SingleShapeDataViewModel.TableShapeLineViewModel.DataTable[tableItemKey]);
							}

							// Additional completion lines will be removed
							var additionalCompletionLines = element.TableItemShapeLineCollection.Where(sl => sl.IsCompletionLine && sl.LineLocationForMainLine == lineLocation && sl.Key.Key != completionLine.Key.Key).ToList();
							if (additionalCompletionLines.Any())
							{
								Shaping.ShapeLineBusiness.Remove(additionalCompletionLines.ToList());
							}

							// Signed X size of the completion line, measured between the chain end
							// and the anchor X. The sign is chosen by half XOR not-increasing:
							// with anchor X 0 and a chain end X of 12, a left half on an
							// increasing element gives 12, while a right half on the same element
							// gives -12.
							var completionLineSizeXInStitches = completionLine.LineLocationForMainLine == LineLocation.LeftHalf ^ !element.IsIncreasing ? absoluteStitchesX - elementAbsolutePositionXInStitches : elementAbsolutePositionXInStitches - absoluteStitchesX;

							if (lineLocation == LineLocation.LeftHalf)
							{
								leftCompletionLine = completionLine;
								leftCompletionLinePos = new(absoluteStitchesX, absoluteStitchesY);
								leftCompletionLineVStitches = completionLineSizeXInStitches;
							}
							else
							{
								rightCompletionLine = completionLine;
								rightCompletionLinePos = new(absoluteStitchesX, absoluteStitchesY);
								rightCompletionLineVStitches = completionLineSizeXInStitches;
							}
						}
					}
					#endregion Update line shape attribute "AbsolutePositionInStitches"

					#region Set the same absolute position for left and right completion line
					// Applies only when both chain ends lie on the same nonzero side of the anchor
					// X. The common X becomes the end X with the smaller offset, and the other
					// completion line absorbs both sizes. Example: anchor 0, left end 10, right
					// end 4 gives a common X of 4, the left size becomes leftV + rightV, and the
					// right size becomes 0.
					if (leftCompletionLinePos.X - elementAbsolutePositionXInStitches != 0 && rightCompletionLinePos.X - elementAbsolutePositionXInStitches != 0
						 && Math.Sign(leftCompletionLinePos.X - elementAbsolutePositionXInStitches) == Math.Sign(rightCompletionLinePos.X - elementAbsolutePositionXInStitches))
					{
						// Both completion lines has the same initial sign. The largest value will be used for both completion lines. The smaller line size will be added to the largest line size
						if (Math.Abs(leftCompletionLinePos.X - elementAbsolutePositionXInStitches) > Math.Abs(rightCompletionLinePos.X - elementAbsolutePositionXInStitches))
						{
							// Use absolute postion X of left completion line
							elementAbsolutePositionXInStitches = rightCompletionLinePos.X;
							leftCompletionLineVStitches += rightCompletionLineVStitches;
							rightCompletionLineVStitches = 0;
						}
						else
						{
							// Use absolute postion X of right completion line
							elementAbsolutePositionXInStitches = leftCompletionLinePos.X;
							rightCompletionLineVStitches += leftCompletionLineVStitches;
							leftCompletionLineVStitches = 0;
						}
					}

					// Each completion line gets its own size and Y but the shared X, so both
					// halves close at one point.
					if (leftCompletionLine is not null)
						SetCompletionLineValues(leftCompletionLine, leftCompletionLineVStitches, elementAbsolutePositionXInStitches, leftCompletionLinePos.Y);

					if (rightCompletionLine is not null)
						SetCompletionLineValues(rightCompletionLine, rightCompletionLineVStitches, elementAbsolutePositionXInStitches, rightCompletionLinePos.Y);

					#endregion

					// Must run after all stitch positions of the element are final, because the cm
					// pass below reads the resulting clockwise flags for each half.
					GetClockwiseTurningDirectionOfShapeElementForLineShape(element);
				}

				// Runs once for the whole shape, after every element has its new lines and
				// completion lines.
				SetMirroredKeysForSubLines();

				foreach (var element in SingleShapeDataViewModel.ShapeElementCollection)
				{
					// The origin point of every element is pinned for all sizes before the free
					// marks are moved.
					element.OriginShapeMarkPointViewModel.IsAbsolutePositionXFixedAllSizes = true;
					element.OriginShapeMarkPointViewModel.IsAbsolutePositionYFixedAllSizes = true;
				}

				// Free marks are moved before the knitting ranges are built, so the ranges and the
				// cm conversion below both see the new positions.
				MoveAndFixFreeShapeMarks();

				// These knitting ranges drive every stitch-to-cm conversion that follows. The cm
				// value of an X stitch depends on its row, which is why X conversions also take
				// the Y stitch.
				var knittingRanges = GetKnittingRangesForLineShape(true, true);

				foreach (var element in SingleShapeDataViewModel.ShapeElementCollection)
				{
					// The anchor's cm position is derived from its absolute stitch position, and
					// this must happen before the lines, because each half's cm walk starts from
					// it.
					if (true /* element.ShapeElementType != ShapeElementType.Stitches (other version) */)
					{
						// Update anchor point in cm
						element.ShapeElementAnchorViewModel.PositionElement = new(GetAbsoluteCmPositionXForStitchPosition(
							element.ShapeElementAnchorViewModel.PositionElementAbsoluteStitchesY,
							element.ShapeElementAnchorViewModel.PositionElementAbsoluteStitchesX, knittingRanges),
							GetAbsoluteCmPositionYForStitchPosition(element.ShapeElementAnchorViewModel.PositionElementAbsoluteStitchesY, knittingRanges));
					}

					// Update line shape attribute "AbsolutePositionInCm"
					foreach (LineLocation lineLocation in System.Enum.GetValues(typeof(LineLocation)))
					{
						// Each half restarts from the anchor in both stitches and cm, and then
						// advances line by line.
						var absoluteStitchesForMainLine = element.ShapeElementAnchorViewModel.PositionElementAbsoluteStitches;
						var absoluteCmForMainLine = element.ShapeElementAnchorViewModel.PositionElement.ToPoint();
						// The right half uses the right-lines flag for every LineLocation that is
						// not LeftHalf.
						var isClockwiseForMainLine = lineLocation == LineLocation.LeftHalf ? element.IsClockwiseTurningForLeftLines : element.IsClockwiseTurningForRightLines;

						foreach (var singleShapeLine in element.TableItemShapeLineCollection.Where(sl => sl.IsMainLine && sl.LineLocationForMainLine == lineLocation).OrderBy(sl => sl.SortIndex))
						{
							// The line function is refreshed for the main line first and then for
							// each sub line in SortIndex order, all with the half's turning
							// direction.
							var shapeLineParameter = Shaping.ShapeLineBusinessInternal.GetShapeLineParameter(singleShapeLine);
							BasicShapeLineFcts.UpdateLineFunctionCom(SingleShapeDataViewModel.SingleShape, element.ShapeElementData,
								singleShapeLine.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable, singleShapeLine.Key, isClockwiseForMainLine, shapeLineParameter);

							foreach (var subLine in singleShapeLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex))
							{
								shapeLineParameter = Shaping.ShapeLineBusinessInternal.GetShapeLineParameter(subLine);
								BasicShapeLineFcts.UpdateLineFunctionCom(SingleShapeDataViewModel.SingleShape, element.ShapeElementData,
									singleShapeLine.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable, subLine.Key, isClockwiseForMainLine, shapeLineParameter);

								// An ungrouped sub line advances the running stitch position by
								// its own size. Its cm size is the cm difference from the previous
								// point, negated on the left half: moving from 2.0 cm to 1.5 cm
								// gives 0.5 on the left and -0.5 on the right.
								if (subLine.GroupFactorId == 0)
								{
									var absoluteStitchesX = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(
										absoluteStitchesForMainLine.X, subLine.LineSizeXInStitches, element.IsIncreasing, lineLocation);
									var absoluteStitchesY = absoluteStitchesForMainLine.Y + subLine.LineSizeYInStitches;

									absoluteStitchesForMainLine = new(absoluteStitchesX, absoluteStitchesY);

									var subLineAbsoluteCmPosition = new Point(GetAbsoluteCmPositionXForStitchPosition(
										absoluteStitchesY, absoluteStitchesX, knittingRanges),
										GetAbsoluteCmPositionYForStitchPosition(absoluteStitchesY, knittingRanges));

									subLine.LineSizeXInCm = lineLocation == LineLocation.LeftHalf ? -(subLineAbsoluteCmPosition.X - absoluteCmForMainLine.X) 
										: subLineAbsoluteCmPosition.X - absoluteCmForMainLine.X;
									subLine.LineSizeYInCm = subLineAbsoluteCmPosition.Y - absoluteCmForMainLine.Y;

									absoluteCmForMainLine = subLineAbsoluteCmPosition;
								}
								else if (subLine.Key.Key == subLine.GroupFactorId)
								{
									// Fist sub line of a group multiplier
									var lineSizeXInStitches = singleShapeLine.SubTableItemShapeLineCollection.Where(sl => sl.GroupFactorId == subLine.GroupFactorId).Sum(sl => sl.LineSizeXInStitches);
									// Only the sub line whose key equals GroupFactorId moves the
									// position, by the summed group size times GroupFactor; the
									// other members of the group are skipped. For members sized 1
									// and 2 with factor 3, that is 9 stitches.
									var lineSizeYInStitches = singleShapeLine.SubTableItemShapeLineCollection.Where(sl => sl.GroupFactorId == subLine.GroupFactorId).Sum(sl => sl.LineSizeYInStitches);

									var absoluteStitchesX = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(
										absoluteStitchesForMainLine.X, lineSizeXInStitches * subLine.GroupFactor, element.IsIncreasing, lineLocation);
									var absoluteStitchesY = absoluteStitchesForMainLine.Y + lineSizeYInStitches * subLine.GroupFactor;

									absoluteStitchesForMainLine = new(absoluteStitchesX, absoluteStitchesY);

									var subLineAbsoluteCmPosition = new Point(GetAbsoluteCmPositionXForStitchPosition(
										absoluteStitchesY, absoluteStitchesX, knittingRanges),
										GetAbsoluteCmPositionYForStitchPosition(absoluteStitchesY, knittingRanges));

									subLine.LineSizeXInCm = lineLocation == LineLocation.LeftHalf ? -(subLineAbsoluteCmPosition.X - absoluteCmForMainLine.X)
										: subLineAbsoluteCmPosition.X - absoluteCmForMainLine.X;
									subLine.LineSizeYInCm = subLineAbsoluteCmPosition.Y - absoluteCmForMainLine.Y;

									absoluteCmForMainLine = subLineAbsoluteCmPosition;
								}
							}

							// The main line's cm position comes from its own stored stitch end
							// point, not from the sub-line walk, so rounding in the sub lines
							// cannot drift into it.
							singleShapeLine.AbsolutePositionInCm = new(
								GetAbsoluteCmPositionXForStitchPosition(singleShapeLine.AbsolutePositionYInStitches,
								singleShapeLine.AbsolutePositionXInStitches, knittingRanges),
								GetAbsoluteCmPositionYForStitchPosition(singleShapeLine.AbsolutePositionYInStitches, knittingRanges));

							// Monitoring points at shape line; the target point needs the knitting ranges
							// for its cm position.
							if (!singleShapeLine.IsCompletionLine)
							{
								// Completion lines get no monitoring points.
								MonitoringShapePoints(singleShapeLine, knittingRanges);
							}

							// The next main line of this half continues from this line's end
							// point.
							absoluteStitchesForMainLine = singleShapeLine.AbsolutePositionInStitches;
							absoluteCmForMainLine = singleShapeLine.AbsolutePositionInCm;

							// Update attributes
							foreach (var shapeMark in singleShapeLine.TableItemShapeMarkCollection)
							{
								// Marks on the line are updated only after the line's cm position
								// is set, because their positions depend on the line.
								Shaping.SingleShapeBusinessBaseInternal.UpdateShapeMarksLineDependentAbsolutePositionForLineShape(shapeMark, knittingRanges);
								Shaping.ShapeMarkBusinessInternal.UpdateKnittingElementMirrorKind(shapeMark);
							}
						}
					}
				}

				// Update shape mark
				foreach (var shapeMark in SingleShapeDataViewModel.FreeTableItemShapeMarkCollection.Where(sm => true /* sm.OriginPointAllSizes != OriginKind.AtMarkSizeReference (other version) */))
				{
					// Free marks are not tied to a line, so their cm position is converted
					// straight from their own stitch position.
					shapeMark.AbsolutePositionInCm = new(GetAbsoluteCmPositionXForStitchPosition(shapeMark.AbsolutePositionYInStitches,
						shapeMark.AbsolutePositionXInStitches, knittingRanges), GetAbsoluteCmPositionYForStitchPosition(shapeMark.AbsolutePositionYInStitches, knittingRanges));
					Shaping.ShapeMarkBusiness.UpdateKnittingElementMirrorKind(shapeMark);
				}

				// Control dimensioning is recalculated only after every cm position in the fabric
				// piece is up to date.
				Shaping.ControlDimensioningBusinessInternal.CalculateAllControlDimensioningInFabricPiece(SingleShapeDataViewModel.FabricPieceViewModel);

				// Update Dimension
				var maxAbsolutePositionY = SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Max(sl => sl.AbsolutePositionInStitches.Y);
				var minAbsolutePositionY = SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Min(sl => sl.AbsolutePositionInStitches.Y);
				var maxAbsolutePositionX = SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Max(sl => sl.AbsolutePositionInStitches.X);
				var minAbsolutePositionX = SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Min(sl => sl.AbsolutePositionInStitches.X);

				// The dimension is the bounding box of the base element's line end points in
				// stitches; for example, X values from -5 to 20 give a width of 25.
				SingleShapeDataViewModel.SingleShape.SetDimension(maxAbsolutePositionX - minAbsolutePositionX, maxAbsolutePositionY - minAbsolutePositionY);

				// Set LatSl for all linked sub lines
				foreach (var element in SingleShapeDataViewModel.ShapeElementCollection)
				{
					foreach (var singleShapeLine in element.TableItemShapeLineCollection)
					{
						// Only FairIsle main lines with a non-default jag type get their
						// multi-step narrowing and widening recalculated.
						if (singleShapeLine.IsMainLine && singleShapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.FairIsle)
						{
							if (singleShapeLine.MultiStepNarrowingViewModel.JagType != ShapeMultiStepJagType.Default)
							{
								// IShapeToForm is resolved from the dependency injection container
								// each time it is needed.
								var iShapeToForm = DependencyInjectionFactory.GetInstance<IShapeToForm>();
								iShapeToForm.CalculateMultiStepsOfNarrowingAndWideningInFormForShapeLineData(SingleShapeDataViewModel.SingleShape, false, singleShapeLine, true);
							}
						}
					}
				}
				#endregion Shape updates for single shape for line shape
			}

			// Ignore.Rasterize is checked on its own, so raster data may be refreshed even when
			// the calculation part was skipped; it then uses the existing positions.
			if (!Shaping.IgnoreUpdate.HasFlag(Ignore.Rasterize))
			{
				#region Calculate raster information

				Stopwatch sw = new Stopwatch();
				sw.Start();

				// Raster information is calculated before the thumbnail, which is drawn from the
				// shape afterwards.
				Shaping.SingleShapeBusinessBaseInternal.CalculateRasterInformation();

				// A 64 × 64 thumbnail is created and stored in the shape's metadata as a byte
				// array.
				var thumbnail = SingleShapeDataViewModel.SingleShape.CreateThumbnail(new(64, 64));
				SingleShapeDataViewModel.SingleShape.MetaData.ThumbnailData = DataContractExtensions.ToByteArray(thumbnail);

				sw.Stop();

				#endregion
			}
		}

		/// <summary>
		/// Sets the clockwise flags of a shape element from its main lines, as the grading business
		/// does (GetClockwiseTurningDirectionOfShapeElementForGrading), on the stitch positions a
		/// line shape is placed by: the polygon runs from the origin down the left lines and back up
		/// the right ones; with one half only, that half is closed on itself.
		/// </summary>
		internal void GetClockwiseTurningDirectionOfShapeElementForLineShape(IShapeElementDataViewModel shapeElementDataViewModel)
		{
			// Main lines only, each half in SortIndex order, so the polygon points follow the
			// order in which the lines were placed.
			var leftShapeLines = shapeElementDataViewModel.TableItemShapeLineCollection.Where(itm => itm.IsMainLine && itm.LineLocationForMainLine == LineLocation.LeftHalf).OrderBy(itm => itm.SortIndex).ToList();
			var rightShapeLines = shapeElementDataViewModel.TableItemShapeLineCollection.Where(itm => itm.IsMainLine && itm.LineLocationForMainLine == LineLocation.RightHalf).OrderBy(itm => itm.SortIndex).ToList();
			// Converts integer stitch positions to the double positions that IsClockwisePolygon
			// takes.
			static Position<double> PositionOf(Position<int> position) => new Position<double>(position.X, position.Y);

			if (leftShapeLines.Any() && rightShapeLines.Any())
			{
				var shapePointList = new List<Position<double>>();
				// Without an origin mark, the polygon starts at a default-constructed position
				// instead.
				if (shapeElementDataViewModel.OriginShapeMarkPointViewModel != null)
				{
					shapePointList.Add(PositionOf(shapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionInStitches));
				}
				else
				{
					shapePointList.Add(new Position<double>());
				}

				shapePointList.AddRange(leftShapeLines.Select(line => PositionOf(line.AbsolutePositionInStitches)));
				// The right lines are reversed so the polygon runs down the left side and back up
				// the right side.
				shapePointList.AddRange(Enumerable.Reverse(rightShapeLines).Select(line => PositionOf(line.AbsolutePositionInStitches)));
				shapeElementDataViewModel.ShapeElementData.IsClockwiseTurningForLeftLines = HelpingMethods.IsClockwisePolygon(shapePointList);
				// The right flag is always set to the opposite of the left flag.
				shapeElementDataViewModel.ShapeElementData.IsClockwiseTurningForRightLines = !shapeElementDataViewModel.ShapeElementData.IsClockwiseTurningForLeftLines;
			}
			else if (leftShapeLines.Any() || rightShapeLines.Any())
			{
				var shapeLines = leftShapeLines.Any() ? leftShapeLines : rightShapeLines;
				// With one half only, the last line's end point is put first, so the point list is
				// closed on itself.
				var shapePointList = new List<Position<double>> { PositionOf(shapeLines.Last().AbsolutePositionInStitches) };
				shapePointList.AddRange(shapeLines.Select(line => PositionOf(line.AbsolutePositionInStitches)));
				// Only the flag of the half that has lines is written; the other flag keeps its
				// value, and with no main lines on either half neither flag changes.
				if (leftShapeLines.Any())
				{
					shapeElementDataViewModel.ShapeElementData.IsClockwiseTurningForLeftLines = HelpingMethods.IsClockwisePolygon(shapePointList);
				}
				else
				{
					shapeElementDataViewModel.ShapeElementData.IsClockwiseTurningForRightLines = HelpingMethods.IsClockwisePolygon(shapePointList);
				}
			}
		}
	}
}
