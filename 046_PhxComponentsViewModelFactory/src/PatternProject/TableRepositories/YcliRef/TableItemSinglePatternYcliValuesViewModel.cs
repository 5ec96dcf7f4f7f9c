/*
 * Holds the ycli values of one table item for one single pattern as a list of per-carrier row view
 * models. There is one row for each distinct yarn carrier number found in the main node and the
 * optional sub node. Rows are built in the constructor and rebuilt whenever the base class reports
 * that a node was added or removed. Description is refreshed on each rebuild and whenever a node
 * reports a description change.
 */
using System.Collections.ObjectModel;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;

/// <summary>Viw model to manage single ycli pattern values for one order and one pattern.</summary>
public class TableItemSinglePatternYcliValuesViewModel : TableItemSinglePatternValuesViewModelBase<TableItemYcliViewModel, TableYcliViewModel, ITableItemRefYcli, ITableItemNodeYcliViewModel, ITableItemRefNodeYcli>, ITableItemSinglePatternValueYcliViewModel
{
    /// <inheritdoc />
    public TableItemSinglePatternYcliValuesViewModel(TableItemYcliViewModel parentViewModel, ISinglePatternDataViewModel singlePatternDataViewModel) : base(parentViewModel, singlePatternDataViewModel)
    {
        // Create Yarn Carrier Values
        YarnCarrierItems = [];
        // Each row gets this object as its parent and looks up its own node values in MainNode and
        // SubNode, so both must be usable once the base constructor has run.
        foreach (var yarnCarrierNumber in GetAllYarnCarrierNumbers())
        {
            YarnCarrierItems.Add(new TableItemSinglePatternValueYcliYarnCarrierViewModel(this, yarnCarrierNumber));
        }
        // The read-only wrapper is built over the YarnCarrierItems instance that exists now, so
        // later updates change that collection in place with Clear and Add.
        YarnCarrierCollection = new ReadOnlyObservableCollection<ITableItemSinglePatternValueYcliYarnCarrierViewModel>(YarnCarrierItems);
    }

    /// <inheritdoc />
    public ReadOnlyObservableCollection<ITableItemSinglePatternValueYcliYarnCarrierViewModel> YarnCarrierCollection { get; }

    /// <inheritdoc />
    public ObservableCollection<ITableItemSinglePatternValueYcliYarnCarrierViewModel> YarnCarrierItems { get; set; }

    /// <inheritdoc />
    public string Description => TranslationManager.GetTextByGID(ParentViewModel.DataItem.GetDescription(SinglePatternDataViewModel.SinglePattern));

    /// <inheritdoc />
    protected override void AddChangeHandler(ITableItemNodeYcliViewModel item)
    {
        // Only description changes from a node are acted on; see NodeChanged.
        item.NodeChanged += NodeChanged;
    }

    /// <inheritdoc />
    protected override void RemoveChangeHandler(ITableItemNodeYcliViewModel item)
    {
        item.NodeChanged -= NodeChanged;
    }

    /// <inheritdoc />
    protected override void UpdateAfterNodeAddOrRemove()
    {
        // The rows are built again for the current nodes; the old rows let go of their node values
        // first, so the main node's values do not keep them alive.
        foreach (var row in YarnCarrierItems.OfType<TableItemSinglePatternValueYcliYarnCarrierViewModel>())
            row.Cleanup();
        // Clearing and refilling the same collection lets the read-only wrapper pass the changes
        // on to bound views.
        YarnCarrierItems.Clear();
        foreach (var yarnCarrierNumber in GetAllYarnCarrierNumbers())
        {
            YarnCarrierItems.Add(new TableItemSinglePatternValueYcliYarnCarrierViewModel(this, yarnCarrierNumber));
        }
        OnPropertyChanged(() => Description);
    }

    private void NodeChanged(object sender, EventArgs<TableItemRefNodeYcliProperties> e)
    {
        if (e.Argument == TableItemRefNodeYcliProperties.Description)
        {
            OnPropertyChanged(() => Description);
        }
    }

    /// <summary>
    /// Main node carriers come first, in their own order. Sub node carriers are appended, and
    /// Distinct keeps the first occurrence of each, so main {1, 2} and sub {2, 3} give [1, 2, 3].
    /// Without a sub node, the main list is returned without Distinct.
    /// </summary>
    private List<byte> GetAllYarnCarrierNumbers()
    {
        var allYarnCarriers = MainNode.Values.Select((itm) => itm.YarnCarrierNumber).ToList();
        if (SubNode != null)
        {
            allYarnCarriers.AddRange(SubNode.Values.Select((itm) => itm.YarnCarrierNumber));
            allYarnCarriers = allYarnCarriers.Distinct().ToList();
        }

        return allYarnCarriers;
    }
}
