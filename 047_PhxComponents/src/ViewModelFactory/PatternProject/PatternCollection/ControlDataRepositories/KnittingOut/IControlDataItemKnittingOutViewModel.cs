using Phx.Components.ViewModelFactory.Base;
using IControlDataKnittingOutRw = Phx.Components.Data.PatternData.State.IControlDataKnittingOutRw;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingOut
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemKnittingOutViewModel"/>.
    /// </summary>
    public interface IControlDataItemKnittingOutViewModel : IControlDataRepositoryItem<IControlDataKnittingOutRw>
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is knitting out.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is knitting out; otherwise, <c>false</c>.
        /// </value>
        bool? IsKnittingOut { get; set; }
    }
}
