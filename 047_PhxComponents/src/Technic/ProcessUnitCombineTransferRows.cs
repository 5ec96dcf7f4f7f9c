/*
 * Merges each transfer or cast-off row with the row after it when the two can run as one row, and
 * removes the follower. Start walks a row range and asks two checks about each pair.
 * ControlColumnsAllowCombining compares control columns such as row kind, racking, knitting
 * system, speed and presser feet. NeedleActionsAllowCombining checks that needle actions, KE keys
 * and source rows of both rows do not collide. When both checks pass, the follower's actions and
 * KE values are written into the current row, and its explicit control values are copied where the
 * current row is auto. The methods share state through fields: Start sets nrOfNeedles and
 * auxNeedleBedsAvailable before any check runs, and the check fills the ToCopy fields for Start to
 * read.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
	/// <summary>
	///     Provides a combine process unit for transfer rows.
	/// </summary>
	public class ProcessUnitCombineTransferRows : ProcessUnitBase, IProcessUnitCombineTransferRows
	{
		/// <summary>
		/// The enum member's name is used as the abbreviation text.
		/// </summary>
		public override string UnitAbbreviation => EvidenceMessageKind.CTR.ToString();

		/// <inheritdoc />
		public override void Start()
		{
			// Covers every row of the state, from index 0 to the last index.
			Start(0, State.NrOfRows - 1);
		}

		/// <inheritdoc />
		public void Start(int fromRowIndex, int toRowIndex)
		{
			// Exactly four needle beds counts as having auxiliary beds, and only then does
			// ControlColumnsAllowCombining compare the additional front and rear racking values.
			auxNeedleBedsAvailable = MachineData.Attrib.NeedleBed.Count == 4;
			// The bound is taken from this row object and read again on each pass through its
			// RowIndex, rather than fixed as the number toRowIndex.
			var lastRow = State.GetRowByIndex(toRowIndex);
			// Stored before any check runs, because NeedleActionsAllowCombining uses it to bound
			// the racked rear index.
			nrOfNeedles = State.NrOfNeedles;
			for (var rowIndex = fromRowIndex; rowIndex <= lastRow.RowIndex; rowIndex++)
			{
				var row = State.GetRowByIndex(rowIndex);
				// ControlColumnsAllowCombining fills these per pair, and they are written into the
				// row further down, so values left from an earlier or rejected pair must be
				// cleared first.
				sintralFnToCopy = null;
				systemFnToCopy = null;
				speedFnToCopy = null;
				printFnToCopy = null;
				multiFnToCopy = null;
				needleBedDistanceFnToCopy = null;
				// The control check runs first; it is the one that fills the ToCopy fields, while
				// the needle check only reads the rows.
				if (!ControlColumnsAllowCombining(row))
				{
					continue;
				}
				if (!NeedleActionsAllowCombining(row))
				{
					continue;
				}
				var nextRow = State.GetNextRow(row);
				if (nextRow == null)
				{
					break;
				}
				// The current row's arrays are taken writeable because the merge writes into them;
				// the next row is only read, through its internal buffers.
				var needleActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
				var needleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
				nextRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var needleActionFrontBuffer);
				nextRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var needleActionRearBuffer);
				// A missing racking value counts as 0, the same default the needle check used, so
				// both compute the same rear indices.
				var rackingValue = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.GetValueOrDefault();
				var keKey = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
				nextRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var keKeyBuffer);
				var keOffsetX = row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
				var keOffsetY = row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
				nextRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out var keOffsetXBuffer);
				nextRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out var keOffsetYBuffer);
				// Builds the same united spans as NeedleActionsAllowCombining, which already
				// rejected pairs with differing span counts, so nextSpans[i] exists for every i
				// here.
				var currentSpans = row.GetInsideShapeSpans().ToArray();
				var nextSpans = nextRow.GetInsideShapeSpans().ToArray();
				var unitedSpans = new List<PhxSpan<int>>();
				for (int i = 0; i < currentSpans.Length; i++)
				{
					var startCurrent = currentSpans[i].Start;
					var endCurrent = currentSpans[i].Start + currentSpans[i].Count - 1;
					var startNext = nextSpans[i].Start;
					var endNext = nextSpans[i].Start + nextSpans[i].Count - 1;
					var startUnified = System.Math.Min(startCurrent, startNext);
					var endUnified = System.Math.Max(endCurrent, endNext);
					var countUnified = endUnified - startUnified + 1;
					var unifiedSpan = new PhxSpan<int> { Start = startUnified, Count = countUnified };
					unitedSpans.Add(unifiedSpan);
				}
				foreach (var unitedSpan in unitedSpans)
				{
					var start = unitedSpan.Start;
					var end = unitedSpan.Start + unitedSpan.Count - 1;
					for (var i = start; i <= end; i++)
					{
						// Rear actions are addressed at the racked position, for example needle 5
						// with racking 2 reads and writes rear index 3; indices outside 0 to
						// nrOfNeedles - 1 have no rear action.
						var sourceRearIndex = i - rackingValue;
						var needleActionOnRearExists = sourceRearIndex >= 0 && sourceRearIndex < nrOfNeedles;
						// Only positions where the follower has an action overwrite the current
						// row; positions where it has Not keep the current row's action and KE
						// values.
						if (needleActionFrontBuffer[i] != NeedleActionId.Not)
						{
							needleActionFront[i] = needleActionFrontBuffer[i];
							keKey[i] = keKeyBuffer[i];
							keOffsetX[i] = keOffsetXBuffer[i];
							keOffsetY[i] = keOffsetYBuffer[i];
						}
						if (needleActionOnRearExists && needleActionRearBuffer[sourceRearIndex] != NeedleActionId.Not)
						{
							needleActionRear[sourceRearIndex] = needleActionRearBuffer[sourceRearIndex];
							// The KE values of rear actions are indexed by the racked rear
							// position, like the rear action itself.
							keKey[sourceRearIndex] = keKeyBuffer[sourceRearIndex];
							keOffsetX[sourceRearIndex] = keOffsetXBuffer[sourceRearIndex];
							keOffsetY[sourceRearIndex] = keOffsetYBuffer[sourceRearIndex];
						}
					}
				}
				// Stores the merged arrays on the combined row.
				row.Set(NeedleDataKind.NeedleActionFront, needleActionFront);
				row.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
				row.Set(NeedleDataKind.KeKey, keKey);
				row.Set(NeedleDataKind.KeOffsetX, keOffsetX);
				row.Set(NeedleDataKind.KeOffsetY, keOffsetY);
				// Each ToCopy value is set only when the current row was auto and the follower
				// explicit, so the combined row keeps the follower's explicit setting.
				if (sintralFnToCopy != null)
				{
					row.Set(ControlDataKind.SintralFunction, sintralFnToCopy);
				}
				if (systemFnToCopy != null)
				{
					row.Set(ControlDataKind.KnittingSystem, systemFnToCopy);
				}
				if (speedFnToCopy != null)
				{
					row.Set(ControlDataKind.CarriageSpeed, speedFnToCopy);
				}
				if (printFnToCopy != null)
				{
					row.Set(ControlDataKind.SintralPrint, printFnToCopy);
				}
				if (multiFnToCopy != null)
				{
					row.Set(ControlDataKind.TransferMultiSystem, multiFnToCopy);
				}
				if (needleBedDistanceFnToCopy != null)
				{
					row.Set(ControlDataKind.NeedleBedDistance, needleBedDistanceFnToCopy);
				}
				// The follower's content now lives in the current row, so it is removed from the
				// state.
				State.RemoveRow(nextRow);
			}
		}

		/// <summary>
		/// Returns true when the control columns of row and its follower agree; as a side effect it
		/// records follower values that must replace auto values of row.
		/// </summary>
		private bool ControlColumnsAllowCombining(IRowData row)
		{
			var result = false;
			// With no follower there is nothing to combine.
			var nextRow = State.GetNextRow(row);
			if (nextRow == null)
			{
				return false;
			}
			// Since && binds tighter than ||, this matches a cast-off row paired with a transfer
			// row in either order; such a pair passes only when both rows say GroupWithSameRows.
			if (row.IsCastOffRow && nextRow.IsTransferRow || row.IsTransferRow && nextRow.IsCastOffRow)
			{
				var castingOff1 = row.GetOrDefault<IControlDataTransferCastingOffCombine>(ControlDataKind.TransferCastingOffCombine);
				var castingOff2 = nextRow.GetOrDefault<IControlDataTransferCastingOffCombine>(ControlDataKind.TransferCastingOffCombine);
				result = castingOff1.TransferCastingOffCombineInstruction == IControlDataEnums.TransferCastingOffCombine.GroupWithSameRows &&
						 castingOff2.TransferCastingOffCombineInstruction == IControlDataEnums.TransferCastingOffCombine.GroupWithSameRows;
				if (!result)
				{
					// combining CastOff and Transfer row is generally not allowed. Except the special case above
					return false;
				}
			}
			// A mixed pair accepted above leaves result true and skips this same-kind rule.
			if (!result)
			{
				result = row.IsTransferRow && nextRow.IsTransferRow || row.IsCastOffRow && nextRow.IsCastOffRow;
				if (!result)
				{
					// only combine transfer or cast off rows. Combining transfer and knitting row is generally not allowed.
					return false;
				}
			}
			// Any auxiliary needle action in either row blocks the combine.
			if (row.IsAnyAuxNeedleActionInRow() || nextRow.IsAnyAuxNeedleActionInRow())
			{
				return false;
			}
			// Missing values count as 0, so a row with no racking value matches a row with racking
			// 0.
			var rackingValue1 = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.GetValueOrDefault();
			var rackingValue2 = nextRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.GetValueOrDefault();
			if (rackingValue1 != rackingValue2)
			{
				return false;
			}
			var rackingRearType1 = row.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType);
			var rackingRearType2 = nextRow.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType);
			if (rackingRearType1.RackingType != rackingRearType2.RackingType)
			{
				return false;
			}
			var rackingCorrection1 = row.GetOrDefault<IControlDataRackingCorrection>(ControlDataKind.RackingCorrection);
			var rackingCorrection2 = nextRow.GetOrDefault<IControlDataRackingCorrection>(ControlDataKind.RackingCorrection);
			if (!rackingCorrection1.IsEqual(rackingCorrection2))
			{
				return false;
			}
			// The extra racking values are compared only on machines with four needle beds.
			if (auxNeedleBedsAvailable)
			{
				var rackingAdditionalFrontValue1 = row.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).Value.GetValueOrDefault();
				var rackingAdditionalRearValue1 = row.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).Value.GetValueOrDefault();
				var rackingAdditionalFrontValue2 = nextRow.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).Value.GetValueOrDefault();
				var rackingAdditionalRearValue2 = nextRow.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).Value.GetValueOrDefault();
				if (rackingAdditionalFrontValue1 != rackingAdditionalFrontValue2 || rackingAdditionalRearValue1 != rackingAdditionalRearValue2)
				{
					return false;
				}
			}
			// Only the follower's lock is checked, because the follower is the row that gets
			// removed.
			if (nextRow.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).LockInstruction ==
				LockInstructionKind.DoNotMove)
			{
				// rows locked by rearrange could not be combined
				return false;
			}
			var sintralFunction1 = row.GetOrDefault<IControlDataSintralFunction>(ControlDataKind.SintralFunction);
			var sintralFunction2 = nextRow.GetOrDefault<IControlDataSintralFunction>(ControlDataKind.SintralFunction);
			// If either row is auto the pair passes; when only row is auto, the follower's
			// explicit value is kept for copying, and when only the follower is auto, row keeps
			// its own value. Two explicit values must be equal.
			if (sintralFunction1.IsAuto || sintralFunction2.IsAuto)
			{
				if (sintralFunction1.IsAuto && !sintralFunction2.IsAuto)
				{
					sintralFnToCopy = sintralFunction2.GetWriteable();
				}
			}
			else if (!sintralFunction1.IsEqual(sintralFunction2))
			{
				return false;
			}
			// Same auto rule as the Sintral function, for the knitting system.
			var systemFunction1 = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
			var systemFunction2 = nextRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
			if (systemFunction1.IsAuto || systemFunction2.IsAuto)
			{
				if (systemFunction1.IsAuto && !systemFunction2.IsAuto)
				{
					systemFnToCopy = systemFunction2.GetWriteable();
				}
			}
			else if (!systemFunction1.IsEqual(systemFunction2))
			{
				return false;
			}
			// Same auto rule, for the carriage speed.
			var speedFunction1 = row.GetOrDefault<IControlDataCarriageSpeed>(ControlDataKind.CarriageSpeed);
			var speedFunction2 = nextRow.GetOrDefault<IControlDataCarriageSpeed>(ControlDataKind.CarriageSpeed);
			if (speedFunction1.IsAuto || speedFunction2.IsAuto)
			{
				if (speedFunction1.IsAuto && !speedFunction2.IsAuto)
				{
					speedFnToCopy = speedFunction2.GetWriteable();
				}
			}
			else if (!speedFunction1.IsEqual(speedFunction2))
			{
				return false;
			}
			// Same auto rule, for the needle bed distance.
			var needleBedDistanceFunction1 = row.GetOrDefault<IControlDataNeedleBedDistance>(ControlDataKind.NeedleBedDistance);
			var needleBedDistanceFunction2 = nextRow.GetOrDefault<IControlDataNeedleBedDistance>(ControlDataKind.NeedleBedDistance);
			if (needleBedDistanceFunction1.IsAuto || needleBedDistanceFunction2.IsAuto)
			{
				if (needleBedDistanceFunction1.IsAuto && !needleBedDistanceFunction2.IsAuto)
				{
					needleBedDistanceFnToCopy = needleBedDistanceFunction2.GetWriteable();
				}
			}
			else if (!needleBedDistanceFunction1.IsEqual(needleBedDistanceFunction2))
			{
				return false;
			}
			// Cycles have no auto exception and must be equal.
			var cyclesFunction1 = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
			var cyclesFunction2 = nextRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
			if (!cyclesFunction1.IsEqual(cyclesFunction2))
			{
				return false;
			}
			var do041Action1 = row.GetOrDefault<IControlDataCA>(ControlDataKind.CA);
			var do041Action2 = nextRow.GetOrDefault<IControlDataCA>(ControlDataKind.CA);
			// The pair is rejected only when both rows carry a key and the keys are the same; a
			// missing key on either side or two differing keys pass.
			if (do041Action1.Key != null && do041Action2.Key != null)
			{
				if (do041Action1.Key.Value.Key == do041Action2.Key.Value.Key)
				{
					return false;
				}
			}
			// Same auto rule, for the Sintral print.
			var printFunction1 = row.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint);
			var printFunction2 = nextRow.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint);
			if (printFunction1.IsAuto || printFunction2.IsAuto)
			{
				if (printFunction1.IsAuto && !printFunction2.IsAuto)
				{
					printFnToCopy = printFunction2.GetWriteable();
				}
			}
			else if (!printFunction1.IsEqual(printFunction2))
			{
				return false;
			}
			// Same auto rule, for the transfer multi system.
			var multiFunction1 = row.GetOrDefault<IControlDataTransferMultiSystem>(ControlDataKind.TransferMultiSystem);
			var multiFunction2 = nextRow.GetOrDefault<IControlDataTransferMultiSystem>(ControlDataKind.TransferMultiSystem);
			if (multiFunction1.IsAuto || multiFunction2.IsAuto)
			{
				if (multiFunction1.IsAuto && !multiFunction2.IsAuto)
				{
					multiFnToCopy = multiFunction2.GetWriteable();
				}
			}
			else if (!multiFunction1.IsEqual(multiFunction2))
			{
				return false;
			}
			// Both presser feet and the presser foot correction have no auto exception and must be
			// equal.
			var footW1 = row.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW);
			var footW2 = nextRow.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW);
			if (!footW1.IsEqual(footW2))
			{
				return false;
			}
			var footE1 = row.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE);
			var footE2 = nextRow.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE);
			if (!footE1.IsEqual(footE2))
			{
				return false;
			}
			var fm1 = row.GetOrDefault<IControlDataPresserFootCorrection>(ControlDataKind.PresserFootCorrection);
			var fm2 = nextRow.GetOrDefault<IControlDataPresserFootCorrection>(ControlDataKind.PresserFootCorrection);
			if (!fm1.IsEqual(fm2))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true when the follower's needle actions can be laid into row without two actions
		/// or KE keys colliding; the KE key sets are filled as it scans.
		/// </summary>
		private bool NeedleActionsAllowCombining(IRowData row)
		{
			var nextRow = State.GetNextRow(row);
			if (nextRow == null)
			{
				return false;
			}
			// Cast-off rows on either side stop here, even when the control check accepted them.
			if (row.IsCastOffRow || nextRow.IsCastOffRow)
			{
				return false;
			}
			// The sets are fields reused on every call, so they are emptied before this pair is
			// scanned.
			usedKeKeysCurrent.Clear();
			usedKeKeysNext.Clear();
			row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var needleActionFrontBuffer);
			row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var needleActionRearBuffer);
			nextRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var needleActionFrontBufferNext);
			nextRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var needleActionRearBufferNext);
			row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var keKeyBuffer);
			nextRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var keKeyBufferNext);
			row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out var keOffsetXBuffer);
			row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out var keOffsetYBuffer);
			nextRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out var keOffsetXBufferNext);
			nextRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out var keOffsetYBufferNext);
			var rackingValue1 = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value.GetValueOrDefault();
			// Source row values tell, per needle, which pattern row the needle data came from.
			row.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).TryGetInternalBuffer(out var sourceRowValue);
			nextRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).TryGetInternalBuffer(out var sourceRowValueNext);
			var currentSpans = row.GetInsideShapeSpans().ToArray();
			var nextSpans = nextRow.GetInsideShapeSpans().ToArray();
			// Spans are paired by position, so both rows need the same number of inside-shape
			// spans.
			if (currentSpans.Length != nextSpans.Length)
			{
				return false;
			}
			var unitedSpans = new List<PhxSpan<int>>();
			// Each pair of spans becomes one span covering both, for example needles 5 to 9 and 7
			// to 12 give Start 5, Count 8.
			for (int i = 0; i < currentSpans.Length; i++)
			{
				var startCurrent = currentSpans[i].Start;
				var endCurrent = currentSpans[i].Start + currentSpans[i].Count - 1;
				var startNext = nextSpans[i].Start;
				var endNext = nextSpans[i].Start + nextSpans[i].Count - 1;
				var startUnified = System.Math.Min(startCurrent, startNext);
				var endUnified = System.Math.Max(endCurrent, endNext);
				var countUnified = endUnified - startUnified + 1;
				var unifiedSpan = new PhxSpan<int> { Start = startUnified, Count = countUnified };
				unitedSpans.Add(unifiedSpan);
			}
			foreach (var unitedSpan in unitedSpans)
			{
				var start = unitedSpan.Start;
				var end = unitedSpan.Start + unitedSpan.Count - 1;
				for (var i = start; i <= end; i++)
				{
					// Example: racking 2 maps needle 5 to rear index 3; an index outside 0 to
					// nrOfNeedles - 1 has no rear needle.
					var sourceRearIndex = i - rackingValue1;
					var needleActionOnRearExists = sourceRearIndex >= 0 && sourceRearIndex < nrOfNeedles;
					// Non-empty KE keys of both rows are collected at the front and racked rear
					// positions for the overlap test at the end.
					if (keKeyBufferNext[i].Key != KeKey16.Empty.Key)
					{
						usedKeKeysNext.Add(keKeyBufferNext[i]);
					}
					if (keKeyBuffer[i].Key != KeKey16.Empty.Key)
					{
						usedKeKeysCurrent.Add(keKeyBuffer[i]);
					}

					if (needleActionOnRearExists)
					{
						if (keKeyBufferNext[sourceRearIndex].Key != KeKey16.Empty.Key)
						{
							usedKeKeysNext.Add(keKeyBufferNext[sourceRearIndex]);
						}
						if (keKeyBuffer[sourceRearIndex].Key != KeKey16.Empty.Key)
						{
							usedKeKeysCurrent.Add(keKeyBuffer[sourceRearIndex]);
						}
					}
					// For A or B on the follower's front, the current row must have no front
					// action at that needle.
					if (needleActionFrontBufferNext[i] == NeedleActionId.A || needleActionFrontBufferNext[i] == NeedleActionId.B) // A,B
					{
						if (needleActionFrontBuffer[i] != NeedleActionId.Not)
						{
							// needle has action in both rows
							return false;
						}
						// With no KE key in either row, differing source rows mark the needle as
						// the pattern's last needle, and the pair is rejected.
						if (keKeyBufferNext[i].Key == KeKey16.Empty.Key && keKeyBuffer[i].Key == KeKey16.Empty.Key && sourceRowValueNext[i] != sourceRowValue[i])
						{
							// needle is last needle in pattern.
							return false;
						}
					}
					else if (needleActionFrontBufferNext[i] == NeedleActionId.PlaceNeedleInB || needleActionFrontBufferNext[i] == NeedleActionId.KeepNeedle || needleActionFrontBufferNext[i] == NeedleActionId.TakeOver) // P, C, S
					{
						// For P, C or S on the follower's front, the current front must be idle,
						// and so must the follower's rear at the racked index.
						if (needleActionFrontBuffer[i] != NeedleActionId.Not)
						{
							// needle has action in both rows
							return false;
						}
						if (needleActionOnRearExists && needleActionRearBufferNext[sourceRearIndex] != NeedleActionId.Not)
						{
							// needle has action in both rows
							return false;
						}
						// The source row test applies only when the action is neither TakeOver nor
						// KeepNeedle, so of these three it reaches PlaceNeedleInB alone.
						if (keKeyBufferNext[i].Key == KeKey16.Empty.Key && keKeyBuffer[i].Key == KeKey16.Empty.Key && needleActionFrontBufferNext[i] != NeedleActionId.TakeOver && needleActionFrontBufferNext[i] != NeedleActionId.KeepNeedle && sourceRowValueNext[i] != sourceRowValue[i])
						{
							// needle is last needle in pattern.
							return false;
						}
					}
					// Rear actions are tested by the same rules at the racked index.
					if (needleActionOnRearExists)
					{
						if (needleActionRearBufferNext[sourceRearIndex] == NeedleActionId.A || needleActionRearBufferNext[sourceRearIndex] == NeedleActionId.B) // A,B
						{
							if (needleActionRearBuffer[sourceRearIndex] != NeedleActionId.Not)
							{
								// needle has action in both rows
								return false;
							}
							if (keKeyBufferNext[sourceRearIndex].Key == KeKey16.Empty.Key && keKeyBuffer[sourceRearIndex].Key == KeKey16.Empty.Key && sourceRowValueNext[sourceRearIndex] != sourceRowValue[sourceRearIndex])
							{
								// needle is last needle in pattern.
								return false;
							}
						}
						else if (needleActionRearBufferNext[sourceRearIndex] == NeedleActionId.PlaceNeedleInB || needleActionRearBufferNext[sourceRearIndex] == NeedleActionId.KeepNeedle || needleActionRearBufferNext[sourceRearIndex] == NeedleActionId.TakeOver) // P, C, S
						{
							if (needleActionRearBuffer[sourceRearIndex] != NeedleActionId.Not)
							{
								// needle has action in both rows
								return false;
							}
							// A P, C or S on the follower's rear also needs the current row's
							// front at needle i to be idle.
							if (needleActionFrontBuffer[i] != NeedleActionId.Not)
							{
								// needle has action in both rows
								return false;
							}
							if (keKeyBufferNext[sourceRearIndex].Key == KeKey16.Empty.Key && keKeyBuffer[sourceRearIndex].Key == KeKey16.Empty.Key && needleActionRearBufferNext[sourceRearIndex] != NeedleActionId.TakeOver && needleActionRearBufferNext[sourceRearIndex] != NeedleActionId.KeepNeedle && sourceRowValueNext[sourceRearIndex] != sourceRowValue[sourceRearIndex])
							{
								// needle is last needle in pattern.
								return false;
							}
						}
					}
				}
			}
			// A KE key used in both rows blocks the combine, because the merge writes both rows'
			// KE values into one row.
			if (usedKeKeysCurrent.Intersect(usedKeKeysNext).Any())
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Set by Start from the needle bed count and read by ControlColumnsAllowCombining.
		/// </summary>
		private bool auxNeedleBedsAvailable;
		/// <summary>
		/// The ToCopy fields are filled by ControlColumnsAllowCombining when row is auto and the
		/// follower is not, read by Start after a successful check, and reset by Start before each
		/// row.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "OrderedMemberDeclarations", Justification = "Implementation according to Technologie Modul")]
		[JetBrains.Annotations.CanBeNull]
		private IControlDataSintralFunctionRw sintralFnToCopy;
		[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "OrderedMemberDeclarations", Justification = "Implementation according to Technologie Modul")]
		[JetBrains.Annotations.CanBeNull]
		private IControlDataKnittingSystemRw systemFnToCopy;
		[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "OrderedMemberDeclarations", Justification = "Implementation according to Technologie Modul")]
		[JetBrains.Annotations.CanBeNull]
		private IControlDataCarriageSpeedRw speedFnToCopy;
		[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "OrderedMemberDeclarations", Justification = "Implementation according to Technologie Modul")]
		[JetBrains.Annotations.CanBeNull]
		private IControlDataSintralPrintRw printFnToCopy;
		[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "OrderedMemberDeclarations", Justification = "Implementation according to Technologie Modul")]
		[JetBrains.Annotations.CanBeNull]
		private IControlDataTransferMultiSystemRw multiFnToCopy;
		[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "OrderedMemberDeclarations", Justification = "Implementation according to Technologie Modul")]
		[JetBrains.Annotations.CanBeNull]
		private IControlDataNeedleBedDistanceRw needleBedDistanceFnToCopy;
		/// <summary>
		/// Needle count of the state, set by Start and used as the upper bound for racked rear
		/// indices.
		/// </summary>
		private int nrOfNeedles;
		/// <summary>
		/// KE keys found in the current row and in its follower during the last needle check,
		/// compared for overlap at its end.
		/// </summary>
		private readonly HashSet<KeKey16> usedKeKeysCurrent = [];
		private readonly HashSet<KeKey16> usedKeKeysNext = [];
	}
}
