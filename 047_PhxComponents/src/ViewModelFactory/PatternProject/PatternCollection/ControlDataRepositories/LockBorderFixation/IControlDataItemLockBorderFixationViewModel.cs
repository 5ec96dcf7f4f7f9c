using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using IControlDataLockBorderFixationRw = Phx.Components.Data.PatternData.State.IControlDataLockBorderFixationRw;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockBorderFixation
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemLockBorderFixationViewModel"/>.
    /// </summary>
    public partial interface IControlDataItemLockBorderFixationViewModel : IControlDataRepositoryItem<IControlDataLockBorderFixationRw>
    {
        /// <summary>
        /// Gets or sets the lock.
        /// </summary>
        /// <value>
        /// The lock.
        /// </value>
        LockBorderFixationKind? Lock { get; set; }
    }
}
