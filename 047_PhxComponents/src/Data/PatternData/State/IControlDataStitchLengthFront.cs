/*
 * Read-only front stitch length, given by a nullable Key16 key.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataStitchLengthFront : IControlDataBase
    {
        Key16? Key { get; }

        IControlDataStitchLengthFrontRw GetWriteable();
    }
}
