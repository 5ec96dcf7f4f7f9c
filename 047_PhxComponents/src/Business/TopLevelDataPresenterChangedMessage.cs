#region Usings

using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject;

#endregion

namespace Phx.Components.Business
{
    /// <summary>
    /// Represents a change in the top level data presenter.
    /// </summary>
    public sealed class TopLevelDataPresenterChangedMessage : IEventAggregatorMessage
    {
        /// <summary>
        /// Gets or sets the new top level data presenter.
        /// </summary>
        /// <value>
        /// The new top level data presenter.
        /// </value>
        public IPatternProjectDataViewModel NewTopLevelPresenter { get; set; }
    }
}
