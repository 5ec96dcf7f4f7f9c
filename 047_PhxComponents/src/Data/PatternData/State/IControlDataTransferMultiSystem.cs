/*
 * Read-only multi-system transfer settings: an instruction, a direction, two byte distances and
 * two free-defined order strings. The enum and byte members are nullable.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataTransferMultiSystem : IControlDataBase
    {
        IControlDataEnums.TransferMultiSystem? TransferMultiSystemInstruction { get; }

        IControlDataEnums.TransferDirectionInstruction? TransferDirectionInstruction { get; }
        byte? MaxDistance { get; }
        byte? DistanceFromRacking { get; }

        /// <summary>
        /// The two order values are strings and so are reference typed, unlike the nullable
        /// value-typed members above.
        /// </summary>
        string FreeDefinedOrderValueLeft { get; }
        string FreeDefinedOrderValueRight { get; }

        IControlDataTransferMultiSystemRw GetWriteable();
    }
}
