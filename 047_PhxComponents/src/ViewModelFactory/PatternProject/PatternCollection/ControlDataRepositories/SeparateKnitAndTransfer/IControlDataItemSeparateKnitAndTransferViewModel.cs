using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using IControlDataSeparateKnitAndTransferRw = Phx.Components.Data.PatternData.State.IControlDataSeparateKnitAndTransferRw;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SeparateKnitAndTransfer
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemSeparateKnitAndTransferViewModel"/>.
    /// </summary>
    public interface IControlDataItemSeparateKnitAndTransferViewModel : IControlDataRepositoryItem<IControlDataSeparateKnitAndTransferRw>
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is knit and transfer separation.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is knit and transfer separation; otherwise, <c>false</c>.
        /// </value>
        bool? IsSeparation { get; set; }
    }
}
