using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using IControlDataRackingRearValueRw = Phx.Components.Data.PatternData.State.IControlDataRackingRearValueRw;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearValue
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemRackingRearValueViewModel"/>.
    /// </summary>
    public interface IControlDataItemRackingRearValueViewModel : IControlDataRepositoryItem<IControlDataRackingRearValueRw>
    {
        /// <summary>
        /// Gets or sets whether the rear racking value is unknown. Unlike the other members of this
        /// interface it is not nullable, so it always holds true or false, while the instructions
        /// and the value beside it may each be null. Any range check on the value uses
        /// ValueRangeMinimum and ValueRangeMaximum.
        /// </summary>
        bool IsUnknown { get; set; }

        /// <summary>
        /// Gets or sets the instruction.
        /// </summary>
        /// <value>
        /// The instruction.
        /// </value>
        RackingMax? RackingMaxInstruction { get; set; }

        /// <summary>
        /// Gets or sets the instruction.
        /// </summary>
        /// <value>
        /// The instruction.
        /// </value>
        RackingRelation? RackingRelationInstruction { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        sbyte? Value { get; set; }

        /// <summary>
        /// Gets the value range maximum.
        /// </summary>
        /// <value>
        /// The value range maximum.
        /// </value>
        sbyte ValueRangeMaximum { get; }

        /// <summary>
        /// Gets the value range minimum.
        /// </summary>
        /// <value>
        /// The value range minimum.
        /// </value>
        sbyte ValueRangeMinimum { get; }
    }
}
