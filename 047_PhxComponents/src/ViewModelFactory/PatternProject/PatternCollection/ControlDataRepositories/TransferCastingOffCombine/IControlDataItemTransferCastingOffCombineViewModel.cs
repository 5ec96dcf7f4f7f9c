namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferCastingOffCombine
{
    using Data.PatternData.State;

    using Base;

    /// <inheritdoc cref="IControlDataItemTransferCastingOffCombineViewModel" />
    /// <remarks>
    /// Transfer Casting Off Combine control data properties are defined by an instruction
    /// for the transfer colour of a casting off combine.
    /// </remarks>
    public interface IControlDataItemTransferCastingOffCombineViewModel : IControlDataRepositoryItem<IControlDataTransferCastingOffCombineRw>, IIndicatorWithIconResourceAndValueAndDisplayTextViewModel
    {
        /// <see cref="ControlDataTransferCastingOffCombineArgs.TransferCastingOffCombine" />
        IControlDataEnums.TransferCastingOffCombine? TransferCastingOffCombineInstruction { get; set; }
    }
}
