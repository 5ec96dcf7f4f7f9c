using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using IControlDataKnittingSystemRw = Phx.Components.Data.PatternData.State.IControlDataKnittingSystemRw;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingSystem
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemKnittingSystemViewModel"/>.
    /// </summary>
    public interface IControlDataItemKnittingSystemViewModel : IControlDataRepositoryItem<IControlDataKnittingSystemRw>
    {
        /// <summary>
        /// Gets or sets the knitting system instruction.
        /// </summary>
        /// <value>
        /// The knitting system instruction.
        /// </value>
        IControlDataEnums.KnittingSystem? KnittingSystemInstruction { get; set; }
    }
}
