using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownRear
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemHoldDownRearViewModel"/>.
    /// </summary>
    public interface IControlDataItemHoldDownRearViewModel : IControlDataRepositoryItem<IControlDataHoldDownRearRw>
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        sbyte? Value { get; set; }
    }
}
