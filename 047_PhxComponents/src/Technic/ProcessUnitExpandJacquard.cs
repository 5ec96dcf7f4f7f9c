/*
 * Expands rows that carry jacquard keys into extra design rows and reports jacquard problems as
 * messages. Start first scans the requested rows with GetJacquardSpansOfRow, recording per row the
 * runs of needles that share a jacquard key and a KE key. It then numbers those rows and hands
 * each one, with its runs, to ExpandJacquardRow. The returned rows are filtered and inserted into
 * State after their source row, design rows left without front colours are removed again, and
 * messages are built from the collected error lists. When HandleOnlyAsRangesOfColors is set, Start
 * instead moves needle ranges of the racking row into matching design rows through
 * HandleRangesOfColors and ShiftRowRange.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
	public partial class ProcessUnitExpandJacquard : ProcessUnitExpandedBase, IProcessUnitExpandJacquard
	{
		/// <summary>
		/// Rows with at least one jacquard run, mapped to their runs in needle order; runs that
		/// another row's expansion already covers are removed from these lists during Start.
		/// </summary>
		private readonly IDictionary<IRowData, List<RowSpanInfo>> _rowsWithJacquard = new Dictionary<IRowData, List<RowSpanInfo>>();
		/// <summary>
		/// Insertion bookkeeping per jacquard row, keyed by the same row objects as
		/// _rowsWithJacquard.
		/// </summary>
		private readonly IDictionary<IRowData, JacquardInserted> _expandedJacquardRows = new Dictionary<IRowData, JacquardInserted>();
		private readonly IDictionary<Key16, JacquardKeInfo> _jacDataFromKe = new Dictionary<Key16, JacquardKeInfo>();
		private readonly IDictionary<IRegionizedModuleData, List<KeTile>> _regKeDataTiles = new Dictionary<IRegionizedModuleData, List<KeTile>>();
		private Boolean _handleOnlyAsRangesOfColors;
		/// <summary>
		/// Caches from flagged to unflagged keys, filled lazily by GetJacquardSpansOfRow so each
		/// distinct flagged value is converted once per instance.
		/// </summary>
		private readonly Dictionary<JKey16, Key16> _unFlaggedJacKeys = new Dictionary<JKey16, Key16>();
		private readonly Dictionary<KeKey16, Key16> _unFlaggedKeKeys = new Dictionary<KeKey16, Key16>();
		private IProcessUnitSharedMethods _sharedMethods;
		/// <summary>
		/// Rows inserted for jacquards; at the end of Start its non-knit, non-transfer,
		/// non-cast-off rows whose front colours are all zero are removed again.
		/// </summary>
		private readonly List<IRowData> _allInsertedRows = new List<IRowData>();
		private readonly IKEInsert _keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
		/// <summary>
		/// Invalid KE regions as pairs of corner position ids, reported together in one message
		/// that takes its visual row from _firstInvalidKeErrorRow.
		/// </summary>
		private readonly List<(Position<UInt32>, Position<UInt32>)> _invalidKeRanges = new List<(Position<UInt32>, Position<UInt32>)>();
		private ITableRefJacquard _tableJacquard;
		/// <summary>
		/// Per table jacquard key, whether remark 104 or 105 applies; rebuilt on every Start.
		/// </summary>
		private Dictionary<Key16, Boolean> _invalidError104JacquardKeys;
		private Dictionary<Key16, Boolean> _invalidError105JacquardKeys;
		private IRowData _firstInvalidKeErrorRow;
		/// <summary>
		/// Error 100 and 102 entries are (first row, last row, start needle, end needle); 103
		/// collects rows, and 104/105 keep per jacquard key the rows and a needle index used for
		/// the pin.
		/// </summary>
		private List<(IRowData, IRowData, uint, uint)> _error100Ranges;
		private List<(IRowData, IRowData, uint, uint)> _error102Ranges;
		private List<IRowData> _error103Rows;
		private Dictionary<Key16, (List<IRowData>, int)> _error104Jacquards;
		private Dictionary<Key16, (List<IRowData>, int)> _error105Jacquards;
		private readonly ISearchQueryBuilder _searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
		private ControlDataKind[] _dataKinds;
		private NeedleDataKind[] _dataKindsAll;
		private bool[] _validKeArray;
		/// <summary>
		/// Default stitch length control data keys, passed to EvaluateStitchLength for every
		/// inserted row that carries the stitch length metadata.
		/// </summary>
		private Key16? _defaultCdStitchLengthFront;
		private Key16? _defaultCdStitchLengthRear;
		private const ushort RackingRow = 1000;
		private IJacquardSystemWorkflows _workflows;

		public override string UnitAbbreviation => EvidenceMessageKind.EJA.ToString();

		/// <summary>
		/// When true, Start only redistributes colour ranges of the racking row and skips the
		/// jacquard expansion and all messages.
		/// </summary>
		public Boolean HandleOnlyAsRangesOfColors
		{
			get { return _handleOnlyAsRangesOfColors; }
			set { _handleOnlyAsRangesOfColors = value; }
		}

		public override void Start()
		{
			Start(0, State.NrOfRows - 1);
		}

		/// <summary>
		/// Both row index bounds are inclusive; in colour-range mode only fromRowIndex is used.
		/// </summary>
		public void Start(int fromRowIndex, int toRowIndex)
		{
			// All control data kinds except the two stitch length kinds; _dataKindsAll keeps every
			// needle data kind and is what ShiftRowRange copies.
			_dataKinds = ((ControlDataKind[])Enum.GetValues(typeof(ControlDataKind))).Where(i => !i.Equals(ControlDataKind.StitchLengthFront) && !i.Equals(ControlDataKind.StitchLengthRear)).ToArray();
			_dataKindsAll = (NeedleDataKind[])Enum.GetValues(typeof(NeedleDataKind));

			if (HandleOnlyAsRangesOfColors)
			{
				HandleRangesOfColors(fromRowIndex);
				return;
			}

			var sw0 = new Stopwatch();
			sw0.Restart();
			Int64 total = 0;

			_sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
			_sharedMethods.State = State;
			// If the check on State returns true, nothing below runs: no table item is changed and
			// no row is inserted.
			if (DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>().TestStateForNotExistingJacquardsInTable(State, "Start"))
			{
				return;
			}

			_sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
			_sharedMethods.State = State;

			_tableJacquard = PatternProject.TableJacquard;
			_workflows = DependencyInjectionFactory.GetInstance<IJacquardSystemWorkflows>();

			// Strips jacquard-type colour entries from colour sequence 1 of every table item; the
			// sequence is copied to a list first so removing items does not alter the collection
			// being enumerated.
			foreach (ITableItemRefJacquard jacItem in _tableJacquard)
			{
				List<IJacquardColorItemRef> sequence1Items = jacItem.ColorSequence1Items.ToList();
				foreach (var item in sequence1Items)
				{
					TableColorTypes colorType = item.ColorKey.GetTableColorType();
					if (colorType == TableColorTypes.JacquardColor)
					{
						jacItem.RemoveJacquardColorItem(item);
					}
				}
			}

			_defaultCdStitchLengthFront = State.DefaultControlData.Get<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).Key;
			_defaultCdStitchLengthRear = State.DefaultControlData.Get<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).Key;

			IReadOnlyList<IModuleRegionHost> regHosts = State.SinglePattern.PatternProject.ModuleCollection.ModuleRegionHosts;

			// Lookup indexed by module key value: true for jacquard element modules whose
			// ValidOfVersion is zero or more, false for every other key.
			_validKeArray = new Boolean[UInt16.MaxValue];
			foreach (IModuleRegionHost regHost in regHosts.Where(ke => ke.Module.ModuleType == ModuleTypes.JacquardElement))
			{
				_validKeArray[regHost.Module.Key.Key] = regHost.Module.MetaData.ValidOfVersion >= 0;
			}

			// Start() passes 0 and NrOfRows - 1 here, so that overload covers every row.
			IEnumerable<IRowData> jacRows = State.Rows.Where(i => fromRowIndex <= i.RowIndex && i.RowIndex <= toRowIndex);
			foreach (IRowData row in jacRows)
			{
				GetJacquardSpansOfRow(row);
			}

			total += sw0.ElapsedMilliseconds;
			sw0.Restart();

			// No row in range has a jacquard run, so no row is inserted and no message is
			// produced.
			if (!_rowsWithJacquard.Any())
			{
				return;
			}

			Int32 seqNr = 1;
			Int32 visrow = -1;
			UInt16 currentJacRef = 0;
			UInt16 visualRowOfJac = 0;

			// Assigns each jacquard row its sequence number and its position within a run of
			// consecutive visual rows using one jacquard key. Example with one row per visual row
			// 5, 6, 8, all jacquard A: VisualRowOfJacquard becomes 1, 2, 1 because 8 does not
			// follow 6, and SequenceNr becomes 1, 2, 1.
			foreach (var rowSpans in _rowsWithJacquard)
			{
				var jacTableKeys = rowSpans.Value.Select(jk => jk.JacTableKey).Distinct().ToList();

				// A row whose runs use more than one jacquard key is treated like a row without
				// one: Key16.Empty, run position 0 and workflow id 0.
				Key16 jacTableKey = jacTableKeys.Count == 1 ? jacTableKeys.First() : Key16.Empty;

				// 1._Kon._BK: Lauflänge gleichen Jacquards sowie BK bilden
				int visRowNumber = rowSpans.Key.VisualRowNumber;
				if (jacTableKey.Key > Key16.Empty.Key)
				{
					if (jacTableKey.Key == currentJacRef && visrow + 1 == visRowNumber)
					{
						visualRowOfJac++;
					}
					else
					{
						visualRowOfJac = 1;
					}
				}
				else
				{
					visualRowOfJac = 0;
				}

				currentJacRef = jacTableKey.Key;

				UInt16 jacquardSystemWorkflow = jacTableKey.Key != Key16.Empty.Key ? _tableJacquard[jacTableKey].JacquardSystemWorkflow : (UInt16)0;

				_expandedJacquardRows[rowSpans.Key] = new JacquardInserted
				{
					InsertedRows = new List<IRowData>(),
					SequenceNr = seqNr,
					RowInsertion = rowSpans.Key, // row after which things are inserted
					VisualRowOfJacquard = visualRowOfJac,
					JacquardSystemWorkflowId = jacquardSystemWorkflow
				};

				// SequenceNr is advanced after the row's value is stored, only when the visual row
				// changes, and wraps from 2 back to 1.
				if (visRowNumber != visrow)
				{
					seqNr++;
				}

				if (seqNr > 2)
				{
					seqNr = 1;
				}

				visrow = visRowNumber;
			}

			_error100Ranges = new List<(IRowData, IRowData, uint, uint)>();
			_error102Ranges = new List<(IRowData, IRowData, uint, uint)>();
			_error103Rows = new List<IRowData>();

			_invalidError104JacquardKeys = new Dictionary<Key16, Boolean>();
			_invalidError105JacquardKeys = new Dictionary<Key16, Boolean>();

			_error104Jacquards = new Dictionary<Key16, (List<IRowData>, Int32)>();
			_error105Jacquards = new Dictionary<Key16, (List<IRowData>, Int32)>();

			// Precomputes per table jacquard whether remarks 104 and 105 apply; both stay false
			// when JacquardSystemWorkflow is 0.
			foreach (ITableItemRefJacquard jac in _tableJacquard)
			{
				Boolean invalid104 = false;
				Boolean invalid105 = false;

				if (jac.JacquardSystemWorkflow > 0)
				{
					if (jac.UseSecondColorSequence)
					{
						// Sequence 2 is indexed by the positions of sequence 1, so it must hold at
						// least as many items; the first position with a different colour key
						// marks remark 104.
						for (int i = 0; i < jac.ColorSequence1Items.Count(); i++)
						{
							Key16 seq1 = jac.ColorSequence1Items.ToArray()[i].ColorKey;
							Key16 seq2 = jac.ColorSequence2Items.ToArray()[i].ColorKey;

							// only needed for remark 104
							if (seq1.Key != seq2.Key)
							{
								invalid104 = true;
								break;
							}
						}
					}

					// only needed for remark 105
					foreach (var seq1 in jac.ColorSequence1Items)
					{
						// Empty colour slots are skipped; any other colour that is not a yarn
						// colour marks remark 105 and ends the scan.
						if (seq1.ColorKey.Key != Key16.Empty.Key)
						{
							if (seq1.ColorKey.GetTableColorType() != TableColorTypes.YarnColor)
							{
								invalid105 = true;
								break;
							}
						}
					}
				}

				_invalidError104JacquardKeys[jac.Key] = invalid104;
				_invalidError105JacquardKeys[jac.Key] = invalid105;
			}

			foreach (var rowWithJacquard in _rowsWithJacquard)
			{
				JacquardInserted rowInserted = _expandedJacquardRows[rowWithJacquard.Key];

				// ExpandJacquardRow receives the row's remaining runs with the sequence number,
				// run position and workflow id computed above; the rows it returns get their
				// stitch lengths recomputed below.
				var insertedRows = ExpandJacquardRow(
					rowWithJacquard.Key,
					rowWithJacquard.Value,
					rowInserted.SequenceNr,
					rowInserted.VisualRowOfJacquard,
					rowInserted.JacquardSystemWorkflowId);

				// Runs whose TargetRows name other rows are removed from those rows' run lists by
				// matching start and count, so when the loop reaches such a row later
				// ExpandJacquardRow no longer receives them.
				foreach (var jacSpan in rowWithJacquard.Value)
				{
					if (jacSpan.TargetRows != null) // not jacquard => null
					{
						foreach (var targetRow in jacSpan.TargetRows.Where(targetRow => targetRow != null).
							Where(targetRow => targetRow.RowId != rowWithJacquard.Key.RowId))
						{
							if (_rowsWithJacquard.TryGetValue(targetRow, out var rowSpanInfoList))
							{
								Int32 targetIndex = rowSpanInfoList.FindIndex(0, rowSpanInfoList.Count, jacSpan.IsSameSpan);
								if (-1 != targetIndex)
								{
									rowSpanInfoList.RemoveAt(targetIndex);
								}
							}
						}
					}
				}

				foreach (var row in insertedRows)
				{
					// recalc StitchLength
					if (row.MetaData.GetCustomMetaData("StitchLengthFromControlColumn") != null)
					{
						// The metadata value holds two boolean maps; index 0 is passed as the
						// front map and index 1 as the rear map, together with the default stitch
						// length keys read in Start.
						var OrgStitchLengthColorMapArrays = (Boolean[][])row.MetaData.GetCustomMetaData("StitchLengthFromControlColumn").Value;
						_sharedMethods.EvaluateStitchLength(row, OrgStitchLengthColorMapArrays[0], OrgStitchLengthColorMapArrays[1], _defaultCdStitchLengthFront, _defaultCdStitchLengthRear, false, false);
					}
				}
			}

			total += sw0.ElapsedMilliseconds;
			sw0.Restart();

			// Insert complete rows in the State
			// remove all empty jacquard rows
			foreach (var jacquard in _expandedJacquardRows)
			{
				// Only rows that knit, cast off, transfer or carry a non-zero front colour index
				// are inserted; the rest of InsertedRows is dropped.
				var rows = jacquard.Value.InsertedRows.Where(
							row =>
								row.IsKnitRow ||
								row.IsCastOffLoopSinkRow ||
								row.IsTransferRow ||
								row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Occurrences.Any(e => e.Key != 0));

				State.InsertRows(jacquard.Value.RowInsertion.RowIndex, rows.ToArray(), true);
			}

			total += sw0.ElapsedMilliseconds;
			sw0.Restart();

			if (!HandleOnlyAsRangesOfColors)
			{
				// remove empty design rows
				bool isRenumber = State.IsIgnoreRenumberCdRowNumberVisuals;
				// Renumbering of visual row numbers is suspended while rows are removed, and the
				// previous setting is restored afterwards.
				State.IsIgnoreRenumberCdRowNumberVisuals = true;

				// Walks the non-knit, non-cast-off, non-transfer inserted rows from last to first
				// and removes each one whose front colour indexes are all zero.
				foreach (var e in _allInsertedRows.Where(e => !e.IsKnitRow && !e.IsCastOffLoopSinkRow && !e.IsTransferRow).Reverse().ToArray())
				{
					if (e.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Occurrences.All(i => i.Key == 0))
					{
						State.RemoveRow(e);
					}
				}

				State.IsIgnoreRenumberCdRowNumberVisuals = isRenumber;
			}

			// error 100 -> Es wurden zu viele Felder für "Jacquardrapport-Muster aus den Farben zusammengesetzt" verwendet.
			if (_error100Ranges.Any())
			{
				// The pin goes to the start needle of the first entry's first row, and every entry
				// becomes one search rectangle, all in a single message.
				var pinPosition = State.GetPositionIdsAtIndex((int)_error100Ranges.First().Item3, _error100Ranges.First().Item1.RowIndex);
				var searchStringSegments = new List<String>();
				foreach (var cRange in _error100Ranges)
				{
					searchStringSegments.Add(_searchSyntaxGenerator.SearchRectangleById(cRange.Item3, cRange.Item1.RowId, cRange.Item4, cRange.Item2.RowId));
				}

				AddMessage(new EJA_ColorOfJacquardCouldNotBeSummarizedInOneRowMessage(_error100Ranges.First().Item1.VisualRowNumber, State, searchStringSegments, pinPosition));
			}

			// Verzahnung von MFRs bei nebeneinander liegender Fertigung
			// Problem Nr. 464
			if (_invalidKeRanges.Count != 0)
			{
				_sharedMethods.State = State; // GetPositionIdsAtIndex wird benötigt. Hier liegt der State vor überarbeitung von ProcessingUnitBase vor
				// Pin positions come from the adjacent-rectangle check over all invalid KE ranges;
				// each range is then searched as a rectangle between its two corner positions.
				var colorPositions = _sharedMethods.CheckForAdjacentRectanglesAndGetPinPositions(_invalidKeRanges);
				var pinsColor = colorPositions.Select(p => ((uint?)p.X, p.Y, (ControlDataKind?)null)).ToArray(); // Liefert Paare von ((uint?)p.X, p.Y, (ControlDataKind?)null), für jeden Quadrant der verzahnten Jacquards
				var searchStringSegments = new List<String>();
				foreach (var r in _invalidKeRanges)
				{
					var p1 = r.Item1;
					var p2 = r.Item2;
					searchStringSegments.Add(_searchSyntaxGenerator.SearchRectangleById(p1.X, p1.Y, p2.X, p2.Y));
				}

				// The visual row number comes from _firstInvalidKeErrorRow, so that row has to be
				// set whenever _invalidKeRanges is not empty.
				var message = new EJA_InvalidJacquardModuleMessage(_firstInvalidKeErrorRow.VisualRowNumber, State, searchStringSegments, pinsColor);

				AddMessage(message);
			}

			// Fehler 102
			if (_error102Ranges.Any())
			{
				// Same tuple layout and search rectangles as error 100, but this message carries
				// no visual row number.
				var pinPosition = State.GetPositionIdsAtIndex((int)_error102Ranges.First().Item3, _error102Ranges.First().Item1.RowIndex);
				var searchStringSegments = new List<String>();
				foreach (var cRange in _error102Ranges)
				{
					searchStringSegments.Add(_searchSyntaxGenerator.SearchRectangleById(cRange.Item3, cRange.Item1.RowId, cRange.Item4, cRange.Item2.RowId));
				}

				AddMessage(new EJA_PartialJacquardWithSystemSequenceMessage(State, searchStringSegments, pinPosition));
			}

			if (_error103Rows.Any())
			{
				// Error 103 pins at needle 0 of the first listed row and searches each listed row
				// as a whole.
				var pinPosition = State.GetPositionIdsAtIndex(0, _error103Rows.First().RowIndex);
				var searchStringSegments = new List<String>();
				foreach (var row in _error103Rows)
				{
					searchStringSegments.Add(_searchSyntaxGenerator.SearchRowById(row.RowId));
				}

				AddMessage(new EJA_SystemSequenceInCaAreaMessage(State, searchStringSegments, pinPosition));
			}

			// One message per jacquard key: the pin uses the stored needle index on the first
			// listed row, and the message names the jacquard by its table SortIndex.
			foreach (var (jacKey, (rows, item2)) in _error104Jacquards)
			{
				var pinPosition = State.GetPositionIdsAtIndex(item2, rows.First().RowIndex);
				var v = new List<String>();
				foreach (var row in rows)
				{
					v.Add(_searchSyntaxGenerator.SearchRowById(row.RowId));
				}

				AddMessage(new EJA_SystemSequenceAndSecondColorSequenceMessage(_tableJacquard[jacKey].SortIndex, State, v, pinPosition));
			}

			// Same shape as the remark 104 messages, for the jacquards collected under remark 105.
			foreach (var (jacKey, (rows, item2)) in _error105Jacquards)
			{
				var pinPosition = State.GetPositionIdsAtIndex(item2, rows.First().RowIndex);
				var v = new List<String>();
				foreach (var row in rows)
				{
					v.Add(_searchSyntaxGenerator.SearchRowById(row.RowId));
				}

				AddMessage(new EJA_SystemSequenceAndNotYarnColorMessage(_tableJacquard[jacKey].SortIndex, State, v, pinPosition));
			}

			total += sw0.ElapsedMilliseconds;
		}

		/// <summary>
		/// Treats the first row of the visual row range at fromRowIndex as the racking row and the
		/// others as design rows. Inside each shape span of the racking row, every gap of needles
		/// without a KE key moves into the design row whose front colour matches the gap's border
		/// colour by main colour number. Example: KE keys on needles 10 to 12 and 16, none on 13 to
		/// 15: at needle 16 the gap 13 to 15 (count 3) goes to the first design row whose colour at
		/// 12 matches needle 13.
		/// </summary>
		private void HandleRangesOfColors(Int32 fromRowIndex)
		{
			List<IRowData> rows = _keInsert.GetVisRowRange(State, State.GetRowByIndex(fromRowIndex).RowId, RowDataType.TechnicRowType, out var visRow).ToList();
			// A range needs the racking row plus at least one design row.
			if (rows.Count < 2)
			{
				return; // no ranges defined
			}

			var rackingRow = rows.First();
			var designRows = new List<IRowData>();
			for (int i = 1; i < rows.Count; i++)
			{
				designRows.Add(rows[i]);
			}

			var ranges = rackingRow.GetInsideShapeSpans();
			Key16[] colors = rackingRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).ToArray();
			INeedleDataKeKey keKeys = rackingRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);

			foreach (var range in ranges)
			{
				// lastInsideKeNeedle is the last needle seen with a KE key, range.Start - 1
				// meaning none yet; firstOutsideKeNeedle is the latest needle seen without one,
				// which at the gap's end is its last needle; lastOutside is true while no gap is
				// open.
				Int32 lastInsideKeNeedle = range.Start - 1;

				Int32 firstOutsideKeNeedle = range.Start - 1;
				Boolean lastOutside = true;

				for (Int32 cn = range.Start; cn < range.Start + range.Count; cn++)
				{
					if (keKeys[cn].Key != 0)
					{
						// A KE needle right after a gap closes the gap from lastInsideKeNeedle + 1
						// to cn - 1.
						if (!lastOutside)
						{
							Boolean colorFound = false;
							// The left border is tried only when a KE needle lies to the left
							// within this span; the design row must show the gap's first colour at
							// that KE needle.
							if (lastInsideKeNeedle != range.Start - 1)
							{
								UInt16 leftBorderColor = colors[(lastInsideKeNeedle) + 1].GetColorKeyMainNumber();
								IRowData cRow = designRows.FirstOrDefault(r => r.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)[(lastInsideKeNeedle)].GetColorKeyMainNumber() == leftBorderColor);
								if (cRow != null)
								{
									ShiftRowRange(rackingRow, cRow, (lastInsideKeNeedle) + 1, cn - (lastInsideKeNeedle + 1), false);

									colorFound = true;
								}
							}

							// Fallback from the right: the gap's last colour is matched against
							// each design row's colour at the KE needle cn; the count
							// firstOutsideKeNeedle - lastInsideKeNeedle equals the gap length,
							// e.g. 15 - 12 = 3.
							if (!colorFound)
							{
								UInt16 rightBorderColor = colors[firstOutsideKeNeedle].GetColorKeyMainNumber();
								IRowData cRow = designRows.FirstOrDefault(r => r.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)[cn].GetColorKeyMainNumber() == rightBorderColor);
								if (cRow != null)
								{
									ShiftRowRange(rackingRow, cRow, (lastInsideKeNeedle) + 1, firstOutsideKeNeedle - (lastInsideKeNeedle), false);
								}
							}

							lastOutside = true;
						}

						lastInsideKeNeedle = cn;
					}
					else
					{
						lastOutside = false;
						firstOutsideKeNeedle = cn;
					}
				}

				// A gap running to the span end has no right border, so only the left-border match
				// is tried, covering lastInsideKeNeedle + 1 up to the span end.
				if (!lastOutside)
				{
					UInt16 leftBorderColor = colors[lastInsideKeNeedle + 1].GetColorKeyMainNumber();
					IRowData cRow = designRows.FirstOrDefault(r => r.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)[(lastInsideKeNeedle)].GetColorKeyMainNumber() == leftBorderColor);
					if (cRow != null)
					{
						ShiftRowRange(rackingRow, cRow, (lastInsideKeNeedle) + 1, range.Start + range.Count - (lastInsideKeNeedle + 1), false);
					}
				}
			}
		}

		/// <summary>
		/// Splits each inside-shape span of the row into runs where both jacquard key and KE key
		/// are non-empty and their unflagged values stay the same, storing the runs under the row
		/// in _rowsWithJacquard. Example for span 0 to 9 with jacquard A and KE k1 on 2 to 4, A and
		/// k2 on 5 to 6, nothing on 7, B and k1 on 8 to 9: runs start 2 count 3, start 5 count 2,
		/// start 8 count 2.
		/// </summary>
		private void GetJacquardSpansOfRow(IRowData row)
		{
			INeedleDataJacquardKey keKey = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
			if (keKey.Occurrences.All(k => k.Key == 0))
			{
				return; // no ke key on this row
			}

			row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out KeKey16[] keyBuf);
			row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).TryGetInternalBuffer(out JKey16[] jacBuf);

			// Knitting area numbers count the inside-shape spans of this row from 1.
			UInt16 kAreaNr = 0;
			var keyInfo = new List<RowSpanInfo>();
			foreach (var span in row.GetInsideShapeSpans())
			{
				kAreaNr++; // jeder Innenbereich erhält eine Fertigungsbereichsnummer
				Int32 start = -1;
				Key16 start_jac = Key16.Empty;
				Key16 start_ke = Key16.Empty;
				var start_e = false;
				var start_f = false;

				// Erkenne jede Änderung zwischen keine Jacquard, Jacquard1, Jacquard2 ... und KeKey1, KeKey2...
				for (Int32 cn = span.Start; cn < span.Start + span.Count; cn++)
				{
					// An empty jacquard key or an empty KE key ends the open run at the previous
					// needle.
					if (jacBuf[cn].Key == JKey16.Empty.Key || keyBuf[cn].Key == KeKey16.Empty.Key)
					{
						if (start >= 0)
						{
							var jacRef = _tableJacquard.ContainsKey(start_jac) ? _tableJacquard[start_jac].JacquardSystemWorkflow : (UInt16)0;

							keyInfo.Add(new RowSpanInfo { JacTableKey = start_jac, Span = new PhxSpan<Int32> { Start = start, Count = cn - start }, KeKey = keyBuf[cn - 1], InvalidKe = start_e, FadeOutJacquardKe = start_f, KnittingAreaNumber = kAreaNr, JacquardSystemWorkflowId = jacRef });
							start_jac = Key16.Empty;
							start_ke = Key16.Empty;
							start = -1;
							start_e = false;
							start_f = false;
						}
					}
					else
					{
						Key16 curJacId;
						if (_unFlaggedJacKeys.ContainsKey(jacBuf[cn]))
						{
							curJacId = _unFlaggedJacKeys[jacBuf[cn]];
						}
						else
						{
							curJacId = jacBuf[cn].UnFlaggedKey;
							_unFlaggedJacKeys.Add(jacBuf[cn], curJacId);
						}

						Key16 curKeId;
						if (_unFlaggedKeKeys.ContainsKey(keyBuf[cn]))
						{
							curKeId = _unFlaggedKeKeys[keyBuf[cn]];
						}
						else
						{
							curKeId = keyBuf[cn].UnFlaggedKey;
							_unFlaggedKeKeys.Add(keyBuf[cn], curKeId);
						}

						// A new run records its unflagged keys, and when the KE module host is
						// found takes InvalidKe from a negative ValidOfVersion and sets
						// FadeOutJacquardKe false.
						if (start == -1)
						{
							start = cn;
							start_jac = curJacId;
							start_ke = curKeId;

							IModuleRegionHost host = State.SinglePattern.PatternProject.ModuleCollection.GetModuleRegionHost(curKeId); // #29734, #935

							if (host != null)
							{
								start_e = host.Module.MetaData.ValidOfVersion < 0;

								if (false /* other version: host.Module.ModuleType == ModuleTypes.JacquardPicture &&
									host.Module.ModuleSubType == ModuleSubTypes.C_JacquardPictureCounterWarn */)
								{
									start_f = true;
								}
								else
								{
									start_f = false;
								}
							}
						}
						else if (start_jac.Key != curJacId.Key ||
							start_ke.Key != curKeId.Key)
						{
							// A change of either unflagged key closes the current run at cn - 1
							// and opens the next one at cn with no gap between them.
							var jacRef = _tableJacquard.ContainsKey(start_jac) ? _tableJacquard[start_jac].JacquardSystemWorkflow : (UInt16)0;

							keyInfo.Add(new RowSpanInfo
							{
								JacTableKey = start_jac,
								Span = new PhxSpan<Int32> { Start = start, Count = cn - start },
								KeKey = keyBuf[cn - 1],
								InvalidKe = start_e,
								FadeOutJacquardKe = start_f,
								KnittingAreaNumber = kAreaNr,
								JacquardSystemWorkflowId = jacRef
							});

							start = cn;
							start_jac = curJacId;
							start_ke = curKeId;

							IModuleRegionHost host = State.SinglePattern.PatternProject.ModuleCollection.GetModuleRegionHost(curKeId); // #29734, #935
							if (host != null)
							{
								start_e = host.Module.MetaData.ValidOfVersion < 0;
								if (false /* other version: host.Module.ModuleType == ModuleTypes.JacquardPicture &&
									host.Module.ModuleSubType == ModuleSubTypes.C_JacquardPictureCounterWarn */)
								{
									start_f = true;
								}
								else
								{
									start_f = false;
								}
							}
						}
					}
				}

				// A run still open at the span end is closed there; its KeKey comes from the run's
				// first needle, while runs closed inside the loop take it from their last needle.
				if (start >= 0)
				{
					var jacRef = _tableJacquard.ContainsKey(start_jac) ? _tableJacquard[start_jac].JacquardSystemWorkflow : (UInt16)0;

					keyInfo.Add(new RowSpanInfo { JacTableKey = start_jac, Span = new PhxSpan<Int32> { Start = start, Count = span.Start + span.Count - start }, KeKey = keyBuf[start], InvalidKe = start_e, FadeOutJacquardKe = start_f, KnittingAreaNumber = kAreaNr, JacquardSystemWorkflowId = jacRef });
				}
			}

			// Rows without any run are not entered, so every entry in _rowsWithJacquard has at
			// least one run.
			if (keyInfo.Any())
			{
				_rowsWithJacquard[row] = keyInfo;
			}
		}

		/// <summary>
		/// Groups colours per shape part number into ordered colour groups. With one jacquard, each
		/// colour is its own group in sequence order. With several, a colour's predecessors are the
		/// colours directly before its last occurrence in each jacquard containing it, and colours
		/// are emitted in layers with no predecessor left. Example [1,2,3] and [2,3]: 1 has none, 2
		/// has {1}, 3 has {2}, giving [[1],[2],[3]]; for [1,2] and [2,1] no colour is free, so that
		/// part gets an empty list.
		/// </summary>
		private static Dictionary<ushort, List<List<ushort>>> DefineColorOrders(List<Tuple<ushort, List<ushort>>> jacquardsOfRow)
		{
			if (jacquardsOfRow.Count == 1)
			{
				var rslt1 = new List<List<ushort>>();
				for (int i = 0; i < jacquardsOfRow[0].Item2.Count; i++)
				{
					rslt1.Add(new List<ushort> { jacquardsOfRow[0].Item2[i] });
				}

				return new Dictionary<ushort, List<List<ushort>>> { { jacquardsOfRow[0].Item1, rslt1 } };
			}

			var rslt = new Dictionary<ushort, List<List<ushort>>>();
			foreach (var shapePartNumber in jacquardsOfRow.Select(j => j.Item1).Distinct())
			{
				var jacs = jacquardsOfRow.Where(j => j.Item1 == shapePartNumber).Select(j => j.Item2).ToList();

				if (jacs.Count == 1)
				{
					var rslt1 = new List<List<ushort>>();
					for (int i = 0; i < jacs[0].Count; i++)
					{
						rslt1.Add(new List<ushort> { jacs[0][i] });
					}

					rslt.Add(shapePartNumber, rslt1);
					continue;
				}

				var jacColors = jacs.SelectMany(j => j).Distinct().ToList();
				var dependencies = new List<List<ushort>>();

				for (var i = 0; i < jacColors.Count; i++)
				{
					dependencies.Add(new List<ushort>());
				}

				for (int i = 0; i < jacColors.Count; i++)
				{
					var nextColor = new HashSet<ushort>();

					var currentColor = jacColors[i];

					foreach (var jacItem in jacs.Where(j => j.Contains(currentColor)))
					{
						var reachedCurrentColor = false;

						for (int index = jacItem.Count - 1; index >= 0; index--)
						{
							var vColor = jacItem[index];

							if (reachedCurrentColor || vColor == currentColor)
							{
								if (reachedCurrentColor)
								{
									nextColor.Add(vColor);
									break;
								}

								reachedCurrentColor = true;
							}
						}
					}

					dependencies[i] = nextColor.ToList();
				}

				var currentColorIndex = 0;

				var tcs = new List<List<ushort>>();

				while (currentColorIndex < jacColors.Count)
				{
					var jl = new List<ushort>();
					var jf = new List<Int32>();

					for (var i = 0; i < dependencies.Count; i++)
					{
						if (dependencies[i].Count == 0)
						{
							jf.Add(i);
							jl.Add(jacColors[i]);
						}
					}

					// No colour is free of predecessors, as with 1 before 2 and 2 before 1; the
					// groups built so far for this part are discarded and it gets an empty list.
					if (!jf.Any())
					{
						// reurn empty structure
						tcs = new List<List<ushort>>();
						break;
					}

					// Within a layer, each colour above 0x100 gets a group of its own, and all
					// colours up to 0x100 share one group placed after them.
					foreach (var c in jl.Where(c => c > 0x100))
					{
						tcs.Add(new List<ushort>(new[] { c }));
					}

					var jl1 = jl.Where(c => c <= 0x100).ToList();
					if (jl1.Any())
					{
						tcs.Add(jl1);
					}

					currentColorIndex += jl.Count;

					// Emitted colours get a ushort.MaxValue placeholder so their list is never
					// empty again and they are not picked twice; then the layer's colours are
					// removed from every predecessor list.
					jf.Reverse();
					foreach (var i in jf)
					{
						dependencies[i] = new List<ushort>(new[] { ushort.MaxValue });
					}

					for (var i = 0; i < dependencies.Count; i++)
					{
						var l = dependencies[i];

						dependencies[i] = l.Except(jl).ToList();
					}
				}

				rslt.Add(shapePartNumber, tcs);
			}

			return rslt;
		}

		/// <summary>
		/// Moves needles pos to pos + count - 1 from fromRow to toRow: every needle data kind is
		/// copied without racking, then the range is cleared on fromRow. The writable buffers taken
		/// first are filled with empty values over the range and stored back with Set, so those
		/// nine kinds end up empty there.
		/// </summary>
		private void ShiftRowRange(IRowData fromRow, IRowData toRow, Int32 pos, Int32 count, Boolean hasConsiderJacquardInsertion = false)
		{
			INeedleDataSourceNeedleRw sourceNeedle = fromRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetWriteable();
			INeedleDataKeOffsetYRw keOffsetY = fromRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
			INeedleDataKeOffsetXRw keOffsetX = fromRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
			INeedleDataKeKeyRw keKey = fromRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
			INeedleDataJacquardKeyRw jacquardKey = fromRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
			INeedleDataColorIndexFrontRw colorFront = fromRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
			INeedleDataColorIndexRearRw colorRear = fromRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
			INeedleDataNeedleActionFrontRw actionFront = fromRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
			INeedleDataNeedleActionRearRw actionRear = fromRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

			INeedleDataTechnicInsertionRw technic = hasConsiderJacquardInsertion
				? toRow.GetOrDefault<INeedleDataTechnicInsertion>(NeedleDataKind.TechnicInsertion).GetWriteable()
				: null;

			// With hasConsiderJacquardInsertion set and any TechnicInsertion byte of toRow having
			// bit 2 set, only needles whose bit is clear are written to toRow; the clearing of
			// fromRow below still covers the whole range.
			if (technic != null && technic.Any(b => (2 & b) != 0))
			{
				// only copy the needles that are not marked as jacquard insertion
				var validSpans = new List<PhxSpan<Int32>>();
				// Builds spans of consecutive needles with the bit clear. Example: bit set on
				// needles 3 and 4 of 8 gives spans (0,3) and (5,3); with pos 2 and count 5 only
				// needles 2, 5 and 6 are copied.
				Int32 start = -1;
				Int32 ncount = 0;
				Int32 n = 0;
				foreach (Byte k in technic)
				{
					if ((2 & k) == 0)
					{
						if (start == -1)
						{
							start = n;
						}

						ncount++;
						// A span that reaches the last needle is closed here because no later
						// needle ends it.
						if (n == technic.Length - 1)
						{
							validSpans.Add(new PhxSpan<Int32>(start, ncount));
							start = -1;
							ncount = 0;
						}
					}
					else if (start != -1)
					{
						validSpans.Add(new PhxSpan<Int32>(start, ncount));
						start = -1;
						ncount = 0;
					}

					n++;
				}

				foreach (var span in validSpans)
				{
					if (pos <= span.Start && span.Start < pos + count ||
						pos < span.Start + span.Count && span.Start + span.Count <= pos + count ||
						span.Start <= pos && pos + count <= span.Start + span.Count)
					{
						Int32 first = Math.Max(span.Start, pos);
						Int32 last = Math.Min(span.Start + span.Count, pos + count) - 1;
						if (first <= last)
						{
							fromRow.CopyNeedles(first, first, last - first + 1, _dataKindsAll, ConsiderRacking.None, toRow);
						}
					}
				}
			}
			else
			{
				fromRow.CopyNeedles(pos, pos, count, _dataKindsAll, ConsiderRacking.None, toRow);
			}

			// Every needle data kind except SourceNeedle is cleared; SourceNeedle is instead
			// filled with 0 in its buffer below.
			NeedleDataKind[] kindsToClear = Enum.GetValues(typeof(NeedleDataKind)).OfType<NeedleDataKind>()
				.Where(dk => true /* other version: dk != NeedleDataKind.Shape */ && true /* other version: dk != NeedleDataKind.ShapePartNumber */ && dk != NeedleDataKind.SourceNeedle)
				.ToArray();
			fromRow.ClearNeedles(pos, count, false, kindsToClear);

			colorFront.Fill(pos, count, (Key16)0);
			colorRear.Fill(pos, count, (Key16)0);
			sourceNeedle.Fill(pos, count, 0);
			keOffsetY.Fill(pos, count, 0);
			keOffsetX.Fill(pos, count, 0);
			keKey.Fill(pos, count, KeKey16.Empty);
			actionFront.Fill(pos, count, NeedleActionId.Undefined);
			actionRear.Fill(pos, count, NeedleActionId.Undefined);
			jacquardKey.Fill(pos, count, JKey16.Empty);

			fromRow.Set(NeedleDataKind.SourceNeedle, sourceNeedle);
			fromRow.Set(NeedleDataKind.KeOffsetY, keOffsetY);
			fromRow.Set(NeedleDataKind.KeOffsetX, keOffsetX);
			fromRow.Set(NeedleDataKind.KeKey, keKey);
			fromRow.Set(NeedleDataKind.NeedleActionFront, actionFront);
			fromRow.Set(NeedleDataKind.NeedleActionRear, actionRear);
			fromRow.Set(NeedleDataKind.ColorIndexFront, colorFront);
			fromRow.Set(NeedleDataKind.ColorIndexRear, colorRear);
			fromRow.Set(NeedleDataKind.JacquardKey, jacquardKey);
		}

		/// <summary>
		/// One run found by GetJacquardSpansOfRow: needle span, unflagged jacquard key, flagged KE
		/// key, knitting area number, validity flags and workflow id.
		/// </summary>
		private class RowSpanInfo
		{
			public PhxSpan<Int32> Span;
			public Key16 JacTableKey;
			public KeKey16 KeKey;
			public UInt16 KnittingAreaNumber;
			public List<JacquardRowInfo> JacquardRowInfoList;
			public List<IRowData> TargetRows;
			public List<IJacquardColorItemRef> Sequence;
			public Boolean InvalidKe;
			public Boolean FadeOutJacquardKe;
			public UInt16 JacquardSystemWorkflowId;

			/// <summary>
			/// Compares only start and count, so runs at the same needles in different rows match
			/// whatever their keys; Start uses this to remove covered runs from other rows.
			/// </summary>
			public Boolean IsSameSpan(RowSpanInfo sp) => Span.Start == sp.Span.Start && Span.Count == sp.Span.Count;
		}

		private class JacquardKeInfo
		{
			public ITableItemRefJacquard JacTableItem;

			public IRegionizedModuleData Ke;
			public KeTile Tile;
			public List<IRowData> DesignRows;

			[CanBeNull] public IRegionizedModuleData KeNarrower;
			[CanBeNull] public KeTile TileNarrower;
			[CanBeNull] public List<IRowData> DesignRowsNarrower;

			public readonly List<IJacquardColorItemRef> Sequence2 = new List<IJacquardColorItemRef>();
		}

		/// <summary>
		/// Per jacquard row built in Start: InsertedRows starts empty, and the rows it holds at
		/// insertion time are filtered and inserted into State at RowInsertion's index.
		/// </summary>
		private class JacquardInserted
		{
			public List<IRowData> InsertedRows;
			public Int32 SequenceNr;
			public IRowData RowInsertion;
			public Int32 VisualRowOfJacquard;
			public UInt16 JacquardSystemWorkflowId;
		}
	}
}
