/*
 * Tells whether a Yc or magazin key was added or removed.
 */
namespace Phx.Components.Data.PatternData.State;

public enum YcOrMagazinKeyCollectionChangeType
{
    Added,
    Removed,
}
