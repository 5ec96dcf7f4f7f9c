using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using IControlDataStrokeRw = Phx.Components.Data.PatternData.State.IControlDataStrokeRw;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Stroke
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemStrokeViewModel"/>.
    /// </summary>
    public interface IControlDataItemStrokeViewModel : IControlDataRepositoryItem<IControlDataStrokeRw>
    {
        /// <summary>
        /// Gets or sets the stroke instruction.
        /// </summary>
        /// <value>
        /// The stroke instruction.
        /// </value>
        IControlDataEnums.Stroke? StrokeInstruction { get; set; }
    }
}
