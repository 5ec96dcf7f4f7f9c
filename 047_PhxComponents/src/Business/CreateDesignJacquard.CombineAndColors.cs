/*
 * Merges jacquard table entries, checks whether jacquards share a colour arrangement, draws or
 * duplicates a jacquard in a design or pattern-element state, finds jacquards enclosed by another
 * jacquard, and gathers colours. The methods share the instance's working state. Init selects the
 * state to edit, SetJacquardAreaFromJacquard or JacquardArea marks the region, and
 * DrawJacquardToWorkingAreaInternal paints a table item into that region. CombineJacquards moves
 * through many states this way and afterwards re-inits the state that was current before it began.
 * The colour readers use the colors and boundingRect that GetWorkingAreaAndColors fills for the
 * current area.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business
{
	internal partial class CreateDesignJacquard : ICreateDesignJacquard
	{
		/// <summary>
		/// Returns Key16.Empty for null or empty input; otherwise one key becomes the target. Each
		/// other key is redrawn as the target wherever it is used, and colour-arrangement rows are
		/// rekeyed to it. Finally the table is pruned and the target key is returned.
		/// </summary>
		public Key16 CombineJacquards(IEnumerable<Key16> jacquardTableKeys, bool onlyWithSameAttributes,
			IStateDataBase[]? statesToCheck = null)
		{
			if (jacquardTableKeys == null)
				return Key16.Empty;

			// The set collapses duplicates, so input 5, 7, 5 gives two keys: the first one
			// enumerated is the target, and the other is merged into it.
			var jacKeyArray = jacquardTableKeys.ToHashSet();
			if (!jacKeyArray.Any())
				return Key16.Empty;

			var targetKey = jacKeyArray.FirstOrDefault();
			var changingKeys = jacKeyArray.Except([targetKey]);

			// ReSharper disable once UseCollectionExpression
			var affectedStates = new List<IStateDataBase>();

			// Remembered because the Init calls in the loop switch the working state away from it.
			var actState = (IStateDataBase?)designState ?? patternElementState;

			foreach (var changingKey in changingKeys)
			{
				IStateDataBase[] statesWithActJacquard;
				IColorArrangementStateData[] caStatesWithActJacquard;
				if (statesToCheck == null)
				{
					// Without a given list, the whole project is searched for states that use the
					// key.
					caStatesWithActJacquard = GetColorArrangementStatesWithJacquard(changingKey);
					statesWithActJacquard = GetStatesWithJacquardInNeedleArea(changingKey);
				}
				else
				{
					var caStates = statesToCheck.OfType<IColorArrangementStateData>().ToArray();
					caStatesWithActJacquard = caStates.Where(
							caState => caState.UsedInformation.IsTableKeyUsed(TableKind.Jacquard, changingKey))
						.ToArray();
					if (!caStatesWithActJacquard.Any())
					{
						// If none of the given colour-arrangement states uses the key, the
						// project-wide search is used instead.
						caStatesWithActJacquard = GetColorArrangementStatesWithJacquard(changingKey);
					}

					// No fallback here: if none of the given non-arrangement states uses the key,
					// only the current design or pattern-element state below gets redrawn.
					statesWithActJacquard = statesToCheck
						.Except(caStates)
						.Where(state => state.UsedInformation.IsTableKeyUsed(TableKind.Jacquard, changingKey))
						.ToArray();
				}


				foreach (var designStateData in statesWithActJacquard.OfType<IDesignStateData>())
				{
					// Each state is made the working state, its region covered by the changing key
					// is selected, and the target is drawn over it with merging on.
					Init(designStateData);
					SetJacquardAreaFromJacquard(changingKey);
					DrawJacquardToWorkingAreaInternal(tableJacquard![targetKey], true);
					affectedStates.Add(designStateData);
				}

				foreach (var patternElementArea in statesWithActJacquard.OfType<IPatternElementStateData>())
				{
					Init(patternElementArea);
					SetJacquardAreaFromJacquard(changingKey);
					DrawJacquardToWorkingAreaInternal(tableJacquard![targetKey], true);
					affectedStates.Add(patternElementArea);
				}

				// Only one should be > null
				if (designState != null)
				{
					// The current state is also redrawn, even if it was already handled in the
					// loops above.
					Init(designState);
					SetJacquardAreaFromJacquard(changingKey);
					DrawJacquardToWorkingAreaInternal(tableJacquard![targetKey], true);
					affectedStates.Add(designState);
				}

				if (patternElementState != null)
				{
					Init(patternElementState);
					SetJacquardAreaFromJacquard(changingKey);
					DrawJacquardToWorkingAreaInternal(tableJacquard![targetKey], true);
					affectedStates.Add(patternElementState);
				}

				// A changed jacquard can have two JCAs - one on front and one on back
				if (caStatesWithActJacquard.Any())
				{
					// Both keys are built with a false flag, so Replace swaps the plain keys in
					// rows whose unflagged data hold the changing key.
					var caJacKeyToChange = new JKey16(changingKey.Key, false);
					var caJacKeyTarget = new JKey16(targetKey.Key, false);
					foreach (var jacquardColorArrangement in caStatesWithActJacquard)
					{
						bool modified = false;
						foreach (var row in jacquardColorArrangement.Rows.Where(
							         row => row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey)
								         .GetUnflaggedData().Contains(changingKey)))
						{
							var jk = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
							jk.Replace(caJacKeyToChange, caJacKeyTarget);
							if (jk.IsModified)
							{
								row.Set(NeedleDataKind.JacquardKey, jk);
							}

							// Set for every matching row, even when Replace changed nothing, so
							// the arrangement is still refreshed later.
							modified = true;
						}

						if (modified)
						{
							affectedStates.Add(jacquardColorArrangement);
						}
					}
				}
			}

			// Restores the state that was current on entry, undoing the switches made in the loop.
			if (actState is IDesignStateData ds)
			{
				Init(ds);
			}
			else if (actState is IPatternElementStateData pa)
			{
				Init(pa);
			}

			// Used information is refreshed only after all edits; a state added for several
			// changing keys is refreshed once per addition.
			affectedStates.ForEach(state => state.UpdateUsedInformation());

			// Entries of the merged keys that are no longer referenced anywhere are dropped here.
			RemoveNotUsedJacuardsFromTable();

			TestStateForNotExistingJacquardsInTable(State, nameof(CombineJacquards));

			return targetKey;
		}

		/// <summary>
		/// Counts, for each colour-arrangement state, how many of the given keys it uses. Returns
		/// false as soon as any state uses two or more of them. For example, keys A and B both used
		/// by arrangement X give X a count of 2 and a result of false. Empty input gives true.
		/// </summary>
		public bool AreJacquardInSameCA(IEnumerable<Key16> jacquardTableKeys,
			IColorArrangementStateData[]? statesToCheck = null)
		{
			var jacKeyArray = jacquardTableKeys.ToHashSet();
			var caUsagesCounter = new Dictionary<IColorArrangementStateData, int>();
			foreach (var jacKey in jacKeyArray)
			{
				IColorArrangementStateData[] caStatesWithActJacquard;

				if (statesToCheck == null)
				{
					caStatesWithActJacquard = GetColorArrangementStatesWithJacquard(jacKey);
				}
				else
				{
					caStatesWithActJacquard = statesToCheck.Where(
							state => state.UsedInformation.IsTableKeyUsed(TableKind.Jacquard, jacKey))
						.ToArray();
					if (!caStatesWithActJacquard.Any())
					{
						// Same fallback as in CombineJacquards: an empty match in the given states
						// falls back to the project-wide search.
						caStatesWithActJacquard = GetColorArrangementStatesWithJacquard(jacKey);
					}
				}

				foreach (var statesWithActJacquard in caStatesWithActJacquard)
				{
					if (caUsagesCounter.ContainsKey(statesWithActJacquard))
					{
						caUsagesCounter[statesWithActJacquard]++;
					}
					else
					{
						caUsagesCounter[statesWithActJacquard] = 1;
					}
				}
			}

			if (caUsagesCounter.Values.Any(jacCount => jacCount > 1))
				return false;

			return true;
		}

		/// <summary>
		/// Returns false without drawing when not initialized. Otherwise messages are rebuilt
		/// around the draw, and the result is whether the draw created any jacquard keys; a null
		/// key list counts as none.
		/// </summary>
		public bool DrawJacquardToWorkingArea(ITableItemRefJacquard tableItemFromVm, bool? doMerge)
		{
			if (!IsInitialized)
				return false;

			messages.Clear();

			DrawJacquardToWorkingAreaInternal(tableItemFromVm, doMerge);

			UpdateMessages(State);

			TestStateForNotExistingJacquardsInTable(State, nameof(DrawJacquardToWorkingArea));
			return actCreatedJacKeys?.Any() ?? false;
		}

		/// <summary>
		/// Works only on design or pattern-element states and returns Key16.Empty for others.
		/// Copies the old item under the next free main key, ensures a colour-table entry for its
		/// colour key, and redraws the old item's area in the state with the copy. Returns the new
		/// key.
		/// </summary>
		public Key16 DuplicateAndReplaceJacquardInPattern(IStateDataBase state, Key16 jacKeyOld)
		{
			if (state.StateKind != StateKind.Design && state.StateKind != StateKind.PatternElement) // other version: DesignState, PatternElementArea
				return Key16.Empty;

			var jacTable = state.PatternProject.TableJacquard;
			var jacItemOld = jacTable[jacKeyOld];
			var jacItemNew = (ITableItemRefJacquard)jacTable.CreateItemFromBase();
			var jacKeyNew = jacTable.GetNextFreeMainKey();
			jacItemNew.Key = jacKeyNew;
			jacItemOld.CopyTo(jacItemNew, false);

			if (jacTable.Presenter is IPatternProjectData patternProjectData &&
			    !patternProjectData.TableColor.ContainsKey(jacItemNew.ColorTableColorKey))
			{
				patternProjectData.TableColor.CreateItem(jacItemNew.ColorTableColorKey);
				// The description names the copy by main index, or by main and sub index for a sub
				// item, e.g. "Jacquard #4.2".
				string description = jacItemNew.IsSubItem
					? $"Jacquard #{jacItemNew.MainIndex}.{jacItemNew.SubIndex}"
					: $"Jacquard #{jacItemNew.MainIndex}";
				patternProjectData.TableColor[jacItemNew.ColorTableColorKey].Description = description;
				patternProjectData.TableColor[jacItemNew.ColorTableColorKey].ItemColor = jacItemNew.Key.ToColor();
			}

			jacTable.Add(jacItemNew);

			jacItemNew.SetJacquardColorPerKey();

			switch (state)
			{
				case IDesignStateData designStateData:
				{
					Init(designStateData);
					// The area is taken from the old key and drawn without merging, so the new
					// item replaces the old one inside it.
					GetWorkingAreaFromTableKey(jacKeyOld, out var jacquardArea);
					JacquardArea = jacquardArea;
					DrawJacquardToWorkingArea(jacItemNew, false);
					// Only design states also have their fade-out ranges rekeyed from the old key
					// to the new one.
					DependencyInjectionFactory.GetInstance<IFadeOutJacquard>()
						.ReplaceJacKeysInFadeOutRanges(designStateData, jacKeyOld, jacKeyNew);
					break;
				}
				case IPatternElementStateData patternElementStateData:
				{
					Init(patternElementStateData);
					GetWorkingAreaFromTableKey(jacKeyOld, out var jacquardArea);
					JacquardArea = jacquardArea;
					DrawJacquardToWorkingArea(jacItemNew, false);
					break;
				}
			}

			// Reads the colours of the area just drawn; sequence colours not found there are
			// flagged as user-added.
			var knownedAllColors = GetColorsFromWorkingArea(false).ToArray();
			// Remark: Jacquard colors are defined by its key because of historical errors (bugs) or by copied project handling.
			// But to handle it correctly we need to mark those added colors as added by user to receive them from JacquardColorSequence.
			foreach (var colorItem in jacItemNew.ColorSequence1Items)
			{
				if (knownedAllColors.Contains(colorItem.ColorKey))
					continue;
				colorItem.IsColorAddedByUser = true;
			}

			return jacKeyNew;
		}

		/// <summary>
		/// Runs lazily, so the table is read when the result is enumerated, not when the method is
		/// called. An external table is compared with the false flag and ends the search; otherwise
		/// the own table is compared with the true flag.
		/// </summary>
		public IEnumerable<ITableItemRefJacquard> FindTableItemsWithSameAttributes(
			ITableItemRefJacquard tableItemFromVm, ITableRefJacquard? externTable = null)
		{
			if (externTable != null)
			{
				foreach (var tableItemToCompare in externTable)
				{
					if (HasSameAttributes(tableItemFromVm, tableItemToCompare, false))
						yield return tableItemToCompare;
				}

				yield break;
			}

			foreach (var tableItemToCompare in tableJacquard!)
			{
				if (HasSameAttributes(tableItemFromVm, tableItemToCompare, true))
					yield return tableItemToCompare;
			}
		}

		/// <summary>
		/// Returns an empty list for a null item. For each row, the slice from the first to the
		/// last occurrence of the surrounding key is split into runs of other keys. Runs touching
		/// an empty key are dropped. Runs next to the surrounding key, and runs next to another
		/// run, are collected; the set removes duplicates across rows.
		/// </summary>
		public IReadOnlyCollection<ITableItemRefJacquard> GetSurroundedJacquardsInPattern(
			ITableItemRefJacquard surroundingJacquardItem)
		{
			if (surroundingJacquardItem == null)
				return new List<ITableItemRefJacquard>();

			var surroundedItems = new HashSet<ITableItemRefJacquard>();
			var jacKeySurrounding = surroundingJacquardItem.Key;
			foreach (var rowData in State.Rows)
			{
				var jacKeyData = rowData.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
				// Rows with no jacquard data cannot contain the surrounding key.
				if (jacKeyData.IsDefault)
					continue;

				var jkeys = jacKeyData.Occurrences.Select(jacKey => jacKey.UnFlaggedKey).ToHashSet();
				// remove the null element
				_ = jkeys.Remove(Key16.Empty);
				// A row is only worth scanning if it holds the surrounding key plus at least one
				// other non-empty key.
				if (jkeys.Count <= 1 || !jkeys.Contains(jacKeySurrounding))
					continue;

				var jacuardRanges = new List<JacquardRange>();

				var jacKeys = jacKeyData.GetUnflaggedData();

				int firstIdx = jacKeys.IndexOf(jacKeySurrounding);
				int lastIdx = jacKeys.LastIndexOf(jacKeySurrounding);

				var jacRow =
					jacKeys.Skip(firstIdx).Take((lastIdx - firstIdx) + 1).ToArray();

				var curJacRange = new JacquardRange();

				// The first entry of jacRow is the surrounding key itself and is skipped; the last
				// entry, also the surrounding key, is scanned so it closes an open range. Every range
				// found has a left neighbour at i - 1 and a right neighbour inside the slice.
				for (int i = 1; i < jacRow.Length; i++)
				{
					// The surrounding key or an empty key closes the open run without starting a
					// new one. A run closed by an empty key gets a right neighbour of 0 and is
					// filtered out below.
					if (jacRow[i].Key == jacKeySurrounding.Key || jacRow[i].Key == 0)
					{
						if (curJacRange.JacKey.Key != jacKeySurrounding.Key &&
						    curJacRange.JacKey.Key != 0)
						{
							curJacRange.JacKeyRight = jacRow[i];
							curJacRange.LastPos = i - 1;
							jacuardRanges.Add(curJacRange);
							curJacRange = new JacquardRange();
						}

						continue;
					}

					// Example: with surrounding key S the row S A A B S gives run A at 1..2 (left
					// S, right B) and run B at 3..3 (left A, right S). Both are direct neighbours,
					// and each also has the other beside it.
					if (curJacRange.JacKey.Key != jacRow[i].Key)
					{
						if (curJacRange.JacKey.Key != jacKeySurrounding.Key &&
						    curJacRange.JacKey.Key != 0)
						{
							curJacRange.JacKeyRight = jacRow[i];
							curJacRange.LastPos = i - 1;
							jacuardRanges.Add(curJacRange);
							curJacRange = new JacquardRange();
						}

						curJacRange.FirstPos = i;
						curJacRange.JacKey = jacRow[i];
						curJacRange.JacKeyLeft = jacRow[i - 1];
					}
				}

				// Only runs whose left and right neighbours are both non-empty keys are kept for
				// the checks below.
				var jacRanges = jacuardRanges.Where(
						range => range.JacKeyLeft.Key != 0 && range.JacKeyRight.Key != 0)
					.ToArray();
				var jacuardsDirectNeighbour =
					jacRanges.Where(range => range.JacKeyLeft.Key == jacKeySurrounding.Key ||
					                         range.JacKeyRight.Key == jacKeySurrounding.Key).ToArray();

				var jacuardsBetweenCandidates =
					jacRanges.Where(range => (range.JacKeyLeft.Key != 0 &&
					                          range.JacKeyLeft.Key != jacKeySurrounding.Key) ||
					                         (range.JacKeyRight.Key != 0 &&
					                          range.JacKeyRight.Key != jacKeySurrounding.Key));

				var jacuardsBetween = new HashSet<Key16>();

				jacuardsDirectNeighbour.ForEach(CollectDirectNeighbour);
				foreach (var jacuardBetweenCandidate in jacuardsBetweenCandidates)
				{
					var leftRange = FindNeighbourRange(jacuardBetweenCandidate, true);
					var rightRange = FindNeighbourRange(jacuardBetweenCandidate, false);
					if (leftRange != null || rightRange != null)
					{
						jacuardsBetween.Add(jacuardBetweenCandidate.JacKey);
					}
				}

				if (jacuardsBetween.Any())
				{
					// Each collected key is looked up in the own jacquard table to give the
					// returned item.
					jacuardsBetween.ForEach(
						jacKey2 => surroundedItems.Add(tableJacquard![jacKey2]));
				}

				// Declared nowhere; written from their names and use (JUDGEMENT): a direct
				// neighbour of the surrounding jacquard is enclosed by it, and a candidate is
				// enclosed when a jacquard range of this row lies right beside it on that side.
				void CollectDirectNeighbour(JacquardRange range) => jacuardsBetween.Add(range.JacKey);

				JacquardRange? FindNeighbourRange(JacquardRange range, bool isLeft) =>
					jacRanges.FirstOrDefault(other => isLeft
						? other.LastPos == range.FirstPos - 1
						: other.FirstPos == range.LastPos + 1);
			}


			return surroundedItems;
		}


		/// <summary>
		/// Both outputs stay -1 unless the instance is initialized, the offset is computed, and the
		/// key resolves to a jacquard element. They also stay -1 when no tile over all rows matches
		/// the picture side; otherwise they hold the smallest and largest colour count.
		/// </summary>
		public void GetColorCountFromKe(UnionKeKeyOrId jacquardKeyOrId, JacquardPictureSide pictureSide, out int minimal,
			out int maximum)
		{
			minimal = -1;
			maximum = -1;

			if (!IsInitialized)
				return;

			if (!ComputeOffset())
				return;

			var regionizedKe = GetRegionizedKe(jacquardKeyOrId);
			if (regionizedKe == null)
				return;

			if (regionizedKe.ModuleType != ModuleTypes.JacquardElement)
				return;

			var jacquardItems = regionizedKe.GetTilesOfKe(0, regionizedKe.StateData.NrOfRows - 1).ToList()
				.FindAll(entry => entry.AttribValues?.JacquardPictureSide == pictureSide);
			if (jacquardItems.Any())
			{
				minimal = jacquardItems.Min(itm => itm.AttribValues.ColorCount);
				maximum = jacquardItems.Max(itm => itm.AttribValues.ColorCount);
			}
		}

		/// <summary>
		/// Returns nothing when not initialized. Otherwise it fills colors and boundingRect for the
		/// given or working state. The returned sequence is the shared colors field itself, so a
		/// later call changes what an earlier caller holds.
		/// </summary>
		public IEnumerable<Key16> GetColorsFromWorkingArea(bool isSuitedJacquard, IStateDataBase? extState = null)
		{
			if (!IsInitialized)
				return Array.Empty<Key16>();

			var state = extState ?? GetWorkingSourceState(false);
			GetWorkingAreaAndColors(state);

			if (isSuitedJacquard)
			{
				var colorRangeInfo = new List<ColorRangeInfo>();

				// Rows run from Y up to Y + Height - 1, e.g. Y = 2 and Height = 3 scan rows 2, 3
				// and 4.
				for (var rowIdx = (int)boundingRect.Y;
				     rowIdx < (int)boundingRect.Y + (int)boundingRect.Height;
				     rowIdx++)
				{
					var rowValues = ComputeColorChangePos(state.GetRowByIndex(rowIdx));
					if (rowValues != null)
					{
						colorRangeInfo.AddRange(rowValues);
					}
				}

				// For suited jacquards the colours are replaced by the distinct colour indices
				// found at colour-change ranges.
				var groupedInfos = colorRangeInfo.GroupBy(itm => itm.ColorIndex);
				colors!.Clear();
				foreach (var groupedInfo in groupedInfos)
				{
					colors.Add(groupedInfo.Key);
				}
			}

			return colors!;
		}

		public IEnumerable<Key16> GetColorsInPatternFromJacquard(Key16 jacKey)
		{
			if (!IsInitialized)
				return Array.Empty<Key16>();

			// Moves the current jacquard area to the key's region as a side effect before reading
			// its colours.
			SetJacquardAreaFromJacquard(jacKey);

			return GetColorsFromWorkingArea(false);
		}

		/// <summary>
		/// Unlike the method above, this scans every row directly without using the working area.
		/// Each needle whose unflagged key equals jacKey adds its front and rear colour index. The
		/// raw values are collected first and then reduced to main colour numbers.
		/// </summary>
		public IEnumerable<Key16> GetColorsInPatternFromJacquard2(Key16 jacKey,
			IStateDataBase? extState)
		{
			if (!IsInitialized)
				return Array.Empty<Key16>();

			var state = extState ?? GetWorkingSourceState(false);

			var colors = new HashSet<Key16>();

			foreach (var row in state.Rows)
			{
				if (row.IsDefault(NeedleDataKind.JacquardKey))
					continue;

				var jacKeys = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey)
					.GetUnflaggedData();
				row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
					.TryGetInternalBuffer(out var frontColors);
				row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)
					.TryGetInternalBuffer(out var backColors);

				for (int i = 0; i < jacKeys.Length; i++)
				{
					if (jacKeys[i].Key != jacKey.Key)
						continue;

					colors.Add(frontColors![i]);
					colors.Add(backColors![i]);
				}
			}

			return colors.Select(color => new Key16(color.GetColorKeyMainNumber()));
		}
	}
}
