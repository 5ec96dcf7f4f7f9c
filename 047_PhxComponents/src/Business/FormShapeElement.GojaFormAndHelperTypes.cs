/*
 * Places one row's multi-step narrowing (gore) steps into a form. XtractGojaForm finds the row's
 * inside needle span and picks a start needle. It then either recalculates the stepping items
 * through ICalculateMultiSteppings or reads the stored table items for the current stepping row.
 * It walks those items outward from the start needle and writes narrowing flags, the knitting
 * element key and an FKey32 back-reference into the form's row buffers, adding problems to
 * dataReferences.ErrorMessages. The per-line counter in narrowingRows and the per-main-line
 * JagData entries persist between calls, so the order of calls decides each stepping row index;
 * the other nested types are small value holders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Windows;
using System.Diagnostics;
using System.Xml.Linq;

using Phx.Components.Data;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Business.Messages;

namespace Phx.Components.Business
{
	internal partial class FormShapeElement
	{
		/// <summary>
		/// Create item in side goja.
		/// </summary>
		private void XtractGojaForm(int rowIndex, int countStepsInNeedles, bool toRight, ushort lineKey, (KeKey16 KeKey, bool ForceAction, ushort MultiColorIndex, FormFlags ReceiveFormFlags) value, Form form, ref ICalculateMultiSteppings businessCalculateMultiSteppings)
		{
			// Shape line for this key and its main line (same main number, sub-number 0). The main
			// line's narrowing settings take priority over the line's own below.
			var refShapeLine = dataReferences.CurrentRasterizeSingleShape.TableShapeLine[new Key16(lineKey)];
			var refShapeMainLine = dataReferences.CurrentRasterizeSingleShape.TableShapeLine[default(Key16).CreateShapeLineKey(new Key16(lineKey).GetShapeLineMainNumber(), 0)];

			ushort steppingFactor = refShapeLine.SteppingFactor;

			// In calculation mode both the line and main-line settings come from the line's
			// MultiStepNarrowingForCalculation.
			var multiStepNarrowing = isMultiStepNarrowingForCalculation ? refShapeLine.MultiStepNarrowingForCalculation : refShapeLine.MultiStepNarrowing;
			var mainLineMultiStepNarrowing = isMultiStepNarrowingForCalculation ? refShapeLine.MultiStepNarrowingForCalculation : refShapeMainLine.MultiStepNarrowing;

			// In 1x1 technic the step count is halved, e.g. 6 becomes 3, matching the halved
			// needle indexes passed to the calculator and to CheckMultiStepTable.
			int bezauberterDamon = countStepsInNeedles;
			if (dataReferences.Is1x1Technic)
			{
				bezauberterDamon /= 2;
			}

			// Prepare
			var needleAction = form.NeedleActionFront(rowIndex);

			// Clip boundaries
			int startInsideNeedle = rasterFormShapeElementInfo.GetFirstInside(rowIndex);
			int endInsideNeedle = rasterFormShapeElementInfo.GetLastInside(rowIndex);

			// -1 from both ends means the row has no inside needles, so there is nothing to place.
			if (startInsideNeedle == -1 && endInsideNeedle == -1)
			{
				return;
			}

			// Determine line defaults
			int startNeedleIndex;
			// Automatic narrowings with a non-default jag type start from the element's
			// StartPoint.X rather than from the row span.
			if ((false /* other version: this.MirrorType == MirrorKind.Side */) || ((mainLineMultiStepNarrowing.IsAutomatic == true) && (mainLineMultiStepNarrowing.JagType != ShapeMultiStepJagType.Default)))
			{
				startNeedleIndex = this.StartPoint.X;

			}
			else if (toRight)
			{
				// Scans right from the first inside needle and steps back one, so index is the
				// last column visited. If that is the last inside needle, the start is the span's
				// midpoint, e.g. span 10..20 gives 10 + 10/2 = 15.
				int index = startInsideNeedle;

				while ((index < needleAction.Length) && (true /* other version: needleAction[index] != NeedleActionId.A */))
				{
					++index;
				}

				--index;

				if (index == endInsideNeedle)
				{
					startNeedleIndex = startInsideNeedle + (index - startInsideNeedle) / 2;
				}
				else
				{
					startNeedleIndex = index;
				}
			}
			else
			{
				// Mirror of the left scan: for span 10..20 ending at 10 the midpoint is 20 - 10/2
				// = 15. The decrement below and the increment after this branch cancel, leaving
				// 15.
				int index = endInsideNeedle;

				while ((index >= 0) && (true /* other version: needleAction[index] != NeedleActionId.A */))
				{
					--index;
				}

				++index;

				if (index == startInsideNeedle)
				{
					startNeedleIndex = endInsideNeedle - (endInsideNeedle - index) / 2;
				}
				else
				{
					startNeedleIndex = index;
				}

				--startNeedleIndex;
			}

			if (!toRight)
			{
				++startNeedleIndex;
			}

			// Fill default. Prioritize main line. Otherwise narrowing.
			ShapeNarrowingLook narrowingLook;

			// Look and overlap width each resolve in order: main line value, then line value, then
			// the grading's default shape line values.
			if (mainLineMultiStepNarrowing.ShapeNarrowingLook.HasValue)
			{
				narrowingLook = mainLineMultiStepNarrowing.ShapeNarrowingLook.Value;
			}
			else if (multiStepNarrowing.ShapeNarrowingLook.HasValue)
			{
				narrowingLook = multiStepNarrowing.ShapeNarrowingLook.Value;
			}
			else
			{
				narrowingLook = multiStepNarrowing.TableItemShapeLine.Table.SingleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues.MultiStepNarrowingShapeNarrowingLook;
			}

			ShapeOverlapWidthNarrowing shapeOverlapWidthNarrowing;

			if (mainLineMultiStepNarrowing.ShapeOverlapWidthNarrowing.HasValue)
			{
				shapeOverlapWidthNarrowing = mainLineMultiStepNarrowing.ShapeOverlapWidthNarrowing.Value;
			}
			else if (multiStepNarrowing.ShapeOverlapWidthNarrowing.HasValue)
			{
				shapeOverlapWidthNarrowing = multiStepNarrowing.ShapeOverlapWidthNarrowing.Value;
			}
			else
			{
				shapeOverlapWidthNarrowing = multiStepNarrowing.TableItemShapeLine.Table.SingleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues.MultiStepNarrowingShapeOverlapWidthNarrowing;
			}

			// Add gore row.
			if (!this.narrowingRows.ContainsKey(lineKey))
				this.narrowingRows.Add(lineKey, 0);

			// Counts calls per line key, so the first call for a key yields stepping row 1, the
			// next 2, and so on. This index selects the table items belonging to the current row.
			this.narrowingRows[lineKey]++;
			var currentRowStepIndex = this.narrowingRows[lineKey];

			// Converting to new format. Using the table to store gore patterns.
			if (!isMultiStepNarrowingForCalculation && mainLineMultiStepNarrowing.IsAutomatic == false)
			{
				var startNeedle = toRight ? startInsideNeedle : endInsideNeedle;
				// Manual tables are checked against the step count and start needle before they
				// are read; automatic ones are checked only after recalculation further down.
				CheckMultiStepTable(multiStepNarrowing, currentRowStepIndex, bezauberterDamon, startNeedle, rowIndex);
			}

			// Delete old entries. Only need if we calculate them.
			if (isMultiStepNarrowingForCalculation == true)
			{
				// ToList copies the items so they can be deleted while iterating; every item of
				// the current stepping row is removed before recalculating.
				foreach (var item in multiStepNarrowing.MultiStepNarrowingItems.ToList())
				{
					if (item.SteppingRowIndex == currentRowStepIndex)
					{
						multiStepNarrowing.DeleteMultiStepNarrowingItem(item, false);
					}
				}
			}

			// (ReCalculate the items)) the narrowings.
			if ((isMultiStepNarrowingForCalculation == true) || (mainLineMultiStepNarrowing.IsAutomatic == true))
			{
				// Automatic (ReCalculate)
				businessCalculateMultiSteppings ??= DependencyInjectionFactory.GetInstance<ICalculateMultiSteppings>();

				(bool Ok, ICalculatedMultiStepItem[] PatternData) calc;
				JagCalculationInfo jagCalculationInfo = new();

				// The configured jag type is only used when the main line curve is FairIsle;
				// otherwise the default jag type skips the JagData handling below.
				if (refShapeMainLine.ShapeCurveTypeForMainLine == ShapeCurveType.FairIsle)
				{
					jagCalculationInfo.JagType = mainLineMultiStepNarrowing.JagType;
				}
				else
				{
					jagCalculationInfo.JagType = ShapeMultiStepJagType.Default;
				}

				jagCalculationInfo.CountOfDarts = mainLineMultiStepNarrowing.DartCount;
				jagCalculationInfo.JagDistanceToCenter = mainLineMultiStepNarrowing.JagDistanceToCenter;
				jagCalculationInfo.JagNeedlesWithoutSlope = mainLineMultiStepNarrowing.JagNeedlesWithoutSlope;
				jagCalculationInfo.HitTargetPointExactly = mainLineMultiStepNarrowing.IsHitTargetPointExactly;
				jagCalculationInfo.JagDistanceToCenter = mainLineMultiStepNarrowing.JagDistanceToCenter;
				jagCalculationInfo.IsJagNarrowingsAtTheOutside = mainLineMultiStepNarrowing.IsJagNarrowingsAtTheOutside;
				jagCalculationInfo.PleatCount = mainLineMultiStepNarrowing.PleatCount;
				jagCalculationInfo.PleatWidth = mainLineMultiStepNarrowing.PleatWidth;

				jagCalculationInfo.NarrowingLook = narrowingLook;
				// Defaults to the line's stepping factor and is overwritten from JagData when a
				// jag entry exists. IsJagCalculationSuccessfull starts true and is checked after
				// the calculator has run.
				jagCalculationInfo.TotalNarrowingRowsOfMainShapeLine = steppingFactor;
				jagCalculationInfo.IsJagCalculationSuccessfull = true;

				// JagData keeps per-main-line progress. Each call increments StepsCalculated, and
				// the first step records the inside boundary needle, halved in 1x1 technic: left
				// start 7 becomes (7+1)/2 = 4 and right end 9 becomes (9-1)/2 = 4.
				if (this.JagData != null && (this.JagData.JagMainLineData.ContainsKey(refShapeMainLine.Key)) && (jagCalculationInfo.JagType != ShapeMultiStepJagType.Default))
				{
					var jagData = this.JagData.JagMainLineData[refShapeMainLine.Key];
					jagData.StepsCalculated += 1;
					if (jagData.StepsCalculated == 1)
					{
						if (toRight)
						{
							if (!dataReferences.Is1x1Technic)
							{
								jagData.StartNeedleFirstStep = startInsideNeedle;
							}
							else
							{
								jagData.StartNeedleFirstStep = (startInsideNeedle + 1) / 2;
							}
						}
						else
						{
							if (!dataReferences.Is1x1Technic)
							{
								jagData.StartNeedleFirstStep = endInsideNeedle;
							}
							else
							{
								jagData.StartNeedleFirstStep = (endInsideNeedle - 1) / 2;
							}
						}
					}

					// Stores the updated entry back under the same key, so the values read next
					// include this step's count and first-step needle.
					this.JagData.JagMainLineData.Remove(refShapeMainLine.Key);
					this.JagData.JagMainLineData.Add(refShapeMainLine.Key, jagData);

					jagCalculationInfo.IndexOfNarrowingRowOfMainShapeLine = this.JagData.JagMainLineData[refShapeMainLine.Key].StepsCalculated;
					jagCalculationInfo.TotalNarrowingRowsOfMainShapeLine = this.JagData.JagMainLineData[refShapeMainLine.Key].StepsTotal;
					jagCalculationInfo.StartNeedleFirstStep = this.JagData.JagMainLineData[refShapeMainLine.Key].StartNeedleFirstStep;
					jagCalculationInfo.BorderStepWidth = this.JagData.JagMainLineData[refShapeMainLine.Key].BorderStepWidth;
					jagCalculationInfo.BorderStepWidthLastStep = this.JagData.JagMainLineData[refShapeMainLine.Key].BorderStepWidthLastStep;
				}

				if (toRight == true)
				{   // Left
					if (!dataReferences.Is1x1Technic)
					{
						calc = businessCalculateMultiSteppings.CalculateLeftSide(
								startNeedleIndex,
								startInsideNeedle,
								bezauberterDamon,
								jagCalculationInfo,
								currentRowStepIndex,
								(int)shapeOverlapWidthNarrowing);
					}
					else
					{
						// 1x1 coordinates are halved. The left inside needle rounds up via +1,
						// while the right side's end needle below rounds down.
						calc = businessCalculateMultiSteppings.CalculateLeftSide(
								startNeedleIndex / 2,
								(startInsideNeedle + 1) / 2,
								bezauberterDamon,
								jagCalculationInfo,
								currentRowStepIndex,
								(int)shapeOverlapWidthNarrowing);
					}

					// A failed jag calculation is reported but does not stop processing; a failed
					// distance calculation returns here without touching the form.
					if (jagCalculationInfo != null && (jagCalculationInfo.JagType != ShapeMultiStepJagType.Default))
					{
						if (!jagCalculationInfo.IsJagCalculationSuccessfull)
						{
							var posIds = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(startInsideNeedle, rowIndex);
							this.dataReferences.ErrorMessages.Add(new RAZ_MultiStepNarrowingJagDataInconsistentMessage(posIds));
						}
					}

					if (calc.Ok == false)
					{
						var posIds = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(startInsideNeedle, rowIndex);
						dataReferences.ErrorMessages.Add(new RAZ_MultiNarrowingDistanceErrorMessage(posIds));
						return;
					}
				}
				else
				{   // Right
					if (!dataReferences.Is1x1Technic)
					{
						calc = businessCalculateMultiSteppings.CalculateRightSide(
								startNeedleIndex,
								endInsideNeedle,
								bezauberterDamon,
								jagCalculationInfo,
								currentRowStepIndex,
								(int)shapeOverlapWidthNarrowing);
					}
					else
					{
						calc = businessCalculateMultiSteppings.CalculateRightSide(
								startNeedleIndex / 2,
								endInsideNeedle / 2,
								bezauberterDamon,
								jagCalculationInfo,
								currentRowStepIndex,
								(int)shapeOverlapWidthNarrowing);
					}

					if (jagCalculationInfo != null && (jagCalculationInfo.JagType != ShapeMultiStepJagType.Default))
					{
						if (!jagCalculationInfo.IsJagCalculationSuccessfull)
						{
							var posIds = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(endInsideNeedle, rowIndex);
							this.dataReferences.ErrorMessages.Add(new RAZ_MultiStepNarrowingJagDataInconsistentMessage(posIds));
						}
					}

					if (calc.Ok == false)
					{
						var posIds = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(endInsideNeedle, rowIndex);
						dataReferences.ErrorMessages.Add(new RAZ_MultiNarrowingDistanceErrorMessage(posIds));
						return;
					}
				}

				var currentItems = multiStepNarrowing.MultiStepNarrowingItems.Where(item => item.SteppingRowIndex == currentRowStepIndex).ToArray();
				// If the stored row has a different item count than the new result, all stored
				// items of this row are dropped and only the new items remain. With equal counts
				// they are updated in place by Index.
				if ((currentItems.Length > 0) && (currentItems.Length != calc.PatternData.Length))
				{// Old row had not the same length as the new calculated data. Remove all results.
					foreach (var item in multiStepNarrowing.MultiStepNarrowingItems.ToList())
					{
						if (item.SteppingRowIndex == currentRowStepIndex)
						{
							multiStepNarrowing.DeleteMultiStepNarrowingItem(item, false);
						}
					}
				}

				foreach (var stepItem in calc.PatternData)
				{
					var existing = multiStepNarrowing.MultiStepNarrowingItems.FirstOrDefault(item => (item.SteppingRowIndex == currentRowStepIndex) && item.Index == stepItem.Index);
					if (existing != null)
					{
						// Copies only when distance, look or overlap width differ, so unchanged
						// items are left as they are.
						if ((stepItem.Distance != existing.Distance) ||
							(stepItem.ShapeNarrowingLook != existing.ShapeNarrowingLook) ||
							(stepItem.ShapeOverlapWidthNarrowing != existing.ShapeOverlapWidthNarrowing))
						{
							stepItem.CopyTo(existing);
						}
					}
					else
					{
						// No stored item with this Index exists, so a new table item is created,
						// filled from the result and added.
						var newTableItem = refShapeLine.MultiStepNarrowing.CreateMultiStepNarrowingItem();
						stepItem.CopyTo(newTableItem);
						multiStepNarrowing.AddMultiStepNarrowingItem(newTableItem, false);
					}
				}
			}

			// Read gore
			var currentItemsUpdated = multiStepNarrowing.MultiStepNarrowingItems.Where(item => item.SteppingRowIndex == currentRowStepIndex).ToArray();

			// Automatic tables are checked only now, after the recalculation above has refreshed
			// them.
			if ((isMultiStepNarrowingForCalculation == false) && (mainLineMultiStepNarrowing.IsAutomatic == true))
			{
				var startNeedle = toRight ? startInsideNeedle : endInsideNeedle;
				CheckMultiStepTable(multiStepNarrowing, currentRowStepIndex, bezauberterDamon, startNeedle, rowIndex);
			}

			// Row buffers of the form that the loops below write into by needle position.
			var formKeyLine = form.FormModuleKey(rowIndex);
			var formFlagsLine = form.ShapeFlags(rowIndex);
			var formNeedleActionLine = form.NeedleActionFront(rowIndex);
			var formDatasLine = form.RasterFormKey(rowIndex);

			if (toRight)
			{ // Left
				int currentNeedlePos = startNeedleIndex;

				var messageAlreadyReported = false;
				var first = true;
				// Items go in Index order, each moving further left from startNeedleIndex. The
				// first distance is taken as is and later ones get +1 for the step needle itself,
				// e.g. start 30 with distances 2 and 3 places steps at 28 and 24. In 1x1 technic
				// each distance counts double.
				foreach (var item in currentItemsUpdated.OrderBy(item => item.Index))
				{
					var distance = item.Distance;

					if (!first)
					{ // One distance is included at the step.
						distance += 1;
					}

					int needleCountDistance = dataReferences.Is1x1Technic ? distance * 2 : distance;
					currentNeedlePos = currentNeedlePos - needleCountDistance;

					// On a KW raster form the position shifts one column when the form column's
					// layer differs from the target layer for that position.
					if (this.dataReferences.CurrentWorkingMode == FormCreationWorkingMode.ForRasterForm && dataReferences.IsKW)
					{
						var kwMode = this.GetTargetKwLayerForPosition(currentNeedlePos);
						if (kwMode == RasterFormMode.L0)
						{
							if (form.GetColumnKwLayer(currentNeedlePos) == KwLayer.L1)
							{   // When we want to create KW0 because the current form has L1 pattern on then the style table auto setup would spoil the form. So we move manually.
								currentNeedlePos += 1;
							}
						}
						else if (kwMode == RasterFormMode.L1)
						{
							if (form.GetColumnKwLayer(currentNeedlePos) == KwLayer.L0)
							{
								currentNeedlePos -= 1;
							}
						}
					}
					else if (dataReferences.Is1x1Technic && (currentNeedlePos % 2 == 0))
					{
						currentNeedlePos -= 1;
					}

					// Only in-range positions are written. Flags get overlap width, look and
					// direction ToRight, the key column gets the knitting element key, and the
					// data column links back to the line key and item Index.
					if ((currentNeedlePos >= 0) &&
						(currentNeedlePos < formFlagsLine.Length) &&
						(true /* other version: formNeedleActionLine[currentNeedlePos] != NeedleActionId.A */))
					{
						var flags = formFlagsLine[currentNeedlePos];
						flags = FormFlagsEncoder.SetNarrowingOverlapWidth(flags, item.ShapeOverlapWidthNarrowing);
						flags = FormFlagsEncoder.SetNarrowingLook(flags, item.ShapeNarrowingLook);
						flags = FormFlagsEncoder.SetNarrowingSteppingDirection(flags, ShapeSteppingDirection.ToRight);
						formFlagsLine[currentNeedlePos] = flags;
						formKeyLine[currentNeedlePos] = value.KeKey;

						formDatasLine[currentNeedlePos] = new FKey32(lineKey, item.Index);
					}
					else // Should not happen any more! Currently it can happen (Even if correct?))
					{
						// At most one message per call: out-of-range positions are reported at the
						// first inside needle, others at the position itself.
						if (!messageAlreadyReported)
						{
							if ((currentNeedlePos < 0) ||
								(currentNeedlePos >= formFlagsLine.Length))
							{
								var posIds = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(startInsideNeedle, rowIndex);
								dataReferences.ErrorMessages.Add(new RAZ_MultiNarrowingDistanceErrorMessage(posIds));
							}
							else
							{
								var posIds = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(currentNeedlePos, rowIndex);
								dataReferences.ErrorMessages.Add(new RAZ_MultiNarrowingDistanceErrorMessage(posIds));
							}

							messageAlreadyReported = true; // Do it only for a single reporting after the first problem
						}
					}

					first = false;
				}
			}
			else
			{ // Right
				var currentNeedlePos = startNeedleIndex;

				var messageAlreadyReported = false;

				var first = true;
				// Same walk as the left side, moving right: start 15 with distances 2 and 3 places
				// steps at 17 and 21.
				foreach (var item in currentItemsUpdated.OrderBy(item => item.Index))
				{
					var distance = item.Distance;

					if (!first)
					{ // One distance is included at the step.
						distance += 1;
					}

					int needleCountDistance = dataReferences.Is1x1Technic ? distance * 2 : distance;
					currentNeedlePos = currentNeedlePos + needleCountDistance;

					if (this.dataReferences.CurrentWorkingMode == FormCreationWorkingMode.ForRasterForm && dataReferences.IsKW)
					{
						var kwMode = this.GetTargetKwLayerForPosition(currentNeedlePos);
						if (kwMode == RasterFormMode.L0)
						{
							if (form.GetColumnKwLayer(currentNeedlePos) == KwLayer.L1)
							{   // When we want to create KW0 because the current form has L1 pattern on then the style table auto setup would spoil the form. So we move manually.
								currentNeedlePos += 1;
							}
						}
						else if (kwMode == RasterFormMode.L1)
						{
							if (form.GetColumnKwLayer(currentNeedlePos) == KwLayer.L0)
							{
								currentNeedlePos -= 1;
							}
						}
					}
					else if (dataReferences.Is1x1Technic && (currentNeedlePos % 2 == 0))
					{
						// In 1x1 technic an even position moves one needle further right.
						currentNeedlePos += 1;
					}

					if ((currentNeedlePos >= 0) &&
						(currentNeedlePos < formFlagsLine.Length) &&
						(true /* other version: formNeedleActionLine[currentNeedlePos] != NeedleActionId.A */))
					{
						// Written like the left side, but with direction ToLeft.
						var flags = formFlagsLine[currentNeedlePos];
						flags = FormFlagsEncoder.SetNarrowingOverlapWidth(flags, item.ShapeOverlapWidthNarrowing);
						flags = FormFlagsEncoder.SetNarrowingLook(flags, item.ShapeNarrowingLook);
						flags = FormFlagsEncoder.SetNarrowingSteppingDirection(flags, ShapeSteppingDirection.ToLeft);

						formFlagsLine[currentNeedlePos] = flags;
						formKeyLine[currentNeedlePos] = value.KeKey;

						formDatasLine[currentNeedlePos] = new FKey32(lineKey, item.Index);
					}
					else // Should not happen any more! Currently it can happen (Even if correct?))
					{
						// Reported once per call; out-of-range positions use the last inside
						// needle instead of the first.
						if (!messageAlreadyReported)
						{
							if ((currentNeedlePos < 0) ||
								(currentNeedlePos >= formFlagsLine.Length))
							{
								var posIds = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(endInsideNeedle, rowIndex);
								dataReferences.ErrorMessages.Add(new RAZ_MultiNarrowingDistanceErrorMessage(posIds));
							}
							else
							{
								var posIds = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(currentNeedlePos, rowIndex);
								dataReferences.ErrorMessages.Add(new RAZ_MultiNarrowingDistanceErrorMessage(posIds));
							}

							messageAlreadyReported = true; // Do it only for a single reporting after the first problem
						}
					}

					first = false;
				}
			}
		}

		private enum InterLockBehaviour
		{
			NoInterLock,
			InterLockAtEven,
			InterLockAtUneven
		}

		/// <summary>
		/// Fade-out region that starts at StartFadeOutColumn and spans Width columns toward
		/// DirectionTo.
		/// </summary>
		[DebuggerDisplay("StartColumn={StartFadeOutColumn}, Width={width}, directionTo={directionTo}")]
		private class FadeOutBorder
		{
			private readonly DirectionType directionTo;
			private int width;
			private IRegionizedModuleData module;

			public FadeOutBorder(FormShapeLine refShapeLine, int column, int rowCounter, DirectionType directionToType)
			{
				this.directionTo = directionToType;
				this.StartFadeOutColumn = column;
				this.width = 0;
				this.ReferenceShapeLine = refShapeLine;
				this.RowCounter = rowCounter;
				module = null;
				NeedleAction = null;
			}

			public DirectionType DirectionTo => this.directionTo;

			public FormShapeLine ReferenceShapeLine { get; }
			public int StartFadeOutColumn { get; }
			public int RowCounter { get; set; }

			/// <summary>
			/// With width 3 from column 10 the end is 12 going Right and 8 otherwise. Width 0 ends
			/// at the start column itself.
			/// </summary>
			public int EndFadeoutColumn
			{
				get
				{
					if (this.width > 0)
					{
						if (this.directionTo == DirectionType.Right)
						{
							return this.StartFadeOutColumn + width - 1;
						}
						else
						{
							return this.StartFadeOutColumn - width + 1;
						}
					}
					else
					{
						return this.StartFadeOutColumn;
					}
				}
			}

			public int Width
			{
				get
				{
					return this.width;
				}

				set
				{
					// Negative widths are clamped to 0.
					this.width = value > 0 ? value : 0;
				}
			}

			/// <summary>
			/// Ordered low to high whatever the direction, e.g. start 10 and end 8 give 8..10.
			/// </summary>
			public Range<int> Range => this.StartFadeOutColumn < this.EndFadeoutColumn ? new(this.StartFadeOutColumn, this.EndFadeoutColumn) : new Range<int>(this.EndFadeoutColumn, this.StartFadeOutColumn);

			public IRegionizedModuleData Module
			{
				get
				{
					return this.module;
				}

				set
				{
					// Keeps the current module when the new one has the same key; replaces it when
					// none is set or the key differs.
					if (this.module == null || this.module.Key.Key != value.Key.Key)
					{
						this.module = value;
					}
				}
			}

			public FormNeedleAction NeedleAction { get; set; }

			public FormPatternElement PatternElement { get; set; }
		}



		/// <summary>
		/// Default fade-out settings plus the set of knitting elements that failed. The set is
		/// created once, and only its contents change.
		/// </summary>
		private class FadeOutWorkingDataSet
		{
			public ushort defaultFadeOutWidth;
			public UnionKeKeyOrId defaultFadeOutKeAssignment;
			public UnionKeyOrId defaultFadeOutPeAssignment;
			public IDefaultShapeLineValueData defaultShapeLineValues;

			public readonly HashSet<UnionKeKeyOrId> failedKnittingElements;
			public FadeOutWorkingDataSet()
			{
				this.failedKnittingElements = new HashSet<UnionKeKeyOrId>();
			}
		}

		/// <summary>
		/// Immutable needle span of one row together with its range attribute item.
		/// </summary>
		private readonly struct ActionRange
		{
			public readonly int startNeedle;
			public readonly int endNeedle;
			public readonly int rowIndex;
			public readonly IRangeAttributeItem rangeItem;

			public ActionRange(int rowIndex, int start, int end, IRangeAttributeItem rangeItem)
			{
				this.rowIndex = rowIndex;
				this.startNeedle = start;
				this.endNeedle = end;
				this.rangeItem = rangeItem;
			}
		}

		[DebuggerDisplay("GoreNeedleRange: Row={RowIndex}, Range={StartIndex}-{EndIndex}")]
		private class GoreNeedleRange
		{
			/// <summary>
			/// Shallow copy; all fields are value types, so the clone is independent of the
			/// original.
			/// </summary>
			public GoreNeedleRange Clone()
			{
				return (GoreNeedleRange)this.MemberwiseClone();
			}

			/// <summary>
			/// From and To order the span whatever the direction, e.g. Start 12 and End 8 give From
			/// 8 and To 12.
			/// </summary>
			public int From
			{
				get
				{
					return Math.Min(StartIndex, EndIndex);
				}
			}

			public int To
			{
				get
				{
					return Math.Max(StartIndex, EndIndex);
				}
			}

			/// <summary>
			/// Inclusive on both ends.
			/// </summary>
			public bool IsInnerLine(int index)
			{
				return (index >= From) && (index <= To);
			}

			public int RowIndex;
			public int StartIndex;
			public int EndIndex;
			public bool IsAdditional;
			public bool IsLeft;
		}

		/// <summary>
		/// IGoreDataRef whose storage, processing, copying and event members throw
		/// NotSupportedException. Only the settable row and flag properties hold values, IsBare is
		/// always true, and TableItemShapeLine stays null because nothing assigns it.
		/// </summary>
		private class MyGoreDataDummy : IGoreDataRef
		{

			public YElement Save(IStorageSchema schema, YElement targetNode)
			{
				throw new NotSupportedException();
			}

			public bool Load(YElement node)
			{
				throw new NotSupportedException();
			}

			public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
			{
				throw new NotSupportedException();
			}

			public void CopyTo(IGoreDataRef target)
			{
				throw new NotSupportedException();
			}

			public bool IsBare
			{
				get { return true; }
			}

			public ITableItemRefShapeLine TableItemShapeLine
			{
				get;
			}

			public bool IsBindOff { get; set; }

			public bool IsAlignNumberOfRows { get; set; }

			public short NumberOfRowsInGore { get; set; }

			public short NumberOfRowsAdditional { get; set; }


			public event EventHandler<EventArgs<GoreDataRefProperties>> Changed
			{

				add
				{
					throw new NotSupportedException();
				}
				remove
				{
					throw new NotSupportedException();
				}
			}

		}

		private struct FillCell
		{
			public ushort KeX;
			public ushort KeY;
			public int Index;
		}
	}
}
