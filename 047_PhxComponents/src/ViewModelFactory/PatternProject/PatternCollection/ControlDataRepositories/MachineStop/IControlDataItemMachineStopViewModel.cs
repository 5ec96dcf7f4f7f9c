using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using IControlDataMachineStopRw = Phx.Components.Data.PatternData.State.IControlDataMachineStopRw;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineStop
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemMachineStopViewModel"/>.
    /// </summary>
    public partial interface IControlDataItemMachineStopViewModel : IControlDataRepositoryItem<IControlDataMachineStopRw>
    {
        /// <summary>
        /// Gets or sets the machine stop value in deci seconds.
        /// </summary>
        /// <value>
        /// The machine stop value in deci seconds.
        /// </value>
        double? McStopDeziSec { get; set; }

        /// <summary>
        /// Gets the possible values.
        /// </summary>
        /// <value>
        /// The possible values.
        /// </value>
        IEnumerable<double> PossibleValues { get; }

        /// <summary>
        /// Gets the value range minimum.
        /// </summary>
        /// <value>
        /// The value range minimum.
        /// </value>
        double ValueRangeMinimum { get; }

        /// <summary>
        /// Gets the value range maximum.
        /// </summary>
        /// <value>
        /// The value range maximum.
        /// </value>
        double ValueRangeMaximum { get; }
    }
}
