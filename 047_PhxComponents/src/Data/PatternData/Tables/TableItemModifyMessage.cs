using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Tells the system that there is a new table item getting edited (i.e.: displayed in <see cref="ViewModels.IDetailsViewModelBase"/> or <see cref="IItemDetailsControl"/>.
    /// <summary>
    /// <remarks>
    /// The user interface usually sends a <see cref="TableItemModifyMessage"/> if a different and all changed table item content gets active.
    /// <remarks>
    internal sealed class TableItemModifyMessage : IEventAggregatorMessage
    {
        #region constructors and destructor

        /// <summary>
        /// <inheritdoc cref="TableItemModifyMessage" path="/summary"/>
        /// </summary>
        internal TableItemModifyMessage(ITableItemRefBase tableItem)
        {
            // Each constructor sets only one of TableItem and TableItemNode. The other stays null,
            // so handlers must check both.
            TableItem = tableItem;
        }

        /// <summary>
        /// <inheritdoc cref="TableItemModifyMessage" path="/summary"/>
        /// </summary>
        internal TableItemModifyMessage(ITableItemRefNodeBase tableItemNode)
        {
            // TableItemNode has no setter and is fixed here. TableItem stays null but can still be
            // set later.
            TableItemNode = tableItemNode;
        }
        #endregion

        #region properties

        /// <summary>
        /// <inheritdoc cref="TableItemModifyMessage" path="/summary"/>
        /// </summary>
        public ITableItemRefBase TableItem { get; set; }

        /// <summary>
        /// <inheritdoc cref="TableItemModifyMessage" path="/summary"/>
        /// </summary>
        public ITableItemRefNodeBase TableItemNode { get; }

        #endregion
    }
}
