/*
 * Editable main take-down settings. Value and Key have no setters of their own; both are written
 * only through SetKeyOrValue, which takes a single ushort.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("D8D67AD9-7D6A-4AAD-87BB-DB4C3CD8E833")]
    public interface IControlDataTakeDownMainRw : IControlDataBaseRw
    {
        IControlDataEnums.TakeDownMain? TakeDownMainInstruction { get; }
        void SetTakeDownMainInstruction(IControlDataEnums.TakeDownMain newValue);

        ushort? Value { get; }
        void SetKeyOrValue(ushort keyOrValue);

        Key16? Key { get; }
    }
}
