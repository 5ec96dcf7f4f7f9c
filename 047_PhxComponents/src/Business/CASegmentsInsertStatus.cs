/*
 * Outcome of InsertEmptySegmentAtNeedlePosition; unlike the other segment statuses, it has no
 * InvalidIndex.
 */
namespace Phx.Components.Business
{
    public enum CASegmentsInsertStatus
    {
        Success,
        InvalidTargetPosition,
        Failed
    }
}
