/*
 * Gathers statistics over a range of rows of a state database and turns each counted value into
 * its share of the total for its kind. GetStatistics builds a fresh container whose status
 * information supplies the row range and an optional per-needle mask. It passes each row in that
 * range to the DataCollector routines, which add counts into the container's storage dictionaries.
 * It then prunes those dictionaries with DataCleaner and finally writes a Percentage on every
 * remaining item. Results are read through GetDataStorage or the container property, and both
 * reflect only the latest GetStatistics call.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    class StatisticsTool : IStatisticsTool
    {
        /// <summary>
        /// Replaced on every GetStatistics call and null until the first one, which is why
        /// GetDataStorage checks it before reading Storage.
        /// </summary>
        public StatisticsToolDataContainer StatisticsToolDataContainer { get; set; }

        /// <summary>
        /// The selection flag restricts needle-level statistics to the selected rows and needles.
        /// The onlyShape flag restricts them to needles inside the shape and takes precedence
        /// inside the status information. With both false, every row is scanned with no needle
        /// mask.
        /// </summary>
        public void GetStatistics(IStateDataBase stateDataBase, bool selection, bool onlyShape)
        {
            StatisticsToolDataContainer = new StatisticsToolDataContainer(stateDataBase, onlyShape);
            var selectionInformation = StatisticsToolDataContainer.Info.SelectionInformation;
            // With neither option, the mask and row range computed by the constructor are
            // discarded for this run. Only the local mask becomes null, and the range is reset to
            // 0..NrOfRows-1. Five rows therefore scan rows 0 to 4, while zero rows give MaxRow -1
            // and the loop never runs.
            if (!selection && !onlyShape)
            {
                selectionInformation = null;
                StatisticsToolDataContainer.Info.MinRow = 0;
                StatisticsToolDataContainer.Info.MaxRow = stateDataBase.NrOfRows - 1;
            }

            StatisticsToolDataContainer.SetCombineNeedleActionAndKnittingElements(false /* stateDataBase.StateKind == StateKind.Knitting ||
                                                                                  stateDataBase.StateKind == StateKind.Tubular (other version) */);

            stateDataBase.UpdateUsedInformation();
            // MaxRow is inclusive, hence the <= comparison.
            for (var row = StatisticsToolDataContainer.Info.MinRow; row <= StatisticsToolDataContainer.Info.MaxRow; row++)
            {
                var currentRowData = StatisticsToolDataContainer.Info.StateDataBase.Rows[row];

                // These collectors take only the row and no mask, so row-level values are counted
                // for every row in range regardless of which needles are selected.
                DataCollector.CollectTakeDownMains(currentRowData, StatisticsToolDataContainer.Storage.TakeDownMains);
                DataCollector.CollectTakeDownAuxiliaries(currentRowData, StatisticsToolDataContainer.Storage.TakeDownAuxiliaries);
                DataCollector.CollectCarriageSpeeds(currentRowData, StatisticsToolDataContainer.Storage.CarriageSpeeds);
                DataCollector.CollectRackingCorrections(currentRowData, StatisticsToolDataContainer.Storage.RackingCorrections);
                DataCollector.CollectRackingValues(currentRowData, StatisticsToolDataContainer.Storage.RackingValues);
                DataCollector.CollectYarnCarrierStaggering(currentRowData, StatisticsToolDataContainer.Storage.YarnCarrierStaggering);
                DataCollector.CollectYarnCarrierCorrection(currentRowData, StatisticsToolDataContainer.Storage.YarnCarrierCorrection);
                DataCollector.CollectPlatingOffset(currentRowData, StatisticsToolDataContainer.Storage.PlatingOffset);
                DataCollector.CollectCycleCounters(currentRowData, StatisticsToolDataContainer.Storage.CycleCounters);
                DataCollector.CollectColorArrangements(currentRowData, StatisticsToolDataContainer.Storage.ColorArrangements);
                DataCollector.CollectModuleArrangements(currentRowData, StatisticsToolDataContainer.Storage.ModuleArrangements);
                DataCollector.CollectPresserFootCorrections(currentRowData, StatisticsToolDataContainer.Storage.PresserFootCorrections);
                DataCollector.CollectPresserFootWData(currentRowData, StatisticsToolDataContainer.Storage.PresserFootWData);
                DataCollector.CollectPresserFootEData(currentRowData, StatisticsToolDataContainer.Storage.PresserFootEData);
                DataCollector.CollectFournisseurs(currentRowData, StatisticsToolDataContainer.Storage.Fournisseurs);

                // Needle-level collectors receive the mask, which is null when neither selection
                // nor shape restricts the run.
                DataCollector.CollectNeedleActions(currentRowData, StatisticsToolDataContainer.Storage.NeedleActions, selectionInformation);
                DataCollector.CollectKnittingElements(currentRowData, StatisticsToolDataContainer.Storage.KnittingElements, selectionInformation);

                DataCollector.CollectYarnColors(currentRowData, StatisticsToolDataContainer.Storage.YarnColorsFront, NeedleDataKind.ColorIndexFront, selectionInformation);
                // Front and rear stitch lengths go into the same StitchLengths dictionary, and
                // both stitch-length-with-needle-action calls share one dictionary too, so front
                // and rear entries end up in one table each.
                DataCollector.CollectStitchLengthFront(currentRowData, StatisticsToolDataContainer.Storage.StitchLengths, selectionInformation);
                DataCollector.CollectStitchLengthRear(currentRowData, StatisticsToolDataContainer.Storage.StitchLengths, selectionInformation);
                DataCollector.CollectStitchLengthAndNeedleActionsFront(currentRowData, StatisticsToolDataContainer.Storage.StitchLengthWithNeedleActions, selectionInformation);
                DataCollector.CollectStitchLengthAndNeedleActionsRear(currentRowData, StatisticsToolDataContainer.Storage.StitchLengthWithNeedleActions, selectionInformation);

                if (false /* stateDataBase.StateKind == StateKind.Sinker (other version) */)
                {
                    DataCollector.CollectYarnCarriers(currentRowData, StatisticsToolDataContainer.Storage.YarnCarriers);
                }
            }

            //Clean up unused items
            DataCleaner.CleanupUnUsedItems(StatisticsToolDataContainer.Storage.TakeDownMains);
            DataCleaner.CleanupUnUsedItems(StatisticsToolDataContainer.Storage.TakeDownAuxiliaries);
            DataCleaner.CleanupUnUsedItems(StatisticsToolDataContainer.Storage.CarriageSpeeds);
            DataCleaner.CleanupUnUsedItems(StatisticsToolDataContainer.Storage.RackingCorrections);
            DataCleaner.CleanupUnUsedItems(StatisticsToolDataContainer.Storage.RackingValues);
            DataCleaner.CleanupUnUsedItems(StatisticsToolDataContainer.Storage.YarnCarrierStaggering);
            DataCleaner.CleanupUnUsedItems(StatisticsToolDataContainer.Storage.YarnCarrierCorrection);
            DataCleaner.CleanupUnUsedItems(StatisticsToolDataContainer.Storage.PlatingOffset);
            DataCleaner.CleanupUnUsedItems(StatisticsToolDataContainer.Storage.CycleCounters);
            DataCleaner.CleanupUnUsedItems(StatisticsToolDataContainer.Storage.ColorArrangements);
            DataCleaner.CleanupUnUsedItems(StatisticsToolDataContainer.Storage.ModuleArrangements);
            DataCleaner.CleanupUnUsedItems(StatisticsToolDataContainer.Storage.PresserFootCorrections);
            DataCleaner.CleanupUnUsedItems(StatisticsToolDataContainer.Storage.NeedleActions);
            DataCleaner.CleanupUnUsedItems(StatisticsToolDataContainer.Storage.KnittingElements);
            DataCleaner.CleanupUnUsedItems(StatisticsToolDataContainer.Storage.YarnColorsFront);
            DataCleaner.CleanupUnUsedItems(StatisticsToolDataContainer.Storage.StitchLengths);
            DataCleaner.CleanupUnUsedItems(StatisticsToolDataContainer.Storage.YarnCarriers);

            // The type-specific cleanups follow the generic pass. All cleanup happens before any
            // percentage is computed, so removed items never count toward a total.
            DataCleaner.CleanupNeedleActions(StatisticsToolDataContainer.Storage.NeedleActions);
            DataCleaner.CleanupKnittingElements(StatisticsToolDataContainer.Storage.KnittingElements);
            DataCleaner.CleanupYarnColors(StatisticsToolDataContainer.Storage.YarnColorsFront);
            DataCleaner.CleanupStitchLengths(StatisticsToolDataContainer.Storage.StitchLengths);
            DataCleaner.CleanupPlatingOffsets(StatisticsToolDataContainer.Storage.PlatingOffset);
            DataCleaner.CleanupPresserFootData(StatisticsToolDataContainer.Storage.PresserFootWData);
            DataCleaner.CleanupPresserFootData(StatisticsToolDataContainer.Storage.PresserFootEData);
            DataCleaner.CleanupStitchLengthsWithNeedleActions(StatisticsToolDataContainer.Storage.StitchLengthWithNeedleActions);

            // Runs only when the storage flag is set. It comes after cleanup and before the
            // percentage pass, so whatever it records in KnittingElements is in place before
            // shares are computed.
            if (StatisticsToolDataContainer.Storage.CombineNeedleActionAndKnittingElements)
            {
                DataCollector.CountCompleteKnittingElements(
                     StatisticsToolDataContainer.Info.MinRow,
                     StatisticsToolDataContainer.Info.MaxRow,
                     StatisticsToolDataContainer.Storage.KnittingElements,
                     stateDataBase,
                     selectionInformation);
            }

            //Calculate percentage
            foreach (IStatisticsToolDataStorage.StatisticType type in Enum.GetValues(typeof(IStatisticsToolDataStorage.StatisticType)))
            {
                // Every StatisticType value is visited, so each enum member needs an arm in
                // GetItemsByType or this throws ArgumentOutOfRangeException. Each type is
                // normalized against its own total.
                CalculatePercentage(StatisticsToolDataContainer.Storage.GetItemsByType(type));
            }

            // Must follow the per-type pass, because it recomputes Percentage for needle actions
            // and knitting elements over their combined total and overwrites the separate shares.
            if (StatisticsToolDataContainer.Storage.CombineNeedleActionAndKnittingElements)
            {
                CombineNeedleActionsAndKnittingElements(StatisticsToolDataContainer.Storage.NeedleActions, 
                    StatisticsToolDataContainer.Storage.KnittingElements);
            }
        }

        /// <summary>
        /// Example: needle actions with counts 6 and 2 plus one knitting element with count 2 give
        /// a total of 10 and shares 0.6, 0.2 and 0.2, replacing the separate shares 0.75, 0.25 and
        /// 1.0.
        /// </summary>
        private void CombineNeedleActionsAndKnittingElements(
            Dictionary<SymbolId, IStatisticNeedleActionItem> storageNeedleActions, 
            Dictionary<KeKey16, IStatisticKnittingElementItem> storageKnittingElements)
        {
            List<IStatisticBaseItem> items = new List<IStatisticBaseItem>();
            items.AddRange(storageNeedleActions.Values);
            items.AddRange(storageKnittingElements.Values);
            CalculatePercentage(items);
        }

        public IStatisticsToolDataStorage GetDataStorage()
        {
            // Null until GetStatistics has run at least once.
            return StatisticsToolDataContainer != null ? StatisticsToolDataContainer.Storage : null;
        }

        /// <summary>
        /// Percentage is stored as a fraction, not scaled by 100: counts 3 and 1 give a total of 4
        /// and shares 0.75 and 0.25. An empty sequence assigns nothing, and if all counts are zero,
        /// 0/0 in double arithmetic sets NaN on each item. ToList fixes the items between summing
        /// and assigning.
        /// </summary>
        private static void CalculatePercentage(IEnumerable<IStatisticBaseItem> items)
        {
            var allItems = items.ToList();
            var totalSum =
                allItems.Sum(statisticTableBaseItem => statisticTableBaseItem.SumCount);

            foreach (var statisticTableBaseItem in allItems)
            {
                statisticTableBaseItem.Percentage = (double)statisticTableBaseItem.SumCount / totalSum;
            }
        }
    }
}
