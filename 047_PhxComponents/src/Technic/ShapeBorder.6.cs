/*
 * Builds part of the shape borders for the current row. It widens the first sub-attribute of
 * standalone Kw master-piece entries by their docking span. It also picks the span in the next row
 * that a shape border at a given needle continues into, and supplies small helpers for flags,
 * element kinds and jacquard data. GetNextConvenientSpan narrows the next row's spans to those
 * overlapping the actual span, chooses one, and then calls GetShapeFlagssOut to report the
 * shape-border out flags on either side of the chosen span. The methods share the instance's
 * source state, row/column cache, knitting-element inserter and jacquard picture-side cache, and
 * HasValidMembers checks that these collaborators are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Technic
{
	/// <summary>
	/// Create shape borders for byte/word program actual row from needle source states with kw formula/parameters
	/// </summary>
	internal partial class ShapeBorder : IShapeBorder
	{
		/// <summary>
		/// Does handle entry/exit shapes, where right parts start with widening of needle distance zero and left shapes need to be normalized to have zero start.
		/// </summary>
		private void CheckForCollectiveNarrowing(ref List<KAFormModAttrib> kaFmList)
		{
			// Only Kw source states are adjusted; any other state, or a null list, leaves every
			// entry untouched.
			if (!_srcState.IsStateKw)
			{
				return;
			}
			if (kaFmList == null)
			{
				return;
			}
			KAFormModAttrib previousAttrib = null;
			int count = kaFmList.Count;
			List<(int, int)> swapList = null;
			for (int i = 0; i < count; i++)
			{
				// Master pieces that dock neither right nor left absorb their docking span into
				// the first sub-attribute, which must exist because index 0 is read without a
				// check.
				if (kaFmList[i].IsKwMasterPieceBase() && !kaFmList[i].IsKwDockingToRightBase() && !kaFmList[i].IsKwDockingToLeftBase())
				{
					if (ShapeEntryDirection.ToRight == kaFmList[i].EntryDirection)
					{
						if (kaFmList[i].SpanDockingL.HasValue)
						{
							// When entering to the right, the insert starts at the left docking
							// span and the border is pulled back by its width. For example, a
							// docking span with Start 8 and Count 3 on a width of 5 gives
							// XInsertPos 8, width 8 and offset -3.
							kaFmList[i].ListModSubAttribs[0].XInsertPos = kaFmList[i].SpanDockingL.Value.Item1.Start;
							kaFmList[i].ListModSubAttribs[0].NarrowWideningWidth += kaFmList[i].SpanDockingL.Value.Item1.Count;
							kaFmList[i].ListModSubAttribs[0].BorderPositionOffset = -kaFmList[i].SpanDockingL.Value.Item1.Count;
						}
					}
					if (ShapeEntryDirection.ToLeft == kaFmList[i].EntryDirection && kaFmList[i].SpanDockingR.HasValue)
					{
						// When entering to the left, the insert position moves right by the right
						// docking span's count and the offset is positive. For example, XInsertPos
						// 12 and width 5 with Count 2 give XInsertPos 14, width 7 and offset +2.
						kaFmList[i].ListModSubAttribs[0].XInsertPos += kaFmList[i].SpanDockingR.Value.Item1.Count;
						kaFmList[i].ListModSubAttribs[0].NarrowWideningWidth += kaFmList[i].SpanDockingR.Value.Item1.Count;
						kaFmList[i].ListModSubAttribs[0].BorderPositionOffset = kaFmList[i].SpanDockingR.Value.Item1.Count;
					}
				}
				if (previousAttrib == null)
				{
					previousAttrib = kaFmList[i];
					continue;
				}
				KAFormModAttrib.KAFormModSubAttrib subAttrib = kaFmList[i].ListModSubAttribs.FirstOrDefault();
				KAFormModAttrib.KAFormModSubAttrib previousSubAttrib = previousAttrib.ListModSubAttribs.FirstOrDefault();
				if (subAttrib == null || previousSubAttrib == null)
				{
					previousAttrib = kaFmList[i];
					continue;
				}
				if (true /* other version: ModuleTypes.RegularModule != subAttrib.FormModKeyKind */ || true /* other version: ModuleTypes.RegularModule != previousSubAttrib.FormModKeyKind */ || subAttrib.EntryDirection != previousSubAttrib.EntryDirection)
				{
					previousAttrib = kaFmList[i];
					continue;
				}
				if (previousAttrib.IsKwDockingToRightBase() && kaFmList[i].IsKwMasterPieceBase() && previousAttrib.BorderPositionRight == kaFmList[i].BorderPositionLeft - 1)
				{
					previousAttrib.KwMasterDocking |= kaFmList[i].KwMasterDockingBase;
					kaFmList[i].KwMasterDocking |= previousAttrib.KwMasterDockingBase;
					kaFmList[i].ListModSubAttribs[0].XInsertPos = previousAttrib.ListModSubAttribs[0].XInsertPos + previousAttrib.ListModSubAttribs[0].NarrowWideningWidth - 1;
					kaFmList[i].ListModSubAttribs[0].NarrowWideningWidth = kaFmList[i].ListModSubAttribs[0].ColumnMark - kaFmList[i].ListModSubAttribs[0].XInsertPos + 1;
					kaFmList[i].ListModSubAttribs[0].BorderPositionOffset = 0;
					previousAttrib.ListModSubAttribs[0].RackStepOffset = kaFmList[i].ListModSubAttribs[0].RackStep;
					kaFmList[i].KaFmDocking = previousAttrib;
					previousAttrib.KaFmDocking = kaFmList[i];
				}
				else if (previousAttrib.IsKwMasterPieceBase() && kaFmList[i].IsKwDockingToLeftBase() && previousAttrib.BorderPositionRight + 1 == kaFmList[i].BorderPositionLeft)
				{
					previousAttrib.KwMasterDocking |= kaFmList[i].KwMasterDockingBase;
					kaFmList[i].KwMasterDocking |= previousAttrib.KwMasterDockingBase;
					previousAttrib.ListModSubAttribs[0].XInsertPos = kaFmList[i].ListModSubAttribs[0].XInsertPos - kaFmList[i].ListModSubAttribs[0].NarrowWideningWidth + 1;
					previousAttrib.ListModSubAttribs[0].NarrowWideningWidth = Math.Abs(previousAttrib.ListModSubAttribs[0].ColumnMark - previousAttrib.ListModSubAttribs[0].XInsertPos) + 1;
					previousAttrib.ListModSubAttribs[0].BorderPositionOffset = 0;
					kaFmList[i].ListModSubAttribs[0].RackStepOffset = previousAttrib.ListModSubAttribs[0].RackStep;
					kaFmList[i].KaFmDocking = previousAttrib;
					previousAttrib.KaFmDocking = kaFmList[i];
					if (swapList == null)
					{
						swapList = new List<(int, int)>();
					}
					swapList.Add((i - 1, i));
				}
				previousAttrib = kaFmList[i];
			}
			if (swapList != null)
			{
				foreach (var (first, second) in swapList)
				{
					(kaFmList[first], kaFmList[second]) = (kaFmList[second], kaFmList[first]);
				}
			}
		}

		/// <summary>
		/// Finds the span in the next row's span list that continues actualSpan at the given
		/// needle. On failure, or when any of the flag data, next row or span list is null, it
		/// returns false with spNext at Start -1 and Count 0. On success, aboveFlagLeft and
		/// aboveFlagRight hold any out flags that border spNext in the next row, and otherwise stay
		/// None.
		/// </summary>
		private bool GetNextConvenientSpan(int needle, (PhxSpan<int>, byte, byte) actualSpan, ref INeedleDataBase<FormFlags> actualFormFlags, ModuleTypes formModuleKeyKind, ref IRowData iRdNext, ref List<(PhxSpan<int>, byte, byte)> spNextList, out PhxSpan<int> spNext, out FormFlags aboveFlagLeft, out FormFlags aboveFlagRight, KwLayer layer = NoLayer)
		{
			spNext = new PhxSpan<int>
			{
				Start = -1,
				Count = 0
			};
			aboveFlagLeft = (aboveFlagRight = FormFlags.None);
			if (actualFormFlags == null || iRdNext == null || spNextList == null)
			{
				return false;
			}
			int nx = needle;
			// The reference position is the span edge nearer the needle, where the right distance
			// is measured to one past the end and ties go to the end. For span Start 10 Count 5,
			// needle 12 gives 10 (2 against 3), and needle 13 gives 14 (3 against 2).
			int xPosBorder = ((Math.Abs(nx - actualSpan.Item1.Start) < Math.Abs(nx - (actualSpan.Item1.Start + actualSpan.Item1.Count))) ? actualSpan.Item1.Start : (actualSpan.Item1.Start + actualSpan.Item1.Count - 1));
			List<int> indexList = new List<int>();
			// Knit-through needles found in the actual flags can replace the span edge as the
			// reference position. The Where callback moves xPosBorder each time an index is
			// strictly closer to the needle than the best so far, so the edge survives ties and,
			// among equally close indices, the earlier one is kept.
			if (actualFormFlags.Where(delegate(FormFlags k, int n)
			{
				if (RowColDataCache.IsShapeBorderFlagKnitThrough(k))
				{
					indexList.Add(n);
					return true;
				}
				return false;
			}).Any() && indexList.Any())
			{
				int minima = Math.Abs(xPosBorder - nx);
				List<int> closerIndices = indexList.Where(delegate(int id)
				{
					if (Math.Abs(id - nx) < minima)
					{
						minima = Math.Abs(id - nx);
						xPosBorder = id;
						return true;
					}
					return false;
				}).ToList();
				if (closerIndices.Any())
				{
					closerIndices.Clear();
				}
			}
			bool searchLeft = true;
			bool isTechFaceKnit = false;
			if (false /* other version: (actualFormFlags[xPosBorder] & FormFlags.SHAPE_START_TECHFACE) != FormFlags.None */ || (0 < xPosBorder && false /* other version: (actualFormFlags[xPosBorder - 1] & FormFlags.SHAPE_START_TECHFACE) != FormFlags.None */))
			{
				iRdNext.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var needleActions);
				iRdNext.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out var transparencies);
				if (true /* other version: NeedleActionId.Kmiss != needleActions[xPosBorder] && NeedleTransparency.Miss != transparencies[xPosBorder] */)
				{
					isTechFaceKnit = true;
				}
			}
			NeedleDataKind dataKind = ((true /* other version: KwLayer.Knitways != layer */) ? NeedleDataKind.FormFlagsL1 : NeedleDataKind.FormFlags);
			INeedleDataBase<FormFlags> needleDataFormFlagsNext = iRdNext.GetOrDefault<INeedleDataBase<FormFlags>>(dataKind);
			// A knit-through flag at the reference position sends the search through the next
			// row's needle flags instead of through the overlap filter below.
			if (RowColDataCache.IsShapeBorderFlagKnitThrough(actualFormFlags[xPosBorder]) || isTechFaceKnit)
			{
				if (false /* other version: formModuleKeyKind == ModuleTypes.WidenTakeModule */ || false /* other version: formModuleKeyKind == ModuleTypes.ReverseWidenTakeModule */)
				{
					if (false /* other version: (actualFormFlags[xPosBorder] & FormFlags.SHAPE_FLAG_STATE_END) != FormFlags.None */)
					{
						searchLeft = false;
					}
				}
				else if (false /* other version: (actualFormFlags[xPosBorder] & FormFlags.SHAPE_FLAG_STATE_START) != FormFlags.None */)
				{
					searchLeft = false;
				}
				int count = needleDataFormFlagsNext.Length;
				int indexF = -1;
				if (searchLeft)
				{
					for (int pos = xPosBorder; pos >= 0; pos--)
					{
						if (false /* other version: formModuleKeyKind == ModuleTypes.WidenTakeModule */ || false /* other version: formModuleKeyKind == ModuleTypes.ReverseWidenTakeModule */)
						{
							if (true /* other version: (needleDataFormFlagsNext[pos] & FormFlags.SHAPE_FLAG_STATE_START) == FormFlags.None */)
							{
								continue;
							}
							indexF = pos;
							break;
						}
						if (false /* other version: (needleDataFormFlagsNext[pos] & FormFlags.SHAPE_FLAG_STATE_END) != FormFlags.None */)
						{
							indexF = pos;
							break;
						}
					}
				}
				else
				{
					for (int pos = xPosBorder; pos < count; pos++)
					{
						if (false /* other version: formModuleKeyKind == ModuleTypes.WidenTakeModule */ || false /* other version: formModuleKeyKind == ModuleTypes.ReverseWidenTakeModule */)
						{
							if (true /* other version: (needleDataFormFlagsNext[pos] & FormFlags.SHAPE_FLAG_STATE_END) == FormFlags.None */)
							{
								continue;
							}
							indexF = pos;
							break;
						}
						if (false /* other version: (needleDataFormFlagsNext[pos] & FormFlags.SHAPE_FLAG_STATE_START) != FormFlags.None */)
						{
							indexF = pos;
							break;
						}
					}
				}
				if (-1 == indexF)
				{
					return false;
				}
				spNext = spNextList.FirstOrDefault<(PhxSpan<int>, byte, byte)>((((PhxSpan<int>, byte, byte) i) => i.Item1.Start <= indexF && indexF < i.Item1.Start + i.Item1.Count)).Item1;
				if (searchLeft)
				{
					if (false /* other version: formModuleKeyKind == ModuleTypes.WidenTakeModule */ || false /* other version: formModuleKeyKind == ModuleTypes.ReverseWidenTakeModule */)
					{
						int lastPos = spNext.Start + spNext.Count - 1;
						spNext.Start = indexF;
						spNext.Count = Math.Abs(lastPos - spNext.Start) + 1;
					}
					else
					{
						spNext.Count = Math.Abs(indexF - spNext.Start) + 1;
					}
				}
				else if (false /* other version: formModuleKeyKind == ModuleTypes.WidenTakeModule */ || false /* other version: formModuleKeyKind == ModuleTypes.ReverseWidenTakeModule */)
				{
					spNext.Count = Math.Abs(indexF - spNext.Start) + 1;
				}
				else
				{
					int lastPos = spNext.Start + spNext.Count - 1;
					spNext.Start = indexF;
					spNext.Count = Math.Abs(lastPos - spNext.Start) + 1;
				}
				GetShapeFlagssOut(spNext, ref aboveFlagLeft, ref aboveFlagRight, needleDataFormFlagsNext);
				return true;
			}
			// A next-row span is a candidate when it overlaps actualSpan (one span's start or
			// one-past-end lies within the other, ends included), its first needle carries no out
			// flag in the next row, its second byte matches, and either its third byte matches or
			// actualSpan's third byte is 31. Touching spans count: actual [10,15) and a next span
			// starting at 15 overlap.
			List<(PhxSpan<int>, byte, byte)> candidates = spNextList.Where(delegate((PhxSpan<int>, byte, byte) i)
			{
				if ((i.Item1.Start < actualSpan.Item1.Start || i.Item1.Start > actualSpan.Item1.Start + actualSpan.Item1.Count || RowColDataCache.IsShapeBorderFlagOut(needleDataFormFlagsNext[i.Item1.Start]) || i.Item2 != actualSpan.Item2 || i.Item3 != actualSpan.Item3) && (i.Item1.Start + i.Item1.Count < actualSpan.Item1.Start || i.Item1.Start + i.Item1.Count > actualSpan.Item1.Start + actualSpan.Item1.Count || RowColDataCache.IsShapeBorderFlagOut(needleDataFormFlagsNext[i.Item1.Start]) || i.Item2 != actualSpan.Item2 || i.Item3 != actualSpan.Item3) && (actualSpan.Item1.Start < i.Item1.Start || actualSpan.Item1.Start > i.Item1.Start + i.Item1.Count || RowColDataCache.IsShapeBorderFlagOut(needleDataFormFlagsNext[i.Item1.Start]) || i.Item2 != actualSpan.Item2 || i.Item3 != actualSpan.Item3) && (actualSpan.Item1.Start + actualSpan.Item1.Count < i.Item1.Start || actualSpan.Item1.Start + actualSpan.Item1.Count > i.Item1.Start + i.Item1.Count || RowColDataCache.IsShapeBorderFlagOut(needleDataFormFlagsNext[i.Item1.Start]) || i.Item2 != actualSpan.Item2 || i.Item3 != actualSpan.Item3) && (i.Item1.Start < actualSpan.Item1.Start || i.Item1.Start > actualSpan.Item1.Start + actualSpan.Item1.Count || RowColDataCache.IsShapeBorderFlagOut(needleDataFormFlagsNext[i.Item1.Start]) || i.Item2 != actualSpan.Item2 || 31 != actualSpan.Item3) && (i.Item1.Start + i.Item1.Count < actualSpan.Item1.Start || i.Item1.Start + i.Item1.Count > actualSpan.Item1.Start + actualSpan.Item1.Count || RowColDataCache.IsShapeBorderFlagOut(needleDataFormFlagsNext[i.Item1.Start]) || i.Item2 != actualSpan.Item2 || 31 != actualSpan.Item3) && (actualSpan.Item1.Start < i.Item1.Start || actualSpan.Item1.Start > i.Item1.Start + i.Item1.Count || RowColDataCache.IsShapeBorderFlagOut(needleDataFormFlagsNext[i.Item1.Start]) || i.Item2 != actualSpan.Item2 || 31 != actualSpan.Item3))
				{
					return actualSpan.Item1.Start + actualSpan.Item1.Count >= i.Item1.Start && actualSpan.Item1.Start + actualSpan.Item1.Count <= i.Item1.Start + i.Item1.Count && !RowColDataCache.IsShapeBorderFlagOut(needleDataFormFlagsNext[i.Item1.Start]) && i.Item2 == actualSpan.Item2 && 31 == actualSpan.Item3;
				}
				return true;
			}).ToList();
			if (!candidates.Any())
			{
				return false;
			}
			// A single candidate is taken directly, but it may be merged with a neighbouring span
			// across an out flag that the actual span does not have on that side.
			if (1 == candidates.Count)
			{
				spNext = candidates.ElementAt(0).Item1;
				GetShapeFlagssOut(spNext, ref aboveFlagLeft, ref aboveFlagRight, needleDataFormFlagsNext);
				FormFlags actualFlagLeft = FormFlags.None;
				FormFlags actualFlagRight = FormFlags.None;
				GetShapeFlagssOut(actualSpan.Item1, ref actualFlagLeft, ref actualFlagRight, actualFormFlags);
				if (RowColDataCache.IsShapeBorderFlagOut(aboveFlagLeft) && !RowColDataCache.IsShapeBorderFlagOut(actualFlagLeft))
				{
					// The span holding the needle just left of spNext is prepended unless it
					// starts where the actual span starts. For example, spNext Start 20 Count 5
					// and a neighbour Start 15 Count 5 give Start 15 Count 10, and the left flag
					// is cleared.
					int n = spNext.Start - 1;
					if (0 <= n)
					{
						var (phxSpan, _, _) = spNextList.FirstOrDefault<(PhxSpan<int>, byte, byte)>((((PhxSpan<int>, byte, byte) i) => i.Item1.Start <= n && n < i.Item1.Start + i.Item1.Count));
						if (phxSpan != PhxSpan<int>.Empty && phxSpan.Start != actualSpan.Item1.Start)
						{
							spNext.Start = phxSpan.Start;
							spNext.Count += phxSpan.Count;
							aboveFlagLeft = FormFlags.None;
							return true;
						}
					}
				}
				else if (RowColDataCache.IsShapeBorderFlagOut(aboveFlagRight) && !RowColDataCache.IsShapeBorderFlagOut(actualFlagRight))
				{
					// The mirror case appends the span holding the needle just past spNext, unless
					// that span ends where the actual span ends, and then clears the right flag.
					int n2 = spNext.Start + spNext.Count;
					if (n2 < needleDataFormFlagsNext.Length)
					{
						var (phxSpan2, _, _) = spNextList.FirstOrDefault<(PhxSpan<int>, byte, byte)>((((PhxSpan<int>, byte, byte) i) => i.Item1.Start <= n2 && n2 < i.Item1.Start + i.Item1.Count));
						if (phxSpan2 != PhxSpan<int>.Empty && phxSpan2.Start + phxSpan2.Count - 1 != actualSpan.Item1.Start + actualSpan.Item1.Count - 1)
						{
							spNext.Count += phxSpan2.Count;
							aboveFlagRight = FormFlags.None;
							return true;
						}
					}
				}
				// Without a merge, the single candidate is returned with the out flags read above.
				return true;
			}
			// With several candidates, the first one is the starting choice, and each later one is
			// measured by its nearer end to the needle.
			using (List<(PhxSpan<int>, byte, byte)>.Enumerator enumerator = candidates.GetEnumerator())
			{
				enumerator.MoveNext();
				int distance = Math.Min(Math.Abs(enumerator.Current.Item1.Start - nx), Math.Abs(enumerator.Current.Item1.Start + enumerator.Current.Item1.Count - 1 - nx));
				int minDistance = distance;
				spNext = enumerator.Current.Item1;
				while (enumerator.MoveNext())
				{
					distance = Math.Min(Math.Abs(enumerator.Current.Item1.Start - nx), Math.Abs(enumerator.Current.Item1.Start + enumerator.Current.Item1.Count - 1 - nx));
					// If the needle lies in the gap between the current choice and the next
					// candidate, the later one is taken only when the row cache reports a step to
					// the left. For example, with needle 18 and candidates 10..14 and 22..26, the
					// result depends on that step direction, not on distance. The same step test
					// decides a tie in distance, provided actualSpan does not start at needle 0.
					if (spNext.Start + spNext.Count <= nx && nx < enumerator.Current.Item1.Start)
					{
						if (false /* other version: (actualFormFlags[actualSpan.Item1.Start - 1] & FormFlags.SHAPE_START_TECHFACE) != FormFlags.None */)
						{
							spNext = enumerator.Current.Item1;
						}
						else if (_rowColDataCache.GetNextStepDirection(iRdNext.RowId, nx, out var bToLeft, layer) && bToLeft)
						{
							spNext = enumerator.Current.Item1;
						}
					}
					else if (distance < minDistance)
					{
						// A strictly nearer candidate always replaces the choice and lowers the
						// minimum; the gap case above does not lower it.
						minDistance = distance;
						spNext = enumerator.Current.Item1;
					}
					else if (minDistance == distance && 0 < actualSpan.Item1.Start)
					{
						if (false /* other version: (actualFormFlags[actualSpan.Item1.Start - 1] & FormFlags.SHAPE_START_TECHFACE) != FormFlags.None */)
						{
							spNext = enumerator.Current.Item1;
						}
						else if (_rowColDataCache.GetNextStepDirection(iRdNext.RowId, nx, out var bToLeft2, layer) && bToLeft2)
						{
							spNext = enumerator.Current.Item1;
						}
					}
				}
				// The out flags are read for the final choice only.
				GetShapeFlagssOut(spNext, ref aboveFlagLeft, ref aboveFlagRight, needleDataFormFlagsNext);
				return true;
			}
		}

		/// <summary>
		/// Copies the next row's flags at the needles just left and just right of spNext into the
		/// out parameters, but only when the needle lies inside the row and its flag is a
		/// shape-border out flag. Otherwise the caller's value stays, which is why callers preset
		/// None. For example, span Start 20 Count 5 reads needles 19 and 25.
		/// </summary>
		private static void GetShapeFlagssOut(PhxSpan<int> spNext, ref FormFlags aboveFlagLeft, ref FormFlags aboveFlagRight, INeedleDataBase<FormFlags> needleDataFormFlagsNext)
		{
			if (0 <= spNext.Start - 1 && RowColDataCache.IsShapeBorderFlagOut(needleDataFormFlagsNext[spNext.Start - 1]))
			{
				aboveFlagLeft = needleDataFormFlagsNext[spNext.Start - 1];
			}
			if (spNext.Start + spNext.Count < needleDataFormFlagsNext.Length && RowColDataCache.IsShapeBorderFlagOut(needleDataFormFlagsNext[spNext.Start + spNext.Count]))
			{
				aboveFlagRight = needleDataFormFlagsNext[spNext.Start + spNext.Count];
			}
		}

		/// <summary>
		/// Returns the first argument if it carries a shape-border flag, else the second, else
		/// None, so the first wins when both do.
		/// </summary>
		private static FormFlags GetShapeFlags(FormFlags _flags1, FormFlags _flags2)
		{
			if (RowColDataCache.IsShapeBorderFlag(_flags1))
			{
				return _flags1;
			}
			if (RowColDataCache.IsShapeBorderFlag(_flags2))
			{
				return _flags2;
			}
			return FormFlags.None;
		}

		/// <summary>
		/// An index outside the key data gives false. Otherwise, the result is true when the
		/// knitting-element type resolved for the key at that index equals _shapeBorderModuleKind.
		/// </summary>
		private bool IsBorderElement(int index, INeedleDataBase<KeKey16> formModuleKey)
		{
			int length = formModuleKey.Length;
			if (index < 0 || index >= length)
			{
				return false;
			}
			return _shapeBorderModuleKind == _kEInsert.GetKnittingElementType(_keCollection, _srcState, _singlePattern, formModuleKey[index]);
		}

		/// <summary>
		/// True only when the inserter, source state, single pattern and row/column cache are all
		/// set.
		/// </summary>
		private bool HasValidMembers()
		{
			if (_kEInsert != null && _srcState != null && _singlePattern != null)
			{
				return _rowColDataCache != null;
			}
			return false;
		}

		private static bool HasTakeSymbolToList(IRegionizedModuleData ke, bool isSubTypeWideningCorrection)
		{
			if (ke == null)
			{
				return false;
			}
			if (isSubTypeWideningCorrection)
			{
				// other version: widen take modules with aux bar sub types
				// return (ke.ModuleType == ModuleTypes.WidenTakeModule || ke.ModuleType == ModuleTypes.ReverseWidenTakeModule) & (ke.ModuleSubType switch
				// {
				// 	ModuleSubTypes.AuxBarUp => true, 
				// 	ModuleSubTypes.AuxBarDown => true, 
				// 	ModuleSubTypes.AuxBarDownBf => true, 
				// 	ModuleSubTypes.AuxBarUpBf => true, 
				// 	_ => false, 
				// });
				return false;
			}
			return ke.ModuleType switch
			{
				// other version: ModuleTypes.UpperShapeBorder => true, 
				// other version: ModuleTypes.ContinuingSectionBorder => true, 
				// other version: ModuleTypes.ReverseWidenTakeModule => true, 
				// other version: ModuleTypes.RegularModule => true, 
				// other version: ModuleTypes.WidenTakeModule => true, 
				_ => false, 
			};
		}

		/// <summary>
		/// Stores in kaFms the jacquard key at needle nx, or the empty key when no key data is
		/// given. For a non-empty key it also stores the picture side, which is read from
		/// aJacquardPictureSide, where an entry of byte.MaxValue triggers a table lookup and any
		/// other value is reused.
		/// </summary>
		private void GetKeyValue(INeedleDataJacquardKeyRw iJacquardKey, int nx, KAFormModAttrib.KAFormModSubAttrib kaFms)
		{
			kaFms.JacquardKey = ((iJacquardKey != null) ? iJacquardKey[nx] : JKey16.Empty);
			// An empty key returns early, so kaFms.JacquardPictureSide keeps whatever it held
			// before.
			if (JKey16.Empty.Key == kaFms.JacquardKey.Key)
			{
				// other version: kaFms.JacquardPictureSide = JacquardPictureSide.None;
				return;
			}
			if (iJacquardKey != null && byte.MaxValue == aJacquardPictureSide[(uint)iJacquardKey[nx].Key])
			{
				if (JKey16.Empty.Key == iJacquardKey[nx].Key)
				{
					aJacquardPictureSide[(uint)iJacquardKey[nx].Key] = 3;
				}
				else
				{
					// The lookup uses the unflagged key. A missing table entry stores 3 under both
					// the unflagged and the flagged key, so neither of them reaches the lookup
					// again.
					ITableItemRefJacquard tableItemRefJacquard = tableJacquard?[iJacquardKey[nx].UnFlaggedKey];
					if (tableItemRefJacquard == null)
					{
						aJacquardPictureSide[(uint)iJacquardKey[nx].UnFlaggedKey.Key] = 3;
						aJacquardPictureSide[(uint)iJacquardKey[nx].Key] = 3;
					}
					else
					{
						aJacquardPictureSide[(uint)iJacquardKey[nx].Key] = (byte)tableItemRefJacquard.PictureSide;
					}
				}
			}
			if (iJacquardKey != null)
			{
				// Each non-empty key ends with its cached byte cast to JacquardPictureSide,
				// whether it was just looked up or stored earlier.
				kaFms.JacquardPictureSide = (JacquardPictureSide)aJacquardPictureSide[(uint)iJacquardKey[nx].Key];
			}
		}

		private static int GetTheFactor(ModuleSubTypes moduleSub, KnittingTechnology knittingTechnology)
		{
			int factor = ((false /* other version: KnittingTechnology.PlainPurl == knittingTechnology */) ? 2 : 1);
			if (false /* other version: ModuleSubTypes.AuxBarUp == moduleSub */)
			{
				factor = 1;
			}
			return factor;
		}
	}
}
