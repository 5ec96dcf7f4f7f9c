/*
 * Identifies one property of a module region data item.
 */
namespace Phx.Components.Data.PatternData.State;

public enum ModuleRegionDataProperties
{
    Key,
    SortIndex,
    RegionKind,
    Color,
}
