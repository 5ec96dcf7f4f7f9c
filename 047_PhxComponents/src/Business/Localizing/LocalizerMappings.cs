/*
 * Keeps one map per kind of keyed item, pairing a key from the source data with the key the same
 * item has in the target. The maps are readonly fields created with the localizer, so each
 * reference stays fixed while entries build up. One localizer therefore carries its mappings
 * across every call made on it, and a new localizer starts with all maps empty.
 */
using System.Collections.Generic;
using Phx.Components.Data;

namespace Phx.Components.Business.Localizing
{
    internal partial class Localizer : ILocalizer
    {
        // Source key -> target key of every item the Localize* methods have copied into or found in
        // the target so far; they rewrite the keys in the copied data through these maps, which
        // live as long as the localizer instance.

        private readonly Dictionary<Key16, Key16> _mappingCarriageSpeedKey = new();
        /// <summary>
        /// Each kind has its own map, so the same source key can stand for unrelated items of two
        /// kinds and map to different target keys without clashing.
        /// </summary>
        private readonly Dictionary<Key16, Key16> _mappingColorArrangeElementKey = new();
        private readonly Dictionary<Key16, Key16> _mappingColorKey = new();
        private readonly Dictionary<Key16, Key16> _mappingColumnCycleKey = new();
        private readonly Dictionary<Key16, Key16> _mappingCycleKey = new();
        private readonly Dictionary<Key16, Key16> _mappingFabricPieceKey = new();
        private readonly Dictionary<Key16, Key16> _mappingFormBorderColorKey = new();
        private readonly Dictionary<Key16, Key16> _mappingFormMarksKey = new();
        private readonly Dictionary<Key16, Key16> _mappingFormPieceKey = new();
        private readonly Dictionary<Key16, Key16> _mappingFormulaKey = new();
        private readonly Dictionary<Key16, Key16> _mappingGradingPointKey = new();
        private readonly Dictionary<Key16, Key16> _mappingJacquardKey = new();
        /// <summary>
        /// Unlike its neighbours this map is keyed and valued by KeKey16 rather than Key16, so it
        /// only accepts KeKey16 values, not the Key16 values the other maps hold.
        /// </summary>
        private readonly Dictionary<KeKey16, KeKey16> _mappingKnittingElementKey = new();
        private readonly Dictionary<Key16, Key16> _mappingKnittingRangeKey = new();
        private readonly Dictionary<Key16, Key16> _mappingMeasurementKey = new();
        private readonly Dictionary<Key16, Key16> _mappingModuleArrangeElementKey = new();
        private readonly Dictionary<Key16, Key16> _mappingNeedleBedDistanceKey = new();
        private readonly Dictionary<Key16, Key16> _mappingPatternElementKey = new();
        private readonly Dictionary<Key16, Key16> _mappingPresserFootCorrectionKey = new();
        private readonly Dictionary<Key16, Key16> _mappingRackingCorrectionKey = new();
        private readonly Dictionary<Key16, Key16> _mappingReclaimingKey = new();
        private readonly Dictionary<Key16, Key16> _mappingRowRangeMarkKey = new();
        private readonly Dictionary<Key16, Key16> _mappingRowSintralFunctionKey = new();
        private readonly Dictionary<Key16, Key16> _mappingSinglePatternGroupKey = new();
        private readonly Dictionary<Key16, Key16> _mappingSingleShapeKey = new();
        private readonly Dictionary<Key16, Key16> _mappingSintralPrintKey = new();
        private readonly Dictionary<Key16, Key16> _mappingStitchDensityKey = new();
        private readonly Dictionary<Key16, Key16> _mappingStitchLengthKey = new();
        /// <summary>
        /// Stitch lengths have two maps, and a key recorded in one is not seen in the other, so a
        /// lookup must use the map that matches the field being rewritten.
        /// </summary>
        private readonly Dictionary<Key16, Key16> _mappingStitchLengthSecondKey = new();
        private readonly Dictionary<Key16, Key16> _mappingTakeDownAuxiliaryKey = new();
        private readonly Dictionary<Key16, Key16> _mappingTakeDownMainKey = new();
        private readonly Dictionary<Key16, Key16> _mappingYciKey = new();
        private readonly Dictionary<Key16, Key16> _mappingYcliKey = new();
        private readonly Dictionary<Key16, Key16> _mappingYdiKey = new();
        private readonly Dictionary<Key16, Key16> _mappingYpiKey = new();
    }
}
