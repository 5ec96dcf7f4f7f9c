using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Message data for creating a CA from Pattern selection
    /// </summary>
    public sealed class CreateCAFromSelectionMessage : IEventAggregatorMessage
    {
        /// <summary>
        /// Gets or sets the created CA, or duplicated if only one CA exists in selection
        /// </summary>
        public IColorArrangementData CA { get; set; }

        /// <summary>
        /// Gets or sets result info
        /// </summary>
        public CreateCAFromSelectionResult Result { get; set; }
    }
}
