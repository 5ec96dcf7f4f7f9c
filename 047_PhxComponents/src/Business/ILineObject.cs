/*
 * Declares one shape-script line as an IShapePart that carries coordinate, step, stitch and
 * hand-knitting values. CoordinatesFromShapeLine reads coordinates from a table shape line,
 * CalculateCoordinates recomputes them against a base coordinate type and an optional previous
 * line, and CoordinatesToShapeLine writes them back. Curve, curve-proposal and hand-knitting
 * calculations yield lists of further line objects. MergeSteps and GroupSteps turn those lists
 * back into merged steps or grouped shape parts.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business
{
	/// <summary>
	/// One line of the shape script.
	/// </summary>
	[Guid("759BADD0-42D3-40DE-991C-9187CEC4D900")]
	public interface ILineObject : IShapePart
	{
		void CoordinatesFromShapeLine(ITableItemRefShapeLine shapeLine);

		void CoordinatesToShapeLine(ITableItemRefShapeLine shapeLine);
		/// <summary>
		/// This overload also takes a CoordinateType to suppress while writing.
		/// </summary>
		void CoordinatesToShapeLine(ITableItemRefShapeLine shapeLine, CoordinateType suppressedCoodinateType);

		/// <summary>
		/// Only baseCoordinates is required; the previous line, parameter object, start flag and
		/// offset all have defaults.
		/// </summary>
		bool CalculateCoordinates(CoordinateType baseCoordinates, ILineObject previousLine = null, IShapeLineParameter param = null, bool isPreviousLineStart = false, int offset = 0);

		/// <summary>
		/// The steps come back through the ref stepList, so the call can replace the caller's list
		/// reference, not just fill it.
		/// </summary>
		bool CalculateCurve(ShapeInputType currentInputType, ShapeCurveType curveType, ILineObject prevLine,
			bool handknitting, ref IList<ILineObject> stepList);

		/// <summary>
		/// Steps arrive as (X, Y, Count) tuples. The return type is nullable, so callers must
		/// handle a missing curve type.
		/// </summary>
		ShapeCurveType? GetShapeCurveType(List<(int X, int Y, int Count)> stepList, int stepWidth, int minStepHeightEnd, bool leftSide,
			SteppingHeight steppingHeight, bool isStartingOnOddNumberedLine, bool isIncreasing);


		/// <summary>
		/// Returns the absolute value of bind off or start width.
		/// </summary>
		/// <returns></returns>
		int CalculateBindOffOrStartWidthLength();

		IList<ILineObject> CalculateHandKnitting(ILineObject previousLine = null);
		/// <summary>
		/// Are signs of X different in this line comperable to some base coordinates?
		/// </summary>
		/// <param name="baseCoordinates"></param>
		/// <returns></returns>
		bool AreSignsOfXDifferent(CoordinateType baseCoordinates);

		IShapeLineParameter Parameter { get; set; }
		LineObjectCurveParameter CurveParameter { get; set; }
		/// <summary>
		/// Step, rest and stitch values are integers, while line and hand-knitting positions are
		/// doubles. The repeat counts are ushort, so they cannot be negative.
		/// </summary>
		int StepX { get; set; }
		int StepY { get; set; }
		ushort StepRepeat { get; set; }
		int StepXRest { get; set; }
		int StepYRest { get; set; }
		int StitchX { get; set; }
		int StitchY { get; set; }
		double LineX { get; set; }
		double LineY { get; set; }
		double HandKnittingX { get; set; }
		double HandKnittingY { get; set; }
		ushort HandKnittingRepeat { get; set; }
		bool IsHandKnittingSuppressFirstY { get; set; }
		bool IsHandKnittingSubstitutionRow { get; set; }
		bool IsForcedToReachTargetX { get; set; }
		bool IsForcedToReachTargetY { get; set; }
		/// <summary>
		/// Unlike the neighbouring flags, this one is get-only.
		/// </summary>
		bool IsEnabledInCurveProposalTable { get; }

		/// <summary>
		/// Merge and group each have a public and an Internal variant with identical signatures.
		/// </summary>
		IList<ILineObject> MergeSteps(IList<ILineObject> stepList);
		IList<ILineObject> MergeStepsInternal(IList<ILineObject> stepList);

		IList<IShapePart> GroupSteps(IList<ILineObject> stepList);
		IList<IShapePart> GroupStepsInternal(IList<ILineObject> stepList);

		bool IsOnLeftSide { get; set; }
		bool IsStartingOnOddNumberedLine { get; set; }
		bool IsRepeatFactorFixed { get; set; }
		bool IsInsertedByBindOff { get; set; }
		bool IsEndRowCompensationRow { get; set; }
		bool IsToRightClockWise { get; set; }
		int CurrentLineIndex { get; set; }
		int LastAbsCoordinateYStitches { get; set; }
		Key16 ShapeLineKey { get; set; }

		bool SuppressFirstY(ILineObject previousLine, bool isPreviousLineStart = false);

		/// <summary>
		/// Each proposal pairs a list of line objects with a list of integer positions; the list
		/// itself is the key, not a value.
		/// </summary>
		IList<KeyValuePair<IList<ILineObject>, IList<Position<int>>>> CalculateCurveProposals(int dX, int dY, int startWidthOrBindOff);
		LineObjectCurveParameter CurveParameterFromShapeLine(ITableItemRefShapeLine shapeLine);

	}
}
