/*
 * Runs pre-condition checks on a technic state before further processing: multi-piece knitting
 * outside the shape areas, yarn carriers unsuited to clamping at cast-off, multi-system colors
 * mixed with other colors in a knit row, and needle-bed distances against machine limits. The
 * checks mostly scan the state's rows, collect offending row/needle positions or search queries,
 * and append one evidence message per kind of problem to the caller's error list. A check returns
 * true when such a message was added. The first two multi-piece checks derive the free needle
 * ranges between shape spans the same way, and both run only for two or more fabric pieces on a
 * tandem-enabled machine. The final overload forwards to a list-taking overload with a null error
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic;
/// <summary>
/// Standard checks that are needed in multiple Components. 
/// </summary>
public partial class CheckPreConditions : ICheckPreConditions
{
	/// <summary>
	/// Checks for multi-part fabric knitting outside the needle layout (widths A-N to widths X-N)
	/// </summary>
	public bool CheckMultiPieceKnittingOutsideNeedleAction(ITechnicStateData state, ref List<Infrastructure.EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
	{

		// Fewer than two pieces, or no tandem, means there is nothing to check, so no message is
		// added and false is returned.
		if (state.MultiFabricPieceCount < 2)
			return false;
		if (!state.FindMachineData().Attrib.Tandem.IsEnabled)
			return false;
		List<(int rowIndex, int needleId)> outsideNeedlePins = new();
		// iterate over each row
		foreach (var row in state.Rows)
		{
			// calculate the spans of unspanned (no pattern, no outlines) needle pins
			var spansWithPiece = row.GetInsideShapeSpansWithPieceNumbers();
			List<PhxSpan<int>> freeSpans = new List<PhxSpan<int>>();
			var currentStart = 0;
			foreach (var span in spansWithPiece)
			{
				// A gap is recorded only when gapEnd exceeds currentStart. With currentStart 0 and
				// a span starting at needle 5, gapEnd is 4 and the free span covers needles 0..4
				// (count 5). A span starting at needle 1 gives gapEnd 0, so no gap is added.
				var gapEnd = span.span.Start - 1;
				if (gapEnd > currentStart)
				{
					freeSpans.Add(new PhxSpan<int>(currentStart, gapEnd - currentStart+1));
				}
				// The next gap starts on the first needle after this span. This assumes the spans
				// arrive ordered by start.
				currentStart = span.span.Start + span.span.Count;
			}
			// Covers the needles after the last shape span. With no spans at all, the whole bed
			// 0..NrOfNeedles-1 becomes one free span.
			if (currentStart < state.NrOfNeedles) // check end-gap
			{
				freeSpans.Add(new PhxSpan<int>(currentStart, state.NrOfNeedles - currentStart));
			}
			var rowFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
			var rowBack = row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear);
			foreach (var span in freeSpans)
			{
				var spanStart = span.Start;
				// spanEnd is exclusive here, unlike in CheckMultiPieceKnittingOutsideYcWay where
				// it is the last needle of the span.
				var spanEnd = span.Start + span.Count;
				bool rowConditionsFulfilled;
				for (var ind = spanStart; ind < spanEnd; ind++)
				{
					// Any front action other than Not or Tuck counts as knitting on a free needle.
					// Both switch branches assign rowConditionsFulfilled before it is read.
					switch (rowFront[ind])
					{
						case NeedleActionId.Not:
						// case NeedleActionId.NotKnit: (other version)
						case NeedleActionId.Tuck:
						// case NeedleActionId.Transfer: (other version)
							rowConditionsFulfilled = false;
							break;
						default:
							rowConditionsFulfilled = true;
							break;
					}
					if (rowConditionsFulfilled)
					{
						outsideNeedlePins.Add((row.RowIndex, ind));
					}
				}
				// The rear bed is checked with the same rule. A needle active on both beds is
				// therefore recorded twice for the same row.
				for (var ind= spanStart; ind < spanEnd; ind++)
				{
					switch (rowBack[ind])
					{
						case NeedleActionId.Not:
						// case NeedleActionId.NotKnit: (other version)
						case NeedleActionId.Tuck:
						// case NeedleActionId.Transfer: (other version)
							rowConditionsFulfilled = false;
							break;
						default:
							rowConditionsFulfilled = true;
							break;
					}
					if (rowConditionsFulfilled)
					{
						outsideNeedlePins.Add((row.RowIndex, ind));
					}
				}
			}
		}
		var result = outsideNeedlePins.Any();
		if (result)
		{
			// The collected (row, needle) pins go through MakePinPositionsToSpans. That result
			// feeds both the search queries and the positions carried by the single message.
			var pinSpans = MakePinPositionsToSpans(outsideNeedlePins);
			var searchQueries = CreateQueriesForSpans(state, pinSpans);
			errorList.Add(new PRE_MultiPieceFabricOutsideNeedleActionMessage(state, searchQueries, MakePinPositionsForMessage(state, pinSpans)));
		}
		return result;
	}
	/// <summary>
	/// Checks for multi-part fabric knitting outside fdf spread (Automatic calculation outside ymin, ymax) 
	/// a missing fdf YC value will not be detected
	/// </summary>
	public bool CheckMultiPieceKnittingOutsideYcWay(ITechnicStateData state, ref List<Infrastructure.EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
	{
		if (state.MultiFabricPieceCount < 2)
			return false;
		if (!state.FindMachineData().Attrib.Tandem.IsEnabled)
			return false;
		List<(int rowIndex, int needleId)> outsideSpread = new();
		// iterate over each row
		foreach (var row in state.Rows)
		{
			// calculate the spans of unspanned (no pattern, no outlines) needle pins
			var spansWithPiece = row.GetInsideShapeSpansWithPieceNumbers();
			List<PhxSpan<int>> freeSpans = new List<PhxSpan<int>>();
			var currentStart = 0;
			foreach (var span in spansWithPiece)
			{
				var gapEnd = span.span.Start - 1;
				if (gapEnd > currentStart)
				{
					freeSpans.Add(new PhxSpan<int>(currentStart, gapEnd - currentStart + 1));
				}
				currentStart = span.span.Start + span.span.Count;
			}
			if (currentStart < state.NrOfNeedles) // check end-gap
			{
				freeSpans.Add(new PhxSpan<int>(currentStart, state.NrOfNeedles - currentStart));
			}
			var ydata = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
			foreach (var span in freeSpans)
			{
				var spanStart = span.Start;
				// Inclusive end: a span at Start 10 with Count 5 gives spanEnd 14.
				var spanEnd = span.Start + span.Count - 1;
				for (var ycInd = 0; ycInd < ydata.Count; ycInd++)
				{
					var ycData = ydata.GetAt(ycInd);
					// A carrier is reported only when both its left and right color positions lie
					// inside the same free span. It is recorded at its left color position.
					if (ycData.ColorPosLeftNeedle >= spanStart && ycData.ColorPosRightNeedle <= spanEnd)
					{
						outsideSpread.Add((row.RowIndex, (int)ycData.ColorPosLeftNeedle));
					}
				}
			}
		}
		var result = outsideSpread.Any();
		if (result)
		{
			var pinSpans = MakePinPositionsToSpans(outsideSpread);
			var searchQueries = CreateQueriesForSpans(state, pinSpans);
			errorList.Add(new PRE_MultiPieceFabricOutsideFdfWayMessage(state, searchQueries, MakePinPositionsForMessage(state, pinSpans)));
		}			
		return result;
	}

	/// <summary>
	/// Checks for multi-part fabric clamping, clamp at castoff is set, may produce a clamping with ygnf not allowing clamping at cast-off
	/// </summary>
	public bool CheckMultiPieceKnittingClampCastOffAndYGnf(ITechnicStateData state, ref List<Infrastructure.EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
	{
		// Runs only when clamping at cast-off is configured. It does not depend on the piece count
		// or tandem.
		if (!state.FindConfigurationData().IsClampingAtCastOff)
			return false;
        // const hard-coded sintral names for the valid YCs 
        ushort Hook1Key = 208; // internal number for Hook1 (Clamping is the standard) and valid YC 
		ushort Hook2Key = 211; // same for Hook2
		var yCs = state.SinglePattern.Order.TableYc;
		List<string> invalidSintralNames = new();
		// find yc which are valid based on the fabric pieces ycs and are not used
		foreach (ITableItemRefYc yCItem in yCs)
		{
			// Finds the technic color assigned to this carrier. Without one, ycKey falls back to
			// Key16.Empty.Key, which is then compared against the two hook keys like any other
			// key.
			var controlledYc = yCItem.TableTechnicColor.FirstOrDefault(e => e.AssignedYarnCarrierKey.Key == yCItem.Key.Key);
			var ycKey = controlledYc is null ? Key16.Empty.Key : controlledYc.Key.Key;
			// if yc is unused, has a base position or is valid base on the fabic pieces nothing to check, just the invalid ones
			if (yCItem.IsUsed && !yCItem.IsFullyFashionBasePosition && ycKey != Hook1Key && ycKey != Hook2Key)
			{
				invalidSintralNames.Add(yCItem.YarnCarrierSintralName);
			}
		}
		var result = invalidSintralNames.Any();
		if (result)
		{
			var sintralNamesString = string.Join(",", invalidSintralNames);
			// All offending names go into one comma-separated string, so at most one message is
			// added however many carriers fail.
			errorList.Add(new PRE_MultiPieceFabricClampCastOffAndYGnfMessage(sintralNamesString, null));
		}
		return result;
	}

	/// <summary>
	/// Flags rows where a color span mixes a used multi-system color with at least one other
	/// nonzero color. The rows are reported through a single message.
	/// </summary>
	public bool CheckMultiSystemColorInKnitRow(ITechnicStateData state, ref List<Infrastructure.EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
	{
		ITableRefMultiSystemColor multiSystemColorTable = state.PatternProject.TableMultiSystemColor;
		ITableRefColor colorTable = state.PatternProject.TableColor;
		Phx.Components.Data.PatternData.UsedFlags.IUsedInformation usedInformation = state.PatternProject.UsedInformation;
		// Collects the color keys the project marks as used. A multi-system color counts as used
		// when any of its component colors is in this set.
		Key16[] usedColors=colorTable.Where(e=> usedInformation.IsTableKeyUsed(TableKind.Color,e.Key)).Select(e=>e.Key).ToArray();
        List<Key16> usedMultiSystemColors = new List<Key16>();
		foreach (var multiSystemColorEntry in multiSystemColorTable.Where(e => e.ColorKeys.Any()))
		{
			if (multiSystemColorEntry.ColorKeys.Any(e => usedColors.Contains(e)))
				usedMultiSystemColors.Add(multiSystemColorEntry.Key);
		}
		// With no used multi-system color no row can fail, so the row scan is skipped.
		if (!usedMultiSystemColors.Any()) return false;
		// fromRowIndex is exclusive and toRowIndex inclusive, and -1 disables either bound. From 3
		// and to 7 selects row indexes 4..7.
		var rows = state.Rows.
			Where(e => fromRowIndex == -1 || e.RowIndex > fromRowIndex).
			Where(e => toRowIndex == -1 || !(e.RowIndex > toRowIndex));
		var errorRows = new HashSet<IRowData>();
		foreach (var row in rows)
		{
			// build color spans
			var dataFront = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
			var dataRear = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
			int start = -1;
			int end = -1;
			List<Tuple<int,int>> colorSpans = new();
			// Compares each needle with its right neighbour; a needle is active when its front or
			// rear color key is nonzero. Example with 6 needles, active 1, 2 and 5: p=0 sets start
			// 1, p=2 closes span (1,2), and p=4 takes the last-pair branch, giving span (5,5).
			for (int p=0; p<state.NrOfNeedles - 1; p++)
            {
				var activeOnCurrentPosition=dataFront[p].Key!=0 || dataRear[p].Key!=0;
				var activeOnNextPosition=dataFront[p+1].Key!=0 || dataRear[p+1].Key!=0;
				// start and end - outer part of pattern
				if (p==0 & activeOnCurrentPosition) start = p; // extra case for start at needle 0
				else if (p==state.NrOfNeedles-2 & activeOnNextPosition) {if (!activeOnCurrentPosition) start = p+1; end=state.NrOfNeedles-1; colorSpans.Add(new Tuple<int,int>(start, end)); } // extra case for end at needle NrOfNeedles-1
				else if (!activeOnCurrentPosition & activeOnNextPosition) start = p+1; // start of color span
				else if (activeOnCurrentPosition && !activeOnNextPosition) { { end = p; colorSpans.Add(new Tuple<int,int>(start, end)); }} // end of color span
			}
			// colors found walk colors spans
			foreach (var colorSpan in colorSpans)
			{
				// Each segment covers start..end inclusive, so its length is end-start+1. Both
				// beds are copied to arrays so they can be segmented.
				var colorSpanFront = new ArraySegment<Key16>(dataFront.ToArray(),colorSpan.Item1, colorSpan.Item2-colorSpan.Item1+1);
				var colorSpanRear = new ArraySegment<Key16>(dataRear.ToArray(),colorSpan.Item1, colorSpan.Item2-colorSpan.Item1+1);
				// Key 0 marks an empty needle and is excluded. The union merges the colors of both
				// beds in the span.
				var colorSpanKeys = colorSpanFront.Distinct().Union(colorSpanRear.Distinct()).Where(e=>e.Key>0).ToArray();
				// check span to include used multi system color
				if (colorSpanKeys.Length > 1) // ignore present of only one color
				{
					// errorRows is a set, so a row with several offending spans is reported once.
					if (colorSpanKeys.Where(e=>usedMultiSystemColors.Contains(e)).Any()) errorRows.Add(row);
				}
			}
		}
		var result=errorRows.Any();
		if(result)
		{
			var rowSearchQueries = new List<string>();
			var missingRowPositions = new List<(uint? key, uint position, ControlDataKind? controlType)>();
			foreach (IRowData faultyRow in errorRows)
			{
				rowSearchQueries.Add(searchSyntaxGenerator.SearchRowByIndex(faultyRow.RowIndex));
                // Each faulty row is listed by RowId with key 0 and no control data kind.
                missingRowPositions.Add((0,faultyRow.RowId,null));
            }
            errorList.Add(new PRE_MultiSystemColorInKnitRowMessage(state, rowSearchQueries, missingRowPositions));
		}
		return result;
    }

    public bool CheckNeedlebedDistances(ITechnicStateData state, ref List<Infrastructure.EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
    {
        #region checking logic
        var machineData = state.FindMachineData();

        // Returns true without adding a message when machine data is missing, the gap is not
        // adjustable, or there are no limits for the current gauge.
        if (machineData == null)
		{
			return true;
		}

		if (!machineData.Attrib.BaseData.IsNeedleBedGapAdjustable)
		{
			return true;
		}
		
		Data.PatternData.Machine.IMcAttribBase.NeedlebedDistances limits = machineData.Attrib.BaseData.NeedlebedDistancesForCurrentGauge;

		if (limits == null)
		{
			return true;
		}
		// Same row range rule as in CheckMultiSystemColorInKnitRow: exclusive start, inclusive
		// end, -1 for open.
		var rows =
			state.Rows.Where(e =>
						fromRowIndex == -1 ||
						e.RowIndex > fromRowIndex).
				Where(e => toRowIndex == -1 || !(e.RowIndex > toRowIndex));


		var table = state.PatternProject.TableNeedleBedDistance;
		List<string> invalidLargeGaps = new();
		List<string> invalidSmallGaps = new();
		List<string> invalidCombGaps = new();
		List<(uint? key, uint position, ControlDataKind? controlType)> missingRowPositionsLarge = new();
		List<(uint? key, uint position, ControlDataKind? controlType)> missingRowPositionsSmall = new();
		List<(uint? key, uint position, ControlDataKind? controlType)> missingRowPositionsComb = new();
		// int.MaxValue never equals RowNumber - 1, so the first invalid row of each kind always
		// gets a position entry.
		int lastInvalidGapLargeRow = int.MaxValue;
		int lastInvalidGapSmallRow = int.MaxValue;
		int lastInvalidCombGapRow = int.MaxValue;
        Business.ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<Business.ISearchQueryBuilder>();

		foreach (var row in rows)
		{
			var bddata = row.GetOrDefault<IControlDataNeedleBedDistance>(ControlDataKind.NeedleBedDistance);
			// Rows without a distance key, or whose key is not in the table, are skipped rather
			// than reported.
			if (bddata.Key == null) continue;
			var tableItem = table.ContainsKey(bddata.Key.Value) ? table[bddata.Key.Value] : null;
			if (tableItem is null) continue;

			// DistanceComplete is divided by 100 before comparing, so 250 is checked as 2.50
			// against CarriageMoveGapMax.
			if (tableItem.DistanceComplete / 100d > limits.CarriageMoveGapMax)
			{
				string rowSearchQuery = searchSyntaxGenerator.SearchRowById(row.RowId);
				invalidLargeGaps.Add(rowSearchQuery);
				// check for same row row id as last row and if so, don't add to list (multiple jump marks could exist for the same row)
				if (lastInvalidGapLargeRow != row.RowNumber - 1)
				{
					missingRowPositionsLarge.Add((null, row.RowId, ControlDataKind.NeedleBedDistance));
				}
				// Every invalid row adds a search query, but consecutive invalid rows add only one
				// position. For invalid rows 10, 11 and 12, only row 10 gets a position entry.
				lastInvalidGapLargeRow = row.RowNumber;
			}
			if (tableItem.DistanceComplete / 100d < limits.CarriageMoveGapMin)
			{
				string searchRowQuery = searchSyntaxGenerator.SearchRowById(row.RowId);
				invalidSmallGaps.Add(searchRowQuery);
				if (lastInvalidGapSmallRow != row.RowNumber - 1)
				{
					missingRowPositionsSmall.Add((null, row.RowId, ControlDataKind.NeedleBedDistance));
				}
				lastInvalidGapSmallRow = row.RowNumber;
			}
			var presserfootfront = row.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW);
			var presserfootrear = row.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE);
			// A presser foot counts as present when it is not on automatic. Only then is the
			// distance checked against the comb gap.
			var hasPresserFootFront = !presserfootfront.IsAuto;
			var hasPresserFootBack = !presserfootrear.IsAuto;
			if (hasPresserFootFront || hasPresserFootBack)
			{
				if (tableItem.DistanceComplete/100d < limits.CombGapMedium)
				{
					string searchRowQuery = searchSyntaxGenerator.SearchRowById(row.RowId);
					invalidCombGaps.Add(searchRowQuery);
					if (lastInvalidCombGapRow != row.RowNumber - 1)
					{
						// The comb conflict records two positions for the row: the distance column
						// and the PresserFootW column.
						missingRowPositionsComb.Add((null, row.RowId, ControlDataKind.NeedleBedDistance));
						missingRowPositionsComb.Add((null, row.RowId, ControlDataKind.PresserFootW));
					}
					lastInvalidCombGapRow = row.RowNumber;
				}
			}
		}

		// The three kinds are reported independently, so one row can appear in several messages.
		// Each message shows its limit with two decimals.
		var result = false;
		if (invalidLargeGaps.Count > 0)
		{
			var largeDistanceMsg = new PRE_NeedlebedDistanceIsToLargeMessage($"{limits.CarriageMoveGapMax:0.00}", state, invalidLargeGaps, missingRowPositionsLarge);
			errorList.Add(largeDistanceMsg);
			result = true;
		}
		if (invalidSmallGaps.Count > 0)
		{
			var smallDistanceMsg = new PRE_NeedlebedDistanceIsToSmallMessage($"{limits.CarriageMoveGapMin:0.00}", state, invalidSmallGaps, missingRowPositionsSmall);
			errorList.Add(smallDistanceMsg);
			result = true;
		}
		if (invalidCombGaps.Count > 0)
		{
			var combDistanceMsg = new PRE_NeedlebedDistanceConflictWithPresserFootMessage($"{limits.CombGapMedium:0.00}", state, invalidCombGaps, missingRowPositionsComb);
			errorList.Add(combDistanceMsg);
			result = true;
		}
		return result;
		#endregion
	}
    /// <summary>
    /// Checks for pins with a none loop sunken tuck
    /// </summary>
    public bool CheckNoneLoopSunkenTuck(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
    {
		// Passes a null error list by reference to the list-taking overload of this method.
		List<Infrastructure.EvidenceMessage> _ = null;
		return this.CheckNoneLoopSunkenTuck(state, ref _, fromRowIndex, toRowIndex);
    }
}
