using System;
using System.Linq;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData;

using Phx.Components.Technic.Structures;





namespace Phx.Components.Technic
{
	/// <summary>
	/// Mutable per-carrier state. Copies go field by field through CopyTo, ImportData and
	/// ExportData, so a new field must be added to each of them that should carry it.
	/// </summary>
	public class YarnCarrierState

	{
		public bool Swiveled;  // The carrier is swivelled by 90 degrees.
		public bool Raised;  // Thread is raised

		public bool InClamp; // Carrier is in the clamp left/right
		public bool WaitPos; // Carrier is in wait position left/right
		public bool SEN_Flag; // Carrier is in SEN left/right.
		public int MoveFrom;
		public int MoveTo;
		public int YDLeftDeziNic;
		public int YDRightDeziNic;
		public int HL; // Carrier height for left YD.
		public int HR; // Carrier height for right YD.
		public int CorrectionValueLeftDeziNic;
		public int CorrectionValueRightDeziNic;
		public int WaitPosOffset; // Offset of additional wait position. Positiv value moves carrier outside. dez/nic
		public bool LeftToRight; // Carrier is moving from left to right.
		public int OverrunDeziNic; // Maximum overrun of carrier outside needle bar taking kicking and collison into account dez/nic
		public int MaxOverrunDeziNic; // Maximum overrun of carrier outside needle bar. dez/nic; value is negative when carrier is at home position
		public double AbsolutePosNic32; // Absolute position of yarn carrier starting from border pos of all fabrics of all fab/carriers dez/nic32
		public double MaxAbsolutePosNic32; // Absolute position of yarn carrier starting from border pos of all fabrics of all fab/carriers dez/nic32		
		public IRowData RowMoved; // A row that is currently being moved has been assigned to this carrier
		public int NeedleCollisionRangeBegin; // Based on distances yarn carrier to need bar and elements to be checked
		public int NeedleCollisionRangeEnd; // Based on distances between yarn carriers, needle bar and suckers
		public bool OutsideKnitBorder; // Current yarn carrier position is not within knit borders (extended by entering distance)
		public IControlDataEnums.KnittingSystem  knittingSystem;  // Current knitting system
		public bool IsPlatingAutarkic; // Plating in E and WK possible, phase shift between left and right zone possible
		public int EngagingWidthLeft;
		public int EngagingWidthRight;

		// *********** PRESSER FOOT RELATED DATA ***********
		public bool IsInlayThread; // Is the carrier an inlay wire carrier or not.
		public bool IsQsInlayThread; // Was the carrier a QS inlay wire carrier or not (to detect manual switches of yarns between normal and QS state)        
		public bool IsWeavePresserFootActive; // [used for WeavePresserfoots] Presser foot is available and active. Active state means that the moving presser foot limits (LeftRangeBegin/RightRangeEnd) are sent to the machine
		public bool IsKnitInPresserFootActive; // [used for KnitInPresserfoots] Presser foot is available and active. Active state means that the moving presser foot limits (LeftRangeBegin/RightRangeEnd) are sent to the machine
		public int FirstRaisedNeedle; // Calculated value to store the left most raised needle when a row is in romprocessing to check if needle protection is active in SA
		public int LastRaisedNeedle; // Calculated value to store the right most raised needle when a row is in romprocessing to check if needle protection is active in SM1
		public CombinedPresserFootRanges[] WPresserFootRanges;  // Combined front and rear presser foot range for each track group
		public CombinedPresserFootRanges[] EPresserFootRanges;  // Combined front and rear presser foot range for each track group
		public Key16 DesignColor;	// color for design (for older design versions, the YC number is taken as color)
		public Key16 YcPlatingColor;// The color or plating group of the carrier as given by carrier table
		public Key16 YcDefinitionColor;// The color or plating group of the carrier as given by carrier table
		public double AbsoluteStartPosNic32; // Is used for the start position and then stored until a different border or mangelproperties are used
		public int BorderPosNic32;	// agreed border is common for all yarn carriers used in a fabric 

		public int TrackGroup; // 0 - left (white), 1 - right (red)
		public int FabricPieceNumber;

		public bool IsOverCollectionClampBed; // If the carrier is outside backbed
		public bool FirstRaisedNeedleOnFrontBed; // Needed for raising needle calculation (M1) 
		public bool LastRaisedNeedleOnFrontBed; // Needed for raising needle calculation (M1)
		public int CumulatedFloatRangeLeft; // How wide can the yarn carrier float if two or more rows are packed on top of each other? Take cumulated movings into account.
		public int CumulatedFloatRangeRight; // Only used for warnings not for actual preventing or modifying movings
		public bool BorderTrackingDisabled; // protectPresserFootFloating, protectPresserFootReversal: Presser foot reversals may move the yarn carrier to the previous border and back if
											// The yarn carrier position has reached its limit. This may happen if the presser foot cannot move anymore (limit reached)
											// and reversal is not avoided due to wait pos / pattern propagation. In this case, the border tracking should be disabled because
											// otherwise it pushes the whole machine outside the collection clamps in an oscillating manner.

		public bool IsWarpMovement; // Movement of a warp yarn carrier, used for safety reasons

		/// <summary>
		/// Start state before any record is imported. The presser foot arrays always get two
		/// entries so that TrackGroup 0 and 1 can be indexed straight away.
		/// </summary>
		public YarnCarrierState()
		{
			Swiveled = false;
			Raised = false;
			InClamp = false;
			WaitPos = false;
			SEN_Flag = false;
			OutsideKnitBorder = false;
			MoveFrom = -1;
			MoveTo = -1;
			YDLeftDeziNic = 0;
			YDRightDeziNic = 0;
			HL = 0;
			HR = 0;
			CorrectionValueLeftDeziNic = 0;
			CorrectionValueRightDeziNic = 0;
			WaitPosOffset = 0;
			LeftToRight = false;
			OverrunDeziNic = 0;
			MaxOverrunDeziNic = 0;
			AbsolutePosNic32 = 0;
			MaxAbsolutePosNic32 = 0;
			RowMoved = null;
			// int.MinValue is the starting value for the collision range, the raised needles and
			// the float ranges, not a real position.
			NeedleCollisionRangeBegin = int.MinValue;
			NeedleCollisionRangeEnd = int.MinValue;
			OutsideKnitBorder = false;
			// knittingSystem = IControlDataEnums.KnittingSystem.Weave; // (other version)
			IsPlatingAutarkic = false;
			IsInlayThread = false;
			IsQsInlayThread = false;
			IsWeavePresserFootActive = false;
			IsKnitInPresserFootActive = false;
			FirstRaisedNeedle = int.MinValue;
			LastRaisedNeedle = int.MinValue;
			// Two entries, one per track group. GetLeftmost/GetRightmost and ExportData index
			// these with TrackGroup, so TrackGroup must stay 0 or 1.
			WPresserFootRanges = new CombinedPresserFootRanges[] { new CombinedPresserFootRanges(), new CombinedPresserFootRanges() };
			EPresserFootRanges = new CombinedPresserFootRanges[] { new CombinedPresserFootRanges(), new CombinedPresserFootRanges() };
			AbsoluteStartPosNic32 = 0;
			BorderPosNic32 = 0;
			TrackGroup = 0;
			FabricPieceNumber = 0;
			IsOverCollectionClampBed = false;
			FirstRaisedNeedleOnFrontBed = false;
			LastRaisedNeedleOnFrontBed = false;
			CumulatedFloatRangeLeft = int.MinValue;
			CumulatedFloatRangeRight = int.MinValue;
			BorderTrackingDisabled = false;
		}


		/// <summary>
		/// Leftmost moving presser foot limit of the current track group, taken over the weave and
		/// knit-in feet that are active. An inactive foot yields int.MaxValue, so it never wins the
		/// Math.Min. If neither foot is active the result is int.MaxValue.
		/// </summary>
		public int GetLeftmostPresserFootPosNic32Moving()
		{
			// Inlay carriers are limited by the MovingInlay range, all others by Moving.
			if (IsInlayThread)
			{
				int wLeftFront = IsWeavePresserFootActive ? WPresserFootRanges[TrackGroup].MovingInlay.LeftRangeBeginNic32 : int.MaxValue;
				int eLeftFront = IsKnitInPresserFootActive ? EPresserFootRanges[TrackGroup].MovingInlay.LeftRangeBeginNic32 : int.MaxValue;
				return Math.Min(wLeftFront, eLeftFront);
			}
			else
			{
				int wLeftFront = IsWeavePresserFootActive ? WPresserFootRanges[TrackGroup].Moving.LeftRangeBeginNic32 : int.MaxValue;
				int eLeftFront = IsKnitInPresserFootActive ? EPresserFootRanges[TrackGroup].Moving.LeftRangeBeginNic32 : int.MaxValue;
				return Math.Min(wLeftFront, eLeftFront);
			}
			
		}

		/// <summary>
		/// Mirror of GetLeftmostPresserFootPosNic32Moving. An inactive foot yields int.MinValue, so
		/// it never wins the Math.Max. If neither foot is active the result is int.MinValue.
		/// </summary>
		public int GetRightmostPresserFootPosNic32Moving()
		{
			if (IsInlayThread)
			{
				int wRightFront = IsWeavePresserFootActive ? WPresserFootRanges[TrackGroup].MovingInlay.RightRangeEndNic32 : int.MinValue;
				int eRightFront = IsKnitInPresserFootActive ? EPresserFootRanges[TrackGroup].MovingInlay.RightRangeEndNic32 : int.MinValue;
				return Math.Max(wRightFront, eRightFront);
			}
			else
			{
				int wRightFront = IsWeavePresserFootActive ? WPresserFootRanges[TrackGroup].Moving.RightRangeEndNic32 : int.MinValue;
				int eRightFront = IsKnitInPresserFootActive ? EPresserFootRanges[TrackGroup].Moving.RightRangeEndNic32 : int.MinValue;
				return Math.Max(wRightFront, eRightFront);
			}
				
		}

		/// <summary>
		/// This constructor does not run the default constructor. Fields that ImportData does not
		/// set keep their CLR defaults: Raised is false, TrackGroup is 0 and DesignColor is
		/// default.
		/// </summary>
		public YarnCarrierState(MovedYcType nativeState)
		{
			// ImportData creates the presser foot arrays here because they are still null at this
			// point.
			ImportData(nativeState);
			// The native record has no float ranges, so they are set to the same start value the
			// default constructor uses.
			CumulatedFloatRangeLeft = int.MinValue;
			CumulatedFloatRangeRight = int.MinValue;
		}

		/// <summary>
		/// Overwrites only the fields that the native record carries. Raised, RowMoved,
		/// IsQsInlayThread, the colors, the start and border positions, TrackGroup, the presser
		/// foot ranges and the float range fields keep their current values. Existing presser foot
		/// arrays are left as they are.
		/// </summary>
		public void ImportData(MovedYcType nativeState)
		{
			Swiveled = nativeState.Swiveled;
			InClamp = nativeState.InClamp;
			WaitPos = nativeState.WaitPos;
			SEN_Flag = nativeState.SEN_Flag;
			MoveFrom = nativeState.MoveFrom;
			MoveTo = nativeState.MoveTo;
			YDLeftDeziNic = nativeState.YDLeftDeziNic;
			YDRightDeziNic = nativeState.YDRightDeziNic;
			HL = nativeState.HL;
			HR = nativeState.HR;
			CorrectionValueLeftDeziNic = nativeState.CorrectionValueLeftDeziNic;
			CorrectionValueRightDeziNic = nativeState.CorrectionValueRightDeziNic;
			WaitPosOffset = nativeState.WaitPosOffset;
			LeftToRight = nativeState.LeftToRight;
			OverrunDeziNic = nativeState.OverrunDeziNic;
			MaxOverrunDeziNic = nativeState.MaxOverrunDeziNic;
			AbsolutePosNic32 = nativeState.AbsolutePosNic32;
			MaxAbsolutePosNic32 = nativeState.MaxAbsolutePosNic32;
			NeedleCollisionRangeBegin = nativeState.NeedleCollisionRangeBegin;
			NeedleCollisionRangeEnd = nativeState.NeedleCollisionRangeEnd;
			OutsideKnitBorder = nativeState.OutsideKnitBorder;
			IsPlatingAutarkic = nativeState.IsPlatingAutarkic;
			EngagingWidthLeft = nativeState.EngagingWidthLeft;
			EngagingWidthRight = nativeState.EngagingWidthRight;
			IsInlayThread = nativeState.IsInlayThread;
			IsWeavePresserFootActive = nativeState.IsWeavePresserFootActive;
			IsKnitInPresserFootActive = nativeState.IsKnitInPresserFootActive;
			FirstRaisedNeedle = nativeState.FirstRaisedNeedle;
			LastRaisedNeedle = nativeState.LastRaisedNeedle;
			IsOverCollectionClampBed = nativeState.IsOverCollectionClampBed;
			FabricPieceNumber = nativeState.FabricPieceNumber;

			// Needed when called from the record constructor, where the arrays have not been
			// created yet.
			if (WPresserFootRanges == null)
				WPresserFootRanges = new CombinedPresserFootRanges[] { new CombinedPresserFootRanges(), new CombinedPresserFootRanges() };
			if (EPresserFootRanges == null)
				EPresserFootRanges = new CombinedPresserFootRanges[] { new CombinedPresserFootRanges(), new CombinedPresserFootRanges() };

			// Native system codes map to the carrier system kinds (Weave, Plating, ...) of another
			// version, which KnittingSystem here does not hold; knittingSystem keeps its value.
			switch (nativeState.System)
			{
				// case 0: knittingSystem = IControlDataEnums.KnittingSystem.Weave; break; // (other version)
				// case 1:	knittingSystem = IControlDataEnums.KnittingSystem.KnitContinuous; break; // (other version)
				// case 2: knittingSystem = IControlDataEnums.KnittingSystem.Plating; break; // (other version)
				// case 3: knittingSystem = IControlDataEnums.KnittingSystem.TubularBand; break; // (other version)
				// case 4: knittingSystem = IControlDataEnums.KnittingSystem.SKE; break; // (other version)
				// case 5: knittingSystem = IControlDataEnums.KnittingSystem.LETINA; break; // (other version)
				// case 6: knittingSystem = IControlDataEnums.KnittingSystem.Planplat; break; // (other version)
				// case -1: knittingSystem = IControlDataEnums.KnittingSystem.OUT; break; // (other version)
				// case -2: knittingSystem = IControlDataEnums.KnittingSystem.IN; break; // (other version)
				// default: knittingSystem = IControlDataEnums.KnittingSystem.Weave; break; // (other version)
			}
		}

		/// <summary>
		/// Fills every field of the native record from this state. Only the current TrackGroup
		/// entry of the presser foot arrays is exported.
		/// </summary>
		public void ExportData(out MovedYcType nativeState)
		{
			nativeState.Swiveled = Swiveled;
			nativeState.InClamp = InClamp;
			nativeState.WaitPos = WaitPos;
			nativeState.SEN_Flag = SEN_Flag;
			nativeState.MoveFrom = MoveFrom;
			nativeState.MoveTo = MoveTo;
			nativeState.YDLeftDeziNic = YDLeftDeziNic;
			nativeState.YDRightDeziNic = YDRightDeziNic;
			nativeState.HL = HL;
			nativeState.HR = HR;
			nativeState.CorrectionValueLeftDeziNic = CorrectionValueLeftDeziNic;
			nativeState.CorrectionValueRightDeziNic = CorrectionValueRightDeziNic;
			nativeState.WaitPosOffset = WaitPosOffset;
			nativeState.LeftToRight = LeftToRight;
			nativeState.OverrunDeziNic = OverrunDeziNic;
			nativeState.MaxOverrunDeziNic = MaxOverrunDeziNic;
			nativeState.AbsolutePosNic32 = AbsolutePosNic32;
			nativeState.MaxAbsolutePosNic32 = MaxAbsolutePosNic32;		
			nativeState.NeedleCollisionRangeBegin = NeedleCollisionRangeBegin;
			nativeState.NeedleCollisionRangeEnd = NeedleCollisionRangeEnd;
			nativeState.OutsideKnitBorder = OutsideKnitBorder;
			nativeState.IsPlatingAutarkic = IsPlatingAutarkic;
			nativeState.EngagingWidthLeft = EngagingWidthLeft;
			nativeState.EngagingWidthRight = EngagingWidthRight;
			nativeState.IsInlayThread = IsInlayThread;
			nativeState.IsWeavePresserFootActive = IsWeavePresserFootActive;
			nativeState.IsKnitInPresserFootActive = IsKnitInPresserFootActive;
			nativeState.FirstRaisedNeedle = FirstRaisedNeedle;
			nativeState.LastRaisedNeedle = LastRaisedNeedle;
			nativeState.IsOverCollectionClampBed = IsOverCollectionClampBed;
			nativeState.FabricPieceNumber = FabricPieceNumber;

			// The reference positions and validity flags come from the weave ranges only. The
			// knit-in ranges do not contribute here.
			nativeState.LeftPresserFootRefPosNic32 = WPresserFootRanges[TrackGroup].LeftPresserFootRefPosNic32;
			nativeState.RightPresserFootRefPosNic32 = WPresserFootRanges[TrackGroup].RightPresserFootRefPosNic32;
			nativeState.LeftPresserFootRangeValid = WPresserFootRanges[TrackGroup].LeftPresserFootRangeValid;
			nativeState.RightPresserFootRangeValid = WPresserFootRanges[TrackGroup].RightPresserFootRangeValid;	

			// The exported foot positions combine both active feet. When neither foot is active,
			// the int.MaxValue and int.MinValue markers go to the machine as they are.
			nativeState.LeftPresserFootPosNic32 = GetLeftmostPresserFootPosNic32Moving();
			nativeState.RightPresserFootPosNic32 = GetRightmostPresserFootPosNic32Moving();

			// The carrier system kinds of another version are not held here, so every value
			// exports as 0.
			switch (knittingSystem)
			{
				// case IControlDataEnums.KnittingSystem.Weave: nativeState.System = 0; break; // (other version)
				// case IControlDataEnums.KnittingSystem.Weave1x1: nativeState.System = 0; break;														    // (other version)
				// case IControlDataEnums.KnittingSystem.KnitContinuous: nativeState.System = 1; break; // (other version)
				// case IControlDataEnums.KnittingSystem.Plating: nativeState.System = 2; break; // (other version)
				// case IControlDataEnums.KnittingSystem.TubularBand: nativeState.System = 3; break; // (other version)
				// case IControlDataEnums.KnittingSystem.SKE: nativeState.System = 4; break; // (other version)
				// case IControlDataEnums.KnittingSystem.LETINA: nativeState.System = 5; break; // (other version)
				// case IControlDataEnums.KnittingSystem.Planplat: nativeState.System = 6; break; // (other version)
				// case IControlDataEnums.KnittingSystem.OUT: nativeState.System = -1; break; // (other version)
				// case IControlDataEnums.KnittingSystem.IN: nativeState.System = -2; break; // (other version)
				default: nativeState.System = 0; break;
			}
		}

		/// <summary>
		/// Copies every field into an existing instance. RowMoved is copied as a reference, so both
		/// states share the same row object.
		/// </summary>
		public void CopyTo(YarnCarrierState dst)
		{
			dst.Swiveled = Swiveled;
			dst.Raised = Raised;
			dst.InClamp = InClamp;
			dst.WaitPos = WaitPos;
			dst.SEN_Flag = SEN_Flag;
			dst.MoveFrom = MoveFrom;
			dst.MoveTo = MoveTo;
			dst.YDLeftDeziNic = YDLeftDeziNic;
			dst.YDRightDeziNic = YDRightDeziNic;
			dst.HL = HL;
			dst.HR = HR;
			dst.CorrectionValueLeftDeziNic = CorrectionValueLeftDeziNic;
			dst.CorrectionValueRightDeziNic = CorrectionValueRightDeziNic;
			dst.WaitPosOffset = WaitPosOffset;
			dst.LeftToRight = LeftToRight;
			dst.OverrunDeziNic = OverrunDeziNic;
			dst.MaxOverrunDeziNic = MaxOverrunDeziNic;
			dst.AbsolutePosNic32 = AbsolutePosNic32;
			dst.MaxAbsolutePosNic32 = MaxAbsolutePosNic32;
			dst.RowMoved = RowMoved;
			dst.NeedleCollisionRangeBegin = NeedleCollisionRangeBegin;
			dst.NeedleCollisionRangeEnd = NeedleCollisionRangeEnd;
			dst.OutsideKnitBorder = OutsideKnitBorder;
			dst.knittingSystem = knittingSystem;
			dst.IsPlatingAutarkic = IsPlatingAutarkic;
			dst.EngagingWidthLeft = EngagingWidthLeft;
			dst.EngagingWidthRight = EngagingWidthRight;
			dst.IsInlayThread = IsInlayThread;
			dst.IsQsInlayThread = IsQsInlayThread;
			dst.IsWeavePresserFootActive = IsWeavePresserFootActive;
			dst.IsKnitInPresserFootActive = IsKnitInPresserFootActive;
			dst.FirstRaisedNeedle = FirstRaisedNeedle;
			dst.LastRaisedNeedle = LastRaisedNeedle;
			dst.DesignColor = DesignColor;
			dst.YcPlatingColor = YcPlatingColor;
			dst.YcDefinitionColor = YcDefinitionColor;
			dst.AbsoluteStartPosNic32 = AbsoluteStartPosNic32;
			dst.BorderPosNic32 = BorderPosNic32;
			dst.TrackGroup = TrackGroup;
			dst.FabricPieceNumber = FabricPieceNumber;
			dst.IsOverCollectionClampBed = IsOverCollectionClampBed;
			dst.FirstRaisedNeedleOnFrontBed = FirstRaisedNeedleOnFrontBed;
			dst.LastRaisedNeedleOnFrontBed = LastRaisedNeedleOnFrontBed;

			// Copies into the arrays that dst already holds, so dst must have two entries in both
			// arrays. An instance from the default constructor has them.
			WPresserFootRanges[0].CopyTo(dst.WPresserFootRanges[0]);
			WPresserFootRanges[1].CopyTo(dst.WPresserFootRanges[1]);

			EPresserFootRanges[0].CopyTo(dst.EPresserFootRanges[0]);
			EPresserFootRanges[1].CopyTo(dst.EPresserFootRanges[1]);

			dst.CumulatedFloatRangeLeft = CumulatedFloatRangeLeft;
			dst.CumulatedFloatRangeRight = CumulatedFloatRangeRight;
			dst.BorderTrackingDisabled = BorderTrackingDisabled;
			dst.IsWarpMovement = IsWarpMovement;
		}

	}

	/// <summary>
	/// Binding position of a carrier at a needle, with bed and transfer flags. CopyTo copies all of
	/// its fields.
	/// </summary>
	public class YcBindingMetaData
	{
		public int needlePos;
		public bool onRearBed;
		public bool rightOfNeedle;
		public bool onAuxFrontBed;
		public bool onAuxRearBed;
		public bool capturedByTransfer;
		public bool bindingPosMovedByTransfer;

		public void CopyTo(YcBindingMetaData dst)
		{
			dst.needlePos = needlePos;
			dst.onRearBed = onRearBed;
			dst.rightOfNeedle = rightOfNeedle;
			dst.onAuxFrontBed = onAuxFrontBed;
			dst.onAuxRearBed = onAuxRearBed;
			dst.capturedByTransfer = capturedByTransfer;
			dst.bindingPosMovedByTransfer = bindingPosMovedByTransfer;
		}
	}

	/// <summary>
	/// Some values needed to restore a kicked yc when it passed the row that kicked it. This class is used by YcRangeCalculations.
	/// </summary>
	public class YcKickData
	{
		// int ranges passed to the machines and FlagDKxL fields.
		public int floatFrom;  
		/// <summary>
		/// floatFrom and floatTo start at -1 until a kick sets them.
		/// </summary>
		public int floatTo;
		public bool leftToRight;
		public bool originalLeftToRight;  // The kick may have forced the direction to change, but some DK-bits contain the non kicked direction.
		public bool wasSwiveled;  // If the carrier was kicked while being swiveled ( EarlySlideOut setup ) then we need to set the swivel immediately to avoid collision. 
		public bool kickedByPresserFoot;
		public bool kickedByCollision;
		/// <summary>
		/// 0 is the start value before a kick has been recorded.
		/// </summary>
		public uint rowUidKicked; // To be used with YarnData.InOrder.Rows
		/// <summary>
		/// Copied as a reference by CopyTo, so a copy shares the same cycles object.
		/// </summary>
		public IControlDataCycles currentCycles;	// Save DK2/DK3 combination for later use
		public int originalPosition;

		public YcKickData()
		{
			floatFrom = -1;
			floatTo = -1;
			leftToRight = false;
			originalLeftToRight = false;
			wasSwiveled = false;
			kickedByPresserFoot = false;
			kickedByCollision = false;
			rowUidKicked = 0;
			originalPosition = -1;
		}
		/// <summary>
		/// Copy constructor. It relies on CopyTo assigning every field, since no field initializers
		/// run first.
		/// </summary>
		public YcKickData(YcKickData other)
		{
			other.CopyTo(this);
		}

		public void CopyTo(YcKickData dst)
		{
			dst.floatFrom = floatFrom;
			dst.floatTo = floatTo;
			dst.leftToRight = leftToRight;
			dst.originalLeftToRight = originalLeftToRight;
			dst.wasSwiveled = wasSwiveled;
			dst.kickedByPresserFoot = kickedByPresserFoot;
			dst.kickedByCollision= kickedByCollision;
			dst.rowUidKicked = rowUidKicked;
			dst.currentCycles = currentCycles;
			dst.originalPosition = originalPosition;
		}
	}

	/// <summary>
	/// Holds the state before the current move and the state after it, so that range calculations
	/// can compare them.
	/// </summary>
	public class YcStateContainer
	{
		public YarnCarrierState current;	// Always reflects the current state  used by YcRanges and YcPacking
		public YarnCarrierState prev;		// state of the yarn carrier right before the current move - used by YcRangeCalculations
	}
}
