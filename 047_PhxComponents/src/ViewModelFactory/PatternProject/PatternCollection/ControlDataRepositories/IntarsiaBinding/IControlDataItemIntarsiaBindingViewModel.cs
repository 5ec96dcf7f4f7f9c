using Phx.Components.ViewModelFactory.Base;
using IControlDataIntarsiaBindingRw = Phx.Components.Data.PatternData.State.IControlDataIntarsiaBindingRw;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.IntarsiaBinding
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemIntarsiaBindingViewModel"/>.
    /// </summary>
    public interface IControlDataItemIntarsiaBindingViewModel : IControlDataRepositoryItem<IControlDataIntarsiaBindingRw>
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is intarsia binding.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is intarsia binding; otherwise, <c>false</c>.
        /// </value>
        bool? IsIntarsiaBinding { get; set; }
    }
}
