using System.Runtime.InteropServices;

namespace Phx.Components.Technic.Classes
{
	/// <summary>
	/// Defines the geometry of the product independent clamp configration which influcences the construction of the react order.
	/// GeneralType clamp configurartion, e.g. for PROCOS, Flexidrive, fixed clamp close to needle bed, ...
	///
	/// The entire structure must have a well defined alignment in memory as it is shared between different hardware platforms.
	/// For this reason we use here a special markup to align the members in memory.
	///
	/// Warning: If this structure is modified it may also need to be adapted at other location - serialization, deserialization, copy, GUI, ...
	///
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	public struct OvrClampConfiguration
	{
		/// <summary>
		/// Is motor-driven clamp 
		/// </summary>
		[FieldOffset(0), MarshalAs(UnmanagedType.I1)]
		public bool IsMotorDrivenClamp;

		/// <summary>
		/// Position of the hook no.2.
		/// </summary>
		[FieldOffset(1)]
		public int PositionCatchhook2;

		/// <summary>
		/// Distance between completely retracted clamp no.1 and underslung no.1.
		/// </summary>
		[FieldOffset(5)]
		public double DistanceCatchhook1Clamp1Inch;

		/// <summary>
		/// Distance from center of clamp to outer needle.
		/// </summary>
		[FieldOffset(13)]
		public double DistanceClampToOuterNeedleInch;

		/// <summary>
		/// Distance between the two clamp positions.
		/// </summary>
		[FieldOffset(21)]
		public double DistanceBetweenClampPosInch;

		/// <summary>The clamp function identification CollectionClamp (APK-chamber or circular-knit-clamp).</summary>
		[FieldOffset(29), MarshalAs(UnmanagedType.I1)]
		public bool CollectionClamp;

		/// <summary>
		/// After knit-out, number of clamps tho not to use.
		/// Limitation Technic: Clamps may only be skipped when no intermediate clamp was skipped earlier (otherwise expand exception [F4034, F4032])
		/// </summary>
		[FieldOffset(30), MarshalAs(UnmanagedType.I1)]
		public bool UseOnlyEverySecondClamp;

		/// <summary>
		/// Clamp position for left/right Motor.
		/// </summary>
		[FieldOffset(31)]
		public int MotorClampPosLeft;

		/// <summary>
		/// Clamp position for right Motor.
		/// </summary>
		[FieldOffset(35)]
		public int MotorClampPosRight;

		/// <summary>
		/// Clamp position for right Count.
		/// </summary>
		[FieldOffset(39)]
		public int CountClampPosRight;

		/// <summary>
		/// Clamp position for left Count.
		/// </summary>
		[FieldOffset(43)]
		public int CountClampPosLeft;

		/// <summary>
		///     Determines which type of motor driven clamp should be used [unknown, normal, old, big]..
		/// </summary>
		[FieldOffset(47)]
		public int MotorDrivenClampType;
	}
}
