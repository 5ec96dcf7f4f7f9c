/*
 * Writable fabric sensor instruction. It reads back as nullable, but
 * SetTakeDownFabricSensorInstruction takes a concrete IControlDataEnums.TakeDownFabricSensor
 * value.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("A2238AC4-A5BE-418B-8638-D2BDA7E72710")]
    public interface IControlDataTakeDownFabricSensorRw : IControlDataBaseRw
    {
        IControlDataEnums.TakeDownFabricSensor? TakeDownFabricSensorInstruction { get; }
        void SetTakeDownFabricSensorInstruction(IControlDataEnums.TakeDownFabricSensor value);
    }
}
