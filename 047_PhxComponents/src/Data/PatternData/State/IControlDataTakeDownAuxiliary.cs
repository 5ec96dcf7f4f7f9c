/*
 * Read-only auxiliary take-down setting, given by a nullable Key16 key.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataTakeDownAuxiliary : IControlDataBase
    {
        Key16? Key { get; }

        IControlDataTakeDownAuxiliaryRw GetWriteable();
    }
}
