/*
 * Declares statistics storage made of one get-only dictionary per kind of statistic, plus
 * GetItemsByType. Most of the tables (16 of 22) are keyed by Key16, and the rest by SymbolId,
 * KeKey16, string or int. GetItemsByType takes a StatisticType from the nested enum and yields a
 * flat sequence of IStatisticBaseItem.
 */
using System.Collections;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    public interface IStatisticsToolDataStorage
    {
        bool CombineNeedleActionAndKnittingElements { get; }

        IEnumerable<IStatisticBaseItem> GetItemsByType(StatisticType type);

        /// <summary>
        /// Each dictionary property has no setter, so a caller cannot swap in another dictionary
        /// through this interface. The returned Dictionary type itself still exposes Add and
        /// Remove.
        /// </summary>
        Dictionary<SymbolId, IStatisticNeedleActionItem> NeedleActions { get; }
        Dictionary<KeKey16, IStatisticKnittingElementItem> KnittingElements { get; }
        Dictionary<Key16, IStatisticTableBaseItem> TakeDownMains { get; }
        Dictionary<Key16, IStatisticYarnColorItem> YarnColorsFront { get; }
        Dictionary<Key16, IStatisticYarnColorItem> YarnColorsRear { get; }
        Dictionary<Key16, IStatisticTableBaseItem> CarriageSpeeds { get; }
        Dictionary<Key16, IStatisticTableBaseItem> TakeDownAuxiliaries { get; }
        Dictionary<Key16, IStatisticTableBaseItem> RackingCorrections { get; }

        Dictionary<Key16, IStatisticStitchLengthItem> StitchLengths { get; }
        /// <summary>
        /// This is the only table keyed by string; every other statistic dictionary uses Key16,
        /// SymbolId, KeKey16 or int keys.
        /// </summary>
        Dictionary<string, IStatisticStitchLengthWithNeedleActionItem> StitchLengthWithNeedleActions { get; }
        Dictionary<Key16, IStatisticTableBaseItem> PresserFootCorrections { get; }
        Dictionary<int, IStatisticPresserFootData> PresserFootWData { get; }
        Dictionary<int, IStatisticPresserFootData> PresserFootEData { get; }
        Dictionary<int, IStatisticRackingValueItem> RackingValues { get; }

        Dictionary<Key16, IStatisticTableBaseItem> YarnCarrierStaggering { get; }
        Dictionary<Key16, IStatisticTableBaseItem> YarnCarrierCorrection { get; }
        Dictionary<Key16, IStatisticTableBaseItem> PlatingOffset { get; }
        Dictionary<Key16, IStatisticYarnCarrierItem> YarnCarriers { get; }
        Dictionary<Key16, IStatisticTableBaseItem> CycleCounters { get; }
        Dictionary<Key16, IStatisticTableBaseItem> Fournisseurs { get; }

        Dictionary<Key16, IStatisticColorArrangementItem> ColorArrangements { get; }
        Dictionary<Key16, IStatisticModuleArrangementItem> ModuleArrangements { get; }

        /// <summary>
        /// C# 8 and later allow an enum nested in an interface. The members take implicit values
        /// from 0 (NeedleAction) to 21 (Fournisseur), so inserting a member renumbers every member
        /// after it.
        /// </summary>
        public enum StatisticType
        {
            NeedleAction,
            KnittingElement,
            TakeDownMain,
            YarnColorFront,
            YarnColorRear,
            CarriageSpeed,
            TakeDownAuxiliary,
            RackingCorrection,
            StitchLengthFront,
            StitchLengthNeedleAction,
            PresserFootCorrection,
            PresserFootWData,
            PresserFootEData,
            RackingValue,
            Ydi,
            Yci,
            Ypi,
            Ycs,
            Cycle,
            CA,
            MA,
            Fournisseur
        }
    }
}
