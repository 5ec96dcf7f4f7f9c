using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using IControlDataTakeDownFabricSensorRw = Phx.Components.Data.PatternData.State.IControlDataTakeDownFabricSensorRw;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownFabricSensor
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemTakeDownFabricSensorViewModel"/>.
    /// </summary>
    public interface IControlDataItemTakeDownFabricSensorViewModel : IControlDataRepositoryItem<IControlDataTakeDownFabricSensorRw>
    {
        /// <summary>
        /// Gets or sets the take down fabric sensor instruction.
        /// </summary>
        /// <value>
        /// The take down fabric sensor instruction.
        /// </value>
        IControlDataEnums.TakeDownFabricSensor? TakeDownFabricSensorInstruction { get; set; }
    }
}
