namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainOpen
{
    using System.Collections.Generic;

    using Data.PatternData.State;

    using Base;

    /// <inheritdoc cref="IControlDataItemTakeDownMainOpenViewModel" />
    /// <remarks>
    /// Takedown Main Open control data properties are defined by modifying the tension.
    /// For this purpose, tensioning piccolo rollers, 3, 8, and 18 are rotated via the knitting system.
    /// </remarks>
    public interface IControlDataItemTakeDownMainOpenViewModel : IControlDataRepositoryItem<IControlDataTakeDownMainOpenRw>, IIndicatorWithIconResourceAndValueAndDisplayTextViewModel
    {
        /// <summary>
        /// Gets the possible values.
        /// </summary>
        /// <remarks>Depends on the machine type.</remarks>
        IEnumerable<byte> PossibleValues { get; }

        /// <see cref="ControlDataTakeDownMainOpenArgs.TakeDownMainOpen" />
        IControlDataEnums.TakeDownMainOpen? TakeDownMainOpenInstruction { get; set; }

        /// <see cref="ControlDataTakeDownMainOpenArgs.ClosingDelayTime" />
        byte? ClosingDelayTime { get; set; }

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
