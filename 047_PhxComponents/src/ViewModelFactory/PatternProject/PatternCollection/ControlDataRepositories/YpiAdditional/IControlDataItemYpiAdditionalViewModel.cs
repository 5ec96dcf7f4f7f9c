namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional
{
    using Data.PatternData.State;

    using Base;

    /// <inheritdoc cref="IControlDataItemYpiAdditionalViewModel" />
    public interface IControlDataItemYpiAdditionalViewModel : IControlDataRepositoryItem<IControlDataYpiRw>, IIndicatorWithIconResourceAndValueAndDisplayTextViewModel
    {
        /// <see cref="Data.PatternData.State.ControlDataArgs.ControlDataYpiKwArgs.YpiInstructionKind" />
        YpiInstructionKind? YpiInstructionKind { get; set; }

        /// <see cref="Data.PatternData.State.ControlDataArgs.ControlDataYpiKwArgs.Key" />
        Data.Key16? Key { get; set; }
    }
}
