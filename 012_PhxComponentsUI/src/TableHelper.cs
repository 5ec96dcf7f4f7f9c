/*
 * Its one helper returns null, so callers must test for null.
 */
namespace Phx.Components.UI;

internal static class TableHelper
{
    internal static IEnumerable<object> GetUsedKnittingRangeTypeItems()
    {
        return null;
    }
}
