using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using IControlDataPresserFootSRw = Phx.Components.Data.PatternData.State.IControlDataPresserFootSRw;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemPresserFootSViewModel"/>.
    /// </summary>
    public interface IControlDataItemPresserFootSViewModel : IControlDataRepositoryItem<IControlDataPresserFootSRw>
    {
        /// <summary>
        /// Gets or sets the presser foot s instruction.
        /// </summary>
        /// <value>
        /// The presser foot s instruction.
        /// </value>
        PresserFootS? PresserFootSInstruction { get; set; }
    }
}
