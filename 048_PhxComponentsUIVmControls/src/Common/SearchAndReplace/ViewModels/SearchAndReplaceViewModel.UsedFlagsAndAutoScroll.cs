/*
 * Marks which search and exchange options occur in the pattern being searched, and flips
 * auto-scroll flags when entries are added to the search, result and exchange lists.
 * UpdateUsedFlags looks through the categories of SearchOptionViewModel and
 * ExchangeOptionViewModel, finds the category for a given needle or control data kind, and
 * refreshes its repository or items against SearchTargetStateData. An optional
 * StateDataChangedMessage limits the refresh to the kinds it reports as changed; without a
 * message, every refresh runs. Each collection-changed handler reacts only to Add and inverts one
 * AutoScroll property.
 */
using System.Collections.Specialized;
using System.Linq;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleAction;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleRangeMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Symbol;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels;

public partial class
    SearchAndReplaceViewModel : ViewModelBase, IHotkeyConfigurationSearchAndReplaceViewModel
{
    /// <summary>
    /// The search side and the exchange side are both refreshed from SearchTargetStateData, so an
    /// exchange option counts as used when it occurs in the searched pattern, not in the exchange
    /// data.
    /// </summary>
    private void UpdateUsedFlags(StateDataChangedMessage? message = null)
    {
        // The local functions read the enclosing message parameter through the closure instead of
        // taking their own argument.
        void UpdateSymbolUsedFlag()
        {
            // A message whose ChangedNeedleData holds only NeedleRangeMarks makes this return
            // early. A null message always goes on to refresh.
            if (message is not null && !message.ChangedNeedleData.Contains(NeedleDataKind.SymbolId))
                return;

            // Only the first category tagged SymbolId is refreshed. If its Repository is not a
            // SymbolRepositoryViewModel, it is skipped without error.
            SearchOrReplaceCategoryViewModel? searchSymbolCategory = SearchOptionViewModel.AllCategories.FirstOrDefault(itm => itm.NeedleDataKind is not null && itm.NeedleDataKind.Value == NeedleDataKind.SymbolId);
            if (searchSymbolCategory is not null)
                if (searchSymbolCategory.Repository is SymbolRepositoryViewModel searchSymbolRepository)
                    searchSymbolRepository.UpdateUsedItems( /*Source*/ SearchTargetStateData);

            // The exchange side repeats the search-side lookup, but its source is still
            // SearchTargetStateData.
            SearchOrReplaceCategoryViewModel? exchangeSymbolCategory = ExchangeOptionViewModel.AllCategories.FirstOrDefault(itm => itm.NeedleDataKind is not null && itm.NeedleDataKind.Value == NeedleDataKind.SymbolId);
            if (exchangeSymbolCategory is not null)
                if (exchangeSymbolCategory.Repository is SymbolRepositoryViewModel exchangeSymbolRepository)
                    exchangeSymbolRepository.UpdateUsedItems( /*Source*/ SearchTargetStateData);
        }

        void UpdateNeedleRangeMarkUsedFlag()
        {
            // This uses the same filter as the symbol refresh, keyed on NeedleRangeMarks.
            if (message is not null && !message.ChangedNeedleData.Contains(NeedleDataKind.NeedleRangeMarks))
                return;

            var searchNeedleRangeMarkCategory = SearchOptionViewModel.AllCategories.FirstOrDefault(itm => itm.NeedleDataKind is not null && itm.NeedleDataKind.Value == NeedleDataKind.NeedleRangeMarks);
            if (searchNeedleRangeMarkCategory is not null)
                if (searchNeedleRangeMarkCategory.Repository is NeedleRangeMarkRepositoryViewModel searchNeedleRangeMarkRepository)
                    searchNeedleRangeMarkRepository.UpdateUsedItems( /*Source*/ SearchTargetStateData);

            var exchangeNeedleRangeMarkCategory = ExchangeOptionViewModel.AllCategories.FirstOrDefault(itm => itm.NeedleDataKind is not null && itm.NeedleDataKind.Value == NeedleDataKind.NeedleRangeMarks);
            if (exchangeNeedleRangeMarkCategory is not null)
                if (exchangeNeedleRangeMarkCategory.Repository is NeedleRangeMarkRepositoryViewModel exchangeNeedleRangeMarkRepository)
                    exchangeNeedleRangeMarkRepository.UpdateUsedItems( /*Source*/ SearchTargetStateData);
        }

        void UpdateRackingRearValueUsedFlag()
        {
            // This filter reads ChangedControlData rather than ChangedNeedleData, because racking
            // rear values are kept as control data.
            if (message is not null && !message.ChangedControlData.Contains(ControlDataKind.RackingRearValue))
                return;

            {
                // Unlike symbols and range marks, this kind has no repository to delegate to, so
                // the used flags are set directly on the category's items.
                var itm = SearchOptionViewModel.AllCategories.FirstOrDefault(itm => itm.ControlDataKind is not null && itm.ControlDataKind.Value == ControlDataKind.RackingRearValue);
                if (itm is not null)
                {
                    // OfType skips any item in the category that is not a racking rear value view
                    // model, so only those items have IsUsedInPattern written.
                    var rackingRearValueItemViewModels = itm.Items.OfType<ControlDataItemRackingRearValueViewModel>();
                    // The result is built once with ToList, so the per-item Any below scans a
                    // ready list instead of calling GetOrDefault on every row again for each item.
                    var allRackingRearValues = SearchTargetStateData.Rows
                       .Select(rowData => rowData.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue)!)
                       .ToList();
                    // An item counts as used only when some row matches both Value and
                    // RackingRelationInstruction. For example, an item with value 3 stays unused
                    // if every row holding 3 has a different instruction.
                    foreach (ControlDataItemRackingRearValueViewModel rackingRearValueItemViewModel in rackingRearValueItemViewModels)
                        rackingRearValueItemViewModel.IsUsedInPattern = allRackingRearValues.Any(itm => itm.Value == rackingRearValueItemViewModel.Value && itm.RackingRelationInstruction == rackingRearValueItemViewModel.RackingRelationInstruction);
                }
            }

            {
                // The exchange category gets the same treatment, and its list is also built from
                // the SearchTargetStateData rows.
                var itm = ExchangeOptionViewModel.AllCategories.FirstOrDefault(itm => itm.ControlDataKind is not null && itm.ControlDataKind.Value == ControlDataKind.RackingRearValue);
                if (itm is not null)
                {
                    var rackingRearValueItemViewModels = itm.Items.OfType<ControlDataItemRackingRearValueViewModel>();
                    var allRackingRearValues = SearchTargetStateData.Rows
                        .Select(rowData => rowData.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue)!)
                        .ToList();
                    foreach (ControlDataItemRackingRearValueViewModel rackingRearValueItemViewModel in rackingRearValueItemViewModels)
                        rackingRearValueItemViewModel.IsUsedInPattern = allRackingRearValues.Any(itm => itm.Value == rackingRearValueItemViewModel.Value && itm.RackingRelationInstruction == rackingRearValueItemViewModel.RackingRelationInstruction);
                }
            }
        }

        void UpdateNeedleActionUsedFlag()
        {
            if (message is not null && true /* other version: !message.ChangedNeedleData.Contains(NeedleDataKind.NeedleAction) */ && true /* other version: !message.ChangedNeedleData.Contains(NeedleDataKind.MachineFeature) */)
                return;

            SearchOrReplaceCategoryViewModel? searchNeedleActionCategory = SearchOptionViewModel.AllCategories.FirstOrDefault(itm => itm.NeedleDataKind is not null && false /* other version: itm.NeedleDataKind.Value == NeedleDataKind.NeedleAction */);
            if (searchNeedleActionCategory is not null)
                if (searchNeedleActionCategory.Repository is NeedleActionRepository searchNeedleActionRepository)
                    searchNeedleActionRepository.UpdateUsedItems( /*Source*/ SearchTargetStateData);

            SearchOrReplaceCategoryViewModel? exchangeNeedleActionCategory = ExchangeOptionViewModel.AllCategories.FirstOrDefault(itm => itm.NeedleDataKind is not null && false /* other version: itm.NeedleDataKind.Value == NeedleDataKind.NeedleAction */);
            if (exchangeNeedleActionCategory is not null)
                if (exchangeNeedleActionCategory.Repository is NeedleActionRepository exchangeNeedleActionRepository)
                    exchangeNeedleActionRepository.UpdateUsedItems( /*Source*/ SearchTargetStateData);
        }

        // Colors are not filtered by the message, so hidden colors are recalculated on every call,
        // whatever has changed.
        void UpdateColorUsedFlag()
        {
            {
                ColorSelectionViewModel? colorSelectionViewModel =
                    SearchOptionViewModel.AllCategories.FirstOrDefault(itm => itm.NeedleDataKind is not null && itm.NeedleDataKind.Value == NeedleDataKind.ColorIndexFront)?.Repository as
                        ColorSelectionViewModel;
                // HiddenColors is replaced by a new list of the keys of table items whose IsUsed
                // equals false. For example, a table with three colors where only the second is
                // unused yields a one-key list holding the second key.
                if (colorSelectionViewModel is not null)
                    colorSelectionViewModel.HiddenColors = new List<Phx.Components.Data.Key16>(colorSelectionViewModel.TableColorViewModel.Items.Where(itm => itm.IsUsed == false).Select(itm => itm.Key));
            }

            {
                ColorSelectionViewModel? colorSelectionViewModel =
                    ExchangeOptionViewModel.AllCategories.FirstOrDefault(itm => itm.NeedleDataKind is not null && itm.NeedleDataKind.Value == NeedleDataKind.ColorIndexFront)?.Repository as
                        ColorSelectionViewModel;
                // The exchange color selection is computed the same way, from its own
                // TableColorViewModel.
                if (colorSelectionViewModel is not null)
                    colorSelectionViewModel.HiddenColors = new List<Phx.Components.Data.Key16>(colorSelectionViewModel.TableColorViewModel.Items.Where(itm => itm.IsUsed == false).Select(itm => itm.Key));
            }
        }

        // Each call decides for itself whether to run, apart from the color refresh, which always
        // runs.
        UpdateRackingRearValueUsedFlag();
        UpdateNeedleActionUsedFlag();
        UpdateSymbolUsedFlag();
        UpdateNeedleRangeMarkUsedFlag();
        UpdateColorUsedFlag();
    }


    /// <summary>
    /// The value is inverted instead of set to true, so it changes on every Add, even when the
    /// previous Add already left it true.
    /// </summary>
    private void OnSearchNeedleDataCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Remove, Replace, Move and Reset leave the flag as it is.
        if (e.Action == NotifyCollectionChangedAction.Add)
            AutoScrollSearchNeedleData = !AutoScrollSearchNeedleData;
    }

    /// <summary>
    /// This works like the search needle handler, for the search control data list.
    /// </summary>
    private void OnSearchControlDataCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Add)
            AutoScrollSearchControlData = !AutoScrollSearchControlData;
    }

    /// <summary>
    /// This works like the search needle handler, for the result needle data list.
    /// </summary>
    private void OnResultNeedleDataCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Add)
            AutoScrollResultNeedleData = !AutoScrollResultNeedleData;
    }

    /// <summary>
    /// This works like the search needle handler, for the exchange needle data list.
    /// </summary>
    private void OnExchangeNeedleDataCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Add)
            AutoScrollExchangeNeedleData = !AutoScrollExchangeNeedleData;
    }

    /// <summary>
    /// This works like the search needle handler, for the result control data list.
    /// </summary>
    private void OnResultControlDataCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Add)
            AutoScrollResultControlData = !AutoScrollResultControlData;
    }

    /// <summary>
    /// This works like the search needle handler, for the exchange control data list.
    /// </summary>
    private void OnExchangeControlDataCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Add)
            AutoScrollExchangeControlData = !AutoScrollExchangeControlData;
    }
}
