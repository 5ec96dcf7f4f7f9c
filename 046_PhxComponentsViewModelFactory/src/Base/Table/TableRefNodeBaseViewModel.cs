/*
 * Adds to the generic table view model, for tables whose items carry nodes, only a link to the
 * owning project view model. The constructor hands the data table to the base, which starts
 * following its added and removed rows, and then stores the parent. PatternProjectDataViewModel
 * returns that parent, and the base's flag initialisation reads the status view model through it.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.ViewModelFactory.Base.Table
{
    /// <summary>
    ///     This class is the common implementation of the TableDataManager with nodeITableItemRefNodeBase.
    ///     To create your own TableNodeDataManager inherit from this class and add the extension methods.
    /// </summary>
    public abstract class TableRefNodeBaseViewModel<TDataTable, TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel>
        : TableRefBaseViewModel<TDataTable, TDataTableItem, TItemViewModel>,
            ITableRefNodeBaseViewModel<TDataTable, TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel>
        where TDataTable : ITableRefBase<TDataTableItem>
        where TDataTableItem : ITableItemRefNodesProviderBase<TDataNode>
        where TItemViewModel : ITableItemRefNodeBaseViewModel<TDataTableItem, TNodeViewModel, TDataNode>
        where TDataNode : ITableItemRefNodeBase
        where TNodeViewModel : ITableItemNodeBaseViewModel<TDataNode>
    {
        /// <summary>
        /// The base constructor runs first, so the table subscription exists before the parent is
        /// stored.
        /// </summary>
        protected TableRefNodeBaseViewModel(PatternProjectDataViewModel tablePresenterViewModel, TDataTable table) : base(
            table)
        {
            // InitUsedFlags and InitReferencedFlags reach the status view model through this
            // parent.
            ParentViewModel = tablePresenterViewModel;
        }


        /// <inheritdoc />
        public override IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel;

        /// <summary>
        /// The PatternProjectDataViewModel override reads this on each access, so a parent set
        /// through the protected setter takes effect at once.
        /// </summary>
        public PatternProjectDataViewModel ParentViewModel { get; protected set; }
    }
}
