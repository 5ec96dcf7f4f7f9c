/*
 * Exposes a read-only count of entries for a page description.
 */
namespace Phx.Components.UI
{
	internal interface IPageDescription
	{
		int Entries { get; }
	}
}
