/*
 * Derives search settings for a narrowing or widening form module from the module's key and type
 * and from values packed in form flags. GetSearchDatas writes into the object it is given, not
 * into its own properties, and returns whether it handled the module type.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Technic;

public class KASearchData :
	IKASearchData {
	public KeKey16 ModKey { get; set; }
	public int VisualRow { get; set; }
	public int LengthNarrowingWidening { get; set; }
	public bool IsBelow { get; set; }
	public bool IsBelow2 { get; set; }
	public ShapeSteppingDirection ShapeStepDirection { get; set; }
	public AttribSide Side { get; set; }
	public byte? CoverWidth { get; set; }
	public byte? CoverWidth2 { get; set; }
	public CompareAttribut? Comparison { get; set; }
	public UInt16? DistanceAttributeValue { get; set; }
	public byte? AttribNeck { get; set; }
	public KwLayer? Layer { get; set; }
	public ModuleTypes ModuleType { get; set; }

	/// <summary>
	/// The target may be this instance or another one. The first six assignments run for every
	/// module type, so even when the method returns false the key, row, length, type and second-set
	/// fields have already been overwritten.
	/// </summary>
	public bool GetSearchDatas(IRegionizedModuleData keElementData, FormFlags formFlags, IKASearchData kaSearchDataOut) {
		kaSearchDataOut.ModKey = keElementData.Key;
		kaSearchDataOut.VisualRow = 0;
		kaSearchDataOut.LengthNarrowingWidening = 0;
		kaSearchDataOut.ModuleType = keElementData.ModuleType;
		kaSearchDataOut.IsBelow2 = true;
		kaSearchDataOut.CoverWidth2 = 0;

		if (ModuleTypes.NarrowingFormModule == kaSearchDataOut.ModuleType) {

			// CoverWidth is written only when the overlap width is non-zero; a zero leaves the
			// target's earlier value, which may be null.
			if (0 != FormFlagsEncoder.GetNarrowingOverlapWidth(formFlags)) {
				kaSearchDataOut.CoverWidth = (byte)FormFlagsEncoder.GetNarrowingOverlapWidth(formFlags);
			}
			kaSearchDataOut.IsBelow = FormFlagsEncoder.GetNarrowingLook(formFlags) == ShapeNarrowingLook.Underlying;
			var stepDirection = FormFlagsEncoder.GetNarrowingSteppingDirection(formFlags);
			kaSearchDataOut.ShapeStepDirection = stepDirection;
			if (false /* ShapeSteppingDirection.BothWays == stepDirection: other version */) {
				kaSearchDataOut.Side = (AttribSide)((Int32)AttribSide.BothSides);
			} else {
				// Narrowing maps ToRight to RightSide and every other direction to LeftSide.
				kaSearchDataOut.Side = (AttribSide)(ShapeSteppingDirection.ToRight == stepDirection ? (Int32)AttribSide.RightSide : (Int32)AttribSide.LeftSide);
			}
		} else if (ModuleTypes.WideningFormModule == kaSearchDataOut.ModuleType) {

			if (0 != FormFlagsEncoder.GetWideningOverlapWidth(formFlags)) {
				kaSearchDataOut.CoverWidth = (byte)FormFlagsEncoder.GetWideningOverlapWidth(formFlags);
			}
			// Widening always counts as lying below, whatever the flags say.
			kaSearchDataOut.IsBelow = true;
			var stepDirection = FormFlagsEncoder.GetWideningSteppingDirection(formFlags);
			kaSearchDataOut.ShapeStepDirection = stepDirection;
			if (false /* ShapeSteppingDirection.BothWays == stepDirection: other version */) {
				kaSearchDataOut.Side = (AttribSide)((Int32)AttribSide.BothSides);
			} else {
				// Widening is mirrored: ToLeft gives RightSide and any other direction gives
				// LeftSide. So a widening step to the left and a narrowing step to the right both
				// yield RightSide.
				kaSearchDataOut.Side = (AttribSide)(ShapeSteppingDirection.ToLeft == stepDirection ? (Int32)AttribSide.RightSide : (Int32)AttribSide.LeftSide);
			}
		} else if (false /* ModuleTypes.CompleteSelvedge == kaSearchDataOut.ModuleType: other version */) {
			kaSearchDataOut.IsBelow = true;
			kaSearchDataOut.Side = AttribSide.Undefined;
		} else {
			return false;
		}
		return true;
	}
}
