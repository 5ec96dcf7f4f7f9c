/*
 * Keeps one dictionary per kind of statistic, each mapping a key value to the item that
 * accumulates its count and share. StatisticsTool's collectors fill these dictionaries row by row
 * and its cleaners prune them. GetItemsByType hands each table back by StatisticType so that
 * percentages can be computed generically. Every dictionary starts empty rather than null, so
 * collectors can add to any of them without setup.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;

namespace Phx.Components.Business
{
    public class StatisticsToolDataStorage : IStatisticsToolDataStorage
    {
        /// <summary>
        /// Returns the dictionary's live Values view, not a copy. Setting Percentage on the
        /// returned items therefore changes the stored items, and later additions to a dictionary
        /// show up in a view obtained earlier.
        /// </summary>
        public IEnumerable<IStatisticBaseItem> GetItemsByType(IStatisticsToolDataStorage.StatisticType type)
        {
            // The switch must name every StatisticType member, because StatisticsTool iterates all
            // enum values and an unmapped one falls to the default arm and throws.
            // StitchLengthFront maps to StitchLengths, which StatisticsTool fills from both the
            // front and the rear collector.
            return type switch
            {
                IStatisticsToolDataStorage.StatisticType.NeedleAction => NeedleActions.Values,
                IStatisticsToolDataStorage.StatisticType.TakeDownMain => TakeDownMains.Values,
                IStatisticsToolDataStorage.StatisticType.TakeDownAuxiliary => TakeDownAuxiliaries.Values,
                IStatisticsToolDataStorage.StatisticType.YarnColorFront => YarnColorsFront.Values,
                IStatisticsToolDataStorage.StatisticType.YarnColorRear => YarnColorsRear.Values,
                IStatisticsToolDataStorage.StatisticType.CarriageSpeed => CarriageSpeeds.Values,
                IStatisticsToolDataStorage.StatisticType.RackingCorrection => RackingCorrections.Values,
                IStatisticsToolDataStorage.StatisticType.StitchLengthFront => StitchLengths.Values,
                IStatisticsToolDataStorage.StatisticType.StitchLengthNeedleAction => StitchLengthWithNeedleActions.Values,
                IStatisticsToolDataStorage.StatisticType.PresserFootCorrection => PresserFootCorrections.Values,
                IStatisticsToolDataStorage.StatisticType.PresserFootWData => PresserFootWData.Values,
                IStatisticsToolDataStorage.StatisticType.PresserFootEData => PresserFootEData.Values,
                IStatisticsToolDataStorage.StatisticType.Fournisseur => Fournisseurs.Values,
                IStatisticsToolDataStorage.StatisticType.RackingValue => RackingValues.Values,
                IStatisticsToolDataStorage.StatisticType.Ydi => YarnCarrierStaggering.Values,
                IStatisticsToolDataStorage.StatisticType.Yci => YarnCarrierCorrection.Values,
                IStatisticsToolDataStorage.StatisticType.Ypi => PlatingOffset.Values,
                IStatisticsToolDataStorage.StatisticType.Ycs => YarnCarriers.Values,
                IStatisticsToolDataStorage.StatisticType.Cycle => CycleCounters.Values,
                IStatisticsToolDataStorage.StatisticType.CA => ColorArrangements.Values,
                IStatisticsToolDataStorage.StatisticType.MA => ModuleArrangements.Values,
                IStatisticsToolDataStorage.StatisticType.KnittingElement => KnittingElements.Values,
                _ => throw new ArgumentOutOfRangeException("type", type, null)
            };
        }

        /// <summary>
        /// Read by StatisticsTool after the rows are collected. When true, it counts complete
        /// knitting elements and then recomputes needle-action and knitting-element shares over one
        /// combined total.
        /// </summary>
        public bool CombineNeedleActionAndKnittingElements { get; set; }

        /// <summary>
        /// Keyed by SymbolId. Together with KnittingElements, this is the only pair of tables that
        /// can share a percentage denominator.
        /// </summary>
        public Dictionary<SymbolId, IStatisticNeedleActionItem> NeedleActions { get; set; } =
            new Dictionary<SymbolId, IStatisticNeedleActionItem>();

        public Dictionary<KeKey16, IStatisticKnittingElementItem> KnittingElements { get; set; } =
            new Dictionary<KeKey16, IStatisticKnittingElementItem>();

        /// <summary>
        /// Most row-level tables use Key16 keys and IStatisticTableBaseItem values. These are
        /// returned as IStatisticBaseItem, which gives the percentage pass its SumCount and
        /// Percentage.
        /// </summary>
        public Dictionary<Key16, IStatisticTableBaseItem> TakeDownMains { get; set; } = new Dictionary<Key16, IStatisticTableBaseItem>();

        public Dictionary<Key16, IStatisticYarnColorItem> YarnColorsFront { get; set; } =
            new Dictionary<Key16, IStatisticYarnColorItem>();

        public Dictionary<Key16, IStatisticYarnColorItem> YarnColorsRear { get; set; } =
            new Dictionary<Key16, IStatisticYarnColorItem>();

        public Dictionary<Key16, IStatisticTableBaseItem> CarriageSpeeds { get; set; } =
            new Dictionary<Key16, IStatisticTableBaseItem>();

        public Dictionary<Key16, IStatisticTableBaseItem> TakeDownAuxiliaries
        {
            get; set;
        } = new Dictionary<Key16, IStatisticTableBaseItem>();

        public Dictionary<Key16, IStatisticTableBaseItem> RackingCorrections { get; set; } =
            new Dictionary<Key16, IStatisticTableBaseItem>();

        /// <summary>
        /// Holds front and rear stitch lengths together and is returned for
        /// StatisticType.StitchLengthFront. It is pruned by both the generic and the stitch-length
        /// cleanup.
        /// </summary>
        public Dictionary<Key16, IStatisticStitchLengthItem> StitchLengths { get; set; } =
            new Dictionary<Key16, IStatisticStitchLengthItem>();

        /// <summary>
        /// Keyed by string, unlike the other tables. Both the front and rear collectors write here,
        /// and CleanupStitchLengthsWithNeedleActions prunes it.
        /// </summary>
        public Dictionary<string, IStatisticStitchLengthWithNeedleActionItem> StitchLengthWithNeedleActions { get; set; } =
            new Dictionary<string, IStatisticStitchLengthWithNeedleActionItem>();

        public Dictionary<Key16, IStatisticTableBaseItem> PresserFootCorrections { get; set; } =
            new Dictionary<Key16, IStatisticTableBaseItem>();

        /// <summary>
        /// Keyed by int rather than Key16, and pruned by the generic CleanupUnUsedItems pass.
        /// </summary>
        public Dictionary<int, IStatisticRackingValueItem> RackingValues { get; set; } =
            new Dictionary<int, IStatisticRackingValueItem>();

        /// <summary>
        /// Returned for StatisticType.Ydi.
        /// </summary>
        public Dictionary<Key16, IStatisticTableBaseItem> YarnCarrierStaggering { get; set; } =
            new Dictionary<Key16, IStatisticTableBaseItem>();

        /// <summary>
        /// Returned for StatisticType.Yci.
        /// </summary>
        public Dictionary<Key16, IStatisticTableBaseItem> YarnCarrierCorrection { get; set; } =
            new Dictionary<Key16, IStatisticTableBaseItem>();

        /// <summary>
        /// Returned for StatisticType.Ypi, and passed through both CleanupUnUsedItems and
        /// CleanupPlatingOffsets.
        /// </summary>
        public Dictionary<Key16, IStatisticTableBaseItem> PlatingOffset { get; set; } =
            new Dictionary<Key16, IStatisticTableBaseItem>();

        /// <summary>
        /// Returned for StatisticType.Ycs.
        /// </summary>
        public Dictionary<Key16, IStatisticYarnCarrierItem> YarnCarriers { get; set; } =
            new Dictionary<Key16, IStatisticYarnCarrierItem>();

        public Dictionary<Key16, IStatisticTableBaseItem> CycleCounters { get; set; } =
            new Dictionary<Key16, IStatisticTableBaseItem>();

        public Dictionary<Key16, IStatisticColorArrangementItem> ColorArrangements { get; set; } =
            new Dictionary<Key16, IStatisticColorArrangementItem>();

        public Dictionary<Key16, IStatisticModuleArrangementItem> ModuleArrangements { get; set; } =
            new Dictionary<Key16, IStatisticModuleArrangementItem>();

        /// <summary>
        /// W and E presser foot data are keyed by int and filled by separate collectors. Each is
        /// pruned by CleanupPresserFootData.
        /// </summary>
        public Dictionary<int, IStatisticPresserFootData> PresserFootWData { get; set; } =
            new Dictionary<int, IStatisticPresserFootData>();

        public Dictionary<int, IStatisticPresserFootData> PresserFootEData { get; set; } =
            new Dictionary<int, IStatisticPresserFootData>();

        /// <summary>
        /// Collected per row and given percentages, but StatisticsTool runs no cleanup on this
        /// table.
        /// </summary>
        public Dictionary<Key16, IStatisticTableBaseItem> Fournisseurs { get; set; } =
            new Dictionary<Key16, IStatisticTableBaseItem>();
    }
}
