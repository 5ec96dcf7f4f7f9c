using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownFront
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemHoldDownFrontViewModel"/>.
    /// </summary>
    public interface IControlDataItemHoldDownFrontViewModel : IControlDataRepositoryItem<IControlDataHoldDownFrontRw>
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
