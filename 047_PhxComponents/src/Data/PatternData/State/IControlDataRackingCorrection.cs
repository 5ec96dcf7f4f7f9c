/*
 * Read-only racking correction, identified by a nullable Key16 key.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataRackingCorrection : IControlDataBase
    {
        Key16? Key { get; }

        IControlDataRackingCorrectionRw GetWriteable();
    }
}
