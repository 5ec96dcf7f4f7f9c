/*
 * Read-only casting-off combine transfer instruction, held as a nullable enum value.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataTransferCastingOffCombine : IControlDataBase
    {
        IControlDataEnums.TransferCastingOffCombine? TransferCastingOffCombineInstruction { get; }

        IControlDataTransferCastingOffCombineRw GetWriteable();
    }
}
