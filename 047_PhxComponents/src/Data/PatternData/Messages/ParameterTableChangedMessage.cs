using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Messages
{
    /// <summary>
    /// A Message for informing about change of ParameterTable
    /// </summary>
    internal class ParameterTableChangedMessage : IEventAggregatorMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterTableChangedMessage"/> class.
        /// </summary>
        /// <param name="patternProject">The pattern project from which is the parameter table a part.</param>
        /// <param name="item">The item of a table that was change.</param>
        public ParameterTableChangedMessage(PatternProjectData patternProject, TableItemRefBase item)
        {
            PatternProject = patternProject;
            TableItem = item;
            // This constructor reports a change to the table item as a whole, with no node.
            Node = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterTableChangedMessage"/> class.
        /// </summary>
        /// <param name="patternProject">The pattern project from which is the parameter table a part.</param>
        /// <param name="item">The item of a table that was change.</param>
        /// <param name="node">A node of a table that was change.</param>
        public ParameterTableChangedMessage(PatternProjectData patternProject, TableItemRefBase item, TableItemRefNodeBase node)
        {
            PatternProject = patternProject;
            TableItem = item;
            Node = node;
        }

        /// <summary>
        /// Gets the pattern project.
        /// </summary>
        /// <value>The pattern project.</value>
        public PatternProjectData PatternProject { get; }

        /// <summary>
        /// Gets the table item.
        /// </summary>
        /// <value>The table item.</value>
        public TableItemRefBase TableItem { get; }

        /// <summary>
        /// Gets or sets the node.
        /// </summary>
        /// <value>The node.</value>
        public TableItemRefNodeBase Node { get; set; }
    }
}
