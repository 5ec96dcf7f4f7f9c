namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ylc
{
    using Data.PatternData.State;

    using Base;

    /// <inheritdoc cref="IControlDataItemYlcViewModel" />
    public interface IControlDataItemYlcViewModel : IControlDataRepositoryItem<IControlDataYlcRw>, IIndicatorWithIconResourceAndValueAndDisplayTextViewModel
    {
        /// <see cref="ControlDataYlcArgs.IsOff" />
        bool? IsOff { get; set; }
    }
}
