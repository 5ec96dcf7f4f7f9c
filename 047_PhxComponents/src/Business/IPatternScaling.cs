using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Business
{
	/// <summary>
	/// Interface for the service that handles scaling the pattern.
	/// </summary>
	[Guid("A7DCE839-DF8A-4596-AEEF-9281F437A142")]
	public interface IPatternScaling
	{
		/// <summary>
		/// Scales the given SinglePattern singlePattern with the scaling colors to the width and height.
		/// </summary>
		/// <param name="singlePattern"></param>
		/// <param name="newWidthCm"></param>
		/// <param name="newHeightCm"></param>
		void ScaleSinglePatternWithScalingColors(ISinglePatternData singlePattern, double newWidthCm, double newHeightCm);

		/// <summary>
		/// Scales the given SinglePattern singlePattern with the scaling colors to the width and height.
		/// </summary>
		/// <param name="singlePattern"></param>
		/// <param name="newWidthNeedles"></param>
		/// <param name="newHeightStitches"></param>
		void ScaleSinglePatternWithScalingColors(ISinglePatternData singlePattern, int newWidthNeedles, int newHeightStitches);


		/// <summary>
		/// Scales the given SinglePattern singlePattern keeping the colors to the width and height.
		/// </summary>
		/// <param name="singlePattern"></param>
		/// <param name="newWidthCm"></param>
		/// <param name="newHeightCm"></param>
		void ScaleSinglePatternKeepingColors(ISinglePatternData singlePattern, double newWidthCm, double newHeightCm);

		/// <summary>
		/// Scales the given SinglePattern singlePattern keeping the colors to the width and height.
		/// </summary>
		/// <param name="singlePattern"></param>
		/// <param name="newWidthNeedles"></param>
		/// <param name="newHeightStitches"></param>
		void ScaleSinglePatternKeepingColors(ISinglePatternData singlePattern, int newWidthNeedles, int newHeightStitches);
	}
}
