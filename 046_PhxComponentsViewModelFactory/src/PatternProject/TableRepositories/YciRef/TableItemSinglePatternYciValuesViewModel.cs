using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Extensions;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;

/// <summary>
/// Provides a view model for Yci single pattern values, including description and yarn carrier items.
/// </summary>
public class TableItemSinglePatternYciValuesViewModel : TableItemSinglePatternValuesViewModelBase<TableItemYciViewModel, TableYciViewModel, ITableItemRefYci, ITableItemNodeYciViewModel, ITableItemRefNodeYci>, ITableItemSinglePatternValueYciViewModel
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TableItemSinglePatternYciValuesViewModel"/> class.
    /// </summary>
    /// <param name="parentViewModel">The parent view model.</param>
    /// <param name="singlePatternDataViewModel">The single pattern data view model.</param>
    public TableItemSinglePatternYciValuesViewModel(TableItemYciViewModel parentViewModel, ISinglePatternDataViewModel singlePatternDataViewModel) : base(parentViewModel, singlePatternDataViewModel)
    {
        // The list is filled before the read-only wrapper is built; the wrapper reflects later
        // adds and removes on YarnCarrierItems, so bindings see carriers that arrive or leave
        // afterwards.
        this.YarnCarrierItems = [];
        // One item per distinct carrier number across main and sub node; a carrier present in both
        // yields a single item, with both nodes as its sources.
        foreach (byte yarnCarrier in this.GetAllYarnCarrierNumbers())
        {
            this.YarnCarrierItems.Add(new TableItemSinglePatternValueYciYarnCarrierViewModel(this, yarnCarrier));
        }

        this.YarnCarrierCollection = new ReadOnlyObservableCollection<ITableItemSinglePatternValueYciYarnCarrierViewModel>(this.YarnCarrierItems);
    }

    /// <summary>
    /// Gets the read only observable collection of yarn carrier items.
    /// </summary>
    public ReadOnlyObservableCollection<ITableItemSinglePatternValueYciYarnCarrierViewModel> YarnCarrierCollection { get; }

    /// <summary>
    /// Gets or sets the collection of yarn carrier items.
    /// </summary>
    public ObservableCollection<ITableItemSinglePatternValueYciYarnCarrierViewModel> YarnCarrierItems { get; set; }

    /// <summary>
    /// Gets the description of the yci yarn carrier.
    /// </summary>
    public string Description => TranslationManager.GetTextByGID(this.ParentViewModel.DataItem.GetDescription(this.SinglePatternDataViewModel.SinglePattern));

    /// <summary>
    /// Cleans up the resources used by the view model.
    /// </summary>
    public override void Cleanup()
    {
        // Each carrier item drops its node subscriptions before the base class releases the nodes
        // themselves.
        this.YarnCarrierItems.ForEach(itm => (itm as ICleanup)?.Cleanup());

        base.Cleanup();
    }

    /// <summary>
    /// Adds a change handler to the specified node view model item.
    /// </summary>
    /// <param name="item">The node view model item.</param>
    protected override void AddChangeHandler(ITableItemNodeYciViewModel item)
    {
        item.NodeChanged += this.NodeChanged;
        // Subscribing to the node's carrier collection keeps YarnCarrierItems in step when
        // carriers are added to or removed from a node; RemoveChangeHandler must mirror both
        // subscriptions.
        item.YarnCarrierCollection.AddCollectionChanged(this.OnYarnCarrierCollectionChanged);
    }

    /// <summary>
    /// Removes the change handler from the specified node view model item.
    /// </summary>
    /// <param name="item">The node view model item.</param>
    protected override void RemoveChangeHandler(ITableItemNodeYciViewModel item)
    {
        item.NodeChanged -= this.NodeChanged;
        item.YarnCarrierCollection.RemoveCollectionChanged(this.OnYarnCarrierCollectionChanged);
    }

    /// <summary>
    /// Updates properties after a node is added or removed.
    /// </summary>
    protected override void UpdateAfterNodeAddOrRemove()
    {
        // The sub node may have changed, so the carrier items are built again from the current
        // nodes; the old items first drop their node subscriptions.
        this.YarnCarrierItems.ForEach(itm => (itm as ICleanup)?.Cleanup());
        this.YarnCarrierItems.Clear();
        foreach (byte yarnCarrier in this.GetAllYarnCarrierNumbers())
        {
            this.YarnCarrierItems.Add(new TableItemSinglePatternValueYciYarnCarrierViewModel(this, yarnCarrier));
        }

        this.OnPropertyChanged(() => this.Description);
    }

    /// <summary>
    /// Occurs when the node has changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs{TableItemRefNodeYciProperties}"/> instance containing the event data.</param>
    private void NodeChanged(object sender, EventArgs<TableItemRefNodeYciProperties> e)
    {
        if (e.Argument == TableItemRefNodeYciProperties.Description)
        {
            this.OnPropertyChanged(() => this.Description);
        }
    }

    /// <summary>
    /// Handles changes to the yarn carrier collection.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
    private void OnYarnCarrierCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems is not null)
                {
                    foreach (var newItem in e.NewItems.OfType<ITableItemNodeYciYarnCarrierValueViewModel>())
                    {
                        // A carrier already shown from the other node is not duplicated; it only
                        // rebinds so it also picks up the newly added node entry.
                        var current = this.YarnCarrierItems.FirstOrDefault(itm => itm.YarnCarrierNumber == newItem.YarnCarrierNumber);
                        if (current is null)
                        {
                            this.YarnCarrierItems.Add(new TableItemSinglePatternValueYciYarnCarrierViewModel(this, newItem.YarnCarrierNumber));
                        }
                        else
                        {
                            (current as TableItemSinglePatternValueYciYarnCarrierViewModel)?.UpdateDataSource();
                        }
                    }
                }
                break;
            case NotifyCollectionChangedAction.Remove:
                // Computed once before the loop from the nodes' current state, which already
                // excludes the removed entries.
                var newYarnCarrierNumbers = this.GetAllYarnCarrierNumbers();
                if (e.OldItems is not null)
                {
                    foreach (var oldItem in e.OldItems.OfType<ITableItemNodeYciYarnCarrierValueViewModel>())
                    {
                        // Every item whose number is in neither node any longer is dropped, not
                        // just the one matching oldItem; with several removed entries, the first
                        // pass removes them all and later passes find nothing.
                        var itmsNoLongerExisted = this.YarnCarrierItems.Where(itm => !newYarnCarrierNumbers.Contains(itm.YarnCarrierNumber)).ToList();
                        foreach (var itmToRemove in itmsNoLongerExisted)
                        {
                            this.YarnCarrierItems.Remove(itmToRemove);
                        }

                        // When nothing was dropped, the carrier still exists in the other node, so
                        // the matching item rebinds to whichever source remains instead of being
                        // removed.
                        if (!itmsNoLongerExisted.Any())
                        {
                            (this.YarnCarrierItems.FirstOrDefault(itm => itm.YarnCarrierNumber == oldItem.YarnCarrierNumber) as TableItemSinglePatternValueYciYarnCarrierViewModel)?.UpdateDataSource();
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Gets all yarn carrier numbers from the main and sub nodes.
    /// </summary>
    /// <returns>A list of all yarn carrier numbers.</returns>
    private List<byte> GetAllYarnCarrierNumbers()
    {
        // Main node numbers come first; without a sub node the list is returned without Distinct,
        // relying on one entry per carrier in the main node.
        var mainNodeNumbers = this.MainNode.Values.Select(itm => itm.YarnCarrierNumber).ToList();

        if (this.SubNode is not null)
        {
            mainNodeNumbers.AddRange(this.SubNode.Values.Select(itm => itm.YarnCarrierNumber));
            // Distinct is needed once sub node numbers are appended, since the same carrier may
            // appear in both nodes.
            mainNodeNumbers = mainNodeNumbers.Distinct().ToList();
        }

        return mainNodeNumbers;
    }
}
