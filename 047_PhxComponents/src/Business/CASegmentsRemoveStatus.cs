/*
 * Outcome of the ICASegments removal methods; Success is the zero default.
 */
namespace Phx.Components.Business
{
    public enum CASegmentsRemoveStatus
    {
        Success,
        InvalidIndex,
        Failed,
    }
}
