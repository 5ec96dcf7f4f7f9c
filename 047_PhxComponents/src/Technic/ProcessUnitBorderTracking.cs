/*
 * Finds, for each yarn carrier, the stretches of rows where it leaves an inside-shape span and
 * stops beyond it. It then adds carrier movements, and where needed whole new rows, so that the
 * carrier is parked over the neighbouring outside-shape gap until it is used again. GetYcOnBorders
 * walks the rows once and builds BorderInfo records per carrier color key. CheckSingleMovements
 * picks the records that span at least two visual rows, and InsertMovements widens the out-row
 * movement or inserts rows, using FindOptimalMovement to choose target positions. All of this runs
 * on the overrun calculator's carrier states, which are advanced, saved and restored as rows
 * change. FdfCorrection afterwards lowers correction values where a carrier collides with the
 * needle selection.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Phx.Components.Technic
{
	/// <summary>
	/// Start must run before any other member, because it creates the helpers and fields that every
	/// other method reads.
	/// </summary>
	public class ProcessUnitBorderTracking : ProcessUnitBase, IProcessUnitBorderTracking
	{
		/// <summary>
		/// A gap between two neighbouring inside-shape spans of one row. The gaps outside the first
		/// and last span carry only a border flag and keep a default span.
		/// </summary>
		private class OutsideShapeSpan
		{
			public IRowData row;
			public bool onLeftmostBorder;
			public bool onRightmostBorder;
			public bool noTrackingRequired;
			/// <summary>
			/// Gap needles from Start, inclusive, for Count needles; for example, inside spans
			/// 10..19 and 30..39 give Start 20 and Count 10.
			/// </summary>
			public PhxSpan<int> span;
		}

		/// <summary>
		/// One excursion of a carrier: rowOut is the row where it ended beyond an inside span,
		/// rowIn is the next row where it is found inside a span, and outsideSpanList holds the
		/// overlapping gaps of the rows in between.
		/// </summary>
		private class BorderInfo
		{
			public IRowData rowOut;
			public IRowData rowIn;
			/// <summary>
			/// The carrier's MoveTo in rowOut; GetYcOnBorders compares it with the MoveFrom in
			/// rowIn to choose startNeedle.
			/// </summary>
			public int moveToOut;
			public Side side;
			/// <summary>
			/// maxLeft and minRight form the intersection of all listed gaps, each narrowed by a 12
			/// Nic32 security distance; int.MinValue and int.MaxValue mean the side is unbounded.
			/// </summary>
			public int maxLeft;
			public int minRight;
			/// <summary>
			/// Set by CheckSingleMovements when the window is non-empty and startNeedle does not
			/// lie past its far edge; InsertMovements clears it again if stepping fails.
			/// </summary>
			public bool singleMovementPossible;
			/// <summary>
			/// Records that need no further work: untracked gaps, carriers already parked, and
			/// successful single movements. The second pass of InsertMovements skips them.
			/// </summary>
			public bool alreadyProcessed;
			public readonly List<OutsideShapeSpan> outsideSpanList = [];
			/// <summary>
			/// Stays -1 until rowIn is found; it is then the carrier's start position in rowIn,
			/// moved 12 Nic32 back against its direction.
			/// </summary>
			public int startNeedle = -1;
		}

		/// <summary>
		/// Pairs a BorderInfo with its carrier key so that InsertMovements can sort the work by
		/// rowOut.
		/// </summary>
		private class TrackingObject
		{
			public Key16 colorId;
			public BorderInfo bi;
		}

		private enum Side
		{
			fromLeft,
			fromRight
		}

		public override string UnitAbbreviation => EvidenceMessageKind.BTR.ToString();

		private IYarnCarrierCommonFunctions common;
		private NeedlePositionConverter converter;
		private IProcessUnitOverrunCalculator overrunCalculator;
		private IProcessUnitSharedMethods shared;
		private IProcessUnitCollisionPrevention collisionPrevention;
		private IMachineData machineData;
		/// <summary>
		/// Taken from the overrun calculator; the code writes MoveTo and corrections into these
		/// current states and reads AbsolutePosNic32 back after CalculateVirtualPosition, so it
		/// relies on the calculator working on these same objects.
		/// </summary>
		private Dictionary<Key16, YcStateContainer> stateDict;
		private Dictionary<Key16, TrackAssignmentMetaData> basePosDict;
		/// <summary>
		/// Per carrier key, excursions in row order; the last entry is the open one while its rowIn
		/// is null.
		/// </summary>
		private readonly Dictionary<Key16, List<BorderInfo>> borderInfoDict = [];
		private readonly List<TrackingObject> trackingList = [];
		/// <summary>
		/// Rows created by InsertRowAndMoveYc, handed to CheckPlatingColors after all insertions.
		/// </summary>
		private readonly HashSet<IRowData> rowsInserted = [];
		/// <summary>
		/// Knitting element whose state data is inserted over every needle range added to a carrier
		/// movement.
		/// </summary>
		private IModuleData keFloatKick;
		private readonly IKEInsert keInsert = DependencyInjectionFactory.GetInstance<IKEInsert>();
		private bool m_bMcIsOKC;
		private bool m_bMcIsEKC;
		private bool m_bMcIsCoarse;
		private ITableRefYc ycTable;
		/// <summary>
		/// Row index of the last overrun state saved by CheckAdjustFdf; -1 means none has been
		/// saved yet, so a rewind restarts from row 0.
		/// </summary>
		private int lastSavedStateRowIndex = -1;
		/// <summary>
		/// Floor for correction values in CheckAdjustFdf; a decrement below 60 ends the search with
		/// false.
		/// </summary>
		private readonly int K_nMinGapDeziNic = 60;

		/// <summary>
		/// These distances are in the doubled-position units of StaggeringPattern, where
		/// AbsolutePosNic32 is multiplied by 2, so 12 here is 6 Nic32. The coarse variants apply
		/// when SysDistance exceeds 8.
		/// </summary>
		private readonly int DEFAULT_KORREKTUR_32 = 12;
		private readonly int DEFAULT_GROB_KORREKTUR_32 = 18;
		private readonly int OFFSET_IM_GESTRICK_32 = 12;
		private readonly int OFFSET_GROB_IM_GESTRICK_32 = 18;

		/// <summary>
		/// Wider windows and step sizes used by StaggeringPattern when either carrier is one of the
		/// plating or RPF types.
		/// </summary>
		private readonly int PLATTIER_DEFAULT_KORREKTUR_32 = 24;
		private readonly int PLATTIER_OFFSET_IM_GESTRICK_32 = 24;

		/// <summary>
		/// The needle data kinds passed to every keInsert.InsertTo call in this class.
		/// </summary>
		private const NeedleDataKind Mask
				= NeedleDataKind.NeedleActionFront
				| NeedleDataKind.NeedleActionRear;
				// other version: | NeedleDataKind.NeedleActionHook

		public override void Start()
		{
			// Processes the whole pattern, from row 0 to the last row.
			Start(0, State.NrOfRows - 1);
		}

		public void Start(int fromRowIndex, int toRowIndex)
		{
			ycTable = Order.TableYc;

			// Each helper is a fresh instance bound to the same State. collisionPrevention is set
			// to CheckOnly because it is used only to query ranges and needle raises.
			shared = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
			shared.State = State;

			common = DependencyInjectionFactory.GetInstance<IYarnCarrierCommonFunctions>();
			common.StateData = State;

			overrunCalculator = DependencyInjectionFactory.GetInstance<IProcessUnitOverrunCalculator>();
			overrunCalculator.Init(State);
			overrunCalculator.Initialize();
			overrunCalculator.IsCalculateBindings = true;

			collisionPrevention = DependencyInjectionFactory.GetInstance<IProcessUnitCollisionPrevention>();
			collisionPrevention.CheckOnly = true;
			collisionPrevention.Init(State);
			collisionPrevention.Initialize();

			// The converter and carrier states come from the overrun calculator, so all needle and
			// Nic32 conversions and positions match what it computes.
			converter = overrunCalculator.Converter;
			stateDict = overrunCalculator.GetCurrentYcState();
			machineData = State.FindMachineData();

			// Without machine data all three flags stay false, so the fine offsets and the
			// non-OKC/EKC staggering path apply.
			if (machineData != null)
			{
				m_bMcIsOKC = string.Equals(machineData.Attrib.BaseData.CPU, "OKC", StringComparison.OrdinalIgnoreCase);
				m_bMcIsEKC = string.Equals(machineData.Attrib.BaseData.CPU, "EKC", StringComparison.OrdinalIgnoreCase);
				m_bMcIsCoarse = machineData.Attrib.System.SysDistance > 8;
			}

			// The cast assumes the metadata value is exactly this dictionary type; any other type
			// throws InvalidCastException.
			basePosDict = (Dictionary<Key16, TrackAssignmentMetaData>)State.MetaData.GetCustomMetaData("YcTrackAssignment").Value;

			keFloatKick = shared.LoadAndLocalizeKe(Guid.Parse("abe61eac-3bac-4dc7-8992-8c9a43ae7882"));

			// The order is required: GetYcOnBorders fills borderInfoDict, CheckSingleMovements
			// derives trackingList from it, and InsertMovements edits rows based on both.
			GetYcOnBorders();
			CheckSingleMovements();
			InsertMovements();

			common.CheckPlatingColors(rowsInserted);

			// After the row edits, one full overrun pass recomputes every carrier state, and the
			// calculator is reinitialized again before FdfCorrection rewinds and restarts it row
			// by row.
			overrunCalculator.Initialize();
			overrunCalculator.Start();
			overrunCalculator.Initialize();

			FdfCorrection();
		}

		/// <summary>
		/// Makes one pass over the rows in ascending order and opens or closes carrier excursions
		/// per inside span. Open excursions then grow with each later row's overlapping gap, so the
		/// outcome depends on running every row from 0 in sequence.
		/// </summary>
		private void GetYcOnBorders()
		{
			for (int rowIndex = 0; rowIndex < State.NrOfRows; rowIndex++)
			{
				var row = State.GetRowByIndex(rowIndex);

				var controlDataYcs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);

				// Advancing the calculator one row at a time leaves stateDict describing the
				// carriers after this row.
				overrunCalculator.Start(rowIndex, rowIndex);

				var insideSpans = row.GetInsideShapeSpansWithPieceNumbers().ToArray();
				for (int i = 0; i < insideSpans.Length; i++)
				{
					var spanStart = insideSpans[i].span.Start;
					// Inclusive end; Start 10 with Count 10 gives 19.
					var spanEnd = insideSpans[i].span.Start + insideSpans[i].span.Count - 1;

					OutsideShapeSpan outsideShapeSpanLeft = new();
					OutsideShapeSpan outsideShapeSpanRight = new();
					outsideShapeSpanLeft.row = row;
					outsideShapeSpanRight.row = row;

					// The first span's left gap is the area outside the pattern and is never
					// tracked; the last span's right gap is treated the same way further down.
					if (i == 0)
					{
						outsideShapeSpanLeft.onLeftmostBorder = true;
						outsideShapeSpanLeft.noTrackingRequired = true;
					}
					else
					{
						// Span left to current insideshape span
						var endLeftInsideShapeSpan = insideSpans[i - 1].span.Start + insideSpans[i - 1].span.Count - 1;

						// For a previous span ending at 19 and a current span starting at 30:
						// Start 20, Count 30 - 19 - 1 = 10.
						outsideShapeSpanLeft.span.Start = endLeftInsideShapeSpan + 1;
						outsideShapeSpanLeft.span.Count = spanStart - endLeftInsideShapeSpan - 1;

						outsideShapeSpanLeft.onLeftmostBorder = false;

						// With exactly two fabric pieces, a gap between spans of different part
						// numbers separates the pieces and is not tracked. A gap between spans of
						// the same part keeps the default false.
						if (State.MultiFabricPieceCount == 2 && insideSpans.Length >= 2)
						{
							if (insideSpans[i].partNumber != insideSpans[i - 1].partNumber)
							{
								outsideShapeSpanLeft.noTrackingRequired = true;
							}
						}
						else
						{
							outsideShapeSpanLeft.noTrackingRequired = false;
						}
					}

					if (i == insideSpans.Length - 1)
					{
						outsideShapeSpanRight.onRightmostBorder = true;
						outsideShapeSpanRight.noTrackingRequired = true;
					}
					else
					{
						// Span right to current insideshape span
						outsideShapeSpanRight.span.Start = spanEnd + 1;
						outsideShapeSpanRight.span.Count = insideSpans[i + 1].span.Start - spanEnd - 1;

						outsideShapeSpanRight.onRightmostBorder = false;

						if (State.MultiFabricPieceCount == 2 && insideSpans.Length >= 2)
						{
							if (insideSpans[i].partNumber != insideSpans[i + 1].partNumber)
							{
								outsideShapeSpanRight.noTrackingRequired = true;
							}
						}
						else
						{
							outsideShapeSpanRight.noTrackingRequired = false;
						}
					}

					foreach (var yc in controlDataYcs)
					{
						var ycKey = yc.YcColorKey;

						// Creates the list the first time a carrier key is seen, so later indexing
						// by ycKey cannot miss.
						if (!borderInfoDict.TryGetValue(ycKey, out _))
						{
							borderInfoDict[ycKey] = [];
						}


						// The indexer throws KeyNotFoundException when the calculator has no state
						// for this carrier.
						var ycState = stateDict[ycKey].current;

						// A carrier belongs to this span when its left color needle lies in
						// [spanStart, spanEnd]; ushort.MaxValue is accepted as well.
						if (yc.ColorPosLeftNeedle == ushort.MaxValue || yc.ColorPosLeftNeedle >= spanStart && yc.ColorPosLeftNeedle <= spanEnd)
						{
							var borderInfo = borderInfoDict[ycKey].LastOrDefault();

							// A carrier found inside a span while its last excursion is still open
							// closes it here. startNeedle becomes MoveFrom, or MoveTo when the
							// carrier travels away from its exit side and its previous MoveTo lay
							// beyond MoveFrom; it is then moved 12 Nic32 back against the
							// direction.
							if (borderInfo != null && borderInfo.rowIn == null)
							{
								borderInfo.rowIn = row;
								if (borderInfo.side == Side.fromLeft && ycState.LeftToRight)
								{
									if (borderInfo.moveToOut <= ycState.MoveFrom)
									{
										borderInfo.startNeedle = AddSecurityDistance(ycState.MoveFrom, ycState.LeftToRight ? -12 : 12);
									}
									else
									{
										borderInfo.startNeedle = AddSecurityDistance(ycState.MoveTo, ycState.LeftToRight ? -12 : 12);
									}
								}
								else if (borderInfo.side == Side.fromRight && !ycState.LeftToRight)
								{
									if (borderInfo.moveToOut >= ycState.MoveFrom)
									{
										borderInfo.startNeedle = AddSecurityDistance(ycState.MoveFrom, ycState.LeftToRight ? -12 : 12);
									}
									else
									{
										borderInfo.startNeedle = AddSecurityDistance(ycState.MoveTo, ycState.LeftToRight ? -12 : 12);
									}
								}
								else
								{
									// When the carrier's direction does not match the side it left
									// from, MoveFrom is always used.
									borderInfo.startNeedle = AddSecurityDistance(ycState.MoveFrom, ycState.LeftToRight ? -12 : 12);
								}
							}

							// Only yc's which are not on the border
							if (!(/* yc.BorderPos == IControlDataEnums.YCBorderPos.Left ||
								yc.BorderPos == IControlDataEnums.YCBorderPos.Right ||
								yc.BorderPos == IControlDataEnums.YCBorderPos.Both ||
								yc.Clamp == ClampInstruction.Down ||
								yc.Clamp == ClampInstruction.Waistband ||
								yc.Clamp == ClampInstruction.WaistbandT1 ||
								yc.Clamp == ClampInstruction.WaistbandType3 ||
								yc.Clamp == ClampInstruction.TuckEdge || (other version) */
								ycState.Swiveled)
							)
							{
								// Reached only for carriers whose state is not Swiveled. Both span
								// ends are converted to Nic32 so they can be compared with the
								// absolute carrier position.
								var lastProcessedAbsYcPos = converter.NeedlePositionToNic32(spanStart);
								var nextProcessedAbsYcPos = converter.NeedlePositionToNic32(spanEnd);

								if (ycState.LeftToRight)
								{
									// A left-to-right carrier standing at or beyond the span's
									// last needle has left into the right gap. This opens a
									// fromLeft excursion whose window is that gap narrowed by the
									// security distance, and is unbounded when the gap is the
									// outer border.
									if (ycState.AbsolutePosNic32 >= nextProcessedAbsYcPos)
									{
										borderInfo = new BorderInfo
										{
											rowOut = row,
											rowIn = null,
											moveToOut = ycState.MoveTo,
											side = Side.fromLeft,
											maxLeft = outsideShapeSpanRight.noTrackingRequired ? int.MinValue : AddSecurityDistance(outsideShapeSpanRight.span.Start, 12),
											minRight = outsideShapeSpanRight.noTrackingRequired ? int.MaxValue : AddSecurityDistance(outsideShapeSpanRight.span.Start + outsideShapeSpanRight.span.Count - 1, -12),
										};

										borderInfo.outsideSpanList.Add(outsideShapeSpanRight);
										borderInfoDict[ycKey].Add(borderInfo);
									}
								}
								else
								{
									// Mirror case: a right-to-left carrier at or before the first
									// needle has left into the left gap.
									if (ycState.AbsolutePosNic32 <= lastProcessedAbsYcPos)
									{
										borderInfo = new BorderInfo
										{
											rowOut = row,
											rowIn = null,
											moveToOut = ycState.MoveTo,
											side = Side.fromRight,
											maxLeft = outsideShapeSpanLeft.noTrackingRequired ? int.MinValue : AddSecurityDistance(outsideShapeSpanLeft.span.Start, 12),
											minRight = outsideShapeSpanLeft.noTrackingRequired ? int.MaxValue : AddSecurityDistance(outsideShapeSpanLeft.span.Start + outsideShapeSpanLeft.span.Count - 1, -12),
										};
										borderInfo.outsideSpanList.Add(outsideShapeSpanLeft);
										borderInfoDict[ycKey].Add(borderInfo);
									}
								}
							}
						}
					}

					// After the carriers are handled, every still-open excursion of any carrier is
					// extended by the gap of this row that overlaps its last gap.
					foreach (var borderInfoList in borderInfoDict)
					{
						var borderInfo = borderInfoList.Value.LastOrDefault();

						if (borderInfo != null && borderInfo.rowIn == null)
						{
							var lastOutsideShapeSpan = borderInfo.outsideSpanList.Last();

							// The excursion's own rowOut is skipped, and so is any row that has
							// already contributed a gap, which limits each excursion to at most
							// one gap per row. An excursion whose last gap is untracked never
							// grows.
							if (!lastOutsideShapeSpan.noTrackingRequired  && borderInfo.rowOut != row && lastOutsideShapeSpan.row != row)
							{
								// The left gap is tried first, so at most one of the two gaps is
								// added per inside span.
								if (OutsideShapeSpansOverlap(lastOutsideShapeSpan, outsideShapeSpanLeft))
								{
									borderInfo.outsideSpanList.Add(outsideShapeSpanLeft);
									if (!outsideShapeSpanLeft.onLeftmostBorder)
									{
										// The window keeps the largest left bound and the smallest
										// right bound; for gaps 20..29 and 24..35 it ends up
										// between roughly 24 and 29, each narrowed by the security
										// distance.
										borderInfo.maxLeft = Math.Max(borderInfo.maxLeft, AddSecurityDistance(outsideShapeSpanLeft.span.Start, 12));
									}
									borderInfo.minRight = Math.Min(borderInfo.minRight, AddSecurityDistance(outsideShapeSpanLeft.span.Start + outsideShapeSpanLeft.span.Count - 1, -12));
								}
								else if (OutsideShapeSpansOverlap(lastOutsideShapeSpan, outsideShapeSpanRight))
								{
									borderInfo.outsideSpanList.Add(outsideShapeSpanRight);
									borderInfo.maxLeft = Math.Max(borderInfo.maxLeft, AddSecurityDistance(outsideShapeSpanRight.span.Start, 12));
									if (!outsideShapeSpanRight.onRightmostBorder)
									{
										borderInfo.minRight = Math.Min(borderInfo.minRight, AddSecurityDistance(outsideShapeSpanRight.span.Start + outsideShapeSpanRight.span.Count - 1, -12));
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Marks untracked excursions as done. It queues each closed excursion whose rowIn is at
		/// least two visual rows after rowOut; for example, visual rows 5 and 7 qualify, while 5
		/// and 6 do not. Excursions that never closed are not queued.
		/// </summary>
		private void CheckSingleMovements()
		{
			foreach (var borderInfoList in borderInfoDict)
			{
				foreach (var borderInfo in borderInfoList.Value)
				{
					// First() cannot fail here, because both places that create a BorderInfo add
					// one gap immediately.
					var firstOutsideShapeSpan = borderInfo.outsideSpanList.First();

					if (firstOutsideShapeSpan == null || firstOutsideShapeSpan.noTrackingRequired)
					{
						borderInfo.alreadyProcessed = true;
						continue;
					}

					if (borderInfo.rowIn != null && borderInfo.rowIn.VisualRowNumber - borderInfo.rowOut.VisualRowNumber >= 2)
					{
						TrackingObject tro = new TrackingObject()
						{
							bi = borderInfo,
							colorId = borderInfoList.Key
						};

						trackingList.Add(tro);

						// A single widened movement is considered only for a non-empty window that
						// does not lie behind startNeedle in the direction of travel.
						if (borderInfo.maxLeft < borderInfo.minRight)
						{
							if (!(borderInfo.side == Side.fromLeft && borderInfo.startNeedle > borderInfo.minRight) &&
								!(borderInfo.side == Side.fromRight && borderInfo.startNeedle < borderInfo.maxLeft))
							{
								borderInfo.singleMovementPossible = true;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The first pass tries to reach the window by lengthening the out-row movement needle by
		/// needle. The second pass handles what remains: it picks the movement that spans the most
		/// later gaps and inserts rows for the further gaps. Both passes walk excursions by rowOut
		/// so the calculator mostly moves forward.
		/// </summary>
		private void InsertMovements()
		{
			overrunCalculator.Initialize();
			IRowData lastOverrunCalculatedRow = null;

			// Sorting by rowOut lets the calculator advance incrementally from the last calculated
			// row to the next rowOut.
			var tro = trackingList.OrderBy(x => x.bi.rowOut.RowIndex).ToList();

			foreach (var trackingObject in tro)
			{
				overrunCalculator.Start(lastOverrunCalculatedRow?.RowIndex ?? 0, trackingObject.bi.rowOut.RowIndex);
				lastOverrunCalculatedRow = trackingObject.bi.rowOut;

				var actYch = Order.TableYc[trackingObject.colorId];
				var ycState = stateDict[trackingObject.colorId].current;

				// Needle position of the carrier, rounded to the nearest needle.
				var currentPos = converter.Nic32PositionToNeedle(ycState.AbsolutePosNic32, RoundingType.RoundCommercial);

				if (trackingObject.bi.singleMovementPossible)
				{
					bool success = false;
					var curMoveTo = ycState.MoveTo;

					if (trackingObject.bi.side == Side.fromLeft)
					{
						// The carrier already stands inside the window at or past startNeedle, so
						// no movement is added.
						if (currentPos >= trackingObject.bi.startNeedle && currentPos > trackingObject.bi.maxLeft && currentPos < trackingObject.bi.minRight)
						{
							trackingObject.bi.alreadyProcessed = true;
							continue;
						}

						// Each step moves MoveTo one needle further and recalculates the position.
						// The loop stops on success or once the carrier reaches minRight without
						// entering a valid position.
						while (currentPos < trackingObject.bi.minRight && !success)
						{
							ycState.MoveTo++;
							overrunCalculator.CalculateVirtualPosition(trackingObject.colorId);

							currentPos = converter.Nic32PositionToNeedle(ycState.AbsolutePosNic32, RoundingType.RoundCommercial);
							if (currentPos >= trackingObject.bi.startNeedle && currentPos > trackingObject.bi.maxLeft && currentPos < trackingObject.bi.minRight)
							{
								success = true;
							}
						}
					}
					else
					{
						if (currentPos <= trackingObject.bi.startNeedle && currentPos > trackingObject.bi.maxLeft && currentPos < trackingObject.bi.minRight)
						{
							trackingObject.bi.alreadyProcessed = true;
							continue;
						}

						while (currentPos > trackingObject.bi.maxLeft && !success)
						{
							ycState.MoveTo--;
							overrunCalculator.CalculateVirtualPosition(trackingObject.colorId);

							currentPos = converter.Nic32PositionToNeedle(ycState.AbsolutePosNic32, RoundingType.RoundCommercial);
							if (currentPos <= trackingObject.bi.startNeedle && currentPos > trackingObject.bi.maxLeft && currentPos < trackingObject.bi.minRight)
							{
								success = true;
							}
						}
					}

					// On success the rowOut movement is extended to the new MoveTo. Otherwise
					// MoveTo is reset and the position recomputed so the state matches the
					// unchanged row, and the second pass takes over.
					if (success)
					{
						InsertKnittingElement(trackingObject.bi.rowOut, trackingObject.colorId, ycState);
						trackingObject.bi.alreadyProcessed = true;
					}
					else
					{
						ycState.MoveTo = curMoveTo;
						overrunCalculator.CalculateVirtualPosition(trackingObject.colorId);

						trackingObject.bi.singleMovementPossible = false;
					}
				}
			}

			// Resets the calculator, so the second pass recomputes each rowOut from its saved
			// checkpoint or from scratch.
			overrunCalculator.Initialize();

			foreach(var trackingObject in tro)
			{
				if (trackingObject.bi.alreadyProcessed) { continue; }

				// When an earlier excursion moved the calculator past this rowOut, it is rewound
				// to checkpoint 1, saved at the previous rowOut. Checkpoint 1 is then overwritten
				// with this rowOut.
				if (overrunCalculator.LastProcessedRowIndex > trackingObject.bi.rowOut.RowIndex)
				{
					overrunCalculator.RestoreState(1);
				}

				overrunCalculator.Start(trackingObject.bi.rowOut.RowIndex, trackingObject.bi.rowOut.RowIndex);
				overrunCalculator.SaveState(1);
				
				lastOverrunCalculatedRow = trackingObject.bi.rowOut;

				var actYch = Order.TableYc[trackingObject.colorId];
				var ycState = stateDict[trackingObject.colorId].current;

				var currentMoveTo = ycState.MoveTo;
				var listIndex = 0;

				// Slot int.MaxValue is a scratch checkpoint: FindOptimalMovement changes
				// direction, corrections and MoveTo on the live state, and the restore discards
				// those trials before the chosen result is applied.
				overrunCalculator.SaveState(int.MaxValue);
				var moveTo = FindOptimalMovement(trackingObject, listIndex, stateDict[trackingObject.colorId], ycState.LeftToRight, out var bestMoveTo, out var bestIndex, out var newFdfPosNic32);
				overrunCalculator.RestoreState(int.MaxValue);

				// 0 means no step from this rowOut reached any later gap.
				if (moveTo == 0)
				{
					// Don't work with this border anymore
					continue;
				}
				else
				{
					ycState.MoveTo = bestMoveTo;
					overrunCalculator.CalculateVirtualPosition(trackingObject.colorId);
					var ycPos = converter.Nic32PositionToNeedle(ycState.AbsolutePosNic32, RoundingType.RoundCommercial);

					// The movement is extended to bestMoveTo, the row is recalculated, and it is
					// extended again to the rounded needle the carrier actually reaches. A
					// correction of 5 is then set on the side the carrier travels towards.
					if (bestMoveTo != currentMoveTo)
					{
						InsertKnittingElement(lastOverrunCalculatedRow, trackingObject.colorId, ycState);
						overrunCalculator.Start(lastOverrunCalculatedRow.RowIndex, lastOverrunCalculatedRow.RowIndex);

						ycState.MoveTo = ycPos;
						InsertKnittingElement(lastOverrunCalculatedRow, trackingObject.colorId, ycState);

						var _iControlDataYcs = lastOverrunCalculatedRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
						IControlDataYcRw ycToMove = _iControlDataYcs.FirstOrDefault(ycHlp => ycHlp.YcColorKey.Key == trackingObject.colorId.Key);

						if (ycToMove != null)
						{
							var _iControlDataYcs1 = lastOverrunCalculatedRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
							IControlDataYcRw ycAssignedToYc = _iControlDataYcs1.FirstOrDefault(ycToFind => ycToFind.YcColorKey.Key == ycToMove.YcColorKey.Key);

							if (ycAssignedToYc != null)
							{
								if (ycState.LeftToRight)
								{
									ycAssignedToYc.CorrectionRightDeziNic = 5;
								}
								else
								{
									ycAssignedToYc.CorrectionLeftDeziNic = 5;
								}

								lastOverrunCalculatedRow.Set(ControlDataKind.Ycs, _iControlDataYcs1);
							}
						}
					}

					// The best movement does not cover the last gap, so the remaining gaps from
					// bestIndex onward are searched for a row into which an extra movement can be
					// inserted.
					if (bestIndex < trackingObject.bi.outsideSpanList.Count - 1)
					{
						// Try search in all possible rows starting with the last
						bool searchToRight = false;

						for (int lookRowIndex = bestIndex; lookRowIndex < trackingObject.bi.outsideSpanList.Count; lookRowIndex++)
						{
							var rowToInsertYc = trackingObject.bi.outsideSpanList[lookRowIndex].row;
							var baseRow = rowToInsertYc;

							// FindRowForTracking may step back to an earlier row. In that case
							// lookRowIndex is moved back to the last gap whose row is not after
							// the returned row.
							rowToInsertYc = FindRowForTracking(rowToInsertYc);

							if (rowToInsertYc == null)
							{
								continue;
							}

							// An insertion needs at least two rows between the last changed row
							// and the target row.
							var rowTooClose = rowToInsertYc.RowIndex - lastOverrunCalculatedRow.RowIndex < 2;
							var currentLookRowIndex = lookRowIndex;

							if (baseRow.RowIndex != rowToInsertYc.RowIndex)
							{
								for (int i = lookRowIndex; i > bestIndex; i--)
								{
									if (trackingObject.bi.outsideSpanList[i].row.RowIndex <= rowToInsertYc.RowIndex)
									{
										lookRowIndex = i;
										break;
									}
								}
							}

							overrunCalculator.Start(rowToInsertYc.RowIndex, rowToInsertYc.RowIndex);
							overrunCalculator.SaveState(int.MaxValue);

							// Both directions are tried from one needle beside the current
							// position, each in its own scratch checkpoint, and the larger reach
							// wins. On a tie the previous direction is kept, starting with left.
							ycState.MoveFrom = ycState.MoveTo = ycPos - 1;
							var moveToLeft = FindOptimalMovement(trackingObject, lookRowIndex, stateDict[trackingObject.colorId], false, out var bestMoveToLeft, out var bestIndexLeft, out var newFdfPosLeftNic32);
							overrunCalculator.RestoreState(int.MaxValue);
							overrunCalculator.SaveState(int.MaxValue);

							ycState.MoveFrom = ycState.MoveTo = ycPos + 1;
							var moveToRight = FindOptimalMovement(trackingObject, lookRowIndex, stateDict[trackingObject.colorId], true, out var bestMoveToRight, out var bestIndexRight, out var newFdfPosRightNic32);
							overrunCalculator.RestoreState(int.MaxValue);

							// Neither direction reaches a further gap from this row, so the index
							// is reset and the next gap is tried.
							if (moveToLeft == 0 && moveToRight == 0)
							{
								lookRowIndex = currentLookRowIndex;
							}
							else
							{
								if (moveToLeft > moveToRight)
								{
									searchToRight = false;
									bestIndex = bestIndexLeft;
									newFdfPosNic32 = newFdfPosLeftNic32;
									bestMoveTo = bestMoveToLeft;
								}
								else if (moveToLeft < moveToRight)
								{
									searchToRight = true;
									bestIndex = bestIndexRight;
									newFdfPosNic32 = newFdfPosRightNic32;
									bestMoveTo = bestMoveToRight;
								}
								else
								{
									if (searchToRight)
									{
										bestIndex = bestIndexRight;
										newFdfPosNic32 = newFdfPosRightNic32;
										bestMoveTo = bestMoveToRight;
									}
									else
									{
										bestIndex = bestIndexLeft;
										newFdfPosNic32 = newFdfPosLeftNic32;
										bestMoveTo = bestMoveToLeft;
									}
								}

								var span = trackingObject.bi.outsideSpanList[lookRowIndex].span;
								var spanStart = span.Start;
								var spanEnd = span.Start + span.Count - 1;
								// Row insertion happens only when the position found lies strictly
								// inside the gap at lookRowIndex and the target row is not too
								// close.
								var overlapPos = converter.Nic32PositionToNeedle(newFdfPosNic32, RoundingType.RoundCommercial);

								if (!rowTooClose &&
										overlapPos > spanStart &&
										overlapPos < spanEnd)
								{
									var _iControlDataYcs = lastOverrunCalculatedRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
									var ycToMove = _iControlDataYcs.FirstOrDefault(ycHlp => ycHlp.YcColorKey.Key == trackingObject.colorId.Key);

									var position = searchToRight ? ycPos + 1 : ycPos - 1;
									// A new row is inserted at the target row, holding only this
									// carrier, moved from one needle beside ycPos to bestMoveTo.
									var newRow = InsertRowAndMoveYc(rowToInsertYc, ycToMove, position, bestMoveTo, searchToRight);
									// When the start needle lies in the gap, the needles between
									// it and the nearer gap edge are set to tuck. For gap 20..29
									// with position 22, to is 2 and from is 7, so needles 20 and
									// 21 are tucked.
									if (position >= spanStart && position <= spanEnd)
									{
										var to = position - spanStart;
										var from = spanEnd - position;;

										var _writeable = newRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
										var _writeable1 = newRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

										int lastRackingValue = newRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;

										if (to < from)
										{
											for (int x = spanStart; x < position; x++)
											{
												// Rear needles are shifted by the racking value;
												// positions outside 0..NrOfNeedles-1 get no rear
												// tuck.
												var relativeRackingPos = x - lastRackingValue;

												_writeable[x] = NeedleActionId.Tuck;
												if (relativeRackingPos >= 0 && relativeRackingPos < State.NrOfNeedles)
												{
													_writeable1[relativeRackingPos] = NeedleActionId.Tuck;
												}
											}
										}
										else
										{
											for (int x = position + 1; x <= spanEnd; x++)
											{
												var relativeRackingPos = x - lastRackingValue;

												_writeable[x] = NeedleActionId.Tuck;
												if (relativeRackingPos >= 0 && relativeRackingPos < State.NrOfNeedles)
												{
													_writeable1[relativeRackingPos] = NeedleActionId.Tuck;
												}
											}
										}

										newRow.Set(NeedleDataKind.NeedleActionFront, _writeable);
										newRow.Set(NeedleDataKind.NeedleActionRear, _writeable1);
									}

									// Runs the calculator from the new row up to the row before
									// rowIn inside a scratch checkpoint, then restores it and
									// recalculates only the new row.
									overrunCalculator.SaveState(int.MaxValue);

									// Start to overrunCalc when newRow is inserted
									overrunCalculator.Start(newRow.RowIndex, trackingObject.bi.rowIn.RowIndex - 1);
									overrunCalculator.RestoreState(int.MaxValue);

									overrunCalculator.Start(newRow.RowIndex, newRow.RowIndex);
									ycPos = converter.Nic32PositionToNeedle(ycState.AbsolutePosNic32, RoundingType.RoundCommercial);
									ycState.MoveTo = ycPos;
									// The new row's movement is extended to the carrier's
									// resulting rounded needle position.
									InsertKnittingElement(newRow, trackingObject.colorId, ycState);

									// For autarkic machines we set the parameters directly in this row and don't need a knitting element.
									if (actYch.YarnCarrierType == YcType.Autarkic)
									{
										// other version (the hook/eyelet slot directions and the unknown knitting system):
										// IControlDataCarriageDirectionRw cdRw = newRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
										// cdRw.SetCarriageDirectionInstruction(searchToRight ? CarriageDirection.EyeletSlotToHook : CarriageDirection.HookToEyeletSlot);
										// newRow.Set(cdRw);
										//
										// IControlDataKnittingSystemRw ksRw = newRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).GetWriteable();
										// ksRw.SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem.Unknown);
										// newRow.Set(ksRw);
									}
									else if (ycToMove != null)
									{
										// For carriers that are not autarkic, a correction of 5 is
										// set on the side of the chosen search direction in the
										// new row.
										var _iControlDataYcs1 = newRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
										IControlDataYcRw ycAssignedToYc = _iControlDataYcs1.FirstOrDefault(ycToFind => ycToFind.YcColorKey.Key == ycToMove.YcColorKey.Key);

										if (ycAssignedToYc != null)
										{
											if (searchToRight)
											{
												ycAssignedToYc.CorrectionRightDeziNic = 5;
											}
											else
											{
												ycAssignedToYc.CorrectionLeftDeziNic = 5;
											}

											newRow.Set(ControlDataKind.Ycs, _iControlDataYcs1);
										}
									}

									// Recalculates the edited new row. It becomes the reference
									// for the next rowTooClose check and the start for later
									// movements.
									overrunCalculator.Start(newRow.RowIndex, newRow.RowIndex);

									ycPos = converter.Nic32PositionToNeedle(ycState.AbsolutePosNic32, RoundingType.RoundCommercial);
									// The loop continues with the gap at bestIndex, because of the
									// increment that follows.
									lastOverrunCalculatedRow = newRow;

									// If overlap pos is in the section between current row and the row where we inserted yc, we can continue with the next row
									lookRowIndex = bestIndex - 1;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Moves the carrier one needle at a time in the given direction until it reaches the far
		/// end of the gap at listIndex. At each step it counts how many consecutive later gaps
		/// contain the position within the security distance. It returns the count of the last step
		/// before the count dropped or became zero, and moveTo gives the step chosen for that
		/// count. bestListIndex and newFdfPosNic32 update on every hit, including in the step that
		/// ends the search.
		/// </summary>
		private int FindOptimalMovement(TrackingObject trackingObject, int listIndex, YcStateContainer ycStateContainer, bool searchToRight,
			out int moveTo, out int bestListIndex, out double newFdfPosNic32)
		{
			var result = 0;
			var delta = int.MaxValue;
			moveTo = -1;
			newFdfPosNic32 = -1;
			bestListIndex = listIndex;

			// Parameters must be set directly because they are also checked by CheckSingleYc()
			YarnCarrierState ycState = ycStateContainer.current;
			// Corrections, knitting system and direction are cleared and set on the live state so
			// that the collision check sees the trial movement.
			ycState.CorrectionValueLeftDeziNic = 0;
			ycState.CorrectionValueRightDeziNic = 0;
			ycState.knittingSystem = default;
			ycState.LeftToRight = searchToRight;

			overrunCalculator.CalculateVirtualPosition(trackingObject.colorId);

			var ycPos = converter.Nic32PositionToNeedle(ycState.AbsolutePosNic32, RoundingType.RoundCommercial);
			var outsideShapeSpan = trackingObject.bi.outsideSpanList[listIndex];
			// For a left search the border is reached at or before the gap's first needle; for a
			// right search, at or after its last needle.
			var reachedRightHandBorder = searchToRight ? ycPos >= (outsideShapeSpan.span.Start + outsideShapeSpan.span.Count - 1) : ycPos <= outsideShapeSpan.span.Start;
			while (!reachedRightHandBorder)
			{
				int successCounter = 0;

				// Let's check how many outsideshape spans we can reach with that step
				for (int i = listIndex + 1; i < trackingObject.bi.outsideSpanList.Count; i++)
				{
					var outsideShapeSpanCheck = trackingObject.bi.outsideSpanList[i];

					// Check if yc collides with the machine machinery
					if (overrunCalculator.CheckYcCollision(trackingObject.colorId, out _, false))
					{
						break;
					}

					// The usable range of each later gap, narrowed by 12 Nic32 on both sides.
					var leftReachedPos = AddSecurityDistance(outsideShapeSpanCheck.span.Start, 12);
					var rightReachedPos = AddSecurityDistance(outsideShapeSpanCheck.span.Start + outsideShapeSpanCheck.span.Count - 1, -12);

					if (ycPos >= leftReachedPos && ycPos <= rightReachedPos)
					{
						newFdfPosNic32 = ycState.AbsolutePosNic32;
						successCounter++;
						bestListIndex = i;
					}
					else if (searchToRight && ycPos > rightReachedPos && result <= 2)
					{
						// When the position has passed this gap's window in the search direction
						// and the previous count was at most 2, result is cleared so this step is
						// compared from zero.
						result = 0;
						break;
					}
					else if (!searchToRight && ycPos < leftReachedPos && result <= 2)
					{
						result = 0;
						break;
					}
					else
					{
						break;
					}
				}

				// Ends the search once a step reaches nothing or reaches fewer gaps than the
				// previous step.
				if (successCounter == 0 || successCounter < result)
				{
					break;
				}

				// A higher count records this step as the best movement.
				if (successCounter > result)
				{
					moveTo = ycState.MoveTo;
				}

				// On equal counts, the signed distance past startNeedle in the exit direction
				// decides. The first tie always takes over; later ties replace it only when
				// negative and greater than the stored value, for example -3 over a stored -5.
				if (successCounter == result)
				{
					var deltaToBestPos = 0;
					if (trackingObject.bi.side == Side.fromLeft)
					{
						deltaToBestPos = ycPos - trackingObject.bi.startNeedle;
					}
					else
					{
						deltaToBestPos = trackingObject.bi.startNeedle - ycPos;
					}

					if (delta == int.MaxValue || (deltaToBestPos < 0 && deltaToBestPos > delta))
					{
						delta = deltaToBestPos;
						moveTo = ycState.MoveTo;
					}
				}

				result = successCounter;

				if (searchToRight)
				{
					ycState.MoveTo++;
				}
				else
				{
					ycState.MoveTo--;
				}

				overrunCalculator.CalculateVirtualPosition(trackingObject.colorId);

				ycPos = converter.Nic32PositionToNeedle(ycState.AbsolutePosNic32, RoundingType.RoundCommercial);
				outsideShapeSpan = trackingObject.bi.outsideSpanList[listIndex];
				reachedRightHandBorder = searchToRight ? ycPos >= (outsideShapeSpan.span.Start + outsideShapeSpan.span.Count - 1) : ycPos <= outsideShapeSpan.span.Start;
			}

			return result;
		}

		/// <summary>
		/// Inserts one row at baseRow's index, copies source data, control data and all needle data
		/// kinds from baseRow, and clears TakeDownMain. It adds a single carrier entry spanning
		/// from..to with the given direction, and copies the outside-form data. It fills that range
		/// with the float kick element, updates the carriers that do not move, and tags the row in
		/// its metadata.
		/// </summary>
		private IRowData InsertRowAndMoveYc(IRowData baseRow, IControlDataYcRw ycToMove, int from, int to, bool leftToRight)
		{
			var newRow = State.InsertRows(baseRow.RowIndex, 1, true, false, false).First();

			// Set needle action sequences
			newRow.Set(NeedleDataKind.SourceRow, baseRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
			// rowsInserted collects the new row for the plating color check in Start.
			newRow.Set(NeedleDataKind.SourceNeedle, baseRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());

			rowsInserted.Add(newRow);

			var controlDatSourceRow = GetControlDataCopyKinds(CopyControlDataKindGroup.InsertRow, false);

			// Exclude some NeedleDataKinds from copy action (other version: the needle setter and
			// hook action kinds it excludes are not held here, so every needle data kind is copied)
			// NeedleDataKind[] nds =
			// {
			// 	NeedleDataKind.NeedleSetterFront,
			// 	NeedleDataKind.HookActions,
			// };

			newRow.CopyRowData(baseRow, controlDatSourceRow, Enum.GetValues<NeedleDataKind>(), false);

			// Set CDs which aren't copied:
			// Takedown actions
			newRow.Set(ControlDataKind.TakeDownMain, (IControlDataBaseRw)null);

			var ycs = newRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
			var yc = ycs.CreateYc();

			// ycToMove is dereferenced here, so the caller must pass an existing carrier entry.
			yc.YcColorKey = ycToMove.YcColorKey;
			yc.UsedYcPlatingColorKey = ycToMove.UsedYcPlatingColorKey;
			yc.UsedDesignColorKey = ycToMove.UsedDesignColorKey;
			yc.UsedYcDefinitionColorKey = ycToMove.UsedYcDefinitionColorKey;

			var carriageDirectionInstruction = newRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();

			// The range is ordered whatever the direction; from 22 and to 15 give left 15 and
			// right 22.
			yc.ColorPosLeftNeedle = (ushort)Math.Min(from, to);
			yc.ColorPosRightNeedle = (ushort)Math.Max(from, to);
			carriageDirectionInstruction.SetCarriageDirectionInstruction(leftToRight ? CarriageDirection.LeftToRight : CarriageDirection.RightToLeft);

			newRow.Set(ControlDataKind.CarriageDirection, carriageDirectionInstruction);
			ycs.Add(yc);
			newRow.Set(ControlDataKind.Ycs, ycs);

			shared.CopyOutsideFormInformation(baseRow, newRow, false, -1);

			// Zwischenreihen einfügen
			var tblColor = PatternProject.TableColor;
			Position<int> from2 = new(0, 1);
			// The element is placed from the left needle of the new row, and its width right -
			// left + 1 covers the whole carrier range.
			Position<int> to2 = new(yc.ColorPosLeftNeedle, newRow.RowIndex);
			keInsert.Color = tblColor[yc.UsedDesignColorKey].Key;
			keInsert.YCColor = yc.UsedYcDefinitionColorKey;
			keInsert.IsRelativeRacking = true;
			keInsert.IsTechnicMode = true;
			keInsert.InsertTo(
					keFloatKick.StateData,
					State,
					from2,
					to2,
					1,
					yc.ColorPosRightNeedle - yc.ColorPosLeftNeedle + 1,
					Mask,
					false,
					false,
					EdgingType.Exact);

			common.UpdateNotMovedYarnCarriers(newRow.RowIndex, true);

			// The marker flags this row as created by this unit.
			newRow.MetaData.SetCustomMetaData("IsInsertedByBorderTracking", new CustomMetaDataItem { Value = true });
			return newRow;
		}

		/// <summary>
		/// Extends the carrier's color range in the given row to ycState.MoveTo and fills the added
		/// needles with the float kick element; it does nothing when the row has no entry for the
		/// carrier.
		/// </summary>
		private void InsertKnittingElement(IRowData rowToChange, Key16 ycToMove, YarnCarrierState ycState)
		{
			var tblColor = PatternProject.TableColor;
			var ycs = rowToChange.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
			var yc = ycs.FirstOrDefault(ycHlp => ycHlp.YcColorKey.Key == ycToMove.Key);

			if (yc == null)
			{
				return;
			}

			int start;
			int end;

			// Left to right, the new needles run from one past the old right end to MoveTo; for
			// example, right end 40 and MoveTo 46 add needles 41..46, width 6. Right to left
			// mirrors this on the left end.
			if (ycState.LeftToRight)
			{
				start = yc.ColorPosRightNeedle + 1;
				end = ycState.MoveTo;

				yc.ColorPosRightNeedle = (ushort)end;
			}
			else
			{
				end = yc.ColorPosLeftNeedle - 1;
				start = ycState.MoveTo;

				yc.ColorPosLeftNeedle = (ushort)start;
			}

			// Insert short strokes
			Position<int> from = new(0, 1);
			Position<int> to = new(start, rowToChange.RowIndex);
			keInsert.Color = tblColor[yc.UsedDesignColorKey].Key;
			keInsert.YCColor = yc.UsedYcDefinitionColorKey;
			keInsert.IsRelativeRacking = true;
			keInsert.IsTechnicMode = true;
			keInsert.InsertTo(
					keFloatKick.StateData,
					State,
					from,
					to,
					1,
					end - start + 1,
					Mask,
					false,
					false,
					EdgingType.Exact);

			// The carrier list is written back after the insertion, so the row keeps the widened
			// color range.
			rowToChange.Set(ControlDataKind.Ycs, ycs);
		}
		/// <summary>
		/// Walks backwards from startRow to the first row that is not locked as an inlay row. Such
		/// a row is taken when it has no cycles; when it has cycles, its previous row is taken if
		/// the two cycle key sets do not intersect. Returns null when the walk runs out of rows.
		/// </summary>
		private IRowData FindRowForTracking(IRowData startRow)
		{
			IRowData result = null;

			var row = startRow;
			while (row != null)
			{
				if (row.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction.GetValueOrDefault() != LockInstructionKind.InlayRow)
				{
					var cycles = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
					if (!cycles.Keys.Any())
					{
						result = row;
						break;
					}
					else
					{
						// Row 0 has no previous row to compare cycles with, so it is only accepted
						// when it has no cycles.
						if (row.RowIndex >= 1)
						{
							var prevRow = State.GetPreviousRow(row);
							var prevCycles = prevRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
							if (!cycles.Keys.Intersect(prevCycles.Keys).Any())
							{
								result = prevRow;
								break;
							}
						}
					}
				}
				row = State.GetPreviousRow(row);
			}

			return result;
		}

		/// <summary>
		/// Border gaps count as overlapping only with border gaps on the same side, because their
		/// spans are not set; inner gaps compare needle ranges.
		/// </summary>
		private static bool OutsideShapeSpansOverlap(OutsideShapeSpan span1, OutsideShapeSpan span2)
		{
			if (span1 == null || span2 == null) { return false; }

			if (span1.onLeftmostBorder)
			{
				return span2.onLeftmostBorder;
			}
			else if (span1.onRightmostBorder)
			{
				return span2.onRightmostBorder;
			}
			else
			{
				return SpansOverlap(span1.span, span2.span);
			}
		}

		private static bool OutsideShapeSpanContainsPosition(OutsideShapeSpan oss, int pos)
		{
			// a borders outside shape span is infinite and therefor the position is never included
			if (oss.onLeftmostBorder || oss.onRightmostBorder) { return false; }

			// Inclusive end of the gap.
			var ossEnd = oss.span.Start + oss.span.Count - 1;

			return pos >= oss.span.Start && pos <= ossEnd;
		}

		/// <summary>
		/// Needs at least two shared needles: 20..29 and 29..35 give max 29 and min 29, which is
		/// not an overlap.
		/// </summary>
		private static bool SpansOverlap(PhxSpan<int> span1, PhxSpan<int> span2)
		{
			int span1End = span1.Start + span1.Count - 1;
			int span2End = span2.Start + span2.Count - 1;

			int max = Math.Max(span1.Start, span2.Start);
			int min = Math.Min(span1End, span2End);

			return max < min;
		}

		/// <summary>
		/// Adds the distance in Nic32 units and converts back, rounding up for positive and down
		/// for negative distances, so the result always moves inward from pos.
		/// </summary>
		private int AddSecurityDistance(int pos, int securityDistanceNic32)
		{
			var absPos = converter.NeedlePositionToNic32(pos) + securityDistanceNic32;

			return converter.Nic32PositionToNeedle(absPos, securityDistanceNic32 > 0 ? RoundingType.RoundUp : RoundingType.RoundDown);
		}

		/// <summary>
		/// For rows whose inside-shape spans carry at least three distinct values in their third
		/// tuple element, each carrier is checked between its row and the row before its next use.
		/// A scratch carrier entry, created once and reused, receives the copied data, and its
		/// corrections are copied back only when CheckAdjustFdf reports a change.
		/// </summary>
		private void FdfCorrection()
		{
			IControlDataYcRw ycForWorkerChange = null;
			foreach (var row in State.Rows)
			{
				if (row.GetInsideShapeSpansWithPieceNumbers().Select(i => i.Item3).ToHashSet().Count >= 3)
				{
					var controlDataYcs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
					for (int i = 0; i < controlDataYcs.Count; i++)
					{
						var yc = controlDataYcs.GetAt(i)?.GetWriteable();

						if (yc != null)
						{
							// The next row that uses the same carrier; without one there is no
							// reference range, and the carrier is skipped.
							var switchRow = GetFdfRedirectionRow(row, yc);

							if (switchRow != null)
							{
								var referenceRow = State.GetPreviousRow(switchRow);

								// Check if yc is on the fdf border - we need a reference position
								// _______________________________________     switchRow
								//                 R1L1
								//                 R2L2
								//                 R3L3
								//                 R4L4
								// ______________________________________      referenceRow
								//              R1L1
								//              R2L2
								//              R3L3
								//              R4L4
								// ______________________________________      currentRow
								//              R1L1

								if (referenceRow != null)
								{
									if (ycForWorkerChange == null)
									{
										ycForWorkerChange = controlDataYcs.CreateYc();
									}

									SetYcData(yc, ycForWorkerChange);

									if (CheckAdjustFdf(row, referenceRow, ycForWorkerChange))
									{
										yc.CorrectionLeftDeziNic = ycForWorkerChange.CorrectionLeftDeziNic;
										yc.CorrectionRightDeziNic = ycForWorkerChange.CorrectionRightDeziNic;
									}
								}
							}
						}
					}

					// The carrier list is written back for every qualifying row, whether or not
					// any correction changed.
					row.Set(ControlDataKind.Ycs, controlDataYcs);
				}
			}
		}

		/// <summary>
		/// Returns the first row after the given row that contains an entry with the same carrier
		/// key, or null when there is none.
		/// </summary>
		private IRowData GetFdfRedirectionRow(IRowData row, IControlDataYcRw yc)
		{
			if (row == null || yc == null) { return null; }

			for (int rowIndex = row.RowIndex + 1; rowIndex < State.NrOfRows; rowIndex++)
			{
				var tmpRow = State.GetRowByIndex(rowIndex);

				if (tmpRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).FirstOrDefault(i => i.YcColorKey.Key == yc.YcColorKey.Key) != null)
				{
					return tmpRow;
				}
			}

			return null;
		}

		/// <summary>
		/// Rewinds the calculator to firstRow if needed, then recalculates each row up to lastRow
		/// and saves a checkpoint at firstRow. Where the needle raise check finds a gap, it lowers
		/// the correction on the leading side in steps of 10 until the staggering check reports no
		/// overlap. It returns false as soon as a value would fall below 60, and true if any row
		/// was corrected.
		/// </summary>
		private bool CheckAdjustFdf(IRowData firstRow, IRowData lastRow, IControlDataYcRw yc)
		{
			if (firstRow == null || lastRow == null) { return false; }

			if (overrunCalculator.LastProcessedRowIndex > firstRow.RowIndex)
			{
				// The calculator is rewound to a checkpoint keyed by firstRow's index, else to the
				// last saved one, else recalculated from row 0.
				if (!overrunCalculator.RestoreState(firstRow.RowIndex))
				{
					if (lastSavedStateRowIndex < 0 || !overrunCalculator.RestoreState(lastSavedStateRowIndex))
					{
						overrunCalculator.Start(0, firstRow.RowIndex);
						lastSavedStateRowIndex = firstRow.RowIndex;
					}
					else
					{
						overrunCalculator.Start(lastSavedStateRowIndex, firstRow.RowIndex);
					}
				}
			}

			var corrected = false;
			var carriageDirectionInstruction = firstRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

			for (int l = firstRow.RowIndex; l <= lastRow.RowIndex && l < State.NrOfRows; l++)
			{
				var row = State.GetRowByIndex(l);
				overrunCalculator.Start(row.RowIndex, row.RowIndex);

				if (l == firstRow.RowIndex)
				{
					overrunCalculator.SaveState(l);
					lastSavedStateRowIndex = l;
				}

				if (stateDict.TryGetValue(yc.YcColorKey, out YcStateContainer ycStateContainer))
				{
					collisionPrevention.GetRangeToCheck(row, yc.YcColorKey, ycStateContainer, out var ranges);
					var bGap = collisionPrevention.CheckNeedleRaise(row, ranges, out _, out _, true, int.MinValue);

					// Check if the YC position in this row collides with the needle seletion
					if (bGap)
					{
						// We start with last needle raise offset because correction values of 6.0mm will be used in the same situation
						short correctionValue = 0;
						// A missing direction is handled like right to left and uses the left
						// offset.
						if (carriageDirectionInstruction.CarriageDirectionInstruction is null or CarriageDirection.RightToLeft /* or CarriageDirection.HookToEyeletSlot: other version */)
						{
							correctionValue = yc.OffsetPosLeftDeziNic;
						}
						else
						{
							correctionValue = yc.OffsetPosRightDeziNic;
						}

						// Truncates to whole tens before stepping; an offset of 87 becomes 80 and
						// is tried as 70, then 60, then fails at 50.
						correctionValue /= 10;
						correctionValue *= 10;

						do
						{
							// correction value -= 1.0mm
							correctionValue -= 10;
							if (correctionValue < K_nMinGapDeziNic)
							{
								return false;
							}

							if (carriageDirectionInstruction.CarriageDirectionInstruction is null or CarriageDirection.RightToLeft /* or CarriageDirection.HookToEyeletSlot: other version */)
							{
								yc.CorrectionLeftDeziNic = correctionValue;
								// The value is also written into the live state, so the
								// recalculated virtual position and the staggering check see it.
								ycStateContainer.current.CorrectionValueLeftDeziNic = correctionValue;
							}
							else
							{
								yc.CorrectionRightDeziNic = correctionValue;
								ycStateContainer.current.CorrectionValueRightDeziNic = correctionValue;
							}

							overrunCalculator.CalculateVirtualPosition(yc.YcColorKey);
						}
						while (CalculateYcStaggering(yc));

						corrected = true;
					}
				}
			}

			return corrected;
		}

		/// <summary>
		/// Copies the carrier fields into the scratch entry and always sets the clamp to open,
		/// whatever the source had.
		/// </summary>
		private void SetYcData(IControlDataYcRw ycSrc, IControlDataYcRw ycDest)
		{
			ycDest.YcColorKey = ycDest.YcColorKey;
			ycDest.AbsoluteYcPosNic32 = ycSrc.AbsoluteYcPosNic32;
			ycDest.BorderPos = ycSrc.BorderPos;
			ycDest.BorderPosOffsetNeedle = ycSrc.BorderPosOffsetNeedle;
			ycDest.Clamp = ycSrc.Clamp;
			ycDest.ClampOffsetRow = ycSrc.ClampOffsetRow;
			ycDest.CorrectionLeftDeziNic = ycSrc.CorrectionLeftDeziNic;
			ycDest.CorrectionRightDeziNic = ycSrc.CorrectionRightDeziNic;
			ycDest.HomePosLeft = ycSrc.HomePosLeft;
			ycDest.IsHomePosLeftSetByProcessUnit = ycSrc.IsHomePosLeftSetByProcessUnit;
			ycDest.HomePosRight = ycSrc.HomePosRight;
			ycDest.IsHomePosRightSetByProcessUnit = ycSrc.IsHomePosRightSetByProcessUnit;
			ycDest.IsSwing = ycSrc.IsSwing;
			ycDest.MaxAbsoluteYcPosNic32 = ycSrc.MaxAbsoluteYcPosNic32;
			ycDest.MaxOffsetPosLeftDeziNic = ycSrc.MaxOffsetPosLeftDeziNic;
			ycDest.MaxOffsetPosRightDeziNic = ycSrc.MaxOffsetPosRightDeziNic;
			ycDest.OffsetPosLeftDeziNic = ycSrc.OffsetPosLeftDeziNic;
			ycDest.OffsetPosRightDeziNic = ycSrc.OffsetPosRightDeziNic;
			ycDest.IsOutside = ycSrc.IsOutside;
			ycDest.ReplacingColorId = ycSrc.ReplacingColorId;
			ycDest.IsReverseRun = ycSrc.IsReverseRun;
			ycDest.UsedDesignColorKey = ycSrc.UsedDesignColorKey;
			ycDest.YcColorKey = ycSrc.YcColorKey;
			ycDest.UsedDesignColorKey = ycSrc.UsedDesignColorKey;
			ycDest.UsedYcPlatingColorKey = ycSrc.UsedYcPlatingColorKey;
			ycDest.UsedYcDefinitionColorKey = ycSrc.UsedYcDefinitionColorKey;
			ycDest.YdOptimizeLeftDeziNic = ycSrc.YdOptimizeLeftDeziNic;
			ycDest.YdOptimizeRightDeziNic = ycSrc.YdOptimizeRightDeziNic;

			ycDest.Clamp = ClampInstruction.ClampOpen;
			ycDest.ColorPosLeftNeedle = ycSrc.ColorPosLeftNeedle;
			ycDest.ColorPosRightNeedle = ycSrc.ColorPosRightNeedle;
		}

		/// <summary>
		/// OKC and EKC machines use the staggering pattern in check-only mode, ignoring correction
		/// values. Other machines return true as soon as IsYcPosOverlapping finds another carrier
		/// closer than 6 Nic32, and false otherwise.
		/// </summary>
		private bool CalculateYcStaggering(IControlDataYcRw yc)
		{
			if (m_bMcIsOKC || m_bMcIsEKC)
			{
				// For these machines we always use "StaggeringPattern" to change the yc's height.
				return StaggeringPattern(yc, true, true);
			}

			bool check;

			var tries = 0L;
			long maxTries = 500L;

			do
			{
				tries++;
				check = IsYcPosOverlapping(yc, 6);

				if (check)
				{
					return true;
				}
			}
			while (check && tries <= maxTries);

			return false;
		}

		/// <summary>
		/// Returns true when any other carrier that is not outside the knit border lies closer than
		/// dMinGapNic; positions 100.0 and 104.5 with a gap of 6 overlap. On OKC machines the
		/// condition excludes every carrier, so the result is false.
		/// </summary>
		private bool IsYcPosOverlapping(IControlDataYcRw yc, double dMinGapNic)
		{
			if (!stateDict.TryGetValue(yc.YcColorKey, out YcStateContainer curYcState))
			{
				return false;
			}

			foreach (var ycState2 in stateDict)
			{

				// Don't check with ourself
				if (ycState2.Key.Key != yc.YcColorKey.Key && !ycState2.Value.current.OutsideKnitBorder && !m_bMcIsOKC)
				{
					// Only EKCs use the opening and closing disks to change the track of the yos.
					// Therefor we just need the check for these machines.
					if (m_bMcIsEKC && ycState2.Value.current.Swiveled)
					{
						// On EKC machines, swiveled carriers are left out of the comparison.
						continue;
					}

					double dTmp = ycState2.Value.current.AbsolutePosNic32 - curYcState.current.AbsolutePosNic32;

					dTmp = Math.Abs(dTmp);
					dMinGapNic = Math.Abs(dMinGapNic);

					if (dMinGapNic > dTmp)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Works on doubled positions. From the carrier's position it steps candidates in the
		/// travel direction and tests whether another carrier's doubled position lies strictly
		/// inside a window around the candidate: 24 units either side for plating and RPF types, 12
		/// or 18 otherwise. In check mode the first hit returns true; otherwise it steps on until a
		/// candidate is free and writes the halved position back.
		/// </summary>
		private bool StaggeringPattern(IControlDataYcRw yc, bool bCheckOnly, bool bIgnoreCorrectionValues)
		{
			int offsetNic32hf;
			int offsetNic32tb;
			bool overlap;

			var result = false;
			int offset32;
			int offsetslcorr;
			int offsetCorrection32hf;
			int offsetslcorrhf;
			int offsetslcorrtb;
			int offset32tb;
			int currentpos32 = 0;
			var distancePos = 0;

			if (m_bMcIsCoarse)
			{
				offset32 = OFFSET_GROB_IM_GESTRICK_32;
				offset32tb = OFFSET_GROB_IM_GESTRICK_32;

				offsetCorrection32hf = DEFAULT_GROB_KORREKTUR_32;
			}
			else
			{
				offset32 = OFFSET_IM_GESTRICK_32;
				offset32tb = OFFSET_IM_GESTRICK_32;

				offsetCorrection32hf = DEFAULT_KORREKTUR_32;
			}

			if (!stateDict.TryGetValue(yc.YcColorKey, out YcStateContainer curYcState))
			{
				return false;
			}

			var ycState = ycTable.FirstOrDefault(tmpYc => tmpYc.Key.Key == yc.YcColorKey.Key);
			if (ycState == null)
			{
				return false;
			}

			// The small addition keeps positions stored just below a half step from being
			// truncated down; 50.49999 becomes 101 rather than 100.
			int actPosWP2 = (int)((curYcState.current.AbsolutePosNic32 + 0.001) * 2);
			currentpos32 = actPosWP2;

			var counter = 0;
			var bKorrigiert = false;

			// Only carriers with no correction on their leading side are moved, unless
			// bIgnoreCorrectionValues is set; swiveled carriers are never moved.
			if (((curYcState.current.LeftToRight && curYcState.current.CorrectionValueRightDeziNic == 0) ||
					(!curYcState.current.LeftToRight && curYcState.current.CorrectionValueLeftDeziNic == 0)) | bIgnoreCorrectionValues)
			{
				if (!curYcState.current.Swiveled)
				{
					while (!bKorrigiert)
					{
						distancePos = counter;
						if (curYcState.current.LeftToRight)
						{
							currentpos32 = actPosWP2 + distancePos;
						}
						else
						{
							currentpos32 = actPosWP2 - distancePos;
						}

						offsetNic32hf = currentpos32 - offsetCorrection32hf;
						offsetNic32tb = currentpos32 + offsetCorrection32hf;
						offsetslcorrhf = currentpos32 - PLATTIER_DEFAULT_KORREKTUR_32;
						offsetslcorrtb = currentpos32 + PLATTIER_DEFAULT_KORREKTUR_32;

						offsetslcorr = currentpos32;

						int distanceFromActPosToMovedPos = 0;
						overlap = false;

						foreach (var ycState2 in stateDict)
						{
							var ycState3 = ycTable.FirstOrDefault(tmpYc => tmpYc.Key.Key == ycState2.Key.Key);

							if (ycState3 != null)
							{
								// Don't check with ourself and check for OutsideKnitBorder in 2nd RFY row's.
								if (ycState2.Key.Key != yc.YcColorKey.Key && !ycState2.Value.current.OutsideKnitBorder && !ycState2.Value.current.Swiveled)
								{
									// The branch follows the current carrier's type first, then
									// the other carrier's type, and uses the wider plating window
									// where either is a plating or RPF carrier.
									if (ycState.YarnCarrierType == YcType.PlatingDoubleArms ||
										ycState.YarnCarrierType == YcType.PlatingDoubleEylet ||
										ycState.YarnCarrierType == YcType.RPF_55 ||
										ycState.YarnCarrierType == YcType.RPF_70 ||
										ycState.YarnCarrierType == YcType.RPFX)
									{
										// Wenn Präsentation überschneidung Haupt und Gegenystem
										if (GetAbstandsPosition(curYcState.current.LeftToRight, currentpos32, (int)((ycState2.Value.current.AbsolutePosNic32 + 0.001) * 2),
													offsetslcorrhf, offsetslcorrtb, ref offsetslcorr))
										{
											if (bCheckOnly)
											{
												return true;
											}

											overlap = true;
											offset32 = PLATTIER_OFFSET_IM_GESTRICK_32;
										}
									}
									// Wenn Glied überschneidung Haupt
									else if (ycState3.YarnCarrierType == YcType.PlatingDoubleArms ||
										ycState3.YarnCarrierType == YcType.PlatingDoubleEylet ||
										ycState3.YarnCarrierType == YcType.RPF_55 ||
										ycState3.YarnCarrierType == YcType.RPF_70 ||
										ycState3.YarnCarrierType == YcType.RPFX)
									{
										if (curYcState.current.LeftToRight)
										{
											// Präsentation L-R - abstand wird in R-L mit festgelegt !
											if (!ycState2.Value.current.LeftToRight)
											{
												if (GetAbstandsPosition(curYcState.current.LeftToRight, currentpos32, (int)((ycState2.Value.current.AbsolutePosNic32 + 0.001) * 2),
															offsetslcorrhf, offsetslcorrtb, ref offsetslcorr))
												{
													if (bCheckOnly)
													{
														return true;
													}

													overlap = true;
													offset32 = PLATTIER_OFFSET_IM_GESTRICK_32;
												}
											}
											// Gegensystem Korrektur auf 3mm mit verschobener Position
											else
											{
												if (GetAbstandsPosition(curYcState.current.LeftToRight, currentpos32, (int)((ycState2.Value.current.AbsolutePosNic32 + 0.001) * 2),
															offsetNic32hf, offsetNic32tb, ref offsetslcorr))
												{
													if (bCheckOnly)
													{
														return true;
													}

													overlap = true;
													offset32 = Math.Max(offset32, offset32tb);
												}

											}
										}
										else
										{
											// Präsentation R-L - abstand wird in R-L mit festgelegt !
											if (ycState2.Value.current.LeftToRight)
											{
												if (GetAbstandsPosition(curYcState.current.LeftToRight, currentpos32, (int)((ycState2.Value.current.AbsolutePosNic32 + 0.001) * 2),
															offsetslcorrhf, offsetslcorrtb, ref offsetslcorr))
												{
													if (bCheckOnly)
													{
														return true;
													}

													overlap = true;
													offset32 = PLATTIER_OFFSET_IM_GESTRICK_32;
												}
											}
											// Gegensystem Korrektur auf 3mm mit verschobener Position
											else
											{
												if (GetAbstandsPosition(curYcState.current.LeftToRight, currentpos32, (int)((ycState2.Value.current.AbsolutePosNic32 + 0.001) * 2),
															offsetNic32hf, offsetNic32tb, ref offsetslcorr))
												{
													if (bCheckOnly)
													{
														return true;
													}

													overlap = true;
													offset32 = Math.Max(offset32, offset32tb);
												}
											}
										}
									}
									else
									{
										// Check double fabric on simple machines
										if (GetAbstandsPosition(curYcState.current.LeftToRight, currentpos32, (int)((ycState2.Value.current.AbsolutePosNic32 + 0.001) * 2),
													offsetNic32hf, offsetNic32tb, ref offsetslcorr))
										{
											if (bCheckOnly)
											{
												return true;
											}

											overlap = true;
											offset32 = Math.Max(offset32, offset32tb);
										}
									}

									// Distance from the candidate to the blocking position
									// reported by GetAbstandsPosition; it is reset for each
									// candidate and holds the value left by the last carrier
									// checked.
									distanceFromActPosToMovedPos = Math.Abs(currentpos32 - offsetslcorr);
								}
							}
						}

						// The next candidate lies offset32 minus that distance further on, so a
						// blocker already behind the candidate shortens the step.
						counter += (offset32 - distanceFromActPosToMovedPos);

						if (!overlap)
						{
							bKorrigiert = true;
						}
						else
						{
							result = true;
						}
					}

					// Only the correcting mode writes the position; check mode leaves the state
					// unchanged.
					if (!bCheckOnly)
					{
						// Parameters must be set directly because they are also checked by CheckSingleYc()
						curYcState.current.AbsolutePosNic32 = (double)currentpos32 / 2;
					}
				}
			}
			
			return result;
		}

		/// <summary>
		/// Returns true when the other carrier's position lies strictly between the left and right
		/// bounds. When that position is behind the candidate in the direction of travel, it is
		/// also stored in the ref argument; for example, candidate 200 with bounds 188..212 stores
		/// 195, but leaves the ref unchanged for 205.
		/// </summary>
		private bool GetAbstandsPosition(bool isLeftToRight, int NIC_Position, int AktuelleNIC_Position, int PositionLinks, int PositionRechts, ref int AbstandNIC_Position)
		{
			if (AktuelleNIC_Position > PositionLinks && AktuelleNIC_Position < PositionRechts)
			{
				if (isLeftToRight)
				{
					if (AktuelleNIC_Position < NIC_Position)
					{
						if (PositionLinks < AktuelleNIC_Position)
						{
							AbstandNIC_Position = AktuelleNIC_Position;
						}
					}
				}
				else
				{
					if (AktuelleNIC_Position > NIC_Position)
					{
						if (PositionRechts > AktuelleNIC_Position)
						{
							AbstandNIC_Position = AktuelleNIC_Position;
						}
					}
				}

				return true;
			}

			return false;
		}
	}
}
