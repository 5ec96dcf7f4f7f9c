/*
 * Builds and maintains the search-area list and mirrors the business layer's search, replace and
 * exchange counts into view-model properties for binding. InitSearchArea fills searchAreaItems and
 * wraps them in a sorted view. UpdateWorkingArea later changes the selected entry of that list.
 * UpdateSearchItemsChanged and UpdateExchangeResultChanged are the refresh entry points: each
 * pulls fresh counts from SearchAndReplaceBusiness and then runs its mode checks.
 * UpdateExchangeConstraint seeds exchange options from replace options, and UpdateTabSelection
 * restores saved tab and additive-search flags.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Data;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Translation;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.ActiveDocumentWindowTitleControl;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Comparer;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels
{
    public partial class SearchAndReplaceViewModel : ViewModelBase, IHotkeyConfigurationSearchAndReplaceViewModel
    {
        private void InitSearchArea()
        {
            // The view sorts searchAreaItems through WorkingAreaCustomComparer rather than through
            // SortDescriptions, so all ordering comes from that comparer.
            SearchAreaView = new ListCollectionView(searchAreaItems) {CustomSort = new WorkingAreaCustomComparer()};
            // Live sorting is only turned on when the view supports it; otherwise the list is
            // sorted but not re-sorted when items change.
            if (SearchAreaView.CanChangeLiveSorting)
            {
                // The null local is never dereferenced here; it only gives the lambda a typed
                // variable from which Property.NameOf builds the
                // SinglePatternDataViewModel.SortIndexInOrder path that triggers re-sorting.
                WorkingAreaItemViewModel dummyItem = null;
                SearchAreaView.LiveSortingProperties.Add(
                    Property.NameOf(() => dummyItem.SinglePatternDataViewModel.SortIndexInOrder));
                SearchAreaView.IsLiveSorting = true;
            }

            // Clearing first keeps a repeated call from adding a second Selection entry.
            searchAreaItems.Clear();
            // other version: searchAreaItems.Add(new WorkingAreaItemViewModel(SearchTargetStateData, WorkingArea.TableTop));
            searchAreaItems.Add(new WorkingAreaItemViewModel(SearchTargetStateData, WorkingArea.Selection));

            // Extra areas are only considered when the search target is module state data; other
            // targets keep just the Selection entry.
            if (SearchTargetStateData is Data.PatternData.State.IModuleStateData ms)
            {
                var regionList = ms.Regions.ToList();
                // if (regionList.Any(itm => false /* other version: itm.RegionKind == ModuleRegionKind.CentralPanel */))
                // {
                //     WorkingAreaItemViewModel centralPanelArea =
                //         new WorkingAreaItemViewModel(SearchTargetStateData, ModuleRegionKind.CentralPanel);
                //     searchAreaItems.Add(centralPanelArea);
                // }

                // if (regionList.Any(itm => false /* other version: itm.RegionKind == ModuleRegionKind.Padding */))
                // {
                //     WorkingAreaItemViewModel paddingArea =
                //         new WorkingAreaItemViewModel(SearchTargetStateData, ModuleRegionKind.Padding);
                //     searchAreaItems.Add(paddingArea);
                // }

                // if (regionList.Any(itm => false /* other version: itm.RegionKind == ModuleRegionKind.PaddingBorder */))
                // {
                //     WorkingAreaItemViewModel paddingBorderArea =
                //         new WorkingAreaItemViewModel(SearchTargetStateData, ModuleRegionKind.PaddingBorder);
                //     searchAreaItems.Add(paddingBorderArea);
                // }

                // if (regionList.Any(itm => false /* other version: itm.RegionKind == ModuleRegionKind.ElasticStranglePanel */))
                // {
                //     WorkingAreaItemViewModel elasticStranglePanelArea = new WorkingAreaItemViewModel(SearchTargetStateData,
                //         ModuleRegionKind.ElasticStranglePanel);
                //     searchAreaItems.Add(elasticStranglePanelArea);
                // }
            }

            // First() throws on an empty list, but the Selection entry was added just above, so at
            // least one item exists.
            SelectedWorkingArea = searchAreaItems.First();
            // With only the Selection entry present, this sets IsWorkingAreaSelection to true.
            IsWorkingAreaSelection = SelectedWorkingArea.WorkingArea == WorkingArea.Selection;
        }

        private void UpdateWorkingArea(bool isSelection)
        {
            // For isSelection true, the first Selection entry is chosen. Otherwise the predicate
            // matches no item, so SelectedWorkingArea becomes null.
            SelectedWorkingArea = isSelection ? searchAreaItems.FirstOrDefault(x => x.WorkingArea == WorkingArea.Selection) : searchAreaItems.FirstOrDefault(x => false /* other version: x.WorkingArea == WorkingArea.TableTop */);
        }

        private void OnGlobalStatusEdgingTypeChanged(object sender, EventArgs<Data.PatternData.EdgingType> e)
        {
            // Passes the new global edging type straight to the business layer, which holds it for
            // later searches.
            SearchAndReplaceBusiness.UpdateEdgingType(e.Argument);
        }

        /// <summary>
        /// Entry point after the search items change; the counts are refreshed before the
        /// knitting-element mode and offset checks run.
        /// </summary>
        internal void UpdateSearchItemsChanged()
        {
            UpdateSearchResultCount();
            CheckKnittingElementSearchAndReplaceMode();
            CheckKnittingElementOffset();
        }

        private void UpdateSearchResultCount()
        {
            DebugText = SearchAndReplaceBusiness.GetDebugStatus();
            // The tuple is read positionally: Item1 is the control count, Item2 the needle count
            // and Item3 the knitting-element count.
            var resultTuple = SearchAndReplaceBusiness.GetCombineSearchResultCounts();
            FoundedSearchResultControlCount = resultTuple.Item1;
            FoundedSearchResultNeedleCount = resultTuple.Item2;
            FoundedSearchResultKnittingElementCount = resultTuple.Item3;
            // Unlike the combined tuple, these are per-mode counts, queried one SearchResultMode
            // at a time.
            FoundedReplaceResultCount = SearchAndReplaceBusiness.GetSearchResultCount(SearchResultMode.Replace);
            FoundedNeedleDataCount = SearchAndReplaceBusiness.GetSearchResultCount(SearchResultMode.Needle);
            FoundedControlDataCount = SearchAndReplaceBusiness.GetSearchResultCount(SearchResultMode.ControlDevice);
            FoundedKnittingElementCount= SearchAndReplaceBusiness.GetSearchResultCount(SearchResultMode.KnittingElement);
        }

        /// <summary>
        /// Exchange counterpart of UpdateSearchItemsChanged; it refreshes the exchange counts and
        /// then checks the knitting-element exchange mode.
        /// </summary>
        internal void UpdateExchangeResultChanged()
        {
            UpdateExchangeResultCount();
            CheckKnittingElementSearchAndExchangeMode();
        }
        private void UpdateExchangeResultCount()
        {
            // Outside Exchange mode nothing is queried, so the exchange count properties keep
            // their previous values.
            if (ResultMode ==WorkingMode.Exchange)
            {
                var resultTuple = SearchAndReplaceBusiness.GetCombineExchangeResultCounts();
                FoundedExchangeResultControlCount = resultTuple.Item1;
                FoundedExchangeResultNeedleCount = resultTuple.Item2;
                FoundedExchangeNeedleDataCount = SearchAndReplaceBusiness.GetExchangeResultCount(SearchResultMode.Needle);
                FoundedExchangeControlDataCount = SearchAndReplaceBusiness.GetExchangeResultCount(SearchResultMode.ControlDevice);
                FoundedExchangeKnittingElementCount = SearchAndReplaceBusiness.GetExchangeResultCount(SearchResultMode.KnittingElement);
                // The total adds only control and needle results; knitting elements are not part
                // of it. For example, 3 control plus 5 needle gives 8.
                FoundedExchangeResultCount = FoundedExchangeResultControlCount + FoundedExchangeResultNeedleCount;

                // The base layer is only made visible when the active document is a design view;
                // other document types are left unchanged.
                if (ActiveDocumentWindowTitleControlViewModel.CurrentDocumentViewModelBase is IDocumentWindowDesignViewViewModel iDocumentWindowDesignViewViewModel)
                    iDocumentWindowDesignViewViewModel.SetBaseLayerVisible();
            }
        }
        
        private void UpdateExchangeConstraint()
        {
            //Fill Exchange Constraint with Replace Constraint
            if (ResultOptionViewModel.NeedleDataConstraints.Any(constraint => constraint.SelectedItem != null))
            {
                // Replace constraints are copied only while no exchange needle constraint is
                // selected, so choices the user already made for exchange are not overwritten.
                if (ExchangeOptionViewModel.NeedleDataConstraints.All(constraint => constraint.SelectedItem == null))
                {
                    //copy constraints from replace to exchange
                    foreach (var constraint in ResultOptionViewModel.NeedleDataConstraints)
                    {
                        ExchangeOptionViewModel.SetConstraint(constraint);
                    }
                    // Returning here means a needle copy skips the control-constraint and
                    // pattern-element steps for this call.
                    return;
                }
            }

            if (ResultOptionViewModel.ControlDataConstraints.Any(constraint => constraint.SelectedItem != null))
            {
                // The same rule as for needle constraints; this is only reached when no needle
                // constraints were copied.
                if (ExchangeOptionViewModel.ControlDataConstraints.All(constraint => constraint.SelectedItem == null))
                {
                    //copy constraints from replace to exchange
                    foreach (var constraint in ResultOptionViewModel.ControlDataConstraints)
                    {
                        ExchangeOptionViewModel.SetConstraint(constraint);
                    }
                    return;
                }
            }
            //Fill Exchange PatternElement with Replace PatternElement
            if (ReplacePatternElementOptionViewModel.SelectedPatternElementLocalViewModel != null)
            {
                // An exchange pattern element whose key equals Key16.Empty.Key counts as unset.
                // For example, replace element A with exchange key Empty gives exchange A, but an
                // existing exchange element B stays B.
                if (ExchangePatternElementOptionViewModel.SelectedPatternElementLocalViewModel == null
                    || ExchangePatternElementOptionViewModel.SelectedPatternElementLocalViewModel.Key.Key == Key16.Empty.Key)
                    ExchangePatternElementOptionViewModel.SelectedPatternElementLocalViewModel = ReplacePatternElementOptionViewModel.SelectedPatternElementLocalViewModel;
            }
        }


        private void UpdateTabSelection()
        {
            // Each flag only sets its property to true and never clears one. If several flags are
            // set, the setters run in this order.
            if (wasReplaceTabSelected)
                IsReplaceTabSelected = true;
            if (wasExchangeTabSelected)
                IsExchangeTabSelected = true;
            if (wasReplacePatternElementTabSelected)
                IsReplacePatternElementTabSelected = true;
            if (wasExchangePatternElementTabSelected)
                IsExchangePatternElementTabSelected = true;
            if (wasNormalSearchTabSelected)
                IsNormalSearchTabSelected = true;
            if (wasPatternSearchTabSelected)
                IsPatternSearchTabSelected = true;

            // The additive-search flag is restored in the same way as the tab flags.
            if (wasAdditiveSearchSelected)
                AddSearchSelectionAdditive = true;
        }

    }
}
