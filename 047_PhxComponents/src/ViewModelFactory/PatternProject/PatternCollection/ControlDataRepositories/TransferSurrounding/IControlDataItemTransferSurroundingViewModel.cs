namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSurrounding
{
    using System.Collections.Generic;

    using Data.PatternData.State;

    using Base;

    /// <inheritdoc cref="IControlDataItemTransferSurroundingViewModel" />
    /// <remarks>
    /// Transfer Surrounding control data properties are defined by an instruction for the transfer colour of a surrounding.
    /// </remarks>
    public interface IControlDataItemTransferSurroundingViewModel : IControlDataRepositoryItem<IControlDataTransferSurroundingRw>, IIndicatorWithIconResourceAndValueAndDisplayTextViewModel
    {
        /// <summary>
        /// Gets the possible values.
        /// </summary>
        IEnumerable<byte> PossibleValues { get; }

        /// <see cref="ControlDataTransferSurroundingArgs.TransferSurrounding" />
        TransferSurrounding? TransferSurroundingInstruction { get; set; }

        /// <see cref="ControlDataTransferSurroundingArgs.Value" />
        byte? Value { get; set; }

        /// <summary>
        /// Gets the minimum value.
        /// </summary>
        byte ValueRangeMinimum { get; }

        /// <summary>
        /// Gets the maximum value.
        /// </summary>
        byte ValueRangeMaximum { get; }
    }
}
