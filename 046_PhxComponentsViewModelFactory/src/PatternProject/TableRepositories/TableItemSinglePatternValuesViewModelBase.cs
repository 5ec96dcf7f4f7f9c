/*
 * Binds a view model to one single pattern inside a table item parameter, tracking the parameter's
 * main node and the node of that pattern, the sub node, which may be absent. The constructor looks
 * up the sub node and attaches the derived class's change handlers. Each change to the parent's
 * node list repeats the lookup and moves the handlers to the new sub node. Cleanup must be called
 * to detach from the parent's collection and both nodes, or the parent keeps this instance
 * referenced.
 */
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories;

public abstract partial class
    TableItemSinglePatternValuesViewModelBase<TViewModel2, TViewModel, TDataTableItem, TNodeViewModel, TDataNode> :
        BindingBase, ICleanup
    where TViewModel2 : TableItemRefParameterBaseViewModel<TViewModel, TDataTableItem, TNodeViewModel, TDataNode>
    where TViewModel : TableRefBaseViewModel
    where TDataTableItem : ITableItemRefParameterBase<TDataNode>
    where TNodeViewModel : ITableItemNodeBaseViewModel<TDataNode>
    where TDataNode : ITableItemRefNodeBase
{
    /// <summary>
    /// The derived AddChangeHandler override is called from here, so it runs before the derived
    /// constructor body and cannot rely on state that body sets up.
    /// </summary>
    protected TableItemSinglePatternValuesViewModelBase(
        TViewModel2 parameterBaseViewModel,
        ISinglePatternDataViewModel singlePatternDataViewModel)
    {
        this.ParentViewModel = parameterBaseViewModel;

        this.SinglePatternDataViewModel = singlePatternDataViewModel;

        this.MainNode = this.ParentViewModel.MainNodeViewModel;
        // A node matches when its single pattern is the same reference as the given one; a node
        // with no single pattern view model never matches, and with no match SubNode stays null.
        this.SubNode =
            this.ParentViewModel.NodeViewModels.FirstOrDefault(n =>
                n.SinglePatternDataViewModel is
                { SinglePattern: ISinglePatternData singlePatternData } &&
                singlePatternData == singlePatternDataViewModel.SinglePattern);
        // The main node always gets a handler, so Cleanup removes it unconditionally.
        this.AddChangeHandler(this.MainNode);
        if (this.SubNode is not null)
        {
            this.AddChangeHandler(this.SubNode);
        }

        // Any add, remove or reset in the parent's node list re-runs the sub node lookup.
        this.ParentViewModel.NodeViewModels.CollectionChanged += this.NodeViewModelsOnCollectionChanged;
    }

    /// <summary>
    /// Called after every change to the node list, even when the sub node is unchanged.
    /// </summary>
    protected abstract void UpdateAfterNodeAddOrRemove();

    /// <summary>
    /// Each node that gets a handler from AddChangeHandler later gets RemoveChangeHandler exactly
    /// once, on replacement or in Cleanup.
    /// </summary>
    protected abstract void AddChangeHandler(TNodeViewModel item);
    protected abstract void RemoveChangeHandler(TNodeViewModel item);

    public TNodeViewModel? SubNode { get; set; }
    public TNodeViewModel MainNode { get; }

    public TViewModel2 ParentViewModel { get; }
    public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

    /// <summary>
    /// A node of this view model's single pattern added to or removed from the parameter picks up
    /// (or drops) the sub node with its change handler; the values are announced again.
    /// </summary>
    private void NodeViewModelsOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Same match rule as the constructor; the result is null when the pattern's node was
        // removed.
        TNodeViewModel subNode = this.ParentViewModel.NodeViewModels.FirstOrDefault(n =>
            n.SinglePatternDataViewModel is { SinglePattern: ISinglePatternData singlePatternData } &&
            singlePatternData == this.SinglePatternDataViewModel.SinglePattern);
        // The old handler comes off before SubNode is replaced, so a node is never left with a
        // handler after it stops being the sub node.
        if (!Equals(subNode, this.SubNode))
        {
            if (this.SubNode is not null)
            {
                this.RemoveChangeHandler(this.SubNode);
            }

            this.SubNode = subNode;
            if (this.SubNode is not null)
            {
                this.AddChangeHandler(this.SubNode);
            }
        }

        // Runs whether or not the sub node changed.
        this.UpdateAfterNodeAddOrRemove();
    }

    /// <summary>
    /// Detaches in the reverse of the constructor's order; after this the instance no longer
    /// follows the parent.
    /// </summary>
    public virtual void Cleanup()
    {
        this.ParentViewModel.NodeViewModels.CollectionChanged -= this.NodeViewModelsOnCollectionChanged;
        this.RemoveChangeHandler(this.MainNode);
        if (this.SubNode != null)
        {
            this.RemoveChangeHandler(this.SubNode);
        }
    }
}
