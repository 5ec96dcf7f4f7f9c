/*
 * Read-only separate transfer instruction, held as a nullable IControlDataEnums.TransferSeparateKw
 * value.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataTransferSeparateKw : IControlDataBase
    {
        IControlDataEnums.TransferSeparateKw? TransferSeparateKwInstruction { get; }

        IControlDataTransferSeparateKwRw GetWriteable();

    }
}
