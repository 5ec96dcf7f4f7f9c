/*
 * Stamps shape symbols from the shapes in _singleShapeList into the rows of the current knitting
 * design, for designs that split rows by KwLayer. Each shape entry that has no form piece first
 * gets a new form-piece table item. A pattern element is then rendered from the shape through
 * IShapeToForm and, for the two sleeve modes, folded through IKwShapeToRasterform. Its per-needle
 * form module keys, form flags and border colour keys are copied into design rows found through
 * layer-filtered row lists. Everything is read from and written into SinglePatternDataViewModel's
 * DesignState and tables, and _parameter controls selection filtering and the clearing of old
 * symbols.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.Messages;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Business
{
	internal partial class CreateShapeFromPattern : ICreateShapeFromPattern
	{
		/// <summary>
		/// Maps a position in a layer-filtered row list to a design row index; a position past the
		/// end yields DesignState.NrOfRows, which the caller reads as "end of design". Example:
		/// rows of length 4 and index 4 return NrOfRows.
		/// </summary>
		private int GetRowIndexOrEnd(int[] rows, int index)
		{
			return index < rows.Length ? rows[index] : SinglePatternDataViewModel.DesignState.NrOfRows;
		}
		/// <summary>
		/// Walks the shapes in list order, so a later shape can overwrite symbols an earlier one
		/// wrote into the same cells.
		/// </summary>
		private void AddMissingKwShapeSymbols()
		{
			IPatternProjectData pattern = SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.PatternProjectData;
			// Design row indices whose KwLayer is L0, kept in design order; position n in this
			// array is the n-th L0 row.
			int[] filteredBodyRows = (from row in SinglePatternDataViewModel.DesignState.Rows
			                          where row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer == KwLayer.L0
			                          select row.RowIndex).ToArray();
			// Same as above for L1 rows; the sleeve modes take rows from both arrays in turn.
			int[] filteredSleeveRows = (from row in SinglePatternDataViewModel.DesignState.Rows
			                            where row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer == KwLayer.L1
			                            select row.RowIndex).ToArray();
			for (int i = 0; i < _singleShapeList.Count; i++)
			{
				SingleShapeCreationData singleShapeListItem = _singleShapeList[i];
				// An empty key means the entry has no form piece yet, so one is created and its
				// key is stored on the entry before the raster form is built with it.
				if (singleShapeListItem.FormPieceKey.Key == Key16.Empty.Key)
				{
					ITableItemRefFormPiece newFormPiece = SinglePatternDataViewModel.TableFormPieceViewModel.DataTable.CreateItem();
					newFormPiece.Key = SinglePatternDataViewModel.TableFormPieceViewModel.DataTable.GetNextFreeKey();
					// CaFormPiece is 1 for either body layer, 2 for L0L1 and 3 for L1L0; any other
					// mode leaves Name and CaFormPiece unset.
					switch (singleShapeListItem.RasterFormMode)
					{
						case RasterFormMode.L0:
							newFormPiece.Name = TranslationManager.Translation["SingleShapeTypeViewModel_Item_ShapeKindBody"].ToString() + " L0";
							newFormPiece.CaFormPiece = 1;
							break;
						case RasterFormMode.L1:
							newFormPiece.Name = TranslationManager.Translation["SingleShapeTypeViewModel_Item_ShapeKindBody"].ToString() + " L1";
							newFormPiece.CaFormPiece = 1;
							break;
						case RasterFormMode.L0L1:
							newFormPiece.Name = TranslationManager.Translation["SingleShapeTypeViewModel_Item_ShapeKindLeftSleeve"].ToString();
							newFormPiece.CaFormPiece = 2;
							break;
						case RasterFormMode.L1L0:
							newFormPiece.Name = TranslationManager.Translation["SingleShapeTypeViewModel_Item_ShapeKindRightSleeve"].ToString();
							newFormPiece.CaFormPiece = 3;
							break;
					}

					SinglePatternDataViewModel.TableFormPieceViewModel.DataTable.Add(newFormPiece);
					singleShapeListItem.FormPieceKey = newFormPiece.Key;
				}

				IPatternElementData pe = pattern.PatternElementCollection.CreatePatternElement();
				// Fills pe with the rendered shape: StateData, FormInfoCenter and its own border
				// colour and mark tables, all tagged with the entry's form piece key.
				DependencyInjectionFactory.GetInstance<IShapeToForm>().CreateRasterform(singleShapeListItem.SingleShape, pe, pattern, pe.TableFormBorderColor, pe.TableFormMarks, singleShapeListItem.FormPieceKey, SinglePatternDataViewModel.DesignState.IsStateKw, singleShapeListItem.RasterFormMode);
				// Only the two sleeve modes are folded; true selects the L0L1 direction, and the
				// fold column is one left of the fix point.
				if (pe.FormInfoCenter != null && (singleShapeListItem.RasterFormMode == RasterFormMode.L0L1 || singleShapeListItem.RasterFormMode == RasterFormMode.L1L0))
				{
					DependencyInjectionFactory.GetInstance<IKwShapeToRasterform>().FoldPatterElement(pe.StateData, singleShapeListItem.RasterFormMode == RasterFormMode.L0L1, pe.FormInfoCenter.FixPoint.X - 1, pe.TableFormBorderColor, pe.TableFormMarks, singleShapeListItem.FormPieceKey);
				}

				// Without a FormInfoCenter nothing is written for this shape and pe.Cleanup is not
				// called.
				if (pe.FormInfoCenter != null)
				{
					var singleShape = pe.StateData;
					// PositionX is doubled to get a needle column. Example: PositionX 40 gives 80;
					// L0 or L1 with FixPoint.X 7 gives 73; L1L0 with 30 needles gives 50; L0L1
					// keeps 80.
					int startX = singleShapeListItem.PositionX * 2;
					switch (singleShapeListItem.RasterFormMode)
					{
						case RasterFormMode.L0:
						case RasterFormMode.L1:
							startX -= pe.FormInfoCenter.FixPoint.X;
							break;
						case RasterFormMode.L1L0:
							startX -= pe.StateData.NrOfNeedles;
							break;
					}

					var numberOfNeedles = singleShape.NrOfNeedles;
					// Maps a source border colour key to the design-table item created for it, so
					// each source colour makes one new item per shape and later needles reuse it.
					Dictionary<ushort, Key16> formBorderColorKeyDic = new();
					for (int row = 0; row < singleShape.NrOfRows; row++)
					{
						var rowData = singleShape.GetRowByIndex(row);
						int actualRowIndex;
						// Chooses the design row for shape row `row`. The sleeve modes interleave
						// layers: even rows take L1 rows and odd rows take L0 rows. Example:
						// PositionY 3 and PositionYL1 5 put row 4 on filteredSleeveRows[7] and row
						// 5 on filteredBodyRows[5].
						switch (singleShapeListItem.RasterFormMode)
						{
							case RasterFormMode.L0:
								actualRowIndex = GetRowIndexOrEnd(filteredBodyRows, row + singleShapeListItem.PositionY);
								break;
							case RasterFormMode.L1:
								actualRowIndex = GetRowIndexOrEnd(filteredSleeveRows, row + singleShapeListItem.PositionYL1);
								break;
							case RasterFormMode.L0L1:
							case RasterFormMode.L1L0:
								if (row % 2 == 0)
								{
									actualRowIndex = GetRowIndexOrEnd(filteredSleeveRows, row / 2 + singleShapeListItem.PositionYL1);
								}
								else
								{
									actualRowIndex = GetRowIndexOrEnd(filteredBodyRows, row / 2 + singleShapeListItem.PositionY);
								}

								break;
							default:
								// Modes other than the four above end the whole method here on the
								// shape's first row.
								throw new NotImplementedException("Not implemented exception");
						}

						// Rows past the end of the design stop this shape, but rows already
						// written remain. An index past the end of the filtered arrays counts as
						// past the end of the design.
						if (actualRowIndex >= SinglePatternDataViewModel.DesignState.NrOfRows)
						{
							break;
						}

						// Target buffers come from GetWriteable and are stored back with Set at
						// the end of the row, and only when their modified flag is set.
						var targetRow = SinglePatternDataViewModel.DesignState.GetRowByIndex(actualRowIndex);
						var numberOfNeedlesWhole = SinglePatternDataViewModel.DesignState.NrOfNeedles;

						var rowDataFormModule = rowData.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey);
						rowDataFormModule.TryGetInternalBuffer(out KeKey16[] sourceFormModuleKey);
						var rowDataFormFlags = rowData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags);
						rowDataFormFlags.TryGetInternalBuffer(out FormFlags[] sourceFormFlags);
						var rowDataTransparency = rowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency);
						rowDataTransparency.TryGetInternalBuffer(out NeedleTransparency[] sourceTransparency);
						var rowDataActionId = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
						rowDataActionId.TryGetInternalBuffer(out NeedleActionId[] sourceNeedleAction);
						var rowDataFormBorderColor = rowData.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey);
						rowDataFormBorderColor.TryGetInternalBuffer(out Key16[] sourceBorderColorKey);

						var targetRowDataTransparency = targetRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency);
						targetRowDataTransparency.TryGetInternalBuffer(out NeedleTransparency[] targetTransparency);
						var targetRowDataFormModuleKey = targetRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
						var targetRowDataFormFlags = targetRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
						var targetRowDataFormBorderColor = targetRow.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
						var targetRowDataStitchLengthFront = targetRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
						var targetRowDataStitchLengthRear = targetRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();

						// These flags let unchanged rows skip the Set calls below.
						var formModuleKeyRowModified = false;
						var formFlagsRowModified = false;
						var formBorderColorRowModified = false;
						var stitchLengthFrontRowModified = false;
						var stitchLengthRearRowModified = false;

						// The selection buffer is read only, for the selection filter in the
						// needle loop.
						var targetSelection = targetRow.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
						targetSelection.TryGetInternalBuffer(out SelectionKind[] selection);

						for (int needle = 0; needle < numberOfNeedles; needle++)
						{
							// Float needles are skipped entirely, so a target cell under a float
							// is neither cleared nor written.
							if (sourceNeedleAction[needle] == NeedleActionId.Float || false /* other version: sourceTransparency[needle] == NeedleTransparency.Disabled */)
							{
								continue;
							}

							// With UseSelection on, a needle is handled only if the target row is
							// selected, its column is selected, or the cell carries the Selection
							// bit.
							if (_parameter.UseSelection && !targetRow.IsRowSelected && !SinglePatternDataViewModel.DesignState.GetColumnByIndex(needle + startX).IsColumnSelected && ((selection[needle + startX] & SelectionKind.Selection) != SelectionKind.Selection))
							{
								continue;
							}

							// Resets the target cell before copying: no form module key,
							// Underlying narrowing look, Automatic widths and stepping directions,
							// no border colour, and no fadeout or border stitch length flags.
							// Cells where the source is empty stay reset.
							if (_parameter.IsDeleteShapeSymbolInSearchRange)
							{
								if (targetRowDataFormModuleKey[needle + startX].Key != KeKey16.Empty.Key)
								{
									targetRowDataFormModuleKey[needle + startX] = KeKey16.Empty;
									formModuleKeyRowModified = true;
								}

								if (FormFlagsEncoder.GetNarrowingLook(targetRowDataFormFlags[needle + startX]) != ShapeNarrowingLook.Underlying)
								{
									targetRowDataFormFlags[needle + startX] = FormFlagsEncoder.SetNarrowingLook(targetRowDataFormFlags[needle + startX], ShapeNarrowingLook.Underlying);
									formFlagsRowModified = true;
								}

								if (FormFlagsEncoder.GetNarrowingOverlapWidth(targetRowDataFormFlags[needle + startX]) != ShapeOverlapWidthNarrowing.Automatic)
								{
									targetRowDataFormFlags[needle + startX] = FormFlagsEncoder.SetNarrowingOverlapWidth(targetRowDataFormFlags[needle + startX], ShapeOverlapWidthNarrowing.Automatic);
									formFlagsRowModified = true;
								}

								if (FormFlagsEncoder.GetNarrowingSteppingDirection(targetRowDataFormFlags[needle + startX]) != ShapeSteppingDirection.Automatic)
								{
									targetRowDataFormFlags[needle + startX] = FormFlagsEncoder.SetNarrowingSteppingDirection(targetRowDataFormFlags[needle + startX], ShapeSteppingDirection.Automatic);
									formFlagsRowModified = true;
								}

								if (FormFlagsEncoder.GetWideningOverlapWidth(targetRowDataFormFlags[needle + startX]) != ShapeOverlapWidthWidening.Automatic)
								{
									targetRowDataFormFlags[needle + startX] = FormFlagsEncoder.SetWideningOverlapWidth(targetRowDataFormFlags[needle + startX], ShapeOverlapWidthWidening.Automatic);
									formFlagsRowModified = true;
								}

								if (FormFlagsEncoder.GetWideningSteppingDirection(targetRowDataFormFlags[needle + startX]) != ShapeSteppingDirection.Automatic)
								{
									targetRowDataFormFlags[needle + startX] = FormFlagsEncoder.SetWideningSteppingDirection(targetRowDataFormFlags[needle + startX], ShapeSteppingDirection.Automatic);
									formFlagsRowModified = true;
								}

								if (targetRowDataFormBorderColor[needle + startX].Key != Key16.Empty.Key)
								{
									targetRowDataFormBorderColor[needle + startX] = Key16.Empty;
									formBorderColorRowModified = true;
								}

								if ((targetRowDataFormFlags[needle + startX] & FormFlags.Fadeout) != 0)
								{
									var currentFormFlag = targetRowDataFormFlags[needle + startX];
									FormFlagsEncoder.RemoveFadeout(ref currentFormFlag);
									targetRowDataFormFlags[needle + startX] = currentFormFlag;
									formFlagsRowModified = true;
								}

								if ((targetRowDataFormFlags[needle + startX] & FormFlags.BorderStitchLengthFront) != 0)
								{
									var currentFormFlag = targetRowDataFormFlags[needle + startX];
									FormFlagsEncoder.RemoveBorderStitchLengthFront(ref currentFormFlag);
									targetRowDataFormFlags[needle + startX] = currentFormFlag;
									formFlagsRowModified = true;
								}

								if ((targetRowDataFormFlags[needle + startX] & FormFlags.BorderStitchLengthRear) != 0)
								{
									var currentFormFlag = targetRowDataFormFlags[needle + startX];
									FormFlagsEncoder.RemoveBorderStitchLengthRear(ref currentFormFlag);
									targetRowDataFormFlags[needle + startX] = currentFormFlag;
									formFlagsRowModified = true;
								}
							}

							// Copies the module key, then only those flag fields that are not
							// default in the source. Example: a source narrowing look of
							// Underlying leaves the target's look as it was, which may be a value
							// from before, if the reset above did not run.
							if (sourceFormModuleKey[needle].Key != KeKey16.Empty.Key)
							{
								targetRowDataFormModuleKey[needle + startX] = sourceFormModuleKey[needle];
								formModuleKeyRowModified = true;

								if (FormFlagsEncoder.GetNarrowingLook(sourceFormFlags[needle]) != ShapeNarrowingLook.Underlying)
								{
									targetRowDataFormFlags[needle + startX] = FormFlagsEncoder.SetNarrowingLook(targetRowDataFormFlags[needle + startX], FormFlagsEncoder.GetNarrowingLook(sourceFormFlags[needle]));
									formFlagsRowModified = true;
								}

								if (FormFlagsEncoder.GetNarrowingOverlapWidth(sourceFormFlags[needle]) != ShapeOverlapWidthNarrowing.Automatic)
								{
									targetRowDataFormFlags[needle + startX] = FormFlagsEncoder.SetNarrowingOverlapWidth(targetRowDataFormFlags[needle + startX], FormFlagsEncoder.GetNarrowingOverlapWidth(sourceFormFlags[needle]));
									formFlagsRowModified = true;
								}

								if (FormFlagsEncoder.GetNarrowingSteppingDirection(sourceFormFlags[needle]) != ShapeSteppingDirection.Automatic)
								{
									targetRowDataFormFlags[needle + startX] = FormFlagsEncoder.SetNarrowingSteppingDirection(targetRowDataFormFlags[needle + startX], FormFlagsEncoder.GetNarrowingSteppingDirection(sourceFormFlags[needle]));
									formFlagsRowModified = true;
								}

								if (FormFlagsEncoder.GetWideningOverlapWidth(sourceFormFlags[needle]) != ShapeOverlapWidthWidening.Automatic)
								{
									targetRowDataFormFlags[needle + startX] = FormFlagsEncoder.SetWideningOverlapWidth(targetRowDataFormFlags[needle + startX], FormFlagsEncoder.GetWideningOverlapWidth(sourceFormFlags[needle]));
									formFlagsRowModified = true;
								}

								if (FormFlagsEncoder.GetWideningSteppingDirection(sourceFormFlags[needle]) != ShapeSteppingDirection.Automatic)
								{
									targetRowDataFormFlags[needle + startX] = FormFlagsEncoder.SetWideningSteppingDirection(targetRowDataFormFlags[needle + startX], FormFlagsEncoder.GetWideningSteppingDirection(sourceFormFlags[needle]));
									formFlagsRowModified = true;
								}
							}

							// A border colour is written only into cells that have none. With the
							// reset option on, the cell has just been emptied, so the source
							// colour always wins there.
							if (sourceBorderColorKey[needle].Key != Key16.Empty.Key && targetRowDataFormBorderColor[needle + startX].Key == Key16.Empty.Key)
							{
								// Writes the colour if the target flags have no bit of mask 24
								// set. It also writes if the cell two needles left or right is at
								// or past an edge, or has nonzero transparency in the target row.
								// Example: at column 1, 1 - 2 <= 0 holds, so the colour is written
								// whatever the flags.
								if (((int)targetRowDataFormFlags[needle + startX] & 24) == 0 || needle + startX - 2 <= 0 || targetTransparency[needle + startX - 2] != 0 || needle + startX + 2 >= numberOfNeedlesWhole || targetTransparency[needle + startX + 2] != 0)
								{
									if (formBorderColorKeyDic.TryGetValue(sourceBorderColorKey[needle].Key, out var currentKey))
									{
										targetRowDataFormBorderColor[needle + startX] = currentKey;
									}
									else
									{
										// Copies the source item's settings from pe's table into a
										// new design-table item; its display colour comes from the
										// new item's own key, not from the source.
										var bordercolor = pe.TableFormBorderColor.FirstOrDefault(bc => bc.Key.Key == sourceBorderColorKey[needle].Key);
										var newItem = SinglePatternDataViewModel.TableFormBorderColorViewModel.CreateItem();
										newItem.Direction = bordercolor.Direction;
										newItem.FadeoutKnittingElementKeyOrId = bordercolor.FadeoutKnittingElementKeyOrId;
										newItem.FadeoutPatternElementKeyOrId = bordercolor.FadeoutPatternElementKeyOrId;
										newItem.FadeoutJacquardKnittingElementKeyOrId = bordercolor.FadeoutJacquardKnittingElementKeyOrId;
										newItem.FadeoutJacquardWidth = bordercolor.FadeoutJacquardWidth;
										newItem.StitchLengthKeyFront = bordercolor.StitchLengthKeyFront;
										newItem.StitchLengthKeyRear = bordercolor.StitchLengthKeyRear;
										newItem.ItemColor = newItem.Key.ToColor();
										newItem.FormPieceKey = bordercolor.FormPieceKey;
										SinglePatternDataViewModel.TableFormBorderColorViewModel.AddItem(newItem);
										// The key is remembered here, so the next needle with the
										// same source colour takes the branch above.
										formBorderColorKeyDic.Add(sourceBorderColorKey[needle].Key, newItem.Key);
										targetRowDataFormBorderColor[needle + startX] = newItem.Key;
									}

									formBorderColorRowModified = true;

									// Fadeout and the two border stitch length flags are added
									// only if the source has them, the target lacks them, and the
									// target has no bit of mask 24 set.
									if ((sourceFormFlags[needle] & FormFlags.Fadeout) != 0 && (targetRowDataFormFlags[needle + startX] & FormFlags.Fadeout) == 0 &&
									    ((int)targetRowDataFormFlags[needle + startX] & 24) == 0)
									{
										var currentFormFlag = targetRowDataFormFlags[needle + startX];
										FormFlagsEncoder.AddFadeout(ref currentFormFlag);
										targetRowDataFormFlags[needle + startX] = currentFormFlag;
										formFlagsRowModified = true;
									}

									if ((sourceFormFlags[needle] & FormFlags.BorderStitchLengthFront) != 0 && (targetRowDataFormFlags[needle + startX] & FormFlags.BorderStitchLengthFront) == 0 &&
									    ((int)targetRowDataFormFlags[needle + startX] & 24) == 0)
									{
										var currentFormFlag = targetRowDataFormFlags[needle + startX];
										FormFlagsEncoder.AddBorderStitchLengthFront(ref currentFormFlag);
										targetRowDataFormFlags[needle + startX] = currentFormFlag;
										formFlagsRowModified = true;
									}

									if ((sourceFormFlags[needle] & FormFlags.BorderStitchLengthRear) != 0 && (targetRowDataFormFlags[needle + startX] & FormFlags.BorderStitchLengthRear) == 0 &&
									    ((int)targetRowDataFormFlags[needle + startX] & 24) == 0)
									{
										var currentFormFlag = targetRowDataFormFlags[needle + startX];
										FormFlagsEncoder.AddBorderStitchLengthRear(ref currentFormFlag);
										targetRowDataFormFlags[needle + startX] = currentFormFlag;
										formFlagsRowModified = true;
									}
								}
							}
						}

						// Each buffer is stored back once per row, after all needles, so partial
						// per-needle changes are never written.
						if (formModuleKeyRowModified)
						{
							targetRow.Set(NeedleDataKind.FormModuleKey, targetRowDataFormModuleKey);
						}

						if (formFlagsRowModified)
						{
							targetRow.Set(NeedleDataKind.FormFlags, targetRowDataFormFlags);
						}

						if (stitchLengthFrontRowModified)
						{
							targetRow.Set(NeedleDataKind.StitchLengthIndexFront, targetRowDataStitchLengthFront);
						}

						if (stitchLengthRearRowModified)
						{
							targetRow.Set(NeedleDataKind.StitchLengthIndexRear, targetRowDataStitchLengthRear);
						}

						if (formBorderColorRowModified)
						{
							targetRow.Set(NeedleDataKind.FormBorderColorKey, targetRowDataFormBorderColor);
						}
					}

					// Called only after every row of this shape is written, so the source buffers
					// read above stay valid through the loop.
					pe.Cleanup();
				}
			}
		}
	}
}
