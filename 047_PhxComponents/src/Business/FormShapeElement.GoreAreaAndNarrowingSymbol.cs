/*
 * Marks the needle ranges of a gore in a form's rows and attaches a bind-off knitting element to
 * the gore's last row. DrawGoreAreaOfLine first appends extra rows to the per-row range list. It
 * then clears needles and colors in the gore body, applies the shapes' last-row color to the
 * trailing rows, and resolves the bind-off module whose key it writes into that last row. It reads
 * and updates shared instance state: dataReferences, colorOfShapesLastRow,
 * mainShapeLineInterlockRows and bindOffKeys. WriteNarrowingSymbol stores its flag in a field
 * before handing a context to GetNarrowingPositions. CheckMultiStepTable sums step widths for one
 * stepping row and reports a mismatch once per JagData.
 */
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
//using static Phx.Components.Business.BusinessErrorMessages;
//using static Phx.Components.Business.RasterizeHelper;

namespace Phx.Components.Business
{
	/// <summary>
	/// A prepared Form
	/// </summary>
	internal partial class FormShapeElement
	{
		/// <summary>
		/// goreNeedleRangesPerRow must not be empty, because Last() throws on an empty list. The
		/// list is changed in place: the appended additional ranges stay in the caller's list. Each
		/// range whose RowIndex is at or beyond NrOfRows causes exactly one row to be inserted, so
		/// such indexes must follow one another in ascending order to match the inserted rows.
		/// </summary>
		private void DrawGoreAreaOfLine(ushort mainIndex, List<GoreNeedleRange> goreNeedleRangesPerRow, IPatternElementStateData formStateData)
		{
			/// <summary>
			/// A horizontal gore needle is on same mainNumber as the calling lines
			/// </summary>
			bool IsHorizonalGore(int rowIndex, int needleIndex, ushort currentMainIndex, bool isSameLine)
			{
				// Returns true only when the needle has a non-zero key, the key passes the
				// main-number test, and GetLine resolves that key to a line whose function type is
				// Gore. The bottom keys of rowIndex are checked first, then the top keys of the
				// previous row.
				var row = formStateData.GetRowByIndex(rowIndex);
				row.GetOrDefault<INeedleDataShapeLineKeyBottom>(NeedleDataKind.ShapeLineKeyBottom).TryGetInternalBuffer(out Key16[] keysOfRowBottom);

				// A zero key means no shape line is recorded on this needle, so the bottom check
				// is skipped.
				if (keysOfRowBottom[needleIndex].Key != 0)
				{
					// && binds tighter than ||, so this reads as (isSameLine and equal main
					// number) or (not isSameLine and different main number).
					if(isSameLine && keysOfRowBottom[needleIndex].GetShapeLineMainNumber() == currentMainIndex ||
						!isSameLine && keysOfRowBottom[needleIndex].GetShapeLineMainNumber() != currentMainIndex)
					{
						var myLine = GetLine(keysOfRowBottom[needleIndex].Key);
						if (myLine != null && myLine.TableItemShapeLine.ShapeLineFunctionType == ShapeLineFunctionType.Gore)
						{
							return true;
						}
					}
				}

				// A gore line can be recorded either as the bottom key of this row or as the top
				// key of the row before it, so both are tested before returning false.
				row = formStateData.GetPreviousRow(row);
				row.GetOrDefault<INeedleDataShapeLineKeyTop>(NeedleDataKind.ShapeLineKeyTop).TryGetInternalBuffer(out Key16[] keysOfRowTop);
				if (keysOfRowTop[needleIndex].Key != 0)
				{
					if (isSameLine && keysOfRowTop[needleIndex].GetShapeLineMainNumber() == currentMainIndex ||
						!isSameLine && keysOfRowTop[needleIndex].GetShapeLineMainNumber() != currentMainIndex)
					{
						var myLine = GetLine(keysOfRowTop[needleIndex].Key);
						if (myLine != null && myLine.TableItemShapeLine.ShapeLineFunctionType == ShapeLineFunctionType.Gore)
						{
							return true;
						}
					}
				}

				return false;
			}

			// For each listed needle, data from previousRow is carried into currentRow. Needles
			// flagged BasicGore in the previous row only receive the shapes' last-row color. For
			// other needles the form module key is moved and both color indices are copied. Only
			// the previous row's form module key buffer is made writeable, because that is the one
			// value cleared there.
			void MoveAndDuplicateDataToAdditionRow(IRowData currentRow, IRowData previousRow, IReadOnlyList<int> needleIndexesToMoveOrDuplicateToAdditionRows) // FFS-6089
			{
				var rowPreviousFormModuleKey = previousRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
				var rowPreviousForeColor = previousRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
				var rowPreviousBackColor = previousRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
				var rowPreviousFormFlags = previousRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags);

				var rowCurrentFormModuleKey = currentRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
				var rowCurrentForeColor = currentRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
				var rowCurrentBackColor = currentRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();

				foreach (var needleIndex in needleIndexesToMoveOrDuplicateToAdditionRows)
				{
					// See FormRow.cs, FillGoreKeys( .) | If one is from shape lines or gore line, we don't copy formkey or colorindices
					if ((rowPreviousFormFlags[needleIndex] & FormFlags.BasicGore) != 0 
					    || false /* other version: (rowPreviousFormFlags[needleIndex] & (FormFlags.Pocket_Start | FormFlags.Pocket_End)) != 0 */) 
					{
						// A zero key in colorOfShapesLastRow means no color is set, so the gore
						// needle keeps its current colors.
						if (colorOfShapesLastRow.Key != 0)
						{
							// Set forecolor to up or down color
							rowCurrentForeColor[needleIndex] = colorOfShapesLastRow;
							rowCurrentBackColor[needleIndex] = colorOfShapesLastRow;
						}
						continue;
					}

					// The key is moved rather than copied, so after this step it exists only in
					// the current row.
					if (rowPreviousFormModuleKey[needleIndex].Key != 0)
					{
						// Move form module key from previous row to current row Else the below things are not easily possible.
						rowCurrentFormModuleKey[needleIndex] = rowPreviousFormModuleKey[needleIndex];
						rowPreviousFormModuleKey[needleIndex] = KeKey16.Empty;
					}

					// Colors are copied, not moved: the previous row keeps its own color indices.
					if (rowPreviousForeColor[needleIndex].Key != 0)
					{
						rowCurrentForeColor[needleIndex] = rowPreviousForeColor[needleIndex];
					}

					if (rowPreviousBackColor[needleIndex].Key != 0)
					{
						rowCurrentBackColor[needleIndex] = rowPreviousBackColor[needleIndex];
					}
				}

				// The writeable buffers are written back with Set only when they changed, so
				// untouched data kinds are not rewritten.
				if (rowPreviousFormModuleKey.IsModified)
				{
					previousRow.Set(NeedleDataKind.FormModuleKey, rowPreviousFormModuleKey);
				}
				if (rowCurrentFormModuleKey.IsModified)
				{
					currentRow.Set(NeedleDataKind.FormModuleKey, rowCurrentFormModuleKey);
				}

				if (rowCurrentForeColor.IsModified)
				{
					currentRow.Set(NeedleDataKind.ColorIndexFront, rowCurrentForeColor);
				}

				if (rowCurrentBackColor.IsModified)
				{
					currentRow.Set(NeedleDataKind.ColorIndexRear, rowCurrentBackColor);
				}
			}

			// The main shape line is looked up by a key built from mainIndex. If the line is not
			// gore knitting, or its gore data is null, temporaryEmptyGore is used so the row
			// counts below can still be read.
			var mainShapeLine = dataReferences.CurrentRasterizeSingleShape.TableShapeLine[Key16.Empty.CreateShapeLineKey(mainIndex)];
			var mainLineGoreData = mainShapeLine.IsGoreKnitting ? mainShapeLine.GoreDataForMainLine : temporaryEmptyGore;

			mainLineGoreData ??= temporaryEmptyGore;

			mainShapeLineInterlockRows[mainShapeLine.Key] = 0;

			var currentIndex = 0;

			// We need to define an equal number of rows for the left and right. (G-Patche vs. Fabrix)
			var startIndexOfBindOff = -1;
			var lastOfList = goreNeedleRangesPerRow.Last();
			// Appends NumberOfRowsAdditional clones of the last range on consecutive rows.
			// Example: last RowIndex 40 with two additional rows gives rows 41 and 42, and
			// startIndexOfBindOff becomes 41. With zero additional rows, startIndexOfBindOff stays
			// -1.
			for (var i = 1; i <= mainLineGoreData.NumberOfRowsAdditional; i++)
			{
				var myClone = lastOfList.Clone();
				myClone.RowIndex += i;

				if (startIndexOfBindOff == -1)
				{
					startIndexOfBindOff = myClone.RowIndex;
				}

				myClone.IsAdditional = true;
				goreNeedleRangesPerRow.Add(myClone);
			}

			var rowIndexMax = goreNeedleRangesPerRow.Count - mainLineGoreData.NumberOfRowsInGore - mainLineGoreData.NumberOfRowsAdditional; // (all : 16, 2-3-4): 16:(1 part)

			foreach (var goreOnRow in goreNeedleRangesPerRow)
			{
				IRowData currentRow;

				// A range past the current last row inserts one row near the end and then fetches
				// it by the range's RowIndex.
				if (goreOnRow.RowIndex >= formStateData.NrOfRows)
				{
					formStateData.InsertRows(formStateData.NrOfRows - 1, 1, true, false, false);
					currentRow = formStateData.GetRowByIndex(goreOnRow.RowIndex);
					// change the action of this row to H.

					var currentRowActionFront = currentRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
					var currentRowActionRear = currentRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

					// other version: currentRowActionFront.Fill(0, currentRowActionFront.Length, NeedleActionId.H);
					// other version: currentRowActionRear.Fill(0, currentRowActionRear.Length, NeedleActionId.H);
					currentRow.Set(NeedleDataKind.NeedleActionFront, currentRowActionFront);
					currentRow.Set(NeedleDataKind.NeedleActionRear, currentRowActionRear);
				}
				else
				{
					currentRow = formStateData.GetRowByIndex(goreOnRow.RowIndex);
				}

				// Tags the row with its range under the left or right key. The second pass reads
				// the opposite side's tag from the previous row.
				currentRow.MetaData.SetCustomMetaData(goreOnRow.IsLeft ? GoreNeedleAreaLeft : GoreNeedleAreaRight, new CustomMetaDataItem() { Value = goreOnRow });

				var rowActionFront = currentRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
				var rowActionRear = currentRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
				var rowForeColor = currentRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
				var rowBackColor = currentRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
				var rowFormFlags = currentRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();

				// currentIndex is the position in the list, not a row index. Body rows set every
				// needle from From to To inclusive to Not, mark both colors ReservedForDelete, and
				// add the gore flag.
				if (currentIndex < rowIndexMax)
				{
					for (var i = goreOnRow.From; i <= goreOnRow.To; i++)
					{
						rowActionFront[i] = NeedleActionId.Not;
						rowActionRear[i] = NeedleActionId.Not;
						rowForeColor[i] = ColorKeys.ReservedForDelete;
						rowBackColor[i] = ColorKeys.ReservedForDelete;

						rowFormFlags.AddGore(i);
					}
				}
				else
				{
					// When row alignment is on, the first non-body row gets InterLockAtEven and
					// the second gets InterLockAtUneven. After that the counter is 2 and later
					// rows get NoInterLock.
					var isAlignToInterlock = mainLineGoreData.IsAlignNumberOfRows && mainShapeLineInterlockRows[mainShapeLine.Key] < 2;
					InterLockBehaviour interLockBehaviour = InterLockBehaviour.NoInterLock;
					
					if (isAlignToInterlock)
					{
						interLockBehaviour = mainShapeLineInterlockRows[mainShapeLine.Key] == 0 ? InterLockBehaviour.InterLockAtEven : InterLockBehaviour.InterLockAtUneven;

						mainShapeLineInterlockRows[mainShapeLine.Key]++;
					}
					
					for (var i = goreOnRow.From; i <= goreOnRow.To; i++)
					{
						if (interLockBehaviour != InterLockBehaviour.NoInterLock)
						{
							if(interLockBehaviour == InterLockBehaviour.InterLockAtEven && i % 2 ==0 ||
								interLockBehaviour == InterLockBehaviour.InterLockAtUneven && i % 2 != 0)
							{
								// other version: rowActionFront[i] = NeedleActionId.UH | NeedleActionId.Stitchlock;
								// other version: rowActionRear[i] = NeedleActionId.UH | NeedleActionId.Stitchlock;
							}
							else
							{
								// other version: rowActionFront[i] = NeedleActionId.E;
								// other version: rowActionRear[i] = NeedleActionId.E;
							}
							
						}
						else
						{
							// other version: rowActionFront[i] = NeedleActionId.E;
							// other version: rowActionRear[i] = NeedleActionId.E;
						}
                        
						// On every non-body needle the shapes' last-row color replaces both color
						// indices, but only when a color is set.
						if (colorOfShapesLastRow.Key != 0)
						{ 
							// Set forecolor to up or down color
							rowForeColor[i] = colorOfShapesLastRow;
							rowBackColor[i] = colorOfShapesLastRow;
						}
					}
				}

				// Each buffer is written back only if it changed.
				if (rowFormFlags.IsModified)
				{
					currentRow.Set(NeedleDataKind.FormFlags, rowFormFlags);
				}

				if (rowActionFront.IsModified)
				{
					currentRow.Set(NeedleDataKind.NeedleActionFront, rowActionFront);
				}

				if (rowActionRear.IsModified)
				{
					currentRow.Set(NeedleDataKind.NeedleActionRear, rowActionRear);
				}

				if (rowForeColor.IsModified)
				{
					currentRow.Set(NeedleDataKind.ColorIndexFront, rowForeColor);
				}

				if (rowBackColor.IsModified)
				{
					currentRow.Set(NeedleDataKind.ColorIndexRear, rowBackColor);
				}

				currentIndex++;
			}

			foreach(var goreOfRow in goreNeedleRangesPerRow)
			{
				// Only the appended additional rows get this second pass, which relies on the side
				// tags written by the first pass.
				if (goreOfRow.IsAdditional)
				{
					// Check needles stitched in narrowing process and make them available for bind of
					var rowCurrent = formStateData.GetRowByIndex(goreOfRow.RowIndex);
					var rowCurrentActionFront = rowCurrent.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
					var rowCurrentActionRear = rowCurrent.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

					var rowPrevious = formStateData.GetPreviousRow(rowCurrent);
					var rowPreviousActionFront = rowPrevious.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);

					var needleIndexesToMoveOrDuplicateToAdditionRows = new List<int>(); // FFS-6089

					// A left gore looks at the previous row's right range and scans rightward from
					// EndIndex + 1. A right gore looks at the previous row's left range and scans
					// leftward from StartIndex - 1, down to needle 1. A scan stops where the
					// opposite range's inner line begins.
					if (goreOfRow.IsLeft)
					{
						var goreBindOff = rowPrevious.MetaData.GetCustomMetaData(GoreNeedleAreaRight);
						
						for (var i = goreOfRow.EndIndex + 1; i < rowCurrentActionFront.Length; i++)
						{
							if (true /* other version: rowCurrentActionFront[i] != NeedleActionId.H */)
							{
								break;
							}

							if (true /* other version: rowPreviousActionFront[i] != NeedleActionId.H */)
							{
								// If the previous row has gore on right with same range, don't gorewidthout it.

								if (goreBindOff != null && ((GoreNeedleRange)goreBindOff.Value).IsInnerLine(i))
								{
									break;
								}

								if (startIndexOfBindOff == -1 || !IsHorizonalGore(startIndexOfBindOff, i, mainIndex, false))
								{
									// other version: rowCurrentActionFront[i] = NeedleActionId.E;
									// other version: rowCurrentActionRear[i] = NeedleActionId.E;

									// FFS-6089
									if (goreOfRow.IsAdditional)
									{
										needleIndexesToMoveOrDuplicateToAdditionRows.Add(i);
									}
								}
							}
						}
					}
					else
					{
						var goreBindOff = rowPrevious.MetaData.GetCustomMetaData(GoreNeedleAreaLeft);

						for (var i = goreOfRow.StartIndex - 1; i > 0; i--)
						{
							if (true /* other version: rowCurrentActionFront[i] != NeedleActionId.H */)
							{
								break;
							}

							if (true /* other version: rowPreviousActionFront[i] != NeedleActionId.H */)
							{
								if (goreBindOff != null && ((GoreNeedleRange)goreBindOff.Value).IsInnerLine(i))
								{
									break;
								}

								if (startIndexOfBindOff == -1 || !IsHorizonalGore(startIndexOfBindOff, i, mainIndex, false))
								{
									// other version: rowCurrentActionFront[i] = NeedleActionId.E;
									// other version: rowCurrentActionRear[i] = NeedleActionId.E;

									// FFS-6089
									if (goreOfRow.IsAdditional)
									{
										needleIndexesToMoveOrDuplicateToAdditionRows.Add(i);
									}
								}
							}
						}
					}

					if (rowCurrentActionFront.IsModified)
					{
						rowCurrent.Set(NeedleDataKind.NeedleActionFront, rowCurrentActionFront);
					}

					if (rowCurrentActionRear.IsModified)
					{
						rowCurrent.Set(NeedleDataKind.NeedleActionRear, rowCurrentActionRear);
					}

					// FFS-6089
					if (needleIndexesToMoveOrDuplicateToAdditionRows.Count > 0)
					{
						// Collected needles carry their form module key and colors from the
						// previous row into this additional row.
						MoveAndDuplicateDataToAdditionRow(rowCurrent, rowPrevious, needleIndexesToMoveOrDuplicateToAdditionRows);
					}
				}
			}

			var bindOffFormModuleKey = KeKey16.Empty;
			if (mainLineGoreData.IsBindOff)
			{
				// I have to add the Ke/NA here.
				if (mainShapeLine.BindOffKnittingElement.HasValue)
				{
					var keOrNaEntry = dataReferences.CurrentKeAndNaTable.GetModule(mainShapeLine.BindOffKnittingElement.Value);

					if (keOrNaEntry != null)
					{
						// A module that is not a bind-off form module is reported at the first
						// range's StartIndex and RowIndex, and nothing is written.
						if (keOrNaEntry.Module.ModuleType != ModuleTypes.BindOffFormModule)
						{
							var invalidTypePosition = 
								dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(goreNeedleRangesPerRow.First().StartIndex, goreNeedleRangesPerRow.First().RowIndex);
							dataReferences.ErrorMessages.Add(new RAZ_BindOffWrongTypeOfKnittingElementMessage(keOrNaEntry.Module.MetaData.Name, invalidTypePosition));
						}
						else if (keOrNaEntry.Module.MetaData.ValidOfVersion <= 0)
						{
							// A ValidOfVersion of zero or less is reported the same way and also
							// writes nothing.
							var notValidPosition =
								dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(goreNeedleRangesPerRow.First().StartIndex, goreNeedleRangesPerRow.First().RowIndex);
							dataReferences.ErrorMessages.Add(new RAZ_InvalidKnittingElementGoreMessage(keOrNaEntry.Module.MetaData.Name, notValidPosition));
						}
						else
						{
							// Get best Gore entry and not the entry itself.
							var bindOff = keOrNaEntry.GetRegionizedModuleDataByRule(mainShapeLine.BindOffKnittingElement.Value,
								dataReferences.Is1x1Technic, mainShapeLine.LineLocationForMainLine == LineLocation.LeftHalf, out _);

							// The regionized entry is chosen by the 1x1 technic flag and by
							// whether the main line lies in the left half. A null result is
							// reported as a wrong knitting element type.
							if (bindOff == null)
							{
								// This can happen if the language does not match.
								var wrongTypePosition =
									dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(goreNeedleRangesPerRow.First().StartIndex, goreNeedleRangesPerRow.First().RowIndex);
								dataReferences.ErrorMessages.Add(new RAZ_BindOffWrongTypeOfKnittingElementMessage(keOrNaEntry.Module.MetaData.Name, wrongTypePosition));
							}
							else
							{
								bindOffFormModuleKey = bindOff.Key;

								// Each resolved bind-off key is collected in the instance's
								// bindOffKeys, in addition to being written into the last row
								// below.
								bindOffKeys.Add(bindOffFormModuleKey);
								// Is called before Localization is done. If somthing with Copy from other table.
								if (dataReferences.IsLocalizeKnittingElementKeys)
								{
									// When keys are being localized and the shape line refers to
									// the element by id, the id is replaced with the resolved key.
									if (mainShapeLine.BindOffKnittingElement.Value.IsId)
									{
										mainShapeLine.BindOffKnittingElement = bindOffFormModuleKey;
									}
								}
							}
						}
					}
					else if (!dataReferences.ErrorMessages.Any(message => message is RAZ_BindOffAtGoreWithoutKeMessage))
					{
						// The Any check means this message is added at most once per ErrorMessages
						// list, however many gores lack a module.
						var bindOffWithoutKePosition =
							dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(goreNeedleRangesPerRow.First().StartIndex, goreNeedleRangesPerRow.First().RowIndex);
						dataReferences.ErrorMessages.Add(new RAZ_BindOffAtGoreWithoutKeMessage(bindOffWithoutKePosition));
					}
				}
			}

			if (bindOffFormModuleKey.Key != 0)
			{
				// The last range is the final appended additional row when such rows exist;
				// otherwise it is the last gore row.
				var lastRow = goreNeedleRangesPerRow.Last();
				var currentRow = formStateData.GetRowByIndex(lastRow.RowIndex);
				currentRow.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] actionFront);
				var rowFormModuleKey = currentRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();

				// The row width is taken from the front action buffer. Each needle inside the last
				// range's inner line gets the bind-off key. So does each needle that
				// IsHorizonalGore finds on a gore line of this same main line at the first
				// additional row.
				for (var i = 0; i < actionFront.Length; i++)
				{
					if (lastRow.IsInnerLine(i) || (startIndexOfBindOff >= 0 && IsHorizonalGore(startIndexOfBindOff, i, mainIndex, true)))
					{
						rowFormModuleKey[i] = bindOffFormModuleKey; // Or both left and right are inner, there is an horizontal gore line on right or left like Fabrix
					}
				}

				if (rowFormModuleKey.IsModified)
				{
					currentRow.Set(NeedleDataKind.FormModuleKey, rowFormModuleKey);
				}
			}
		}

		// FFS-6089
		/// <summary>
		/// Write stitch narrowing symbols
		/// </summary>
		/// <param name="isMultiStepNarrowingAndWideningForCalculation">Calculation of multi stepping with step really but stitch for only max., min. for and not needed width</param>
		public void WriteNarrowingSymbol(bool isMultiStepNarrowingAndWideningForCalculation)
		{
			// Filter only elements needs symbols			
			if (!IsUsingNarrowing)
			{
				// Elements that do not use narrowing return before the multi-step flag field is
				// updated.
				return;
			}

			// Stored on the instance before GetNarrowingPositions runs, so it replaces the value
			// from any earlier call.
			isMultiStepNarrowingForCalculation = isMultiStepNarrowingAndWideningForCalculation;

			var narrowingPositions = new Dictionary<ushort, (KeKey16, bool, ushort, FormFlags)>();

			var currentForm = dataReferences.CurrentForm;

			// other version: BusinessCalculateMultiStepping businessCalculateMultiSteppings = null;
			// (stepping, current multiStepIndex on steppping)
			var currentStepping = (-1, -1);

			var shapeElementType = shapeElement.ShapeElementType;
			// other version: shapes and pockets use their own symbol writer
			// other version: if (shapeElementType == ShapeElementType.Shape || shapeElementType == ShapeElementType.Pocket)
			// other version: {
			// other version: 	WriteNarrowingSymbolsOfShape(narrowingPositions, currentForm, ref businessCalculateMultiSteppings, ref currentStepping);
			// other version: 	return;
			// other version: }

			var context = new NarrowingPositionsStruct { form = currentForm, currentStepping = currentStepping, narrowingPositions = narrowingPositions };
			// The context is passed by ref, so GetNarrowingPositions can update the positions
			// dictionary and the stepping tuple in place. (-1, -1) means no stepping has been
			// reached yet.
			GetNarrowingPositions(ref context);
		}

		/// <summary>
		/// Sums the stitch widths of every multi-step item whose SteppingRowIndex equals
		/// currentRowStepIndex. If the sum is non-zero and differs from countStepsInStitches, it
		/// reports an error at insidePos and rowIndex.
		/// </summary>
		private void CheckMultiStepTable(IMultiStepNarrowingRef multiStepNarrowingRef, ushort currentRowStepIndex, int countStepsInStitches, int insidePos, int rowIndex)
		{
			var stitches = 0;
			var stepModels = multiStepNarrowingRef.MultiStepNarrowingItems.Where(i => i.SteppingRowIndex == currentRowStepIndex).ToArray();

			foreach (var stepModel in stepModels)
			{
				// Two to Six add their own count, and any other value adds one stitch. Example:
				// items Two, Three and one default add up to 2 + 3 + 1 = 6.
				switch (stepModel.ShapeOverlapWidthNarrowing)
				{
					case ShapeOverlapWidthNarrowing.Two:
						stitches += 2;
						break;
					case ShapeOverlapWidthNarrowing.Three:
						stitches += 3;
						break;
					case ShapeOverlapWidthNarrowing.Four:
						stitches += 4;
						break;
					case ShapeOverlapWidthNarrowing.Five:
						stitches += 5;
						break;
					case ShapeOverlapWidthNarrowing.Six:
						stitches += 6;
						break;
					default:
						stitches++;
						break;
				}
			}

			// A sum of zero, meaning no items for this stepping row, skips the check.
			if (stitches != countStepsInStitches && stitches > 0)
			{
				var fairIsleJagData = JagData;
				if (fairIsleJagData != null)
				{
					// The flag is set before the message is added, so each JagData reports this
					// mismatch once. If StateData is null, the flag is still set and no message is
					// added.
					if (!fairIsleJagData.ErrorMessageDataIsNotMatchingIsDisplayed)
					{
						JagData.ErrorMessageDataIsNotMatchingIsDisplayed = true;

						if (dataReferences.CurrentTargetPatternElement.StateData != null)
						{
							var errorMessageStepData = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(insidePos, rowIndex);
							dataReferences.ErrorMessages.Add(new RAZ_MultiNarrowingDistanceErrorMessage(errorMessageStepData));
						}
					}
				}
			}
		}
	}
}
