/*
 * Read-only surrounding transfer setting, made of a nullable instruction and a nullable byte
 * value.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataTransferSurrounding : IControlDataBase
    {
        TransferSurrounding? TransferSurroundingInstruction { get; }
        byte? Value { get; }

        IControlDataTransferSurroundingRw GetWriteable();
    }
}
