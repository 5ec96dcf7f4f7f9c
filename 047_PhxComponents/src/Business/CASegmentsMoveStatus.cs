/*
 * Outcome of MoveSegment; Success is zero, the default value.
 */
namespace Phx.Components.Business
{
    public enum CASegmentsMoveStatus
    {
        Success,
        InvalidTargetPosition,
        InvalidIndex,
        Failed
    }
}
