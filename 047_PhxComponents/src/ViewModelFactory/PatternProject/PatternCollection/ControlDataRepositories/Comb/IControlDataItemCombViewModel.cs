using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Comb
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemCombViewModel"/>.
    /// </summary>
    public interface IControlDataItemCombViewModel : IControlDataRepositoryItem<IControlDataCombRw>
    {
        /// <summary>
        /// Gets the possible values.
        /// </summary>
        /// <value>
        /// The possible values.
        /// </value>
        IEnumerable<sbyte> PossibleValues { get; }

        /// <summary>
        /// Gets or sets the comb instruction.
        /// </summary>
        /// <value>
        /// The comb instruction.
        /// </value>
        CombInstruction? CombInstruction { get; set; }

        /// <summary>
        /// Gets or sets the top position.
        /// </summary>
        /// <value>
        /// The top position.
        /// </value>
        sbyte? TopPosition { get; set; }

        /// <summary>
        /// Gets the value range minimum top position.
        /// </summary>
        /// <value>
        /// The value range minimum top position.
        /// </value>
        sbyte ValueRangeMinimumTopPosition { get; }

        /// <summary>
        /// Gets the value range maximum top position.
        /// </summary>
        /// <value>
        /// The value range maximum top position.
        /// </value>
        sbyte ValueRangeMaximumTopPosition { get; }
    }
}
