namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSeparateKw
{
    using Data.PatternData.State;

    using Phx.Components.ViewModelFactory.Base;

    /// <inheritdoc cref="IControlDataItemTransferSeparateKwViewModel" />
    /// <remarks>
    /// Transfer Separate ColourWay control data properties are defined by an instruction for the transfer colour of a ColourWay.
    /// </remarks>
    public interface IControlDataItemTransferSeparateKwViewModel : IControlDataRepositoryItem<IControlDataTransferSeparateKwRw>, IIndicatorWithIconResourceAndValueAndDisplayTextViewModel
    {
        /// <see cref="ControlDataTransferSeparateKwArgs.TransferSeparateKw" />
        IControlDataEnums.TransferSeparateKw? TransferSeparateKwInstruction { get; set; }
    }
}
