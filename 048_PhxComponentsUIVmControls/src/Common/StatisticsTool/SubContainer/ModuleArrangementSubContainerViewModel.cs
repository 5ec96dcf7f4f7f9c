/*
 * Builds the rows of the statistics tool's module-arrangement sub-tab. The constructor takes the
 * module-arrangement counters from the data storage reached through the parent container. It pairs
 * each counter with the project's module arrangement of the same key, making one row per counter.
 * The rows are then sorted by that arrangement's tool-window sort index.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.UI.VmControls.Common.StatisticsTool.Helper;
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    public class ModuleArrangementSubContainerViewModel : BaseContainerViewModel<Dialogs.Common.StatisticsTool.StatisticsToolTab>
    {
        /// <summary>
        /// Module-arrangement counters keyed by table key, taken from the storage's
        /// ModuleArrangements.
        /// </summary>
        public Dictionary<Data.Key16, IStatisticModuleArrangementItem> Mas { get; set; }

        public List<HelperClassModuleArrangement> FormattedMas { get; set; } = [];

        public MainContainer.ModuleArrangementContainerViewModel ModuleArrangementContainerViewModel { get; }
        /// <summary>
        /// Returns the parent module-arrangement container's active sub-tab.
        /// </summary>
        public override int ActiveSubTab => ModuleArrangementContainerViewModel.ActiveSubTab;

        public ModuleArrangementSubContainerViewModel(MainContainer.ModuleArrangementContainerViewModel moduleArrangementContainerViewModel)
            : base(Dialogs.Common.StatisticsTool.StatisticsToolTab.ModuleArrangement)
        {
            ModuleArrangementContainerViewModel = moduleArrangementContainerViewModel;
            Mas = ModuleArrangementContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage.ModuleArrangements;

            foreach (var statisticTableBaseItem in Mas)
            {
                // First throws InvalidOperationException when no arrangement in the collection has
                // the counter's key, so every counter must match one.
                var moduleArrangementLocalViewModel = ModuleArrangementContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.Collection.First(a => a.Key.Key == statisticTableBaseItem.Key.Key);

                var helperClassMa = new HelperClassModuleArrangement
                    {
                        StatisticBaseItem = statisticTableBaseItem.Value,
                        ModuleArrangementLocalViewModel = moduleArrangementLocalViewModel
                    };
                FormattedMas.Add(helperClassMa);
            }

            // Sorts by ascending SortIndexForToolWindowsInProject; for example, indices 5, 2 and 8
            // end up in the order 2, 5, 8.
            FormattedMas.Sort((x, y) => x.ModuleArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject - y.ModuleArrangementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject);
        }
    }

    /// <summary>
    /// One row: the counter from the base class plus its module arrangement.
    /// </summary>
    public class HelperClassModuleArrangement : StatisticHelperClassRowBase
    {
        public ViewModelFactory.PatternProject.KnittingArrangeElementCollection.IModuleArrangementLocalViewModel ModuleArrangementLocalViewModel { get; set; }
    }
}
