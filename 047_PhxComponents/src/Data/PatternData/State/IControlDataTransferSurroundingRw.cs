/*
 * Writable surrounding transfer setting. Instruction and value read back as nullable and are set
 * separately through setters that take concrete values; SetValue accepts 0 to 255.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("08B7E988-A6B5-4C7B-AF10-F8527CECB29D")]
    public interface IControlDataTransferSurroundingRw : IControlDataBaseRw
    {
        TransferSurrounding? TransferSurroundingInstruction { get; }
        void SetTransferSurroundingInstruction(TransferSurrounding newValue);

        byte? Value { get; }
        void SetValue(byte newValue);
    }
}
