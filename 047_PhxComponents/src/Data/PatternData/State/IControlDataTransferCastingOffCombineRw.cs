/*
 * Writable casting-off combine transfer instruction. It reads back as nullable, while the setter
 * requires a concrete IControlDataEnums.TransferCastingOffCombine value.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("A316AD08-D607-4D7F-85AC-81098E9EF10E")]
    public interface IControlDataTransferCastingOffCombineRw : IControlDataBaseRw
    {
        IControlDataEnums.TransferCastingOffCombine? TransferCastingOffCombineInstruction { get; }
        void SetTransferCastingOffCombineInstruction(IControlDataEnums.TransferCastingOffCombine value);
    }
}
