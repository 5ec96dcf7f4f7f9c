/*
 * Moves diamond data into a pattern element in two ways. InsertTheAdditionalRange copies needle
 * data from the rows of the patternElementAdditional field into a column band of a pattern
 * element, aligning that row block with the first or last rows depending on the sign of the
 * vertical fancy-stitch offset. WriteJacToPatternElement clears the element's jacquard keys, pairs
 * each needle's front color with a second color taken from diamondColorArray or nearby rows, and
 * groups the distinct pairs by KeKey in the hashSetKeModule, dictKe and dictKeColorList fields.
 * For each pair it builds a jacquard item, writes its key into the matching needles and draws it
 * through ICreateDesignJacquard, and the pair objects keep their jacquard key and color in
 * dictKeColorList after the method returns. Both methods edit rows through writeable copies that
 * are stored back with Set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Diamond;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;
using Phx.Translation;

namespace Phx.Components.Business
{
	/// <inheritdoc cref="IDiamond"/>
	internal partial class Diamond : IDiamond
	{
		/// <summary>
		/// Inserts the additional range into the pattern element.
		/// </summary>
		/// <param name="patternElement">The pattern element.</param>
		/// <param name="column">The column.</param>
		/// <param name="width">The width.</param>
		private void InsertTheAdditionalRange(IPatternElementData patternElement, int column, int width)
		{
			// does the diamond pattern element have an offset
			if (patternElement?.DiamondData == null || patternElement.DiamondData.OffsetFancyStitchVertical == 0)
			{
				// Without diamond data, or with a vertical offset of zero, the element is left
				// untouched.
				return;
			}

			// nrOfRowsTranslation is the height of the block to insert; a negative offset aligns
			// the block with the last rows of the element and a positive one with the first rows.
			// Example: an element of 10 rows and a block of 4 rows with a negative offset give
			// firstRowIndex 6, so element rows 6 to 9 receive block rows 0 to 3.
			int nrOfRowsTranslation = patternElementAdditional.StateData.NrOfRows;
			int firstRowIndex = 0;
			if (patternElement.DiamondData.OffsetFancyStitchVertical < 0)
			{
				firstRowIndex = patternElement.StateData.NrOfRows - nrOfRowsTranslation;
			}

			if (0 < patternElement.DiamondData.OffsetFancyStitchVertical)
			{
				firstRowIndex = 0;
			}

			// ramRowIndex walks element rows and fsRowIndex the matching block rows; a negative
			// firstRowIndex means the block is taller than the element, so the walk starts at
			// element row 0 and skips the leading block rows. Example: element 3 rows, block 5
			// rows, negative offset gives firstRowIndex -2, so block rows 2 to 4 go into element
			// rows 0 to 2. The loop stops when either the element or the block runs out of rows.
			for (int ramRowIndex = Math.Max(0, firstRowIndex), fsRowIndex = ramRowIndex - firstRowIndex; ramRowIndex < patternElement.StateData.NrOfRows && (ramRowIndex < firstRowIndex + nrOfRowsTranslation && fsRowIndex < patternElementAdditional.StateData.NrOfRows); ramRowIndex++, fsRowIndex++)
			{
				IRowData ramRow = patternElement.StateData.GetRowByIndex(ramRowIndex);
				IRowData fsRow = patternElementAdditional.StateData.GetRowByIndex(fsRowIndex);

				// Midifying - Begin
				var needleDataColorIndexFrontRw = ramRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
				// Each target needle-data kind is taken as a writeable copy and opened for direct
				// array access, so the needle loop below can write all eight arrays in place.
				var ramFront = needleDataColorIndexFrontRw.OpenDirectData();

				var needleDataColorIndexRearRw = ramRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
				var ramRear = needleDataColorIndexRearRw.OpenDirectData();

				var needleDataNeedleActionFrontRw = ramRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
				var ramNeedleActionFront = needleDataNeedleActionFrontRw.OpenDirectData();
				var needleDataNeedleActionRearRw = ramRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
				var ramNeedleActionRear = needleDataNeedleActionRearRw.OpenDirectData();

				var needleDataSymbolIdRw = ramRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
				var ramSymbolId = needleDataSymbolIdRw.OpenDirectData();

				var needleDataKeKeyRw = ramRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
				var ramKeKey = needleDataKeKeyRw.OpenDirectData();

				var needleDataKeOffsetXRw = ramRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
				var ramKeOffsetX = needleDataKeOffsetXRw.OpenDirectData();

				var needleDataKeOffsetYRw = ramRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
				var ramKeOffsetY = needleDataKeOffsetYRw.OpenDirectData();

				// Modify - End
				fsRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] fsFront);
				// The block's buffers are read directly and indexed with the same i as the
				// element, so each block row must hold every needle index the loop visits.
				fsRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[] fsRear);
				fsRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] fsNeedleActionFront);
				fsRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] fsNeedleActionRear);
				fsRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] fsSymbolId);
				fsRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out KeKey16[] fsKeKey);
				fsRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out ushort[] fsKeOffsetX);
				fsRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out ushort[] fsKeOffsetY);

				// Only the band from column to column + width is copied, clipped to the element's
				// needle count; a width of zero or a column at or past the last needle copies
				// nothing.
				for (int i = column; (i < column + width && i < patternElement.StateData.NrOfNeedles); i++)
				{
					// An empty source color leaves the element's color and needle action at that
					// needle as they were; front and rear are decided separately, so one side can
					// be copied without the other.
					if (Key16.Empty.Key != fsFront[i].Key)
					{
						ramFront[i] = fsFront[i];
						ramNeedleActionFront[i] = fsNeedleActionFront[i];
					}

					if (Key16.Empty.Key != fsRear[i].Key)
					{
						ramRear[i] = fsRear[i];
						ramNeedleActionRear[i] = fsNeedleActionRear[i];
					}

					// Symbol, KeKey and both KeKey offsets are copied together, and only when the
					// source symbol is none of EG, E and EB; for those three symbols the element
					// keeps its existing symbol data.
					if ((SymbolId.EG != fsSymbolId[i])
						&& (SymbolId.E != fsSymbolId[i])
						&& (SymbolId.EB != fsSymbolId[i]))
					{
						ramSymbolId[i] = fsSymbolId[i];
						ramKeKey[i] = fsKeKey[i];
						ramKeOffsetX[i] = fsKeOffsetX[i];
						ramKeOffsetY[i] = fsKeOffsetY[i];
					}
				}

				// Modify - Begin
				needleDataColorIndexFrontRw.CloseDirectData(true);
				needleDataColorIndexRearRw.CloseDirectData(true);

				needleDataNeedleActionFrontRw.CloseDirectData(true);
				needleDataNeedleActionRearRw.CloseDirectData(true);

				needleDataSymbolIdRw.CloseDirectData(true);
				needleDataKeKeyRw.CloseDirectData(true);

				needleDataKeOffsetXRw.CloseDirectData(true);
				needleDataKeOffsetYRw.CloseDirectData(true);

				// The writeables are stored into the row only after every direct array has been
				// closed above.
				ramRow.Set(NeedleDataKind.ColorIndexFront, needleDataColorIndexFrontRw);
				ramRow.Set(NeedleDataKind.ColorIndexRear, needleDataColorIndexRearRw);

				ramRow.Set(NeedleDataKind.NeedleActionFront, needleDataNeedleActionFrontRw);
				ramRow.Set(NeedleDataKind.NeedleActionRear, needleDataNeedleActionRearRw);

				ramRow.Set(NeedleDataKind.SymbolId, needleDataSymbolIdRw);
				ramRow.Set(NeedleDataKind.KeKey, needleDataKeKeyRw);

				ramRow.Set(NeedleDataKind.KeOffsetX, needleDataKeOffsetXRw);
				ramRow.Set(NeedleDataKind.KeOffsetY, needleDataKeOffsetYRw);
				// Modify - End
			}
		}

		/// <inheritdoc />
		public void WriteJacToPatternElement(IPatternElementData diamondPatternElement)
		{
			// A null element, and an element with one needle or fewer, are left unchanged.
			if (diamondPatternElement == null)
			{
				return;
			}

			if (diamondPatternElement.StateData.NrOfNeedles <= 1)
			{
				return;
			}

			var moduleCol = diamondPatternElement.StateData.PatternProject.ModuleCollection;
			// Jacquard keys are cleared on every needle of every row first, so keys from an
			// earlier run do not remain on needles that no longer match a pair.
			NeedleDataKind[] kindsToClearAtNeedles = new NeedleDataKind[] { NeedleDataKind.JacquardKey };
			foreach (var dataRow in diamondPatternElement.StateData.Rows)
			{
				dataRow.ClearNeedles(0, diamondPatternElement.StateData.NrOfNeedles, false, kindsToClearAtNeedles);
			}

			// if diamond color kind not used, use first data row for carriage oprations
			if (diamondPatternElement.DiamondData != null && DiamondColorKind.YarnCarrierColors != diamondPatternElement.DiamondData.DiamondColorValue)
			{
				// For diamond color kinds other than YarnCarrierColors the first row is set to
				// move the carriage left to right; an element without rows ends the method here,
				// before any jacquard work. With null DiamondData this step is skipped.
				var rowDT = diamondPatternElement.StateData.Rows.FirstOrDefault();
				if (rowDT == null)
				{
					return;
				}

				var carriageDirection = rowDT.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
				carriageDirection.SetCarriageDirectionInstruction(CarriageDirection.LeftToRight);
				rowDT.Set(ControlDataKind.CarriageDirection, carriageDirection);
			}

			// These fields are the shared state of one run: hashSetKeModule holds the accepted
			// KeKeys, dictKe maps each to its regionized module id, and dictKeColorList holds the
			// distinct color pairs per KeKey. They are cleared so pairs from an earlier element
			// are not reused.
			hashSetKeModule.Clear();
			dictKe.Clear();
			dictKeColorList.Clear();
			foreach (var row in diamondPatternElement.StateData.Rows)
			{
				// collect all needles with keKeys needing a jacquard
				row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out KeKey16[] keKeys);
				row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] frontColorKeys);
				// Every needle of every row is scanned; needles without a KeKey are skipped.
				for (int i = 0; i < diamondPatternElement.StateData.NrOfNeedles;i++)
				{
					var keKey = keKeys[i];
					if (KeKey16.Empty.Key != keKeys[i].Key)
					{
						// A KeKey is looked up in the module collection only while it is not yet
						// in hashSetKeModule; once recorded it goes straight to color pairing.
						if (!hashSetKeModule.Contains(keKey))
						{
							var regionizedModule = moduleCol.GetRegionizedModule(keKey);
							if (regionizedModule == null || true /* other version: regionizedModule.StateData.Module.ModuleType != ModuleTypes.ParameterizedFancyStitch */)
							{
								continue;
							}

							hashSetKeModule.Add(keKey);
							dictKe.Add(keKey, regionizedModule.Id);
						}

						// color1 is the needle's front color; color2 comes from diamondColorArray
						// at the same row and needle when both indexes are in range, the needle
						// being checked against the length of the first array row. Otherwise
						// color2 stays empty and no pair is kept. For every kept pair colorPlus
						// ends up as the partner that differs from the needle's own front color.
						var color1 = frontColorKeys[i];
						var color2 = Key16.Empty;
						var colorPlus = Key16.Empty;
						if (row.RowIndex < diamondColorArray.Length && i < diamondColorArray[0].Length)
						{
							color2 = diamondColorArray[row.RowIndex][i];
							colorPlus = color2;

							// When the diamond color equals the front color, a different partner
							// is searched in the front colors of the next row, the previous row,
							// the row after next and the row before previous, in that order. Each
							// later step runs only while the partner still equals color1 and the
							// neighbor row exists.
							if (color1.Key == color2.Key)
							{
								var colorCheckRowNext = diamondPatternElement.StateData.GetNextRow(row);
								var colorCheckRowPrevious = diamondPatternElement.StateData.GetPreviousRow(row);

								if (colorCheckRowNext != null)
								{
									colorCheckRowNext.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] colorCheckNextFront);
									color2 = colorCheckNextFront[i];
								}

								if (color1.Key == color2.Key && colorCheckRowPrevious != null)
								{
									colorCheckRowPrevious.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] colorCheckPreviousFront);
									color2 = colorCheckPreviousFront[i];
								}

								if (color1.Key == color2.Key && colorCheckRowNext != null)
								{
									// row next - > next -> next
									colorCheckRowNext = diamondPatternElement.StateData.GetNextRow(colorCheckRowNext);
									if (colorCheckRowNext != null)
									{
										colorCheckRowNext.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] colorCheckNextFront);
										color2 = colorCheckNextFront[i];
									}
								}

								if (color1.Key == color2.Key && colorCheckRowPrevious != null)
								{
									// row previous - > previous -> previous
									colorCheckRowPrevious = diamondPatternElement.StateData.GetPreviousRow(colorCheckRowPrevious);
									if (colorCheckRowPrevious != null)
									{
										colorCheckRowPrevious.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] colorCheckPreviousFront);
										color2 = colorCheckPreviousFront[i];
									}
								}

								// The pair is then swapped so the neighbor color becomes color1
								// and the needle's own color becomes color2, and colorPlus follows
								// color1. Example: front A, diamond A, next row C gives color1 C,
								// color2 A, colorPlus C; if every neighbor is also A, both colors
								// stay A and the pair is dropped below.
								var swapColor = color2;
								var colorPlusFlip = color1;
								color2 = colorPlusFlip;
								color1 = swapColor;
								colorPlus = color1;
							}
						}

						// Only pairs of two different, non-empty colors are kept, and each pair is
						// stored once per KeKey however many needles produce it. Matching compares
						// color1 and color2 in order, so (A,B) and (B,A) are separate pairs.
						if (Key16.Empty.Key != color2.Key && color1.Key != color2.Key)
						{
							if (!dictKeColorList.TryGetValue(keKey, out List<ColorStruct> colorList))
							{
								colorList = new List<ColorStruct>();
								dictKeColorList.Add(keKey, colorList);
							}

							if (colorList.FirstOrDefault(i => i.color1.Key == color1.Key && i.color2.Key == color2.Key) == null)
							{
								colorList.Add(new ColorStruct() { color1 = color1, color2 = color2, colorPlus = colorPlus });
							}
						}
					}
				}
			}

			// The design helper is initialised with the element's state before any jacquard is
			// checked or drawn through it.
			var design = DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>();
			design.Init(diamondPatternElement.StateData);

			var tableJacquardViewModel = DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel.TableJacquardViewModel;

			// jacquardAvailable holds one bit per row and needle; it is reset for every pair and
			// marks the needles that receive that pair's jacquard key.
			var jacquardAvailable = new BitArray[diamondPatternElement.StateData.NrOfRows];
			for (int i = 0; i < jacquardAvailable.Length; i++)
			{
				jacquardAvailable[i] = new BitArray(diamondPatternElement.StateData.NrOfNeedles);
			}

			#region temporary fix to create 'identical' jacquards (issue PX-2777)
			// result lets the question about reusing an existing jacquard appear at most once per
			// call; the first answer applies to every later pair.
			MessageBoxResult result = MessageBoxResult.None;
			#endregion
			foreach (var modKeColorList in dictKeColorList)
			{
				// Only KeKeys with a module id in dictKe produce jacquards; each stored pair
				// becomes one new jacquard item whose knitting element refers to that module id.
				if (dictKe.TryGetValue(modKeColorList.Key, out Guid uid))
				{
					foreach (var colorIndex in modKeColorList.Value)
					{
						var jac = tableJacquardViewModel.CreateItem();
						var union = new UnionKeKeyOrId(uid);
						jac.JacquardKnittingElement = union;

						// The two color items are ordered by SortIndexSequence1 as 0 and 1, and
						// the item whose color equals colorPlus is flagged as added by the user.
						// Example: pair (A,B) with colorPlus B flags the second item.
						var colorItem1 = jac.CreateJacquardColorItem();
						colorItem1.ColorKey = colorIndex.color1;
						colorItem1.SortIndexSequence1 = 0;
						if (colorIndex.colorPlus.Key == colorIndex.color1.Key)
						{
							colorItem1.IsColorAddedByUser = true;
						}

						var colorItem2 = jac.CreateJacquardColorItem();
						colorItem2.ColorKey = colorIndex.color2;
						colorItem2.SortIndexSequence1 = 1;
						if (colorIndex.colorPlus.Key == colorIndex.color2.Key)
						{
							colorItem2.IsColorAddedByUser = true;
						}

						jac.AddJacquardColorItem(colorItem1);
						jac.AddJacquardColorItem(colorItem2);
						jac.KnittingLayer = KwLayer.L0;
						// An existing table entry counts as a match only when exactly one item has
						// the same attributes as the new jacquard; none or several means the new
						// jacquard is used.
						var jacDatasSameAttrs = design.FindTableItemsWithSameAttributes(jac, null).ToArray();
						var sameJacquardDataFound = jacDatasSameAttrs.Length == 1;
						// The dialog is shown only for the first match, while result is still
						// None.
						if (sameJacquardDataFound && result == MessageBoxResult.None)
						{
							string caption = TranslationManager.Translation["CreateJacquard_MessageBoxTitle_UseExistingJacquard"].ToString();
							result = PhxMessageBox.Show(TranslationManager.Translation["CreateJacquard_MessageBoxDescription_UseExistingJacquard"].ToString(), caption, MessageBoxButton.YesNo, MessageBoxImage.Question);
						}

						#region temporary fix to create 'identical' jacquards (issue PX-2777)
						// The new item's key is the default. It is replaced by the matching
						// jacquard's key only when the user answered Yes and a match exists, and
						// sameJacquardDataFound stays true only in that case.
						colorIndex.jacKey = new JKey16(jac.Key.Key, false);
						if (sameJacquardDataFound && MessageBoxResult.Yes == result)
						{
							ITableItemRefJacquard sjac = jacDatasSameAttrs.FirstOrDefault();
							if (sjac != null)
							{
								colorIndex.jacKey = new JKey16(sjac.Key.Key, false);
							}
							else
							{
								sameJacquardDataFound = false;
							}
						}
						else
						{
							sameJacquardDataFound = false;
						}
						#endregion

						for (int index = 0; index < jacquardAvailable.Length; index++)
						{
							for (int index1 = 0; index1 < jacquardAvailable[index].Length; index1++)
							{
								jacquardAvailable[index][index1] = false;
							}
						}

						// Every row is scanned again for needles carrying this KeKey, recomputing
						// each needle's pair with the same neighbor search as the collection pass.
						// The two searches must stay identical, or needles that produced a pair
						// would not receive its jacquard key.
						foreach (var pattenElementRow in diamondPatternElement.StateData.Rows)
						{
							pattenElementRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var keKeys);
							pattenElementRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var colorsFront);

							var jacquardKeyRausch = pattenElementRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
							var frontNeedleAction = pattenElementRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
							var rearNeedleAction = pattenElementRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

							for (int i = 0; i < diamondPatternElement.StateData.NrOfNeedles; i++)
							{
								var keKey = keKeys[i];
								var color = colorsFront[i];
								if (modKeColorList.Key.Key == keKey.Key && hashSetKeModule.Contains(keKey))
								{
									var color2 = Key16.Empty;
									if (pattenElementRow.RowIndex < diamondColorArray.Length && i < diamondColorArray[0].Length)
									{
										color2 = diamondColorArray[pattenElementRow.RowIndex][i];

										if (color.Key == color2.Key)
										{
											var rowNext = diamondPatternElement.StateData.GetNextRow(pattenElementRow);
											var rowPrevious = diamondPatternElement.StateData.GetPreviousRow(pattenElementRow);

											if (rowNext != null)
											{
												rowNext.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] rowNextFront);
												color2 = rowNextFront[i];
											}

											if (color.Key == color2.Key && rowPrevious != null)
											{
												rowPrevious.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] rowPreviousFront);
												color2 = rowPreviousFront[i];
											}

											if (color.Key == color2.Key && rowNext != null)
											{
												// row next - > next -> next
												rowNext = diamondPatternElement.StateData.GetNextRow(rowNext);
												if (rowNext != null)
												{
													rowNext.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] rowNextFront);
													color2 = rowNextFront[i];
												}
											}

											if (color.Key == color2.Key && rowPrevious != null)
											{
												// row previous - > previous -> previous
												rowPrevious = diamondPatternElement.StateData.GetPreviousRow(rowPrevious);
												if (rowPrevious != null)
												{
													rowPrevious.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] rowPreviousFront);
													color2 = rowPreviousFront[i];
												}
											}

											var swapColor = color2;
											var colorPlusFlip = color;
											color2 = colorPlusFlip;
											color = swapColor;
										}
									}

									// A needle gets the jacquard key only when its recomputed pair
									// equals this pair in order, color1 and color2 both matching.
									if (color.Key == colorIndex.color1.Key && color2.Key == colorIndex.color2.Key)
									{
										jacquardAvailable[pattenElementRow.RowIndex][i] = true;

										jacquardKeyRausch[i] = colorIndex.jacKey;
										// other version: frontNeedleAction[i] = NeedleActionId.B;
										// other version: rearNeedleAction[i] = NeedleActionId.B;
									}
								}
							}

							// The jacquard key writeable is stored back into the row only after
							// every needle of the row has been checked.
							pattenElementRow.Set(NeedleDataKind.JacquardKey, jacquardKeyRausch);
							pattenElementRow.Set(NeedleDataKind.NeedleActionFront, frontNeedleAction);
							pattenElementRow.Set(NeedleDataKind.NeedleActionRear, rearNeedleAction);
						}

						// sameJacquardDataFound tells the design helper whether an existing
						// jacquard is being reused in place of the new item.
						design.DrawJacquardToWorkingArea(jac, sameJacquardDataFound);
					}
				}
			}

			// setting the jacquard color if the jacquard exists
			foreach (var modKeColorList in dictKeColorList)
			{
				// After all jacquards exist, each pair looks up its jacquard key in the project's
				// jacquard table and copies the entry's color key into jacColor. Pairs whose key
				// is not found keep their previous jacColor.
				foreach (var colorIndex in modKeColorList.Value)
				{
					if (diamondPatternElement.PatternProject.TableJacquard.TryGetValue(new Key16(colorIndex.jacKey.Key), out ITableItemRefJacquard jac))
					{
						colorIndex.jacColor = jac.ColorTableColorKey;
					}
				}
			}
		}
	}
}
