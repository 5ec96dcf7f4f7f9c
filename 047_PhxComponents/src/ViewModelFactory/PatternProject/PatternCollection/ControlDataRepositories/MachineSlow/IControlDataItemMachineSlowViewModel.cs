using Phx.Components.ViewModelFactory.Base;
using IControlDataMachineSlowRw = Phx.Components.Data.PatternData.State.IControlDataMachineSlowRw;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineSlow
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemMachineSlowViewModel"/>.
    /// </summary>
    public partial interface IControlDataItemMachineSlowViewModel : IControlDataRepositoryItem<IControlDataMachineSlowRw>
    {
        /// <summary>
        /// Gets or sets whether the machine runs slow for this row. Null means no slow setting is
        /// given for the row.
        /// </summary>
        bool? IsSlow { get; set; }
    }
}
