/*
 * Tells whether a yarn area was added to a collection or removed from it.
 */
namespace Phx.Components.Data.PatternData.State;

public enum YarnAreasDataCollectionChangeType
{
    Added,
    Removed,
}
