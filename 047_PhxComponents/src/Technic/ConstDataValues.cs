using System;
using System.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
	/// <summary>
	/// The data kind masks the KA creation copies rows with (written: declared nowhere in the first
	/// commit). The needle data masks are bit masks of NeedleDataKind (a [Flags] enum: 3104 is
	/// KeKey | KeOffsetX | KeOffsetY). The control data masks are the built copy groups of
	/// ProcessUnitBase.GetControlDataCopyKinds: a row inserted for a non-knit row, for a knit row,
	/// and a row copied whole.
	/// </summary>
	public static class ConstDataValues
	{
		/// <summary>
		/// The kinds copied into a row the arrangement inserts for a transfer/cast-off row.
		/// </summary>
		public static ControlDataKind[] KAControlDataKindsAllIns => ProcessUnitBase.GetControlDataCopyKinds(CopyControlDataKindGroup.InsertRow);

		/// <summary>
		/// The kinds copied into a row the arrangement inserts for a knit row.
		/// </summary>
		public static ControlDataKind[] KAControlDataKindsAllNMIns => ProcessUnitBase.GetControlDataCopyKinds(CopyControlDataKindGroup.InsertKnitRow);

		/// <summary>
		/// As KAControlDataKindsAllNMIns, for a row of a multi-line preset.
		/// </summary>
		public static ControlDataKind[] KAControlDataKindsAllNMInsML => KAControlDataKindsAllNMIns;

		/// <summary>
		/// The racking kinds (the ones RowInfoData reads a row's racking from).
		/// </summary>
		public static ControlDataKind[] KAControlDataKindsRackingIns =>
		[
			ControlDataKind.RackingRearValue,
			ControlDataKind.RackingAdditionalFrontValue,
			ControlDataKind.RackingAdditionalRearValue,
			ControlDataKind.RackingRearType,
			ControlDataKind.KnittingInRacking,
		];

		/// <summary>
		/// The kinds relevant for a knit row.
		/// </summary>
		public static ControlDataKind[] KEControlDataKindsKnit => KAControlDataKindsAllNMIns;

		/// <summary>
		/// A KA row copied into the pattern with all its kinds.
		/// </summary>
		public static ControlDataKind[] KEControlDataKindsAllFromKa => ProcessUnitBase.GetControlDataCopyKinds(CopyControlDataKindGroup.SplitRow);

		/// <summary>
		/// A module row burnt into a knitting element with all its kinds.
		/// </summary>
		public static ControlDataKind[] KEControlDataKindsBurnIn => ProcessUnitBase.GetControlDataCopyKinds(CopyControlDataKindGroup.SplitRow);

		/// <summary>
		/// The single needle data kinds whose bit is set in the mask.
		/// </summary>
		public static NeedleDataKind[] GetNeedleDataKindArray(long mask)
		{
			return Enum.GetValues<NeedleDataKind>()
				.Where(kind => (long)kind != 0 && ((long)kind & ((long)kind - 1)) == 0 && ((long)kind & mask) != 0)
				.Distinct()
				.ToArray();
		}
	}
}
