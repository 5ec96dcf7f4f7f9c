/*
 * Empties an observable collection from the last index down, raising one remove notification per
 * item instead of a single reset.
 */
namespace Phx.Components.UI.GksViews.Common.Extensions;

using System.Collections.ObjectModel;

public static class ObservableCollection
{
	public static void RemoveAllSpecific<T>(this ObservableCollection<T> sourceCollection)
	{
		for (int num = sourceCollection.Count - 1; num >= 0; num--)
		{
			sourceCollection.RemoveAt(num);
		}
	}
}
