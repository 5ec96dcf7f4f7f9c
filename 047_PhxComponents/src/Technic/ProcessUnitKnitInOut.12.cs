/*
 * Builds and adjusts the data for knitting yarn carriers in and out, working on pattern rows whose
 * "YcColorRanges" metadata lists per-carrier needle spans. The two GetRangeInfo methods turn one
 * such range into a KnitInsertInfo with its span, carrier table item, reference row and carriage
 * direction. GetFirstOrLastKnittingRowOfVRow and ReduceRangeToNotOutsideForm then pick the row and
 * trim the span of that insert. The remaining helpers test rows for a color or carrier, look up
 * unbound ranges, move rear needle data by the racking value, and fill in YPI/YCI control data for
 * inserted rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic
{
	public partial class ProcessUnitKnitInOut : ProcessUnitTechnicBase, IProcessUnitKnitInOut
	{
		/// <summary>
		/// Returns null when the row has no "YcColorRanges" metadata or no range whose main carrier
		/// equals ycDefinitionColor. Otherwise it returns a knit-in info for the first matching
		/// range, with the direction taken from the row's carriage direction instruction.
		/// tableItemYc stays null if tableYc has no item with that key.
		/// </summary>
		private KnitInsertInfo GetRangeInfoOfRowFromMetaData(IRowData row, Key16 designColor, Key16 ycDefinitionColor)
		{
			var lstRanges = (List<YcRangeInfo>)row.MetaData.GetCustomMetaData("YcColorRanges")?.Value;
			if (lstRanges == null)
				return null;

			KnitInsertInfo insertInfo = null;

			var ycRange = lstRanges.Find(e => e.SingleMainYcColor == ycDefinitionColor.Key);
			if (ycRange != null)
			{
				var instructionDirection = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction.Value;
				insertInfo = new KnitInsertInfo()
				{
					isKnitIn = true,
					span = ycRange.Span,
					tableItemYc = tableYc.ToList().Find(e => e.Key.Key == ycRange.SingleMainYcColor),
					designColor = designColor,
					ycDefinitionColor = ycDefinitionColor,
					refRow = row,
					direction = sharedMethods.IsDirectionLeftToRight(instructionDirection) ? CarriageDirection.LeftToRight : CarriageDirection.RightToLeft
				};
			}
			return insertInfo;
		}

		/// <summary>
		/// Works like GetRangeInfoOfRowFromMetaData, but reads the knit-in/out row or the color
		/// field reference row, as chosen by useKnitInOutRow. A range matches only when both the
		/// design color of its first used color and its main carrier match the RowForKnot. Every
		/// range needs at least one used color, because First throws on an empty list.
		/// </summary>
		private KnitInsertInfo GetRangeInfoOfRowFromMetaDataForKnots(RowForKnot rfk, bool useKnitInOutRow)
		{
			var row = useKnitInOutRow ? rfk.row : rfk.colorFieldRefRow;
			var lstRanges = (List<YcRangeInfo>)row.MetaData.GetCustomMetaData("YcColorRanges")?.Value;
			if (lstRanges == null)
				return null;

			KnitInsertInfo insertInfo = null;

			var ycRange = lstRanges.Find(e => e.UsedColors.First().SingleDesignColor == rfk.singleDesignColor.Key && e.SingleMainYcColor == rfk.singleYcColor.Key);
			if (ycRange != null)
			{
				var instructionDirection = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction.Value;
				insertInfo = new KnitInsertInfo()
				{
					isKnitIn = true,
					span = ycRange.Span,
					tableItemYc = tableYc.ToList().Find(e => e.Key.Key == ycRange.SingleMainYcColor),
					designColor = rfk.designColor,
					ycDefinitionColor = rfk.ycColor,
					refRow = row,
					direction = sharedMethods.IsDirectionLeftToRight(instructionDirection) ? CarriageDirection.LeftToRight : CarriageDirection.RightToLeft
				};
			}
			return insertInfo;
		}

		/// <summary>
		/// Maps a visual row to a state row through visualRowRanges (inclusive From..To). For
		/// knit-in it returns the first knit row, and for knit-out the last, falling back to From
		/// or To when the range has no knit row.
		/// </summary>
		private IRowData GetFirstOrLastKnittingRowOfVRow(int vRowIndex, int vRowIndexOrg, KnitInsertInfo insertInfo)
		{
			var currentRange = visualRowRanges.ElementAt(vRowIndex);
			if (insertInfo.isKnitIn)
			{
				for (int i = currentRange.From; i <= currentRange.To; i++)
				{
					if (State.GetRowByIndex(i).IsKnitRow)
					{
						// When the insert has moved to an earlier visual row, the carrier's
						// previous use is searched backward from the end of the visual row just
						// before the original. If that use lies at or after the candidate,
						// knitting in here would overlap it, so the first row of the original
						// visual row is used instead. This needs a non-null tableItemYc.
						if (vRowIndex < vRowIndexOrg)
						{
							var orgRange = visualRowRanges.ElementAt(vRowIndexOrg - 1);
							var prevYcRow = FindPreviousYcInPattern(State.GetRowByIndex(orgRange.To), insertInfo.tableItemYc.Key);
							if (prevYcRow != null && prevYcRow.RowIndex >= i)
							{
								var nextOrgRange = visualRowRanges.ElementAt(vRowIndexOrg);
								return State.GetRowByIndex(nextOrgRange.From);
							}
						}
						return State.GetRowByIndex(i);
					}
				}
				return State.GetRowByIndex(currentRange.From);
			}
			else
			{
				for (int i = currentRange.To; i >= currentRange.From; i--)
				{
					if (State.GetRowByIndex(i).IsKnitRow)
					{
						// This mirrors the knit-in case for a later visual row: if the carrier is
						// next used at or before the candidate, there is no valid knit-out row and
						// null is returned.
						if (vRowIndex > vRowIndexOrg)
						{
							var orgRange = visualRowRanges.ElementAt(vRowIndexOrg + 1);
							var nextYcRow = FindNextYcInPattern(State.GetRowByIndex(orgRange.From), insertInfo.tableItemYc.Key);
							if (nextYcRow != null && nextYcRow.RowIndex <= i)
							{
								return null;
							}
						}
						return State.GetRowByIndex(i);
					}
				}
				return State.GetRowByIndex(currentRange.To);
			}
		}

		/// <summary>
		/// Returns the first unbound span of the row that overlaps the given span, using inclusive
		/// ends. For example, 10/5 ends at 14 and 12/10 ends at 21, so the overlap 12..14 is not
		/// empty and 10/5 is returned. A default span means that none overlap. The row's RowId must
		/// be present in rangesWithoutBinding.
		/// </summary>
		private Phx.Components.Data.PhxSpan<Int32> GetRangeWithoutBinding(IRowData row, Phx.Components.Data.PhxSpan<Int32> span)
		{
			foreach (var rwb in rangesWithoutBinding[row.RowId])
			{
				Int32 rwbEnd = rwb.Start + rwb.Count - 1;
				Int32 roiEnd = span.Start + span.Count - 1;

				// Prüfen, ob der Range sich überschneiden
				Int32 start = Math.Max(rwb.Start, span.Start);
				Int32 end = Math.Min(rwbEnd, roiEnd);

				if (start <= end)
					return rwb;
			}

			return new Phx.Components.Data.PhxSpan<Int32>();
		}

		/// <summary>
		/// Only the five left-side base positions (L through LLLL and Left) count as left.
		/// </summary>
		private Boolean IsBasePositionLeft(ITableItemRefYc ycItem)
		{
			if (ycItem.BasePosition == Data.PatternData.Tables.BasePosition.L ||
				ycItem.BasePosition == Data.PatternData.Tables.BasePosition.LL ||
				ycItem.BasePosition == Data.PatternData.Tables.BasePosition.LLL ||
				ycItem.BasePosition == Data.PatternData.Tables.BasePosition.LLLL ||
				ycItem.BasePosition == Data.PatternData.Tables.BasePosition.Left)
				return true;
			return false;
		}

		// Falz wird gewandert
		private void ShiftNeedleActionsInRackingRow(IRowData row)
		{
			// Rows without a rear racking value, or with a null value, are left unchanged.
			var control = row?.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
			if (control == null || !control.Value.HasValue)
				return;

			var shiftValue = control.Value.Value;
			var needleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
			var colorIndexRear = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();

			// Each rear needle action and color index moves from needle i to i - shiftValue. For
			// example, with -2, needle 5 moves to 7. Float and Knot actions stay in place, as do
			// color keys of 0, and the two arrays are moved independently.
			foreach (var span in row.GetInsideShapeSpans().ToList())
			{
				if (shiftValue < 0)
				{
					// A negative shift moves values to higher needles, so the loop runs from the
					// right end. This keeps a value that has already moved from being picked up
					// and moved again.
					for (int i = span.Start + span.Count - 1; i >= span.Start; i--)
					{
						if (needleActionRear[i] != NeedleActionId.Float && needleActionRear[i] != NeedleActionId.Knot)
						{
							needleActionRear[i - shiftValue] = needleActionRear[i];
							needleActionRear[i] = NeedleActionId.Float;
						}
						if (colorIndexRear[i].Key != 0)
						{
							colorIndexRear[i - shiftValue] = colorIndexRear[i];
							colorIndexRear[i] = Key16.Empty;
						}
					}
				}
				else if (shiftValue > 0)
				{
					// A positive shift moves values to lower needles, so the loop runs from the
					// left end for the same reason.
					for (int i = span.Start; i <= span.Start + span.Count - 1; i++)
					{
						if (needleActionRear[i] != NeedleActionId.Float && needleActionRear[i] != NeedleActionId.Knot)
						{
							needleActionRear[i - shiftValue] = needleActionRear[i];
							needleActionRear[i] = NeedleActionId.Float;
						}
						if (colorIndexRear[i].Key != 0)
						{
							colorIndexRear[i - shiftValue] = colorIndexRear[i];
							colorIndexRear[i] = Key16.Empty;
						}
					}
				}
			}

			// The changed writeable copies only take effect once they are stored back on the row.
			row.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
			row.Set(NeedleDataKind.ColorIndexRear, colorIndexRear);
		}

		// Verkleinert den Strickübergang, falls er sich über Bereiche erstreckt, in denen die Nadeln nicht verwendet werden
		private void ReduceRangeToNotOutsideForm(KnitInsertInfo insertInfo, RepeatRowRange rpSegment, ref Phx.Components.Data.PhxSpan<Int32> searchRange)
		{
			int delta = 0;
			var needleActionFront = insertInfo.refRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
			// Leading front needles with Knot are dropped from the span. Start++ and Count--
			// together keep the right end fixed, so the loop bound stays valid. For example, 10/6
			// with Knot at 10 and 11 becomes 12/4, with delta 2.
			for (int i = insertInfo.span.Start; i < insertInfo.span.Start + insertInfo.span.Count; i++)
			{
				if (needleActionFront[i] != NeedleActionId.Knot)
				{
					break;
				}
				insertInfo.span.Start++;
				insertInfo.span.Count--;
				delta++;
			}
			// The repeat segment and searchRange are shifted by the same delta, but only when a
			// segment is given; otherwise only insertInfo.span changes.
			if (delta > 0 && rpSegment != null)
			{
				var newSpan = new Phx.Components.Data.PhxSpan<Int32>(rpSegment.Span.Start + delta, rpSegment.Span.Count - delta);
				rpSegment.Span = newSpan;
				searchRange.Start += delta;
				searchRange.Count -= delta;
			}
			delta = 0;
			// Trailing Knot needles are then cut from the right end by reducing Count only. The
			// repeat segment and searchRange are shortened by the same amount.
			for (int i = insertInfo.span.Start + insertInfo.span.Count - 1; i >= insertInfo.span.Start; i--)
			{
				if (needleActionFront[i] != NeedleActionId.Knot)
				{
					break;
				}
				insertInfo.span.Count--;
				delta++;
			}
			if (delta > 0 && rpSegment != null)
			{
				var newSpan = new Phx.Components.Data.PhxSpan<Int32>(rpSegment.Span.Start, rpSegment.Span.Count - delta);
				rpSegment.Span = newSpan;
				searchRange.Count -= delta;
			}
		}

		private Boolean IsRowWithColor(IRowData row, Key16 designColor, Key16 ycColor)
		{
			var lstRanges = (List<YcRangeInfo>)row.MetaData.GetCustomMetaData("YcColorRanges")?.Value;
			// Only the first range whose first used color is designColor is checked. If a later
			// range with that design color uses ycColor, this still returns false.
			var ycRange = lstRanges?.Find(e => e.UsedColors.First().SingleDesignColor == designColor.Key);
	
			if (ycRange == null)
				return false;

			if (ycColor.Key == ycRange.SingleMainYcColor)
				return true;

			return false;
		}

		private Boolean IsRowWithYc(IRowData row, Key16 ycColor)
		{
			var lstRanges = (List<YcRangeInfo>)row.MetaData.GetCustomMetaData("YcColorRanges")?.Value;
			// True if any range on the row has ycColor as its main carrier. A row without range
			// metadata gives false.
			var ycRange = lstRanges?.Find(e => e.SingleMainYcColor == ycColor.Key);

			return ycRange != null;
		}

		// Falls Zeilen eingefügt wurden, für die noch nicht alle Steuerdaten angelegt wurden, werden diese hier ergänzt.
		private void SetYpiAndYci(IRowData row, Key16 colorIndex, Key16 ycDefinitionColor, Boolean isRowInserted, Boolean isPlating, bool isAutarkic)
		{
			// The default YCI key is used for plating rows. Any row that was not inserted, or is
			// not autarkic, returns before anything is written.
			var yci = new Key16(1900);
			if (!isRowInserted)
				return;

			if (!isAutarkic)
				return;

			// On knit rows with plating, the YPI control is set to key 900.
			if (row.IsKnitRow & isPlating)
			{
				var ypiCtl = row.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).GetWriteable();
				ypiCtl.SetKey(new Key16(900));
				row.Set(ControlDataKind.Ypi, ypiCtl);
			}
			var tblPlatingColor = PatternProject.TablePlatingColor;
			var tblPlatingYarnCarrier = Order.TablePlatingYarnCarrier;
			// Plating is detected from the union of the front and rear needle actions, not from
			// the isPlating flag.
			var occurrences = row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront).Occurrences.Union(row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear).Occurrences).ToList();
			if (occurrences.Contains(NeedleActionId.PlatingKnit) || occurrences.Contains(NeedleActionId.PlatingKnitTuck))
			{
				var techDefsEntry = tableYci.FirstOrDefault(x => x.YciIndex == 19);
				if (techDefsEntry != null)
				{
					if (tblPlatingColor.ContainsKey(colorIndex))
					{
						short[] engageFlats2 = { -50, -150 };
						short[] engageFlats3 = { -50, -100, -150 };
						// Engaging widths are handed out in order. A color with exactly two
						// non-zero keys gets two widths, and any other count gets three.
						short[] engageFlats = tblPlatingColor[colorIndex].ColorKeys.Count(entry => entry.Key != 0) == 2 ? engageFlats2 : engageFlats3;
						Int32 ctPos = 0;
						// Verwendet für die Konvertierung von (Farbschlüssel, YPI-Schlüssel) in Ypi-Schlüssel
						var definedColorAndYpiKeys = tblPlatingColor[colorIndex].GetColorAndYpiKeys().Where(e => e.Item1.Key != 0).ToList();
						var definedYciKeys = tblPlatingYarnCarrier[ycDefinitionColor].NonZeroYcColorKeys.ToList();

						// The i-th color/YPI pair is paired with the i-th non-zero carrier key, so
						// the plating yarn carrier entry needs at least as many keys as there are
						// pairs. The YCI node for the current SinglePattern is created once and
						// reused.
						for (int i = 0; i < definedColorAndYpiKeys.Count; i++)
						{
							var tblPlatingColorEntry = definedColorAndYpiKeys[i];
							var ycColorKey = definedYciKeys[i];

							var tableItem = tableYc[ycColorKey];
							sharedMethods.GetYcNumberAndNameOfYcItem(State, tableItem, out var yarnNumber);

							var ycColYciRefNode = techDefsEntry.Nodes.FirstOrDefault(knot => knot.SinglePatternKey.Key == SinglePattern.Key.Key);
							if (ycColYciRefNode == null)
							{
								ycColYciRefNode = techDefsEntry.CreateNode(SinglePattern);
								techDefsEntry.AddNode(ycColYciRefNode);
							}

							if (ycColYciRefNode.Values.All(value => value.YarnCarrierNumber != yarnNumber))
							{
								var value = ycColYciRefNode.CreateValue((Byte)yarnNumber);

								// A width is assigned only to newly created values whose YPI key
								// is not 1, and ctPos advances only then. For example, the pairs
								// with YPI keys 1, 3 and 2 give no width, then -50, then -150 with
								// the two-key widths.
								if (tblPlatingColorEntry.Item2.Key != 1 && ctPos < engageFlats.Length)
								{
									value.EngagingWidth = engageFlats[ctPos++];
								}
							}
						}
					}						
					else 
					{
						// Without a plating color entry, the single carrier of ycDefinitionColor
						// gets a value with width -50. The method returns early, setting no YCI,
						// when the carrier is not in tableYc.
						if (!tableYc.ContainsKey(ycDefinitionColor))
							return;
						var tableItem = tableYc[ycDefinitionColor];						
						sharedMethods.GetYcNumberAndNameOfYcItem(State, tableItem, out var yarnNumber);

						var ycColYciRefNode = techDefsEntry.Nodes.FirstOrDefault(knot => knot.SinglePatternKey.Key == SinglePattern.Key.Key);
						if (ycColYciRefNode == null)
						{
							ycColYciRefNode = techDefsEntry.CreateNode(SinglePattern);
							techDefsEntry.AddNode(ycColYciRefNode);
						}

						if (ycColYciRefNode.Values.All(value => value.YarnCarrierNumber != yarnNumber))
						{
							ycColYciRefNode.CreateValue((Byte)yarnNumber).EngagingWidth = -50;
						}
					}					
				}
			}
			else
			{
				// Rows without a plating action use YCI key 2000 and entry 20. They return before
				// setting the YCI when the entry or plating color is missing, or when the carrier
				// definition has at most one non-zero key.
				yci = new Key16(2000);

				var techDefsEntry = tableYci.FirstOrDefault(x => x.YciIndex == 20);
				if (techDefsEntry == null || !tblPlatingColor.ContainsKey(colorIndex))
					return;

				if (tblPlatingYarnCarrier[ycDefinitionColor].NonZeroYcColorKeys.Count() <= 1)
					return;

				foreach (var ycColorKey in tblPlatingYarnCarrier[ycDefinitionColor].NonZeroYcColorKeys)
				{
					var tableItem = tableYc[ycColorKey];
					sharedMethods.GetYcNumberAndNameOfYcItem(State, tableItem, out var yarnNumber);

					var ycColYciRefNode = techDefsEntry.Nodes.FirstOrDefault(knot => knot.SinglePatternKey.Key == SinglePattern.Key.Key);
					if (ycColYciRefNode == null)
					{
						ycColYciRefNode = techDefsEntry.CreateNode(SinglePattern);
						techDefsEntry.AddNode(ycColYciRefNode);
					}

					// Non-plating values are added without an engaging width, and a yarn number
					// that is already listed is skipped.
					if (ycColYciRefNode.Values.All(value => value.YarnCarrierNumber != yarnNumber))
					{
						ycColYciRefNode.CreateValue((Byte)yarnNumber);
					}
				}
			}

			// YCI für neu eingefügte Stricklage
			if (row.IsKnitRow)
			{
				// This is reached only when no early return happened. In the plating branch that
				// is also the case when entry 19 is missing, so the YCI is set with IsAuto off on
				// knit rows only.
				var yciCtl = row.GetOrDefault<IControlDataYci>(ControlDataKind.Yci).GetWriteable();
				yciCtl.SetKey(yci);
				yciCtl.IsAuto = false;
				row.Set(ControlDataKind.Yci, yciCtl);
			}
		}
	}
}
