using System.Runtime.InteropServices;

namespace Phx.Components.Business
{
	/// <summary>
	/// Created for interface functionality for Value Sharing
	/// </summary>
	[Guid("CC0589E3-0118-46F0-A12B-A42C51149351")]
	public interface INewsFeed 
	{
		/// <summary>
		/// Load Feed
		/// </summary>
		///<returns></returns>
		string LoadFeed();
	}
}
