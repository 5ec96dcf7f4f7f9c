using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using IControlDataSystemFunctionRw = Phx.Components.Data.PatternData.State.IControlDataSystemFunctionRw;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SystemFunction
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemSystemFunctionViewModel"/>.
    /// </summary>
    public interface IControlDataItemSystemFunctionViewModel : IControlDataRepositoryItem<IControlDataSystemFunctionRw>
    {
        /// <summary>
        /// Gets or sets the system function.
        /// </summary>
        /// <value>
        /// The system function.
        /// </value>
        SystemFunctionKind? SystemFunction { get; set; }
    }
}
