/*
 * Tells whether concrete dimensioning data was added or removed.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum ConcreteDimensioningDataChangeType
{
    Added,
    Removed,
}
