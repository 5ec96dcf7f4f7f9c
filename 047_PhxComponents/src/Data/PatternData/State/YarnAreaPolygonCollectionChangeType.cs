/*
 * Tells whether a yarn area polygon was added or removed.
 */
namespace Phx.Components.Data.PatternData.State;

public enum YarnAreaPolygonCollectionChangeType
{
    Added,
    Removed,
}
