/*
 * Names the needle beds used for inserting: both, front only or rear only.
 */
namespace Phx.Components.Data.PatternData.State;

public enum InsertNeedleBedType
{
    FrontAndRear,
    OnlyFront,
    OnlyRear,
}
