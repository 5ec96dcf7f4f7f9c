using System;
using System.Runtime.InteropServices;
using System.Windows;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
	/// <summary>
	/// Offers functionality to change the pattern element.
	/// </summary>
	[Guid("7C583267-07B8-4E28-878A-99A4092EC624")]
	public interface IPatternElementTransformation
	{
		/// <summary>
		/// Returns a new, rotated pattern element after the rotation has been applied to all ranges and range rows. 
		/// </summary>
		/// <param name="angleInDegree">Rotation angle in degree</param>
		/// <param name="srcPatternElement">The pattern element to rotate.</param>
		/// <returns></returns>
		IPatternElementData RotatePatternElement(double angleInDegree, [NotNull] IPatternElementData srcPatternElement);

		/// <summary>
		/// Returns a new, scaled  pattern element after the scaling has been applied to all ranges and range rows.
		/// </summary>
		/// <param name="scaleXY">Scale factor (0..1). "X" describes the horizontal scale factor (columns/Needles) and "Y" describes the vertical scale factor (rows/Stitches).
		///													The scale point is always the top left of the design.</param>
		/// <param name="srcPatternElement">The pattern element to scale.</param>
		/// <returns></returns>
		IPatternElementData ScalePatternElement(Point scaleXY, [NotNull] IPatternElementData srcPatternElement);

		/// <summary>
		/// toTop selects whether rows are inserted above or below the first selected row; returns a
		/// new pattern element.
		/// </summary>
		IPatternElementData SuspendRowsInsert([NotNull] IRowData firstSelectionRow, [NotNull] IPatternElementData patternElement, bool toTop, int additionalRowCount, int rowCountKnit, int rowCountSuspend);

		/// <summary>
		/// Deletes suspend rows in the state; returns false when nothing was deleted.
		/// </summary>
		bool SuspendRowsDelete(IStateDataBase state);
    }
}
