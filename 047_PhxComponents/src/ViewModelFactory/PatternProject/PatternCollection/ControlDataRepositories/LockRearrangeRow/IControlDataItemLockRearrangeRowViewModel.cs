/*
 * Defines the view-model contract for a repository item wrapping an
 * IControlDataLockRearrangeRowRw, exposing its lock instruction as one editable value.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using IControlDataLockRearrangeRowRw = Phx.Components.Data.PatternData.State.IControlDataLockRearrangeRowRw;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockRearrangeRow
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemLockRearrangeRowViewModel"/>.
    /// </summary>
    public partial interface IControlDataItemLockRearrangeRowViewModel : IControlDataRepositoryItem<IControlDataLockRearrangeRowRw>
    {
        /// <summary>
        /// Nullable, so the item can also report or be given no lock instruction at all.
        /// </summary>
        LockInstructionKind? LockInstruction { get; set; }
    }
}
