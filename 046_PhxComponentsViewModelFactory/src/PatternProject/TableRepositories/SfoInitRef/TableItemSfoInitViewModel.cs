/*
 * Wraps one SFO init table item for the UI and owns its node view models. Changes reported by the
 * data item's TableItemChanged event are turned into PropertyChanged for the matching property.
 * They are then forwarded twice: to this item's own ItemChanged subscribers and to the parent
 * table through FireItemChangeEvent. Each node handed to OnNodeAdded is wrapped at most once, and
 * additions after the initial fill are passed to the factory's UI-thread sync. Cleanup detaches
 * from the data item before letting the base class clean up.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoInitRef;

[DebuggerDisplay("{DebuggerDisplay}")]
public class TableItemSfoInitViewModel : TableItemRefParameterBaseViewModel<TableSfoInitViewModel,
    ITableItemRefSfoInit, ITableItemNodeSfoInitViewModel, ITableItemRefNodeSfoInit>,
    ITableItemSfoInitViewModel
{
    /// <summary>
    /// Backing store for ItemChanged; Cleanup empties it.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

    public TableItemSfoInitViewModel(TableSfoInitViewModel parentViewModel,
        ITableItemRefSfoInit tableDataItem) : base(parentViewModel,
        tableDataItem) =>
        DataItem.TableItemChanged += OnTableItemChanged;

    /// <summary>
    /// Shared by the debugger display, IndicatorText and ToString; for key 5 it reads
    /// "TableItemSfoInitViewModel Key : 5".
    /// </summary>
    public string DebuggerDisplay => $"{nameof(TableItemSfoInitViewModel)} {nameof(Key)} : {Key.Key}";

    public override string IndicatorText => DebuggerDisplay;

    public Key16 FournisseurGroup
    {
        get => this.DataItem.FournisseurGroup;
        set
        {
            // Only the Key part is compared, so assigning a value with the same key opens no
            // transaction.
            if (this.FournisseurGroup.Key != value.Key)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ViewModelDropDownValueSelection, () => DataItem.FournisseurGroup = value);
            }
        }
    }

    public event EventHandler<EventArgs<TableItemRefSfoInitProperties>> ItemChanged
    {
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    public override void Cleanup()
    {
        this.DataItem.TableItemChanged -= OnTableItemChanged;
        this.itemChangedUiWeakEvent.Clear();
        base.Cleanup();
    }

    public override string ToString() => DebuggerDisplay;

    /// <summary>
    /// Returns null when a view model for the same node already exists, so a repeated notification
    /// adds no duplicate.
    /// </summary>
    protected override ITableItemNodeSfoInitViewModel? OnNodeAdded(ITableItemRefNodeSfoInit newItem, bool initial)
    {
        if (NodeViewModels.All(itm => itm.NodeItem != newItem))
        {
            var itemNode = new TableItemNodeSfoInitViewModel(this, newItem);
            // During the initial fill the node goes straight into NodeViewModels; later additions
            // go through Factory.AddSyncToUiThread instead.
            if (initial)
            {
                NodeViewModels.Add(itemNode);
            }
            else
            {
                Factory.AddSyncToUiThread(NodeViewModels, itemNode);
            }

            return itemNode;
        }

        return null;
    }

    private void OnTableItemChanged(object? sender, EventArgs<TableItemRefSfoInitProperties> e)
    {
        switch (e.Argument)
        {
            case TableItemRefSfoInitProperties.Key:
                OnPropertyChanged(() => Key);
                break;

            // A color change raises both ItemColor and IndicatorColor.
            case TableItemRefSfoInitProperties.ItemColor:
                OnPropertyChanged(() => ItemColor);
                OnPropertyChanged(() => IndicatorColor);
                break;

            case TableItemRefSfoInitProperties.IsFavorite:
                OnPropertyChanged(() => IsFavorite);
                break;

            case TableItemRefSfoInitProperties.IsFirmware:
                OnPropertyChanged(() => IsFirmware);
                break;

            case TableItemRefSfoInitProperties.IsOverwritable:
                OnPropertyChanged(() => IsOverwritable);
                break;

            case TableItemRefSfoInitProperties.IsInSetup:
                OnPropertyChanged(() => IsInSetup);
                break;

            case TableItemRefSfoInitProperties.IsUsedInSintralFunction:
                OnPropertyChanged(() => IsUsedInSintralFunction);
                break;

            case TableItemRefSfoInitProperties.SortIndex:
                OnPropertyChanged(() => SortIndex);
                break;

            case TableItemRefSfoInitProperties.FournisseurGroup:
                OnPropertyChanged(() => FournisseurGroup);
                break;

            case TableItemRefSfoInitProperties.IsUsed:
                OnPropertyChanged(() => IsUsed);
                break;

            case TableItemRefSfoInitProperties.IsFromTemplate:
                OnPropertyChanged(() => IsFromTemplate);
                break;

            case TableItemRefSfoInitProperties.MatchingName:
                OnPropertyChanged(() => MatchingName);
                break;
        }

        // Every change, including any without a case above, goes first to this item's subscribers
        // and then to the parent table.
        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefSfoInitProperties>(e.Argument));
        ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefSfoInitProperties>(e.Argument));
    }
}
