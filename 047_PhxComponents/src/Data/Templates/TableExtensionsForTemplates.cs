/*
 * Adds an item by its Key, or copies it onto the existing item that has that Key.
 */
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.Templates;

internal static class TableExtensionsForTemplates
{
	internal static void AddOrSet(this ITableRefBase table, ITableItemRefBase item)
	{
		if (table.TryGetValue(item.Key, out var currentItem))
		{
			item.CopyTo(currentItem, false);
		}
		else
		{
			table.Add(item);
		}
	}
}
