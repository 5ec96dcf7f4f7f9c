/*
 * Inserts a Kw start module into a design state below a group of start tubes that share a start
 * row, and checks start modules against that state. Init must run first: it stores the design
 * state, the tube list and the start types, and it groups the tubes by their start row.
 * InsertStartForShortTubulars then maps module rows onto design rows through HandleRow, recording
 * the pairs in workingRowList. It lays out start, repetition and end segments across each tube's
 * width as copyInstructions, copies needle data in ExecuteCopyInstructions and cuts stepped side
 * areas into length-compensation rows in CalculateFormForLengthCompensation. GetRangeOfTube reads
 * copyInstructions, so the later steps depend on this order, and the problems found are gathered
 * as evidence messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Extensions;
using JetBrains.Annotations;
using Phx.Components.Business.Localizing;

using Phx.Components.Business.Messages;


namespace Phx.Components.Business;

internal class KwStart : IKwStart
{
	/// <summary>
	/// Repeat segments of the start module's Form region. The field itself is passed as the out
	/// argument of GetAndCheckShortTubularStartModuleSegments, so it is replaced at the start of
	/// every InsertStartForShortTubulars run and read while building copy instructions.
	/// </summary>
	private IReadOnlyList<IRepeatSegment> segments;

	/// <summary>
	/// Pairs each module row (BasicRow) with the design-state row it is mapped onto (ClonedRow,
	/// either a newly inserted row or an existing one) and a step label. HandleRow appends in call
	/// order, and the callers walk module rows from last to first, so entries run downward from the
	/// tube start row.
	/// </summary>
	private readonly List<(IRowData BasicRow, IRowData ClonedRow, string SInfo)> workingRowList = new();

	/// <summary>
	/// Filled by AddMessage and AddMessages from the checks and the insert run; only Init clears
	/// it, so messages from several calls pile up until the next Init.
	/// </summary>
	private readonly List<EvidenceMessage> evidenceMessages = new();
	/// <summary>
	/// Cleared and rebuilt per tube group in InsertStartForShortTubulars; GetRangeOfTube,
	/// ExecuteCopyInstructions and CalculateFormForLengthCompensation all read it afterwards.
	/// </summary>
	private readonly List<CopyInstruction> copyInstructions = new();


	/// <summary> wertBereich = max(width_reduction)
	/// Gauge-Id, LengthReplacementLength (Accurate), LengthReplacementWidth (LengthCompensationWidth, GaugeDependent) 
	/// </summary>
	private Dictionary<byte, (int LengthReplacementLength, int LengthReplacementWidth)>
		paramLengthCompensation = new()
		{
			{ 18, (2, 4) }
			,{ 17, (2, 4) }
			,{ 14, (2, 7) }
			,{ 15, (2, 10) }
			,{ 16, (3, 12) }
			,{ 19, (4, 15) }
		};


	/// <summary>
	/// Returns false without a message for a wrong kind of module, and otherwise checks that the
	/// rows carrying mark key 30311 form a single run that begins at the first counted design row.
	/// </summary>
	public bool CheckStartModule(IRegionizedModuleData module)
	{
		if (!IsInitialized)
		{
			return false;
		}

		var stateData = module.StateData;
		var highlightedModule = stateData.Module;
		// The module must be a Kw fabric start element with subtype EdgeStart or ClosedStart; each
		// mismatch returns false and adds no message.
		if (highlightedModule.MetaData.FabricType != FabricType.Kw)
		{
			return false;
		}

		if (((IRegionizedModuleData)highlightedModule).ModuleType != ModuleTypes.StartElement)
		{
			return false;
		}

		if (((IRegionizedModuleData)highlightedModule).ModuleSubType != ModuleSubTypes.EdgeStart
		    && ((IRegionizedModuleData)highlightedModule).ModuleSubType != ModuleSubTypes.ClosedStart)
		{
			return false;
		}

		var moduleName = stateData.Module.MetaData.Name;
		var lengthCompensation = new PhxSpan<int>();
		var listLengthCompensationSpans = new List<PhxSpan<int>>();
		var hasError = false;
		// 1-based position among the counted design rows, so a run that begins at the first
		// counted row has Start 1.
		var nrForWidthCompensation = 0;
		for (int i = 0; i < stateData.NrOfRows; i++)
		{
			var rowData = stateData.Rows[i];
			// Non-design rows and search, repeat and attribute rows are not counted, which is the
			// same filter GetAllExecuteDesignRows and GetAllModuleRowsForInsert use.
			if ((rowData.IsDesignRow == false) || rowData.IsSearchRow() || rowData.IsRepeatRow() || rowData.IsAttributeRow())
				continue;

			nrForWidthCompensation++;
			// ReSharper disable once PossibleMultipleEnumeration
			var controlDataRowRangeMarks = rowData.GetOrDefault<IControlDataRowRangeMarks>(ControlDataKind.RowRangeMarks);
			// A row whose range marks include key 30311 (the key IsLengthCompensation tests)
			// extends the current run; the first row of a run fixes its Start.
			if (controlDataRowRangeMarks.Keys.Length != 0 && controlDataRowRangeMarks.Keys.Any(e => e.Key == 30311))
			{
				if (lengthCompensation.Count == 0)
				{
					lengthCompensation.Start = nrForWidthCompensation;
				}

				lengthCompensation.Count++;
				continue;
			}

			// A row without the mark ends a running span: the span is stored and Count is reset,
			// so the next marked row opens a new run with its own Start.
			if (lengthCompensation.Count <= 0) continue;

			listLengthCompensationSpans.Add(lengthCompensation);
			lengthCompensation.Count = 0;
		}

		// A run that reaches the last row is never closed inside the loop, so it is stored here.
		if (lengthCompensation.Count > 0)
		{
			listLengthCompensationSpans.Add(lengthCompensation);
		}

		// Example: marked rows at positions 1 to 3 and at 6 give spans (1,3) and (6,1); Start 1
		// passes, but the second span adds the once-only message. A module with no marked rows
		// yields no spans and passes.
		if (listLengthCompensationSpans.Count > 0)
		{
			if (listLengthCompensationSpans[0].Start > 1)
			{
				AddMessage(new KWS_KwStartModuleStartsNotWithLengthCompensationMessage(moduleName));
				hasError = true;
			}

			if (listLengthCompensationSpans.Count > 1)
			{
				AddMessage(new KWS_KwStartModuleLengthCompensationOnlyOnceMessage(moduleName));
				hasError = true;
			}
		}

		return hasError == false;
	}

	/// <summary>
	/// Checks that the design rows below the tube's start row can take all module rows when only
	/// design rows with the same KwLayer count as matches; adds a message and returns false when
	/// they run out.
	/// </summary>
	public bool CheckStartModuleHeightWithKwLayer(IRegionizedModuleData module, int indexTube, int waistbandRepeat)
	{
		if (!IsInitialized)
		{
			return false;
		}

		// indexTube must be a valid index into StartTubeDataList; otherwise false is returned
		// without a message.
		if (StartTubeDataList.Count <= indexTube)
		{
			return false;
		}

		var hasError = false;

		// Module rows with the waistband block added waistbandRepeat more times. Rows knitted in a
		// separate row and length-compensation rows are left out, since they are not matched
		// against existing design rows.
		var allModuleRows = GetModuleRowsForOverWrite(module, waistbandRepeat);
		var tubeData = StartTubeDataList[indexTube];

		// Both indices walk downward: module rows from the last one, and design rows from the row
		// just below the tube. Example: tube RowIndex 3, design rows 2, 1 and 0 with layers L1, L0
		// and L1, and two module rows both L1. Row 2 consumes one module row, row 1 is skipped and
		// row 0 consumes the other, so the check passes.
		var moduleRowsIndex = allModuleRows.Count - 1;
		var designStateRowIndex = tubeData.RowIndex - 1;
		while (moduleRowsIndex >= 0)
		{
			// Design rows ran out before every module row was matched, so the message marks the
			// rectangle over the tube's columns from row 0 up to the row below the tube.
			if (designStateRowIndex < 0) // check end of table
			{
				var minColumn = tubeData.TubeSpan.Start;
				var maxColumn = tubeData.TubeSpan.Start + tubeData.TubeSpan.Count - 1;
				var minRow = 0;
				var maxRow = tubeData.RowIndex - 1;
				var topLeft = DesignState.GetColumnByIndex(minColumn).ColumnId;
				var bottomRight = DesignState.GetColumnByIndex(maxColumn).ColumnId;
				var topLeftRow = DesignState.GetRowByIndex(minRow).RowId;
				var bottomRightRow = DesignState.GetRowByIndex(maxRow).RowId;

				var moduleName = module.StateData.Module.MetaData.Name;
				var query = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>().SearchRectangleById(topLeft, topLeftRow, bottomRight, bottomRightRow);
				AddMessage(new KWS_KwStartModuleNotFitForShortTubeMessage(moduleName, tubeData.StartTubeName, DesignState, query, new Position<uint>(topLeft, topLeftRow)));
				hasError = true;
				break;
			}

			var designStateRow = DesignState.GetRowByIndex(designStateRowIndex);
			var kwLayerDesignStateRow = designStateRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
			var moduleRow = allModuleRows[moduleRowsIndex];
			var kwLayerModuleRow = moduleRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
			// Only a matching layer consumes a module row, while the design index drops on every
			// pass, so design rows with other layers are stepped over.
			if (kwLayerModuleRow == kwLayerDesignStateRow)
				moduleRowsIndex--;

			designStateRowIndex--;
		}

		return hasError == false;
	}

	/// <summary>
	/// Must be called before the other public members; IsInitialized tests only whether DesignState
	/// is set.
	/// </summary>
	public void Init(IDesignStateData designStateData, IReadOnlyList<KwStartTubeData> startTubeDatas, IReadOnlyList<KwStartType> startTypeDatas)
	{
		DesignState = designStateData;
		StartTubeDataList = startTubeDatas;
		StartTypeDataList = startTypeDatas;

		// Only the message list is reset here; workingRowList and copyInstructions are reset
		// inside InsertStartForShortTubulars.
		evidenceMessages.Clear();

		// GroupBy keeps the order in which keys first appear, so after OrderBy the groups come in
		// ascending row order. Group i is later paired with StartTypeDataList[i] by the same
		// index.
		StartTubesOrderedByRow = StartTubeDataList.OrderBy(tubeData => tubeData.RowIndex)
			.GroupBy(group => DesignState.GetRowByIndex(group.RowIndex))
			.ToList();
	}

	/// <summary>
	/// Rows used for height matching: the expanded insert rows without separate-row rows and
	/// without length-compensation rows.
	/// </summary>
	private IReadOnlyList<IRowData> GetModuleRowsForOverWrite(IRegionizedModuleData module, int repeatWaistband)
	{
		return GetAllModuleRowsForInsert(module, repeatWaistband)
			.Where(row => !IsKnitInSeparateRow(row) && !IsLengthCompensation(row))
			.ToList();
	}

	/// <summary>
	/// Collects the module's counted design rows and repeats the minimum-waistband rows
	/// repeatWaistband more times at the place of the first waistband row. A module that is not Kw
	/// fabric yields an empty list.
	/// </summary>
	private IReadOnlyList<IRowData> GetAllModuleRowsForInsert(IRegionizedModuleData module, int repeatWaistband)
	{
		var stateData = module.StateData;
		var moduleRows = new List<IRowData>();
		var waistbandRows = new List<IRowData>();
		if (stateData.Module.MetaData.FabricType != FabricType.Kw)
		{
			return moduleRows;
		}

		var waistbandInsertIndex = -1;
		for (int i = 0; i < stateData.NrOfRows; i++)
		{
			var rowData = stateData.Rows[i];
			if ((rowData.IsDesignRow == false) || rowData.IsSearchRow() || rowData.IsRepeatRow() || rowData.IsAttributeRow())
				continue;

			if (IsMinimumWaistband(rowData))
			{
				if (waistbandInsertIndex < 0)
				{
					// Remembers where the first waistband row sits in moduleRows, because every
					// extra copy of the block is inserted there.
					waistbandInsertIndex = moduleRows.Count;
				}

				waistbandRows.Add(rowData);
				moduleRows.Add(rowData);
			}
			else
			{
				moduleRows.Add(rowData);
			}
		}

		// Example: rows A, W1, W2, B with repeatWaistband 2 give A, W1, W2, W1, W2, W1, W2, B. If
		// the waistband rows are not adjacent, the copies still land together at the first one's
		// position.
		if (waistbandRows.Any())
		{
			for (int i = 0; i < repeatWaistband; i++)
			{
				moduleRows.InsertRange(waistbandInsertIndex, waistbandRows);
			}
		}

		return moduleRows;
	}

	/// <summary>
	/// The same filter as above but without any waistband repetition; the insert run uses these
	/// rows as the module source.
	/// </summary>
	private IReadOnlyList<IRowData> GetAllExecuteDesignRows(IRegionizedModuleData module)
	{
		return module.StateData.Rows
			.Where(r => r.IsDesignRow && !r.IsSearchRow() && !r.IsRepeatRow() && !r.IsAttributeRow())
			.ToList();
	}


	/// <inheritdoc />
	public IReadOnlyList<EvidenceMessage> EvidenceMessages => evidenceMessages;

	public IReadOnlyList<KwStartTubeData> StartTubeDataList { get; set; }

	public IReadOnlyList<KwStartType> StartTypeDataList { get; set; }

	/// <summary>
	/// Liste aller Start-Tuben mit gemeinsamen Start-Reihen zusammengefasst
	/// </summary>
	public List<IGrouping<IRowData, KwStartTubeData>> StartTubesOrderedByRow { get; set; }

	public List<IRowData> FirstRowOfTubes { get; set; }

	public IDesignStateData DesignState { get; set; }


	/// <summary>
	/// Gibt an, ob schon initialisiert wurde.
	/// </summary>
	public bool IsInitialized => DesignState != null;

	public IPatternProjectData PatternProjectData => DesignState.SinglePattern.PatternProject;

	/// <summary>
	/// True only while a debugger is attached and the current OS user name equals one fixed string.
	/// </summary>
	public static bool IsInvolvedUserAndDebugging
	{
		get
		{
			var username = Environment.UserName;
			return username.Equals("devuser") && System.Diagnostics.Debugger.IsAttached;
		}
	}


	/// <summary>
	/// Width the inserted start actually covers for one tube: the tube span widened by doubling,
	/// narrowed by inverse doubling and widened by the overhang (CntExcessWidth) of the start and
	/// end segments chosen for it. A tube that has no copy instructions yields
	/// PhxSpan&lt;int&gt;.Empty.
	/// </summary>
	private PhxSpan<int> GetRangeOfTube(KwStartTubeData kwStartTubeData)
	{
		if (!copyInstructions.Any(a => a.TubaData == kwStartTubeData))
		{
			return PhxSpan<int>.Empty;
		}

		var modified = kwStartTubeData.TubeSpan;
		// Doubling widths count twice per side, and only when a doubling element key or id is set.
		// Example: TubeSpan (100,40) with left 3 and right 2 becomes (94,50).
		if (kwStartTubeData.StartData.UseDoubling)
		{
			if (!kwStartTubeData.StartData.DoublingElementKeyOrId.IsEmpty)
			{
				modified.Count += kwStartTubeData.StartData.DoublingWidthLeft * 2;
				modified.Start -= kwStartTubeData.StartData.DoublingWidthLeft * 2;
				modified.Count += kwStartTubeData.StartData.DoublingWidthRight * 2;
			}
		}

		// Inverse doubling shrinks the span the same way: twice the width on each side.
		if (kwStartTubeData.StartData.UseInverseDoubling)
		{
			modified.Count -= kwStartTubeData.StartData.InverseDoublingWidthLeft * 2;
			modified.Start += kwStartTubeData.StartData.InverseDoublingWidthLeft * 2;
			modified.Count -= kwStartTubeData.StartData.InverseDoublingWidthRight * 2;
		}

		var instrucitons = copyInstructions.Where(ci => ci.TubaData == kwStartTubeData).ToArray();
		// FirstOrDefault on this struct list gives a default instruction whose SourceSegment is
		// null when a kind is missing, so a missing start or end segment adds an excess of 0.
		var startSegment = instrucitons.FirstOrDefault(ci => ci.SourceSegment.RepeatSegmentKind == RepeatSegmentKind.StartSegment).SourceSegment;
		var repSegment = instrucitons.FirstOrDefault(ci => ci.SourceSegment.RepeatSegmentKind == RepeatSegmentKind.RepetitionSegment).SourceSegment;
		var endSegment = instrucitons.FirstOrDefault(ci => ci.SourceSegment.RepeatSegmentKind == RepeatSegmentKind.EndSegment).SourceSegment;
		var startExcessWidth = startSegment?.CntExcessWidth ?? 0;
		var endExcessWidth = endSegment?.CntExcessWidth ?? 0;

		// The segment that sits on the left side decides which overhang extends Start. Continuing
		// the example with left-to-right segments, a start excess of 2 and an end excess of 1,
		// (94,50) becomes (92,53).
		if (repSegment.RepeatDirection == RepeatDirection.LeftToRight)
		{
			modified.Start -= startExcessWidth;
			modified.Count += startExcessWidth;
			modified.Count += endExcessWidth;
		}
		else
		{
			modified.Start -= endExcessWidth;
			modified.Count += endExcessWidth;
			modified.Count += startExcessWidth;
		}

		return modified;
	}


	/// <summary>
	/// Inserts start type numberOfStart into the design rows below tube group numberOfStart and
	/// returns false if the setup checks fail. Steps: build tube infos, map module rows onto design
	/// rows, lay out segments per tube, copy needle data, resolve doubling elements, apply
	/// narrowing and widening, cut the length-compensation form, insert form data, then publish the
	/// messages.
	/// </summary>
	public bool InsertStartForShortTubulars(int numberOfStart)
	{
		if (!IsInitialized)
		{
			return false;
		}

		// Index 0 is rejected, and the same index must also be valid for StartTypeDataList; it is
		// used unchanged to pick the tube group from StartTubesOrderedByRow.
		if (numberOfStart == 0 || numberOfStart >= StartTypeDataList.Count)
		{
			return false;
		}

		var startType = StartTypeDataList[numberOfStart];
		var startElementModule = GetLocalizedStartModule(startType);
		var minWaist = startType.MinimalWaistHeight;
		// The field is passed as the out argument, so after this call it holds the newly read
		// segments whether or not the check passes.
		if (!GetAndCheckShortTubularStartModuleSegments(startElementModule, out segments))
		{
			return false;
		}

		// Messages from this run are buffered here and added to evidenceMessages only when the run
		// reaches its end; the form step adds its own messages directly.
		var localEvidenceMessages = new List<EvidenceMessage>();

		var replaceStart = DependencyInjectionFactory.GetInstance<IReplaceStart>();

		var tubeData = StartTubesOrderedByRow[numberOfStart];
		var patternRow = tubeData.Key;
		// Positions of all form pieces in the pattern; ExecuteCopyInstructions uses them to find
		// the suspend-flag span for each tube.
		var allFormPieces = DependencyInjectionFactory.GetInstance<IKwFormPiecePatternHanding>().GetAllFormPiecePositionInfos(DesignState.SinglePattern, DesignState, true, false);

		// A group whose start row is row 0 has no design rows below it to map the module onto.
		if (patternRow.RowIndex == 0)
		{
			return false;
		}

		var tubeInfosOfTubesToInsertIn = new List<IReplaceStart.TubeInfo>(0);

		// The indent level is zeroed while tube infos are built and modified, and restored
		// afterwards.
		var tmpReset = Debug.IndentLevel;
		Debug.IndentLevel = 0;
		foreach (var singleTubeData in tubeData)
		{
			// Starten ab pattern row
			var checkRow = patternRow;
			// bis zu: (wenn in dieser Reihe KwLayer == 1) || (wenn in dieser Reihe KwLayer == 0)
			var fromRow = DesignState.Rows.FirstOrDefault(_row =>
				_row.RowIndex >= checkRow.RowIndex
				&& _row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer == KwLayer.L1);

			var toRow = DesignState.Rows.FirstOrDefault(_row =>
				_row.RowIndex >= checkRow.RowIndex
				&& _row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer == KwLayer.L0);

			var tubeInfos = replaceStart.CreateTubeInfos(DesignState, fromRow, toRow, singleTubeData.TubeSpan);

			// Indices continue after the highest index so far. Example: if the first tube's infos
			// come back as 0 and 1 they become 1 and 2, and a second tube's infos 0 and 1 then
			// become 3 and 4.
			var tubeIndex = tubeInfosOfTubesToInsertIn.Any() ? tubeInfosOfTubesToInsertIn.Max(info => info.Index) : 0;
			tubeInfos.ForEach(info => info.Index += tubeIndex + 1);

			tubeInfosOfTubesToInsertIn.AddRange(tubeInfos);
		}

		// StartTubeKindList runs parallel to the full StartTubeDataList, so each tube's kind is
		// looked up by its position in that full list, not in the group.
		var tmpList = StartTubeDataList.ToList();
		var startTubeKinds = startType.StartTubeKindList;
		var startTubeKindsRelevantForStartReplace = tubeData
			.Select(a => startTubeKinds[tmpList.IndexOf(a)])
			.ToList();
		replaceStart.ModifyTubeInfosOfPatternWithStartTubeData(tubeInfosOfTubesToInsertIn, tubeData.ToList(), startTubeKindsRelevantForStartReplace);
		Debug.IndentLevel = tmpReset;

		var allRowsForInsert = GetAllExecuteDesignRows(startElementModule);

		bool hasMinWaist = allRowsForInsert.Any(IsMinimumWaistband);
		// HandleRow fills workingRowList from here on, and the later steps in this method read it.
		workingRowList.Clear();
		Debug.IndentLevel++;
		// With a minimum waistband the module is laid down in four steps, without one in two.
		// Every step walks its module rows from last to first while checkPatternRowIndex moves
		// down from the row below the start row.
		if (hasMinWaist)
		{
			int checkPatternRowIndex = patternRow.RowIndex - 1;
			string sInfo = "Schritt 1";
			// Step 1 places the module rows from the first waistband row to the module's end,
			// stopping early if design row 0 is passed.
			var reopenRow = allRowsForInsert.First(IsMinimumWaistband);
			var reopenIndex = allRowsForInsert.ToArray().IndexOf(reopenRow);
			IRowData[] rows = allRowsForInsert.Skip(reopenIndex).ToArray();
			for (int index = rows.Length - 1; index >= 0 && checkPatternRowIndex >= 0; index--)
			{
				var startElementModuleRow = rows[index];
				var designStateRow = DesignState.GetRowByIndex(checkPatternRowIndex);
				checkPatternRowIndex = HandleRow(designStateRow, startElementModuleRow, tubeData, sInfo, 1);
			}

			sInfo = "Schritt 2";
			// Step 2 repeats the waistband rows, which Step 1 already placed once, until they
			// appear MinimalWaistHeight times in all.
			IRowData[] waistbandRows = allRowsForInsert.Where(row => IsMinimumWaistband(row)).ToArray();
			for (var i = 0; i < minWaist - 1; i++)
			{
				for (var index = waistbandRows.Length - 1; index >= 0; index--)
				{
					var startElementModuleRow = waistbandRows[index];
					var designStateRow = DesignState.GetRowByIndex(checkPatternRowIndex);
					checkPatternRowIndex = HandleRow(designStateRow, startElementModuleRow, tubeData, sInfo, 2);
				}
			}

			sInfo = "Schritt 3";
			// Step 3 places the rows strictly between the last length-compensation row and the
			// first waistband row. Enumerable.Last throws when the module has no
			// length-compensation row, so such a row must exist.
			var minWaistRow = allRowsForInsert.First(IsMinimumWaistband);
			var gaugeRow = allRowsForInsert.Last(IsLengthCompensation);

			var minWaistIndex = allRowsForInsert.ToArray().IndexOf(minWaistRow);
			var gaugeRowIndex = allRowsForInsert.ToArray().IndexOf(gaugeRow);
			// Example: first waistband row at index 7 and last length-compensation row at 4 give
			// count 2, which takes indices 5 and 6.
			var count = minWaistIndex - gaugeRowIndex - 1;
			var rowsForLengthCompensation = allRowsForInsert.Skip(gaugeRowIndex + 1).Take(count).ToArray();
			for (var index = rowsForLengthCompensation.Length - 1; index >= 0; index--)
			{
				var startElementModuleRow = rowsForLengthCompensation[index];
				var designStateRow = DesignState.GetRowByIndex(checkPatternRowIndex);
				checkPatternRowIndex = HandleRow(designStateRow, startElementModuleRow, tubeData, sInfo, 3);
			}

			sInfo = "Schritt 4";
			// Step 4 repeats the module's first rows through its last length-compensation row
			// until the design rows below row 0 are reached, so the height of the compensation
			// depends on how far the start row is from the bottom.
			var gaugeRowEnd = allRowsForInsert.Last(IsLengthCompensation);
			var gaugeRowEndIndex = allRowsForInsert.ToArray().IndexOf(gaugeRowEnd);
			var rowsForLengthCompensationEnd = allRowsForInsert.Take(gaugeRowEndIndex + 1).ToArray();

			while (checkPatternRowIndex >= 0)
			{
				for (var index = rowsForLengthCompensationEnd.Length - 1; index >= 0; index--)
				{
					var startElementModuleRow = rowsForLengthCompensationEnd[index];
					var designStateRow = DesignState.GetRowByIndex(checkPatternRowIndex);
					checkPatternRowIndex = HandleRow(designStateRow, startElementModuleRow, tubeData, sInfo, 4);
				}
			}
		}
		else
		{
			// Without a waistband, Step 1 places the rows after the last length-compensation row
			// and Step 2 repeats the leading block through that row down to row 0, as in Step 4
			// above.
			int checkPatternRowIndex = patternRow.RowIndex - 1;
			string sInfo = "Ohne Bund, Schritt 1";
			var gaugeRowEnd = allRowsForInsert.Last(IsLengthCompensation);
			var gaugeRowEndIndex = allRowsForInsert.ToArray().IndexOf(gaugeRowEnd);
			var reopenRow = allRowsForInsert.Skip(gaugeRowEndIndex + 1).ToArray();
			for (int index = reopenRow.Length - 1; index >= 0 && checkPatternRowIndex >= 0; index--)
			{
				var startElementModuleRow = reopenRow[index];
				var designStateRow = DesignState.GetRowByIndex(checkPatternRowIndex);
				checkPatternRowIndex = HandleRow(designStateRow, startElementModuleRow, tubeData, sInfo, 1);
			}

			sInfo = "Ohne Bund, Schritt 2";
			var endGaugeRow = allRowsForInsert.Last(IsLengthCompensation);
			var endGaugeIndex = allRowsForInsert.ToArray().IndexOf(endGaugeRow);
			var rowsForLengthCompensationEnd = allRowsForInsert.Take(endGaugeIndex + 1).ToArray();
			while (checkPatternRowIndex >= 0)
			{
				for (var index = rowsForLengthCompensationEnd.Length - 1; index >= 0; index--)
				{
					var startElementModuleRow = rowsForLengthCompensationEnd[index];
					var designStateRow = DesignState.GetRowByIndex(checkPatternRowIndex);
					checkPatternRowIndex = HandleRow(designStateRow, startElementModuleRow, tubeData, sInfo, 2);
				}
			}
		}

		// Instructions are rebuilt for this group only, so GetRangeOfTube returns Empty for tubes
		// of other groups from now on.
		copyInstructions.Clear();

		// Position of the tube within the group, matched against each segment's InsideShapeIndex.
		int iTubeData = 0;
		foreach (var kwStartTubeData in tubeData)
		{
			// Inclusive column bounds of the tube after doubling (widening) and inverse doubling
			// (narrowing), both counting twice the configured width per side.
			var startX = kwStartTubeData.TubeSpan.Start;
			var endX = kwStartTubeData.TubeSpan.Start + kwStartTubeData.TubeSpan.Count - 1;
			if (kwStartTubeData.StartData.UseDoubling)
			{
				startX -= kwStartTubeData.StartData.DoublingWidthLeft * 2;
				endX += kwStartTubeData.StartData.DoublingWidthRight * 2;
			}

			if (kwStartTubeData.StartData.UseInverseDoubling)
			{
				startX += kwStartTubeData.StartData.InverseDoublingWidthLeft * 2;
				endX -= kwStartTubeData.StartData.InverseDoublingWidthRight * 2;
			}

			Debug.IndentLevel++;

			var filteredSegments = segments
				.Where(segment => segment.InsideShapeIndex == iTubeData && segment.ShapeStatus != ShapeStatus.Outside)
				.ToArray();

			IRepeatSegment startSegment = filteredSegments.FirstOrDefault(segment => segment.RepeatSegmentKind == RepeatSegmentKind.StartSegment);

			IRepeatSegment repSegment = filteredSegments.FirstOrDefault(segment => segment.RepeatSegmentKind == RepeatSegmentKind.RepetitionSegment);

			// A tube without a repetition segment gets no instructions at all, so GetRangeOfTube
			// later returns Empty for it.
			if (repSegment == null)
			{
				Debug.IndentLevel--;
				continue;
			}

			// überlegenen try adapt letztes kleineres zu konnte das letzte nicht eingesetzt werden, weil die Anzahl überzählig ist
			int cntRepMin = 0;
			IRepeatSegment endAdaptSelected = null;
			// The first end segment is chosen that leaves a width divisible by the repetition
			// width. Example: startX 10 and endX 59 give width 50; a start segment of Count 6 with
			// excess 2 uses 4 and an end segment of Count 5 with excess 1 uses 4, which leaves 42
			// = 7 × 6, so cntRepMin is 7.
			foreach (var segment in filteredSegments.Where(segment => segment.RepeatSegmentKind == RepeatSegmentKind.EndSegment))
			{
				var totalWidth = endX - startX + 1;
				var remainingWidth = startSegment != null ? totalWidth - (startSegment.Count - startSegment.CntExcessWidth) - (segment.Count - segment.CntExcessWidth) : totalWidth - (segment.Count - segment.CntExcessWidth);
				if ((remainingWidth % repSegment.Count) != 0)
				{
					continue;
				}

				cntRepMin = remainingWidth / repSegment.Count;
				endAdaptSelected = segment;
				break;
			}

			// No end segment fits, so a message reports the leftover width. Example: (50 − 4) % 6
			// = 4. cntRepMin stays 0, so the repetition instruction below copies nothing.
			if (endAdaptSelected == null)
			{
				var totalWidth = endX - startX + 1;
				var adapt = 0;
				if (startSegment != null)
				{
					adapt = startSegment.Count - startSegment.CntExcessWidth;
				}

				var endBreakWidth = (totalWidth - adapt) % repSegment.Count;
				var startEndPosition = kwStartTubeData.TubeSpan.Start + kwStartTubeData.TubeSpan.Count - endBreakWidth;

				var breakLeft = DesignState.GetColumnByIndex(startEndPosition).ColumnId;
				var breakRight = DesignState.GetColumnByIndex(startEndPosition + endBreakWidth).ColumnId;

				// The marked rectangle spans the first and last mapped design rows, which needs
				// workingRowList to be non-empty.
				var breakTop = workingRowList.Last().ClonedRow.RowId;
				var breakBottom = workingRowList.First().ClonedRow.RowId;

				var msg = new KWS_KwStartNoCompatibleEndSegmentForShortTubeMessage(endBreakWidth, DesignState, new List<string>());
				var query = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>().SearchRectangleById(breakLeft, breakTop, breakRight, breakBottom);
				msg.BackReferenceStateSelections.SelectionQueries.Add(query);
				msg.PinPositions.Add((breakLeft, breakTop, null));

				localEvidenceMessages.Add(msg);
				Debug.IndentLevel--;
			}

			// posX is the next free target column. Left to right, the start segment hangs its
			// excess over the left edge, the repetitions follow, and the end segment closes on the
			// right.
			int posX = startX;
			// Continuing the example: the start segment goes to 8 to 13, seven repetitions to 14
			// to 55, and the end segment to 56 to 60, with its one excess column past endX 59.
			if (repSegment.RepeatDirection == RepeatDirection.LeftToRight)
			{
				if (startSegment != null)
				{
					if (startSegment.CntExcessWidth > 0)
					{
						posX -= startSegment.CntExcessWidth;
					}

					int targetX0 = posX;
					int sourceX1 = startSegment.StartPosition;
					int count = startSegment.Count;
					copyInstructions.Add(new CopyInstruction(targetX0, sourceX1, count, 1, "S> " + iTubeData + $".Tube")
					{
						SourceSegment = startSegment,
						TubaData = kwStartTubeData
					});
					posX += count;
				}

				int targetX = posX;
				int sourceX = repSegment.StartPosition;
				int count1 = repSegment.Count;
				int copyCount = cntRepMin;
				copyInstructions.Add(new CopyInstruction(targetX, sourceX, count1, copyCount, "R> " + iTubeData + $".Tube")
				{
					SourceSegment = repSegment,
					TubaData = kwStartTubeData
				});
				posX += count1 * copyCount;

				if (endAdaptSelected != null)
				{
					int target = posX;
					int source = endAdaptSelected.StartPosition;
					int count3 = endAdaptSelected.Count;
					copyInstructions.Add(new CopyInstruction(target, source, count3, 1, "E> " + iTubeData + $".Tube")
					{
						SourceSegment = endAdaptSelected,
						TubaData = kwStartTubeData
					});
					posX = posX + (count3 - endAdaptSelected.CntExcessWidth);
				}
			}
			else
			{
				// Right to left mirrors the layout: the end segment overhangs the left edge, then
				// come the repetitions and the start segment on the right.
				if (endAdaptSelected != null)
				{
					if (endAdaptSelected.CntExcessWidth > 0)
					{
						posX -= endAdaptSelected.CntExcessWidth;
					}

					int target1 = posX;
					int source1 = endAdaptSelected.StartPosition;
					int count3 = endAdaptSelected.Count;
					copyInstructions.Add(new CopyInstruction(target1, source1, count3, 1, "E< " + iTubeData + $".Tube")
					{
						SourceSegment = endAdaptSelected,
						TubaData = kwStartTubeData
					});
					posX += count3;
				}

				int target2 = posX;
				int sourceX2 = repSegment.StartPosition;
				int count4 = repSegment.Count;
				int copyCount3 = cntRepMin;
				copyInstructions.Add(new CopyInstruction(target2, sourceX2, count4, copyCount3, "R< " + iTubeData + $".Tube")
				{
					SourceSegment = repSegment,
					TubaData = kwStartTubeData
				});
				posX += count4 * copyCount3;

				if (startSegment != null)
				{
					int targetX3 = posX;
					int sourceX3 = startSegment.StartPosition;
					int count5 = startSegment.Count;
					copyInstructions.Add(new CopyInstruction(targetX3, sourceX3, count5, 1, "S< " + iTubeData + $".Tube")
					{
						SourceSegment = startSegment,
						TubaData = kwStartTubeData
					});
					posX += count5;
					if (startSegment.CntExcessWidth > 0)
					{
						posX -= startSegment.CntExcessWidth;
					}
				}
			}

			Debug.IndentLevel--;
			iTubeData++;
		}

		// Without any instruction no needle data is copied, and workingRowList stays as HandleRow
		// left it.
		if (copyInstructions.Count > 0)
		{
			ExecuteCopyInstructions(startElementModule, allFormPieces);
		}


		// A doubling element given by id is resolved. Lookup failures and elements with a negative
		// ValidOfVersion add a message, an element from the database is first localized into the
		// project's module collection, and in both valid cases the id is replaced by the element's
		// unflagged key.
		var routines = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
		routines.State = DesignState;
		foreach (var startTubeData in tubeData)
		{
			var startData = startTubeData.StartData;
			if (startData.UseDoubling)
			{
				if (!startData.DoublingElementKeyOrId.IsId)
				{
					continue;
				}

				var routineResult = routines.GetKeDataFromGuid(startData.DoublingElementKeyOrId.Id, out var moduleData);
				switch (routineResult)
				{
				case KeFromDbReturnValue.KeFoundButInvalid:
				case KeFromDbReturnValue.KeIsFromM1:
				case KeFromDbReturnValue.KeNotFound:
					localEvidenceMessages.Add(new RST_DoublingNotCheckedOrInvalidMessage());
					break;
				case KeFromDbReturnValue.KeIsFromDB:
				{
					if (moduleData.MetaData.ValidOfVersion < 0)
					{
						localEvidenceMessages.Add(new RST_DoublingNotCheckedOrInvalidMessage());
						break;
					}

					// The transaction is paused only around the localization, and the key
					// replacement below runs after it resumes.
					TransactionManagerInstance.PauseTransaction();
					DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(moduleData, DesignState.PatternProject.ModuleCollection, out var localizedData);
					TransactionManagerInstance.ResumeTransaction();

					startData.DoublingElementKeyOrId = new UnionKeKeyOrId(
						localizedData.Module.Key.UnFlaggedKey,
						startData.DoublingElementKeyOrId.KnittingTechnology,
						startData.DoublingElementKeyOrId.MirrorKind);
					break;
				}
				case KeFromDbReturnValue.KeIsLocalized:
					if (moduleData.MetaData.ValidOfVersion < 0)
					{
						localEvidenceMessages.Add(new RST_DoublingNotCheckedOrInvalidMessage());
						break;
					}

					startData.DoublingElementKeyOrId = new UnionKeKeyOrId(
						moduleData.Key.UnFlaggedKey,
						startData.DoublingElementKeyOrId.KnittingTechnology,
						startData.DoublingElementKeyOrId.MirrorKind);
					break;
				}
			}
		}

		// The inverse doubling element goes through the same resolution with its own message type.
		foreach (var startTubeData in tubeData)
		{
			var startData = startTubeData.StartData;
			if (startData.UseInverseDoubling)
			{
				if (!startData.InverseDoublingElementKeyOrId.IsId)
				{
					continue;
				}

				var routineResult = routines.GetKeDataFromGuid(startData.InverseDoublingElementKeyOrId.Id, out var moduleData);
				switch (routineResult)
				{
				case KeFromDbReturnValue.KeFoundButInvalid:
				case KeFromDbReturnValue.KeIsFromM1:
				case KeFromDbReturnValue.KeNotFound:
					localEvidenceMessages.Add(new RST_InversDoublingNotCheckedOrInvalidMessage());
					break;
				case KeFromDbReturnValue.KeIsFromDB:
				{
					if (moduleData.MetaData.ValidOfVersion < 0)
					{
						localEvidenceMessages.Add(new RST_InversDoublingNotCheckedOrInvalidMessage());
						break;
					}

					TransactionManagerInstance.PauseTransaction();
					DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(moduleData, DesignState.PatternProject.ModuleCollection, out var localizedData);
					TransactionManagerInstance.ResumeTransaction();

					startData.InverseDoublingElementKeyOrId = new UnionKeKeyOrId(
						localizedData.Module.Key.UnFlaggedKey,
						startData.InverseDoublingElementKeyOrId.KnittingTechnology,
						startData.InverseDoublingElementKeyOrId.MirrorKind);
					break;
				}
				case KeFromDbReturnValue.KeIsLocalized:
					if (moduleData.MetaData.ValidOfVersion < 0)
					{
						localEvidenceMessages.Add(new RST_InversDoublingNotCheckedOrInvalidMessage());
						break;
					}

					startData.InverseDoublingElementKeyOrId = new UnionKeKeyOrId(
						moduleData.Key.UnFlaggedKey,
						startData.InverseDoublingElementKeyOrId.KnittingTechnology,
						startData.InverseDoublingElementKeyOrId.MirrorKind);
					break;
				}
			}
		}

		// eigentliche Dehnungen
		for (int i = 0; i < tubeInfosOfTubesToInsertIn.Count; i++)
		{
			// The i-th tube info is paired with the i-th tube of the group and the i-th kind, so
			// this assumes one tube info per tube. ShortTube kinds get no narrowing or widening.
			if (startTubeKindsRelevantForStartReplace[i] == KwStartTubeKind.ShortTube)
			{
				continue;
			}

			var tubeInfo = tubeInfosOfTubesToInsertIn[i];
			var kwTubeData = tubeData.ToList()[i];
			var doublingLeft = kwTubeData.StartData.DoublingWidthLeft * 2;
			var doublingRight = kwTubeData.StartData.DoublingWidthRight * 2;

			var doublingINvLeft = kwTubeData.StartData.InverseDoublingWidthLeft * 2;
			var doublingINvRight = kwTubeData.StartData.InverseDoublingWidthRight * 2;
			var hasDoubling = kwTubeData.StartData.UseDoubling && ((doublingLeft > 0) || (doublingRight > 0));
			var hasInvDoubling = kwTubeData.StartData.UseInverseDoubling && ((doublingINvLeft > 0) || (doublingINvRight > 0));
			// A tube with both doubling and inverse doubling widths gets neither; otherwise
			// doubling sets multiple narrowing and inverse doubling sets multiple widening from
			// the start row.
			if (hasDoubling && hasInvDoubling)
				continue;

			if (hasDoubling)
				replaceStart.SetMultiNarrowingKw(patternRow, kwTubeData.StartData, false, startElementModule, tubeInfo);

			if (hasInvDoubling)
				replaceStart.SetMultiWideningKw(patternRow, kwTubeData.StartData, true, startElementModule, tubeInfo);
		}

		// Runs after the copy step because it needs copyInstructions (for GetRangeOfTube) and the
		// workingRowList mapping.
		CalculateFormForLengthCompensation(tubeInfosOfTubesToInsertIn, tubeData);

		for (int i = 0; i < tubeInfosOfTubesToInsertIn.Count; i++)
		{
			var kwTubeData = tubeData.ToList()[i];

			// Form data is inserted over each tube's covered range; a tube without instructions
			// passes an empty range.
			var rangeOfTube = GetRangeOfTube(kwTubeData);
			replaceStart.InsertFormDataForStart(DesignState, startType.StartElementKeyOrId!.Value.Key, rangeOfTube);
		}


		// Local messages join the shared list only here, after all steps of the run are done.
		AddMessages(localEvidenceMessages);

		Debug.IndentLevel--;
		return true;
	}


	private void AddMessages(List<EvidenceMessage> localEvidenceMessages)
	{
		evidenceMessages.AddRange(localEvidenceMessages);
	}

	private void AddMessage(EvidenceMessage localEvidenceMessage)
	{
		evidenceMessages.Add(localEvidenceMessage);
	}


	/// <summary>
	/// Cuts stepped side areas into the mapped length-compensation rows of each tube with a
	/// non-zero WidthReduction. Each step narrows the area by a repeating pattern of column offsets
	/// until the tube has narrowed by its width reduction.
	/// </summary>
	private void CalculateFormForLengthCompensation(List<IReplaceStart.TubeInfo> tubeInfosOfTubesToInsertIn, IGrouping<IRowData, KwStartTubeData> tubesToInsertIn)
	{
		var machineData = PatternProjectData.PatternCollection.MachineData;
		var gaugeId = machineData.Attrib.Gauges.GaugeId;
		// The machine gauge id selects a pair from paramLengthCompensation, and an unknown gauge
		// falls back to (2, 10). The first value picks the offset pattern length and the step
		// factor, the second is the count of rows left untouched at the start.
		if (!paramLengthCompensation.TryGetValue(gaugeId, out var values))
		{
			values = (2, 10);
		}

		List<int> lengthCompensationWidth = null;
		List<int> lengthCompensationLength = null;
		// The patterns are read from the end, so for value 2 the right edge moves in by 0, 0, 1, 2
		// and the left edge by 0, 1, 2, 2 over four rows. A first value other than 2, 3 or 4
		// leaves both lists null and nothing is done.
		switch (values.LengthReplacementLength)
		{
		case 2:
			lengthCompensationWidth = new List<int> { 2, 1, 0, 0 };
			lengthCompensationLength = new List<int> { 2, 2, 1, 0 };
			break;
		case 3:
			lengthCompensationWidth = new List<int> { 2, 1, 0, 0, 0, 0 };
			lengthCompensationLength = new List<int> { 2, 2, 1, 0, 0, 0 };
			break;
		case 4:
			lengthCompensationWidth = new List<int> { 2, 1, 0, 0, 0, 0, 0, 0 };
			lengthCompensationLength = new List<int> { 2, 2, 1, 0, 0, 0, 0, 0 };
			break;
		}

		if (lengthCompensationWidth != null)
		{
			for (int tubeInfosOfTubesIndex = 0; tubeInfosOfTubesIndex < tubeInfosOfTubesToInsertIn.Count; tubeInfosOfTubesIndex++)
			{
				var kwTubeData = tubesToInsertIn.ToList()[tubeInfosOfTubesIndex];

				var rangeOfTube = GetRangeOfTube(kwTubeData);
				// Only tubes with a WidthReduction are shaped; its sign is ignored.
				var absWidthReduction = Math.Abs(kwTubeData.WidthReduction);
				if (absWidthReduction == 0)
					continue;

				var hasBorderLeft = false;
				var hasBorderRight = false;
				var hasGapLeft = false;
				var hasGapRight = false;
				// Position in the full tube list decides which sides get cut: the first tube only
				// on the left side, the last only on the right, and all others on both. A single
				// tube counts as first.
				var currentTubeIndex = StartTubeDataList.ToArray().IndexOf(kwTubeData);
				if (currentTubeIndex == 0)
				{
					hasBorderLeft = true;
					hasGapLeft = true;
				}
				else if (currentTubeIndex == StartTubeDataList.Count - 1)
				{
					hasBorderRight = true;
					hasGapRight = true;
				}

				if ((hasBorderRight == false) && (hasBorderLeft == false))
				{
					hasGapLeft = true;
					hasGapRight = true;
				}

				var spaceBetweenFormBorders = rangeOfTube.Count;
				// maxPosition2Replacement works out to absWidthReduction under integer division.
				// Example: count 53 and reduction 5 give 26 − 5 = 21 and then 26 − 21 = 5.
				var maxPosition = spaceBetweenFormBorders / 2 - absWidthReduction;
				var skipRowsPercentage = kwTubeData.SkipRowsPercentage;
				var totalLengthCompensations = workingRowList.Select(tuple => tuple.BasicRow).Count(IsLengthCompensation);
				// Rows skipped by percentage are rounded down to an even count. Example: 40 rows
				// at 33 % give 13.2, then 13, then 12.
				var skipForLengthCompensation = (int)(totalLengthCompensations * skipRowsPercentage / 100.0d);
				skipForLengthCompensation -= skipForLengthCompensation % 2; //ungeraden auf geraden Wert abrunden
				var maxPosition2Replacement = spaceBetweenFormBorders / 2 - maxPosition;

				// Mindestzeilenabstand zwischen unterstem FormTube und letzter LineReplacement
				var minRows = values.LengthReplacementWidth;
				var minRows2Replacement = values.LengthReplacementLength;

				// There are too few rows for untouched rows on both ends plus all steps. Example:
				// with gauge pair (2,7), 40 − 12 − 14 − 5·2·2 = −6, so a message is added, but
				// shaping still goes on.
				if (totalLengthCompensations - skipForLengthCompensation - (minRows * 2) - (maxPosition2Replacement * minRows2Replacement * 2) < 0)
				{
					// The group's index also picks the start type, as in
					// InsertStartForShortTubulars.
					var indexOfKwStartTubeData = StartTubesOrderedByRow.IndexOf(tubesToInsertIn);
					var msg = new KWS_KwStartTooSmallRowDifferenceBetweenFirstRowOfTubularAndBaselineMessage(GetLocalizedStartModule(StartTypeDataList[indexOfKwStartTubeData]).MetaData.Name, kwTubeData.StartTubeName, DesignState, new List<string>());
					var builder = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
					var top = DesignState.FirstRow.RowId;
					var bottom = GetPreviousDesignRow(tubesToInsertIn.Key).RowId;
					var left = DesignState.GetColumnByIndex(rangeOfTube.Start).ColumnId;
					var right = DesignState.GetColumnByIndex(rangeOfTube.Start + rangeOfTube.Count - 1).ColumnId;
					var query = builder.SearchRectangleById(left, top, right, bottom);
					msg.BackReferenceStateSelections.SelectionQueries.Add(query);
					msg.PinPositions.Add((left, top, null));
					AddMessage(msg);
				}

				Debug.IndentLevel++;
				var lengthRows = new List<(IRowData Row, PhxSpan<int> PlushSpan, PhxSpan<int> LeftSpan, PhxSpan<int> RightSpan)>();
				// posHalf is the uncut area that shrinks step by step, posLength counts completed
				// edge cycles, and the current spans are reused for rows that only repeat the last
				// shape.
				var lengthCompensationValue = minRows;
				var posLength = 0;
				var posHalf = rangeOfTube;
				var lengthCompensationWidthIndex = lengthCompensationWidth.Count - 1;
				var lengthCompensationLengthIndex = lengthCompensationLength.Count - 1;
				var lengthCompensationLengthMax = lengthCompensationLength.Max();
				var lengthCompensationWidthMax = lengthCompensationWidth.Max();
				var currentPlushSpan = PhxSpan<int>.Empty;
				var currentLeftSpan = PhxSpan<int>.Empty;
				var currentRightSpan = PhxSpan<int>.Empty;

				foreach ((IRowData basicRow, IRowData clonedRow, _) in workingRowList)
				{
					if (!IsLengthCompensation(basicRow))
					{
						continue;
					}

					// With a skip percentage set, rows already flagged as suspended simply repeat
					// the current shape.
					if (kwTubeData.SkipRowsPercentage != 0 && IsSuspend(clonedRow))
					{
						lengthRows.Add((clonedRow, currentPlushSpan, currentLeftSpan, currentRightSpan));
					}
					else if (lengthCompensationValue > 0)
					{
						// The first minRows length-compensation rows stay uncut.
						lengthCompensationValue--;
					}
					else if (maxPosition >= posHalf.Count / 2)
					{
						// Once the uncut half is no wider than maxPosition, each further row
						// repeats the last shape.
						lengthRows.Add((clonedRow, currentPlushSpan, currentLeftSpan, currentRightSpan));
					}
					else if (posLength >= maxPosition2Replacement)
					{
						// After absWidthReduction edge cycles the narrowing is complete, and later
						// rows repeat the last shape.
						lengthRows.Add((clonedRow, currentPlushSpan, currentLeftSpan, currentRightSpan));
					}
					else
					{
						// This row's uncut area starts from posHalf and takes the next offset of
						// each active side. The cut-off columns between the tube range and the new
						// edges become the side spans.
						var rangeLengthArea = posHalf;
						var rangeWidthLeft = PhxSpan<int>.Empty;
						var rangeWidthRight = PhxSpan<int>.Empty;


						if (hasGapRight && (lengthCompensationLengthIndex >= 0))
						{
							rangeLengthArea = new PhxSpan<int>(rangeLengthArea.Start + lengthCompensationLength[lengthCompensationLengthIndex], rangeLengthArea.Count - lengthCompensationLength[lengthCompensationLengthIndex]);
							rangeWidthLeft = new PhxSpan<int>(rangeOfTube.Start, posHalf.Start + lengthCompensationLength[lengthCompensationLengthIndex] - rangeOfTube.Start);
							lengthCompensationLengthIndex -= 1;
						}

						if (hasGapLeft && (lengthCompensationWidthIndex >= 0))
						{
							rangeLengthArea = new PhxSpan<int>(rangeLengthArea.Start, rangeLengthArea.Count - lengthCompensationWidth[lengthCompensationWidthIndex]);
							rangeWidthRight = new PhxSpan<int>(rangeLengthArea.Start + rangeLengthArea.Count, rangeOfTube.Start + rangeOfTube.Count - rangeLengthArea.Start - rangeLengthArea.Count);

							lengthCompensationWidthIndex -= 1;
						}

						// Only rows that get at least one side span are recorded, and they update
						// the current shape for later rows.
						if ((rangeWidthLeft != PhxSpan<int>.Empty) || (rangeWidthRight != PhxSpan<int>.Empty))
						{
							currentPlushSpan = rangeLengthArea;
							currentLeftSpan = rangeWidthLeft;
							currentRightSpan = rangeWidthRight;


							lengthRows.Add((clonedRow, currentPlushSpan, currentLeftSpan, currentRightSpan));
						}

						// After a full pattern the offsets restart, but posHalf moves in by the
						// largest offset. Example: left edges at posHalf.Start 92 go 92, 93, 94,
						// 94, then 94, 95, 96, 96. With both sides active posLength grows by 2 per
						// cycle.
						if (lengthCompensationLengthIndex < 0)
						{
							posHalf.Start = posHalf.Start + lengthCompensationLengthMax;
							posHalf.Count = posHalf.Count - lengthCompensationLengthMax;
							lengthCompensationLengthIndex = lengthCompensationLength.Count - 1;
							posLength += 1;
						}

						if (lengthCompensationWidthIndex < 0)
						{
							posHalf.Count = posHalf.Count - lengthCompensationWidthMax;
							lengthCompensationWidthIndex = lengthCompensationWidth.Count - 1;
							posLength += 1;
						}
					}
				}

				// The side spans of each recorded row are cleared to plain K needles with empty
				// colors, empty element keys and 0xFFFF offsets, visible transparency and the Nop
				// symbol; the suspend flag is kept only on rows that already had it.
				foreach ((IRowData Row, PhxSpan<int> PlushSpan, PhxSpan<int> LeftSpan, PhxSpan<int> RightSpan) in lengthRows)
				{
					var row = Row;
					var leftSpan = LeftSpan;
					var rightSpan = RightSpan;


					var needleData0 = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
					var needleData1 = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();

					var needleData3Front = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
					var needleData3Rear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
					var needleData4Front = row.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
					var needleData4Rear = row.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();

					var needleDataSLSecondFront = row.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).GetWriteable();
					var needleDataSLSecondRear = row.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).GetWriteable();
					var needleData5 = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
					var needleData6 = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
					var needleData8 = row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
					var needleData9 = row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
					var needleData11 = row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
					var needleData30 = row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
					if (leftSpan != PhxSpan<int>.Empty)
					{
						needleData0.Fill(leftSpan.Start, leftSpan.Count, Key16.Empty);
						needleData1.Fill(leftSpan.Start, leftSpan.Count, Key16.Empty);
						needleData3Front.Fill(leftSpan.Start, leftSpan.Count, NeedleActionId.K);
						needleData3Rear.Fill(leftSpan.Start, leftSpan.Count, NeedleActionId.K);
						needleData4Front.Fill(leftSpan.Start, leftSpan.Count, Key16.Empty);
						needleData4Rear.Fill(leftSpan.Start, leftSpan.Count, Key16.Empty);
						needleDataSLSecondFront.Fill(leftSpan.Start, leftSpan.Count, StitchLengthSecondKind.LowKnitbasic);
						needleDataSLSecondRear.Fill(leftSpan.Start, leftSpan.Count, StitchLengthSecondKind.LowKnitbasic);
						needleData5.Fill(leftSpan.Start, leftSpan.Count, SymbolId.Nop);
						needleData6.Fill(leftSpan.Start, leftSpan.Count, KeKey16.Empty);
						needleData8.Fill(leftSpan.Start, leftSpan.Count, 0xFFFF);
						needleData9.Fill(leftSpan.Start, leftSpan.Count, 0xFFFF);
						needleData11.Fill(leftSpan.Start, leftSpan.Count, NeedleTransparency.TransparentVisibleActivated);
						needleData30.Fill(leftSpan.Start, leftSpan.Count, IsSuspend(row) ? FormFlags.SuspendPart : 0);
					}

					if (rightSpan != PhxSpan<int>.Empty)
					{
						needleData0.Fill(rightSpan.Start, rightSpan.Count, Key16.Empty);
						needleData1.Fill(rightSpan.Start, rightSpan.Count, Key16.Empty);
						needleData3Front.Fill(rightSpan.Start, rightSpan.Count, NeedleActionId.K);
						needleData3Rear.Fill(rightSpan.Start, rightSpan.Count, NeedleActionId.K);
						needleData4Front.Fill(rightSpan.Start, rightSpan.Count, Key16.Empty);
						needleData4Rear.Fill(rightSpan.Start, rightSpan.Count, Key16.Empty);
						needleDataSLSecondFront.Fill(rightSpan.Start, rightSpan.Count, StitchLengthSecondKind.LowKnitbasic);
						needleDataSLSecondRear.Fill(rightSpan.Start, rightSpan.Count, StitchLengthSecondKind.LowKnitbasic);
						needleData5.Fill(rightSpan.Start, rightSpan.Count, SymbolId.Nop);
						needleData6.Fill(rightSpan.Start, rightSpan.Count, KeKey16.Empty);
						needleData8.Fill(rightSpan.Start, rightSpan.Count, 0xFFFF);
						needleData9.Fill(rightSpan.Start, rightSpan.Count, 0xFFFF);
						needleData11.Fill(rightSpan.Start, rightSpan.Count, NeedleTransparency.TransparentVisibleActivated);
						needleData30.Fill(rightSpan.Start, rightSpan.Count, IsSuspend(row) ? FormFlags.SuspendPart : 0);
					}

					// GetWriteable returns buffers that become the row's data only when set back,
					// so every buffer is stored, including those of rows where no span applied.
					row.Set(NeedleDataKind.ColorIndexFront, needleData0);
					row.Set(NeedleDataKind.ColorIndexRear, needleData1);
					row.Set(NeedleDataKind.NeedleActionFront, needleData3Front);
					row.Set(NeedleDataKind.NeedleActionRear, needleData3Rear);
					row.Set(NeedleDataKind.StitchLengthIndexFront, needleData4Front);
					row.Set(NeedleDataKind.StitchLengthIndexRear, needleData4Rear);
					row.Set(NeedleDataKind.StitchLengthSecondFront, needleDataSLSecondFront);
					row.Set(NeedleDataKind.StitchLengthSecondRear, needleDataSLSecondRear);
					row.Set(NeedleDataKind.SymbolId, needleData5);
					row.Set(NeedleDataKind.KeKey, needleData6);
					row.Set(NeedleDataKind.KeOffsetX, needleData8);
					row.Set(NeedleDataKind.KeOffsetY, needleData9);
					row.Set(NeedleDataKind.Transparency, needleData11);
					row.Set(NeedleDataKind.FormFlags, needleData30);
				}

				Debug.IndentLevel--;
			}
		}
	}

	/// <summary>
	/// Copies each mapped module row's needle data into its design row for every tube's
	/// instructions, and blanks a tube's columns on the length-compensation passes where it skips a
	/// block.
	/// </summary>
	private void ExecuteCopyInstructions(IRegionizedModuleData module, IList<FormPiecePositionInfo> allFormPieces)
	{
		// A module row's index in this array becomes the Y offset written into the copied needles.
		var rows = module.StateData.DesignRows.ToArray();
		var keOfModule = module.Key;

		// Copied needles point at the module's Form region through this key.
		var formKey = new KeKey16(keOfModule.UnFlaggedKey, ModuleRegionKind.Form);

		var lengthCompensationWorkingRows = workingRowList.Select(tuple => tuple.BasicRow).ToArray()
			.Where(IsLengthCompensation)
			.ToArray();
		var gaugeRows = GetAllExecuteDesignRows(module).Where(row => IsLengthCompensation(row)).ToArray();

		var gaugeRowEnd = gaugeRows.Last();
		// Count of length-compensation blocks that were mapped, by integer division. Example: 12
		// mapped rows with 3 such rows in the module give 4.
		var baseRepeatModulo = lengthCompensationWorkingRows.Length / gaugeRows.Count();
		Dictionary<KwStartTubeData, double> alwaysOneToJump = new Dictionary<KwStartTubeData, double>();
		Dictionary<KwStartTubeData, double> currentJump = new Dictionary<KwStartTubeData, double>();
		Dictionary<KwStartTubeData, bool> lengthCompensationActive = new Dictionary<KwStartTubeData, bool>();
		Dictionary<KwStartTubeData, PhxSpan<int>> dictFillFormBorder = new Dictionary<KwStartTubeData, PhxSpan<int>>();
		foreach (var kwTubeData in StartTubeDataList)
		{
			var spaceBetweenFormBorders = GetRangeOfTube(kwTubeData);
			// ride is the number of blocks per skipped block, 100 / SkipRowsPercentage. Example: 4
			// blocks at 25 % give 1.0 to compensate and ride 4; at 0 % ride is positive infinity,
			// so that tube never skips.
			var toLengthCompensate = baseRepeatModulo / 100.0d * kwTubeData.SkipRowsPercentage;
			Position<int> startPos = new Position<int>(kwTubeData.TubeSpan.Start, kwTubeData.RowIndex);

			for (var iFormPiece = 0; iFormPiece < allFormPieces.Count; iFormPiece++)
			{
				FormPiecePositionInfo info = allFormPieces[iFormPiece];
				// The form piece whose half-open rectangle holds the tube's start point supplies
				// the span that receives the suspend flag, widened to cover the tube's full range.
				if (info.LeftBottomPos.X <= startPos.X && startPos.X < info.RightTopPos.X
				    && info.LeftBottomPos.Y <= startPos.Y && startPos.Y < info.RightTopPos.Y)
				{
					PhxSpan<int> absolutPositionsOptSurRect = new PhxSpan<int>(info.LeftBottomPos.X, info.GetWidthSurroundingRect() + 1);

					if (spaceBetweenFormBorders != PhxSpan<int>.Empty)
					{
						int adaptationLeft = absolutPositionsOptSurRect.Start - spaceBetweenFormBorders.Start;
						int adaptationRight = (spaceBetweenFormBorders.Start + spaceBetweenFormBorders.Count) -
						                      (absolutPositionsOptSurRect.Start + absolutPositionsOptSurRect.Count);
						if (adaptationLeft > 0)
						{
							absolutPositionsOptSurRect.Start -= adaptationLeft;
							absolutPositionsOptSurRect.Count += adaptationLeft;
						}

						if (adaptationRight > 0)
						{
							absolutPositionsOptSurRect.Count += adaptationRight;
						}
					}

					dictFillFormBorder[kwTubeData] = absolutPositionsOptSurRect;
				}
			}

			var ride = baseRepeatModulo / toLengthCompensate; // einmal durchlaufen nach wie vielen LengthCompensation-Rows
			alwaysOneToJump[kwTubeData] = ride;
			currentJump[kwTubeData] = ride;
			lengthCompensationActive[kwTubeData] = false;
		}

		// Rows run in mapping order, downward from the tube start row, so the module's last
		// length-compensation row is the first one met in each block.
		for (int iRow = 0; iRow < workingRowList.Count; iRow++)
		{
			var (basicRow, cloned, _) = workingRowList[iRow];

			var index = rows.IndexOf(basicRow);

			// Source buffers are read straight from the module row and indexed by module column.
			basicRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var colorIndicesFront);
			basicRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out var colorIndicesRear);
			basicRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).TryGetInternalBuffer(out var sliIndicesFront);
			basicRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).TryGetInternalBuffer(out var sliIndicesRear);
			basicRow.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).TryGetInternalBuffer(out var sl2IndicesFront);
			basicRow.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).TryGetInternalBuffer(out var sl2IndicesRear);

			basicRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out var symbolData5);
			var needleData0 = cloned.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
			var needleData1 = cloned.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
			var needleData3Front = cloned.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
			var needleData3Rear = cloned.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
			var needleData4Front = cloned.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
			var needleData4Rear = cloned.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
			var needleDataSLSecondFront = cloned.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).GetWriteable();
			var needleDataSLSecondRear = cloned.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).GetWriteable();
			var needleData5 = cloned.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
			var needleData6 = cloned.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
			var needleData8 = cloned.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
			var needleData9 = cloned.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
			var needleData11 = cloned.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
			var needleData30 = cloned.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
			// Direct buffers stay open while writing and are closed with true before being set
			// back on the design row.
			var colorIndicesFrontOut = needleData0.OpenDirectData();
			var colorIndicesRearOut = needleData1.OpenDirectData();
			var needleActionFrontOut = needleData3Front.OpenDirectData();
			var needleActionRearOut = needleData3Rear.OpenDirectData();
			var sliIndicesFrontOut = needleData4Front.OpenDirectData();
			var sliIndicesRearOut = needleData4Rear.OpenDirectData();
			var sWeirdoFrontOut = needleDataSLSecondFront.OpenDirectData();
			var sWeirdoRearOut = needleDataSLSecondRear.OpenDirectData();
			var symbolsOut = needleData5.OpenDirectData();
			var kesDataOut = needleData6.OpenDirectData();
			var kesDataOffsetXIndicesOut = needleData8.OpenDirectData();
			var kesDataOffsetYIndicesOut = needleData9.OpenDirectData();
			var transparancyOut = needleData11.OpenDirectData();

			// Each tube tracks its own skip state, since instructions are grouped by tube.
			foreach (var tubeInstructions in copyInstructions.GroupBy(ci => ci.TubaData))
			{
				var kwTubeData = tubeInstructions.Key;
				if (IsLengthCompensation(basicRow))
				{
					// At a block's first-met row an inactive tube counts down and turns active at
					// 0, and an active one turns inactive. Example with ride 4: the counter goes
					// 3, 2, 1, 0 and then active and reset to 3; the next block deactivates, then
					// 2, 1, 0 follow, so every fourth block is skipped.
					if (gaugeRowEnd == basicRow)
					{
						if (lengthCompensationActive[kwTubeData] == false)
						{
							if (double.IsPositiveInfinity(alwaysOneToJump[kwTubeData]) == false)
							{
								currentJump[kwTubeData] -= 1;
								if (currentJump[kwTubeData] <= 0) // ein mal lengthCompensation einschieben
								{
									lengthCompensationActive[kwTubeData] = true;
									currentJump[kwTubeData] += alwaysOneToJump[kwTubeData] - 1;
								}
							}
						}
						else
						{
							lengthCompensationActive[kwTubeData] = false;
						}
					}
				}
				else
				{
					// Any row outside length compensation ends a skip.
					lengthCompensationActive[kwTubeData] = false;
				}

				// GK fillData
				if (lengthCompensationActive[kwTubeData])
				{
					// A skipped block blanks the target columns instead of copying, and it flags
					// the tube's form-border span as SuspendPart.
					foreach (var copyInstruction in tubeInstructions)
					{
						var countLocal = copyInstruction.Count;
						for (var i = 0; i < copyInstruction.CopyCount; i++)
						{
							var targetX = copyInstruction.TargetX + (i * countLocal);
							for (ushort usIndex = 0; usIndex < countLocal; usIndex++)
							{
								kesDataOut[targetX + usIndex] = KeKey16.Empty;
								kesDataOffsetXIndicesOut[targetX + usIndex] = 0xFFFF;
								kesDataOffsetYIndicesOut[targetX + usIndex] = 0xFFFF;
								transparancyOut[targetX + usIndex] = NeedleTransparency.TransparentNotVisibleExplicitlyDisabled;
								colorIndicesFrontOut[targetX + usIndex] = Key16.Empty;
								colorIndicesRearOut[targetX + usIndex] = Key16.Empty;
								needleActionFrontOut[targetX + usIndex] = NeedleActionId.K;
								needleActionRearOut[targetX + usIndex] = NeedleActionId.K;
								sliIndicesFrontOut[targetX + usIndex] = Key16.Empty;
								sliIndicesRearOut[targetX + usIndex] = Key16.Empty;
								symbolsOut[targetX + usIndex] = SymbolId.Nop;
							}
						}
					}

					{
						int start = dictFillFormBorder[kwTubeData].Start;
						int count = dictFillFormBorder[kwTubeData].Count;
						needleData30.Fill(start, count, FormFlags.SuspendPart);
					}
				}
				else
				{
					// Normal copy: colors, stitch lengths and symbols are taken from the source
					// columns. Each needle gets the Form key, its source column as X offset, the
					// module row index as Y offset, needle action Kdim and disabled transparency.
					foreach (var copInst in tubeInstructions)
					{
						var src = copInst.SourceX;
						var cnt = copInst.Count;
						for (var i = 0; i < copInst.CopyCount; i++)
						{
							var trg = copInst.TargetX + i * cnt;
							Array.Copy(colorIndicesFront, src, colorIndicesFrontOut, trg, cnt);
							Array.Copy(colorIndicesRear, src, colorIndicesRearOut, trg, cnt);
							Array.Copy(sliIndicesFront, src, sliIndicesFrontOut, trg, cnt);
							Array.Copy(sliIndicesRear, src, sliIndicesRearOut, trg, cnt);
							Array.Copy(sl2IndicesFront, src, sWeirdoFrontOut, trg, cnt);
							Array.Copy(sl2IndicesRear, src, sWeirdoRearOut, trg, cnt);
							Array.Copy(symbolData5, src, symbolsOut, trg, cnt);
							for (ushort jndex = 0; jndex < cnt; jndex++)
							{
								kesDataOut[trg + jndex] = formKey;
								kesDataOffsetXIndicesOut[trg + jndex] = (ushort)(src + jndex);
								kesDataOffsetYIndicesOut[trg + jndex] = (ushort)index;
								transparancyOut[trg + jndex] = NeedleTransparency.TransparentNotVisibleExplicitlyDisabled;
								needleActionFrontOut[trg + jndex] = NeedleActionId.Kdim;
								needleActionRearOut[trg + jndex] = NeedleActionId.Kdim;
							}
						}
					}
				}
			}

			needleData0.CloseDirectData(true);
			needleData1.CloseDirectData(true);
			needleData3Front.CloseDirectData(true);
			needleData3Rear.CloseDirectData(true);
			needleData4Front.CloseDirectData(true);
			needleData4Rear.CloseDirectData(true);
			needleDataSLSecondFront.CloseDirectData(true);
			needleDataSLSecondRear.CloseDirectData(true);
			needleData5.CloseDirectData(true);
			needleData6.CloseDirectData(true);
			needleData8.CloseDirectData(true);
			needleData9.CloseDirectData(true);
			needleData11.CloseDirectData(true);

			cloned.Set(NeedleDataKind.ColorIndexFront, needleData0);
			cloned.Set(NeedleDataKind.ColorIndexRear, needleData1);
			cloned.Set(NeedleDataKind.NeedleActionFront, needleData3Front);
			cloned.Set(NeedleDataKind.NeedleActionRear, needleData3Rear);
			cloned.Set(NeedleDataKind.StitchLengthIndexFront, needleData4Front);
			cloned.Set(NeedleDataKind.StitchLengthIndexRear, needleData4Rear);
			cloned.Set(NeedleDataKind.StitchLengthSecondFront, needleDataSLSecondFront);
			cloned.Set(NeedleDataKind.StitchLengthSecondRear, needleDataSLSecondRear);
			cloned.Set(NeedleDataKind.SymbolId, needleData5);
			cloned.Set(NeedleDataKind.KeKey, needleData6);
			cloned.Set(NeedleDataKind.KeOffsetX, needleData8);
			cloned.Set(NeedleDataKind.KeOffsetY, needleData9);
			cloned.Set(NeedleDataKind.Transparency, needleData11);

			// Form flags were only filled, not opened directly, so they are set without closing.
			cloned.Set(NeedleDataKind.FormFlags, needleData30);
		}
	}


	/// <summary>
	/// Colors the tube spans widened by 10 needles on each side. Example: TubeSpan (5,30) would
	/// start at −5 and is skipped, as is a span whose count plus 20 reaches the needle count.
	/// </summary>
	private void FillRowWithColorInTubeRanges(IRowData row, Key16 colorKey, IReadOnlyList<KwStartTubeData> kwStartTubeDatas)
	{
		var colIndexFront0 = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
		var colIndexRear0 = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
		foreach (KwStartTubeData tuveData in kwStartTubeDatas)
		{
			if ((tuveData.TubeSpan.Start - 10 < 0) ||
			    ((tuveData.TubeSpan.Count + 20) >= row.State.NrOfNeedles))
				continue;

			colIndexFront0.Fill(tuveData.TubeSpan.Start - 10, tuveData.TubeSpan.Count + 20, colorKey);
			colIndexRear0.Fill(tuveData.TubeSpan.Start - 10, tuveData.TubeSpan.Count + 20, colorKey);
		}

		row.Set(NeedleDataKind.ColorIndexFront, colIndexFront0);
		row.Set(NeedleDataKind.ColorIndexRear, colIndexRear0);
	}


	/// <summary>
	/// Maps one module row onto the design state and returns the design index for the next module
	/// row. Rows knitted in a separate row get a newly inserted design row and leave the index
	/// unchanged; other rows reuse the nearest existing row with the same KwLayer at or below
	/// patternRow, and the index moves one below it.
	/// </summary>
	private int HandleRow([CanBeNull] IRowData patternRow, [NotNull] IRowData insertRowModule,
		IGrouping<IRowData, KwStartTubeData> tubesToInsertIn, string sInfo, ushort colorSubNumber = 0)
	{
		// A null patternRow means the walk has passed row 0; it becomes index −1.
		var index = patternRow?.RowIndex ?? -1;

		IRowData referenceRow = null;
		if (IsKnitInSeparateRow(insertRowModule))
		{
			var kwLayerOfModuleRow = insertRowModule.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).GetWriteable();
			// suche ersten Reihen ausserhalb des Moduls : wo Laufrage nicht gesetzt wird
			var modRowBeginExtern = insertRowModule.State.Rows.FirstOrDefault(row => (row.RowIndex > insertRowModule.RowIndex) && row.IsDesignRow && !IsKnitInSeparateRow(row));
			var modRowRowEndExtern = insertRowModule.State.Rows.LastOrDefault(row => (row.RowIndex < insertRowModule.RowIndex) && row.IsDesignRow && !IsKnitInSeparateRow(row));
			var kwLayerTop = modRowBeginExtern?.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
			var kwLayerBottom = modRowRowEndExtern?.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
			// If the row above shares the layer, the reference is the first design row above
			// patternRow with that layer; if the row below does, the last one at or below
			// patternRow.
			if (kwLayerTop == kwLayerOfModuleRow.KnittingLayer)
			{
				if (patternRow != null)
				{
					referenceRow = patternRow.State.Rows.FirstOrDefault(row => (row.RowIndex > patternRow.RowIndex) && (kwLayerOfModuleRow.KnittingLayer == row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer));
				}
			}
			else if (kwLayerBottom == kwLayerOfModuleRow.KnittingLayer)
			{
				if (patternRow != null)
				{
					referenceRow = patternRow.State.Rows.LastOrDefault(row => (row.RowIndex <= patternRow.RowIndex) && (kwLayerOfModuleRow.KnittingLayer == row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer));
				}
			}

			// Without a reference, patternRow is used. Below row 0 the first design row is used
			// only if its layer matches.
			if (referenceRow == null)
			{
				if (patternRow != null)
				{
					referenceRow = patternRow;
					sInfo += $" ReferenceRow in pattern=null => patternRow #{referenceRow.RowNumber} [{referenceRow.RowId}]";
				}
				else
				{
					var cast = DesignState.FirstRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).GetWriteable();
					if (kwLayerOfModuleRow.KnittingLayer == cast.KnittingLayer)
					{
						referenceRow = DesignState.FirstRow;
						sInfo += $" ReferenceRow in pattern=null => FirstRow #{referenceRow.RowNumber} [{referenceRow.RowId}]";
					}
				}
			}
			else
			{
				sInfo += $" ReferenceRow in Pattern: #{referenceRow.RowNumber} [{referenceRow.RowId}]";
			}

			IRowData newRow = null;
			// Below row 0 a row is inserted at position 0 only when a reference exists; otherwise
			// nothing is recorded.
			if (index < 0)
			{
				if (referenceRow != null)
				{
					newRow = DesignState.InsertRows(0, 1, false, false, false).First();
				}
			}
			else
			{
				newRow = DesignState.InsertRows(index, 1, true, false, false).First();
			}

			if (newRow != null)
			{
				// The new row takes the module row's KwLayer plus the reference row's transparency
				// and form-border colors.
				newRow.Set(ControlDataKind.KwLayer, kwLayerOfModuleRow);
				if (referenceRow != null)
				{
					var btblackInversion = referenceRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
					var colorFormBordersKey = referenceRow.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
					newRow.Set(NeedleDataKind.Transparency, btblackInversion);
					newRow.Set(NeedleDataKind.FormBorderColorKey, colorFormBordersKey);
				}

				workingRowList.Add((insertRowModule, newRow, sInfo));
			}
		}
		else
		{
			if (patternRow != null)
			{
				// reopen row schließ
				var oldLayer = insertRowModule.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
				var tempLayer = patternRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;

				// Steps down to the first design row whose KwLayer equals the module row's,
				// stopping at row 0 even without a match.
				while (oldLayer != tempLayer && index > 0)
				{
					index--;
					patternRow = DesignState.GetRowByIndex(index);
					tempLayer = patternRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
				}

				workingRowList.Add((insertRowModule, patternRow, sInfo));
			}

			// Below row 0 nothing is recorded, but the index still drops, so a walk that has
			// passed row 0 keeps its index below 0.
			index--;
		}

		return index;
	}

	/// <summary>
	/// Rows marked with key 30312 get a newly inserted design row each in HandleRow.
	/// </summary>
	private static bool IsKnitInSeparateRow(IRowData row)
	{
		return row.GetOrDefault<IControlDataRowRangeMarks>(ControlDataKind.RowRangeMarks).Keys.Contains(new Key16(30312));
	}


	/// <summary>
	/// Rows marked with key 30311; they are repeated, counted for ride and cut by the form step.
	/// </summary>
	private static bool IsLengthCompensation(IRowData row)
	{
		return row.GetOrDefault<IControlDataRowRangeMarks>(ControlDataKind.RowRangeMarks).Keys.Contains(new Key16(30311));
	}


	/// <summary>
	/// Rows marked with key 30321; they are repeated to reach the waistband height.
	/// </summary>
	private static bool IsMinimumWaistband(IRowData row)
	{
		return row.GetOrDefault<IControlDataRowRangeMarks>(ControlDataKind.RowRangeMarks).Keys.Contains(new Key16(30321));
	}


	/// <summary>
	/// True if any needle of the row carries the SuspendPart flag.
	/// </summary>
	private static bool IsSuspend(IRowData row)
	{
		return row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).Occurrences.Any(flags => (flags & FormFlags.SuspendPart) != 0);
	}

	/// <summary>
	/// translates to module to actual language
	/// </summary>
	/// <param name="startType"></param>
	/// <returns></returns>
	private IModuleData GetLocalizedStartModule(KwStartType startType)
	{
		// Returns null when not initialized, when the start type has no element, when the lookup
		// fails, when the element has a negative ValidOfVersion, or when its fabric does not match
		// the project kind.
		if (!IsInitialized || !startType.StartElementKeyOrId.HasValue)
		{
			return null;
		}

		var routines = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
		routines.State = DesignState;

		IModuleData localizedModule;
		var nonLocalizedModule = startType.StartElementKeyOrId.Value;
		// An element given by id is looked up and localized into the project's module collection;
		// one given by key is taken from that collection as is.
		if (nonLocalizedModule.IsId)
		{
			var routineResult = routines.GetKeDataFromGuid(nonLocalizedModule.Id, out localizedModule);
			switch (routineResult)
			{
			case KeFromDbReturnValue.KeFoundButInvalid:
			case KeFromDbReturnValue.KeIsFromM1:
			case KeFromDbReturnValue.KeNotFound:
				return null;
			default:
			{
				if (localizedModule.MetaData.ValidOfVersion < 0)
				{
					return null;
				}

				// Only a Kw element in a Kw project or a non-Kw element in a non-Kw project
				// passes.
				if ((localizedModule.MetaData.FabricType == FabricType.Kw && PatternProjectData.ProjectKind != PatternProjectKind.Kw)
				    || (localizedModule.MetaData.FabricType == FabricType.Kw && PatternProjectData.ProjectKind != PatternProjectKind.Kw)
				    || (localizedModule.MetaData.FabricType != FabricType.Kw && PatternProjectData.ProjectKind == PatternProjectKind.Kw))
				{
					return null;
				}

				DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(localizedModule, PatternProjectData.ModuleCollection, out var localizedData);
				localizedModule = localizedData.Module;
				break;
			}
			}
		}
		else
		{
			localizedModule = PatternProjectData.ModuleCollection.GetModuleRegionHost(nonLocalizedModule.Key)?.Module;
		}

		return localizedModule;
	}


	/// <summary>
	/// Walks down from the row below to the nearest design row.
	/// </summary>
	private IRowData GetPreviousDesignRow([NotNull] IRowData rowOfModule)
	{
		var i = rowOfModule.RowIndex - 1;
		for (; !rowOfModule.State.GetRowByIndex(i).IsDesignRow && i >= 0; i--)
		{
		}

		return rowOfModule.State.GetRowByIndex(i);
	}

	/// <summary>
	/// Walks up from the row above to the nearest design row.
	/// </summary>
	private IRowData GetNextDesignRow([NotNull] IRowData row)
	{
		var i = row.RowIndex + 1;
		for (; !row.State.GetRowByIndex(i).IsDesignRow && i < row.State.NrOfRows; i++)
		{
		}

		return row.State.GetRowByIndex(i);
	}


	/// <summary>
	/// Reads the repeat segments of the module's Form region. Fails with an empty list for a null
	/// or non-Kw module, and fails when there are no segments or no repetition or end segment.
	/// </summary>
	private bool GetAndCheckShortTubularStartModuleSegments(IRegionizedModuleData kwModule, out IReadOnlyList<IRepeatSegment> segmentList)
	{
		if (kwModule == null)
		{
			segmentList = new List<IRepeatSegment>();
			return false;
		}

		if (kwModule.StateData.Module.MetaData.FabricType != FabricType.Kw)
		{
			segmentList = new List<IRepeatSegment>();
			return false;
		}

		var segments = DependencyInjectionFactory.GetInstance<IRepeatSegments>();
		segments.Init(kwModule.StateData.Module, ModuleRegionKind.Form);

		segmentList = segments.Segments;
		if (!segmentList.Any())
		{
			return false;
		}

		// Überprüfen, ob es eine Wiederholung gibt.
		bool hasRepSegment = this.segments.Any(e => e.RepeatSegmentKind == RepeatSegmentKind.RepetitionSegment);
		bool hasEndSegment = this.segments.Any(e => e.RepeatSegmentKind == RepeatSegmentKind.EndSegment);
		// this.segments is tested here because the insert run passes that field as the out
		// argument, so it already holds segmentList.
		if (hasRepSegment == false || hasEndSegment == false)
		{
			return false;
		}

		return true;
	}


	/// <param name="TargetX">target top left</param>
	/// <param name="SourceX">source top/left</param>
	/// <param name="Count">row width in nadeln</param>
	/// <param name="CopyCount">kopier exakt soooft</param>
	private struct CopyInstruction
	{
		public readonly int TargetX;
		public readonly int SourceX;
		public readonly int Count;
		/// <summary>
		/// Number of side-by-side copies, each Count columns wide, starting at TargetX.
		/// </summary>
		public readonly int CopyCount;
		/// <summary>
		/// Label showing segment kind, direction and tube position, for example "S&gt; 0.Tube".
		/// </summary>
		public string Info;
		public IRepeatSegment SourceSegment { get; set; }
		/// <summary>
		/// Tube the instruction belongs to; GetRangeOfTube and ExecuteCopyInstructions group
		/// instructions by it.
		/// </summary>
		public KwStartTubeData TubaData { get; set; }


		public CopyInstruction(int targetX, int sourceX, int count, int copyCount)
		{
			TargetX = targetX;
			SourceX = sourceX;
			Count = count;
			CopyCount = copyCount;
			Info = string.Empty;
			SourceSegment = null;
			TubaData = null;
		}

		public CopyInstruction(int targetX, int sourceX, int count, int copyCount, string sInfo)
		{
			TargetX = targetX;
			SourceX = sourceX;
			Count = count;
			CopyCount = copyCount;
			Info = sInfo;
			SourceSegment = null;
			TubaData = null;
		}
	}
}
