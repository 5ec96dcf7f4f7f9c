/*
 * Second rear stitch length. It inherits Key, and its GetWriteable hides the inherited one to
 * return the second-rear writable type.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataStitchLengthSecondRear : IControlDataStitchLengthRear
    {
        IControlDataStitchLengthSecondRearRw GetWriteable();
    }
}
