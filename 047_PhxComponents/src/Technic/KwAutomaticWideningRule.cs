/*
 * Holds the settings of one widening rule as public fields, most of them nullable: module type,
 * side, layers, carriage directions and knit flags for the greater and smaller rows, group and
 * rule numbers, and step limits.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic {
    /// <summary>
    /// Record equality compares every field, but the int[][] field is compared by array reference,
    /// not by its contents.
    /// </summary>
    record KwAutomaticWideningRule {
        public Data.PatternData.KnittingElements.ModuleSubTypes type;
        public CarriageDirection? dirRowGreater;
        public KwLayer? layerRowGreater;
        public KwLayer? layerRowSmaller;
        public AttribSide side;
        public int? minLayerChanged;
        public bool? isBorderOpen;
        public int? groupNr;
        public int ruleNr;
        public bool first;
        public bool hasMiddle;
        public int maxStep;
        public bool? rowGreaterKnits;
        public bool? rowSmallerKnits;
        public bool? shapeMiddleOpen;
        public bool? nextKnitRowDownIsOtherLayer;
        public CarriageDirection? dirNextKnitRowUpSameLayer;
        public int[][] layerSequenceRowGreater;
    }
}
