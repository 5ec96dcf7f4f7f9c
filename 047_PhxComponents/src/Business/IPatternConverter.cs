using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Business
{
	/// <summary>
	/// Converts between Cad11 and SD2K Modules and Modulearrangements
	/// </summary>
	[Guid("03541E4A-5171-44FC-838A-B3D048CE2AFB")]
	public interface IPatternConverter
	{
		/// <summary>
		/// This method queries the knittingElements of the project and replaces them
		/// with newly created SD2K knittingElements wich contain the same information.
		/// </summary>
		bool ConvertToDesign([NotNull] IPatternCollection patternCollection);
	}
}
