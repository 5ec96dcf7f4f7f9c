namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainAdditional
{
    using System.Collections.Generic;

    using Data.PatternData.State;

    using Phx.Components.ViewModelFactory.Base;

    /// <inheritdoc cref="IControlDataItemTakeDownMainAdditionalViewModel" />
    /// <remarks>
    /// Takedown Main Additional control data properties are defined by modifying the tension.
    /// For this purpose, tensioning piccolo rollers, 3, 8, and 18 are rotated via the knitting system.
    /// </remarks>
    public interface IControlDataItemTakeDownMainAdditionalViewModel : IControlDataRepositoryItem<IControlDataTakeDownMainRw>, IIndicatorWithIconResourceAndValueAndDisplayTextViewModel
    {
        /// <summary>
        /// Gets the possible values.
        /// </summary>
        /// <remarks>Depends on the machine type.</remarks>
        IEnumerable<ushort> PossibleValues { get; }

        /// <see cref="ControlDataTakeDownMainAdditionalArgs.TakeDownMain" />
        IControlDataEnums.TakeDownMain? TakeDownMainInstruction { get; set; }

        /// <see cref="ControlDataTakeDownMainAdditionalArgs.Value" />
        ushort? Value { get; set; }

        /// <see cref="ControlDataTakeDownMainAdditionalArgs.Key" />
        public Data.Key16? Key { get; set; }

        /// <summary>
        /// Gets the minimum value.
        /// </summary>
        ushort ValueRangeMinimum { get; }

        /// <summary>
        /// Gets the maximum value.
        /// </summary>
        ushort ValueRangeMaximum { get; }
    }
}
