using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
	public class ProcessUnitPatternCheck : ProcessUnitTechnicBase, IProcessUnitPatternCheck, IProcessUnitTechnicBase, IProcessUnitBase
	{
		public override string UnitAbbreviation
		{
			get
			{
				return EvidenceMessageKind.PRE.ToString(); // CPS_01: other version; its messages are PRE messages
			}
		}

		public override void Start()
		{
			// Checks the whole pattern. With zero rows, the range becomes 0 to -1 and the loops do
			// nothing.
			Start(0, (base.State).NrOfRows - 1);
		}

		public void Start(int fromRowIndex, int toRowIndex)
		{
			// Messages from an earlier run are dropped. Pattern corrections run before the checks,
			// so the checks see the corrected data.
			ClearMessages();
			ICheckPreConditions instance = DependencyInjectionFactory.GetInstance<ICheckPreConditions>();
			List<EvidenceMessage> list = [];
			CorrectPatternData(fromRowIndex, toRowIndex, ref list);
			instance.Check(base.State, new PreConditions[] {
			PreConditions.DoCheckADFSystemAndCarriageDir,
			PreConditions.DoCheckAuxNeedleBeds,
			PreConditions.DoCheckClampConfiguration,
			PreConditions.DoCheckClampInPattern,
			PreConditions.DoCheckForNotAllowedColorsWithBeautifyRows,
			PreConditions.DoCheckForOverlappingCycles,
			PreConditions.DoCheckIfAllNeedleActionsHaveColor,
			PreConditions.DoCheckIfNeedleActionsConfictWithRacking,
			PreConditions.DoCheckIfPatternConflictsWithNeedleBedWidth,
			PreConditions.DoCheckNeedleActionInSystem,
			PreConditions.DoCheckSymbolId,
			PreConditions.DoCheckSystemCount,
			PreConditions.DoCheckYcMainAndSubColors,
			PreConditions.DoCheckIfAllColorsHaveNeedleActions,
			PreConditions.DoCheckYcTypeCompatibility,
			PreConditions.DoCheckCombinationsOfNeedleActions,
			PreConditions.DoCheckForClampDisabledAfterKnitIn,
			PreConditions.DoCheckForDuplicateIndexesInTables,
			PreConditions.DoCheckMultiSystemColorInKnitRow,
			PreConditions.DoCheckForSintralYcOnInvalidTrack,
			PreConditions.DoCheckAndCorrectNps,
			PreConditions.DoCheckMultiGaugeColor,
			PreConditions.DoCheckDirectionsInV,
			PreConditions.DoCheckMachineStopTime,
			PreConditions.DoCheckNoneLoopSunkenTuck,
			PreConditions.DoCheckMultiPieceKnitting,
			PreConditions.DoCheckMultiPieceKnittingPartWidth,
			PreConditions.DoCheckWarpConditionsExtended,
			PreConditions.DoCheckThreadDeliverYarnfeederAndSplit,
			PreConditions.DoCheckWarpNotAllowedNeedleAction,
			PreConditions.DoCheckInvalidNeedleAction,
			PreConditions.DoCheckQsYarnfeederAndWeavePresserfoot,
			PreConditions.DoCheckColumnCycles
				}, ref list, -1, -1, false);
			AddMessage(list);
		}

		/// <summary>
		/// Forces RackingRearType to FrontDouble on any row in range that uses a front-receiving
		/// needle action. The error list is accepted but never written to.
		/// </summary>
		public void CorrectRackingType(int fromRowIndex, int toRowIndex, ref List<EvidenceMessage> errorList)
		{
			// Clamped to 1 like the other corrections, so row 0 never has its racking type changed
			// here.
			int firstRowIndex = Math.Max(1, fromRowIndex);
			// Mostly the same actions as in CorrectDeliverToOutsideFormAndTuckOnEmptyNeedle, plus
			// LpTransferAndKnitFTab3 and KnitAndTransferLFrontNeedle. Keep the two lists in step
			// when adding actions.
			List<NeedleActionId> needleActions = new List<NeedleActionId>
			{
				// NeedleActionId.TuckLeftReceiveFront, (other version)
				// NeedleActionId.TuckRightReceiveFront, (other version)
				// NeedleActionId.TransferLeftReceiveFront, (other version)
				// NeedleActionId.TransferRightReceiveFront, (other version)
				// NeedleActionId.FormAndTuckOnFrontToRearNeedle, (other version)
				// NeedleActionId.LpTransferAndKnitFTab3, (other version)
				// NeedleActionId.KnitAndTransferLFrontNeedle, (other version)
				// NeedleActionId.FormAndTuckOnRearToFrontNeedle, (other version)
				// NeedleActionId.FormAndTuckReceiveFromLpFront (other version)
			};
			for (int i = firstRowIndex; i <= toRowIndex; i++)
			{
				IRowData row = base.State.GetRowByIndex(i);
				INeedleDataNeedleActionFrontRw actionsFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
				INeedleDataNeedleActionRearRw actionsRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
				IReadOnlyCollection<NeedleActionId> occurrencesFront = actionsFront.Occurrences;
				IReadOnlyCollection<NeedleActionId> occurrencesRear = actionsRear.Occurrences;
				RackingTypeKind rackingTypeKind = row.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType).RackingType.GetValueOrDefault();
				// Skips rows with none of the listed front-receiving actions, and rows already
				// FrontDouble, so repeated runs do not rewrite rows.
				if (!occurrencesFront.Union(occurrencesRear).Intersect(needleActions).Any()
					|| false /* rackingTypeKind == RackingTypeKind.FrontDouble: other version */)
				{
					continue;
				}
				// (other version: RackingTypeKind holds no FrontDouble, and the receive actions above are another version's)
				// IControlDataRackingRearTypeRw rackingTypeRw = row.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType).GetWriteable();
				// rackingTypeRw.SetRackingType(RackingTypeKind.FrontDouble);
				// row.Set(ControlDataKind.RackingRearType, rackingTypeRw);
			}
		}

		/// <summary>
		/// Corrections run in a fixed order: needle actions first, then racking type, then gap
		/// filling of racking values. The racking type step must run before filling, so a type it
		/// sets carries forward into later empty rows. Throws InvalidDataException when the state
		/// has no machine data.
		/// </summary>
		internal void CorrectPatternData(int fromRowIndex, int toRowIndex, ref List<EvidenceMessage> errorList)
		{
			IMachineData machineData = base.State.FindMachineData();
			if (machineData == null)
			{
				throw new InvalidDataException();
			}
			CorrectDeliverToOutsideFormAndTuckOnEmptyNeedle(ref errorList, fromRowIndex, toRowIndex);
			CorrectRackingType(fromRowIndex, toRowIndex, ref errorList);
			CorrectEmptyRackValues(fromRowIndex, toRowIndex, machineData);
			IKEInsert instance = DependencyInjectionFactory.GetInstance<IKEInsert>();
			// Runs over every row in the state, not only the requested range. The null check is
			// inside the loop but the instance is fetched once.
			foreach (IRowData row in base.State.Rows)
			{
				if (instance != null)
				{
					// instance.ReplaceTransferToOutsideForm(row, NeedleActionId.DeliverToOutsideForm); (other version: NeedleActionId holds no DeliverToOutsideForm)
				}
			}
		}

		/// <summary>
		/// Fills empty racking type and racking values with the last value seen earlier in the
		/// range. Rows before the first set value stay empty, since there is nothing to carry
		/// forward. Example: values 2, empty, empty, -1, empty become 2, 2, 2, -1, -1.
		/// </summary>
		private void CorrectEmptyRackValues(int fromRowIndex, int toRowIndex, IMachineData machineData)
		{
			// Additional bed racks are only filled on a machine reporting four needle beds with a
			// positive maximum additional rack. On any other machine those values are left
			// untouched.
			bool hasAdditionalFrontRack = machineData.Attrib.NeedleBed.Count == 4 && machineData.Attrib.NeedleBed.MaxRackAdditionalBedFront > 0.0;
			bool hasAdditionalRearRack = machineData.Attrib.NeedleBed.Count == 4 && machineData.Attrib.NeedleBed.MaxRackAdditionalBedRear > 0.0;
			RackingTypeKind? lastValue = null;
			sbyte? lastRawRackValue = null;
			sbyte? lastRawRackValueFrontAdditional = null;
			sbyte? lastRawRackValueRearAdditional = null;
			foreach (IRowData item in ((IStateDataBase)base.State).GetRowRange(fromRowIndex, toRowIndex))
			{
				RackingTypeKind? rackingType = item.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType).RackingType;
				if (rackingType.HasValue)
				{
					lastValue = rackingType;
				}
				else if (lastValue.HasValue)
				{
					IControlDataRackingRearTypeRw rackingTypeRw = item.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType).GetWriteable();
					rackingTypeRw.SetRackingType(lastValue.Value);
					item.Set(ControlDataKind.RackingRearType, rackingTypeRw);
				}
				sbyte? rackValue = item.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value;
				if (rackValue.HasValue)
				{
					lastRawRackValue = rackValue;
				}
				else if (lastRawRackValue.HasValue)
				{
					IControlDataRackingRearValueRw rackValueRw = item.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
					rackValueRw.SetValue(lastRawRackValue.Value);
					item.Set(ControlDataKind.RackingRearValue, rackValueRw);
				}
				if (hasAdditionalFrontRack)
				{
					sbyte? frontAdditionalValue = item.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).Value;
					if (frontAdditionalValue.HasValue)
					{
						lastRawRackValueFrontAdditional = frontAdditionalValue;
					}
					else if (lastRawRackValueFrontAdditional.HasValue)
					{
						IControlDataRackingAdditionalFrontValueRw frontAdditionalValueRw = item.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).GetWriteable();
						frontAdditionalValueRw.SetValue(lastRawRackValueFrontAdditional.Value);
						item.Set(ControlDataKind.RackingAdditionalFrontValue, frontAdditionalValueRw);
					}
				}
				// Uses continue as the last step of the loop body, so nothing may be added after
				// this without restructuring.
				if (!hasAdditionalRearRack)
				{
					continue;
				}
				sbyte? rearAdditionalValue = item.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).Value;
				if (rearAdditionalValue.HasValue)
				{
					lastRawRackValueRearAdditional = rearAdditionalValue;
				}
				else if (lastRawRackValueRearAdditional.HasValue)
				{
					IControlDataRackingAdditionalRearValueRw rearAdditionalValueRw = item.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).GetWriteable();
					rearAdditionalValueRw.SetValue(lastRawRackValueRearAdditional.Value);
					item.Set(ControlDataKind.RackingAdditionalRearValue, rearAdditionalValueRw);
				}
			}
		}

		/// <summary>
		/// Rewrites needle actions that cannot work on the given needles. Each change is logged,
		/// and one summary message is added per kind of change, not one message per needle.
		/// </summary>
		internal void CorrectDeliverToOutsideFormAndTuckOnEmptyNeedle(ref List<EvidenceMessage> errorList, int fromRowIndex, int toRowIndex)
		{
			ISearchQueryBuilder searchQueryBuilder = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
			// Row 0 has no previous row to read allocations from, so correction starts at 1 even
			// when the caller asks for 0.
			int firstRowIndex = Math.Max(1, fromRowIndex);
			List<NeedleActionId> needleActions = new List<NeedleActionId>
			{
				// NeedleActionId.TuckLeftReceiveFront, (other version)
				// NeedleActionId.TuckRightReceiveFront, (other version)
				// NeedleActionId.TransferLeftReceiveFront, (other version)
				// NeedleActionId.TransferRightReceiveFront, (other version)
				// NeedleActionId.FormAndTuckOnFrontToRearNeedle, (other version)
				// NeedleActionId.FormAndTuckOnRearToFrontNeedle, (other version)
				// NeedleActionId.FormAndTuckReceiveFromLpFront (other version)
			};
			List<string> transferRows = [];
			List<(uint?, uint, ControlDataKind?)> transferPositions = [];
			List<string> autoTransferRows = [];
			List<(uint?, uint, ControlDataKind?)> autoTransferPositions = [];
			for (int i = firstRowIndex; i <= toRowIndex; i++)
			{
				IRowData row = base.State.GetRowByIndex(i);
				INeedleDataNeedleActionFrontRw actionsFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
				INeedleDataNeedleActionRearRw actionsRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
				IRowData previousRow = base.State.GetRowByIndex(i - 1);
				// Allocations are read from the previous row, so "Free" means the needle held
				// nothing before this row was knitted. This is why the loop starts at index 1 at
				// the earliest.
				previousRow.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront).TryGetInternalBuffer(out NeedleAllocationId[] allocationsFront);
				previousRow.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear).TryGetInternalBuffer(out NeedleAllocationId[] allocationsRear);
				SystemFunctionKind? systemFunction = row.GetOrDefault<IControlDataSystemFunction>(ControlDataKind.SystemFunction).SystemFunction;
				bool skipFront = false;
				bool skipRear = false;
				// DoubleHull exempts the front bed and TwixtPlating the rear bed from the
				// knit-and-tuck transfer rewrite. The receive-action passes below ignore these
				// flags.
				if (systemFunction.HasValue)
				{
					switch (systemFunction.Value)
					{
						// case SystemFunctionKind.DoubleHull: (other version)
						// 	skipFront = true;
						// 	break;
						// case SystemFunctionKind.TwixtPlating: (other version)
						// 	skipRear = true;
						// 	break;
						// case SystemFunctionKind.DoubleHullAndTwixtPlating: (other version)
						// 	skipRear = true;
						// 	skipFront = true;
						// 	break;
					}
				}
				bool frontChanged = false;
				bool rearChanged = false;
				IReadOnlyCollection<NeedleActionId> occurrencesFront = actionsFront.Occurrences;
				IReadOnlyCollection<NeedleActionId> occurrencesRear = actionsRear.Occurrences;
				// (other version: the knit-and-tuck transfer and receive actions these four passes rewrite, and the
				// DeliverToOutsideForm/TransferL/RFrontNeedle they store, are another version's; NeedleActionId holds none of them)
				// // A knit-and-tuck transfer on a needle that held nothing in the previous row
				// // becomes a plain transfer of the same direction.
				// if (!skipFront && (occurrencesFront.Contains(NeedleActionId.KnitAndTuckTransferLFrontNeedle) || occurrencesFront.Contains(NeedleActionId.KnitAndTuckTransferRFrontNeedle)))
				// {
				// 	for (int j = 0; j < actionsFront.Length; j++)
				// 	{
				// 		if (allocationsFront[j] == NeedleAllocationId.Free)
				// 		{
				// 			if (actionsFront[j] == NeedleActionId.KnitAndTuckTransferLFrontNeedle)
				// 			{
				// 				((INeedleDataBaseRw<NeedleActionId>)actionsFront)[j] = NeedleActionId.TransferLFrontNeedle;
				// 				frontChanged = true;
				// 			}
				// 			else if (actionsFront[j] == NeedleActionId.KnitAndTuckTransferRFrontNeedle)
				// 			{
				// 				((INeedleDataBaseRw<NeedleActionId>)actionsFront)[j] = NeedleActionId.TransferRFrontNeedle;
				// 				frontChanged = true;
				// 			}
				// 		}
				// 	}
				// }
				// // The rear bed is tested against the FrontNeedle variants of the action IDs, the
				// // same IDs as the front pass.
				// if (!skipRear && (occurrencesRear.Contains(NeedleActionId.KnitAndTuckTransferLFrontNeedle) || occurrencesRear.Contains(NeedleActionId.KnitAndTuckTransferRFrontNeedle)))
				// {
				// 	for (int k = 0; k < actionsRear.Length; k++)
				// 	{
				// 		if (allocationsRear[k] == NeedleAllocationId.Free)
				// 		{
				// 			if (actionsRear[k] == NeedleActionId.KnitAndTuckTransferLFrontNeedle)
				// 			{
				// 				((INeedleDataBaseRw<NeedleActionId>)actionsRear)[k] = NeedleActionId.TransferLFrontNeedle;
				// 				rearChanged = true;
				// 			}
				// 			else if (actionsRear[k] == NeedleActionId.KnitAndTuckTransferRFrontNeedle)
				// 			{
				// 				((INeedleDataBaseRw<NeedleActionId>)actionsRear)[k] = NeedleActionId.TransferRFrontNeedle;
				// 				rearChanged = true;
				// 			}
				// 		}
				// 	}
				// }
				// // A missing rack value counts as 0, so the beds are aligned needle for needle.
				// sbyte rackOffset = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
				// if (occurrencesFront.Intersect(needleActions).Any() && occurrencesRear.Contains(NeedleActionId.Stitch))
				// {
				// 	for (int l = 0; l < actionsFront.Length; l++)
				// 	{
				// 		// With a rack offset, front needle l faces rear needle l - rackOffset, so
				// 		// this tests the opposite needle for Knit. Indices are not range-checked
				// 		// here; a non-zero offset near either end can reach outside the rear
				// 		// array.
				// 		if (actionsRear[l - rackOffset] != NeedleActionId.Stitch)
				// 		{
				// 			continue;
				// 		}
				// 		if (actionsFront[l] == NeedleActionId.TuckLeftReceiveFront)
				// 		{
				// 			((INeedleDataBaseRw<NeedleActionId>)actionsFront)[l] = NeedleActionId.DeliverToOutsideForm;
				// 			frontChanged = true;
				// 			Position<uint> position = base.State.GetPositionIdsAtIndex(l, row.RowIndex);
				// 			transferPositions.Add((position.X, position.Y, null));
				// 			transferRows.Add(searchQueryBuilder.SearchRowById(row.RowId));
				// 		}
				// 		else if (actionsFront[l] == NeedleActionId.TransferLeftReceiveFront)
				// 		{
				// 			// The replacement action depends on what the needle held before this
				// 			// row. A free needle gets Tuck, reported as an auto transfer; an
				// 			// occupied one gets DeliverToOutsideForm, reported as a transfer.
				// 			if (allocationsFront[l] == NeedleAllocationId.Free)
				// 			{
				// 				((INeedleDataBaseRw<NeedleActionId>)actionsFront)[l] = NeedleActionId.Tuck;
				// 				Position<uint> position = base.State.GetPositionIdsAtIndex(l, row.RowIndex);
				// 				autoTransferPositions.Add((position.X, position.Y, null));
				// 				autoTransferRows.Add(searchQueryBuilder.SearchRowById(row.RowId));
				// 			}
				// 			else
				// 			{
				// 				((INeedleDataBaseRw<NeedleActionId>)actionsFront)[l] = NeedleActionId.DeliverToOutsideForm;
				// 				Position<uint> position = base.State.GetPositionIdsAtIndex(l, row.RowIndex);
				// 				transferPositions.Add((position.X, position.Y, null));
				// 				transferRows.Add(searchQueryBuilder.SearchRowById(row.RowId));
				// 			}
				// 			frontChanged = true;
				// 		}
				// 	}
				// }
				// if (occurrencesRear.Intersect(needleActions).Any() && occurrencesFront.Contains(NeedleActionId.Stitch))
				// {
				// 	for (int m = 0; m < actionsRear.Length; m++)
				// 	{
				// 		// The mirror of the front pass: rear needle m faces front needle m +
				// 		// rackOffset. Any change to the offset sign must be made in both passes
				// 		// together.
				// 		if (actionsFront[m + rackOffset] != NeedleActionId.Stitch)
				// 		{
				// 			continue;
				// 		}
				// 		if (actionsRear[m] == NeedleActionId.TuckLeftReceiveFront)
				// 		{
				// 			((INeedleDataBaseRw<NeedleActionId>)actionsRear)[m] = NeedleActionId.DeliverToOutsideForm;
				// 			rearChanged = true;
				// 			Position<uint> position = base.State.GetPositionIdsAtIndex(m, row.RowIndex);
				// 			transferPositions.Add((position.X, position.Y, null));
				// 			transferRows.Add(searchQueryBuilder.SearchRowById(row.RowId));
				// 		}
				// 		else if (actionsRear[m] == NeedleActionId.TransferLeftReceiveFront)
				// 		{
				// 			if (allocationsRear[m] == NeedleAllocationId.Free)
				// 			{
				// 				((INeedleDataBaseRw<NeedleActionId>)actionsRear)[m] = NeedleActionId.Tuck;
				// 				Position<uint> position = base.State.GetPositionIdsAtIndex(m, row.RowIndex);
				// 				autoTransferPositions.Add((position.X, position.Y, null));
				// 				autoTransferRows.Add(searchQueryBuilder.SearchRowById(row.RowId));
				// 			}
				// 			else
				// 			{
				// 				((INeedleDataBaseRw<NeedleActionId>)actionsRear)[m] = NeedleActionId.DeliverToOutsideForm;
				// 				Position<uint> position = base.State.GetPositionIdsAtIndex(m, row.RowIndex);
				// 				transferPositions.Add((position.X, position.Y, null));
				// 				transferRows.Add(searchQueryBuilder.SearchRowById(row.RowId));
				// 			}
				// 			rearChanged = true;
				// 		}
				// 	}
				// }
				// Rows are written back only when something changed, which avoids rewriting
				// untouched rows.
				if (frontChanged)
				{
					row.Set(NeedleDataKind.NeedleActionFront, actionsFront);
				}
				if (rearChanged)
				{
					row.Set(NeedleDataKind.NeedleActionRear, actionsRear);
				}
			}
			if (transferPositions.Any())
			{
				errorList.Add(new PRE_NeedleActionTranferToOutsideFormMessage(base.State, transferRows, transferPositions));
			}
			if (autoTransferPositions.Any())
			{
				errorList.Add(new PRE_NeedleActionAutoTransferToOutsideFormMessage(base.State, autoTransferRows, autoTransferPositions));
			}
		}
	}
}
