/*
 * Regenerates fade-out jacquard at form borders: for rows that carry jacquard keys it finds where
 * each inside-form run of needles starts and ends, resolves a fade-out knitting element and width
 * for each border, picks a matching tile and copies its needle data beside the border. Each
 * Process method sets the mode and the source and target states, then ProcessInternal groups
 * candidate rows via ComputeJacquardRowRanges and passes each one to ProcessRow. UpdateMessages
 * then syncs the warning that lists borders that did not fit. The other public methods re-render,
 * relabel or clear fade-out ranges already in a design state.
 */
using System.Linq;

using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business
{
	using System;
	using System.Collections.Generic;

	using JetBrains.Annotations;

	using Phx.Components.Business.Messages;

	/// <summary>
	/// All working state lives in instance fields that the public methods reset only in part, so
	/// calls on one instance must run one after another. InitSinglePatternState must run before any
	/// code that reads singlePatternState, selectedColumnInfo or fadeOutJacquardModuleKeys.
	/// </summary>
	internal class FadeOutJacquard : IFadeOutJacquard
	{
		/// <summary>
		/// Resolved once when the instance is built; only GetLocalizedKnittingElementFromFAT uses
		/// it, to load a knitting element by its Guid when the pattern project has no host with
		/// that id.
		/// </summary>
		private readonly IRepositoryProvider repositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();

		/// <summary>
		/// Used only by UpdateMessages, which turns each rejected needle and row pair into a
		/// search-point text for the warning message.
		/// </summary>
		private readonly ISearchQueryBuilder searchBuilder = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

		/// <summary>
		/// Tile cache keyed by regionized module and filled on the first lookup in
		/// GetMatchingFadeOutJacquardTile. Nothing here clears it, so the tile list read the first
		/// time is the one this instance keeps using for that module.
		/// </summary>
		private readonly Dictionary<IRegionizedModuleData, IReadOnlyList<KeTile>> dictionaryKeTilesOfKnittingelement = new Dictionary<IRegionizedModuleData, IReadOnlyList<KeTile>>();

		/// <summary>
		/// Phase data per jacquard key for ProcessRow: where the tile rows start and which rows
		/// have already taken that jacquard. Cleared at the start of each ProcessInternal, so row
		/// counting restarts with every Process call.
		/// </summary>
		private readonly Dictionary<Key16, JacInfo> jacInfos = new Dictionary<Key16, JacInfo>();

		/// <summary>
		/// Border positions whose fade-out was rejected because the left and right widths together
		/// did not fit, stored with X as needle index and Y as row index. Each Process method
		/// clears it before processing so UpdateMessages does not report stale positions twice.
		/// </summary>
		private readonly List<Position<int>> notInsertedFadOutJacquardPositions = new List<Position<int>>();

		/// <summary>
		/// Pending-form shapes sorted by their left X. GetBordersInfosOfRow takes the last entry
		/// whose xPos is at or left of a column; with shapes at X 0 and 40, column 55 resolves to
		/// the shape at 40 and column 12 to the one at 0.
		/// </summary>
		private readonly List<(int xPos, ISingleShapeData singleShape)> singleShapesWithLeftLocation = new List<(int xPos, ISingleShapeData singleShape)>();

		/// <summary>
		/// Needle KeKeys found in this array mark a position as part of a fade-out range rather
		/// than the jacquard body. InitSinglePatternState rebuilds it, and so does
		/// ProcessRasterForm for a pattern element state. Every range scan and replacement below
		/// tests membership in it.
		/// </summary>
		private Key16[] fadeOutJacquardModuleKeys = new Key16[0];

		/// <summary>
		/// Copy of each column's IsColumnSelected flag, indexed by needle, taken in
		/// InitSinglePatternState. Selection changes made afterwards are not seen until the next
		/// init.
		/// </summary>
		private bool[] selectedColumnInfo;

		/// <summary>
		/// Jacquard keys whose design jacquards must be checked and rebuilt after the row work. The
		/// HashSet keeps each key once however many ranges or rows add it.
		/// </summary>
		private readonly HashSet<Key16> jacKeysForUpdate = new HashSet<Key16>();

		/// <summary>
		/// Rows are read from this state by row index in ProcessRow and ComputeJacquardRowRanges;
		/// its PatternProject also resolves fade-out modules and repository items.
		/// </summary>
		private IStateDataBase sourceState;

		/// <summary>
		/// Rows written by ProcessRow are fetched from this state. All three Process methods set it
		/// to the same object as sourceState.
		/// </summary>
		private IStateDataBase targetState;

		/// <summary>
		/// Design state of the single pattern, set only through InitSinglePatternState.
		/// ProcessRasterForm on a pattern element state does not touch it, so that path sees
		/// whatever an earlier call left here, possibly null.
		/// </summary>
		private ISinglePatternStateDataBase singlePatternState;

		/// <summary>
		/// Chooses how GetFadeOutInfosOfBorderInfo finds element and width and which border key
		/// buffers GetBordersInfosOfRow reads. Only the Process methods set it; the Replace, Set
		/// and Update methods keep the mode of the last Process call.
		/// </summary>
		private ProcessMode processMode;

		/// <summary>
		/// Fade-out element for design-state processing; GetFadeOutInfosOfBorderInfo reads it only
		/// in DesignState mode. The pending and raster paths reset it to empty because they take
		/// the element per shape line or border colour.
		/// </summary>
		public UnionKeKeyOrId FadeOutJacquardKeyOrId { get; private set; }

		/// <summary>
		/// Requested fade-out width in needles for design-state processing; the other Process
		/// methods set it to 0.
		/// </summary>
		public int FadeOutJacquardWidth { get; private set; }

		public bool IsTargetDesign => this.processMode == ProcessMode.DesignState;

		public bool IsTargetPendingForm => this.processMode == ProcessMode.PendingForm;

		public bool IsTargetRasterForm => this.processMode == ProcessMode.RasterForm;

		/// <summary>
		/// When true, ComputeJacquardRowRanges keeps only rows that have selected jacquard needles,
		/// and IsInsertablePosition refuses unselected needles. Only ProcessDesignState can turn it
		/// on.
		/// </summary>
		public bool UseSelection { get; set; }

		/// <summary>
		/// Returns false without changing anything when a selection-restricted run is asked for but
		/// the design state reports no selection; otherwise it processes, syncs messages and
		/// returns true. InitSinglePatternState runs first because IsSelected is read from
		/// singlePatternState.
		/// </summary>
		public bool ProcessDesignState(IDesignStateData designStateData, UnionKeKeyOrId fadeOutJacquardKeyOrId, int fadeOutJacquardWidth, bool isUseSelection)
		{
			this.processMode = ProcessMode.DesignState;
			this.InitSinglePatternState(designStateData);
			this.sourceState = designStateData;
			this.targetState = designStateData;

			// Design mode has no pending shapes, so the list is emptied and every border's
			// SingleShape resolves to null.
			this.singleShapesWithLeftLocation.Clear();

			this.FadeOutJacquardKeyOrId = fadeOutJacquardKeyOrId;
			this.FadeOutJacquardWidth = fadeOutJacquardWidth;
			this.UseSelection = isUseSelection;
			if (this.UseSelection && !this.singlePatternState.IsSelected)
			{
				return false;
			}

			// Emptied before processing so that only keys whose fade-out KeKeys this run restores
			// lead to a jacquard rebuild.
			this.jacKeysForUpdate.Clear();

			//// Remove in case of already existing ones to be able to prevent duplicate messages.
			this.notInsertedFadOutJacquardPositions.Clear();

			var rowsOfDesignState = this.singlePatternState.Rows;
			this.ProcessInternal(rowsOfDesignState);

			this.UpdateMessages();

			// The rebuild runs after ProcessInternal has restored body KeKeys and after
			// UpdateMessages. CheckAndUpdateJacquards receives the full key set in one call.
			if (this.jacKeysForUpdate.Any() && this.singlePatternState is IDesignStateData designState)
			{

				var createDesignJacquard = DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>();

				createDesignJacquard.Init(designState);
				createDesignJacquard.CheckAndUpdateJacquards(this.jacKeysForUpdate, true);
			}

			return true;
		}

		/// <summary>
		/// Works on a pending-form overlay: the overlay is both source and target, while rows to
		/// visit, jacquard lookups and fade-out module keys come from the pattern's design state.
		/// Element and width come per border from shape lines, so the design-mode properties are
		/// reset.
		/// </summary>
		public void ProcessPendingForm(IStateDataBase overlayState, ISinglePatternData singlePattern)
		{
			this.processMode = ProcessMode.PendingForm;
			this.InitSinglePatternState(singlePattern.DesignState);
			this.sourceState = overlayState;
			this.targetState = overlayState;

			// Sorting by left X lets GetBordersInfosOfRow find the shape under a column with
			// LastOrDefault on xPos. Entries are appended, not replaced, in this path.
			this.singleShapesWithLeftLocation.AddRange(singlePattern.PendingForms.OrderBy(a => a.LeftBottomFormLocation.X).Select(a => (a.LeftBottomFormLocation.X, a.SingleShape)));

			this.FadeOutJacquardKeyOrId = KeKey16.Empty;
			this.FadeOutJacquardWidth = 0;
			this.UseSelection = false;

			//// Remove in case of already existing ones to be able to prevent duplicate messages.
			this.notInsertedFadOutJacquardPositions.Clear();

			// Visits design-state rows; ProcessRow pairs each one with the overlay row of the same
			// RowIndex, which supplies borders and its own jacquard keys.
			var rowsOfDesignState = this.singlePatternState.Rows;
			this.ProcessInternal(rowsOfDesignState);

			this.UpdateMessages();
		}

		/// <summary>
		/// Handles raster forms, where each border's fade-out element and width come from the form
		/// border colour table of the single pattern or pattern element. Rows to visit come from
		/// the given state itself.
		/// </summary>
		public void ProcessRasterForm(IStateDataBase state, IFormDataTablePresenter formDataTablePresenter)
		{
			this.processMode = ProcessMode.RasterForm;
			// A single pattern state is fully initialised. A pattern element state only refreshes
			// fadeOutJacquardModuleKeys from its own project and leaves singlePatternState and
			// selectedColumnInfo as they were.
			if (state is ISinglePatternStateDataBase localSinglePatternStateBase)
			{
				this.InitSinglePatternState(localSinglePatternStateBase);
			}
			else if (state is IPatternElementStateData localPatternElementStateData)
			{
				this.fadeOutJacquardModuleKeys = localPatternElementStateData.PatternProject.ModuleCollection.ModuleRegionHosts.Where(a => false /* other version: ((IRegionizedModuleData)a.Module).ModuleSubType == ModuleSubTypes.FadeOutJacquard */).Select(a => ((IRegionizedModuleData)a.Module).Key.UnFlaggedKey).ToArray();
			}

			this.sourceState = state;
			this.targetState = state;

			this.FadeOutJacquardKeyOrId = KeKey16.Empty;
			this.FadeOutJacquardWidth = 0;
			this.UseSelection = false;

			//// Remove in case of already existing ones to be able to prevent duplicate messages.
			this.notInsertedFadOutJacquardPositions.Clear();

			// Unlike the other modes, rows come straight from the given state, which is also
			// source and target, so borders are found in the same row that is written.
			var rowsOfDesignState = state.Rows;
			this.ProcessInternal(rowsOfDesignState);

			this.UpdateMessages();
		}

		/// <summary>
		/// Relabels fade-out ranges from one jacquard to another: every needle whose unflagged
		/// jacquard key equals jacquardKeyOld and whose KeKey is in fadeOutJacquardModuleKeys gets
		/// the new key. Only key values are compared, so flag bits on either side do not matter.
		/// </summary>
		public void ReplaceJacKeysInFadeOutRanges(IDesignStateData designStateData, Key16 jacquardKeyOld, Key16 jacquardKeyNew)
		{
			this.InitSinglePatternState(designStateData);

			// Only the key value of jacquardKeyNew is carried over, into a JKey16 built with false
			// as its second argument.
			var newJacquardkeKey = new JKey16(jacquardKeyNew.Key, false);

			foreach (var row in this.singlePatternState.Rows)
			{
				var jacquardKeBuffer = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();

				row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var keKeyBuffer);
				// The needle count comes from designStateData, and both buffers of the row are
				// indexed up to it.
				for (int i = 0; i < designStateData.NrOfNeedles; i++)
				{
					if (jacquardKeBuffer[i].UnFlaggedKey.Key == jacquardKeyOld.Key && this.fadeOutJacquardModuleKeys.Contains(keKeyBuffer[i].UnFlaggedKey))
					{
						jacquardKeBuffer[i] = newJacquardkeKey;
					}
				}

				// Only a row whose jacquard buffer changed is written back, so untouched rows keep
				// their existing buffers.
				if (jacquardKeBuffer.IsModified)
				{
					row.Set(NeedleDataKind.JacquardKey, (INeedleDataBaseRw)jacquardKeBuffer);
				}
			}
		}

		/// <summary>
		/// Re-renders the fade-out ranges of every jacquard in the design state with newTechnology
		/// forced onto their KeKeys. Every distinct non-zero jacquard key is collected from all
		/// rows first; for each key that has a first row, every row with jacquard data goes through
		/// UpdateFadeOutJaquardInRow. The result is true in every path that returns.
		/// </summary>
		public bool ReplaceFadeOutJacquardKeKeys(IDesignStateData designStateData, KnittingTechnology newTechnology)
		{
			this.InitSinglePatternState(designStateData);

			var tableJacquard = this.singlePatternState.PatternProject.TableJacquard;
			var rowsOfDesignState = this.singlePatternState.Rows;

			// ToHashSet makes each jacquard key handled once even when it appears on many needles
			// and rows; zero keys are dropped before the unflagging.
			foreach (var key in rowsOfDesignState.SelectMany(row => row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Occurrences.Where(a => a.Key != 0).Select(a => a.UnFlaggedKey)).ToHashSet())
			{
				var jacTableItem = tableJacquard[key];

				// Berechnung der einzelnen FadeOutBereiche...
				if (this.GetAbsolutFirstRowOfJacquardInfo(key, out var jacInfo))
				{
					// Abarbeitung der FadeOut-KeKeys im Musterdesign
					foreach (var row in rowsOfDesignState)
					{
						// Rows without any jacquard data are skipped; UpdateFadeOutJaquardInRow
						// would find no fade-out ranges in them anyway.
						if (!row.IsDefault(NeedleDataKind.JacquardKey))
						{
							this.UpdateFadeOutJaquardInRow(row, jacTableItem, jacInfo, newTechnology);
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Turns the fade-out ranges of one jacquard back into plain positions: jacquard key,
		/// symbol and KeKey are emptied, both KE offsets are set to ushort.MaxValue and the needle
		/// actions get the start-of-range values. It returns early if the key is not in the
		/// jacquard table.
		/// </summary>
		public void SetFadeOutJacquardRangesToIntarisa(IDesignStateData designStateData, Key16 jacquardKey)
		{
			this.InitSinglePatternState(designStateData);

			if (this.singlePatternState == null)
			{
				return;
			}

			var tableJacquard = this.singlePatternState.PatternProject.TableJacquard;

			if (!tableJacquard.ContainsKey(jacquardKey))
			{
				return;
			}

			// Beginning of range background
			var firstSymbolId = default(NeedleActionId); // other version: NeedleActionId.BackBottom
			// The first and second action pairs are chosen once; needle parity decides which pair
			// each cleared needle receives.
			var secondSumbolId = default(NeedleActionId); // other version: NeedleActionId.FrontBottom

			var jacTableItem = tableJacquard[jacquardKey];
			if (jacTableItem.PictureSide == JacquardPictureSide.Back)
			{
				// other version: firstSymbolId = NeedleActionId.FrontBottom;
				// other version: secondSumbolId = NeedleActionId.BackBottom;
			}

			// In case of ball and net these ActionIds are used...
			var actionFirstSymbolId = firstSymbolId;
			var actionSecondSymbolId = secondSumbolId;
			if (false /* other version: this.singlePatternState.SinglePattern.KnittingTechnology == KnittingTechnology.Ball */)
			{
				// the same action in stage of first and second round...
				// other version: actionFirstSymbolId = NeedleActionId.FrontBottom;
				// other version: actionSecondSymbolId = NeedleActionId.FrontBottom;
			}

			// The needle count of designStateData bounds the scan, and all seven buffers of a row
			// are indexed with it.
			var nrOfNeedles = designStateData.NrOfNeedles;
			foreach (var row in this.singlePatternState.Rows)
			{
				var symbolIdBuffer = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
				var keKeyBuffer = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
				var keOffsetXBuffer = row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
				var keOffsetYBuffer = row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
				var jacquardKeBuffer = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();

				var actionFrontRowBuffer = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
				var actionRearRowBuffer = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

				for (int pos = 0; pos < nrOfNeedles; pos++)
				{
					// Only unflagged key values are compared, so a flagged occurrence of the same
					// jacquard is cleared too.
					if (jacquardKeBuffer[pos].UnFlaggedKey.Key == jacquardKey.Key)
					{
						// Only jacquard row if Jacquard-Knitting-Module is fadeOut module
						if (this.fadeOutJacquardModuleKeys.Contains(keKeyBuffer[pos].UnFlaggedKey))
						{
							// Emptying the jacquard key is what IsModified tests below, so a row
							// is written back exactly when this line changed at least one needle.
							jacquardKeBuffer[pos] = JKey16.Empty;

							symbolIdBuffer[pos] = 0;

							keKeyBuffer[pos] = KeKey16.Empty;
							// Both KE offsets become ushort.MaxValue together with the empty
							// KeKey, so the needle no longer refers to any position inside a
							// knitting element.
							keOffsetXBuffer[pos] = ushort.MaxValue;
							keOffsetYBuffer[pos] = ushort.MaxValue;

							// Even needles take firstSymbolId and secondSumbolId; odd needles take
							// the action pair.
							actionFrontRowBuffer[pos] = pos % 2 == 0 ? firstSymbolId : actionFirstSymbolId;
							actionRearRowBuffer[pos] = pos % 2 == 0 ? secondSumbolId : actionSecondSymbolId;
						}
					}
				}

				// All seven buffers are stored together, keyed on the jacquard buffer, so KeKey,
				// offsets, symbol and actions stay consistent with the cleared jacquard key.
				if (jacquardKeBuffer.IsModified)
				{
					row.Set(NeedleDataKind.KeKey, (INeedleDataBaseRw)keKeyBuffer);
					row.Set(NeedleDataKind.KeOffsetX, (INeedleDataBaseRw)keOffsetXBuffer);
					row.Set(NeedleDataKind.KeOffsetY, (INeedleDataBaseRw)keOffsetYBuffer);
					row.Set(NeedleDataKind.SymbolId, (INeedleDataBaseRw)symbolIdBuffer);
					row.Set(NeedleDataKind.JacquardKey, (INeedleDataBaseRw)jacquardKeBuffer);
					row.Set(NeedleDataKind.NeedleActionFront, (INeedleDataBaseRw)actionFrontRowBuffer);
					row.Set(NeedleDataKind.NeedleActionRear, (INeedleDataBaseRw)actionRearRowBuffer);
				}
			}
		}

		/// <summary>
		/// Re-renders one jacquard's fade-out ranges with its current tiles and colours. It returns
		/// without change when the key is unknown or no row holds it, updates every row that has at
		/// least one fade-out needle of that key, then rebuilds the collected jacquards. Selection
		/// mode is switched off, so every needle of those ranges can be rewritten.
		/// </summary>
		public void UpdateFadeOutJacquardRanges(IDesignStateData designStateData, Key16 jacquardKey)
		{
			this.InitSinglePatternState(designStateData);

			this.UseSelection = false;

			var tableJacquard = this.singlePatternState.PatternProject.TableJacquard;
			this.jacKeysForUpdate.Clear();
			if (!tableJacquard.ContainsKey(jacquardKey))
			{
				return;
			}

			var jacTableItem = tableJacquard[jacquardKey];
			if (!this.GetAbsolutFirstRowOfJacquardInfo(jacquardKey, out var jacInfo))
			{
				// No update if no range found.
				return;
			}

			var nrOfNeedles = this.singlePatternState.NrOfNeedles;
			foreach (var row in this.singlePatternState.Rows)
			{
				// Unflagged copies let the comparisons below ignore flag bits on both the jacquard
				// key and the KeKey.
				var jacquardKeBuffer = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetUnflaggedData();
				var keKeBuffer = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetUnflaggedData();

				var containsFadeOutJacquard = false;
				// The loop breaks on the first match; one fade-out needle is enough for
				// UpdateFadeOutJaquardInRow to scan the whole row.
				for (var pos = 0; pos < nrOfNeedles; pos++)
				{
					if (jacquardKeBuffer[pos].Key == jacquardKey.Key && this.fadeOutJacquardModuleKeys.Contains(keKeBuffer[pos]))
					{
						containsFadeOutJacquard = true;

						break;
					}
				}

				if (containsFadeOutJacquard)
				{
					this.UpdateFadeOutJaquardInRow(row, jacTableItem, jacInfo);
				}
			}

			// Same rebuild as in ProcessDesignState, limited to keys added while the rows were
			// updated.
			if (this.jacKeysForUpdate.Any())
			{
				var createDesignJacquard = DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>();
				createDesignJacquard.Init(designStateData);
				createDesignJacquard.CheckAndUpdateJacquards(this.jacKeysForUpdate, true);
			}
		}

		/// <summary>
		/// Finds the lowest RowIndex holding jacquardKey and the KeOffsetY of that row's first body
		/// needle, meaning a needle with the key whose KeKey is not a fade-out module. These give
		/// the tile-row phase: a row r is later rendered with offset (r minus first row index) plus
		/// that KeOffsetY. Returns false and null when no row holds the key.
		/// </summary>
		private bool GetAbsolutFirstRowOfJacquardInfo(Key16 jacquardKey, out JacInfo jacInfo)
		{
			// Now get row with jacquard in it
			var rowsWithJackquard = this.singlePatternState.Rows.Where(a => !a.IsDefault(NeedleDataKind.JacquardKey)).Select(row => (row: row, row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Occurrences)).Where(a => a.Occurrences.Select(jkey => jkey.UnFlaggedKey).Contains(jacquardKey)).ToList();
			if (!rowsWithJackquard.Any())
			{
				jacInfo = null;
				return false;
			}

			// Get the first row with jacquard
			var absolutFirstJacquardRowIndex = rowsWithJackquard.Min(a => a.row.RowIndex);
			var absolutFirstJacquardRow = this.singlePatternState.GetRowByIndex(absolutFirstJacquardRowIndex);
			var jacquardKeBuffer = absolutFirstJacquardRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetUnflaggedData();
			var keKeyBuffer = absolutFirstJacquardRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetUnflaggedData();
			ushort keOffsetYOfAbsolutFirstJacquardRow = 0;
			// If the first row holds only fade-out needles of this jacquard, the offset stays 0
			// and the phase starts at the tile's first design row.
			for (var pos = 0; pos < jacquardKeBuffer.Length; pos++)
			{
				if (jacquardKeBuffer[pos].Key == jacquardKey.Key && !this.fadeOutJacquardModuleKeys.Contains(keKeyBuffer[pos]))
				{
					keOffsetYOfAbsolutFirstJacquardRow = absolutFirstJacquardRow.GetNeedleDataAt<ushort>(NeedleDataKind.KeOffsetY, pos, false);

					break;
				}
			}

			var jacInfo0 = new JacInfo
				{
					JacquardKey = jacquardKey,
					AbsolutFirstJacquardRow = absolutFirstJacquardRow,
					KeOffsetYOfAbsolutFirstJacquardRow = keOffsetYOfAbsolutFirstJacquardRow,
				};

			jacInfo = jacInfo0;
			return true;
		}

		/// <summary>
		/// Resolves element key, width, technology and module host for one border by mode. Pending
		/// form uses the border's shape line, design state the properties set by
		/// ProcessDesignState, raster form the border colour table entry. If nothing applies, the
		/// result keeps an empty key and width 0, which ProcessRow treats as no fade-out for this
		/// border.
		/// </summary>
		private (KeKey16 fadeOutKey, int length, KnittingTechnology technology, IModuleRegionHost host) GetFadeOutInfosOfBorderInfo(BorderInfo currentShapeBorder, [CanBeNull] ISinglePatternStateDataBase localSinglePatternStateBase, [CanBeNull] IFormDataTablePresenter formDataTablePresenter)
		{
			var length = 0;
			var fadeOutKey = KeKey16.Empty;
			IModuleRegionHost host = null;
			var technology = default(KnittingTechnology); // other version: KnittingTechnology.Neck

			switch (this.processMode)
			{
				// Pending-form borders need both a shape line key and a shape. A shape line that
				// is a sub item is replaced by its main line, so the fade-out settings are read
				// from the main line.
				case ProcessMode.PendingForm when currentShapeBorder.ShapeLineKey.Key != 0 && currentShapeBorder.SingleShape != null:
					var tableShapeLine = currentShapeBorder.SingleShape.TableShapeLine.ContainsKey(currentShapeBorder.ShapeLineKey) ? currentShapeBorder.SingleShape.TableShapeLine[currentShapeBorder.ShapeLineKey] : null;
					if (tableShapeLine != null && tableShapeLine.IsSubItem)
					{
						tableShapeLine = currentShapeBorder.SingleShape.TableShapeLine.GetMainLine(tableShapeLine);
					}

					(length, fadeOutKey) = this.GetFadeOutJacquardKnittingElementAndWidth(currentShapeBorder.SingleShape, tableShapeLine, out host);
					technology = fadeOutKey.KnittingTechnology;

					break;
				case ProcessMode.DesignState:
					// A union without its own technology falls back to the enum default.
					technology = this.FadeOutJacquardKeyOrId.KnittingTechnology ?? default(KnittingTechnology) /* other version: (localSinglePatternStateBase != null && localSinglePatternStateBase.SinglePattern.KnittingTechnology == KnittingTechnology.Ball ? KnittingTechnology.Ball : KnittingTechnology.Neck) */;

					fadeOutKey = this.GetLocalizedFadeOutJacquardKnittingElementKey(this.FadeOutJacquardKeyOrId, out host);
					// Design mode uses FadeOutJacquardWidth as given, in needles.
					length = false /* other version: technology == KnittingTechnology.Ball */ ? this.FadeOutJacquardWidth * 2 : this.FadeOutJacquardWidth;

					break;
				case ProcessMode.RasterForm:
					// A border needs a presenter and a non-zero border colour key, and the key
					// must exist in the table; otherwise the empty result is returned.
					if (formDataTablePresenter != null && currentShapeBorder.FormBorderColorKey.Key != 0)
					{
						var tableFormBorderColor = formDataTablePresenter.TableFormBorderColor;
						if (tableFormBorderColor.ContainsKey(currentShapeBorder.FormBorderColorKey))
						{
							var formBorderColorItem = tableFormBorderColor[currentShapeBorder.FormBorderColorKey];
							var fadeoutJacquardKeyOrId = formBorderColorItem.FadeoutJacquardKnittingElementKeyOrId;

							technology = fadeoutJacquardKeyOrId.KnittingTechnology ?? default(KnittingTechnology) /* other version: (localSinglePatternStateBase != null && localSinglePatternStateBase.SinglePattern.KnittingTechnology == KnittingTechnology.Ball ? KnittingTechnology.Ball : KnittingTechnology.Neck) */;

							fadeOutKey = this.GetLocalizedFadeOutJacquardKnittingElementKey(fadeoutJacquardKeyOrId, out host);
							// FadeoutJacquardWidth from the table item is cast to int for the
							// length.
							length = (int)(false /* other version: technology == KnittingTechnology.Ball */ ? formBorderColorItem.FadeoutJacquardWidth * 2 : formBorderColorItem.FadeoutJacquardWidth);
						}
					}

					break;
			}

			return (fadeOutKey, length, technology, host);
		}

		/// <summary>
		/// Returns the first tile whose attribute values exist and whose colour count and picture
		/// side match; null if the tile list is null or nothing matches.
		/// </summary>
		private static KeTile GetTileOfJacquard(int jacquardColors, JacquardPictureSide pictureSide, [CanBeNull] IReadOnlyList<KeTile> tiles)
		{
			return tiles?.FirstOrDefault(entry => entry.AttribValues != null && entry.AttribValues.ColorCount == jacquardColors && entry.AttribValues.JacquardPictureSide == pictureSide);
		}

		/// <summary>
		/// Sets the design state every helper reads, takes the column-selection snapshot and
		/// rebuilds fadeOutJacquardModuleKeys from the project's module hosts. All public methods
		/// except ProcessRasterForm on a pattern element state call it first.
		/// </summary>
		private void InitSinglePatternState(ISinglePatternStateDataBase state)
		{
			this.singlePatternState = state;
			this.selectedColumnInfo = this.singlePatternState.Columns.Select(a => a.IsColumnSelected).ToArray();

			this.fadeOutJacquardModuleKeys = this.singlePatternState.PatternProject.ModuleCollection.ModuleRegionHosts.Where(a => false /* other version: ((IRegionizedModuleData)a.Module).ModuleSubType == ModuleSubTypes.FadeOutJacquard */).Select(a => ((IRegionizedModuleData)a.Module).Key.UnFlaggedKey).ToArray();
		}

		/// <summary>
		/// A needle may be written when selection is off, or its whole row is selected, or its
		/// Selection bit is set in the row's selection data, or its column is selected. Any one
		/// condition is enough.
		/// </summary>
		private bool IsInsertablePosition(int targetPos, IRowData row)
		{
			return !this.UseSelection || row.IsRowSelected || ((row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection)[targetPos] & SelectionKind.Selection) == SelectionKind.Selection) || this.selectedColumnInfo[targetPos];
		}

		/// <summary>
		/// Clears jacInfos so row counting per jacquard starts fresh, then processes the rows of
		/// each range in the order given by rowsOfDesignState.
		/// </summary>
		private void ProcessInternal(IReadOnlyList<IRowData> rowsOfDesignState)
		{
			this.jacInfos.Clear();
			foreach (var jacquardRowRangeInfo in this.ComputeJacquardRowRanges(rowsOfDesignState, this.UseSelection))
			{
				// Rows are picked by RowIndex inside the inclusive range, not by list position; a
				// range from 4 to 6 takes the rows with index 4, 5 and 6.
				var rowsInRange = rowsOfDesignState.Where(a => a.RowIndex >= jacquardRowRangeInfo.FromRowIndex && a.RowIndex <= jacquardRowRangeInfo.ToRowIndex).ToList();
				foreach (var processingRowOfDesignState in rowsInRange)
				{
					this.ProcessRow(processingRowOfDesignState);
				}
			}
		}

		/// <summary>
		/// Handles one row. It reads borders and jacquard keys from the source row of the same
		/// index, writes fade-out needle data into the target row, and stores each changed buffer
		/// back once at the end. It returns at once when neither a single pattern state nor a
		/// pattern element state is available.
		/// </summary>
		private void ProcessRow(IRowData processingRowOfDesignState)
		{
			// singlePatternState wins over sourceState, so in pending-form mode the design state
			// serves as the single pattern state while the overlay stays the source.
			var localSinglePatternStateBase = this.singlePatternState ?? this.sourceState as ISinglePatternStateDataBase;
			var localPatternElementStateData = this.sourceState as IPatternElementStateData;
			if (localSinglePatternStateBase == null && localPatternElementStateData == null)
			{
				return;
			}

			// A form data presenter is needed only in raster mode, where border colours are looked
			// up; it comes from the single pattern if there is one, otherwise from the pattern
			// element.
			IFormDataTablePresenter formDataTablePresenter = null;
			if (this.IsTargetRasterForm)
			{
				if (localSinglePatternStateBase != null)
				{
					formDataTablePresenter = localSinglePatternStateBase.SinglePattern;
				}
				else
				{
					formDataTablePresenter = localPatternElementStateData.PatternElement;
				}
			}

			// The jacquard table comes from the design state's project when one is set, otherwise
			// from the source state's project.
			var tableJacquard = this.singlePatternState?.PatternProject.TableJacquard ?? this.sourceState.PatternProject.TableJacquard;
			var nrOfNeedles = this.sourceState.NrOfNeedles;
			// KeOffsetY of the processing row is read at the border needle when a jacquard is
			// first met, as its phase anchor in jacInfos.
			var keOffsetYBufferOfprocessingRowOfDesignState = processingRowOfDesignState.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);

			// Do not use GetWriteable on source-Need-Data because only reading from them...
			var targetRow = this.targetState.GetRowByIndex(processingRowOfDesignState.RowIndex);
			var pendingFormRow = this.sourceState.GetRowByIndex(processingRowOfDesignState.RowIndex);

			// These write buffers are created lazily on the first tile write and shared by all
			// borders of the row, so several fade-outs in one row land in one set of buffers
			// written back once.
			INeedleDataNeedleActionFrontRw actionFrontRowBuffer = null;
			INeedleDataNeedleActionRearRw actionRearRowBuffer = null;
			INeedleDataColorIndexFrontRw colorFrontIndexBuffer = null;
			INeedleDataColorIndexRearRw colorRearIndexBuffer = null;
			INeedleDataSymbolIdRw symbolIdIndexBuffer = null;
			INeedleDataJacquardKeyRw jacquardKeBuffer = null;
			INeedleDataKeKeyRw keKeyBuffer = null;
			INeedleDataKeOffsetXRw keOffsetXBuffer = null;
			INeedleDataKeOffsetYRw keOffsetYBuffer = null;
			INeedleDataStitchLengthIndexFrontRw stitchIndexFrontBuffer = null;
			INeedleDataStitchLengthIndexRearRw stitchIndexRearBuffer = null;

			// A row is processed if either the design row or the source row carries jacquard data;
			// otherwise only the final write-back runs, which stores nothing.
			if (!processingRowOfDesignState.IsDefault(NeedleDataKind.JacquardKey) || !pendingFormRow.IsDefault(NeedleDataKind.JacquardKey))
			{

				// Source row does contain jacquard...
				var jacquardKeyOfProcessingRowOfDesignState = processingRowOfDesignState.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
				jacquardKeyOfProcessingRowOfDesignState.TryGetInternalBuffer(out var jacquardKeReadOnlyDesignRowBuffer);

				var jacquardKeyOfPendingFormRow = pendingFormRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
				jacquardKeyOfPendingFormRow.TryGetInternalBuffer(out var jacquardKeReadOnlyPendingRowBuffer);

				if (this.IsTargetDesign)
				{
					// First step for State.Design

					// Remove existing FadeOutJacquard inserted by JacStandard or PendingForm.
					// The range for replacement is the range under the pending form.

					// Replace all the inserted FadOutJacquard's KeKeys...
					// ...with jacquard KeKeys for FadeOut new Jacquards.
					foreach (var key in jacquardKeyOfProcessingRowOfDesignState.Occurrences.Where(a => a.Key != 0).Select(a => a.UnFlaggedKey).ToHashSet())
					{
						// In design mode pendingFormRow is the design row itself, so the scan and
						// the restore work on the row about to receive new fade-outs. Each range
						// found gets its jacquard's body KeKey back and marks the key for rebuild.
						var row = pendingFormRow;

						foreach (var fadeOutJacquardRangeInfo in this.GetFadeOutJacquardRangeInfosOfRow(row, key))
						{
							this.ReplaceFadeOutKeKeyWithJacquardKeKey(fadeOutJacquardRangeInfo);
							this.jacKeysForUpdate.Add(key);
						}
					}
				}

				// Borders are listed left to right as BorderInfo entries; a left border usually
				// pairs with the next right border of the same inside-form run.
				var fadeOutRanges = this.GetBordersInfosOfRow(pendingFormRow);
				for (int currentBorderIndex = 0; currentBorderIndex < fadeOutRanges.Count; currentBorderIndex++)
				{
					// Get data for FadeOut...
					var currentShapeBorder = fadeOutRanges[currentBorderIndex];

					// indexBorder is the first inside-form needle for a left border and the last
					// one for a right border.
					var indexBorder = currentShapeBorder.Pos;

					// A key in the source row takes precedence over the design row's key at the
					// same needle; the flag is reused later to choose the row set for the phase
					// anchor and the key written to each needle.
					var useJacquardFromDesignData = jacquardKeReadOnlyPendingRowBuffer[indexBorder].Key != JKey16.Empty.Key;
					var jacquardKey = useJacquardFromDesignData ? jacquardKeReadOnlyPendingRowBuffer[indexBorder].UnFlaggedKey : jacquardKeReadOnlyDesignRowBuffer[indexBorder].UnFlaggedKey;
					if (jacquardKey.Key == 0)
					{
						// No jacquard at position->continue with other pos...
						continue;
					}

					var (fadeOutKey, length, technology, host) = this.GetFadeOutInfosOfBorderInfo(currentShapeBorder, localSinglePatternStateBase, formDataTablePresenter);
					// A border is skipped when it has no fade-out element, its width is 0 or less,
					// or its jacquard is not in the table.
					if (fadeOutKey.Key == Key16.Empty.Key || length <= 0 || !tableJacquard.ContainsKey(jacquardKey))
					{
						continue;
					}

					int firstRowIndexOfKeTile, lastRowIndexOfKeTile;
					var xPos = currentShapeBorder.Pos;
					int width;
					// A left border's room runs to the next right border. With needles 3 to 7
					// inside the form, width is 5; if both sides ask for 3 needles, 3 + 3 exceeds
					// 5, so (3, row) is recorded and this border is skipped. Asking for 2 each
					// fits: the left writes 3 and 4, the right writes 7 and 6.
					if (currentShapeBorder.IsLeft)
					{
						// With no right border after it, width is one more than the needles from
						// xPos to the end; with 10 needles and xPos 3 that is 8 for 7 needles, so
						// the needle-count check in the write loop stops the last step.
						width = nrOfNeedles - xPos + 1;

						var requestedWidth = length;

						if (currentBorderIndex + 1 < fadeOutRanges.Count)
						{
							var nextCurrentShapeBorder = fadeOutRanges[currentBorderIndex + 1];

							if (!nextCurrentShapeBorder.IsLeft)
							{
								width = nextCurrentShapeBorder.Pos - currentShapeBorder.Pos + 1;

								var nextLength = this.GetFadeOutInfosOfBorderInfo(nextCurrentShapeBorder, localSinglePatternStateBase, formDataTablePresenter).length;
								if (nextLength + requestedWidth > width)
								{
									this.notInsertedFadOutJacquardPositions.Add(new Position<int>(currentShapeBorder.Pos, processingRowOfDesignState.RowIndex));
									continue;
								}
							}
						}
					}
					else
					{
						// A right border without a left partner before it gets width xPos; with
						// xPos 7 the loop writes needles 7 down to 1.
						width = xPos;
						var requestedWidth = length;

						if (currentBorderIndex > 0)
						{
							var previousCurrentShapeBorder = fadeOutRanges[currentBorderIndex - 1];
							if (previousCurrentShapeBorder.IsLeft)
							{
								// Same fit test as on the left side, so when a pair does not fit
								// both borders are recorded and neither is written.
								width = currentShapeBorder.Pos - previousCurrentShapeBorder.Pos + 1;
								var previousLength = this.GetFadeOutInfosOfBorderInfo(previousCurrentShapeBorder, localSinglePatternStateBase, formDataTablePresenter).length;
								if (previousLength + requestedWidth > width)
								{
									this.notInsertedFadOutJacquardPositions.Add(new Position<int>(currentShapeBorder.Pos, processingRowOfDesignState.RowIndex));
									continue;
								}
							}
						}
					}

					// Valid pos and fadeout-Jacquard found
					var jacTableItem = this.sourceState.PatternProject.TableJacquard[jacquardKey];

					// Technology for the jacquard's body element comes from the jacquard element,
					// then the single pattern, then the enum default.
					var jacquardTechnology = jacTableItem.JacquardKnittingElement.KnittingTechnology ?? this.singlePatternState?.SinglePattern.KnittingTechnology ?? default(KnittingTechnology) /* other version: KnittingTechnology.Neck */;
					var colorSequence1 = jacTableItem.ColorSequence1Items.Select(a => a.ColorKey).ToArray();

					var useSecondColorSequence = jacTableItem.UseSecondColorSequence;
					var colorSequence2 = jacTableItem.ColorSequence2Items.Select(a => a.ColorKey).ToArray();

					// The fade-out tile must match the jacquard's colour count without the relief
					// colour, its picture side and this border's side. With no such tile nothing
					// is written for this border and nothing is recorded.
					var tile = GetMatchingFadeOutJacquardTile(host, technology, jacTableItem, currentShapeBorder.IsLeft);
					if (tile != null)
					{
						// Both tile ends are inclusive: FromNeedle 10 and ToNeedle 13 give
						// tileWidth 4.
						var tileWidth = tile.ToNeedle - tile.FromNeedle + 1;

						// A fade-out tile whose first repeat row range has symbol 0 cannot be
						// repeated sideways, so the length is clamped to one tile: a request of 8
						// on a 5-wide tile writes 5 needles.
						var fadeOutTileSymbol = tile.RepeatRowRanges.FirstOrDefault().Symbol;
						if (fadeOutTileSymbol == 0)
						{
							// No symbol-> fix tile not changeable
							length = Math.Min(length, tileWidth);
						}

						// Module of the jacquard's body element; if the collection has none, the
						// border is left untouched.
						var knittingElementKey = jacTableItem.JacquardKnittingElement.GetKeKey(jacquardTechnology, default(MirrorKind) /* other version: MirrorKind.ModuleProperty */);
						var regionizedModule = (this.singlePatternState?.PatternProject ?? this.sourceState.PatternProject).ModuleCollection.GetRegionizedModule(knittingElementKey);

						if (regionizedModule != null)
						{
							if (false /* other version: regionizedModule.ModuleSubType == ModuleSubTypes.FlatLongJacquard || regionizedModule.ModuleSubType == ModuleSubTypes.FlatTall05 || regionizedModule.ModuleSubType == ModuleSubTypes.FlatTall1 || regionizedModule.ModuleSubType == ModuleSubTypes.FlatTall2 || regionizedModule.ModuleSubType == ModuleSubTypes.FlatTall3 || regionizedModule.ModuleSubType == ModuleSubTypes.FlatTall4 */)
							{
								if (jacTableItem.NetBackNarrowerWidth > 0)
								{
									// A jacquard with NetBackNarrowerWidth above 0 is queued for
									// rebuild whenever a border of it is processed here.
									this.jacKeysForUpdate.Add(jacquardKey);
								}

								var tilesOfKnittingElementAtTargetJacquard = regionizedModule.GetTilesOfKe(0, regionizedModule.StateData.NrOfRows);

								// A body tile with the jacquard's full colour count and picture
								// side is required; its first and last row indices bound the rows
								// read from its state.
								var matchingTile = GetTileOfJacquard(colorSequence1.Length, jacTableItem.PictureSide, tilesOfKnittingElementAtTargetJacquard);

								if (matchingTile != null)
								{
									firstRowIndexOfKeTile = matchingTile.RowList.First().RowIndex;
									lastRowIndexOfKeTile = matchingTile.RowList.Last().RowIndex;

									var validCalculationRowsOfMatchingTile = matchingTile.StateData.Rows.Where(a => a.IsDesignRow && a.RowIndex >= firstRowIndexOfKeTile && a.RowIndex <= lastRowIndexOfKeTile).Select(a => a.VisualRowNumber).ToArray();

									// The first row in this run that meets a jacquard creates its
									// JacInfo; later rows are appended once each, so
									// ProcessedRows.Count counts distinct rows seen so far.
									if (!this.jacInfos.ContainsKey(jacquardKey))
									{
										// No info set in jacInfos dictionary.
										// Now get row with jacquard in it
										IEnumerable<(IRowData row, IReadOnlyCollection<JKey16> occurrences)> rowsWithJackquard;
										// The row set for finding the jacquard's absolute first
										// row follows the buffer that supplied the key: source
										// rows when the key came from the source row, design rows
										// otherwise.
										if (useJacquardFromDesignData)
										{
											rowsWithJackquard = this.sourceState.Rows.Where(a => !a.IsDefault(NeedleDataKind.JacquardKey)).Select(a => (row: a, a.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Occurrences));
										}
										else
										{
											rowsWithJackquard = this.singlePatternState.Rows.Where(a => !a.IsDefault(NeedleDataKind.JacquardKey)).Select(a => (row: a, a.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Occurrences));
										}

										// Rows are kept only if one of their unflagged keys equals
										// jacquardKey, then the lowest RowIndex among them is
										// taken.
										List<(IRowData row, IReadOnlyCollection<JKey16> occurrences)> validRowsWithJackquard = rowsWithJackquard.Where(a => a.occurrences.Select(jkey => jkey.UnFlaggedKey).Contains(jacquardKey)).ToList();
										if (validRowsWithJackquard.Any())
										{
											// Yes jacquard-Key is contained in at least one row...Take first row index
											int jacRowIndex = validRowsWithJackquard.Min(a => a.row.RowIndex);
											IRowData absolutFirstJacquardRow;

											// Get the first row with jacquard
											if (useJacquardFromDesignData)
											{
												absolutFirstJacquardRow = this.sourceState.GetRowByIndex(jacRowIndex);
											}
											else
											{
												absolutFirstJacquardRow = this.singlePatternState.GetRowByIndex(jacRowIndex);
											}

											var jacquardKeBuffer0 = absolutFirstJacquardRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetUnflaggedData();
											ushort keOffsetYOfAbsolutFirstJacquardRow = 0;
											// Here the first needle with the key is taken whatever
											// its KeKey, unlike GetAbsolutFirstRowOfJacquardInfo,
											// which skips fade-out needles.
											for (var pos = 0; pos < jacquardKeBuffer0.Length; pos++)
											{
												if (jacquardKeBuffer0[pos].Key == jacquardKey.Key)
												{
													keOffsetYOfAbsolutFirstJacquardRow = absolutFirstJacquardRow.GetNeedleDataAt<ushort>(NeedleDataKind.KeOffsetY, pos, false);

													break;
												}
											}

											var jacInfo = new JacInfo
												{
													JacquardKey = jacquardKey,
													KeOffsetYOfFirstProcessingJacquardRowInPattern = keOffsetYBufferOfprocessingRowOfDesignState[indexBorder],
													AbsolutFirstJacquardRow = absolutFirstJacquardRow,
													KeOffsetYOfAbsolutFirstJacquardRow = keOffsetYOfAbsolutFirstJacquardRow,
												};

											jacInfo.ProcessedRows.Add(processingRowOfDesignState);

											this.jacInfos[jacInfo.JacquardKey] = jacInfo;
										}
									}
									else if (!this.jacInfos[jacquardKey].ProcessedRows.Contains(processingRowOfDesignState))
									{
										this.jacInfos[jacquardKey].ProcessedRows.Add(processingRowOfDesignState);
									}

									var jacInfo0 = this.jacInfos[jacquardKey];

									// Without selection, rows are phased by their order of
									// processing: the fourth row processed for a jacquard whose
									// first processed row had KeOffsetY 1 gets 3 + 1 = 4. With
									// selection, processed rows can be sparse, so the distance in
									// RowIndex from the absolute first row is used instead.
									var currentOffset = jacInfo0.ProcessedRows.Count - 1;
									var lastCalculatedYOffsetInToTileRows = currentOffset + jacInfo0.KeOffsetYOfFirstProcessingJacquardRowInPattern;

									if (this.UseSelection)
									{
										currentOffset = processingRowOfDesignState.RowIndex - jacInfo0.AbsolutFirstJacquardRow.RowIndex;
										lastCalculatedYOffsetInToTileRows = currentOffset + jacInfo0.KeOffsetYOfAbsolutFirstJacquardRow;
									}

									var lastCalculatedYOffsetInMatchedTile = lastCalculatedYOffsetInToTileRows;

									// Only design rows of the fade-out tile count, leaving out
									// mirror and text rows, so the modulo below cycles through
									// repeatable rows only.
									var validCalculationRowsOfMatchingTile1 = tile.RowList.Where(a => a.SymbolId != SymbolId.MirrorLeft && a.SymbolId != SymbolId.MirrorRight && a.SymbolId != SymbolId.NoLineWithText).Select(a => tile.StateData.GetRowByIndex(a.RowIndex)).Where(a => a.IsDesignRow).ToArray();

									// With 3 design rows and a combined offset of 4, row 4 % 3 = 1
									// of the tile is used.
									var indexTileRow = lastCalculatedYOffsetInMatchedTile % validCalculationRowsOfMatchingTile1.Length;
									var rowOfMatchingTile = validCalculationRowsOfMatchingTile1[indexTileRow];

									rowOfMatchingTile.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var actionFrontRowBufferOfTile);
									rowOfMatchingTile.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var actionRearRowBufferOfTile);
									rowOfMatchingTile.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var colorIndexFrontRowBufferOfTile);
									rowOfMatchingTile.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out var colorIndexRearRowBufferOfTile);
									rowOfMatchingTile.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out var symbolIdRowBufferOfTile);
									rowOfMatchingTile.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).TryGetInternalBuffer(out var stitchIndexFrontBufferOfTile);
									rowOfMatchingTile.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).TryGetInternalBuffer(out var stitchIndexRearBufferOfTile);

									// Write buffers are fetched from the target row only once;
									// later borders of the row reuse them.
									if (actionFrontRowBuffer == null)
									{
										actionFrontRowBuffer = targetRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
										actionRearRowBuffer = targetRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
										colorFrontIndexBuffer = targetRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
										colorRearIndexBuffer = targetRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
										symbolIdIndexBuffer = targetRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
										jacquardKeBuffer = targetRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
										keKeyBuffer = targetRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
										keOffsetXBuffer = targetRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
										keOffsetYBuffer = targetRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
										stitchIndexFrontBuffer = targetRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
										stitchIndexRearBuffer = targetRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
									}

									if (currentShapeBorder.IsLeft)
									{
										// If left: fadout from left, i.e. start in yOffset 0
										var yOffsetInMatchedTile = 0;

										// The switch sets where in the tile the run starts. For a
										// centred tile 4 wide with length 6, the start is 4 - 6 %
										// 4 = 2, so needles read tile columns 2, 3, 0, 1, 2, 3 and
										// the run ends on the tile's last column. Unhandled
										// symbols keep 0.
										switch (fadeOutTileSymbol)
										{
											case 0:
											case SymbolId.NoLineNoText:
												yOffsetInMatchedTile = 0;
												break;
											case SymbolId.NoLineAlignRightText:
												yOffsetInMatchedTile = indexBorder;
												break;
											case SymbolId.NoLineAlignCenterText:
												yOffsetInMatchedTile = tileWidth - (length % tileWidth);
												break;
											case SymbolId.NoLineAlignLeftText:
												yOffsetInMatchedTile = tileWidth - ((nrOfNeedles - indexBorder) % tileWidth);
												break;
										}

										// Both the requested length and the room up to the paired
										// right border bound the run.
										for (var pos = 0; pos < length && pos < width; pos++)
										{
											var pos0 = indexBorder + pos;

											// Needles past the row's end are skipped, since a left
											// border without a partner can ask for one needle more
											// than exist.
											if (pos0 < targetRow.State.NrOfNeedles)
											{
												var posInMatchedTile = tile.FromNeedle + ((yOffsetInMatchedTile + pos) % tileWidth);
												// Needles outside the selection, and needles whose
												// jacquard key is the special do-not-insert key,
												// keep their current data.
												if (this.IsInsertablePosition(pos0, processingRowOfDesignState) && jacquardKeBuffer[pos0].Key != JKey16.SpecialDontInsertFadeOutJacquardKey.Key)
												{
													var colorKey1 = colorIndexFrontRowBufferOfTile[posInMatchedTile];
													var colorKey2 = colorIndexRearRowBufferOfTile[posInMatchedTile];

													colorKey1.GetColorKeyMainAndSubNumber(out _, out var col1);
													colorKey2.GetColorKeyMainAndSubNumber(out _, out var col2);

													// Tile colours are stored as colour keys; their
													// sub-number minus 201 is used as a position in the
													// jacquard's colour sequence, and the key there goes
													// into the target needle.
													var colorIndex1 = (ushort)(col1 - 201);
													var colorIndex2 = (ushort)(col2 - 201);

													// With a second colour sequence, rows with an odd
													// offset take sequence 2 and even ones sequence 1,
													// so the sequences alternate row by row.
													if (useSecondColorSequence && currentOffset % 2 != 0)
													{
														colorFrontIndexBuffer[pos0] = colorSequence2[colorIndex1];
														colorRearIndexBuffer[pos0] = colorSequence2[colorIndex2];
													}
													else
													{
														colorFrontIndexBuffer[pos0] = colorSequence1[colorIndex1];
														colorRearIndexBuffer[pos0] = colorSequence1[colorIndex2];
													}

													actionFrontRowBuffer[pos0] = actionFrontRowBufferOfTile[posInMatchedTile];
													actionRearRowBuffer[pos0] = actionRearRowBufferOfTile[posInMatchedTile];
													symbolIdIndexBuffer[pos0] = symbolIdRowBufferOfTile[posInMatchedTile];

													// Each written needle keeps or takes the jacquard
													// key from the buffer chosen at the border, so later
													// range scans still link it to this jacquard.
													jacquardKeBuffer[pos0] = useJacquardFromDesignData ? jacquardKeReadOnlyPendingRowBuffer[pos0] : jacquardKeReadOnlyDesignRowBuffer[pos0];
													keKeyBuffer[pos0] = fadeOutKey;
													// KeOffsetX keeps the absolute tile column and
													// KeOffsetY the zero-based visual row;
													// GetFadeOutJacquardRangeInfosOfRow reads them back,
													// matching VisualRowNumber to offset plus 1.
													keOffsetXBuffer[pos0] = (ushort)posInMatchedTile;
													keOffsetYBuffer[pos0] = (ushort)(rowOfMatchingTile.VisualRowNumber - 1);

													// A zero stitch length key in the tile leaves the
													// needle's current stitch length in place.
													if (stitchIndexFrontBufferOfTile[posInMatchedTile].Key != 0)
													{
														stitchIndexFrontBuffer[pos0] = stitchIndexFrontBufferOfTile[posInMatchedTile];
													}

													if (stitchIndexRearBufferOfTile[posInMatchedTile].Key != 0)
													{
														stitchIndexRearBuffer[pos0] = stitchIndexRearBufferOfTile[posInMatchedTile];
													}
												}
											}
										}
									}
									else
									{
										// Right: fadout till right, i.e.  symbol correct
										var yOffsetInMatchedTile = 0;
										// Right borders read the tile from its right edge
										// leftwards. For NoLineNoText with a tile 4 wide, ToNeedle
										// 13 and length 6, the start is 2, so needles going left
										// read 11, 10, 13, 12, 11, 10 and the leftmost needle
										// lands on the tile's first column.
										switch (fadeOutTileSymbol)
										{
											case SymbolId.NoLineAlignLeftText:
												yOffsetInMatchedTile = (nrOfNeedles - (currentShapeBorder.Pos + 1)) % tileWidth;
												break;
											case SymbolId.NoLineNoText:
												yOffsetInMatchedTile = tileWidth - (length % tileWidth);
												break;
											case SymbolId.NoLineAlignRightText:
												yOffsetInMatchedTile = tileWidth - ((currentShapeBorder.Pos + 1) % tileWidth);
												break;
										}

										for (var pos = 0; pos < length && pos < width; pos++)
										{
											// Needles are written from the border leftwards; this
											// side has no needle-count check, as pos0 only
											// decreases from a border inside the row.
											var pos0 = currentShapeBorder.Pos - pos;
											var posInMatchedTile = tile.ToNeedle - ((yOffsetInMatchedTile + pos) % tileWidth);
											if (this.IsInsertablePosition(pos0, processingRowOfDesignState) && jacquardKeBuffer[pos0].Key != JKey16.SpecialDontInsertFadeOutJacquardKey.Key)
											{
												// Compute column in "from"-Jacquard-Matrix
												var colorKey1 = colorIndexFrontRowBufferOfTile[posInMatchedTile];
												// Same conversion of tile colour keys to colour
												// sequence positions as on the left side.
												var colorKey2 = colorIndexRearRowBufferOfTile[posInMatchedTile];

												colorKey1.GetColorKeyMainAndSubNumber(out _, out var col1);
												colorKey2.GetColorKeyMainAndSubNumber(out _, out var col2);
												var colorIndex1 = (ushort)(col1 - 201);
												var colorIndex2 = (ushort)(col2 - 201);

												// In case of second colorSeqence...Use it in every second row
												if (useSecondColorSequence && currentOffset % 2 != 0)
												{
													// Same row alternation between the two colour
													// sequences as on the left side.
													colorFrontIndexBuffer[pos0] = colorSequence2[colorIndex1];
													colorRearIndexBuffer[pos0] = colorSequence2[colorIndex2];
												}
												else
												{
													colorFrontIndexBuffer[pos0] = colorSequence1[colorIndex1];
													colorRearIndexBuffer[pos0] = colorSequence1[colorIndex2];
												}

												actionFrontRowBuffer[pos0] = actionFrontRowBufferOfTile[posInMatchedTile];
												actionRearRowBuffer[pos0] = actionRearRowBufferOfTile[posInMatchedTile];
												symbolIdIndexBuffer[pos0] = symbolIdRowBufferOfTile[posInMatchedTile];

												// As on the left side, the jacquard key from the
												// chosen buffer is written with the fade-out KeKey
												// and the tile offsets.
												jacquardKeBuffer[pos0] = useJacquardFromDesignData ? jacquardKeReadOnlyPendingRowBuffer[pos0] : jacquardKeReadOnlyDesignRowBuffer[pos0];
												keKeyBuffer[pos0] = fadeOutKey;
												keOffsetXBuffer[pos0] = (ushort)posInMatchedTile;
												keOffsetYBuffer[pos0] = (ushort)(rowOfMatchingTile.VisualRowNumber - 1);

												if (stitchIndexFrontBufferOfTile[posInMatchedTile].Key != 0)
												{
													stitchIndexFrontBuffer[pos0] = stitchIndexFrontBufferOfTile[posInMatchedTile];
												}

												if (stitchIndexRearBufferOfTile[posInMatchedTile].Key != 0)
												{
													stitchIndexRearBuffer[pos0] = stitchIndexRearBufferOfTile[posInMatchedTile];
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// Each buffer is stored only if it exists and changed, so a row without tile writes
			// leaves the target row's data objects as they were.
			if (actionFrontRowBuffer != null && actionFrontRowBuffer.IsModified)
			{
				targetRow.Set(NeedleDataKind.NeedleActionFront, (INeedleDataBaseRw)actionFrontRowBuffer);
			}

			if (actionRearRowBuffer != null && actionRearRowBuffer.IsModified)
			{
				targetRow.Set(NeedleDataKind.NeedleActionRear, (INeedleDataBaseRw)actionRearRowBuffer);
			}

			if (colorFrontIndexBuffer != null && colorFrontIndexBuffer.IsModified)
			{
				targetRow.Set(NeedleDataKind.ColorIndexFront, (INeedleDataBaseRw)colorFrontIndexBuffer);
			}

			if (colorRearIndexBuffer != null && colorRearIndexBuffer.IsModified)
			{
				targetRow.Set(NeedleDataKind.ColorIndexRear, (INeedleDataBaseRw)colorRearIndexBuffer);
			}

			if (symbolIdIndexBuffer != null && symbolIdIndexBuffer.IsModified)
			{
				targetRow.Set(NeedleDataKind.SymbolId, (INeedleDataBaseRw)symbolIdIndexBuffer);
			}

			if (jacquardKeBuffer != null && jacquardKeBuffer.IsModified)
			{
				targetRow.Set(NeedleDataKind.JacquardKey, (INeedleDataBaseRw)jacquardKeBuffer);
			}

			if (keKeyBuffer != null && keKeyBuffer.IsModified)
			{
				targetRow.Set(NeedleDataKind.KeKey, (INeedleDataBaseRw)keKeyBuffer);
			}

			if (keOffsetXBuffer != null && keOffsetXBuffer.IsModified)
			{
				targetRow.Set(NeedleDataKind.KeOffsetX, (INeedleDataBaseRw)keOffsetXBuffer);
			}

			if (keOffsetYBuffer != null && keOffsetYBuffer.IsModified)
			{
				targetRow.Set(NeedleDataKind.KeOffsetY, (INeedleDataBaseRw)keOffsetYBuffer);
			}

			if (stitchIndexFrontBuffer != null && stitchIndexFrontBuffer.IsModified)
			{
				targetRow.Set(NeedleDataKind.StitchLengthIndexFront, (INeedleDataBaseRw)stitchIndexFrontBuffer);
			}

			if (stitchIndexRearBuffer != null && stitchIndexRearBuffer.IsModified)
			{
				targetRow.Set(NeedleDataKind.StitchLengthIndexRear, (INeedleDataBaseRw)stitchIndexRearBuffer);
			}
		}

		/// <summary>
		/// Gives a fade-out range back to its jacquard: every insertable needle from FromPos to
		/// ToPos gets the body KeKey built from the jacquard's element and technology. It does
		/// nothing when the range has no row, the jacquard is missing from the table, no design
		/// state is set, or the jacquard element is not stored as a key.
		/// </summary>
		private void ReplaceFadeOutKeKeyWithJacquardKeKey(FadeOutJacquardRangeInfo info)
		{
			if (info.RowData == null)
			{
				return;
			}

			var tableJacquard = info.RowData.State.PatternProject.TableJacquard;
			if (!tableJacquard.ContainsKey(info.JacquardKey) || this.singlePatternState == null)
			{
				return;
			}

			var tableItem = tableJacquard[info.JacquardKey];
			if (!tableItem.JacquardKnittingElement.IsKey)
			{
				return;
			}

			// Technology from the jacquard element, else from the single pattern; mirroring uses
			// the enum default.
			var knittingTechnology = tableItem.JacquardKnittingElement.KnittingTechnology ?? this.singlePatternState.SinglePattern.KnittingTechnology;
			var newKeKey = new KeKey16(tableItem.JacquardKnittingElement.Key, knittingTechnology, default(MirrorKind) /* other version: MirrorKind.ModuleProperty */);
			var rowData = info.RowData;

			var keKeyBufferOfTargetRow = rowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();

			for (var pos = info.FromPos; pos <= info.ToPos; pos++)
			{
				// Honours selection mode, so with UseSelection on only selected needles of the
				// range return to the body KeKey.
				if (this.IsInsertablePosition(pos, rowData))
				{
					// Restore the KeKey.
					keKeyBufferOfTargetRow[pos] = newKeKey;
				}
			}

			if (keKeyBufferOfTargetRow.IsModified)
			{
				rowData.Set(NeedleDataKind.KeKey, (INeedleDataBaseRw)keKeyBufferOfTargetRow);
			}
		}

		/// <summary>
		/// Clears one range like the public overload clears a whole design state, but across all
		/// needles FromPos to ToPos, without checking each needle's key or the selection. Callers
		/// pass ranges already built from matching needles.
		/// </summary>
		private void SetFadeOutJacquardRangesToIntarisa(FadeOutJacquardRangeInfo info)
		{
			var patternProject = info.RowData.State.PatternProject;
			var rowData = info.RowData;

			var tableJacquard = patternProject.TableJacquard;
			if (!tableJacquard.ContainsKey(info.JacquardKey))
			{
				return;
			}

			// Beginning of range background
			var firstSymbolId = default(NeedleActionId); // other version: NeedleActionId.BackBottom
			var secondSumbolId = default(NeedleActionId); // other version: NeedleActionId.FrontBottom

			var jacTableItem = tableJacquard[info.JacquardKey];
			if (jacTableItem.PictureSide == JacquardPictureSide.Back)
			{
				// other version: firstSymbolId = NeedleActionId.FrontBottom;
				// other version: secondSumbolId = NeedleActionId.BackBottom;
			}

			// In case of ball and net these ActionIds are used...
			var actionFirstSymbolId = firstSymbolId;
			var actionSecondSymbolId = secondSumbolId;
			if (false /* other version: this.singlePatternState.SinglePattern.KnittingTechnology == KnittingTechnology.Ball */)
			{
				// the same action in stage of first and second round...
				// other version: actionFirstSymbolId = NeedleActionId.FrontBottom;
				// other version: actionSecondSymbolId = NeedleActionId.FrontBottom;
			}

			var symbolIdBufferOfTargetRow = rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
			var keKeyBufferOfTargetRow = rowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
			var keOffsetXBufferOfTargetRow = rowData.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
			var keOffsetYBufferOfTargetRow = rowData.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
			var jacquardKeBufferOfTargetRow = rowData.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();

			var actionFrontRowBuffer = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
			var actionRearRowBuffer = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
			// ToPos is inclusive: a range from 5 with length 3 clears needles 5, 6 and 7.
			for (var pos = info.FromPos; pos <= info.ToPos; pos++)
			{
				jacquardKeBufferOfTargetRow[pos] = JKey16.Empty;
				symbolIdBufferOfTargetRow[pos] = 0;
				keKeyBufferOfTargetRow[pos] = KeKey16.Empty;
				keOffsetXBufferOfTargetRow[pos] = ushort.MaxValue;
				keOffsetYBufferOfTargetRow[pos] = ushort.MaxValue;

				actionFrontRowBuffer[pos] = pos % 2 == 0 ? firstSymbolId : actionFirstSymbolId;
				actionRearRowBuffer[pos] = pos % 2 == 0 ? secondSumbolId : actionSecondSymbolId;
			}

			// The seven buffers are stored together when the jacquard buffer changed, keeping
			// KeKey, offsets, symbol and actions in step.
			if (jacquardKeBufferOfTargetRow.IsModified)
			{
				rowData.Set(NeedleDataKind.KeKey, (INeedleDataBaseRw)keKeyBufferOfTargetRow);
				rowData.Set(NeedleDataKind.KeOffsetX, (INeedleDataBaseRw)keOffsetXBufferOfTargetRow);
				rowData.Set(NeedleDataKind.KeOffsetY, (INeedleDataBaseRw)keOffsetYBufferOfTargetRow);
				rowData.Set(NeedleDataKind.SymbolId, (INeedleDataBaseRw)symbolIdBufferOfTargetRow);
				rowData.Set(NeedleDataKind.JacquardKey, (INeedleDataBaseRw)jacquardKeBufferOfTargetRow);
				rowData.Set(NeedleDataKind.NeedleActionFront, (INeedleDataBaseRw)actionFrontRowBuffer);
				rowData.Set(NeedleDataKind.NeedleActionRear, (INeedleDataBaseRw)actionRearRowBuffer);
			}
		}

		// ReSharper disable once FunctionComplexityOverflow
		private void UpdateFadeOutJaquardInRow(IRowData updatingRow, ITableItemRefJacquard jacTableItem, JacInfo jacInfo, KnittingTechnology? technology = null)
		{
			// Here again fadeOutKey of jacquard->even if fadeOutKey not in Range if jacquard row below is updated
			// Because tile may be changed...
			var fadeOutKey = jacTableItem.Key;

			// Re-renders the fade-out ranges of one jacquard in one row. The jacquard table item's
			// own key selects the ranges and is queued for rebuild. A range without a resolved
			// module is skipped; one without a matching fade-out tile is cleared to intarsia; the
			// rest get their body KeKey back or are cleared, depending on whether the body module
			// resolves. Technology falls back from the jacquard element to the pattern.
			var knittingTechnology = jacTableItem.JacquardKnittingElement.KnittingTechnology ?? this.singlePatternState.SinglePattern.KnittingTechnology; // IF KnittingTechnology of JacquardTable not set, then take it from knittingTechnology of pattern.
			var colorSequence1 = jacTableItem.ColorSequence1Items.Select(a => a.ColorKey).ToArray();
			var colorSequence2 = jacTableItem.ColorSequence2Items.Select(a => a.ColorKey).ToArray();
			var useSecondColorSequence = jacTableItem.UseSecondColorSequence;

			// Every buffer is made writable up front; only the ones that change are stored at the
			// end.
			var actionFrontRowBufferOfDesignUpdatingRow = updatingRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
			var actionRearRowBufferOfDesignUpdatingRow = updatingRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
			var colorFrontIndexBufferOfDesignUpdatingRow = updatingRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
			var colorRearIndexBufferOfDesignUpdatingRow = updatingRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
			var symbolIdIndexBufferOfDesignUpdatingRow = updatingRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
			var jacquardKeBufferOfDesignUpdatingRow = updatingRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
			var keKeyBufferOfDesignUpdatingRow = updatingRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
			var keOffsetXBufferOfDesignUpdatingRow = updatingRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
			var keOffsetYBufferOfDesignUpdatingRow = updatingRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
			var stitchIndexFrontBufferOfDesignUpdatingRow = updatingRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
			var stitchIndexRearBufferOfDesignUpdatingRow = updatingRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();

			// The needle count is taken from the row's own action buffer rather than from the
			// state.
			var nrOfNeedles = actionFrontRowBufferOfDesignUpdatingRow.Length;

			// Passing technology on lets a forced technology reach each range's KeKey below.
			var fadeOutJacquardRangeInfos = this.GetFadeOutJacquardRangeInfosOfRow(updatingRow, fadeOutKey, technology);
			for (var currentFadeOutRangeIndex = 0; currentFadeOutRangeIndex < fadeOutJacquardRangeInfos.Count; currentFadeOutRangeIndex++)
			{
				var fadeOutJacquardRangeInfo = fadeOutJacquardRangeInfos[currentFadeOutRangeIndex];
				if (fadeOutJacquardRangeInfo.RegionizedModuleFadeOutJacquard == null)
				{
					continue;
				}

				var xPos = fadeOutJacquardRangeInfo.FromPos;
				// The range's picture side and colour count are overwritten with the jacquard's
				// values.
				fadeOutJacquardRangeInfo.PictureSide = jacTableItem.PictureSide;
				fadeOutJacquardRangeInfo.ColorCount = colorSequence1.Length;

				var fadeOutKeKey = fadeOutJacquardRangeInfo.FadeOutKey;
				// A forced technology rebuilds the range's KeKey with the same unflagged key and
				// no mirroring.
				if (technology != null)
				{
					fadeOutKeKey = new KeKey16(fadeOutKeKey.UnFlaggedKey, technology.Value, MirrorKind.None);
				}

				// Tile choice uses the side recorded from the range's current tile, so a left
				// fade-out needs a tile marked left or both sides.
				var matchingFadeOutJacquardTile = GetMatchingFadeOutJacquardTile(fadeOutJacquardRangeInfo.RegionizedModuleFadeOutJacquard, jacTableItem, fadeOutJacquardRangeInfo.Side == AttribSide.LeftSide);
				if (matchingFadeOutJacquardTile == null)
				{
					this.SetFadeOutJacquardRangesToIntarisa(fadeOutJacquardRangeInfo);
					continue;
				}

				// Both tile ends are inclusive, as in ProcessRow.
				var tileWidth = matchingFadeOutJacquardTile.ToNeedle - matchingFadeOutJacquardTile.FromNeedle + 1;

				var fadeOutLength = fadeOutJacquardRangeInfo.Length;
				var firstRepeatRowRangeSymbolIdOfMatchingFadeOutTile = matchingFadeOutJacquardTile.RepeatRowRanges.FirstOrDefault().Symbol;
				// Same fixed-tile clamp as in ProcessRow: symbol 0 limits the run to one tile
				// width.
				if (firstRepeatRowRangeSymbolIdOfMatchingFadeOutTile == 0)
				{
					// No symbol-> fix tile not changeable
					fadeOutLength = Math.Min(fadeOutLength, tileWidth);
				}

				var requestedModulResource = jacTableItem.JacquardKnittingElement.GetKeKey(knittingTechnology, default(MirrorKind) /* other version: MirrorKind.ModuleProperty */);
				var regionizedModule = this.singlePatternState.PatternProject.ModuleCollection.GetRegionizedModule(requestedModulResource);

				if (regionizedModule == null || true /* other version: regionizedModule.ModuleSubType != ModuleSubTypes.FlatLongJacquard && regionizedModule.ModuleSubType != ModuleSubTypes.FlatTall05 && regionizedModule.ModuleSubType != ModuleSubTypes.FlatTall1 && regionizedModule.ModuleSubType != ModuleSubTypes.FlatTall2 && regionizedModule.ModuleSubType != ModuleSubTypes.FlatTall3 && regionizedModule.ModuleSubType != ModuleSubTypes.FlatTall4 */)
				{
					// With a body module the range goes back to the jacquard's body KeKey and the
					// key is queued for CheckAndUpdateJacquards; without one the range is cleared
					// to intarsia.
					if (regionizedModule != null)
					{
						this.jacKeysForUpdate.Add(fadeOutKey);
						this.ReplaceFadeOutKeKeyWithJacquardKeKey(fadeOutJacquardRangeInfo);
					}
					else
					{
						this.SetFadeOutJacquardRangesToIntarisa(fadeOutJacquardRangeInfo);
					}

					continue;
				}

				// A body tile with the jacquard's colour count and picture side must exist,
				// otherwise the range is cleared to intarsia.
				var tilesOfKnittingelementAtTargetJacquard = regionizedModule.GetTilesOfKe(0, regionizedModule.StateData.NrOfRows);

				var tileOfJacquard = GetTileOfJacquard(colorSequence1.Length, jacTableItem.PictureSide, tilesOfKnittingelementAtTargetJacquard);
				if (tileOfJacquard == null)
				{
					this.SetFadeOutJacquardRangesToIntarisa(fadeOutJacquardRangeInfo);
					continue;
				}


				// offset is adjusted to FadeOut: absolute position of given processing row
				var currentOffset = updatingRow.RowIndex - jacInfo.AbsolutFirstJacquardRow.RowIndex;
				// The phase is absolute: a row 5 rows below the jacquard's first row, whose anchor
				// KeOffsetY is 2, gets offset 7, whatever other rows were updated.
				var lastCalculatedYOffsetInToTileRows = currentOffset + jacInfo.KeOffsetYOfAbsolutFirstJacquardRow;

				var lastCalculatedYOffsetInMatchedTile = lastCalculatedYOffsetInToTileRows;

				// In case of StartRow and EndRow: Take IDesign-Rows only
				var allDesignRowIndicesOfMatchingFadeOutJacquardTile = matchingFadeOutJacquardTile.RowList.Where(a => a.SymbolId != SymbolId.MirrorLeft && a.SymbolId != SymbolId.MirrorRight && a.SymbolId != SymbolId.NoLineWithText).Select(a => matchingFadeOutJacquardTile.StateData.GetRowByIndex(a.RowIndex)).Where(a => a.IsDesignRow).ToArray();

				// The offset wraps over the fade-out tile's design rows, e.g. 7 % 3 = 1 for three
				// design rows.
				var indexOfProccessingRowInMatchingTile = lastCalculatedYOffsetInMatchedTile % allDesignRowIndicesOfMatchingFadeOutJacquardTile.Length;
				var proccesingRowOfMatchingFadeOutJacquardTile = allDesignRowIndicesOfMatchingFadeOutJacquardTile[indexOfProccessingRowInMatchingTile];

				proccesingRowOfMatchingFadeOutJacquardTile.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var actionFrontRowBufferOfMatchingFadeOutJacquardTile);
				proccesingRowOfMatchingFadeOutJacquardTile.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var actionRearRowBufferOfMatchingFadeOutJacquardTile);
				proccesingRowOfMatchingFadeOutJacquardTile.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var colorFrontIndexBufferOfMatchingFadeOutJacquardTile);
				proccesingRowOfMatchingFadeOutJacquardTile.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out var colorRearIndexBufferOfMatchingFadeOutJacquardTile);
				proccesingRowOfMatchingFadeOutJacquardTile.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out var symbolIdBufferOfMatchingFadeOutJacquardTile);
				proccesingRowOfMatchingFadeOutJacquardTile.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).TryGetInternalBuffer(out var stitchIndexFrontBufferOfMatchingFadeOutJacquardTile);
				proccesingRowOfMatchingFadeOutJacquardTile.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).TryGetInternalBuffer(out var stitchIndexRearBufferOfMatchingFadeOutJacquardTile);

				// The range's tile side decides the direction: left ranges fill from FromPos
				// rightwards, others from ToPos leftwards.
				if (fadeOutJacquardRangeInfo.Side == AttribSide.LeftSide)
				{
					// Start of range background
					var yOffsetInMatchedTile = 0;

					// Same start-column rules as the left branch of ProcessRow, with xPos standing
					// for the range start.
					switch (firstRepeatRowRangeSymbolIdOfMatchingFadeOutTile)
					{
						case 0:
						case SymbolId.NoLineNoText:
							yOffsetInMatchedTile = 0;
							break;
						case SymbolId.NoLineAlignRightText:
							yOffsetInMatchedTile = xPos;
							break;
						case SymbolId.NoLineAlignCenterText:
							yOffsetInMatchedTile = tileWidth - (fadeOutLength % tileWidth);
							break;
						case SymbolId.NoLineAlignLeftText:
							yOffsetInMatchedTile = tileWidth - ((nrOfNeedles - xPos) % tileWidth);
							break;
					}

					// Unlike ProcessRow, the loop has no selection, width or needle-count check;
					// it rewrites exactly fadeOutLength needles of an existing range.
					for (var pos = 0; pos < fadeOutLength; pos++)
					{
						// Needles are counted from the range's FromPos.
						var realPosInKeKeyBuffer = xPos + pos;

						// FromNeedle plus the wrapped column keeps the read inside the tile.
						var posInMatchedTile = matchingFadeOutJacquardTile.FromNeedle + ((yOffsetInMatchedTile + pos) % tileWidth);

						// Compute column ColorIndexBufferFront and ColorIndexBufferRear, i.e. column in colorSequence...
						var colorKey1 = colorFrontIndexBufferOfMatchingFadeOutJacquardTile[posInMatchedTile];
						// Tile colour keys turn into colour sequence positions by sub-number minus
						// 201, as in ProcessRow.
						var colorKey2 = colorRearIndexBufferOfMatchingFadeOutJacquardTile[posInMatchedTile];

						colorKey1.GetColorKeyMainAndSubNumber(out _, out var col1);
						colorKey2.GetColorKeyMainAndSubNumber(out _, out var col2);
						var colorIndex1 = (ushort)(col1 - 201);
						var colorIndex2 = (ushort)(col2 - 201);

						// In case of fadeOutJacquard with second colorSeqence...Use it in every second row
						if (useSecondColorSequence && currentOffset % 2 != 0)
						{
							// Odd offsets use the second sequence when the jacquard has one,
							// matching the alternation in ProcessRow.
							colorFrontIndexBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = colorSequence2[colorIndex1];
							colorRearIndexBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = colorSequence2[colorIndex2];
						}
						else
						{
							colorFrontIndexBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = colorSequence1[colorIndex1];
							colorRearIndexBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = colorSequence1[colorIndex2];
						}

						actionFrontRowBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = actionFrontRowBufferOfMatchingFadeOutJacquardTile[posInMatchedTile];
						actionRearRowBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = actionRearRowBufferOfMatchingFadeOutJacquardTile[posInMatchedTile];
						symbolIdIndexBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = symbolIdBufferOfMatchingFadeOutJacquardTile[posInMatchedTile];
						// The jacquard key buffer is not written in this loop; the needles already
						// carry this jacquard's key from when the range was created.
						keKeyBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = fadeOutKeKey;
						keOffsetXBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = (ushort)posInMatchedTile;
						keOffsetYBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = (ushort)(proccesingRowOfMatchingFadeOutJacquardTile.VisualRowNumber - 1);

						if (stitchIndexFrontBufferOfMatchingFadeOutJacquardTile[posInMatchedTile].Key != 0)
						{
							stitchIndexFrontBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = stitchIndexFrontBufferOfMatchingFadeOutJacquardTile[posInMatchedTile];
						}

						if (stitchIndexRearBufferOfMatchingFadeOutJacquardTile[posInMatchedTile].Key != 0)
						{
							stitchIndexRearBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = stitchIndexRearBufferOfMatchingFadeOutJacquardTile[posInMatchedTile];
						}
					}
				}
				else
				{
					// Right-side start columns mirror ProcessRow, using the range's ToPos as the
					// border needle.
					var yOffsetInMatchedTile = 0;

					// For NoLineAlignRightText with ToPos 9 and tileWidth 4, the start is 4 - 10 %
					// 4 = 2.
					switch (firstRepeatRowRangeSymbolIdOfMatchingFadeOutTile)
					{
						case SymbolId.NoLineAlignLeftText:
							yOffsetInMatchedTile = (nrOfNeedles - (fadeOutJacquardRangeInfo.ToPos + 1)) % tileWidth;
							break;
						case SymbolId.NoLineNoText:
							yOffsetInMatchedTile = tileWidth - (fadeOutLength % tileWidth);
							break;
						case SymbolId.NoLineAlignRightText:
							yOffsetInMatchedTile = tileWidth - ((fadeOutJacquardRangeInfo.ToPos + 1) % tileWidth);
							break;
					}

					// Right ranges fill from ToPos leftwards for fadeOutLength needles.
					for (var pos = 0; pos < fadeOutLength; pos++)
					{
						// Counting starts at ToPos, so the range's right end aligns with the
						// tile's right edge.
						var realPosInKeKeyBuffer = fadeOutJacquardRangeInfo.ToPos - pos;

						// Columns run from ToNeedle leftwards, wrapping within the tile.
						var posInMatchedTile = matchingFadeOutJacquardTile.ToNeedle - ((yOffsetInMatchedTile + pos) % tileWidth);

						// Compute column in "from"-Jacquard-Matrix
						var colorKey1 = colorFrontIndexBufferOfMatchingFadeOutJacquardTile[posInMatchedTile];
						var colorKey2 = colorRearIndexBufferOfMatchingFadeOutJacquardTile[posInMatchedTile];

						colorKey1.GetColorKeyMainAndSubNumber(out _, out var col1);
						colorKey2.GetColorKeyMainAndSubNumber(out _, out var col2);
						var colorIndex1 = (ushort)(col1 - 201);
						var colorIndex2 = (ushort)(col2 - 201);

						// In case of secondSequence ->switch between sequences in every second row
						if (useSecondColorSequence && currentOffset % 2 != 0)
						{
							colorFrontIndexBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = colorSequence2[colorIndex1];
							colorRearIndexBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = colorSequence2[colorIndex2];
						}
						else
						{
							colorFrontIndexBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = colorSequence1[colorIndex1];
							colorRearIndexBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = colorSequence1[colorIndex2];
						}

						actionFrontRowBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = actionFrontRowBufferOfMatchingFadeOutJacquardTile[posInMatchedTile];
						actionRearRowBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = actionRearRowBufferOfMatchingFadeOutJacquardTile[posInMatchedTile];
						symbolIdIndexBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = symbolIdBufferOfMatchingFadeOutJacquardTile[posInMatchedTile];
						keKeyBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = fadeOutKeKey;
						keOffsetXBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = (ushort)posInMatchedTile;
						keOffsetYBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = (ushort)(proccesingRowOfMatchingFadeOutJacquardTile.VisualRowNumber - 1);

						if (stitchIndexFrontBufferOfMatchingFadeOutJacquardTile[posInMatchedTile].Key != 0)
						{
							stitchIndexFrontBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = stitchIndexFrontBufferOfMatchingFadeOutJacquardTile[posInMatchedTile];
						}

						if (stitchIndexRearBufferOfMatchingFadeOutJacquardTile[posInMatchedTile].Key != 0)
						{
							stitchIndexRearBufferOfDesignUpdatingRow[realPosInKeKeyBuffer] = stitchIndexRearBufferOfMatchingFadeOutJacquardTile[posInMatchedTile];
						}
					}
				}
			}

			// Each buffer is stored only when it changed, so a row with no rendered range keeps
			// its data objects.
			if (actionFrontRowBufferOfDesignUpdatingRow.IsModified)
			{
				updatingRow.Set(NeedleDataKind.NeedleActionFront, (INeedleDataBaseRw)actionFrontRowBufferOfDesignUpdatingRow);
			}

			if (actionRearRowBufferOfDesignUpdatingRow.IsModified)
			{
				updatingRow.Set(NeedleDataKind.NeedleActionRear, (INeedleDataBaseRw)actionRearRowBufferOfDesignUpdatingRow);
			}

			if (colorFrontIndexBufferOfDesignUpdatingRow.IsModified)
			{
				updatingRow.Set(NeedleDataKind.ColorIndexFront, (INeedleDataBaseRw)colorFrontIndexBufferOfDesignUpdatingRow);
			}

			if (colorRearIndexBufferOfDesignUpdatingRow.IsModified)
			{
				updatingRow.Set(NeedleDataKind.ColorIndexRear, (INeedleDataBaseRw)colorRearIndexBufferOfDesignUpdatingRow);
			}

			if (symbolIdIndexBufferOfDesignUpdatingRow.IsModified)
			{
				updatingRow.Set(NeedleDataKind.SymbolId, (INeedleDataBaseRw)symbolIdIndexBufferOfDesignUpdatingRow);
			}

			if (jacquardKeBufferOfDesignUpdatingRow.IsModified)
			{
				updatingRow.Set(NeedleDataKind.JacquardKey, (INeedleDataBaseRw)jacquardKeBufferOfDesignUpdatingRow);
			}

			if (keKeyBufferOfDesignUpdatingRow.IsModified)
			{
				updatingRow.Set(NeedleDataKind.KeKey, (INeedleDataBaseRw)keKeyBufferOfDesignUpdatingRow);
			}

			if (keOffsetXBufferOfDesignUpdatingRow.IsModified)
			{
				updatingRow.Set(NeedleDataKind.KeOffsetX, (INeedleDataBaseRw)keOffsetXBufferOfDesignUpdatingRow);
			}

			if (keOffsetYBufferOfDesignUpdatingRow.IsModified)
			{
				updatingRow.Set(NeedleDataKind.KeOffsetY, (INeedleDataBaseRw)keOffsetYBufferOfDesignUpdatingRow);
			}

			if (stitchIndexFrontBufferOfDesignUpdatingRow.IsModified)
			{
				updatingRow.Set(NeedleDataKind.StitchLengthIndexFront, (INeedleDataBaseRw)stitchIndexFrontBufferOfDesignUpdatingRow);
			}

			if (stitchIndexRearBufferOfDesignUpdatingRow.IsModified)
			{
				updatingRow.Set(NeedleDataKind.StitchLengthIndexRear, (INeedleDataBaseRw)stitchIndexRearBufferOfDesignUpdatingRow);
			}
		}

		/// <summary>
		/// Keeps the state's warning list in step with notInsertedFadOutJacquardPositions: existing
		/// messages with the ShortSign value tested here are compared with at most one new message
		/// listing every rejected position. Stale ones are removed and new ones added, and
		/// EvidenceMessages is replaced only when something actually changed.
		/// </summary>
		private void UpdateMessages()
		{
			// Remove in case of already existing ones to be able to prevent duplicate messages.
			var targetState = this.singlePatternState ?? this.sourceState;

			// Remove
			var evidenceMessages = targetState.EvidenceMessages.Where(a => (int)a.ShortSign == 0x0007_8000).ToList();

			// Add
			var newEvidenceMessages = new List<IEvidenceMessageData>();
			// One message covers all rejected positions; each is stored both as search text and as
			// a column id and row id argument.
			if (this.notInsertedFadOutJacquardPositions.Any())
			{
				var notInsertedFadOutJacquardPositionsFormatted = new List<string>();
				var notInsertedFadOutJacquardPositionsAsDictionaryArguments = new List<(uint? columnId, uint rowId, ControlDataKind? controlKind)>();
				foreach (var position in this.notInsertedFadOutJacquardPositions)
				{
					// Position Y is a row index and X a needle index; both turn into stable ids
					// before formatting.
					var pos1 = targetState.GetRowByIndex(position.Y).RowId;
					var pos2 = targetState.GetColumnByIndex(position.X).ColumnId;
					var pos0 = this.searchBuilder.SearchPointById(pos2, pos1);

					notInsertedFadOutJacquardPositionsFormatted.Add(pos0);
					notInsertedFadOutJacquardPositionsAsDictionaryArguments.Add((pos2, pos1, null));
				}

				// The message is built against the same state whose message list is updated.
				var warningAboutCancellationMessage = new FOJ_CannotInsertFadeOutJacquardModuleMessage(targetState, notInsertedFadOutJacquardPositionsFormatted, notInsertedFadOutJacquardPositionsAsDictionaryArguments);

				newEvidenceMessages.Add(warningAboutCancellationMessage.Data);
			}

			// The comparer decides equality, so an unchanged warning list leaves the state
			// untouched and no duplicate is added.
			var messageComparer = new EvidenceMessageDataComparer();

			// Alte Messages, die nicht mehr im aktuellen Zustand existieren, aus Zustand entfernen.
			var messagesOfStateToRemove = evidenceMessages.Except(newEvidenceMessages, messageComparer).ToArray();

			// Messages, die aktululle im Element existieren, aber noch nicht im Zustand.
			var messagesToAddToState = newEvidenceMessages.Except(evidenceMessages, messageComparer).ToArray();

			// A new array is assigned instead of mutating the old one, which also leaves other
			// messages in their earlier order.
			if (messagesOfStateToRemove.Any() || messagesToAddToState.Any())
			{
				var newEvidenceMessagesList = targetState.EvidenceMessages.ToList();

				foreach (var message in messagesOfStateToRemove)
				{
					newEvidenceMessagesList.Remove(message);
				}

				foreach (var message in messagesToAddToState)
				{
					newEvidenceMessagesList.Add(message);
				}

				targetState.EvidenceMessages = newEvidenceMessagesList.ToArray();
			}
		}

		/// <summary>
		/// Resolves a union of key or id into a KeKey of a fade-out module in this project. A key
		/// is looked up directly; an id is matched against host ids and, failing that, loaded from
		/// the repository and localized. Returns empty when no module results, which makes
		/// ProcessRow skip the border.
		/// </summary>
		private KeKey16 GetLocalizedFadeOutJacquardKnittingElementKey(UnionKeKeyOrId fadeOutJacquardUnionKeyOrId, out IModuleRegionHost host)
		{
			IModuleData moduleData;
			if (fadeOutJacquardUnionKeyOrId.IsKey)
			{
				host = this.sourceState.PatternProject.ModuleCollection.GetModuleRegionHost(fadeOutJacquardUnionKeyOrId.Key);
				moduleData = host?.Module;
			}
			else
			{
				// FirstOrDefault returns the first host with that id if several share it.
				host = this.sourceState.PatternProject.ModuleCollection.ModuleRegionHosts.FirstOrDefault(a => a.Id == fadeOutJacquardUnionKeyOrId.Id);
				if (host == null)
				{
					this.GetLocalizedKnittingElementFromFAT(fadeOutJacquardUnionKeyOrId.Id, out host);
				}

				moduleData = host?.Module;
			}

			if (moduleData == null)
			{
				return KeKey16.Empty;
			}

			// Technology comes from the union or the enum default, and the KeKey is built without
			// mirroring.
			var knittingTechnology = fadeOutJacquardUnionKeyOrId.KnittingTechnology ?? default(KnittingTechnology) /* other version: (this.singlePatternState?.SinglePattern.KnittingTechnology == KnittingTechnology.Ball ? KnittingTechnology.Ball : KnittingTechnology.Neck) */;

			return new KeKey16(((IRegionizedModuleData)moduleData).Key.UnFlaggedKey, knittingTechnology, MirrorKind.None);
		}

		/// <summary>
		/// Reads fade-out width and element for a pending-form shape line, falling back to the
		/// grading defaults when no line is given. Outside pending-form mode it returns width 0 and
		/// an empty key. When an id is resolved through the repository, the localized module's key
		/// is written back into the line or the defaults, so later lookups take the key path.
		/// </summary>
		private (int length, KeKey16 fadeOutKey) GetFadeOutJacquardKnittingElementAndWidth(ISingleShapeData singleShape, [CanBeNull] ITableItemRefShapeLine tableItemRefShapeLine, out IModuleRegionHost host)
		{
			if (!this.IsTargetPendingForm)
			{
				host = null;
				return (0, KeKey16.Empty);
			}

			// Null shape lines fall through to the grading defaults for both width and element.
			var length = tableItemRefShapeLine?.FadeOut.JacquardWidth ?? singleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues.FadeOutJacquardWidth;

			var fadeOutJacquardUnionKeyOrId = tableItemRefShapeLine?.FadeOut.JacquardFillingKnittingElementKeyOrId ?? singleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId;

			IModuleData module;
			if (fadeOutJacquardUnionKeyOrId.IsKey)
			{
				host = this.sourceState.PatternProject.ModuleCollection.GetModuleRegionHost(fadeOutJacquardUnionKeyOrId.Key);
				module = host?.Module;
			}
			else
			{
				// Id lookups search the shape line's project; without a shape line the host stays
				// null and the repository lookup follows.
				host = tableItemRefShapeLine?.Table.SingleShape.PatternProject.ModuleCollection.ModuleRegionHosts.FirstOrDefault(a => a.Id == fadeOutJacquardUnionKeyOrId.Id);
				if (host == null)
				{
					this.GetLocalizedKnittingElementFromFAT(fadeOutJacquardUnionKeyOrId.Id, out host);
					module = host?.Module;
					if (module != null)
					{
						var technology0 = fadeOutJacquardUnionKeyOrId.KnittingTechnology;
						// The written-back union keeps the original technology and replaces the id
						// with the localized module's key.
						var unionKeKeyOrId = new UnionKeKeyOrId(((IRegionizedModuleData)module).Key.UnFlaggedKey, technology0);
						// Only a line that already sets its own element gets the new key;
						// otherwise the grading default is changed, which affects every line that
						// relies on it.
						if (tableItemRefShapeLine != null && tableItemRefShapeLine.FadeOut.JacquardFillingKnittingElementKeyOrId != null)
						{
							tableItemRefShapeLine.FadeOut.JacquardFillingKnittingElementKeyOrId = unionKeKeyOrId;
						}
						else
						{
							singleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId = unionKeKeyOrId;
						}
					}
				}
				else
				{
					module = host?.Module;
				}
			}

			// No resolved module gives an empty key, which ProcessRow treats as no fade-out.
			var fadeOutKey = module != null ? ((IRegionizedModuleData)module).Key : KeKey16.Empty;

			if (false /* other version: (fadeOutJacquardUnionKeyOrId.KnittingTechnology ?? (this.singlePatternState?.SinglePattern.KnittingTechnology == KnittingTechnology.Ball ? KnittingTechnology.Ball : KnittingTechnology.Neck)) == KnittingTechnology.Ball */)
			{
				length *= 2;
				// other version: fadeOutKey = new KeKey16(fadeOutKey.UnFlaggedKey, KnittingTechnology.Ball);
			}

			return (length, fadeOutKey);
		}

		/// <summary>
		/// Loads a knitting element from the repository by Guid, following one link to its target,
		/// and localizes it into the pattern project's module collection. Any missing item,
		/// non-link object of link type, non-knitting-element target or missing module data ends
		/// with a null host.
		/// </summary>
		private void GetLocalizedKnittingElementFromFAT(Guid guid, out IModuleRegionHost host)
		{
			var repositoryItem = this.repositoryProvider.GetItem(guid);
			if (repositoryItem == null)
			{
				host = null;

				return;
			}

			// Only one level of linking is followed; the target is then checked like a direct
			// item.
			if (repositoryItem.RepositoryItemType == RepositoryItemType.Link)
			{
				if (!(repositoryItem is IRepositoryLink link))
				{
					host = null;

					return;
				}

				repositoryItem = link.TargetItem;
				if (repositoryItem == null)
				{
					host = null;

					return;
				}
			}

			if (repositoryItem.RepositoryItemType != RepositoryItemType.KnittingElement)
			{
				host = null;

				return;
			}

			var moduleData = ((IRepositoryModule)repositoryItem).ModuleData;
			if (moduleData == null)
			{
				host = null;
				return;
			}

			var localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();

			// The module localized against the source state's collection replaces moduleData
			// before it is wrapped.
			localizer.LocalizeKnittingElement(moduleData, this.sourceState.PatternProject.ModuleCollection, out moduleData, true);

			// A new host from the factory wraps the localized module; it is not added to the
			// module collection here.
			host = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
			host.Module = moduleData;
		}

		/// <summary>
		/// Scans one row for inside-form runs and returns their borders left to right: a left
		/// border at the first inside needle of each run and a right border at its last. With 10
		/// needles and outside-form needles 0 to 2 and 8 and 9, the result is a left border at 3
		/// and a right border at 7; a fully inside row gives 0 and 9.
		/// </summary>
		private List<BorderInfo> GetBordersInfosOfRow(IRowData row)
		{
			var rasterRanges = new List<BorderInfo>();

			row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var needleActionFrontBufferReadOnly);
			row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out var transparencyBufferReadOnly);

			// A needle is outside the form when its transparency is OutsideForm; every other value
			// counts as inside.
			bool IsOutsideForm(int t)
			{
				return transparencyBufferReadOnly[t] == NeedleTransparency.OutsideForm || false /* other version: needleActionFrontBufferReadOnly[t] == NeedleActionId.Black */;
			}

			// #LeftShapeBorder #RightShapeBorder
			var shapeLineKeyBufferOfProcessingRow = this.IsTargetPendingForm ? row.GetOrDefault<INeedleDataShapeLineKeyLeft>(NeedleDataKind.ShapeLineKeyLeft) : null;
			// Shape line keys are read only for pending forms and border colour keys only for
			// raster forms; in other modes the border keys stay empty.
			var shapeLineKeyBufferOfProcessingRowRight = this.IsTargetPendingForm ? row.GetOrDefault<INeedleDataShapeLineKeyRight>(NeedleDataKind.ShapeLineKeyRight) : null;

			var formBorderColorKeyBufferOfProcessingRow = this.IsTargetRasterForm ? row.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey) : null;

			// Tracks whether the current run is inside the form; it flips at each change between
			// inside and outside.
			var currentSectionInPatternIsNotOutsideForm = false;
			for (var rasterCol = 0; rasterCol < needleActionFrontBufferReadOnly.Length; rasterCol++)
			{
				// Needle 0 inside the form opens a run with a left border, even though no
				// transition exists before it.
				if (rasterCol == 0)
				{
					currentSectionInPatternIsNotOutsideForm = !IsOutsideForm(rasterCol);
					if (currentSectionInPatternIsNotOutsideForm)
					{
						// The shape is the last pending shape whose left X is at or left of the
						// needle; in design or raster mode the list is empty and this yields null.
						var currentSingleShape = this.singleShapesWithLeftLocation.LastOrDefault(a => a.xPos <= rasterCol).singleShape;

						var formBorderColorKey = formBorderColorKeyBufferOfProcessingRow != null ? formBorderColorKeyBufferOfProcessingRow[rasterCol] : Key16.Empty;
						rasterRanges.Add(new BorderInfo(rasterCol, true)
							{
								ShapeLineKey = shapeLineKeyBufferOfProcessingRow != null ? shapeLineKeyBufferOfProcessingRow[rasterCol] : Key16.Empty,
								SingleShape = currentSingleShape,
								FormBorderColorKey = formBorderColorKey,
							});
					}

					continue;
				}

				// A change of state starts or ends a run. Because this branch continues, a run
				// that begins on the last needle gets only its left border.
				if (IsOutsideForm(rasterCol) != IsOutsideForm(rasterCol - 1))
				{
					// Change detected
					currentSectionInPatternIsNotOutsideForm = !currentSectionInPatternIsNotOutsideForm;
					if (currentSectionInPatternIsNotOutsideForm)
					{
						// Start new FadeOut-Range
						// Right from left non-form->but jacquard starts at position left at the form border.
						var shapeLineKey = Key16.Empty;
						// The left key at this needle wins; otherwise the right key of the outside
						// needle just before it is used, with the shape taken at that needle.
						ISingleShapeData currentSingleShape = null;
						if (shapeLineKeyBufferOfProcessingRow != null && shapeLineKeyBufferOfProcessingRow[rasterCol].Key != 0)
						{
							shapeLineKey = shapeLineKeyBufferOfProcessingRow[rasterCol];
							currentSingleShape = this.singleShapesWithLeftLocation.LastOrDefault(a => a.xPos <= rasterCol).singleShape;
						}
						else if (shapeLineKeyBufferOfProcessingRowRight != null && shapeLineKeyBufferOfProcessingRowRight[rasterCol - 1].Key != 0)
						{
							shapeLineKey = shapeLineKeyBufferOfProcessingRowRight[rasterCol - 1];
							currentSingleShape = this.singleShapesWithLeftLocation.LastOrDefault(a => a.xPos <= rasterCol - 1).singleShape;
						}

						// The border colour is read at the first inside needle.
						var formBorderColorKey = formBorderColorKeyBufferOfProcessingRow != null ? formBorderColorKeyBufferOfProcessingRow[rasterCol] : Key16.Empty;
						rasterRanges.Add(new BorderInfo(rasterCol, true)
							{
								ShapeLineKey = shapeLineKey,
								SingleShape = currentSingleShape,
								FormBorderColorKey = formBorderColorKey,
							});
					}
					else
					{
						// End of FadeOut jacquard range.
						// Participate in coloration of range on right and left...

						var shapeLineKey = Key16.Empty;
						// The closing border is placed on rasterCol - 1, the last inside needle,
						// while the shape-line key is looked up at this needle first, then the
						// right key of the needle before it.
						ISingleShapeData currentSingleShape = null;
						if (shapeLineKeyBufferOfProcessingRow != null && shapeLineKeyBufferOfProcessingRow[rasterCol].Key != 0)
						{
							shapeLineKey = shapeLineKeyBufferOfProcessingRow[rasterCol];

							currentSingleShape = this.singleShapesWithLeftLocation.LastOrDefault(a => a.xPos <= rasterCol).singleShape;
						}
						else if (shapeLineKeyBufferOfProcessingRowRight != null && shapeLineKeyBufferOfProcessingRowRight[rasterCol - 1].Key != 0)
						{
							shapeLineKey = shapeLineKeyBufferOfProcessingRowRight[rasterCol - 1];
							currentSingleShape = this.singleShapesWithLeftLocation.LastOrDefault(a => a.xPos <= rasterCol).singleShape;
						}

						// For the closing border the colour is read at the last inside needle.
						var formBorderColorKey = formBorderColorKeyBufferOfProcessingRow != null ? formBorderColorKeyBufferOfProcessingRow[rasterCol - 1] : Key16.Empty;
						rasterRanges.Add(new BorderInfo(rasterCol - 1, false)
							{
								ShapeLineKey = shapeLineKey,
								SingleShape = currentSingleShape,
								FormBorderColorKey = formBorderColorKey,
							});
					}

					continue;
				}

				// A run still open at the last needle is closed there with a right border that
				// uses the right shape-line key of that needle.
				if (rasterCol == needleActionFrontBufferReadOnly.Length - 1)
				{
					currentSectionInPatternIsNotOutsideForm = !IsOutsideForm(rasterCol);
					if (currentSectionInPatternIsNotOutsideForm)
					{
						var singleShape = this.singleShapesWithLeftLocation.LastOrDefault(a => a.xPos <= rasterCol).singleShape;

						var formBorderColorKey = formBorderColorKeyBufferOfProcessingRow != null ? formBorderColorKeyBufferOfProcessingRow[rasterCol] : Key16.Empty;
						rasterRanges.Add(new BorderInfo(rasterCol, false)
							{
								ShapeLineKey = shapeLineKeyBufferOfProcessingRowRight != null ? shapeLineKeyBufferOfProcessingRowRight[rasterCol] : Key16.Empty,
								SingleShape = singleShape,
								FormBorderColorKey = formBorderColorKey,
							});
					}
				}
			}

			return rasterRanges;
		}

		/// <summary>
		/// Splits a row into maximal runs of needles whose unflagged jacquard key equals
		/// jacquardKey and whose KeKey is a fade-out module. Each run then takes the tile found
		/// from its first needle's KE offsets. Needles 2 to 4 and 7 matching give ranges from 2
		/// with length 3 and from 7 with length 1.
		/// </summary>
		private List<FadeOutJacquardRangeInfo> GetFadeOutJacquardRangeInfosOfRow(IRowData row, Key16 jacquardKey, KnittingTechnology? technology = null)
		{
			var fadeOutRanges = new List<FadeOutJacquardRangeInfo>();

			row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).TryGetInternalBuffer(out var jacquardKeReadOnlyBuffer);
			row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var keKeyReadOnlyBuffer);
			row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out var keOffsetXReadOnlyBuffer);
			row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out var keOffsetYReadOnlyBuffer);

			// Flags on the jacquard key are ignored; the KeKey is compared unflagged against the
			// module keys.
			bool IsFadeOutJacquard(int rasterCol)
			{
				return jacquardKeReadOnlyBuffer[rasterCol].UnFlaggedKey.Key == jacquardKey.Key && this.fadeOutJacquardModuleKeys.Contains(keKeyReadOnlyBuffer[rasterCol].UnFlaggedKey);
			}

			// The inner loop leaves rasterCol on the first non-matching needle and the outer
			// increment steps past it, which is safe because that needle did not match.
			for (var rasterCol = 0; rasterCol < jacquardKeReadOnlyBuffer.Length; rasterCol++)
			{
				if (IsFadeOutJacquard(rasterCol))
				{
					// Begin of FadeOut-Range
					var fadeOutJacquardRangeInfo = new FadeOutJacquardRangeInfo
						{
							FromPos = rasterCol,
							FadeOutKey = keKeyReadOnlyBuffer[rasterCol],
							JacquardKey = jacquardKeReadOnlyBuffer[rasterCol].UnFlaggedKey,
						};

					var length = 1;

					// Advance to find end of FadeOut-Range
					rasterCol++;
					for (; rasterCol < jacquardKeReadOnlyBuffer.Length && IsFadeOutJacquard(rasterCol); rasterCol++)
					{
						length++;
					}

					fadeOutJacquardRangeInfo.Length = length;
					fadeOutRanges.Add(fadeOutJacquardRangeInfo);
				}
			}

			// Ranges without a host or tile keep RowData and RegionizedModuleFadeOutJacquard null;
			// UpdateFadeOutJaquardInRow skips them and ReplaceFadeOutKeKeyWithJacquardKeKey
			// returns for them.
			foreach (var fadeOutJacquardRangeInfo in fadeOutRanges)
			{
				var keOffsetX = keOffsetXReadOnlyBuffer[fadeOutJacquardRangeInfo.FromPos];
				var keOffsetY = keOffsetYReadOnlyBuffer[fadeOutJacquardRangeInfo.FromPos];

				// Only the first needle's offsets are read; the whole run is assumed to share one
				// tile.
				var stateHull = this.singlePatternState?.PatternProject.ModuleCollection.GetModuleRegionHost(fadeOutJacquardRangeInfo.FadeOutKey.UnFlaggedKey);
				if (stateHull != null)
				{
					// The region kind comes from the range's stored KeKey.
					var fadeOutKey = fadeOutJacquardRangeInfo.FadeOutKey.ModuleRegionKind;
					if (technology != null)
					{
						// other version: fadeOutKey = technology == KnittingTechnology.Neck ? ModuleRegionKind.Base : ModuleRegionKind.Ball;
					}

					var regionizedModule = stateHull.GetRegionizedModule(fadeOutKey);

					// KeOffsetY is zero based and VisualRowNumber one based, so offset 2 finds the
					// row with visual number 3; if no row has it, row index 0 is used.
					var numberOfRows = regionizedModule.StateData.Rows.FirstOrDefault(a => a.VisualRowNumber == keOffsetY + 1)?.RowIndex ?? 0;
					var offsetX = keOffsetX;
					// The tile is found at the stored column and row of the element.
					var tile = KnittingElementDataExtensions.GetTileOfKe(regionizedModule, offsetX, numberOfRows);
					if (tile != null)
					{
						fadeOutJacquardRangeInfo.RowData = row;
						fadeOutJacquardRangeInfo.RegionizedModuleFadeOutJacquard = regionizedModule;
						fadeOutJacquardRangeInfo.ColorCount = GetColorCountOfKeTile(tile);
						fadeOutJacquardRangeInfo.Side = tile.AttribValues.Side;
						fadeOutJacquardRangeInfo.PictureSide = tile.AttribValues.JacquardPictureSide;
					}
				}
			}

			return fadeOutRanges;
		}

		private KeTile GetMatchingFadeOutJacquardTile(IModuleRegionHost host, KnittingTechnology technologyFadeOut, ITableItemRefJacquard jacTableItem, bool isLeft)
		{
			// The region is taken with the enum default kind, then matching continues in the
			// overload below.
			var regionizedModule = host.GetRegionizedModule(default(ModuleRegionKind) /* other version: technologyFadeOut == KnittingTechnology.Neck ? ModuleRegionKind.Base : ModuleRegionKind.Ball */);

			return this.GetMatchingFadeOutJacquardTile(regionizedModule, jacTableItem, isLeft);
		}

		/// <summary>
		/// Returns the fade-out tile that matches the jacquard's colour count without the relief
		/// colour, its picture side and the border side. A tile marked for both sides fits either
		/// side. If several tiles match, the last one in tile order wins because the loop does not
		/// stop; null means no tile fits.
		/// </summary>
		private KeTile GetMatchingFadeOutJacquardTile(IRegionizedModuleData regionizedModule, ITableItemRefJacquard jacTableItem, bool isLeft)
		{
			KeTile tileError = null;

			// Tiles of a module are read once over all its rows and then served from the cache.
			if (!this.dictionaryKeTilesOfKnittingelement.ContainsKey(regionizedModule))
			{
				var keTiles = regionizedModule.GetTilesOfKe(0, regionizedModule.StateData.NrOfRows);
				this.dictionaryKeTilesOfKnittingelement[regionizedModule] = keTiles;
			}

			// The relief colour is dropped by its sort index: a sequence of 3 colours with one
			// relief colour needs a tile with 2 colours.
			var fadeoutKeTileColors = jacTableItem.ColorSequence1Items.Where(a => a.SortIndexSequence1 != jacTableItem.IndexOfReliefColor).Select(a => a.ColorKey).ToArray();
			var fadeOutJacquardColors = fadeoutKeTileColors.Length;
			var targetPictureSide = jacTableItem.PictureSide;

			// An knitting module may contain several tiles...Find tile with the same fadeoutColors as the fadeOutJacquard
			foreach (var currentKeTile in this.dictionaryKeTilesOfKnittingelement[regionizedModule])
			{
				var fadeoutJacquardColorsInFadeOutKeTile = GetColorCountOfKeTile(currentKeTile);

				var isMatchingTile = false;
				if (fadeOutJacquardColors == fadeoutJacquardColorsInFadeOutKeTile)
				{
					// Yes, fadeOut-tile has the same colors as the given fadeOutJacquard
					if (targetPictureSide == currentKeTile.AttribValues.JacquardPictureSide)
					{
						if (isLeft && ((currentKeTile.AttribValues.Side == AttribSide.LeftSide || currentKeTile.AttribValues.Side == AttribSide.BothSides)))
						{
							isMatchingTile = true;
						}
						else if (!isLeft)
						{
							if (currentKeTile.AttribValues.Side == AttribSide.RightSide || currentKeTile.AttribValues.Side == AttribSide.BothSides)
							{
								isMatchingTile = true;
							}
						}
					}
				}

				// Later matches overwrite earlier ones, so tile order decides between several
				// fitting tiles.
				if (isMatchingTile)
				{
					tileError = currentKeTile;
				}
			}

			return tileError;
		}

		/// <summary>
		/// Counts distinct non-zero front colour keys over the tile's rows, leaving out mirror and
		/// text rows; a null tile counts as 0 colours.
		/// </summary>
		private static int GetColorCountOfKeTile(KeTile keTile)
		{
			if (keTile == null)
			{
				return 0;
			}

			// Remove these lines with non-primary colors.
			return keTile.RowList.Where(a => a.SymbolId != SymbolId.MirrorLeft && a.SymbolId != SymbolId.MirrorRight && a.SymbolId != SymbolId.NoLineWithText).Select(a => a.RowIndex).Select(a => keTile.StateData.GetRowByIndex(a)).ToArray()
				.SelectMany(a => keTile.StateData.GetRowByIndex(a.RowIndex).GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Occurrences).ToHashSet().Count(a => a.Key != 0);
		}

		/// <summary>
		/// Picks rows with jacquard data (or, under selection, jacquard data inside the selected
		/// span) and merges consecutive row indices into inclusive ranges. Empty input, a missing
		/// state or no valid rows give an empty list. Valid rows 4, 5, 6, 9 and 10 give the ranges
		/// 4 to 6 and 9 to 10.
		/// </summary>
		private IReadOnlyList<JacquardRowRangeInfo> ComputeJacquardRowRanges(IReadOnlyList<IRowData> rowsOfDesignState, bool isUseSelection)
		{
			var jacquardRowRanges = new List<JacquardRowRangeInfo>();

			if (!rowsOfDesignState.Any())
			{
				return jacquardRowRanges;
			}

			// The first row's State stands for the whole list when the column selection is read.
			var stateOfDesign = rowsOfDesignState.FirstOrDefault()?.State;
			if (stateOfDesign == null || this.sourceState == null)
			{
				return jacquardRowRanges;
			}

			// Each target row is checked together with the source row of the same index, so
			// jacquard present in either row makes it valid.
			var validRows = new List<IRowData>();
			foreach (var rowOfTargetState in rowsOfDesignState)
			{
				var sourceRow = this.sourceState.GetRowByIndex(rowOfTargetState.RowIndex);

				var selectionRow = rowOfTargetState.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
				// A selected row, or any row when selection is off, is valid if either row has any
				// non-zero jacquard key.
				if (rowOfTargetState.IsRowSelected || !isUseSelection)
				{
					if (!rowOfTargetState.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Occurrences.Any(e => e.Key > 0))
					{
						if (!sourceRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Occurrences.Any(e => e.Key > 0))
						{
							continue;
						}
					}

					validRows.Add(rowOfTargetState);
				}
				else
				{
					// min and max start at the extremes, so without any selected column or needle
					// Skip passes over the whole row and it is dropped.
					var min = int.MaxValue;
					var max = int.MinValue;

					// Selected rows AND at least one selected column or one selected needleposition
					if (stateOfDesign.Columns.Any(a => a.IsColumnSelected))
					{
						// ColumnNumber is one based, so subtracting 1 gives the needle index of
						// the first and last selected column.
						min = Math.Min(min, stateOfDesign.Columns.First(a => a.IsColumnSelected).ColumnNumber - 1);
						max = Math.Max(max, stateOfDesign.Columns.Last(a => a.IsColumnSelected).ColumnNumber - 1);
					}

					if (selectionRow.Occurrences.Any(e => (e & SelectionKind.Selection) == SelectionKind.Selection))
					{
						// If single positions are selected,
						// their minimum and maximum from their first and last index
						// in the array to the column indices of the pattern
						// are included in the amount to be processed.
						min = Math.Min(min, selectionRow.IndexOf(selectionRow.First(a => (a & SelectionKind.Selection) == SelectionKind.Selection)));
						// IndexOf and LastIndexOf on the first and last matching values give their
						// own positions, since any earlier or later equal value would match the
						// predicate too.
						max = Math.Max(max, selectionRow.LastIndexOf(selectionRow.Last(a => (a & SelectionKind.Selection) == SelectionKind.Selection)));
					}

					// Take(max - min + 1) includes the needle at max itself. With min 2 and max 5,
					// needles 2, 3, 4 and 5 are checked.
					var length = max - min + 1;
					// Only the span from min to max inclusive is searched, in the target row first
					// and then in the source row.
					if (rowOfTargetState.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Skip(min).Take(length).Any(a => a.UnFlaggedKey.Key > Key16.Empty.Key))
					{
						validRows.Add(rowOfTargetState);
					}
					else if (sourceRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Skip(min).Take(length).Any(a => a.UnFlaggedKey.Key > Key16.Empty.Key))
					{
						validRows.Add(rowOfTargetState);
					}
				}
			}

			if (!validRows.Any())
			{
				return jacquardRowRanges;
			}

			// A single valid row forms one range that starts and ends on itself.
			if (validRows.Count == 1)
			{
				// Only on row to handle
				var info = new JacquardRowRangeInfo
				{
					FromRowIndex = validRows.First().RowIndex,
					ToRowIndex = validRows.First().RowIndex,
				};

				jacquardRowRanges.Add(info);
			}
			else
			{
				// Only use validRows to determine FadeOut Ranges...
				var startOfRange = validRows.First().RowIndex;
				// A gap in RowIndex between neighbours in the list closes the current range and
				// opens a new one; the final range is added after the loop.
				for (var i = 1; i < validRows.Count; i++)
				{
					if (validRows[i].RowIndex != validRows[i - 1].RowIndex + 1)
					{
						// End of range detected
						var info0 = new JacquardRowRangeInfo
						{
							FromRowIndex = startOfRange,
							ToRowIndex = validRows[i - 1].RowIndex,
						};
						jacquardRowRanges.Add(info0);

						// New start detected.
						startOfRange = validRows[i].RowIndex;
					}
				}

				// Add last Range
				var info1 = new JacquardRowRangeInfo
				{
					FromRowIndex = startOfRange,
					ToRowIndex = validRows.Last().RowIndex,
				};

				jacquardRowRanges.Add(info1);
			}

			return jacquardRowRanges;
		}

		/// <summary>
		/// Phase data for one jacquard during one ProcessInternal run; it decides which tile row
		/// each processed row of that jacquard uses.
		/// </summary>
		private class JacInfo
		{
			public Key16 JacquardKey;

			/// <summary>
			/// KeOffsetY at the border needle of the first processed row of this jacquard; without
			/// selection, the phase counts from here.
			/// </summary>
			public ushort KeOffsetYOfFirstProcessingJacquardRowInPattern;

			public IRowData AbsolutFirstJacquardRow;

			/// <summary>
			/// KeOffsetY of the first needle with the key in the absolute first row; with
			/// selection, the phase counts from this and the row distance.
			/// </summary>
			public ushort KeOffsetYOfAbsolutFirstJacquardRow;

			/// <summary>
			/// Each processed row appears once; Count minus 1 is the row's offset in the
			/// non-selection phase.
			/// </summary>
			public readonly List<IRowData> ProcessedRows = new List<IRowData>();
		}

		/// <summary>
		/// A run of row indices; both ends are inclusive.
		/// </summary>
		private class JacquardRowRangeInfo
		{
			public int FromRowIndex { get; set; }

			public int ToRowIndex { get; set; }
		}

		/// <summary>
		/// One run of fade-out needles of a jacquard in a row, plus what
		/// GetFadeOutJacquardRangeInfosOfRow resolved from its first needle.
		/// </summary>
		private class FadeOutJacquardRangeInfo
		{
			public int FromPos { get; set; }

			/// <summary>
			/// Inclusive end: FromPos 5 and Length 3 give ToPos 7.
			/// </summary>
			public int ToPos => this.FromPos + this.Length - 1;

			public int Length { get; set; }

			public AttribSide? Side { get; set; }

			public KeKey16 FadeOutKey { get; set; }

			public Key16 JacquardKey { get; set; }

			public JacquardPictureSide? PictureSide { get; set; }

			public int ColorCount { get; set; }

			public IRegionizedModuleData RegionizedModuleFadeOutJacquard { get; set; }

			public IRowData RowData { get; set; }
		}

		/// <summary>
		/// One form border of a row with the keys that select its fade-out settings.
		/// </summary>
		private class BorderInfo
		{
			/// <summary>
			/// Needle index of the first inside-form needle for a left border, of the last one for
			/// a right border.
			/// </summary>
			public readonly int Pos;

			public readonly bool IsLeft;

			public Key16 ShapeLineKey;

			public ISingleShapeData SingleShape;

			public Key16 FormBorderColorKey;

			public BorderInfo(int pos, bool isLeft)
			{
				this.Pos = pos;
				this.IsLeft = isLeft;
			}
		}

		/// <summary>
		/// Undefined is the value before any Process call; the Replace, Set and Update methods
		/// leave whatever mode the last Process call set.
		/// </summary>
		private enum ProcessMode
		{
			Undefined = 0,
			PendingForm = 1,
			DesignState = 2,
			RasterForm = 3,
		}
	}
}
