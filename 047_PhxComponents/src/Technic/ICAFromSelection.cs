using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System;
using System.Runtime.InteropServices;

namespace Phx.Components.Technic
{
	/// <summary>
	/// Generates a ColorArrangement using the passed run in the designinformations
	/// Currently this only works for nonKw and declared colors
	/// undeclared colors are ignored
	/// Available for VRow, SRow and ERow
	/// Works also in global mode
	/// </summary>

	[Guid("99E6119A-617A-4312-9C71-A5C78FFFFE62")]
	public interface ICAFromSelection
	{
		/// <summary>
		/// Creates a ColorArrangement from the passed design range
		/// </summary>
		/// <returns>ColorArrangement data and indizes used for find needle actions to row data</returns>
		(IColorArrangementData colorArrangement, int[] usedRowIndices)[] Create(IDesignStateData sourceState);

		/// <summary>
		/// Creates a ColorArrangement from the passed patternrange
		/// </summary>
		/// <returns>ColorArrangement data</returns>
		(IColorArrangementData colorArrangement, int[] usedRowIndices)[] Create(IPatternElementStateData sourceState);
	}
}
