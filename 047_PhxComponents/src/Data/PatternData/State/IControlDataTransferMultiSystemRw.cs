/*
 * Editable multi-system transfer settings. Each getter is paired with a Set method, and every enum
 * or byte setter takes a non-null value.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("26A1B0E3-C018-4CBB-82EC-F7A640AD7B31")]
    public interface IControlDataTransferMultiSystemRw : IControlDataBaseRw
    {
        IControlDataEnums.TransferMultiSystem? TransferMultiSystemInstruction { get; }
        void SetTransferMultiSystemInstruction(IControlDataEnums.TransferMultiSystem value);

        IControlDataEnums.TransferDirectionInstruction? TransferDirectionInstruction { get; }
        void SetTransferDirectionInstruction(IControlDataEnums.TransferDirectionInstruction value);

        /// <summary>
        /// MaxDistance and DistanceFromRacking are each set from a byte, so they range from 0 to
        /// 255.
        /// </summary>
        byte? MaxDistance { get; }
        void SetMaxDistance(byte value);

        byte? DistanceFromRacking { get; }
        void SetDistanceFromRacking(byte value);

        /// <summary>
        /// The two string setters take a reference type, so unlike the other setters their
        /// parameter type allows null to be passed.
        /// </summary>
        string FreeDefinedOrderValueLeft { get; }
        void SetFreeDefinedOrderValueLeft(string value);

        string FreeDefinedOrderValueRight { get; }
        void SetFreeDefinedOrderValueRight(string value);
    }
}
