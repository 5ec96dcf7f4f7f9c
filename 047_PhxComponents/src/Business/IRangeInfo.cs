using Phx.Components.Data;

namespace Phx.Components.Business
{
	/// <summary>
	/// Range info used to determine range of 
	/// </summary>
	public interface IRangeInfo
	{
		/// <summary>
		/// From and To bound the range; Count is stored separately from them.
		/// </summary>
		int From { get; set; }

		int To { get; set; }

		int Count { get; set; }
	}
}
