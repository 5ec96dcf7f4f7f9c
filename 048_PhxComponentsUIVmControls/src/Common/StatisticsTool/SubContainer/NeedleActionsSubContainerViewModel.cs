/*
 * Builds the rows of a statistics sub-tab that lists needle actions, knitting-element modules or
 * both, all read from the statistics data storage of the parent needle-data container. The
 * constructor reads that storage once. It pairs each needle-action entry with its repository view
 * model, or with a text-only fallback, and each knitting-element entry with its module, region and
 * region-kind view models. It then sorts the combined list and picks the tab title and icon from
 * the two flags. A HelperClassNeedleActions row is a needle-action row when
 * NeedleActionItemViewModel is set, and a module row when ModuleViewModelBase is set.
 */
namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    using Dialogs.Common.StatisticsTool;
    using Helper;
    using MainContainer;
    using ViewModelFactory.DefaultItems;
    using ViewModelFactory.PatternProject.KnittingElementCollection;
    using ViewModelFactory.PatternProject.RepositoryCollection.Elements;
    using ViewModelFactory.StaticRepositories.KnittingElementRegionKind;
    using ViewModelFactory.StaticRepositories.NeedleAction;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BasicControls.Extensions;
    using Business;
    using Data;
    using Data.PatternData.KnittingElements;
    using Data.PatternData.State;
    using Data.PatternProject.KnittingElements;
    using JetBrains.Annotations;
    using ViewModelFactory.Base;
    using static ViewModelFactory.ViewModel;

    /// <summary>
    /// Sub-tab view model registered under StatisticsToolTab.NeedleData; all of its work happens in
    /// the constructor, and it forwards ActiveSubTab to its parent container.
    /// </summary>
    public class NeedleActionsSubContainerViewModel : BaseContainerViewModel<StatisticsToolTab>
    {
        /// <summary>
        /// Rows for display, filled and sorted in the constructor with needle-action rows first and
        /// module rows after them.
        /// </summary>
        public List<HelperClassNeedleActions> FormattedNeedleActions { get; set; } = new List<HelperClassNeedleActions>();

        public NeedleActionsSubContainerViewModel(NeedleDataContainerViewModel needleActionContainerViewModel,
            bool showNeedleActions,
            bool showKnittingElements)
            : base(StatisticsToolTab.NeedleData)
        {
            NeedleDataContainerViewModel = needleActionContainerViewModel;
            ShowNeedleActions = showNeedleActions;
            ShowKnittingElements = showKnittingElements;
            // The storage's own dictionary; the needle-action loop below reads it through this
            // property.
            NeedleActions = NeedleDataContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage.NeedleActions;
            ShowCountModules = false /* NeedleDataContainerViewModel.StatisticsToolViewModel.StateData.StateKind == StateKind.KnittingStart (other version) */ &&
                               showKnittingElements;

            // Fetched once so that the lookups in the loop and the sort comparer below both use
            // the same Items list, whose order the comparer relies on.
            INeedleActionViewModel needleActionViewModel = Factory.GetNeedleActionViewModel();
            var knittingElementRegionKindViewModel = Factory.GetKnittingElementRegionKindViewModel();

            if (showNeedleActions)
            {
                //Nadelaktionen werden angezeigt
                foreach (KeyValuePair<SymbolId, IStatisticNeedleActionItem> statisticTableBaseItem in NeedleActions)
                {

                    // Matches the repository entry by symbol id; if the repository holds
                    // duplicates, the first match wins.
                    INeedleActionItemViewModel needleActionItemViewModel =
                        needleActionViewModel.Items.FirstOrDefault(a =>
                            a.NeedleActionIds.SymbolId == statisticTableBaseItem.Key);

                    //Sollte das Kürzel nicht im Repository existieren wird es
                    //trotzdem zur Anzeige gebracht nur ohne Symbolabbildung
                    if (needleActionItemViewModel == null)
                        needleActionItemViewModel = new DefaultNeedleActionItemViewModel
                        {
                            DisplayText = statisticTableBaseItem.Key.ToString()
                        };

                    // Needle-action rows leave ModuleViewModelBase null, which the sort uses to
                    // tell the two row kinds apart.
                    HelperClassNeedleActions HelperClassNeedleActions =
                        new HelperClassNeedleActions
                        {
                            StatisticBaseItem = statisticTableBaseItem.Value,
                            NeedleActionItemViewModel = needleActionItemViewModel
                        };

                    FormattedNeedleActions.Add(HelperClassNeedleActions);
                }


            }

            if (showKnittingElements)
            {
                //Entsprechend eventuelle vorhandene Strickelementreferenzen werden angezeigt
                IModuleCollectionViewModel moduleCollectionViewModel
                    = NeedleDataContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.ModuleCollectionViewModel;

                foreach (KeyValuePair<KeKey16, IStatisticKnittingElementItem> statisticTableBaseItem in NeedleDataContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage.KnittingElements)
                {

                    //IModuleViewModelBase => Results from ModuleCollection
                    //RegionizedModuleViewModel => Results from ModuleCollection
                    IRegionizedModuleViewModel? knittingElementRegionItemViewModel;
                    // A key with no module in the project's module collection returns null and
                    // gets no row at all, unlike an unknown needle action, which still gets a
                    // fallback row.
                    IModuleLocalViewModel? moduleViewModelBase = moduleCollectionViewModel.GetModuleLocalViewModel(statisticTableBaseItem.Key);


                    if (moduleViewModelBase != null)
                    {
                        // May be null; the region-kind lookup below then compares each Value
                        // against null.
                        knittingElementRegionItemViewModel =
                            moduleViewModelBase.GetRegionizedModuleViewModel(statisticTableBaseItem.Key);

                        // CountModules is copied from the statistic item at build time;
                        // NeedleActionItemViewModel stays null, which marks this as a module row.
                        HelperClassNeedleActions HelperClassNeedleActions =
                            new HelperClassNeedleActions
                            {
                                StatisticBaseItem = statisticTableBaseItem.Value,
                                CountModules = statisticTableBaseItem.Value.CountModules,

                                ModuleViewModelBase = moduleViewModelBase,
                                RegionizedModuleViewModel = knittingElementRegionItemViewModel,
                                KnittingElementRegionKindViewModel = knittingElementRegionKindViewModel.Items.FirstOrDefault(itm => itm.Value == knittingElementRegionItemViewModel?.RegionKind)

                            };

                        FormattedNeedleActions.Add(HelperClassNeedleActions);
                    }
                }
            }

            // Sortiere die Liste so, dass Nadellaktionen oberhalb der Module angezeigt werden
            FormattedNeedleActions.Sort((itemLeft, itemRight) =>
            {
                // Order rules: needle-action rows come before module rows, needle actions follow
                // repository order, and modules follow an ordinal name comparison. List.Sort is
                // not stable, so rows that compare equal may be reordered.
                bool isLeftNeedleAction = itemLeft.NeedleActionItemViewModel != null;
                bool isRightNeedleAction = itemRight.NeedleActionItemViewModel != null;

                bool isLeftModuleViewModelBase = itemLeft.ModuleViewModelBase != null;
                bool isRightModuleViewModelBase = itemRight.ModuleViewModelBase != null;

                if (isLeftNeedleAction && isRightModuleViewModelBase)
                    return -1;
                if (isLeftModuleViewModelBase && isRightNeedleAction)
                    return 1;

                if (isLeftNeedleAction && isRightNeedleAction)
                    return needleActionViewModel.Items.IndexOf(itemLeft.NeedleActionItemViewModel) - needleActionViewModel.Items.IndexOf(itemRight.NeedleActionItemViewModel);

                if (isLeftModuleViewModelBase && isRightModuleViewModelBase)
                    return string.Compare(itemLeft.ModuleViewModelBase.Name, itemRight.ModuleViewModelBase.Name, StringComparison.Ordinal);

                return 0;
            });

            // Defaults to the combined title and stitch icon. These defaults also remain when both
            // flags are false; the branches below narrow the title when exactly one flag is set.
            Name = Translation["StatisticsTool_SubTab_NeedleActions_KnittingElements"].ToString();
            IconResource = "NeedleActionStitch";

            if (ShowNeedleActions && !ShowKnittingElements)
            {
                Name = Translation["StatisticsTool_SubTab_NeedleActions"].ToString();
            }
            else if (!ShowNeedleActions && ShowKnittingElements)
            {
                Name = Translation["StatisticsTool_SubTab_KnittingElements"].ToString();
                // Only the knitting-element-only tab changes the icon.
                IconResource = "Module16";
            }
        }

        public bool ShowNeedleActions { get; }
        public bool ShowKnittingElements { get; }
        public bool ShowCountModules { get; }
        public Dictionary<SymbolId, IStatisticNeedleActionItem> NeedleActions { get; set; }
        public NeedleDataContainerViewModel NeedleDataContainerViewModel { get; }


        public override int ActiveSubTab
        {
            // Read from the parent container on every access, so every sub-tab sharing that parent
            // reports the same value.
            get => NeedleDataContainerViewModel.ActiveSubTab;
        }



    }


    /// <summary>
    /// One display row, shared by both row kinds; which of its properties are filled depends on the
    /// kind.
    /// </summary>
    public class HelperClassNeedleActions : StatisticHelperClassRowBase
    {
        /// <summary>
        /// Darstellung der Nadelaktion
        /// </summary>
        public INeedleActionItemViewModel NeedleActionItemViewModel { get; set; }
        /// <summary>
        /// Set only on module rows, from the statistic item's CountModules.
        /// </summary>
        public int CountModules { get; set; }
        public string CountExceedingModules { get; set; }


        public byte[] NeedleActionIconBytes
        {
            // Renders the needle action's indicator icon as a 16 by 16 bitmap and returns its
            // bytes on every read; it needs NeedleActionItemViewModel, which only needle-action
            // rows set.
            get => ImageLibrary.LoadDrawingBrush(NeedleActionItemViewModel.IndicatorIconResource, false).CreateBitmap(16, 16, true).ToByteArray();

        }

        /// <summary>
        /// Strickelement
        /// </summary>
        public IModuleLocalViewModel? ModuleViewModelBase { get; set; }

        /// <summary>
        /// Strickelement-Region
        /// </summary>
        public IRegionizedModuleViewModel? RegionizedModuleViewModel { get; set; }
        /// <summary>
        /// Strickelementregion ViewModel
        /// </summary>
        [CanBeNull]
        public IKnittingElementRegionKindItemViewModel? KnittingElementRegionKindViewModel { get; set; }

    }



}
