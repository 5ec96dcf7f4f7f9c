using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Pattern span units of one source row that the row sorting keeps together: they are moved to
    /// a destination row as one piece. The row, knit row flag, carriage direction, jacquard key and
    /// racking are those of the units (the units of one bound span come from one source row with
    /// one carriage direction); the span reaches from the leftmost start to the rightmost end of
    /// the units.
    /// </summary>
    public class BindedPatternSpan
    {
        /// <summary>
        /// The units in the order they were added.
        /// </summary>
        public List<PatternSpanUnit> PatternSpanUnitList { get; } = new List<PatternSpanUnit>();

        /// <summary>
        /// From the first needle of the leftmost unit to the last needle of the rightmost one.
        /// Empty while no unit has been added.
        /// </summary>
        public PhxSpan<int> Span { get; private set; } = PhxSpan<int>.Empty;

        /// <summary>
        /// Set once the span has been moved to its destination row.
        /// </summary>
        public bool IsMoved { get; set; }

        /// <summary>
        /// The side of a V-neck that the units' knit area lies on where a row knits two areas
        /// side by side (Left, then Right); Undefined for a single area.
        /// </summary>
        public KnittingPart SideOfVNeckStandardKnitting { get; set; }

        /// <summary>
        /// Needles the first unit is shifted by when it is copied to its destination row.
        /// </summary>
        public int CorrectionPosStart { get; set; }

        /// <summary>
        /// Needles the last unit is shortened by when it is copied to its destination row.
        /// </summary>
        public int CorrectionPosEnd { get; set; }

        /// <summary>
        /// Index of the source row of the units; -1 while no unit has been added.
        /// </summary>
        public int SrcRowIndex => PatternSpanUnitList.Count > 0 ? PatternSpanUnitList[0].SrcRowIndex : -1;

        public bool IsKnitRow => PatternSpanUnitList.Count > 0 && PatternSpanUnitList[0].IsKnitRow;

        public CarriageDirection? CarDir => PatternSpanUnitList.Count > 0 ? PatternSpanUnitList[0].CarDir : null;

        public ushort JacquardKey => PatternSpanUnitList.Count > 0 ? PatternSpanUnitList[0].JacquardKey : Key16.Empty.Key;

        public sbyte RackingValue => PatternSpanUnitList.Count > 0 ? PatternSpanUnitList[0].RackingValue : (sbyte)0;

        /// <summary>
        /// True when any unit is a multigauge span.
        /// </summary>
        public bool IsMultigauge => PatternSpanUnitList.Any(unit => unit.IsMultigauge);

        /// <summary>
        /// The yarn carrier colours of all units, each once.
        /// </summary>
        public IEnumerable<Key16> YcColorKeys => PatternSpanUnitList.SelectMany(unit => unit.YcColorKeys).Distinct();

        public void AddPatternSpanUnit(PatternSpanUnit unit)
        {
            int start = unit.Span.Start;
            int end = unit.Span.Start + unit.Span.Count;
            if (PatternSpanUnitList.Count > 0)
            {
                start = System.Math.Min(start, Span.Start);
                end = System.Math.Max(end, Span.Start + Span.Count);
            }

            PatternSpanUnitList.Add(unit);
            Span = new PhxSpan<int>(start, end - start);
        }

        /// <summary>
        /// Adds the units in their order; returns whether any unit was added.
        /// </summary>
        public bool AddRangePatternSpanUnits(IEnumerable<PatternSpanUnit> units)
        {
            bool added = false;
            foreach (PatternSpanUnit unit in units)
            {
                AddPatternSpanUnit(unit);
                added = true;
            }

            return added;
        }
    }
}
