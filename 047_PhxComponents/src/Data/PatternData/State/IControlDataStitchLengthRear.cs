/*
 * Read-only rear stitch length, given by a nullable Key16 key.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataStitchLengthRear : IControlDataBase
    {
        Key16? Key { get; }

        IControlDataStitchLengthRearRw GetWriteable();
    }
}
