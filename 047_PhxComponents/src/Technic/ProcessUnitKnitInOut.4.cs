/*
 * Walks every row of the state in order and works out where knit-in rows go for each yarn carrier
 * range, using the yarn carrier color ranges already stored in the row's metadata. Each carrier's
 * last movement (span, direction, row, border flags) is kept in prevMovementDict and carried from
 * row to row. Each row runs three passes over its directed ranges: the first creates entries for
 * carriers seen for the first time, the second checks each range against shape edges, borders and
 * available space and hands a KnitRangeInfo to ComputeKnitInRow, and the third records the row's
 * movements for the next row. The fields shapeEdges, currentShapeSpanIndex, completePieceShapeSpan
 * and the border tracking flags are overwritten per row and per range, and ComputeKnitInRow may
 * read them. A carrier with no basePosDict entry publishes an inconsistency message and ends the
 * whole walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.TextFormatting;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic;

/// <summary>
/// Implementation of the Technical Unit for the computation of KnitIn and KnitOut.
/// </summary>
public partial class ProcessUnitKnitInOut
{
	/// <summary>
	/// Rows are processed in State.Rows order, so each carrier's dictionary entry always describes
	/// its latest movement in an earlier processed row. Ranges whose Direction is null are ignored
	/// by all three passes.
	/// </summary>
	private void GetDataForKnitInRows()
	{
		// Span of the previous range in the second pass. It is reset to (-1, -1) for every row so
		// the first range of a row always clears the per-span flags.
		var lastRowRangeFrom = new PhxSpan<int> ();
		// Keyed by the main yarn carrier color. Entries are only created in the first pass, are
		// never removed, and persist across rows.
		Dictionary<ushort, PrevMovement> prevMovementDict = new Dictionary<ushort, PrevMovement>();
		// Carriers whose plating check has already passed through a derivation in this row. It is
		// cleared per row, so it never affects a later row.
		HashSet<ushort> ycReplacedByPlating = new HashSet<ushort> ();
		// Covers all rows, from 0 to NrOfRows - 1. It is indexed later by visual row number when
		// the knit-in placement is PatternRow.
		visualRowRanges = State.GetVisualRowRanges(0, State.NrOfRows - 1);
		var tableRefPlatingYarnCarrier = Order.TablePlatingYarnCarrier;
		foreach (var row in State.Rows)
		{
			// collect row data of this row
			collectedRowData.Update (row);

			// check if ycColorRanges are already computed!
			var ycColorRanges = (List<YcRangeInfo>?)row.MetaData.GetCustomMetaData("YcColorRanges")?.Value;
			// Rows with missing or empty YcColorRanges metadata are skipped completely, so they
			// neither create nor update movement entries.
			if (ycColorRanges != null && ycColorRanges.Count != 0)
			{
				shapeEdges = row.GetInsideShapeSpansWithPieceNumbers().ToArray();
				var InsideShapeSpans = row.GetInsideShapeSpans();
				// When there are more piece-numbered spans than plain inside spans, each inside
				// span takes the fabric piece and track assignment of the last piece span starting
				// at or before its end. Example: inside spans 0..19 and 30..49 with piece spans
				// starting at 0, 10 and 30. For the first inside span the scan stops at index 2
				// (30 > 19) and takes entry 1. For the second it runs to the end and takes entry
				// 2.
				if (InsideShapeSpans.Count < shapeEdges.Length)
				{
					var previous = 0;
					var tempShapeEdges = new List<(PhxSpan<int> Span, Byte FabricPiece, Byte YarnCarrierTrackAssignment)>();
					for (var i = 0; i < InsideShapeSpans.Count; i++)
					{
						var lastEnd = InsideShapeSpans[i].Start + InsideShapeSpans[i].Count - 1;
						// previous is not reset between inside spans, so the piece spans are
						// scanned only once in total.
						for (; previous < shapeEdges.Length; previous++)
						{
							if (shapeEdges[previous].Span.Start > lastEnd)
							{
								break;
							}
						}
						var entryTemp = (InsideShapeSpans[i], shapeEdges[previous - 1].FabricPiece, shapeEdges[previous - 1].YarnCarrierTrackAssignment);
						tempShapeEdges.Add(entryTemp);
					}
					shapeEdges = tempShapeEdges.ToArray();
				}

				// These flags describe one group of consecutive ranges that share a span. The
				// second pass resets them whenever the span changes.
				var firstUsage = false;
				var onBorderRight = false;
				var onBorderLeft = false;
				var notEnoughSpaceForKnitIn = false;
				lastRowRangeFrom.Start = -1;
				lastRowRangeFrom.Count = -1;
				ycReplacedByPlating.Clear ();
				foreach (var ycRangeInfo in ycColorRanges.Where(yc => yc.Direction != null))
				{
					// Any further range of a known carrier clears firstUsage, including a second
					// range of that carrier in the same row. firstUsage therefore stays true only
					// while the carrier appears once in its first row.
					if (prevMovementDict.ContainsKey(ycRangeInfo.SingleMainYcColor))
					{
						prevMovementDict[ycRangeInfo.SingleMainYcColor].firstUsage = false;
					}
					else
					{

						var leftToRigth = sharedMethods.IsDirectionLeftToRight(ycRangeInfo.Direction);
						var tableItemYc = tableYc.FirstOrDefault(e => e.Key.Key == ycRangeInfo.SingleMainYcColor);
						var found = false;
						// Finds the shape span that contains the range's start column. The second
						// pass uses the same test, so any range that reaches its dictionary
						// lookups has an entry.
						for (var inx = 0; inx < shapeEdges.Length; inx++)
						{
							if (ycRangeInfo.Span.Start >= shapeEdges[inx].Span.Start && 
								ycRangeInfo.Span.Start <= shapeEdges[inx].Span.Start + shapeEdges[inx].Span.Count - 1)
							{
								currentShapeSpanIndex = inx;
								found = true;
								break;
							}
						}
						if (found)
						{
							var fabricPieceStart = false;
							// Builds completePieceShapeSpan from the start of the first shape span
							// of the same fabric piece to the end of its last one, including any
							// gaps. Example: piece 1 at 0..19 and 60..79 gives Start 0 and Count
							// 80.
							for (var inx = 0; inx < shapeEdges.Length; inx++)
							{
								if (shapeEdges[inx].FabricPiece == shapeEdges[currentShapeSpanIndex].FabricPiece)
								{
									if (!fabricPieceStart)
									{
										completePieceShapeSpan.Start = shapeEdges[inx].Span.Start;
										fabricPieceStart = true;
									}
									if (fabricPieceStart)
									{
										var lastPos = shapeEdges[inx].Span.Start + shapeEdges[inx].Span.Count - 1;
										completePieceShapeSpan.Count = lastPos - completePieceShapeSpan.Start + 1;
									}
								}
							}

							prevMovementDict[ycRangeInfo.SingleMainYcColor] = new PrevMovement()
								{row = row, firstUsage = true};

							// In Kw state a knit-to-interspace carrier is seeded with just its
							// current shape span. Its direction is the reverse of the range's
							// direction, as if it had arrived from the other side.
							if (tableItemYc.IsKnitToInterspace && State.IsStateKw)
							{
								// no base position needed here because always positioning in the middle
								prevMovementDict[ycRangeInfo.SingleMainYcColor].ycSpan = shapeEdges[currentShapeSpanIndex].Span;
								if (leftToRigth)
								{
									prevMovementDict[ycRangeInfo.SingleMainYcColor].leftToRight = false;
								}
								else
								{
									prevMovementDict[ycRangeInfo.SingleMainYcColor].leftToRight = true;
								}
							}
							else
							{
								// Left base positions give a previous movement ending leftwards
								// (leftToRight false), right positions the reverse, and
								// IsKnitInOppositeSide inverts both. Other base positions leave
								// leftToRight as created.
								switch (tableItemYc.BasePosition)
								{
									case BasePosition.Left:
									case BasePosition.LLLL:
									case BasePosition.LLL:
									case BasePosition.LL:
									case BasePosition.L:
										if (tableItemYc.IsKnitInOppositeSide)
										{
											prevMovementDict[ycRangeInfo.SingleMainYcColor].leftToRight = true;
										}
										else
										{
											prevMovementDict[ycRangeInfo.SingleMainYcColor].leftToRight = false;
										}

										break;
									case BasePosition.Right:
									case BasePosition.R:
									case BasePosition.RR:
									case BasePosition.RRR:
									case BasePosition.RRRR:
										if (tableItemYc.IsKnitInOppositeSide)
										{
											prevMovementDict[ycRangeInfo.SingleMainYcColor].leftToRight =
												false;
										}
										else
										{
											prevMovementDict[ycRangeInfo.SingleMainYcColor].leftToRight = true;
										}
										break;
								}
								prevMovementDict[ycRangeInfo.SingleMainYcColor].ycSpan = completePieceShapeSpan;
							}
							// Every new entry is on a border, so in the second pass the turning
							// points of a first-used carrier depend only on leftToRight.
							prevMovementDict[ycRangeInfo.SingleMainYcColor].onBorder = true;
						}
					}
				}
				foreach (var ycRangeInfo in ycColorRanges.Where(yc => yc.Direction != null))
				{
					// Flags set by one range stay set for the next ranges while the span does not
					// change. They are only reset when a range with a different span comes along.
					if (ycRangeInfo.Span != lastRowRangeFrom)
					{
						firstUsage = false;
						onBorderRight = false;
						onBorderLeft = false;
						notEnoughSpaceForKnitIn = false;
						lastRowRangeFrom = ycRangeInfo.Span;
					}

					var leftToRigth = sharedMethods.IsDirectionLeftToRight(ycRangeInfo.Direction);
					var tableItemYc = tableYc.FirstOrDefault(e => e.Key.Key == ycRangeInfo.SingleMainYcColor);

					// Autarkic and clamped elasticated carriers set the local firstUsage. This
					// flag differs from the dictionary's firstUsage and selects the extra
					// same-position check in the later branch.
					if (tableItemYc is {
						YarnCarrierType: YcType.Autarkic or YcType.ClampedElasticated1X1
						or YcType.ClampedElasticated2X2 or YcType.ClampedElasticatedX45})
					{
						firstUsage = true;
					}

					// A plating color in the range sets onBorderLeft, which triggers the
					// derivation check. A multi-system color sets onBorderRight, which later
					// forces notEnoughSpaceForKnitIn.
					if (ycRangeInfo.UsedColors.Any(c => ((Key16) c.DesignColor).GetTableColorType() == TableColorTypes.PlatingColor))
					{
						onBorderLeft = true;
					}

					if (ycRangeInfo.UsedColors.Any(c =>
						    ((Key16) c.DesignColor).GetTableColorType() == TableColorTypes.MultiSystemColor))
					{
						onBorderRight = true;
					}

					var currentInside = false;
					for (var inx = 0; inx < shapeEdges.Length; inx++)
					{
						if (ycRangeInfo.Span.Start >= shapeEdges[inx].Span.Start && 
							ycRangeInfo.Span.Start <= shapeEdges[inx].Span.Start + shapeEdges[inx].Span.Count - 1)
						{
							currentShapeSpanIndex = inx;
							currentInside = true;
							break;
						}
					}
					// Ranges starting outside every shape span get no knit-in.
					if (!currentInside)
					{
						continue;
					}

					var fabricPieceStart = false;
					for (var inx = 0; inx < shapeEdges.Length; inx++)
					{
						if (shapeEdges[inx].FabricPiece == shapeEdges[currentShapeSpanIndex].FabricPiece)
						{
							if (fabricPieceStart == false)
							{
								completePieceShapeSpan.Start = shapeEdges[inx].Span.Start;
								fabricPieceStart = true;
							}

							if (fabricPieceStart)
							{
								var lastPos = shapeEdges[inx].Span.Start + shapeEdges[inx].Span.Count - 1;
								completePieceShapeSpan.Count = lastPos - completePieceShapeSpan.Start + 1;
							}
						}
					}

					// A range is at a tracking border on the outermost shape spans. With two
					// fabric pieces it is also at one where the piece number rises, e.g. pieces
					// [1,1,2,2] give the right border at index 1 and the left border at index 2.
					leftBorderWithTracking = false;
					rightBorderWithTracking = false;
					if (currentShapeSpanIndex == 0)
					{
						leftBorderWithTracking = true;
					}

					if (currentShapeSpanIndex == shapeEdges.Length - 1)
					{
						rightBorderWithTracking = true;
					}

					if (State.MultiFabricPieceCount == 2)
					{
						if (currentShapeSpanIndex < shapeEdges.Length - 1 && shapeEdges[currentShapeSpanIndex].FabricPiece < shapeEdges[currentShapeSpanIndex + 1].FabricPiece)
						{
							rightBorderWithTracking = true;
						}

						if (currentShapeSpanIndex > 0 && shapeEdges[currentShapeSpanIndex - 1].FabricPiece < shapeEdges[currentShapeSpanIndex].FabricPiece)
						{
							leftBorderWithTracking = true;
						}
					}

					// Color parameters are looked up by the first used color's SingleDesignColor.
					// An empty KnitIn element only sets notEnoughSpaceForKnitIn, so the range gets
					// no knit-in and the flag carries over to later ranges with the same span.
					var designColor = ycRangeInfo.UsedColors.First().SingleDesignColor;
					var selectedColor = tableColorParameter[(Key16)designColor];
					if (selectedColor.KnitIn.GetKnittingElement().IsEmpty)
						notEnoughSpaceForKnitIn = true;
					else
					{
						// The plating check needs an entry in the plating yarn carrier table for
						// the definition color; without one the range is skipped. Any weft yarn
						// flag, an empty derivation list or an untracked first derivation means
						// there is not enough space.
						if (onBorderLeft)
						{
							if (ycReplacedByPlating.Contains(ycRangeInfo.SingleMainYcColor))
							{
								continue;
							}
							else
							{
								// NRE-28551 for derivations: check other way around as well, if onBorder is plating and the other neighbor is an only derivation
								var derivationCol = ycRangeInfo.UsedColors.First ().YcDefinitionColor;
								if (tableRefPlatingYarnCarrier.ContainsKey((Key16)derivationCol))
								{
									var derivations = tableRefPlatingYarnCarrier[(Key16)derivationCol].NonZeroYcColorKeys.ToArray();
									if (tableRefPlatingYarnCarrier[(Key16)derivationCol].GetColorAndWeftYarnFlags().ToArray ().Any (entry => entry.Flags != WeftYarnFlags.Empty))
									{
										notEnoughSpaceForKnitIn = true;
									}
									else if (derivations.Length == 0 || !prevMovementDict.ContainsKey(derivations[0].Key))
									{
										notEnoughSpaceForKnitIn = true;
									}
									else
									{
										// Every further derivation must have last ended at the
										// same column as the first one, using its right end if it
										// moved left to right and its start otherwise. Example: A
										// went left to right over 10..29 and B right to left
										// starting at 29, so both give 29 and pass.
										var previousKey = derivations[0].Key;
										var yMax = prevMovementDict[previousKey].leftToRight
											? SpanEnd(prevMovementDict[previousKey].ycSpan)
											: prevMovementDict[previousKey].ycSpan.Start;
										for (var i = 1; i < derivations.Length; i++)
										{
											var key = derivations[i].Key;
											if (!prevMovementDict.ContainsKey(key) ||
											    !prevMovementDict.ContainsKey(previousKey))
											{
												notEnoughSpaceForKnitIn = true;
												break;
											}
											var yStart = prevMovementDict[key].leftToRight
												? SpanEnd(prevMovementDict[key].ycSpan)
												: prevMovementDict[key].ycSpan.Start;
											if (yMax != yStart)
											{
												notEnoughSpaceForKnitIn = true;
												break;
											}
										}
									}
									if (!notEnoughSpaceForKnitIn)
									{
										// there is enough space, skip onBorderLeft for these
										foreach (var derivation in derivations)
										{
											ycReplacedByPlating.Add(derivation.Key);
										}
									}
								}
								else
								{
									continue;
								}
							}
						}

						if (onBorderRight)
						{
							notEnoughSpaceForKnitIn = true;
						}

						// The minimum column count of the knit-in is used below as the distance a
						// range must keep from the piece edge.
						var overrunsNeeded = selectedColor.KnitIn.GetCountMinColumns();
						PatternData.State.IRowData? insertRow = row;
						var knitInVisualRowOffset = selectedColor.KnitIn.GetVisualRowOffset();
						var knitinRowPlacement = selectedColor.KnitIn.GetRowPlacement();
						// PatternRow placement takes the first row of the visual range at max(0,
						// VisualRowNumber - offset - 1), e.g. visual row 5 with offset 2 gives
						// index 2. If the lookup throws IndexOutOfRangeException, the range is
						// skipped.
						if (knitinRowPlacement == KnittingRowPlacement.PatternRow)
						{
							var index = Math.Max(0, row.VisualRowNumber - knitInVisualRowOffset - 1);
							try
							{
								var visalRowRange = visualRowRanges[index];
								insertRow = State.GetRowByIndex(visalRowRange.From);
							}
							catch (IndexOutOfRangeException e)
							{
								continue;
							}
						}
						else if (knitinRowPlacement == KnittingRowPlacement.TechnicalRow)
						{
							// TechnicalRow placement goes back by the offset in row indices,
							// clamped at 0, e.g. RowIndex 7 with offset 3 gives row 4. Other
							// placements keep the current row.
							var index = Math.Max(0, row.RowIndex - knitInVisualRowOffset);
							insertRow = State.GetRowByIndex(index);
						}

						var ycAddress16 = (Key16)ycRangeInfo.SingleMainYcColor;
						var track = tableYc[ycAddress16].Track;
						// A carrier without a base position assignment publishes one inconsistency
						// message for the range's columns in this row. It then returns, so no
						// later row is processed.
						if (!basePosDict.TryGetValue(ycAddress16, out var trackAssignment))
						{
							var startCol = State.GetColumnByIndex(ycRangeInfo.Span.Start).ColumnId;
							var endCol = State.GetColumnByIndex(ycRangeInfo.Span.Start + ycRangeInfo.Span.Count - 1).ColumnId;
							var singlePinPos = (startCol, row.RowId, null as ControlDataKind?);
							var errorDescriptionText = searchSyntaxGenerator.SearchRectangleById (startCol, row.RowId, endCol, row.RowId);
							var singlePinPositions = new List<(ColumnId? columnId, RowId rowId, ControlDataKind? kind)> {singlePinPos};
							var descriptions = new List<string> {errorDescriptionText};
							var publishMessage =
								new KIO_InconsistentDataFoundMessage (State, descriptions, singlePinPositions);
							AddMessage(publishMessage);
							return;
						}

						// Tracks are numbered from 1, e.g. track 2 with 4 carriers per track and
						// index 1 on the track gives carrier 5. This index reads the carrier's
						// cycle state in the collected row data.
						var trackYC = (track - 1) * mcAttrib.TrackYcConfig.YcCountPerTrack + trackAssignment.IndexOnTrack;
						var cycleState = collectedRowData.GetCurrentYC(trackYC);
						var isInlayThread = overrunCalculator.IsInlayThread(row,
							(Key16)ycRangeInfo.UsedColors.First().YcDefinitionColor, ycAddress16, leftToRigth,
							cycleState, out var isInlayThreadPossible, out var overrunColSpan,
							out var encapsulatedColSpan);
						// Rows where a carrier runs as an inlay thread are recorded per row in
						// knitInRowsWithInlayThread.
						if (isInlayThread)
						{
							if (!knitInRowsWithInlayThread.ContainsKey(row))
							{
								knitInRowsWithInlayThread[row] = new HashSet<ushort>();
							}
							knitInRowsWithInlayThread[row].Add(ycRangeInfo.SingleMainYcColor);
						}

						// A turning point means the previous movement ended on a border. It is on
						// the left if that movement went right to left and on the right otherwise.
						var leftTurningPoint =
							prevMovementDict[ycRangeInfo.SingleMainYcColor].onBorder &&
						    prevMovementDict[ycRangeInfo.SingleMainYcColor].leftToRight == false;
						var rightTurningPoint =
							prevMovementDict[ycRangeInfo.SingleMainYcColor].onBorder &&
							prevMovementDict[ycRangeInfo.SingleMainYcColor].leftToRight;
						var leftBorder = false;
						var rightBorder = false;
						// Only the side the carriage starts from is tested. Left to right: piece
						// start 10, range start 13 and 4 overruns give a distance of 3 < 4, so
						// leftBorder. Right to left: piece end 60 exclusive and range end 58 give
						// 2.
						if (leftToRigth)
						{
							var distStart = ycRangeInfo.Span.Start - completePieceShapeSpan.Start;
							if (distStart == 0 || distStart < overrunsNeeded)
							{
								leftBorder = true;
							}
						}
						else
						{
							var distEnd = (completePieceShapeSpan.Start + completePieceShapeSpan.Count) -
							              (ycRangeInfo.Span.Start + ycRangeInfo.Span.Count);
							if (distEnd == 0 || distEnd < overrunsNeeded)
							{
								rightBorder = true;
							}
						}

						// In the carrier's first-usage row, a border that coincides with a turning
						// point leaves no room. Knit-in is still computed, but with canvas colors.
						if (prevMovementDict[ycRangeInfo.SingleMainYcColor].firstUsage)
						{
							if (leftBorder && leftTurningPoint)
							{
								notEnoughSpaceForKnitIn = true;
							}
							else if (rightBorder && rightTurningPoint)
							{
								notEnoughSpaceForKnitIn = true;
							}
							else
							{
								// The knit-in position is the range start when the carriage runs
								// right to left and the range end otherwise. A span that becomes
								// empty after GetRangeWithoutBinding is skipped.
								var dir = row.GetOrDefault<PatternData.State.IControlDataCarriageDirection>(PatternData.State.ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
								// Rows without a carriage direction get no knit-in, as in the
								// later branch.
								if (dir == null)
								{
									continue;
								}
								var direction = dir!.Value;
								var baseposList = new KnitRangeInfo()
								{
									refRow = row,
									insertRow = insertRow,
									ycSpan = GetRangeWithoutBinding(row, ycRangeInfo.Span),
									position = direction == CarriageDirection.RightToLeft
										? ycRangeInfo.Span.Start
										: ycRangeInfo.Span.Start + ycRangeInfo.Span.Count - 1,
									tableItemYc = tableItemYc,
									designColor = (Key16)ycRangeInfo.UsedColors.First().DesignColor,
									ycDefinitionColor = (Key16)ycRangeInfo.UsedColors.First().YcDefinitionColor
								};
								if (baseposList.ycSpan.Count == 0)
								{
									continue;
								}

								// The move direction follows the base position side, and
								// IsKnitInOppositeSide inverts it. Otherwise, an interspace
								// carrier in Kw state whose shape span is not the outermost on its
								// starting side moves against the range direction.
								baseposList.directionToMove = IsBasePositionLeft(baseposList.tableItemYc)
									? CarriageDirection.RightToLeft
									: CarriageDirection.LeftToRight;
								if (baseposList.tableItemYc.IsKnitInOppositeSide)
								{
									// if going direction not owned by yc, then move to the opposite direction but also owned by the selected yc (direction of the forewards)
									baseposList.directionToMove = baseposList.directionToMove == CarriageDirection.RightToLeft
										? CarriageDirection.LeftToRight
										: CarriageDirection.RightToLeft;
								}
								else if (tableItemYc is {IsKnitToInterspace: true} && State.IsStateKw &&
								         shapeEdges.Length > 1)
								{
									if (leftToRigth && currentShapeSpanIndex > 0 ||
									    !leftToRigth && currentShapeSpanIndex < shapeEdges.Length - 1)
									{
										baseposList.directionToMove = leftToRigth
											? CarriageDirection.RightToLeft
											: CarriageDirection.LeftToRight;
									}
								}

								if (notEnoughSpaceForKnitIn)
								{
									// if there is a problem with the available space, the knitIns will be inserted on a wrong Position so override the KnitIns with the canvas color
									baseposList.designColor = (Key16)ycRangeInfo.UsedColors.First().SingleDesignColor;
									baseposList.ycDefinitionColor = (Key16)ycRangeInfo.UsedColors.First().SingleYcDefinitionColor;
								}

								// The last argument is true only when enough space was found.
								ComputeKnitInRow(baseposList, prevMovementDict[ycRangeInfo.SingleMainYcColor], onBorderLeft, firstUsage,
									overrunsNeeded, !notEnoughSpaceForKnitIn);
							}
						}
						else
						{
							// For later usages, nothing happens in a row that already holds an
							// inserted knit-out row, or when the carrier has no table entry.
							if (knitOutRowsAlreadyInserted.Find(e => e.rowInserted.RowIndex == row.RowIndex) == null && tableItemYc != null)
							{
								// if we are checking a row where are new KnitInsert rows needs to be inserted, check if the actual knitIn/ knitOut are on the same line
								if (firstUsage)
								{
									var lastLeftToRight = prevMovementDict[ycRangeInfo.SingleMainYcColor].leftToRight;
									// With the same direction as the previous movement and that
									// movement's end inside the current range, an inlay thread
									// range is skipped.
									if (leftToRigth && lastLeftToRight ||
									    !leftToRigth && !lastLeftToRight)
									{
										// if onBorder the end of the prev and start of former must be at the same place, otherwise we have an aoverrun
										if (SpanEnd(prevMovementDict[ycRangeInfo.SingleMainYcColor].ycSpan) >=
										    ycRangeInfo.Span.Start &&
										    SpanEnd(prevMovementDict[ycRangeInfo.SingleMainYcColor].ycSpan) <=
										    ycRangeInfo.Span.Start + ycRangeInfo.Span.Count - 1)
										{
											// if there was an inlay thread before, it is allowed to have a new start
											if (isInlayThread) {
												var otherOne = false;
												if (leftToRigth)
												{
													if (SpanEnd(prevMovementDict[ycRangeInfo.SingleMainYcColor].ycSpan) >
													    ycRangeInfo.Span.Start + ycRangeInfo.Span.Count - 1)
														otherOne = true;
												}
												else if (SpanEnd(prevMovementDict[ycRangeInfo.SingleMainYcColor].ycSpan) <
												         ycRangeInfo.Span.Start)
												{
													otherOne = true;
												}

												if (!otherOne)
												{
													// At a turning point the carrier's column and row
													// are also recorded in the not-reachable lists,
													// which are created per carrier on first use.
													if (leftToRigth && rightTurningPoint ||
													    !leftToRigth && leftTurningPoint)
													{
														// if we are already on the Border of the range we cannot do a knitout anymore.
														var column = leftToRigth
															? ycRangeInfo.Span.Start
															: ycRangeInfo.Span.Start + ycRangeInfo.Span.Count - 1;
														// see #NRE-28701
														if (!this.ycNotReachableList.ContainsKey(ycAddress16))
														{
															this.ycNotReachableList[ycAddress16] = new List<string>();
															this.ycNotReachablePinPositions[ycAddress16] = new List<(ColumnId? columnId, RowId rowId, ControlDataKind? kind)> ();
														}
														var singlePinPos = (columnId: (ColumnId?) State.GetColumnByIndex (column).ColumnId, rowId: row.RowId, kind: (ControlDataKind?) null);
														this.ycNotReachablePinPositions [ycAddress16].Add (singlePinPos);
														this.ycNotReachableList[ycAddress16].Add(
															searchSyntaxGenerator.SearchRowById(row.RowId));
														continue;
													}
													continue;
												}
											}
										}
									}
								}
								var direction = row.GetOrDefault<PatternData.State.IControlDataCarriageDirection>(PatternData.State.ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
								if (direction == null)
								{
									continue;
								}

								// Here the move direction simply continues the previous movement's
								// direction.
								var  baseposList = new KnitRangeInfo ()
								{
									refRow = row,
									insertRow = insertRow,
									ycSpan = GetRangeWithoutBinding(row, ycRangeInfo.Span),
									position = direction == CarriageDirection.RightToLeft 
										? ycRangeInfo.Span.Start
										: ycRangeInfo.Span.Start + ycRangeInfo.Span.Count - 1,
									tableItemYc = tableItemYc,
									designColor = (Key16)ycRangeInfo.UsedColors.First().DesignColor,
									ycDefinitionColor = (Key16)ycRangeInfo.UsedColors.First().YcDefinitionColor,
									directionToMove = prevMovementDict[ycRangeInfo.SingleMainYcColor].leftToRight ? CarriageDirection.LeftToRight : CarriageDirection.RightToLeft
								};
								if (baseposList.ycSpan.Count == 0)
								{
									continue;
								}

								if (notEnoughSpaceForKnitIn)
								{
									// if there is a problem with the available space, the knitIns will be inserted on a wrong Position so override the KnitIns with the canvas color
									baseposList.designColor = (Key16)ycRangeInfo.UsedColors.First().SingleDesignColor;
									baseposList.ycDefinitionColor = (Key16)ycRangeInfo.UsedColors.First().SingleYcDefinitionColor;
								}

								ComputeKnitInRow(baseposList, prevMovementDict[ycRangeInfo.SingleMainYcColor],
									onBorderLeft, firstUsage, overrunsNeeded, !notEnoughSpaceForKnitIn);
							}
						}
					}
				}
				// Prepare next Movement -------------------------------------------------------
				var rangesListWithSpans = ycColorRanges.Where(yc => yc.Direction != null).ToList();
				// Third pass: each tracked carrier's entry is overwritten with this row's span,
				// row and direction, and the border flags are reset before they are recomputed.
				foreach (var ycRangeInfo in rangesListWithSpans)
				{
					if (!prevMovementDict.ContainsKey(ycRangeInfo.SingleMainYcColor))
					{
						continue;
					}
					if (sharedMethods.IsDirectionLeftToRight(ycRangeInfo.Direction) == true)
					{
						prevMovementDict[ycRangeInfo.SingleMainYcColor].ycSpan = ycRangeInfo.Span;
						prevMovementDict[ycRangeInfo.SingleMainYcColor].row = row;
						prevMovementDict[ycRangeInfo.SingleMainYcColor].leftToRight = true;
						prevMovementDict[ycRangeInfo.SingleMainYcColor].onBorder = false;
						prevMovementDict[ycRangeInfo.SingleMainYcColor].borderWithTracking = false;
						prevMovementDict[ycRangeInfo.SingleMainYcColor].allSpans = shapeEdges;
						// Left to right, the range is on a border when it ends exactly where a
						// shape span ends. Tracking applies on the last span or at a fabric piece
						// change with two pieces, e.g. spans 0..19 and 30..49 with range 30 of
						// count 20. The loop stops at the first border match.
						for (var inx = 0; inx < shapeEdges.Length; inx++)
						{
							if (ycRangeInfo.Span.Start >= shapeEdges[inx].Span.Start && 
								ycRangeInfo.Span.Start <= shapeEdges[inx].Span.Start + shapeEdges[inx].Span.Count - 1)
							{
								prevMovementDict[ycRangeInfo.SingleMainYcColor].shapeSpan = shapeEdges[inx].Span;
								prevMovementDict[ycRangeInfo.SingleMainYcColor].spanIndex = inx;
							}
							if (ycRangeInfo.Span.Start + ycRangeInfo.Span.Count == shapeEdges[inx].Span.Start + shapeEdges[inx].Span.Count)
							{
								prevMovementDict[ycRangeInfo.SingleMainYcColor].onBorder = true;
								if (inx == shapeEdges.Length - 1)
								{
									prevMovementDict[ycRangeInfo.SingleMainYcColor].borderWithTracking = true;
									break;
								}

								if (State.MultiFabricPieceCount == 2 && inx < shapeEdges.Length - 1 && shapeEdges[inx].FabricPiece != shapeEdges[inx + 1].FabricPiece)
								{
									prevMovementDict[ycRangeInfo.SingleMainYcColor].borderWithTracking = true;
									break;
								}

								break;
							}
						}
					}
					else
					{
						prevMovementDict[ycRangeInfo.SingleMainYcColor].ycSpan = ycRangeInfo.Span;
						prevMovementDict[ycRangeInfo.SingleMainYcColor].row = row;
						prevMovementDict[ycRangeInfo.SingleMainYcColor].leftToRight = false;
						prevMovementDict[ycRangeInfo.SingleMainYcColor].onBorder = false;
						prevMovementDict[ycRangeInfo.SingleMainYcColor].borderWithTracking = false;
						prevMovementDict[ycRangeInfo.SingleMainYcColor].allSpans = shapeEdges;
						// Right to left, the range is on a border when it starts exactly at a
						// shape span's start. Tracking applies on the first span or after a fabric
						// piece change with two pieces.
						for (var inx = 0; inx < shapeEdges.Length; inx++)
						{
							if (ycRangeInfo.Span.Start >= shapeEdges[inx].Span.Start && 
							    ycRangeInfo.Span.Start <= shapeEdges[inx].Span.Start + shapeEdges[inx].Span.Count - 1)
							{
								prevMovementDict[ycRangeInfo.SingleMainYcColor].shapeSpan = shapeEdges[inx].Span;
								prevMovementDict[ycRangeInfo.SingleMainYcColor].spanIndex = inx;
							}
							if (ycRangeInfo.Span.Start == shapeEdges[inx].Span.Start)
							{
								prevMovementDict[ycRangeInfo.SingleMainYcColor].onBorder = true;
								if (inx == 0)
								{
									prevMovementDict[ycRangeInfo.SingleMainYcColor].borderWithTracking = true;
									break;
								}

								if (State.MultiFabricPieceCount == 2 && inx > 0 && shapeEdges[inx].FabricPiece != shapeEdges[inx-1].FabricPiece)
								{
									prevMovementDict[ycRangeInfo.SingleMainYcColor].borderWithTracking = true;
									break;
								}

								break;
							}
						}
					}
				}
			}
		}
	}
}
