/*
 * How an item is fixed: not fixed, left, right, or by track and side.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum FixedType
{
    NotFixed,
    FixedLeft,
    FixedRight,
    FixedTrackAndSide,
}
