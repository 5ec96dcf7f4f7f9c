using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootSystemSideKind;
using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootTypeKind;
using IControlDataPresserFootERw = Phx.Components.Data.PatternData.State.IControlDataPresserFootERw;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemPresserFootEViewModel"/>.
    /// </summary>
    public interface IControlDataItemPresserFootEViewModel : IControlDataRepositoryItem<IControlDataPresserFootERw>
    {
        /// <summary>
        /// Gets or sets the system side of the presser foot.
        /// </summary>
        /// <value>
        /// The system side of the presser foot.
        /// </value>
        PresserFootSystemSide? PresserFootSystemSide { get; set; }

        /// <summary>
        /// Gets or sets the type of the presser foot.
        /// </summary>
        /// <value>
        /// The type of the presser foot.
        /// </value>
        PresserFootTypeKind? PresserFootTypeKind { get; set; }

        /// <summary>
        /// Gets the presser foot system side kind view model.
        /// </summary>
        /// <value>
        /// The presser foot system side kind view model.
        /// </value>
        IPresserFootSystemSideKindViewModel PresserFootSystemSideKindViewModel { get; }

        /// <summary>
        /// Gets the presser foot type kind view model.
        /// </summary>
        /// <value>
        /// The presser foot type kind view model.
        /// </value>
        IPresserFootTypeKindViewModel PresserFootTypeKindViewModel { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is system side kind visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is system side kind visible; otherwise, <c>false</c>.
        /// </value>
        bool IsSystemSideKindVisible { get; }
    }
}
