using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
	/// <summary>
	/// Handles all kind of McJac specific operations
	/// </summary>
	[Guid("F5148A91-FCDF-45EF-A1EB-51AD0BF38D7B")]
	public interface IMcJacquard
	{
		/// <summary>
		/// Creates a new McJac pattern element with fill pattern
		/// </summary>
		/// <param name="name"></param>
		/// <param name="jacWidth"></param>
		/// <param name="jacHeight"></param>
		/// <param name="startLine"></param>
		/// <param name="endLine"></param>
		/// <param name="stepSize"></param>
		/// <param name="useEndline"></param>
		/// <returns></returns>
		IMcJacquardPatternElementData Create(string name, int jacWidth, int jacHeight, ushort startLine, ushort endLine, ushort stepSize, bool useEndline);

		/// <summary>
		/// Create a new McJac pattern element from the current selection
		/// </summary>
		/// <param name="patternElementData"></param>
		/// <param name="name"></param>
		/// <param name="startLine"></param>
		/// <param name="endLine"></param>
		/// <param name="stepSize"></param>
		/// <param name="useEndline"></param>
		/// <returns></returns>
		IMcJacquardPatternElementData CreateFromSelection(IPatternElementData patternElementData, string name,
			ushort startLine, ushort endLine, ushort stepSize, bool useEndline);

		/// <summary>
		/// Performs renumbering on a prepared state
		/// </summary>
		/// <param name="state"></param>
		/// <param name="startLine"></param>
		/// <param name="endLine"></param>
		/// <param name="stepSize"></param>
		/// <param name="useEndline"></param>
		/// <returns></returns>
		bool Renumber(IPatternElementStateData state, ushort startLine, ushort endLine, ushort stepSize, bool useEndline);
	}
}
