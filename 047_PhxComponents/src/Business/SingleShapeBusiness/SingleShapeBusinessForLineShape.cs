/*
 * Merges consecutive main lines of a line-based single shape into the first eligible main line,
 * turning each merged line, or each of its sub lines, into sub lines of that target.
 * CombineShapeLines picks the target and collects the follow-up main lines that sit directly after
 * one another on the same shape element, fabric piece and line location. It then stores the shape
 * in the inherited SingleShapeDataViewModel, which CombineMainLines and the Steps routine read
 * throughout. CombineMainLines suspends recalculation while it records start positions and
 * dispatches by input type, then restores the update mode and refreshes the shape once.
 */
using Phx.Components.Business.Base;
using Phx.Components.Business.LineShape;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Qmt.Framework.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business.SingleShapeBusiness
{
	internal partial class SingleShapeBusinessForLineShape : SingleShapeBusinessBase, ISingleShapeBusinessForLineShape
	{

		#region public method

		/// <summary>
		/// Completion lines are dropped and the rest are sorted by SortIndex, so the target is the
		/// lowest-sorted main line that passes the eligibility test. A main line is skipped only
		/// when the shape is entered in stitches, its geometry is mirrored and its stepping height
		/// is one of the two odd/even row options. Nothing changes if the input is empty, no target
		/// is found or no follow-up qualifies.
		/// </summary>
		public void CombineShapeLines(IEnumerable<ITableItemShapeLineViewModel> shapeLinesToCombine)
		{
			List<ITableItemShapeLineViewModel> shapeLineVMsToCombine = shapeLinesToCombine.Where(sl => !sl.IsCompletionLine).OrderBy(sl => sl.SortIndex).ToList();
			if (!shapeLineVMsToCombine.Any())
			{
				return;
			}
			ITableItemShapeLineViewModel firstLine = null;
			foreach (ITableItemShapeLineViewModel shapeLineVM in shapeLineVMsToCombine)
			{
				if (shapeLineVM.IsMainLine)
				{
					if (shapeLineVM.SingleShapeDataViewModel.ShapeInputType != ShapeInputType.Stitches ||
						shapeLineVM.ShapeElementDataViewModel.GeometryMirrorType != MirrorKind.Mirrored ||
						(shapeLineVM.CurveParameterForMainLine.SteppingHeightOption != SteppingHeight.OnLeftEvenOnRightOddNumberedRows &&
						 shapeLineVM.CurveParameterForMainLine.SteppingHeightOption != SteppingHeight.OnLeftOddOnRightEvenNumberedRows))
					{
						firstLine = shapeLineVM;
						break;
					}
				}
			}

			// Find main lines that are in the right order to be combined together
			if (firstLine == null)
			{
				return;
			}
			ITableItemShapeLineViewModel lastCombinedLine = firstLine;
			List<ITableItemShapeLineViewModel> combineMainLines = new List<ITableItemShapeLineViewModel>();
			foreach (ITableItemShapeLineViewModel followUpShapeLine in shapeLineVMsToCombine)
			{
				// Entries may be sub lines, so each one is resolved to its main line before
				// testing. The Contains check and the key comparison with lastCombinedLine stop a
				// main line that is reached through several of its sub lines from being added
				// twice.
				if (followUpShapeLine == null || followUpShapeLine.SortIndex <= firstLine.SortIndex)
				{
					continue;
				}
				ITableItemShapeLineViewModel followUpLine = followUpShapeLine.GetMainLine();
				if (followUpLine == null || followUpLine.Key.Key == lastCombinedLine.Key.Key || combineMainLines.Contains(followUpLine) ||
					followUpLine.LineLocationForMainLine != firstLine.LineLocationForMainLine ||
					followUpLine.ShapeElementDataViewModel.Key.Key != firstLine.ShapeElementDataViewModel.Key.Key ||
					followUpLine.TableItemGradingPointViewModel.FabricPieceKey.Key != firstLine.TableItemGradingPointViewModel.FabricPieceKey.Key ||
					followUpLine.IsCompletionLine)
				{
					continue;
				}
				if (followUpLine.SingleShapeDataViewModel.ShapeInputType != ShapeInputType.Stitches ||
					followUpLine.ShapeElementDataViewModel.GeometryMirrorType != MirrorKind.Mirrored ||
					(followUpLine.CurveParameterForMainLine.SteppingHeightOption != SteppingHeight.OnLeftEvenOnRightOddNumberedRows &&
					 followUpLine.CurveParameterForMainLine.SteppingHeightOption != SteppingHeight.OnLeftOddOnRightEvenNumberedRows))
				{
					// Adjacency is checked against the shape element's full line collection rather
					// than the selection. For example, with main lines sorted 1, 2, 3 and target
					// 1, a follow-up of 3 is rejected because the next main line after 1 is 2, and
					// collection stops there.
					ITableItemShapeLineViewModel nextLine = lastCombinedLine.ShapeElementDataViewModel.TableItemShapeLineCollection.OrderBy
					(sl => sl.SortIndex).FirstOrDefault(sl => sl.IsMainLine && sl.SortIndex > lastCombinedLine.SortIndex);

					if (nextLine == null)
					{
						break;
					}
					if (nextLine.Key.Key != followUpLine.Key.Key)  // break if there is a gap between main lines
					{
						break;
					}
					combineMainLines.Add(followUpLine);
					lastCombinedLine = followUpLine;
				}
			}

			// Execute combination of sub lines between combine main lines
			if (!combineMainLines.Any())
			{
				return;
			}
			// Must be set before CombineMainLines, which reads the input type and updates this
			// shape object.
			SingleShapeDataViewModel = firstLine.SingleShapeDataViewModel;
			CombineMainLines(firstLine, combineMainLines);
		}

		#endregion //public method

		#region private method
		/// <summary>
		/// Moves the content of combineMainLines into targetMainLine, which must be the first line
		/// of the chain. Shapes entered by hand knitting or grading return before the update mode
		/// is touched.
		/// </summary>
		private void CombineMainLines(ITableItemShapeLineViewModel targetMainLine, List<ITableItemShapeLineViewModel> combineMainLines)
		{
			if (SingleShapeDataViewModel.ShapeInputType == ShapeInputType.HandKnitting ||
				SingleShapeDataViewModel.ShapeInputType == ShapeInputType.Grading)
			{
				// don't combine in these cases
				return;
			}
			Ignore tempIgnore = Shaping.IgnoreUpdate;
			bool mirrored = targetMainLine.ShapeElementDataViewModel.GeometryMirrorType == MirrorKind.Mirrored;
			// Recalculation and rasterizing are suppressed while many lines change. The previous
			// mode is restored before the single final shape update.
			Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;
			// Each merged line's key maps to the absolute position of the line before it in the
			// chain. For example, with the target at (0,0), A at (10,5) and B at (20,8), A maps to
			// (0,0) and B maps to (10,5). HandleShapeMarks receives these positions.
			// Dictionary.Add throws on a repeated key, so all keys must differ.
			Dictionary<UInt16, Position<Int32>> startPositions = new Dictionary<UInt16, Position<Int32>>();
			Position<Int32> start = targetMainLine.AbsolutePositionInStitches;
			foreach (ITableItemShapeLineViewModel sl in combineMainLines)
			{
				startPositions.Add(sl.Key.Key, start);
				start = sl.AbsolutePositionInStitches;
			}
			// Mirrored counterparts get their own chain, starting from the mirrored target. Merged
			// lines without a counterpart are skipped and do not advance the chain.
			if (targetMainLine.ShapeLineMirroredViewModel != null)
			{
				start = targetMainLine.ShapeLineMirroredViewModel.AbsolutePositionInStitches;
				foreach (ITableItemShapeLineViewModel sl in combineMainLines)
				{
					if (sl.ShapeLineMirroredViewModel != null)
					{
						startPositions.Add(sl.ShapeLineMirroredViewModel.Key.Key, start);
						start = sl.ShapeLineMirroredViewModel.AbsolutePositionInStitches;
					}
				}
			}

			// Input types other than Steps and Stitches merge nothing here but still get the final
			// update.
			switch (SingleShapeDataViewModel.ShapeInputType)
			{
				case ShapeInputType.Steps:
					CombineMaineLinesTypeSteps(targetMainLine, combineMainLines, mirrored, startPositions);
					break;
				case ShapeInputType.Stitches:
					CombineMaineLinesTypeStitches(targetMainLine, combineMainLines, mirrored, startPositions);
					break;
			}

			Shaping.IgnoreUpdate = tempIgnore;
			Shaping.SingleShapeBusiness.UpdateSingeShapeForLineShape(SingleShapeDataViewModel);
		}
		/// <summary>
		/// Appends each source as new sub lines at the end of the target, always filling the
		/// highest-sorted sub line just inserted. If the target has no sub line yet, one is
		/// inserted first so that there is an anchor to insert after. Source main lines that were
		/// fully merged are collected in componentCurve. Their dependent data is moved to the
		/// target, and then they are removed.
		/// </summary>
		private void CombineMaineLinesTypeSteps(ITableItemShapeLineViewModel targetMainLine, List<ITableItemShapeLineViewModel> combineMainLines, bool mirrored, Dictionary<UInt16, Position<Int32>> startPositions)
		{
			if (!targetMainLine.SubTableItemShapeLineCollection.Any())
			{
				Shaping.ShapeLineBusiness.InsertSubLine(targetMainLine, true, mirrored);
			}
			ITableItemShapeLineViewModel targetSubLine = targetMainLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).Last();
			ITableItemShapeLineViewModel mirroredMainLine = targetMainLine.ShapeLineMirroredViewModel;
			List<ITableItemShapeLineViewModel> componentCurve = new List<ITableItemShapeLineViewModel>();
			foreach (ITableItemShapeLineViewModel sourceMainLine in combineMainLines)
			{
				Boolean complete = true;
				
				if (sourceMainLine.SubTableItemShapeLineCollection.Any())
				{
					List<ITableItemShapeLineViewModel> insertedSubLines = new List<ITableItemShapeLineViewModel>();
					foreach (ITableItemShapeLineViewModel sourceSubLine in sourceMainLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex))
					{
						// If a sub-line cannot be inserted, the segments already copied from this
						// source are removed again, the source is neither emptied nor removed and
						// the merge stops.
						if (!Shaping.ShapeLineBusiness.InsertSubLine(targetSubLine, true, mirrored))
						{
							complete = false;
							Shaping.ShapeLineBusiness.Remove(insertedSubLines);
							break;
						}
						else
						{
							// The new sub line is found again as the last one by SortIndex, so
							// InsertSubLine is expected to place it after the current last sub
							// line.
							targetSubLine = targetMainLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).Last();
							insertedSubLines.Add(targetSubLine);
						}

						// The cloned source data would overwrite the mirror link, so the target's
						// own key is saved and written back.
						Key16 tempKey16 = targetSubLine.ShapeLineMirroredKey;
						(sourceSubLine.DataItem.PhxClone() as ITableItemRefBase).CopyTo(targetSubLine.DataItem, false);
						targetSubLine.ShapeLineMirroredKey = tempKey16;   // don't copy mirror key

                        // A sub line whose function differs from its main line's function can no
                        // longer follow the main line dynamically.
                        if (targetSubLine.ShapeLineFunctionType != targetMainLine.ShapeLineFunctionType)
                        {
                            targetSubLine.IsDynamicLineFunction = false;
                        }
						
						HandleCombinedAttributes(sourceSubLine,targetSubLine);

						ITableItemShapeLineViewModel mirroredSourceSubLine = sourceSubLine.ShapeLineMirroredViewModel;
						// combine IfShapeMirrorLines
						if (mirroredSourceSubLine != null &&
							mirroredMainLine != null)
						{
							// The last sub line of the mirrored main line is used as the
							// counterpart of the sub line just filled.
							ITableItemShapeLineViewModel mirroredTargetSubLine =mirroredMainLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).Last();
							Key16 tempKeyM = mirroredTargetSubLine.ShapeLineMirroredKey;
							(mirroredSourceSubLine.DataItem.PhxClone() as ITableItemRefBase).CopyTo(mirroredTargetSubLine.DataItem, false);
							mirroredTargetSubLine.ShapeLineMirroredKey = tempKeyM;   // don't copy mirror key

							if (mirroredTargetSubLine.ShapeLineFunctionType != mirroredMainLine.ShapeLineFunctionType)
							{
								mirroredTargetSubLine.IsDynamicLineFunction = false;
							}
							// When attributes are mirrored, the mirror side takes the target sub
							// line's attributes. Otherwise it merges its own source attributes.
							if (targetMainLine.ShapeElementDataViewModel.AttributesMirrorType ==
								MirrorKind.Mirrored)
							{
								targetSubLine.DataItem.CopyAttributesTo(mirroredTargetSubLine.DataItem);
							}
							else
							{

								HandleCombinedAttributes(mirroredSourceSubLine,mirroredTargetSubLine);
							}
						}
						Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(targetSubLine, SingleShapeDataViewModel.ShapeInputType);
					}
					if (complete)
					{
						// Only after every sub line was copied are the source's sub lines deleted,
						// so a partial copy never loses data.
						Shaping.ShapeLineBusiness.Remove(sourceMainLine.SubTableItemShapeLineCollection);
					}
					else
					{
						// A failed source ends the whole merge, so later sources stay untouched
						// and are not removed.
						break;
					}
				}
				else
				{
					// A source without sub lines becomes a single sub line of the target. If the
					// insert fails, the loop ends before the source is added to componentCurve.
					if (!Shaping.ShapeLineBusiness.InsertSubLine(targetSubLine, true, mirrored))
					{
						break;
					}
					targetSubLine = targetMainLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).Last();
					Key16 tempKey16 = targetSubLine.ShapeLineMirroredKey;
					(sourceMainLine.DataItem.PhxClone() as ITableItemRefBase).CopyTo(targetSubLine.DataItem, false);
					targetSubLine.ShapeLineMirroredKey = tempKey16;   // don't copy mirror key
					// The grading point key is cleared because two lines cannot share one grading
					// point.
					targetSubLine.GradingPointKey = Key16.Empty;      // but the key of the table item attribute ( you can't have more than one line with the same grading point)

					if (targetSubLine.ShapeLineFunctionType != targetMainLine.ShapeLineFunctionType)
					{
						targetSubLine.IsDynamicLineFunction = false;
					}

					// The collections are copied with ToList because items are removed while
					// iterating. Knitting ranges and shape marks are cleared here because the
					// Handle methods below move the source's own ones onto the target.
					foreach (IKnittingRangePlacementDataViewModel knittingRangeVM in targetSubLine.KnittingRangePlacementCollection.ToList())
					{
						targetSubLine.RemoveKnittingRangePlacementData(knittingRangeVM.KnittingRangePlacementData);
					}
					if (targetSubLine.DataItem.ShapeMarkKeys.Any())
					{
						targetSubLine.DataItem.ShapeMarkKeys = Array.Empty<Key16>();
					}

					HandleCombinedAttributes(sourceMainLine,targetSubLine);

					ITableItemShapeLineViewModel mirroredSourceSubLine = sourceMainLine.ShapeLineMirroredViewModel;
					// combine IfShapeMirrorLines
					if ((mirroredSourceSubLine != null)
						&& mirroredMainLine != null)
					{
						ITableItemShapeLineViewModel mirroredTargetSubLine = mirroredMainLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).Last();
						Key16 tempKeyM = mirroredTargetSubLine.ShapeLineMirroredKey;
						(mirroredSourceSubLine.DataItem.PhxClone() as ITableItemRefBase).CopyTo(mirroredTargetSubLine.DataItem, false);
						mirroredTargetSubLine.ShapeLineMirroredKey = tempKeyM;   // don't copy mirror key
						mirroredTargetSubLine.GradingPointKey = Key16.Empty;   // but the key of the table item attribute ( you can't have more than one line with the same grading point)

						if (mirroredTargetSubLine.ShapeLineFunctionType != mirroredMainLine.ShapeLineFunctionType)
						{
							mirroredTargetSubLine.IsDynamicLineFunction = false;
						}
						foreach (IKnittingRangePlacementDataViewModel knittingRangeVM in mirroredTargetSubLine.KnittingRangePlacementCollection.ToList())
						{
							mirroredTargetSubLine.RemoveKnittingRangePlacementData(knittingRangeVM.KnittingRangePlacementData);
						}
						if (mirroredTargetSubLine.DataItem.ShapeMarkKeys.Any())
						{
							mirroredTargetSubLine.DataItem.ShapeMarkKeys = Array.Empty<Key16>();
						}
						foreach (ITableItemShapeMarkViewModel shapeMark in mirroredTargetSubLine.TableItemShapeMarkCollection.ToList())
						{
							mirroredTargetSubLine.RemoveTableItemShapeMark(shapeMark);
						}
						if (targetMainLine.ShapeElementDataViewModel.AttributesMirrorType ==
						    MirrorKind.Mirrored)
						{
							targetSubLine.DataItem.CopyAttributesTo(mirroredTargetSubLine.DataItem);
						}
						else
						{
							HandleCombinedAttributes(mirroredSourceSubLine,mirroredTargetSubLine);
						}
					}
					Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(targetSubLine, SingleShapeDataViewModel.ShapeInputType);
				}
				if (complete)
				{
					componentCurve.Add(sourceMainLine);
				}
			}
			// Runs only when at least one source was merged. Shape marks are placed using the
			// recorded start positions.
			if (componentCurve.Any())   // nur wenn Zusammenfassung erfolgt ist
			{

				HandleKnittingRanges(targetMainLine, componentCurve, mirroredMainLine);
				HandleShapeMarks(targetMainLine, componentCurve, mirroredMainLine, startPositions);
				HandleGoreData(targetMainLine, componentCurve, mirroredMainLine);
				HandleControlDimensionings(targetMainLine, componentCurve, mirroredMainLine);
			}
			// The target's geometry is rebuilt even if nothing was merged. Removing an empty
			// componentCurve leaves the lines as they were.
			Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(targetMainLine, SingleShapeDataViewModel.ShapeInputType);
			Shaping.ShapeLineBusiness.Remove(componentCurve);
		}

		#endregion //private method
	}

}
