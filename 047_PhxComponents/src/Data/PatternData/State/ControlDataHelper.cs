/*
 * Maps a control-data interface type, given as the generic argument, to its ControlDataKind value
 * by comparing typeof(T) against each known interface in turn. The comparison is exact type
 * identity, not assignability, so only the interface itself matches; a class or derived interface
 * that implements it does not. A type with no branch falls through to the enum's zero value.
 * Adding a new kind means adding both an enum member and a branch here before the final return;
 * otherwise the new interface silently maps to zero.
 */
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State
{
	/// <summary>
	/// Stateless; the lookup needs no instance and reads no shared data.
	/// </summary>
	internal static class ControlDataHelper
	{
		/// <summary>
		/// The constraint only limits T to IControlDataBase implementers; the result comes solely
		/// from the branch chain below. Example: GetKindOfType&lt;IControlDataStroke&gt;() returns
		/// Stroke, while GetKindOfType&lt;IControlDataBase&gt;() matches no branch and returns
		/// zero.
		/// </summary>
		public static ControlDataKind GetKindOfType<T>() where T : IControlDataBase
		{
			// Each branch tests one exact type, and all tested types are distinct, so at most one
			// branch can match and the order of the checks does not change the result.
			if (typeof(T) == typeof(IControlDataJacquardNumber))
			{
				return ControlDataKind.JacquardNumber;
			}
			if (typeof(T) == typeof(IControlDataStroke))
			{
				return ControlDataKind.Stroke;
			}
			if (typeof(T) == typeof(IControlDataStrokeNumber))
			{
				return ControlDataKind.StrokeNumber;
			}
			if (typeof(T) == typeof(IControlDataCarriageDirection))
			{
				return ControlDataKind.CarriageDirection;
			}
			if (typeof(T) == typeof(IControlDataKnittingSystem))
			{
				return ControlDataKind.KnittingSystem;
			}
			if (typeof(T) == typeof(IControlDataTakeDownMain))
			{
				return ControlDataKind.TakeDownMain;
			}
			if (typeof(T) == typeof(IControlDataTakeDownMainOpen))
			{
				return ControlDataKind.TakeDownMainOpen;
			}
			if (typeof(T) == typeof(IControlDataTakeDownAuxiliary))
			{
				return ControlDataKind.TakeDownAuxiliary;
			}
			if (typeof(T) == typeof(IControlDataTakeDownFabricSensor))
			{
				return ControlDataKind.TakeDownFabricSensor;
			}
			if (typeof(T) == typeof(IControlDataComb))
			{
				return ControlDataKind.Comb;
			}
			if (typeof(T) == typeof(IControlDataCollectionChamberMonitoring))
			{
				return ControlDataKind.CollectionChamberMonitoring;
			}
			if (typeof(T) == typeof(IControlDataCarriageSpeed))
			{
				return ControlDataKind.CarriageSpeed;
			}
			if (typeof(T) == typeof(IControlDataMachineSlow))
			{
				return ControlDataKind.MachineSlow;
			}
			if (typeof(T) == typeof(IControlDataMachineStop))
			{
				return ControlDataKind.MachineStop;
			}
			// Print and function are separate kinds; a class implementing both of these interfaces
			// matches neither branch, because only the interface types themselves are compared.
			if (typeof(T) == typeof(IControlDataSintralPrint))
			{
				return ControlDataKind.SintralPrint;
			}
			if (typeof(T) == typeof(IControlDataSintralFunction))
			{
				return ControlDataKind.SintralFunction;
			}
			if (typeof(T) == typeof(IControlDataTransferSurrounding))
			{
				return ControlDataKind.TransferSurrounding;
			}
			if (typeof(T) == typeof(IControlDataTransferMultiSystem))
			{
				return ControlDataKind.TransferMultiSystem;
			}
			if (typeof(T) == typeof(IControlDataTransferCastingOffCombine))
			{
				return ControlDataKind.TransferCastingOffCombine;
			}
			if (typeof(T) == typeof(IControlDataTransferSeparateKw))
			{
				return ControlDataKind.TransferSeparateKw;
			}
			if (typeof(T) == typeof(IControlDataLockRearrangeRow))
			{
				return ControlDataKind.LockRearrangeRow;
			}
			// The presser-foot variants W, E and S, plus correction, each have their own interface
			// and kind, so T must name the exact variant.
			if (typeof(T) == typeof(IControlDataPresserFootW))
			{
				return ControlDataKind.PresserFootW;
			}
			if (typeof(T) == typeof(IControlDataPresserFootE))
			{
				return ControlDataKind.PresserFootE;
			}
			if (typeof(T) == typeof(IControlDataPresserFootS))
			{
				return ControlDataKind.PresserFootS;
			}
			if (typeof(T) == typeof(IControlDataPresserFootCorrection))
			{
				return ControlDataKind.PresserFootCorrection;
			}
			if (typeof(T) == typeof(IControlDataNeedleBedDistance))
			{
				return ControlDataKind.NeedleBedDistance;
			}
			if (typeof(T) == typeof(IControlDataHoldDownFront))
			{
				return ControlDataKind.HoldDownFront;
			}
			if (typeof(T) == typeof(IControlDataHoldDownRear))
			{
				return ControlDataKind.HoldDownRear;
			}
			// Stitch length is split into front, rear, second front and second rear, each a
			// distinct interface mapped one-to-one onto its own kind.
			if (typeof(T) == typeof(IControlDataStitchLengthFront))
			{
				return ControlDataKind.StitchLengthFront;
			}
			if (typeof(T) == typeof(IControlDataStitchLengthRear))
			{
				return ControlDataKind.StitchLengthRear;
			}
			if (typeof(T) == typeof(IControlDataStitchLengthSecondFront))
			{
				return ControlDataKind.StitchLengthSecondFront;
			}
			if (typeof(T) == typeof(IControlDataStitchLengthSecondRear))
			{
				return ControlDataKind.StitchLengthSecondRear;
			}
			if (typeof(T) == typeof(IControlDataReclaimingFront))
			{
				return ControlDataKind.ReclaimingFront;
			}
			if (typeof(T) == typeof(IControlDataReclaimingRear))
			{
				return ControlDataKind.ReclaimingRear;
			}
			if (typeof(T) == typeof(IControlDataYdi))
			{
				return ControlDataKind.Ydi;
			}
			if (typeof(T) == typeof(IControlDataCycles))
			{
				return ControlDataKind.Cycles;
			}
			if (typeof(T) == typeof(IControlDataColumnCycles))
			{
				return ControlDataKind.ColumnCycles;
			}
			// The interfaces are named IControlDataMa and IControlDataCA while the kinds are MA
			// and CA; matching is by type, so the differing letter case in the names does not
			// matter.
			if (typeof(T) == typeof(IControlDataMa))
			{
				return ControlDataKind.MA;
			}
			if (typeof(T) == typeof(IControlDataCA))
			{
				return ControlDataKind.CA;
			}
			if (typeof(T) == typeof(IControlDataRackingCorrection))
			{
				return ControlDataKind.RackingCorrection;
			}
			if (typeof(T) == typeof(IControlDataRackingRearType))
			{
				return ControlDataKind.RackingRearType;
			}
			if (typeof(T) == typeof(IControlDataRackingRearValue))
			{
				return ControlDataKind.RackingRearValue;
			}
			if (typeof(T) == typeof(IControlDataRackingAdditionalRearValue))
			{
				return ControlDataKind.RackingAdditionalRearValue;
			}
			if (typeof(T) == typeof(IControlDataRackingAdditionalFrontValue))
			{
				return ControlDataKind.RackingAdditionalFrontValue;
			}
			if (typeof(T) == typeof(IControlDataYcs))
			{
				return ControlDataKind.Ycs;
			}
			if (typeof(T) == typeof(IControlDataKwLayer))
			{
				return ControlDataKind.KwLayer;
			}
			if (typeof(T) == typeof(IControlDataColumnKwLayer))
			{
				return ControlDataKind.ColumnKwLayer;
			}
			if (typeof(T) == typeof(IControlDataIntarsiaBinding))
			{
				return ControlDataKind.IntarsiaBinding;
			}
			if (typeof(T) == typeof(IControlDataKnittingInRacking))
			{
				return ControlDataKind.KnittingInRacking;
			}
			if (typeof(T) == typeof(IControlDataKnittingOut))
			{
				return ControlDataKind.KnittingOut;
			}
			if (typeof(T) == typeof(IControlDataKwNarrowingSequence))
			{
				return ControlDataKind.KwNarrowingSequence;
			}
			if (typeof(T) == typeof(IControlDataKwStructureTransferSequence))
			{
				return ControlDataKind.KwStructureTransferSequence;
			}
			if (typeof(T) == typeof(IControlDataYpi))
			{
				return ControlDataKind.Ypi;
			}
			if (typeof(T) == typeof(IControlDataYci))
			{
				return ControlDataKind.Yci;
			}
			if (typeof(T) == typeof(IControlDataYcli))
			{
				return ControlDataKind.Ycli;
			}
			if (typeof(T) == typeof(IControlDataRowRangeMarks))
			{
				return ControlDataKind.RowRangeMarks;
			}
			if (typeof(T) == typeof(IControlDataYcPreset))
			{
				return ControlDataKind.YcPreset;
			}
			if (typeof(T) == typeof(IControlDataSintralRowNo))
			{
				return ControlDataKind.SintralRowNo;
			}
			if (typeof(T) == typeof(IControlDataCheckAreaYcOffset))
			{
				return ControlDataKind.CheckAreaYcOffset;
			}
			if (typeof(T) == typeof(IControlDataSystemFunction))
			{
				return ControlDataKind.SystemFunction;
			}
		    // These later branches follow the same exact-type rule as the earlier ones; new kinds
		    // belong here, above the final return.
		    if (typeof(T) == typeof(IControlDataLockBorderFixation))
		    {
		        return ControlDataKind.LockBorderFixation;
		    }
		    if (typeof(T) == typeof(IControlDataCollectionClamp))
		    {
		        return ControlDataKind.CollectionClamp;
		    }
		    if (typeof(T) == typeof(IControlDataWarpCamElementFront))
		    {
		        return ControlDataKind.WarpCamElementFront;
		    }
		    if (typeof(T) == typeof(IControlDataWarpCamElementRear))
		    {
		        return ControlDataKind.WarpCamElementRear;
		    }
		    if (typeof(T) == typeof(IControlDataYlc))
		    {
		        return ControlDataKind.Ylc;
		    }
		    if (typeof(T) == typeof(IControlDataSeparateKnitAndTransfer))
		    {
		        return ControlDataKind.SeparateKnitAndTransfer;
		    }

		    if (typeof(T) == typeof(IControlDataFournisseur))
		    {
		        return ControlDataKind.Fournisseur;
		    }
			// Reached when T matched no branch, for example IControlDataBase itself or a concrete
			// class. The enum's zero value is returned instead of an exception, so a caller cannot
			// tell an unknown type from a kind whose value is zero without checking the enum
			// declaration.
			return (ControlDataKind)0 /* other version: ControlDataKind.None (no such kind here) */;
		}
	}
}
