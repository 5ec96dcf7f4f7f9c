using System.Windows.Data;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data.Enums;
using Phx.Components.Data.Extensions;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.ProjectSettingsHelper;
using Phx.Components.Data.Validators;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Comparer;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Ribbon;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Command;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.ControlDataItemRackingRearValue;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.ControlDataStitchLengthValue;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.ColorArrangeOrModuleArrangeElement;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleAction;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleRangeMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.SearchFilterSettings;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Symbol;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Ycs;
using Phx.Components.Validators;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ActiveElementPosition;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.AnnouncementLabelGroup;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.AutomaticSelectLead;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.AutomaticSelectLead.AutomaticSelectLeadGroupItems;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.Global;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.LabelGroup;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NadelSymbol;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.Needles;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleTable;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleTableGroup;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ProgramTable;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef.StitchLengthRefBorderType;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef.StitchLengthRefGroups;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.Symbols;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SystemLibrary;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLibrary;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels
{
    public partial class SearchOrReplaceCategoryViewModel : BindingBase, ICleanup
    {
        #region Init ListCollectionView

        /// <summary>
        /// Builds the six views the search, replace and exchange lists bind to. All six wrap the
        /// same Items collection, yet each ListCollectionView keeps its own filter, sort and
        /// live-shaping settings, so a change to one view never affects another. Call this once
        /// Items and DrawingAttribute are set. Calling it again replaces the view objects, and
        /// bindings that still hold the old views keep showing them.
        /// </summary>
        private void InitListCollectionViews()
        {
            // The Replace views are set up first and in most cases stay unfiltered or get a
            // broader filter than Search and Exchange. A replacement target may be any item of the
            // category, not only one already used in the pattern.
            ReplaceControlDataView = new ListCollectionView(Items);
            ReplaceNeedleDataView = new ListCollectionView(Items);
            SearchControlDataView = new ListCollectionView(Items);
            SearchNeedleDataView = new ListCollectionView(Items);
            ExchangeControlDataView = new ListCollectionView(Items);
            ExchangeNeedleDataView = new ListCollectionView(Items);
            ((CollectionView)ReplaceNeedleDataView).Filter = WithoutDefaultItemFilter;
            ((CollectionView)SearchNeedleDataView).Filter = WithoutDefaultItemFilter;
            ((CollectionView)ExchangeNeedleDataView).Filter = WithoutDefaultItemFilter;
            // Each needle view starts out hiding the default item. Some cases below assign a new
            // Filter to a needle view, and that assignment replaces WithoutDefaultItemFilter
            // rather than adding to it. A replacing filter must therefore skip the default item
            // itself if the list should still hide it. A kind not listed in this switch keeps only
            // the default-item filter on its needle views and no sort or filter on its control
            // views.
            switch (DrawingAttribute)
            {
                // other version: case DrawingAttributeKind.EditColorArrangement:
                //     {
                //         // This local is never given a value. It only supplies a typed target so
                //         // the lambda can name the nested property path for live filtering.
                //         // Property.NameOf reads the expression and does not evaluate it against
                //         // the null.
                //         SearchAndReplaceColorArrangeElementItemViewModel colorArrangeElement = null;
                //         // Each view gets its own comparer instance. The three control views then
                //         // sort color arrangement elements the same way while keeping separate
                //         // state.
                //         SearchControlDataView.CustomSort = new CaOrMaCustomComparer();
                //         ExchangeControlDataView.CustomSort = new CaOrMaCustomComparer();
                //         ReplaceControlDataView.CustomSort = new CaOrMaCustomComparer();
                //         ((CollectionView)SearchControlDataView).Filter = OnlyUsedColorArrangeElementItemsFilter;
                //         // Without live filtering the filter runs only when the view is refreshed,
                //         // so an element whose IsUsed flag changes would stay shown or hidden until
                //         // then. The name added here has to match the property path the filter
                //         // reads. If the two differ, changes go unnoticed. The
                //         // CanChangeLiveFiltering check keeps the property from being set on a view
                //         // that does not support live shaping.
                //         if (SearchControlDataView.CanChangeLiveFiltering)
                //         {
                //             SearchControlDataView.LiveFilteringProperties.Add(Property
                //                 .NameOf(() => colorArrangeElement
                //                     .ColorArrangementLocalViewModel.IsUsed));
                //             // Search and Exchange show only elements used in the pattern.
                //             // ReplaceControlDataView gets the sort but no filter, so it lists
                //             // every element.
                //             SearchControlDataView.IsLiveFiltering = true;
                //         }

                //         ((CollectionView)ExchangeControlDataView).Filter = OnlyUsedColorArrangeElementItemsFilter;
                //         if (ExchangeControlDataView.CanChangeLiveFiltering)
                //         {
                //             ExchangeControlDataView.LiveFilteringProperties.Add(Property
                //                 .NameOf(() => colorArrangeElement
                //                     .ColorArrangementLocalViewModel.IsUsed));
                //             ExchangeControlDataView.IsLiveFiltering = true;
                //         }

                //         break;
                //     }
                // other version: case DrawingAttributeKind.EditKnittingArrangement:
                //     {
                //         // Same setup as the color arrangement case, but the used flag is read
                //         // through ModuleArrangementLocalViewModel instead.
                //         SearchAndReplaceKnittingArrangeElementItemViewModel knittingArrangeElement = null;
                //         SearchControlDataView.CustomSort = new CaOrMaCustomComparer();
                //         ExchangeControlDataView.CustomSort = new CaOrMaCustomComparer();
                //         ReplaceControlDataView.CustomSort = new CaOrMaCustomComparer();
                //         ((CollectionView)SearchControlDataView).Filter = OnlyUsedKnittingArrangeElementItemsFilter;
                //         if (SearchControlDataView.CanChangeLiveFiltering)
                //         {
                //             // The path must follow the same nested property that
                //             // OnlyUsedKnittingArrangeElementItemsFilter reads. Otherwise live
                //             // filtering watches the wrong property.
                //             SearchControlDataView.LiveFilteringProperties.Add(Property
                //                 .NameOf(() => knittingArrangeElement
                //                     .ModuleArrangementLocalViewModel.IsUsed));
                //             SearchControlDataView.IsLiveFiltering = true;
                //         }

                //         ((CollectionView)ExchangeControlDataView).Filter = OnlyUsedKnittingArrangeElementItemsFilter;
                //         if (ExchangeControlDataView.CanChangeLiveFiltering)
                //         {
                //             ExchangeControlDataView.LiveFilteringProperties.Add(Property
                //                 .NameOf(() => knittingArrangeElement
                //                     .ModuleArrangementLocalViewModel.IsUsed));
                //             ExchangeControlDataView.IsLiveFiltering = true;
                //         }

                //         break;
                //     }
                // other version: case DrawingAttributeKind.FilterControlStudy:
                //     {
                //         // No CustomSort is set here, so Search and Exchange list the racking
                //         // values in the order of Items. Replace stays unsorted and unfiltered.
                //         ControlDataItemRackingRearValueViewModel rackingRearValueItemViewModel = null;
                //         ((CollectionView)SearchControlDataView).Filter = OnlyUsedRackingRearValuesFilter;
                //         if (SearchControlDataView.CanChangeLiveFiltering)
                //         {
                //             SearchControlDataView.LiveFilteringProperties.Add(Property
                //                 .NameOf(() => rackingRearValueItemViewModel
                //                     .IsUsedInPattern));
                //             SearchControlDataView.IsLiveFiltering = true;
                //         }

                //         ((CollectionView)ExchangeControlDataView).Filter = OnlyUsedRackingRearValuesFilter;
                //         if (ExchangeControlDataView.CanChangeLiveFiltering)
                //         {
                //             ExchangeControlDataView.LiveFilteringProperties.Add(Property
                //                 .NameOf(() => rackingRearValueItemViewModel
                //                     .IsUsedInPattern));
                //             ExchangeControlDataView.IsLiveFiltering = true;
                //         }

                //         break;
                //     }
                // other version: case DrawingAttributeKind.FilterCntPosition:
                //     {
                //         // As with the racking values, the control views keep the order of Items.
                //         // Only the used-in-pattern filter is applied to Search and Exchange.
                //         YcsItemViewModel ycsItemViewModel = null;
                //         ((CollectionView)SearchControlDataView).Filter = OnlyUsedYcsItemViewModelFilter;
                //         if (SearchControlDataView.CanChangeLiveFiltering)
                //         {
                //             SearchControlDataView.LiveFilteringProperties.Add(Property
                //                 .NameOf(() => ycsItemViewModel.IsUsedInPattern));
                //             SearchControlDataView.IsLiveFiltering = true;
                //         }

                //         ((CollectionView)ExchangeControlDataView).Filter = OnlyUsedYcsItemViewModelFilter;
                //         if (ExchangeControlDataView.CanChangeLiveFiltering)
                //         {
                //             ExchangeControlDataView.LiveFilteringProperties.Add(Property
                //                 .NameOf(() => ycsItemViewModel.IsUsedInPattern));
                //             ExchangeControlDataView.IsLiveFiltering = true;
                //         }

                //         break;
                //     }
                // other version: case DrawingAttributeKind.EditNeedleArtifact:
                    // In this case and the two that follow, the needle views are filtered instead
                    // of the control views. The new filter replaces WithoutDefaultItemFilter on
                    // SearchNeedleDataView and ExchangeNeedleDataView. ReplaceNeedleDataView keeps
                    // the default-item filter set above.
                //     NeedleRangeMarkItemViewModel needleRangeMarkItemViewModel = null;
                //     ((CollectionView)SearchNeedleDataView).Filter = OnlyUsedNeedleRangeMarkFilter;
                //     if (SearchNeedleDataView.CanChangeLiveFiltering)
                //     {
                //         SearchNeedleDataView.LiveFilteringProperties.Add(Property
                //             .NameOf(() => needleRangeMarkItemViewModel.IsUsedInPattern));
                //         SearchNeedleDataView.IsLiveFiltering = true;
                //     }

                //     ((CollectionView)ExchangeNeedleDataView).Filter = OnlyUsedNeedleRangeMarkFilter;
                //     if (ExchangeNeedleDataView.CanChangeLiveFiltering)
                //     {
                //         ExchangeNeedleDataView.LiveFilteringProperties.Add(Property
                //             .NameOf(() => needleRangeMarkItemViewModel.IsUsedInPattern));
                //         ExchangeNeedleDataView.IsLiveFiltering = true;
                //     }

                //     break;
                // other version: case DrawingAttributeKind.FilterNadelSymbol:
                    // The symbol lists for search and exchange are cut down to symbols used in the
                    // pattern. The live-filtering name must stay in step with what
                    // OnlyUsedSymbolFilter reads.
                //     SymbolItemViewModel symbolItemViewModel = null;
                //     ((CollectionView)SearchNeedleDataView).Filter = OnlyUsedSymbolFilter;
                //     if (SearchNeedleDataView.CanChangeLiveFiltering)
                //     {
                //         SearchNeedleDataView.LiveFilteringProperties.Add(Property
                //             .NameOf(() => symbolItemViewModel.IsUsedInPattern));
                //         SearchNeedleDataView.IsLiveFiltering = true;
                //     }

                //     ((CollectionView)ExchangeNeedleDataView).Filter = OnlyUsedSymbolFilter;
                //     if (ExchangeNeedleDataView.CanChangeLiveFiltering)
                //     {
                //         ExchangeNeedleDataView.LiveFilteringProperties.Add(Property
                //             .NameOf(() => symbolItemViewModel.IsUsedInPattern));
                //         ExchangeNeedleDataView.IsLiveFiltering = true;
                //     }

                //     break;
                // other version: case DrawingAttributeKind.EditNeedleAction:
                    // The needle action lists for search and exchange are cut down the same way.
                    // The live-filtering name must stay in step with what
                    // OnlyUsedNeedleActionFilter reads.
                //     NeedleActionItemViewModel needleActionViewModel = null;
                //     ((CollectionView)SearchNeedleDataView).Filter = OnlyUsedNeedleActionFilter;
                //     if (SearchNeedleDataView.CanChangeLiveFiltering)
                //     {
                //         SearchNeedleDataView.LiveFilteringProperties.Add(Property
                //             .NameOf(() => needleActionViewModel.IsUsedInPattern));
                //         SearchNeedleDataView.IsLiveFiltering = true;
                //     }

                //     ((CollectionView)ExchangeNeedleDataView).Filter = OnlyUsedNeedleActionFilter;
                //     if (ExchangeNeedleDataView.CanChangeLiveFiltering)
                //     {
                //         ExchangeNeedleDataView.LiveFilteringProperties.Add(Property
                //             .NameOf(() => needleActionViewModel.IsUsedInPattern));
                //         ExchangeNeedleDataView.IsLiveFiltering = true;
                //     }

                //     break;
                // other version: case DrawingAttributeKind.SearchMachinesOnTaskList:
                // other version: case DrawingAttributeKind.SearchImagesOnTaskList:
                // other version: case DrawingAttributeKind.EditNeedleTable:
                // other version: case DrawingAttributeKind.EditNeedleTableGroup:
                // other version: case DrawingAttributeKind.EditAutomaticSelectLead:
                // other version: case DrawingAttributeKind.EditAnnouncementLabelGroup:
                //     {
                //         // The view filters here read IsUsed and the comparer orders by SortIndex.
                //         // Both names are therefore added to the live properties, so a renumbered
                //         // or newly used entry moves or shows up without a manual refresh.
                //         // CustomSort is always set before live sorting is switched on, and that
                //         // live sorting then re-sorts through the comparer.
                //         ITableItemRefParameterBaseViewModel dummyRefItem = null;
                //         // Both Replace views get sorting only and no used-filter, so every table
                //         // entry can be chosen as a replacement. ReplaceNeedleDataView still hides
                //         // the default item through the filter set before the switch.
                //         ReplaceControlDataView.CustomSort = new TableParameterCustomComparer();
                //         if (ReplaceControlDataView.CanChangeLiveSorting)
                //         {
                //             ReplaceControlDataView.LiveSortingProperties
                //                 .Add(Property.NameOf(() => dummyRefItem.SortIndex));
                //             ReplaceControlDataView.IsLiveSorting = true;
                //         }

                //         // The live sorting keeps the Replace needle list ordered when an entry's
                //         // SortIndex changes.
                //         ReplaceNeedleDataView.CustomSort = new TableParameterCustomComparer();
                //         if (ReplaceNeedleDataView.CanChangeLiveSorting)
                //         {
                //             ReplaceNeedleDataView.LiveSortingProperties
                //                 .Add(Property.NameOf(() => dummyRefItem.SortIndex));
                //             ReplaceNeedleDataView.IsLiveSorting = true;
                //         }

                //         SearchControlDataView.CustomSort = new TableParameterCustomComparer();
                //         if (SearchControlDataView.CanChangeLiveSorting)
                //         {
                //             SearchControlDataView.LiveSortingProperties
                //                 .Add(Property.NameOf(() => dummyRefItem.SortIndex));
                //             SearchControlDataView.IsLiveSorting = true;
                //         }

                //         ((CollectionView)SearchControlDataView).Filter = OnlyUsedTableRefItemsFilter;
                //         if (SearchControlDataView.CanChangeLiveFiltering)
                //         {
                //             SearchControlDataView.LiveFilteringProperties.Add(Property.NameOf(() =>
                //                 dummyRefItem.IsUsed));
                //             SearchControlDataView.IsLiveFiltering = true;
                //         }

                //         SearchNeedleDataView.CustomSort = new TableParameterCustomComparer();
                //         if (SearchNeedleDataView.CanChangeLiveSorting)
                //         {
                //             SearchNeedleDataView.LiveSortingProperties
                //                 .Add(Property.NameOf(() => dummyRefItem.SortIndex));
                //             SearchNeedleDataView.IsLiveSorting = true;
                //         }

                //         ((CollectionView)SearchNeedleDataView).Filter = OnlyUsedTableRefItemsWithoutDefaultItemFilter;
                //         if (SearchNeedleDataView.CanChangeLiveFiltering)
                //         {
                //             SearchNeedleDataView.LiveFilteringProperties.Add(Property.NameOf(() =>
                //                 dummyRefItem.IsUsed));
                //             SearchNeedleDataView.IsLiveFiltering = true;
                //         }

                //         ExchangeControlDataView.CustomSort = new TableParameterCustomComparer();
                //         if (ExchangeControlDataView.CanChangeLiveSorting)
                //         {
                //             ExchangeControlDataView.LiveSortingProperties
                //                 .Add(Property.NameOf(() => dummyRefItem.SortIndex));
                //             ExchangeControlDataView.IsLiveSorting = true;
                //         }

                //         ((CollectionView)ExchangeControlDataView).Filter = OnlyUsedTableRefItemsFilter;
                //         if (ExchangeControlDataView.CanChangeLiveFiltering)
                //         {
                //             ExchangeControlDataView.LiveFilteringProperties.Add(Property.NameOf(() =>
                //                 dummyRefItem.IsUsed));
                //             ExchangeControlDataView.IsLiveFiltering = true;
                //         }

                //         ExchangeNeedleDataView.CustomSort = new TableParameterCustomComparer();
                //         if (ExchangeNeedleDataView.CanChangeLiveSorting)
                //         {
                //             ExchangeNeedleDataView.LiveSortingProperties
                //                 .Add(Property.NameOf(() => dummyRefItem.SortIndex));
                //             ExchangeNeedleDataView.IsLiveSorting = true;
                //         }

                //         ((CollectionView)ExchangeNeedleDataView).Filter = OnlyUsedTableRefItemsWithoutDefaultItemFilter;
                //         if (ExchangeNeedleDataView.CanChangeLiveFiltering)
                //         {
                //             ExchangeNeedleDataView.LiveFilteringProperties.Add(Property.NameOf(() =>
                //                 dummyRefItem.IsUsed));
                //             ExchangeNeedleDataView.IsLiveFiltering = true;
                //         }

                //         break;
                //     }
                // other version: case DrawingAttributeKind.SearchSystemTasks:
                // other version: case DrawingAttributeKind.UsedStationNumbers:
                // other version: case DrawingAttributeKind.EditStitchLength:
                // other version: case DrawingAttributeKind.EditStitchLengthGroup:
                // other version: case DrawingAttributeKind.EditStitchLengthReference:
                // other version: case DrawingAttributeKind.EditFabricTakedown:
                // other version: case DrawingAttributeKind.EditAuxiliaryTakedown:
                // other version: case DrawingAttributeKind.EditKnittingSpeed:
                // other version: case DrawingAttributeKind.EditReturnSpeed:
                // other version: case DrawingAttributeKind.EditYarnCarrierSpeed:
                // other version: case DrawingAttributeKind.EditYarnCarrierPosition:
                // other version: case DrawingAttributeKind.EditRackingSpeed:
                // other version: case DrawingAttributeKind.EditSinkerPosition:
                // other version: case DrawingAttributeKind.EditProgramTable:
                // other version: case DrawingAttributeKind.EditLabelGroup:
                //     {
                //         // Search views are handled as in the group above: sorted by SortIndex and
                //         // limited to used entries, with the default item removed from the needle
                //         // list.
                //         ITableItemRefParameterBaseViewModel dummyItem = null;
                //         SearchControlDataView.CustomSort = new TableParameterCustomComparer();
                //         if (SearchControlDataView.CanChangeLiveSorting)
                //         {
                //             SearchControlDataView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.SortIndex));
                //             SearchControlDataView.IsLiveSorting = true;
                //         }

                //         ((CollectionView)SearchControlDataView).Filter = OnlyUsedTableRefItemsFilter;
                //         if (SearchControlDataView.CanChangeLiveFiltering)
                //         {
                //             SearchControlDataView.LiveFilteringProperties.Add(Property.NameOf(() =>
                //                 dummyItem.IsUsed));
                //             SearchControlDataView.IsLiveFiltering = true;
                //         }

                //         SearchNeedleDataView.CustomSort = new TableParameterCustomComparer();
                //         if (SearchNeedleDataView.CanChangeLiveSorting)
                //         {
                //             SearchNeedleDataView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.SortIndex));
                //             SearchNeedleDataView.IsLiveSorting = true;
                //         }

                //         ((CollectionView)SearchNeedleDataView).Filter = OnlyUsedTableRefItemsWithoutDefaultItemFilter;
                //         if (SearchNeedleDataView.CanChangeLiveFiltering)
                //         {
                //             SearchNeedleDataView.LiveFilteringProperties.Add(Property.NameOf(() =>
                //                 dummyItem.IsUsed));
                //             SearchNeedleDataView.IsLiveFiltering = true;
                //         }

                //         // The Replace and Exchange views here use CommonTableRefItemsFilter. The
                //         // table view model then fills in their live sorting and filtering
                //         // properties instead of this method doing it. The cast to the stitch
                //         // length table interface is used for every kind in this group, so the live
                //         // property names come from that table's view model whichever kind is being
                //         // edited. The filter and CustomSort are assigned before that call.
                //         ReplaceControlDataView.CustomSort = new TableParameterCustomComparer();
                //         ((CollectionView)ReplaceControlDataView).Filter = CommonTableRefItemsFilter;
                //         ((ITableRefParameterBaseViewModel<
                //             ITableRefStitchLength,
                //             ITableItemRefStitchLength,
                //             ITableItemStitchLengthViewModel,
                //             ITableItemRefNodeStitchLength,
                //             ITableItemNodeStitchLengthViewModel>)PatternProjectDataViewModel
                //                 .TableStitchLengthViewModel)
                //             .SetListCollectionViewLiveSortingPropertiesAndLiveFilteringProperties(
                //                 ReplaceControlDataView);

                //         ReplaceNeedleDataView.CustomSort = new TableParameterCustomComparer();
                //         ((CollectionView)ReplaceNeedleDataView).Filter = CommonTableRefItemsFilter;
                //         ((ITableRefParameterBaseViewModel<
                //             ITableRefStitchLength,
                //             ITableItemRefStitchLength,
                //             ITableItemStitchLengthViewModel,
                //             ITableItemRefNodeStitchLength,
                //             ITableItemNodeStitchLengthViewModel>)PatternProjectDataViewModel
                //                 .TableStitchLengthViewModel)
                //             .SetListCollectionViewLiveSortingPropertiesAndLiveFilteringProperties(
                //                 ReplaceNeedleDataView);

                //         // Exchange uses the same common filter as Replace in this group, not the
                //         // used-only filter that the Search views use.
                //         ExchangeControlDataView.CustomSort = new TableParameterCustomComparer();
                //         ((CollectionView)ExchangeControlDataView).Filter = CommonTableRefItemsFilter;
                //         ((ITableRefParameterBaseViewModel<
                //             ITableRefStitchLength,
                //             ITableItemRefStitchLength,
                //             ITableItemStitchLengthViewModel,
                //             ITableItemRefNodeStitchLength,
                //             ITableItemNodeStitchLengthViewModel>)PatternProjectDataViewModel
                //                 .TableStitchLengthViewModel)
                //             .SetListCollectionViewLiveSortingPropertiesAndLiveFilteringProperties(
                //                 ExchangeControlDataView);

                //         ExchangeNeedleDataView.CustomSort = new TableParameterCustomComparer();
                //         ((CollectionView)ExchangeNeedleDataView).Filter = CommonTableRefItemsFilter;
                //         ((ITableRefParameterBaseViewModel<
                //             ITableRefStitchLength,
                //             ITableItemRefStitchLength,
                //             ITableItemStitchLengthViewModel,
                //             ITableItemRefNodeStitchLength,
                //             ITableItemNodeStitchLengthViewModel>)PatternProjectDataViewModel
                //                 .TableStitchLengthViewModel)
                //             .SetListCollectionViewLiveSortingPropertiesAndLiveFilteringProperties(
                //                 ExchangeNeedleDataView);
                //         break;
                //     }
            }
        }

        #endregion


        #region Filter
        /// <summary>
        /// Items that are not YcsItemViewModel, including null, pass through and stay visible. Only
        /// a YCS item whose IsUsedInPattern is false is hidden. The method is static and reads only
        /// the item, so it can be shared by the Search and Exchange views.
        /// </summary>
        private static bool OnlyUsedYcsItemViewModelFilter([NotNull] object item)
        {
            var yps = item as YcsItemViewModel;
            return yps == null || yps.IsUsedInPattern;
        }
        #endregion
    }
}
