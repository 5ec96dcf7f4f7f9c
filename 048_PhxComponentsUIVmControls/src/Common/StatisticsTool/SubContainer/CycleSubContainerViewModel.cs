/*
 * Builds the rows of the statistics tool's cycle sub-tab. The constructor takes the cycle counters
 * from the data storage reached through the parent cycle container. It pairs each counter with the
 * pattern project's cycle table entry of the same key and with that entry's value for the current
 * single pattern, making one row per counter. Rows are then sorted so that firmware cycles come
 * first, and each group is ordered by SortIndex.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.UI.VmControls.Common.StatisticsTool.Helper;
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
    public class CycleSubContainerViewModel : BaseContainerViewModel<Dialogs.Common.StatisticsTool.StatisticsToolTab>
    {
        /// <summary>
        /// Cycle counters keyed by table key, taken from the storage's CycleCounters.
        /// </summary>
        public Dictionary<Data.Key16, IStatisticTableBaseItem> Cycles { get; set; }

        public List<HelperClassCycle> FormattedCycles { get; set; } = [];

        public MainContainer.CycleContainerViewModel CycleContainerViewModel { get; }
        /// <summary>
        /// Returns the parent cycle container's active sub-tab.
        /// </summary>
        public override int ActiveSubTab => CycleContainerViewModel.ActiveSubTab;

        public CycleSubContainerViewModel(MainContainer.CycleContainerViewModel cycleContainerViewModel)
            : base(Dialogs.Common.StatisticsTool.StatisticsToolTab.Cycle)
        {
            CycleContainerViewModel = cycleContainerViewModel;
            Cycles = CycleContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage.CycleCounters;

            // Dictionary enumeration order is not a defined sort order, so the Sort call below
            // fixes the row order.
            foreach (var statisticTableBaseItem in Cycles)
            {
                // First throws InvalidOperationException when a counter's key has no cycle table
                // entry, so every counter needs one; unlike the colors tab, no counter is skipped.
                var cycleItem = CycleContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableCycleViewModel.Items.First(a => a.Key.Key == statisticTableBaseItem.Key.Key);
                // The value is read for whichever single pattern is current when the tab is built.
                var singlePatternValue = cycleItem.GetSinglePatternValueCycle(CycleContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel);

                var helperClassCycle = new HelperClassCycle
                    {
                        StatisticBaseItem = statisticTableBaseItem.Value,
                        TableItemCycleViewModel = cycleItem,
                        TableItemSinglePatternValueCycle = singlePatternValue
                    };

                FormattedCycles.Add(helperClassCycle);
            }

            Dictionary<Data.PatternData.Tables.TableItemCycleType, int> sortLookup = new()
            {
                // [Data.PatternData.Tables.TableItemCycleType.Action] = 1, (other version)
                // [Data.PatternData.Tables.TableItemCycleType.KnittingCounter] = 0, (other version)
                // [Data.PatternData.Tables.TableItemCycleType.Time] = 0 (other version)
            };

            FormattedCycles.Sort((itemLeft, itemRight) =>
                {
                    var result = 0; // other version: sortLookup[itemLeft.TableItemCycleViewModel.ItemType] - sortLookup[itemRight.TableItemCycleViewModel.ItemType] (the lookup ranks only other versions' types)

                    if (result != 0)
                    {
                        return result;
                    }

                    // Firmware cycles sort ahead of non-firmware ones whatever their SortIndex;
                    // for example, a firmware cycle with SortIndex 9 still precedes a non-firmware
                    // one with SortIndex 1.
                    if(itemLeft.TableItemCycleViewModel.IsFirmware)
                    {
                        if(!itemRight.TableItemCycleViewModel.IsFirmware)
                        {
                            return -1;
                        }
                        // When both cycles are firmware, they sort by ascending SortIndex; for
                        // example, 3 and 7 give -4, so 3 comes first.
                        return itemLeft.TableItemCycleViewModel.SortIndex - itemRight.TableItemCycleViewModel.SortIndex;
                    }
                    else if (itemRight.TableItemCycleViewModel.IsFirmware)
                    {
                        return 1;
                    }

                    // When neither cycle is firmware, they also sort by ascending SortIndex.
                    return itemLeft.TableItemCycleViewModel.SortIndex - itemRight.TableItemCycleViewModel.SortIndex;
                }
            );
        }
    }

    /// <summary>
    /// One row of the cycle table: the counter from the base class, its cycle table entry and that
    /// entry's value for the current single pattern.
    /// </summary>
    public class HelperClassCycle : StatisticHelperClassRowBase
    {
        public ViewModelFactory.PatternProject.TableRepositories.CycleRef.ITableItemCycleViewModel TableItemCycleViewModel { get; set; }
        public ViewModelFactory.PatternProject.TableRepositories.CycleRef.ITableItemSinglePatternValueCycleViewModel TableItemSinglePatternValueCycle { get; set; }
    }
}
