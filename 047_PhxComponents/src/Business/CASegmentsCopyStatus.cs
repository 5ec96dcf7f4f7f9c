/*
 * Outcome of DuplicateSegmentAtNeedlePosition; Success is zero, the default value.
 */
namespace Phx.Components.Business
{
    public enum CASegmentsCopyStatus
    {
        Success,
        InvalidTargetPosition,
        InvalidIndex,
        Failed
    }
}
