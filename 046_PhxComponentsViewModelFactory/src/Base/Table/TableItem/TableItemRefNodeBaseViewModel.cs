/*
 * Wraps a table item that owns nodes, and keeps one node view model per data node. The constructor
 * creates a view model for each node already present and then listens to the data item's node
 * change event, so later adds and removes follow. The subclass builds each node view model in
 * OnNodeAdded. The main node is picked once at construction. Add and remove calls go to the data
 * item, and the node list updates through the event handler.
 */
namespace Phx.Components.ViewModelFactory.Base.Table.TableItem;

using System.Collections.ObjectModel;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Extensions;

public abstract class
    TableItemRefNodeBaseViewModel<TViewModel, TDataTableItem, TNodeViewModel, TDataNode> :
    TableItemRefBaseViewModel
    <TViewModel, TDataTableItem>,
    ITableItemRefNodeBaseViewModel<TDataTableItem, TNodeViewModel, TDataNode>
    where TViewModel : TableRefBaseViewModel
    where TDataTableItem : ITableItemRefNodesProviderBase<TDataNode>
    where TNodeViewModel : ITableItemNodeBaseViewModel<TDataNode>
    where TDataNode : ITableItemRefNodeBase
{
    // -----------------------------
    protected
        TableItemRefNodeBaseViewModel(TViewModel parentViewModel, TDataTableItem tableDataItem) : base(
        parentViewModel, tableDataItem)
    {
        // The list is created before the handler is attached and before OnNodeAdded runs, because
        // both add to it.
        this.NodeViewModels = [];
        tableDataItem.NodesCollectionChanged += this.OnNodesCollectionChanged;

        foreach (TDataNode itm in this.DataItem.Nodes)
        {
            // Passing true marks nodes already present at construction apart from nodes added
            // later through the event.
            this.OnNodeAdded(itm, true);
        }

        // This is chosen only once, from the nodes present now, and stays as it is after later
        // changes. It is null or default when no node is the main node.
        this.MainNodeViewModel = this.NodeViewModels.FirstOrDefault(node => node.IsMainNode);
        this.NodeCollection = new(this.NodeViewModels);
    }

    // -----------------------------
    public abstract string IndicatorText { get; }

    /// <summary>
    /// One node alone counts as having no sub-nodes.
    /// </summary>
    public bool HasSubNodes => this.NodeCollection.Count > 1;

    public TNodeViewModel MainNodeViewModel { get; }

    // -----------------------------
    public ReadOnlyObservableCollection<TNodeViewModel> NodeCollection { get; }

    public AsyncObservableCollection<TNodeViewModel> NodeViewModels { get; }

    ITableItemNodeBaseViewModel ITableItemRefNodeBaseViewModelT.MainNodeViewModel => this.MainNodeViewModel;

    // -----------------------------
    public override void ChangeLanguage()
    {
        // -----------------------------
        this.NodeViewModels.OfType<RepositoryBindingBase>().ForEach(itm => itm.ChangeLanguage());

        // -----------------------------
        base.ChangeLanguage();
    }

    public virtual TDataNode CreateNode(Key16 designRegionKey)
    {
        TDataNode rv = this.DataItem.CreateNode(designRegionKey);

        return rv;
    }

    /// <summary>
    /// The lookup finds the new node's view model only if it is already in NodeCollection when the
    /// data item returns; otherwise it yields default.
    /// </summary>
    public TNodeViewModel AddNode(TDataNode node)
    {
        this.DataItem.AddNode(node);

        // -----------------------------
        return this.NodeCollection.FirstOrDefault(itm => itm.NodeItem.Equals(node));
    }

    public void RemoveNode(TDataNode node)
    {
        this.DataItem.RemoveNode(node);
    }

    public void RemoveNode(TNodeViewModel node)
    {
        this.DataItem.RemoveNode(node.NodeItem);
    }

    public void RemoveNode(ISinglePatternData singlePattern)
    {
        this.DataItem.RemoveNode(singlePattern);
    }

    public void RemoveNode(ISinglePatternDataViewModel singlePatternDataViewModel)
    {
        this.DataItem.RemoveNode(singlePatternDataViewModel.SinglePattern);
    }

    public void RemoveNode(Key16 designRegionKey)
    {
        this.DataItem.RemoveNode(designRegionKey);
    }

    public override void Cleanup()
    {
        // Children are cleaned up before the data event is unhooked; only children derived from
        // RepositoryBindingBase take part.
        this.NodeCollection.OfType<RepositoryBindingBase>().ForEach(itm => itm.Cleanup());

        this.DataItem.NodesCollectionChanged -= this.OnNodesCollectionChanged;
    }

    // -----------------------------
    protected abstract TNodeViewModel OnNodeAdded(TDataNode newItem, bool initial);

    protected virtual void OnNodeRemoved(TDataNode nodeToRemove)
    {
        // The match uses Equals on the node data; an unknown node is ignored.
        var nodeViewModel = this.NodeViewModels.FirstOrDefault(itm => itm.NodeItem.Equals(nodeToRemove));

        if (nodeViewModel is not null)
        {
            // The child is taken out of the list first and only then cleaned up.
            Factory.RemoveSyncToUiThread(this.NodeViewModels, nodeViewModel);
            ((ICleanup)nodeViewModel).Cleanup();
        }
    }

    private void OnNodesCollectionChanged(object? sender,
                                          EventArgs<TableItemRefNodesChangeType, TDataNode> e)
    {
        TDataNode designRegionData = e.SecondArgument;

        switch (e.FirstArgument)
        {
            case TableItemRefNodesChangeType.Added:
            {
                this.OnNodeAdded(designRegionData, false);
                break;
            }
            case TableItemRefNodesChangeType.Removed:
            {
                this.OnNodeRemoved(designRegionData);
                break;
            }
        }
    }
}
