/*
 * Adds weft yarn fixation to a knitting pattern by copying cells from two fixed modules, a
 * fixation module and a shortening module, into the pattern's rows. Start scans rows for
 * deliver-float rows and for lock rows whose next row is a support-repeat transfer row with equal
 * rear racking. For each weft entry in such a row, FindFixPositions fills the fix fields, and
 * Start turns them into a needle span. GetTileFromKe picks a module tile, and
 * GetInsertRanges/ComputeInsertInfoForRange turn the span into InsertInfo copy instructions.
 * CalculateRowsToInsert and CreateInsertInformation map module rows onto pattern rows, inserting
 * rows when needed, and SetKeDataToPattern writes the cells through keInsert. If the next row with
 * the same yarn colour runs the other way and covers the fix position, a shortening tile is
 * inserted the same way.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic;

/// <summary>
/// Keeps per-run working state in fields, so one instance must not run Start concurrently; the tile
/// cache is the only field that lives across calls.
/// </summary>
public class ProcessUnitWeftYarnFixation : ProcessUnitTechnicBase, IProcessUnitWeftYarnFixation
{
	/// <summary>
	/// Tile lists keyed by module Id, filled on first request in GetTileFromKe and never removed,
	/// so a module's tiles are read only once per instance.
	/// </summary>
	private readonly Dictionary<Guid, List<KeTile>> tilesOfKeCache = new Dictionary<Guid, List<KeTile>>();

	/// <summary>
	/// Fetched and bound to the current State at the start of every Start(from, to) call.
	/// </summary>
	private IProcessUnitSharedMethods sharedMethods;

	/// <summary>
	/// Fixation module, checked with keCheck before each weft entry's fixation insert.
	/// </summary>
	private IRegionizedModuleData fixationKe;

	/// <summary>
	/// Shortening module, used only for the opposite-direction next weft row.
	/// </summary>
	private IRegionizedModuleData shorteningKe;

	/// <summary>
	/// Set by FindFixPositions: true when the fix position's own needle pair floats (or is empty
	/// for inlay), so the fixation span must include fixPos.
	/// </summary>
	private bool doInsertFixPosInActWeftRow;

	/// <summary>
	/// Smallest position FindFixPositions passed that had work on both free beds before reaching
	/// the fix position; -1 when none.
	/// </summary>
	private int minDeleteFixPosInActWeftRow;

	/// <summary>
	/// Largest such position; forms the delete range with minDeleteFixPosInActWeftRow, -1 when
	/// none.
	/// </summary>
	private int maxDeleteFixPosInActWeftRow;

	/// <summary>
	/// First needle, walking from the yarn range's far end, where exactly one bed is allocated; -1
	/// when none was found.
	/// </summary>
	private int fixPos;

	/// <summary>
	/// Appended to by GetInsertRanges through ref and cleared once per qualifying row in Start.
	/// </summary>
	private List<InsertInfo> insertRangesOfFixKe = new List<InsertInfo>();

	/// <summary>
	/// Filled the same way for the shortening tile; every span of the split shortening range adds
	/// to this one list.
	/// </summary>
	private List<InsertInfo> insertRangesOfShorteningKe = new List<InsertInfo>();

	/// <summary>
	/// Configured in Start for technic mode; SetKeDataToPattern switches its IsRelativeRacking per
	/// target row.
	/// </summary>
	private IKEInsert keInsert;

	/// <summary>
	/// Only used in CalculateRowsToInsert, which replaces its InsertInfo list before each
	/// MatchRange call.
	/// </summary>
	private IKEMatching matcher;

	public override string UnitAbbreviation => EvidenceMessageKind.WYF.ToString();

	/// <summary>
	/// Runs over the whole pattern only when the lock-yarn-area fixation weft option is enabled;
	/// otherwise nothing changes.
	/// </summary>
	public override void Start()
	{
		if (Configuration.IsLockYarnAreaFixationWeft)
		{
			Start(0, base.State.NrOfRows - 1);
		}
	}

	/// <summary>
	/// Processes rows fromRowIndex..toRowIndex inclusive and stops early once a module fails its
	/// check.
	/// </summary>
	public void Start(int fromRowIndex, int toRowIndex)
	{
		Trace.WriteLine("ProcessUnitWeftYarnFixation started...");
		// Dependencies are fetched again on every call, so the bound State always matches this
		// unit's current State.
		sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
		sharedMethods.State = base.State;
		keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
		keInsert.IsTechnicMode = true;
		// Relative racking is the default here; SetKeDataToPattern later sets it from each target
		// row's knit flag.
		keInsert.IsRelativeRacking = true;
		matcher = DependencyInjectionFactory.GetInstance<IKEMatching>();
		IKECheck keCheck = DependencyInjectionFactory.GetInstance<IKECheck>();
		// Both modules are loaded by fixed Ids.
		fixationKe = sharedMethods.LoadAndLocalizeKe(Guid.Parse("AD59D884-F8D5-4862-A354-D19ED943E00C"));
		shorteningKe = sharedMethods.LoadAndLocalizeKe(Guid.Parse("E882BFCD-4827-4795-B8AE-E5F514EE3B29"));
		// Cleared by a failed module check; the row loop condition then ends all further
		// processing.
		bool isKeValid = true;
		// Row 0 is never processed; for example Start(0, 9) scans rows 1 through 9.
		fromRowIndex = Math.Max(1, fromRowIndex);
		for (int i = fromRowIndex; i <= toRowIndex && isKeValid; i++)
		{
			IRowData actRow = base.State.GetRowByIndex(i);
			bool isDeliverFloatRow = actRow.IsDeliverFloatRow;
			// A deliver-float row is never treated as a lock row, even if it also carries a lock
			// instruction.
			bool isLockRow = !isDeliverFloatRow && actRow.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction == LockInstructionKind.Lock;
			if (!isDeliverFloatRow && !isLockRow)
			{
				continue;
			}
			IRowData fixRow;
			if (!isLockRow)
			{
				fixRow = actRow;
			}
			else
			{
				// A lock row needs a following row; break rather than continue is enough because i
				// only grows, so no later row can have one either.
				if (i >= base.State.NrOfRows - 1)
				{
					break;
				}
				fixRow = base.State.GetNextRow(actRow);
				// The lock row qualifies only when the next row is both a support-repeat row and a
				// transfer row; needle data is then read from that next row.
				if (fixRow.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction != LockInstructionKind.SupportRepeat || !fixRow.IsTransferRow)
				{
					continue;
				}
			}
			// Rows whose fix row has automatic presser foot W are skipped.
			if (((IControlDataBase)fixRow.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW)).IsAuto)
			{
				continue;
			}
			IControlDataRackingRearValue cdActRacking = actRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
			// For lock rows both rows must have the same rear racking, because FindFixPositions
			// reads allocations from actRow and actions from fixRow with one racking offset.
			if (isLockRow)
			{
				IControlDataRackingRearValue cdFixRacking = fixRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
				int? actRacking = cdActRacking.Value;
				int? fixRacking = cdFixRacking.Value;
				if (actRacking != fixRacking)
				{
					continue;
				}
			}
			// The range lists are reset per row, not per weft entry, so entries in one row add to
			// the same lists.
			insertRangesOfFixKe.Clear();
			insertRangesOfShorteningKe.Clear();
			CarriageDirection? carriageDirectionInstruction = actRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
			// Direction decides which end of the yarn range FindFixPositions starts from and which
			// tile side is requested.
			bool isLeftToRight = sharedMethods.IsDirectionLeftToRight(carriageDirectionInstruction);
			foreach (IControlDataYc yc in actRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs))
			{
				if (!yc.IsWeft)
				{
					continue;
				}
				// Swing entries ask for a tile with the Swing attribute; others ask for tiles
				// without an FDF attribute.
				FdfAttribute? fdfAttrib = ((!yc.IsSwing) ? ((FdfAttribute?)null) : new FdfAttribute?(FdfAttribute.Swing));
				keCheck.Module = fixationKe;
				// A failed check or negative ValidOfVersion reports the module name, leaves this
				// row's weft loop, and ends the scan.
				if (!keCheck.Check(doShowMessageBox: true) || fixationKe.MetaData.ValidOfVersion < 0)
				{
					isKeValid = false;
					AddMessage(new WYF_KeCheckFailedMessage(fixationKe?.MetaData.Name, null));
					break;
				}
				// With doGetDefault false, a null tile skips this weft entry instead of falling
				// back to any tile.
				KeTile fixTile = GetTileFromKe(fixationKe, isLockRow, fdfAttrib, isLeftToRight ? AttribSide.LeftToRight : AttribSide.RightToLeft, doGetDefault: false);
				if (fixTile != null && FindFixPositions(actRow, fixRow, yc, cdActRacking, isLockRow, isLeftToRight))
				{
					// A fixation insert is needed when the fix position floats or when knitting
					// needles were found before it.
					if (doInsertFixPosInActWeftRow || minDeleteFixPosInActWeftRow != -1)
					{
						// Example: doInsert true, fixPos 20, delete range 22..25 gives start 20
						// and end 25; doInsert false uses only 22..25; with no delete range the
						// span is just fixPos.
						int start = (doInsertFixPosInActWeftRow ? ((minDeleteFixPosInActWeftRow == -1) ? fixPos : Math.Min(fixPos, minDeleteFixPosInActWeftRow)) : minDeleteFixPosInActWeftRow);
						int end = (doInsertFixPosInActWeftRow ? ((maxDeleteFixPosInActWeftRow == -1) ? fixPos : Math.Max(fixPos, maxDeleteFixPosInActWeftRow)) : maxDeleteFixPosInActWeftRow);
						PhxSpan<int> destSpan = new PhxSpan<int>
						{
							Start = start,
							Count = end - start + 1
						};
						// isLeft is the reverse of the carriage direction, so a left-to-right row
						// fills from the span's right-hand end.
						GetInsertRanges(fixTile, destSpan, !isLeftToRight, ref insertRangesOfFixKe);
						InfoForRowInsert infoForInsert = CalculateRowsToInsert(fixationKe, fixTile, insertRangesOfFixKe, actRow, destSpan, isShortening: false);
						SetKeDataToPattern(infoForInsert);
					}
					// FindFixPositions returns true only with fixPos set, so this shortening
					// search follows every successful fix search.
					if (fixPos != -1)
					{
						IRowData nextWeftRow = null;
						IControlDataYc nextYc = null;
						// Looks for the next row within toRowIndex that uses a yarn with the same
						// colour key; rows after toRowIndex are never considered.
						for (int nextRowIndex = i + 1; nextRowIndex <= toRowIndex; nextRowIndex++)
						{
							nextWeftRow = base.State.GetRowByIndex(nextRowIndex);
							nextYc = nextWeftRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).FirstOrDefault((IControlDataYc a) => a.YcColorKey.Key == yc.YcColorKey.Key);
							if (nextYc != null)
							{
								break;
							}
						}
						// continue moves on to the next weft entry of the current row.
						if (nextYc == null || nextWeftRow == null || !nextYc.IsWeft)
						{
							continue;
						}
						bool isNextDeliverFloatRow = nextWeftRow.IsDeliverFloatRow;
						bool isNextLockRow = !isNextDeliverFloatRow && nextWeftRow.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction == LockInstructionKind.Lock;
						// The next weft row must itself be a deliver-float or lock row.
						if (!isNextDeliverFloatRow && !isNextLockRow)
						{
							continue;
						}
						bool isNextLeftToRight = sharedMethods.IsDirectionLeftToRight(nextWeftRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction);
						// Shortening only applies when the next weft row runs the opposite way.
						if (isNextLeftToRight == isLeftToRight)
						{
							continue;
						}
						bool isInRange = false;
						bool isAtEdge = false;
						// Left-to-right next row: in range when it starts at or left of this
						// entry's left needle; at edge when its left needle is 0 or the needle
						// left of it is not in work. Example: next left 5, current left 8 is in
						// range.
						if (isNextLeftToRight)
						{
							if (nextYc.ColorPosLeftNeedle <= yc.ColorPosLeftNeedle)
							{
								isInRange = true;
								nextWeftRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var actionsFront);
								if (nextYc.ColorPosLeftNeedle == 0 || actionsFront[nextYc.ColorPosLeftNeedle - 1] == NeedleActionId.NotInWork)
								{
									isAtEdge = true;
								}
							}
						}
						else if (nextYc.ColorPosRightNeedle >= yc.ColorPosRightNeedle)
						{
							// Mirror case: in range when the next row reaches at or past this
							// entry's right needle; at edge when it ends on the last needle or the
							// needle right of it is not in work.
							isInRange = true;
							nextWeftRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var actionsFrontRight);
							if (nextYc.ColorPosRightNeedle == base.State.NrOfNeedles - 1 || actionsFrontRight[nextYc.ColorPosRightNeedle + 1] == NeedleActionId.NotInWork)
							{
								isAtEdge = true;
							}
						}
						if (!isInRange)
						{
							continue;
						}
						// A next lock row needs the same support-repeat transfer follower and
						// equal racking as checked for actRow.
						if (isNextLockRow)
						{
							if (nextWeftRow.RowIndex >= base.State.NrOfRows - 1)
							{
								continue;
							}
							IRowData followingRow = base.State.GetNextRow(nextWeftRow);
							if (followingRow.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction != LockInstructionKind.SupportRepeat || !followingRow.IsTransferRow)
							{
								continue;
							}
							IControlDataRackingRearValue cdNextRacking = nextWeftRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
							IControlDataRackingRearValue cdFollowingRacking = followingRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
							int? nextRacking = cdNextRacking.Value;
							int? followingRacking = cdFollowingRacking.Value;
							if (nextRacking != followingRacking)
							{
								continue;
							}
						}
						keCheck.Module = shorteningKe;
						if (!keCheck.Check(doShowMessageBox: true) || shorteningKe.MetaData.ValidOfVersion < 0)
						{
							isKeValid = false;
							AddMessage(new WYF_KeCheckFailedMessage(shorteningKe?.MetaData.Name, null));
							break;
						}
						// The side is the opposite of the next row's direction, e.g. RightToLeft
						// when the next row runs left to right.
						KeTile shorteningTile = GetTileFromKe(shorteningKe, isNextLockRow, null, isNextLeftToRight ? AttribSide.RightToLeft : AttribSide.LeftToRight, doGetDefault: false);
						if (shorteningTile == null)
						{
							continue;
						}
						// The span runs from the next row's start needle to fixPos; e.g. next row
						// left-to-right starting at 5 with fixPos 12 gives needles 5..12.
						int startNeedle = (isNextLeftToRight ? nextYc.ColorPosLeftNeedle : fixPos);
						int endNeedle = (isNextLeftToRight ? fixPos : nextYc.ColorPosRightNeedle);
						List<PhxSpan<int>> spans = new List<PhxSpan<int>>();
						// At an edge, a range wider than 2 needles is split into one-needle spans,
						// so each needle gets its own insert; 5..12 gives 8 spans of 1.
						if (isAtEdge && endNeedle - startNeedle + 1 > 2)
						{
							for (int needle = startNeedle; needle <= endNeedle; needle++)
							{
								spans.Add(new PhxSpan<int>
								{
									Start = needle,
									Count = 1
								});
							}
						}
						else
						{
							spans.Add(new PhxSpan<int>
							{
								Start = startNeedle,
								Count = endNeedle - startNeedle + 1
							});
						}
						// All spans append to one list; isLeft follows the next row's direction
						// here, unlike the fixation call.
						foreach (PhxSpan<int> span in spans)
						{
							GetInsertRanges(shorteningTile, span, isNextLeftToRight, ref insertRangesOfShorteningKe);
						}
						// Row mapping always uses the whole range, however the insert ranges were
						// split.
						PhxSpan<int> shorteningSpan = new PhxSpan<int>
						{
							Start = startNeedle,
							Count = endNeedle - startNeedle + 1
						};
						InfoForRowInsert shorteningInfo = CalculateRowsToInsert(shorteningKe, shorteningTile, insertRangesOfShorteningKe, nextWeftRow, shorteningSpan, isShortening: true);
						SetKeDataToPattern(shorteningInfo);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns true and sets fixPos when walking from the carriage's end needle toward its start
	/// finds a needle with exactly one bed allocated in actRow. Returns false if fixRow has no
	/// delivers (inlay) or no Kfs actions (otherwise) in the yarn range, or if both beds are
	/// allocated at a walked needle first.
	/// </summary>
	private bool FindFixPositions(IRowData actRow, IRowData fixRow, IControlDataYc yc, IControlDataRackingRearValue cdActRacking, bool isWeftInlay, bool isLeftToRight)
	{
		// A missing racking counts as 0; rear arrays are indexed pos - racking to line up with
		// front needle pos.
		int racking = cdActRacking.Value.GetValueOrDefault();
		int width = yc.ColorPosRightNeedle - yc.ColorPosLeftNeedle + 1;
		// Actions come from fixRow, which for a lock row is the following support-repeat row.
		fixRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var actionsFront);
		fixRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var actionsRear);
		if (isWeftInlay)
		{
			// Inlay needs at least one deliver action on either bed within the yarn range; the
			// rear check is shifted by the racking.
			if (actionsFront.Skip(yc.ColorPosLeftNeedle).Take(width).All((NeedleActionId a) => !a.IsDeliver()) && actionsRear.Skip(yc.ColorPosLeftNeedle - racking).Take(width).All((NeedleActionId a) => !a.IsDeliver()))
			{
				return false;
			}
		}
		else if (actionsFront.Skip(yc.ColorPosLeftNeedle).Take(width).All((NeedleActionId a) => a != NeedleActionId.KfsWithLoweringSide && a != NeedleActionId.KfsWithoutLoweringSide) && actionsRear.Skip(yc.ColorPosLeftNeedle - racking).Take(width).All((NeedleActionId a) => a != NeedleActionId.KfsWithLoweringSide && a != NeedleActionId.KfsWithoutLoweringSide))
		{
			return false;
		}
		// Allocations come from the weft row itself; zero means the needle is not allocated.
		actRow.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront).TryGetInternalBuffer(out var allocationsFront);
		actRow.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear).TryGetInternalBuffer(out var allocationsRear);
		// Left-to-right starts at the right needle and walks left; e.g. range 10..20 visits 20,
		// 19, ... down to 10.
		int endPos = (isLeftToRight ? yc.ColorPosLeftNeedle : yc.ColorPosRightNeedle);
		int pos = (isLeftToRight ? yc.ColorPosRightNeedle : yc.ColorPosLeftNeedle);
		// Reset before the walk so Start never sees results left from an earlier weft entry.
		doInsertFixPosInActWeftRow = false;
		minDeleteFixPosInActWeftRow = -1;
		maxDeleteFixPosInActWeftRow = -1;
		fixPos = -1;
		while (true)
		{
			// Both beds allocated at a needle before any fix position ends the search without a
			// fix position.
			if (allocationsFront[pos] != 0 && allocationsRear[pos - racking] != 0)
			{
				return false;
			}
			NeedleActionId actionFront = actionsFront[pos];
			NeedleActionId actionRear = actionsRear[pos - racking];
			// With both beds free, knit actions (or any non-empty action for inlay) widen the
			// delete range; e.g. hits at 18 and 16 give min 16, max 18.
			if (allocationsFront[pos] == 0 && allocationsRear[pos - racking] == 0)
			{
				bool isFrontKnit = false;
				bool isRearKnit = false;
				if (!isWeftInlay)
				{
					isFrontKnit = actionFront == NeedleActionId.KSWithLoweringSide || actionFront == NeedleActionId.KSWithoutLoweringSide || actionFront == NeedleActionId.KBKKfs;
					isRearKnit = actionRear == NeedleActionId.KSWithLoweringSide || actionRear == NeedleActionId.KSWithoutLoweringSide || actionRear == NeedleActionId.KBKKfs;
				}
				if ((!isWeftInlay && (isFrontKnit || isRearKnit)) || (isWeftInlay && (!actionFront.IsEmptyOrNANot() || !actionRear.IsEmptyOrNANot())))
				{
					minDeleteFixPosInActWeftRow = ((minDeleteFixPosInActWeftRow != -1) ? Math.Min(minDeleteFixPosInActWeftRow, pos) : pos);
					maxDeleteFixPosInActWeftRow = ((maxDeleteFixPosInActWeftRow != -1) ? Math.Max(maxDeleteFixPosInActWeftRow, pos) : pos);
				}
			}
			else
			{
				// Exactly one bed is allocated: this is the fix position and the walk stops.
				fixPos = pos;
				if (!isWeftInlay)
				{
					if (actionFront.IsFloat() && actionRear.IsFloat())
					{
						doInsertFixPosInActWeftRow = true;
					}
				}
				else if (actionFront.IsEmptyOrNANot() && actionRear.IsEmptyOrNANot())
				{
					doInsertFixPosInActWeftRow = true;
				}
				break;
			}
			// Stepping is always toward endPos, so the walk ends there when no fix position is
			// found.
			if (pos == endPos)
			{
				break;
			}
			if (pos > endPos)
			{
				pos--;
			}
			else
			{
				pos++;
			}
		}
		return fixPos != -1;
	}

	/// <summary>
	/// Picks the first tile matching the inlay flag, then the FDF attribute, then the side, each
	/// step falling back to tiles with no value for that attribute when nothing matches exactly.
	/// </summary>
	private KeTile GetTileFromKe(IRegionizedModuleData actKe, bool isWeftInlay, FdfAttribute? fdfAttrib, AttribSide? side, bool doGetDefault = true)
	{
		if (actKe == null)
		{
			return null;
		}
		Guid id = actKe.Id;
		List<KeTile> tiles;
		lock (tilesOfKeCache)
		{
			// The tile list is built from all module rows once and copied into the cache.
			if (!tilesOfKeCache.ContainsKey(id))
			{
				List<KeTile> tilesOfKe = actKe.GetTilesOfKe(0, actKe.StateData.NrOfRows - 1).ToList();
				lock (tilesOfKeCache)
				{
					tilesOfKeCache.Add(id, tilesOfKe.ToList());
				}
			}
			tiles = tilesOfKeCache[id];
		}
		if (tiles == null)
		{
			return null;
		}
		if (!tiles.Any())
		{
			return null;
		}
		// When no tile declares the requested inlay support, all tiles stay candidates.
		List<KeTile> filtered = tiles.FindAll((KeTile e) => e.AttribValues != null && e.AttribValues.IsSupportWeftInlayRow == isWeftInlay);
		List<KeTile> candidates = ((!filtered.Any()) ? tiles : filtered);
		if (fdfAttrib.HasValue)
		{
			filtered = candidates.FindAll((KeTile e) => e.AttribValues != null && e.AttribValues.FdfAttrib == fdfAttrib);
			// No exact FDF match falls back to tiles without an FDF attribute; tiles with another
			// FDF value are dropped.
			candidates = (filtered.Any() ? filtered : candidates.FindAll((KeTile e) => e.AttribValues?.FdfAttrib == null));
		}
		else
		{
			candidates = candidates.FindAll((KeTile e) => e.AttribValues?.FdfAttrib == null);
		}
		if (side.HasValue)
		{
			filtered = candidates.FindAll((KeTile e) => e.AttribValues != null && e.AttribValues.Side == side);
			// Same fallback for the side: tiles with no side are accepted only when no tile has
			// the requested one.
			candidates = (filtered.Any() ? filtered : candidates.FindAll((KeTile e) => e.AttribValues?.Side == null));
		}
		else
		{
			candidates = candidates.FindAll((KeTile e) => e.AttribValues?.Side == null);
		}
		if (candidates.Any())
		{
			return candidates.First();
		}
		// The default is the last non-empty filter result, else the module's first tile; Start
		// always passes false and gets null instead.
		if (doGetDefault)
		{
			if (filtered.Any())
			{
				return filtered.First();
			}
			return tiles.First();
		}
		return null;
	}

	/// <summary>
	/// Turns a destination needle span into InsertInfo entries for a tile with one or two repeat
	/// ranges; tiles with other counts add nothing.
	/// </summary>
	private static void GetInsertRanges(KeTile actKeTile, PhxSpan<int> destSpan, bool isLeft, ref List<InsertInfo> currentInsertRanges)
	{
		IEnumerable<RepeatRowRange> repeatRowRanges = actKeTile.RepeatRowRanges;
		if (repeatRowRanges == null || !repeatRowRanges.Any())
		{
			return;
		}
		int start = destSpan.Start;
		int count = destSpan.Count;
		PhxSpan<int> restSpan = default(PhxSpan<int>);
		if (isLeft)
		{
			// A single range fills the whole span; both direction branches use left placement for
			// it.
			if (repeatRowRanges.Count() == 1)
			{
				if (destSpan.Count > 0)
				{
					ComputeInsertInfoForRange(repeatRowRanges.First(), destSpan, left: true, InsertTypeOfRange.RepeatRange, ref currentInsertRanges);
				}
			}
			else if (repeatRowRanges.Count() == 2)
			{
				RepeatRowRange firstRange = repeatRowRanges.First();
				RepeatRowRange secondRange = repeatRowRanges.ElementAt(1);
				// Two ranges need an MStitchW end range; it sits at the span's right end first,
				// then the first range fills what is left from the span start. Example: span 10
				// count 7 with a 2-needle MStitchW range puts it at 15..16 and repeats the other
				// over 10..14.
				if (count > 0 && firstRange.Symbol != SymbolId.MStitchW && secondRange.Symbol == SymbolId.MStitchW)
				{
					int insertedCount = ComputeInsertInfoForRange(secondRange, destSpan, left: true, InsertTypeOfRange.StartRange, ref currentInsertRanges);
					count -= insertedCount;
					if (count > 0)
					{
						restSpan.Start = destSpan.Start;
						restSpan.Count = count;
						ComputeInsertInfoForRange(firstRange, restSpan, left: true, InsertTypeOfRange.RepeatRange, ref currentInsertRanges);
					}
				}
			}
			return;
		}
		if (repeatRowRanges.Count() == 1)
		{
			if (destSpan.Count > 0)
			{
				ComputeInsertInfoForRange(repeatRowRanges.First(), destSpan, left: true, InsertTypeOfRange.RepeatRange, ref currentInsertRanges);
			}
		}
		else if (repeatRowRanges.Count() == 2)
		{
			RepeatRowRange firstRange = repeatRowRanges.First();
			RepeatRowRange secondRange = repeatRowRanges.ElementAt(1);
			// Mirror case: an MStitchW first range is placed at the span start, then the second
			// range fills from start + its length.
			if (count > 0 && firstRange.Symbol == SymbolId.MStitchW && secondRange.Symbol != SymbolId.MStitchW)
			{
				int insertedCount = ComputeInsertInfoForRange(firstRange, destSpan, left: false, InsertTypeOfRange.StartRange, ref currentInsertRanges);
				start += insertedCount;
				count -= insertedCount;
				if (count > 0)
				{
					restSpan.Start = start;
					restSpan.Count = count;
					ComputeInsertInfoForRange(secondRange, restSpan, left: false, InsertTypeOfRange.RepeatRange, ref currentInsertRanges);
				}
			}
		}
	}

	/// <summary>
	/// Appends InsertInfo for one module repeat range and returns how many destination needles it
	/// covers: the placed length for MStitchW, the full span for repeat symbols, 0 for other
	/// symbols.
	/// </summary>
	private static int ComputeInsertInfoForRange(RepeatRowRange rangeFromKe, PhxSpan<int> rangeInState, bool left, InsertTypeOfRange typeRange, ref List<InsertInfo> currentInsertRanges)
	{
		int remainder;
		int repeatCount;
		InsertInfo insertInfo;
		switch (rangeFromKe.Symbol)
		{
		// MStitchW is copied once and at most its own width; a narrower span takes the module
		// range's right part when left is true.
		case SymbolId.MStitchW:
			insertInfo = new InsertInfo
			{
				countInsert = 1,
				typeRange = typeRange
			};
			if (left)
			{
				if (rangeInState.Count < rangeFromKe.Span.Count)
				{
					insertInfo.length = rangeInState.Count;
					insertInfo.fromPosKe = rangeFromKe.Span.Start + rangeFromKe.Span.Count - rangeInState.Count;
				}
				else
				{
					insertInfo.length = rangeFromKe.Span.Count;
					insertInfo.fromPosKe = rangeFromKe.Span.Start;
				}
				// Without EndRange, left placement aligns the block to the span's right end; e.g.
				// span 10 count 7 with length 2 gives toPosState 15.
				insertInfo.toPosState = ((typeRange == InsertTypeOfRange.EndRange) ? rangeInState.Start : (rangeInState.Start + rangeInState.Count - insertInfo.length));
				currentInsertRanges.Add(insertInfo);
				break;
			}
			if (rangeInState.Count < rangeFromKe.Span.Count)
			{
				insertInfo.length = rangeInState.Count;
				insertInfo.fromPosKe = rangeFromKe.Span.Start;
			}
			else
			{
				insertInfo.length = rangeFromKe.Span.Count;
				insertInfo.fromPosKe = rangeFromKe.Span.Start;
			}
			insertInfo.toPosState = ((typeRange == InsertTypeOfRange.EndRange) ? (rangeInState.Start + rangeInState.Count - insertInfo.length) : rangeInState.Start);
			currentInsertRanges.Add(insertInfo);
			break;
		case SymbolId.XWStitchW:
		case SymbolId.XKWStitchW:
			// Whole repeats come first, then a partial copy of the range's start; span 7 over a
			// 3-wide range gives 2 copies at start and 1 needle at start + 6.
			repeatCount = rangeInState.Count / rangeFromKe.Span.Count;
			remainder = rangeInState.Count % rangeFromKe.Span.Count;
			if (repeatCount > 0)
			{
				insertInfo = new InsertInfo
				{
					countInsert = repeatCount,
					length = rangeFromKe.Span.Count,
					toPosState = rangeInState.Start,
					fromPosKe = rangeFromKe.Span.Start,
					typeRange = typeRange
				};
				currentInsertRanges.Add(insertInfo);
			}
			if (remainder > 0)
			{
				insertInfo = new InsertInfo
				{
					countInsert = 1,
					length = remainder,
					toPosState = rangeInState.Start + repeatCount * rangeFromKe.Span.Count,
					fromPosKe = rangeFromKe.Span.Start,
					typeRange = typeRange
				};
				currentInsertRanges.Add(insertInfo);
			}
			return rangeInState.Count;
		case SymbolId.XZStitchW:
		case SymbolId.XIStitchW:
			// The partial copy comes first and takes the range's last needles; span 7 over a
			// 3-wide range copies module needle start+2 to the span start, then 2 copies from
			// start + 1.
			repeatCount = rangeInState.Count / rangeFromKe.Span.Count;
			remainder = rangeInState.Count % rangeFromKe.Span.Count;
			if (remainder > 0)
			{
				insertInfo = new InsertInfo
				{
					countInsert = 1,
					length = remainder,
					toPosState = rangeInState.Start,
					fromPosKe = rangeFromKe.Span.Start + rangeFromKe.Span.Count - remainder,
					typeRange = typeRange
				};
				currentInsertRanges.Add(insertInfo);
			}
			if (repeatCount > 0)
			{
				insertInfo = new InsertInfo
				{
					countInsert = repeatCount,
					length = rangeFromKe.Span.Count,
					toPosState = rangeInState.Start + remainder,
					fromPosKe = rangeFromKe.Span.Start,
					typeRange = typeRange
				};
				currentInsertRanges.Add(insertInfo);
			}
			return rangeInState.Count;
		default:
			return 0;
		}
		return insertInfo.length;
	}

	/// <summary>
	/// Returns null unless the tile has a row with the program reference row symbol; such tiles are
	/// matched against the pattern row by the matcher before rows are mapped.
	/// </summary>
	private InfoForRowInsert CalculateRowsToInsert(IRegionizedModuleData currentKe, KeTile currentTile, List<InsertInfo> currentInsertRanges, IRowData currentRefRow, PhxSpan<int> spanInPattern, bool isShortening)
	{
		if (currentTile == null)
		{
			return null;
		}
		if (spanInPattern.Count == 0)
		{
			return null;
		}
		InfoForRowInsert result = null;
		if (currentTile.RowList.FirstOrDefault((KeTile.RowData entry) => entry.SymbolId == SymbolId.XUStitchProgrammReferenceRow) != null)
		{
			// The matcher receives the current ranges converted to MatchingInsertInfo; typeRange
			// is not carried over.
			matcher.InsertInfo = new List<MatchingInsertInfo>();
			List<MatchingInsertInfo> matchingInsertInfos = new List<MatchingInsertInfo>();
			foreach (InsertInfo currentInsertRange in currentInsertRanges)
			{
				MatchingInsertInfo matchingInsertInfo = new MatchingInsertInfo
				{
					countInsert = currentInsertRange.countInsert,
					fromPosKe = currentInsertRange.fromPosKe,
					length = currentInsertRange.length,
					toPosState = currentInsertRange.toPosState
				};
				matchingInsertInfos.Add(matchingInsertInfo);
			}
			matcher.InsertInfo = matchingInsertInfos;
			// The matched element's state, not the module itself, becomes the copy source in
			// CreateInsertInformation.
			IPatternElementData patternElementData = matcher.MatchRange(currentRefRow, spanInPattern, currentTile, currentKe, out var matchedPositions, doSetPriority: false, -1, int.MaxValue);
			ErrorCode errorCode;
			result = CreateInsertInformation(currentRefRow, spanInPattern, patternElementData.StateData, currentInsertRanges, isKeWithMatching: true, matchedPositions, isShortening, out errorCode);
		}
		return result;
	}

	/// <summary>
	/// Maps module rows onto pattern rows around the reference row: the reference row maps to
	/// actRowInPattern, free rows before and after it find existing pattern rows, and wrapping rows
	/// get new pattern rows inserted.
	/// </summary>
	private InfoForRowInsert CreateInsertInformation(IRowData actRowInPattern, PhxSpan<int> spanInPattern, IStateDataBase actKeState, List<InsertInfo> currentInsertRanges, bool isKeWithMatching, bool[] matchedPositions, bool isShortening, out ErrorCode errorCode)
	{
		errorCode = ErrorCode.NoError;
		int refRowIndexKe = -1;
		foreach (IRowData row in actKeState.Rows)
		{
			// The reference row is the first module row whose MatchingRowInfo metadata is
			// XReferenceRow.
			CustomMetaDataItem customMetaData = row.MetaData.GetCustomMetaData("MatchingRowInfo");
			if (customMetaData != null && (SymbolId)customMetaData.Value == SymbolId.XReferenceRow)
			{
				refRowIndexKe = row.RowIndex;
				break;
			}
		}
		if (isKeWithMatching)
		{
			if (refRowIndexKe == -1)
			{
				errorCode = ErrorCode.NotAllPositionsMatched;
				return null;
			}
			// Unmatched positions only set the error code; the result is still built.
			if (matchedPositions.Any((bool a) => !a))
			{
				errorCode = ErrorCode.NotAllPositionsMatched;
			}
		}
		InfoForRowInsert infoForRowInsert = new InfoForRowInsert
		{
			keWithMatching = isKeWithMatching,
			srcState = actKeState,
			rows = new List<RowInfo>(),
			ranges = new List<InsertInfo>(),
			isShortening = isShortening
		};
		RowInfo refRowInfo = new RowInfo
		{
			rowInPattern = actRowInPattern,
			rowIndexKe = refRowIndexKe,
			isInsertedRow = false
		};
		infoForRowInsert.rows.Add(refRowInfo);
		if (isKeWithMatching)
		{
			// With matching, one range copies the whole matched width once to the span start,
			// replacing the tile ranges.
			InsertInfo fullRange = new InsertInfo
			{
				fromPosKe = 0,
				countInsert = 1,
				length = actKeState.NrOfNeedles,
				toPosState = spanInPattern.Start,
				typeRange = InsertTypeOfRange.Undefined
			};
			infoForRowInsert.ranges.Add(fullRange);
		}
		else
		{
			infoForRowInsert.ranges.AddRange(currentInsertRanges);
		}
		bool isBlocked = false;
		int patternRowIndex = actRowInPattern.RowIndex - 1;
		// Walks module rows upward from the reference row; patternRowIndex carries over, so each
		// pattern row is used by at most one module row.
		for (int keRowIndex = refRowIndexKe - 1; keRowIndex >= 0 && !isBlocked; keRowIndex--)
		{
			RowInfo rowInfo = new RowInfo
			{
				rowIndexKe = keRowIndex
			};
			IRowData keRow = actKeState.GetRowByIndex(keRowIndex);
			CustomMetaDataItem rowMetaData = keRow.MetaData.GetCustomMetaData("MatchingRowInfo");
			// Module rows without MatchingRowInfo get no pattern row and are left out of the
			// result.
			if (rowMetaData == null)
			{
				continue;
			}
			if ((SymbolId)rowMetaData.Value == SymbolId.XFreeRowBeforeReferenceRow)
			{
				for (bool isFound = false; patternRowIndex >= 0 && !isFound && !isBlocked; patternRowIndex--)
				{
					IRowData patternRow = base.State.GetRowByIndex(patternRowIndex);
					// A pattern row of the other knit/transfer kind is passed over when searching
					// upward.
					if (keRow.IsKnitRow != patternRow.IsKnitRow)
					{
						continue;
					}
					if (keRow.IsKnitRow)
					{
						// A knit pattern row matches when any span needle has a front colour;
						// otherwise the search goes further up.
						patternRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var colorsFront);
						for (int i = spanInPattern.Start; i < spanInPattern.Start + spanInPattern.Count; i++)
						{
							if (colorsFront[i].Key != Key16.Empty.Key)
							{
								isFound = true;
								rowInfo.rowInPattern = patternRow;
								rowInfo.isInsertedRow = false;
								infoForRowInsert.rows.Add(rowInfo);
								break;
							}
						}
						continue;
					}
					sbyte keRacking = keRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.GetValueOrDefault();
					sbyte patternRacking = patternRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.GetValueOrDefault();
					// A non-knit pattern row matches by equal rear racking; with different
					// racking, work on either bed in the span blocks further searching.
					if (keRacking == patternRacking)
					{
						isFound = true;
						rowInfo.rowInPattern = patternRow;
						rowInfo.isInsertedRow = false;
						infoForRowInsert.rows.Add(rowInfo);
						continue;
					}
					patternRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var actionsFront);
					patternRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var actionsRear);
					for (int j = spanInPattern.Start; j < spanInPattern.Start + spanInPattern.Count; j++)
					{
						if (!actionsFront[j].IsEmptyOrNANot() || !actionsRear[j - patternRacking].IsEmptyOrNANot())
						{
							isBlocked = true;
							break;
						}
					}
				}
			}
		}
		isBlocked = false;
		patternRowIndex = actRowInPattern.RowIndex + 1;
		for (int keRowIndex = refRowIndexKe + 1; keRowIndex < actKeState.NrOfRows && !isBlocked; keRowIndex++)
		{
			RowInfo rowInfo = new RowInfo
			{
				rowIndexKe = keRowIndex
			};
			IRowData keRow = actKeState.GetRowByIndex(keRowIndex);
			CustomMetaDataItem rowMetaData = keRow.MetaData.GetCustomMetaData("MatchingRowInfo");
			if (rowMetaData == null)
			{
				continue;
			}
			if ((SymbolId)rowMetaData.Value == SymbolId.XFreeRowBeforeReferenceRow)
			{
				// Downward search: a pattern row of the other kind with work in the span sets
				// isBlocked, which ends the search after this row.
				for (bool isFound = false; patternRowIndex < base.State.NrOfRows && !isFound && !isBlocked; patternRowIndex++)
				{
					IRowData patternRow = base.State.GetRowByIndex(patternRowIndex);
					if (patternRow.IsKnitRow != keRow.IsKnitRow)
					{
						patternRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var otherActionsFront);
						patternRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var otherActionsRear);
						sbyte otherRacking = patternRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.GetValueOrDefault();
						for (int k = spanInPattern.Start; k < spanInPattern.Start + spanInPattern.Count; k++)
						{
							if (!otherActionsFront[k].IsEmptyOrNANot() || !otherActionsRear[k - otherRacking].IsEmptyOrNANot())
							{
								isBlocked = true;
								break;
							}
						}
					}
					if (keRow.IsKnitRow)
					{
						patternRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var colorsFront);
						for (int l = spanInPattern.Start; l < spanInPattern.Start + spanInPattern.Count; l++)
						{
							if (colorsFront[l].Key != Key16.Empty.Key)
							{
								isFound = true;
								rowInfo.rowInPattern = patternRow;
								rowInfo.isInsertedRow = false;
								infoForRowInsert.rows.Add(rowInfo);
								break;
							}
						}
						continue;
					}
					sbyte keRacking = keRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.GetValueOrDefault();
					sbyte patternRacking = patternRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.GetValueOrDefault();
					if (keRacking == patternRacking)
					{
						isFound = true;
						rowInfo.rowInPattern = patternRow;
						rowInfo.isInsertedRow = false;
						infoForRowInsert.rows.Add(rowInfo);
						continue;
					}
					patternRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var actionsFront);
					patternRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var actionsRear);
					for (int m = spanInPattern.Start; m < spanInPattern.Start + spanInPattern.Count; m++)
					{
						if (!actionsFront[m].IsEmptyOrNANot() || !actionsRear[m - patternRacking].IsEmptyOrNANot())
						{
							isBlocked = true;
							break;
						}
					}
				}
			}
			else if ((SymbolId)rowMetaData.Value == SymbolId.XWrappingRow)
			{
				// A wrapping row cannot go before a support-repeat row; the whole insert is
				// dropped and null returned.
				if (base.State.GetRowByIndex(patternRowIndex).GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction == LockInstructionKind.SupportRepeat)
				{
					return null;
				}
				// A new row is inserted at patternRowIndex; the row it pushes down supplies source
				// row, source needle and outside-form data.
				rowInfo.rowInPattern = base.State.InsertRows(patternRowIndex, 1, false, false, false).First();
				rowInfo.isInsertedRow = true;
				IRowData sourceRow = base.State.GetRowByIndex(patternRowIndex + 1);
				rowInfo.rowInPattern.Set(NeedleDataKind.SourceRow, sourceRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
				rowInfo.rowInPattern.Set(NeedleDataKind.SourceNeedle, sourceRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());
				sharedMethods.CopyOutsideFormInformation(sourceRow, rowInfo.rowInPattern, doVerification: false, -1);
				// Skips past the inserted row so the next module row maps below it.
				patternRowIndex++;
				infoForRowInsert.rows.Add(rowInfo);
			}
		}
		// Sorting by module row index puts the reference row, added first, back among the others
		// so rows are written in module order.
		infoForRowInsert.rows.Sort((RowInfo a, RowInfo b) => a.rowIndexKe - b.rowIndexKe);
		return infoForRowInsert;
	}

	/// <summary>
	/// Writes each mapped row: copies every range's cells with keInsert, marks the copied needles
	/// as technic insertions, clears colours for KfsFree pairs when shortening, then copies control
	/// data.
	/// </summary>
	private void SetKeDataToPattern(InfoForRowInsert infoForInsert)
	{
		if (infoForInsert == null)
		{
			return;
		}
		// This mask selects the needle data kinds every InsertTo call copies.
		NeedleDataKind insertMask = (NeedleDataKind)6755433800797240L;
		ControlDataKind[] values = (ControlDataKind[])Enum.GetValues(typeof(ControlDataKind));
		ControlDataKind[] valuesForInsert = values.ToArray();
		// Existing rows keep their own racking; only newly inserted rows also receive racking
		// control data from the module.
		ControlDataKind[] valuesForChanging = values.ToList().FindAll((ControlDataKind entry) => entry != ControlDataKind.RackingFront && entry != ControlDataKind.RackingRearValue && entry != ControlDataKind.RackingFrontFirstHalf && entry != ControlDataKind.RackingRearFirstHalf).ToArray();
		if (infoForInsert.keWithMatching)
		{
			// Source offset data is written only for matched inserts.
			keInsert.HasWriteXYSrcOffsetData = true;
		}
		else
		{
			keInsert.HasWriteXYSrcOffsetData = false;
		}
		foreach (RowInfo row in infoForInsert.rows)
		{
			bool hasClearedColors = false;
			// Written back to the row once all ranges are processed.
			INeedleDataTechnicInsertionRw technicInsertion = row.rowInPattern.GetOrDefault<INeedleDataTechnicInsertion>(NeedleDataKind.TechnicInsertion).GetWriteable();
			INeedleDataColorIndexFrontRw colorIndexFront = null;
			INeedleDataColorIndexRearRw colorIndexRear = null;
			INeedleDataYcDefinitionColorKeyFrontRw ycColorKeyFront = null;
			INeedleDataYcDefinitionColorKeyRearRw ycColorKeyRear = null;
			foreach (InsertInfo range in infoForInsert.ranges)
			{
				Position<int> srcPos = new Position<int>(range.fromPosKe, row.rowIndexKe);
				Position<int> destPos = new Position<int>(range.toPosState, row.rowInPattern.RowIndex);
				// Knit rows use relative racking, transfer rows absolute racking.
				keInsert.IsRelativeRacking = row.rowInPattern.IsKnitRow;
				keInsert.InsertTo(infoForInsert.srcState, base.State, srcPos, destPos, range.length, range.countInsert, insertMask, false, false, EdgingType.Exact, false);
				// The upper bound is exclusive, so only the needles of the inserted block are
				// marked.
				for (int i = destPos.X; i < destPos.X + range.countInsert * range.length; i++)
				{
					// For toPosState 10, countInsert 2 and length 3, needles 10 to 15 get 1.
					technicInsertion[i] = 1;
				}
				if (!infoForInsert.isShortening)
				{
					continue;
				}
				row.rowInPattern.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var actionsFront);
				row.rowInPattern.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var actionsRear);
				sbyte racking = 0;
				// The writable colour buffers and racking are read only until the first clear in
				// this row; later ranges reuse them.
				if (!hasClearedColors)
				{
					colorIndexFront = row.rowInPattern.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
					colorIndexRear = row.rowInPattern.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
					ycColorKeyFront = row.rowInPattern.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
					ycColorKeyRear = row.rowInPattern.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();
					racking = row.rowInPattern.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.GetValueOrDefault();
				}
				for (int j = destPos.X; j < destPos.X + range.countInsert * range.length; j++)
				{
					// A needle pair where both beds are KfsFree loses its colour index and yarn
					// colour key on both beds.
					if (actionsFront[j] == NeedleActionId.KfsFree && actionsRear[j - racking] == NeedleActionId.KfsFree)
					{
						colorIndexFront[j] = (Key16)0;
						colorIndexRear[j - racking] = (Key16)0;
						ycColorKeyFront[j] = (Key16)0;
						ycColorKeyRear[j - racking] = (Key16)0;
						hasClearedColors = true;
					}
				}
			}
			row.rowInPattern.Set(NeedleDataKind.TechnicInsertion, technicInsertion);
			// Colour buffers are written back only when something was cleared.
			if (hasClearedColors)
			{
				row.rowInPattern.Set(NeedleDataKind.ColorIndexFront, colorIndexFront);
				row.rowInPattern.Set(NeedleDataKind.ColorIndexRear, colorIndexRear);
				row.rowInPattern.Set(NeedleDataKind.YcDefinitionColorKeyFront, ycColorKeyFront);
				row.rowInPattern.Set(NeedleDataKind.YcDefinitionColorKeyRear, ycColorKeyRear);
			}
			// Inserted rows take all control data kinds; existing rows take all except the racking
			// kinds.
			if (row.isInsertedRow)
			{
				keInsert.InsertControlDataTo(infoForInsert.srcState, base.State, row.rowIndexKe, row.rowInPattern.RowIndex, valuesForInsert, doAdjust: true, doCheckAdjust: true, false, false);
			}
			else
			{
				keInsert.InsertControlDataTo(infoForInsert.srcState, base.State, row.rowIndexKe, row.rowInPattern.RowIndex, valuesForChanging, doAdjust: true, doCheckAdjust: true, false, false);
			}
		}
	}

	/// <summary>
	/// One copy instruction: length needles from module position fromPosKe, repeated countInsert
	/// times side by side starting at pattern needle toPosState.
	/// </summary>
	private class InsertInfo
	{
		public int fromPosKe;

		public int length;

		public int countInsert;

		public int toPosState;

		public InsertTypeOfRange typeRange;
	}

	/// <summary>
	/// Pairs a module row index with its pattern row; isInsertedRow marks rows created by
	/// CreateInsertInformation.
	/// </summary>
	private class RowInfo
	{
		public int rowIndexKe;

		public IRowData rowInPattern;

		public bool isInsertedRow;
	}

	/// <summary>
	/// Everything SetKeDataToPattern needs for one insert: source state, mapped rows, copy ranges
	/// and whether colours are cleared for shortening.
	/// </summary>
	private class InfoForRowInsert
	{
		public IStateDataBase srcState;

		public bool keWithMatching;

		public bool isShortening;

		public List<RowInfo> rows = new List<RowInfo>();

		public List<InsertInfo> ranges = new List<InsertInfo>();
	}

	/// <summary>
	/// Result codes of CreateInsertInformation.
	/// </summary>
	private enum ErrorCode
	{
		NoError,
		ReferenceRowMissing,
		NotAllPositionsMatched
	}

	/// <summary>
	/// Placement role of a range; EndRange flips where an MStitchW block sits within its span.
	/// </summary>
	private enum InsertTypeOfRange
	{
		Undefined,
		StartRange,
		RepeatRange,
		EndRange
	}
}
