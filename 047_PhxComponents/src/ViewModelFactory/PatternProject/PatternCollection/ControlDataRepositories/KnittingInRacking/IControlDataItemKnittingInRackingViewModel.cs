using Phx.Components.ViewModelFactory.Base;
using IControlDataKnittingInRackingRw = Phx.Components.Data.PatternData.State.IControlDataKnittingInRackingRw;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingInRacking
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemKnittingInRackingViewModel"/>.
    /// </summary>
    public interface IControlDataItemKnittingInRackingViewModel : IControlDataRepositoryItem<IControlDataKnittingInRackingRw>
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is vja v.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is vja v; otherwise, <c>false</c>.
        /// </value>
        bool? IsVjaV { get; set; }
    }
}
