using Phx.Components.ViewModelFactory.Base;
using IControlDataRackingAdditionalRearValueRw = Phx.Components.Data.PatternData.State.IControlDataRackingAdditionalRearValueRw;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalRearValue
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemRackingAdditionalRearValueViewModel"/>.
    /// </summary>
    public interface IControlDataItemRackingAdditionalRearValueViewModel : IControlDataRepositoryItem<IControlDataRackingAdditionalRearValueRw>
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        sbyte? Value { get; set; }

        /// <summary>
        /// Gets the value range minimum.
        /// </summary>
        /// <value>
        /// The value range minimum.
        /// </value>
        sbyte ValueRangeMinimum { get; }

        /// <summary>
        /// Gets the value range maximum.
        /// </summary>
        /// <value>
        /// The value range maximum.
        /// </value>
        sbyte ValueRangeMaximum { get; }
    }
}
