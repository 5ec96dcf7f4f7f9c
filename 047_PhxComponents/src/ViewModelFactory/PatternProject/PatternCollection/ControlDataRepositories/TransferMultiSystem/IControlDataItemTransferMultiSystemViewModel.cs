namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferMultiSystem
{
    using System.Collections.Generic;

    using Data.PatternData.State;

    using Phx.Components.UI.BasicControls.Validation;
    using Phx.Components.ViewModelFactory.Base;

    /// <inheritdoc cref="IControlDataItemTransferMultiSystemViewModel" />
    /// <remarks>
    /// Transfer Multi System control data properties are defined by an instruction for the transfer colour of a combine.
    /// </remarks>
    public interface IControlDataItemTransferMultiSystemViewModel : IControlDataRepositoryItem<IControlDataTransferMultiSystemRw>, IIndicatorWithIconResourceAndValueAndDisplayTextViewModel
    {
        /// <see cref="ControlDataTransferMultiSystemArgs.TransferMultiSystem" />
        IControlDataEnums.TransferMultiSystem? TransferMultiSystemInstruction { get; set; }

        /// <inheritdoc cref="TransferDirectionInstruction" />
        IEnumerable<IControlDataEnums.TransferDirectionInstruction> TransferDirectionPossibleValues { get; }

        /// <see cref="ControlDataTransferMultiSystemArgs.TransferDirectionInstruction" />
        IControlDataEnums.TransferDirectionInstruction? TransferDirectionInstruction { get; set; }

        /// <inheritdoc cref="MaxDistance" />
        IEnumerable<byte> MaxDistancePossibleValues { get; }

        /// <see cref="ControlDataTransferMultiSystemArgs.MaxDistance" />
        byte? MaxDistance { get; set; }
        
        /// <inheritdoc cref="DistanceFromRacking" />
        IEnumerable<byte> DistanceFromRackingPossibleValues { get; }

        /// <see cref="ControlDataTransferMultiSystemArgs.DistanceFromRacking" />
        byte? DistanceFromRacking { get; set; }

        /// <see cref="ControlDataTransferMultiSystemArgs.TransferMultiSystemOrder" />
        Validator TransferMultiSystemOrderValidation { get; }

        /// <see cref="ControlDataTransferMultiSystemArgs.TransferMultiSystemOrder" />
        string FreeDefinedOrderValueLeft { get; set; }

        /// <see cref="ControlDataTransferMultiSystemArgs.TransferMultiSystemOrder" />
        string FreeDefinedOrderValueRight { get; set; }
        
        /// <summary>
        /// Gets the minimum value for <see cref="MaxDistance"/>.
        /// </summary>
        byte ValueRangeMinimumMaxDistance { get; }

        /// <summary>
        /// Gets the maximum value for <see cref="MaxDistance"/>.
        /// </summary>
        byte ValueRangeMaximumMaxDistance { get; }

        /// <summary>
        /// Gets the minimum value for <see cref="DistanceFromRacking"/>.
        /// </summary>
        byte ValueRangeMinimumDistanceFromRacking { get; }

        /// <summary>
        /// Gets the maximum value for <see cref="DistanceFromRacking"/>.
        /// </summary>
        byte ValueRangeMaximumDistanceFromRacking { get; }
    }
}
