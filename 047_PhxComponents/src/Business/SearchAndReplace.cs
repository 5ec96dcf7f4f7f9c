/*
 * Replaces or exchanges needle data at search hits in a knitting pattern, and moves the selection
 * between hits. ReplaceAll picks a replace or exchange routine from the working mode. ReplaceOnce
 * builds a per-row bit mask around the current selection from the search results, then passes it
 * with the selection position to the replace needle-data handler and refreshes the search data.
 * Hit navigation delegates to the selection handler. The cloning helper copies a pattern element
 * and keeps only the needle data kinds its options enable.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System.Reactive.Subjects;

namespace Phx.Components.Business
{
	internal partial class SearchAndReplace : ISearchAndReplace
	{
		public void ReplaceAll()
		{
			// Only Replace and Change modes do anything; Select and any other value leave the
			// pattern untouched.
			switch (WorkingMode)
			{
				case WorkingMode.Replace:
					ExecuteReplaceAllInternal();
					break;
				case WorkingMode.Change:
					ExecuteExchangeAllInternal();
					break;
				// Not Allowed
				case WorkingMode.Select:
				default:
					break;
			}
		}

		public void ReplaceOnce()
		{
			// changeAll starts all false, so only bits set below are replaced. searchResults holds
			// one BitArray of hits per row, indexed by row (Y) and then needle (X).
			BitArray[] changeAll = CreateInitialBitArray(false);
			BitArray[] searchResults = CreateSearchResult();

			Position<int> selPos = CurrentStatus.SelectionPosition;
			var hasLocationAction = false; // other version: CurrentStatus.ReplaceListNeedleData.Any(itm => itm.Kind == NeedleDataKind.LocationAction) (no location action kind here)

			IStateDataBase replaceStateData = SearchTargetStateData;

			// An X equal to NrOfNeedles is one past the last needle index and is treated as a
			// whole-row position. If the row has more than one set hit bit, only the hit needles
			// are copied into the mask; otherwise every needle of the row is marked.
			if (selPos.X == replaceStateData.NrOfNeedles)
			{
				if (searchResults[selPos.Y].Cast<bool>().Count(itm => itm) > 1)
				{
					for (int i = 0; i < replaceStateData.NrOfNeedles; i++)
					{
						changeAll[selPos.Y][i] = searchResults[selPos.Y][i];
					}
				}
				else
				{
					for (int i = 0; i < replaceStateData.NrOfNeedles; i++)
					{
						changeAll[selPos.Y][i] = true;
					}
				}
			}
			else
			{
				// For a single cell, the mask bit equals the hit bit, so selecting a cell that is
				// not a hit changes nothing.
				changeAll[selPos.Y][selPos.X] = searchResults[selPos.Y][selPos.X];
			}
			if (hasLocationAction || CurrentStatus.SelectionSize.Height > 1)
			{
				// The block size defaults to the knitting element size. It is replaced by the
				// selection size only when multiple replacement is allowed and the selection spans
				// more than one row.
				Size size = GetKnittingElementSize(true, false);
				// example for block selection
				if (CurrentStatus.CanReplaceKnittingElementMultiple)
				{
					if (CurrentStatus.SelectionSize.Height > 1)
					{
						size = CurrentStatus.SelectionSize;
					}
				}

				// move from current selected position upwards
				if (SearchDirection == SearchDirection.Down)
				{
					// When searching down, the selection sits at the bottom of the block, so the
					// start row moves up by height minus one. For example, Y=10 with height 3
					// gives Y=8 and covers rows 8, 9 and 10.
					selPos = new Position<int>(selPos.X, selPos.Y - (int)size.Height + 1);
				}
				for (int i = 0; i < size.Height; i++)
				{
					//select every single course until end
					int y = selPos.Y + i;
					// The utility receives y by reference and may adjust it before it is used as
					// an index into searchResults and changeAll.
					SearchAndReplaceUtilities.ValidateYPosition(searchResults, ref y);
					if (selPos.X == replaceStateData.NrOfNeedles)
					{
						// A row in a whole-row block is marked only if its own row-position bit is
						// set. It then follows the same rule as the single-row case above.
						if (searchResults[y][selPos.X])
						{
							if (searchResults[y].Cast<bool>().Count(itm => itm) > 1)
							{
								for (int j = 0; j < replaceStateData.NrOfNeedles; j++)
								{
									changeAll[y][j] = searchResults[y][j];
								}
							}
							else
							{
								for (int j = 0; j < replaceStateData.NrOfNeedles; j++)
								{
									changeAll[y][j] = true;
								}
							}
						}
					}
					else
					{
						for (int j = 0; j < size.Width; j++)
						{
							int x = selPos.X + j;
							// x is passed through the same kind of check for row y before it
							// indexes the arrays.
							SearchAndReplaceUtilities.ValidateXPosition(searchResults, y, ref x);
							changeAll[y][x] = searchResults[y][x];
						}
					}
				}
			}

			// The pattern element and drawing attributes are prepared before the handler is
			// initialised with them, and the mask is applied only afterwards.
			IPatternElementData changedPatternElementData = PreparePatternElement(false);
			CreateAndInitDrawingAttributeFormNeedleData();
			int counter = 0;
			if (CurrentStatus.IsPatternElementSearch)
			{
				// The hit counter is read before the replace and written back minus one
				// afterwards. This overwrites any value the update calls below may have set.
				counter = CurrentStatus.SearchPatternElement.SearchHitCounter;
			}


			this.ReplaceNeedleDataHandler.InitDrawingAttributes(changedPatternElementData);
			this.ReplaceNeedleDataHandler.ReplaceNeedleData(changeAll, selPos);

			// The search needle and control data are refreshed after the replace, so the hits
			// reflect the changed pattern.
			this.UpdateSearchNeedleData();
			this.UpdateSearchControlData();

			if (CurrentStatus.IsPatternElementSearch)
			{
				counter--;
				CurrentStatus.SearchPatternElement.SearchHitCounter = counter;
			}
		}

		public bool MoveToFirstHit()
		{
			if (CurrentStatus.AnySearchHit)
			{
				this.SelectionHandler.MoveToFirstHit();
			}

			// The flag is returned even when there are no hits, so it then reflects whatever state
			// the selection handler already holds.
			return this.SelectionHandler.IsActualHitPositionFound;
		}

		public bool MoveToNextHit(bool withUpdate = true)
		{
			if (CurrentStatus.AnySearchHit)
			{
				this.SelectionHandler.SelectNextSearchHit();
				if (withUpdate)
				{
					// Passing withUpdate as false skips the transaction client update. This lets a
					// caller move several times and update once.
					this.SearchTargetStateData.UpdateTransactionClient();
				}
			}

			return SelectionHandler.IsActualHitPositionFound;
		}

		public void ProtectSearchHits()
		{
			// Both methods share one routine. The argument 1 protects the hits and 0 unprotects
			// them.
			this.ProtectOrUnProtectSearchHits(1);
		}

		public void UnProtectSearchHits()
		{
			this.ProtectOrUnProtectSearchHits(0);
		}

		public void SetSearchHitsToSelection(bool selectAdditive)
		{
			// No explicit argument is given, only null. selectAdditive decides whether the hits
			// are added to the existing selection.
			this.SelectSearchHits(null, selectAdditive);
		}

		private IPatternElementData GetClonedPatternElementForSearchAndReplace(IPatternElementData srcPatternElementData, PatternElementOptions options)
		{
			// The whole element is cloned, and then each row's needle data kinds are overwritten
			// from the source row at the same index.
			IPatternElementData clonedPatternElement = srcPatternElementData.PhxClone();

			//copy some needle types (this version's kinds of each option, as NeedleDataCache caches them)
			for (int i = 0; i < clonedPatternElement.StateData.Rows.Count; i++)
			{
				IRowData currentRow = clonedPatternElement.StateData.GetRowByIndex(i);
				IRowData originalRow = srcPatternElementData.StateData.GetRowByIndex(i);

				if (options.IsOptionColor)
				{
					// Each enabled option copies the front and rear values from the source as
					// writeable copies. A disabled option sets both to default, so the clone
					// carries only the chosen kinds.
					currentRow.Set(NeedleDataKind.ColorIndexFront, originalRow.GetOrDefault(NeedleDataKind.ColorIndexFront).GetWriteable());
					currentRow.Set(NeedleDataKind.ColorIndexRear, originalRow.GetOrDefault(NeedleDataKind.ColorIndexRear).GetWriteable());
				}
				else
				{
					currentRow.Set(NeedleDataKind.ColorIndexFront, default);
					currentRow.Set(NeedleDataKind.ColorIndexRear, default);
				}
				if (options.IsOptionNeedleAction)
				{
					currentRow.Set(NeedleDataKind.NeedleActionFront, originalRow.GetOrDefault(NeedleDataKind.NeedleActionFront).GetWriteable());
					currentRow.Set(NeedleDataKind.NeedleActionRear, originalRow.GetOrDefault(NeedleDataKind.NeedleActionRear).GetWriteable());
					// other version (no such needle data kind here): currentRow.Set(NeedleDataKind.NeedleActionSelect, originalRow.GetOrDefault(NeedleDataKind.NeedleActionSelect).GetWriteable());
					// other version (no such needle data kind here): currentRow.Set(NeedleDataKind.NeedleActionPlating, originalRow.GetOrDefault(NeedleDataKind.NeedleActionPlating).GetWriteable());
					// other version (no such needle data kind here): currentRow.Set(NeedleDataKind.NeedleActionPartialPlatingExt, originalRow.GetOrDefault(NeedleDataKind.NeedleActionPartialPlatingExt).GetWriteable());
					// other version (no such needle data kind here): currentRow.Set(NeedleDataKind.NeedleActionJacquardPlating, originalRow.GetOrDefault(NeedleDataKind.NeedleActionJacquardPlating).GetWriteable());
				}
				else
				{
					currentRow.Set(NeedleDataKind.NeedleActionFront, default);
					currentRow.Set(NeedleDataKind.NeedleActionRear, default);
					// other version (no such needle data kind here): currentRow.Set(NeedleDataKind.NeedleActionSelect, default);
					// other version (no such needle data kind here): currentRow.Set(NeedleDataKind.NeedleActionPlating, default);
					// other version (no such needle data kind here): currentRow.Set(NeedleDataKind.NeedleActionPartialPlatingExt, default);
					// other version (no such needle data kind here): currentRow.Set(NeedleDataKind.NeedleActionJacquardPlating, default);
				}
				if (options.IsOptionStitchLength)
				{
					currentRow.Set(NeedleDataKind.StitchLengthIndexFront, originalRow.GetOrDefault(NeedleDataKind.StitchLengthIndexFront).GetWriteable());
					currentRow.Set(NeedleDataKind.StitchLengthIndexRear, originalRow.GetOrDefault(NeedleDataKind.StitchLengthIndexRear).GetWriteable());
				}
				else
				{
					currentRow.Set(NeedleDataKind.StitchLengthIndexFront, default);
					currentRow.Set(NeedleDataKind.StitchLengthIndexRear, default);
				}
				if (options.IsOptionStitchLengthSecond)
				{
					currentRow.Set(NeedleDataKind.StitchLengthSecondFront, originalRow.GetOrDefault(NeedleDataKind.StitchLengthSecondFront).GetWriteable());
					currentRow.Set(NeedleDataKind.StitchLengthSecondRear, originalRow.GetOrDefault(NeedleDataKind.StitchLengthSecondRear).GetWriteable());
				}
				else
				{
					currentRow.Set(NeedleDataKind.StitchLengthSecondFront, default);
					currentRow.Set(NeedleDataKind.StitchLengthSecondRear, default);
				}
				if (options.IsOptionShapeForm)
				{
					currentRow.Set(NeedleDataKind.FormFlags, originalRow.GetOrDefault(NeedleDataKind.FormFlags).GetWriteable());
					currentRow.Set(NeedleDataKind.FormModuleKey, originalRow.GetOrDefault(NeedleDataKind.FormModuleKey).GetWriteable());
				}
				else
				{
					currentRow.Set(NeedleDataKind.FormFlags, default);
					currentRow.Set(NeedleDataKind.FormModuleKey, default);
				}
				if (options.IsOptionNotSunken)
				{
					currentRow.Set(NeedleDataKind.SystemModificationFront, originalRow.GetOrDefault(NeedleDataKind.SystemModificationFront).GetWriteable());
					currentRow.Set(NeedleDataKind.SystemModificationRear, originalRow.GetOrDefault(NeedleDataKind.SystemModificationRear).GetWriteable());
				}
				else
				{
					currentRow.Set(NeedleDataKind.SystemModificationFront, default);
					currentRow.Set(NeedleDataKind.SystemModificationRear, default);
				}
			}
			// The clone is tagged as coming from search and replace, and its identity is changed
			// so it is not confused with the source element.
			clonedPatternElement.MetaData.Source = PatternElementSource.SearchAndReplace;
			clonedPatternElement.ChangeIdentity(true);

			return clonedPatternElement;
		}
	}
}
