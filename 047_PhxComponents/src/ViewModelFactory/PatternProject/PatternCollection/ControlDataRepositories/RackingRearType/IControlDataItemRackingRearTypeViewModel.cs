using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using IControlDataRackingRearTypeRw = Phx.Components.Data.PatternData.State.IControlDataRackingRearTypeRw;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearType
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemRackingRearTypeViewModel"/>.
    /// </summary>
    public interface IControlDataItemRackingRearTypeViewModel : IControlDataRepositoryItem<IControlDataRackingRearTypeRw>
    {
        /// <summary>
        /// Gets or sets the type of the racking.
        /// </summary>
        /// <value>
        /// The type of the racking.
        /// </value>
        RackingTypeKind? RackingType { get; set; }
    }
}
