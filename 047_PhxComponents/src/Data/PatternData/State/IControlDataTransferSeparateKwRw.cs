/*
 * Writable separate transfer instruction. It reads back as nullable, while the setter requires a
 * concrete enum value.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("A2C2729A-4035-467D-9314-A3C9116C39AA")]
    public interface IControlDataTransferSeparateKwRw : IControlDataBaseRw
    {
        IControlDataEnums.TransferSeparateKw? TransferSeparateKwInstruction { get; }
        void SetTransferSeparateKwInstruction(IControlDataEnums.TransferSeparateKw value);

    }
}
