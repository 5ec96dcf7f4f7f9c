using Phx.Components.ViewModelFactory.Base;
using IControlDataKwLayerRw = Phx.Components.Data.PatternData.State.IControlDataKwLayerRw;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KwLayer
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemKwLayerViewModel"/>.
    /// </summary>
    public partial interface IControlDataItemKwLayerViewModel : IControlDataRepositoryItem<IControlDataKwLayerRw>
    {
        /// <summary>
        /// Gets or sets the knitting layer.
        /// </summary>
        /// <value>
        /// The knitting layer.
        /// </value>
        Data.PatternData.State.KwLayer? KnittingLayer { get; set; }
    }
}
