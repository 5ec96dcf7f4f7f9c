/*
 * Read-only fabric sensor instruction for take-down, held as a nullable enum value.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataTakeDownFabricSensor : IControlDataBase
    {
        IControlDataEnums.TakeDownFabricSensor? TakeDownFabricSensorInstruction { get; }

        IControlDataTakeDownFabricSensorRw GetWriteable();
    }
}
