/*
 * Holds rows of pattern span data and fills them from a TypedReader using a two-pass scheme.
 * First, CreateArray pre-creates every object of a type into the ImportArrays. Then each object's
 * Read fills its own fields, and ReadLink turns a stored array position into a reference to one of
 * those pre-created objects. LinkedYarnSegmentSpanRow sorts its spans by doubled column and chains
 * per-color data of the same color within the row. It also pairs spans that lie a fixed distance
 * apart on two parts. NASpanRow and PartSeparationRow are simpler lists, one with a cached needle
 * extent and one with a non-negative left shift applied to doubled separation columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Phx.Components.Infrastructure.SequentialIO;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Technic
{
    /// <summary>
    /// A row of LinkedYarnSegmentSpan objects in list order. FirstColorData enumerates
    /// firstColorDataOfRow, which stays null until CreatePerColorDataLinks runs, so enumerating it
    /// before that throws a NullReferenceException.
    /// </summary>
    public class LinkedYarnSegmentSpanRow : IEnumerable<LinkedYarnSegmentSpan>
    {
        private List<LinkedYarnSegmentSpan> spansOfRow;
        /// <summary>
        /// Built by CreatePerColorDataLinks. Maps a color index without subcolor to the first
        /// PerColorData of that color met in the row; later entries of the same color are reached
        /// through nextOfSameColorInSameRow.
        /// </summary>
        private Dictionary<int, LinkedYarnSegmentSpan.PerColorData> firstColorDataOfRow;
        /// <summary>
        /// Set by ReadVersionHeader while reading.
        /// </summary>
        internal int _ObjId;

        public IEnumerator<LinkedYarnSegmentSpan> GetEnumerator()
        {
          foreach(LinkedYarnSegmentSpan at in this.spansOfRow)
            yield return at;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal LinkedYarnSegmentSpanRow()
        {
            this.spansOfRow = new List<LinkedYarnSegmentSpan>();
        }

        internal void Read(TypedReader r, ImportArrays a)
        {
            int version;
            // Any version other than 1 falls through the switch, leaving the span list as the
            // constructor made it (empty).
            r.ReadVersionHeader(23511237, out version, out this._ObjId);
            switch (version)
            {
                case 1:
                    {// read your version data here

                        // The span list is rebuilt with the link count as capacity. Each entry is
                        // a link resolved by LinkedYarnSegmentSpan.ReadLink, so the span array in
                        // ImportArrays must already be created.
                        long nr = r.ReadLinkCount();
                        this.spansOfRow = new List<LinkedYarnSegmentSpan>((int)nr);
                        for (long e = 0; e < nr; e++)
                        {
                            LinkedYarnSegmentSpan yls = LinkedYarnSegmentSpan.ReadLink(r, a);
                            this.spansOfRow.Add(yls);
                        }
                        break;
                    }
            }
        }

        internal static LinkedYarnSegmentSpanRow ReadLink(TypedReader r, ImportArrays a)
        {
            // A negative position encodes a null link. Otherwise the position indexes
            // a.linkedYarnSegmentRows, which CreateArray must have filled before any link is read.
            long ri = r.ReadInt(); // read relative position in array and not the index!!
            if (ri < 0)
                return null;
            return a.linkedYarnSegmentRows[(int)ri];
        }

        internal static LinkedYarnSegmentSpanRow[] CreateArray(int nrOfElements)
        {
            // Every slot gets an empty row up front, so ReadLink can hand out references before
            // that row's own Read has run.
            LinkedYarnSegmentSpanRow[] ret = new LinkedYarnSegmentSpanRow[nrOfElements];
            for (int e = 0; e < ret.Length; e++)
                ret[e] = new LinkedYarnSegmentSpanRow();
            return ret;
        }

        internal void Add(LinkedYarnSegmentSpan span)
        {
            this.spansOfRow.Add(span);
        }

        /// <summary>
        /// Removes by list position and leaves per-color links and equivalence links already built
        /// untouched.
        /// </summary>
        internal void Remove(int atPosition)
        {
            this.spansOfRow.RemoveAt(atPosition);
        }

        internal int Length
        {
            get { return this.spansOfRow.Count; }
        }

        public int RowId { get; set; }

        internal LinkedYarnSegmentSpan this[int index]
        {
            get { return this.spansOfRow[index]; }
        }

        public IEnumerable<LinkedYarnSegmentSpan.PerColorData> FirstColorData
        {
            get 
            {
                foreach (var p in this.firstColorDataOfRow)
                    yield return p.Value;
            }
        }

        /// <summary>
        /// Orders spans by LeftColTimes2 ascending, breaking ties by RightColTimes2. For example,
        /// spans (4,10), (2,8), (4,6) become (2,8), (4,6), (4,10).
        /// </summary>
        internal void Sort()
        {
            this.spansOfRow.Sort((a, b) =>
                {
                    if (a.LeftColTimes2 - b.LeftColTimes2 != 0)
                        return a.LeftColTimes2 - b.LeftColTimes2;
                    return a.RightColTimes2 - b.RightColTimes2;
                }
            );
        }

        /// <summary>
        /// Walks spans in current list order, so after Sort each color chain runs by ascending left
        /// column. Example: span 1 holds colors A and B and span 2 holds A. The result is first[A]
        /// = A1 with A1.next = A2, and first[B] = B1. A fresh dictionary is built on every call.
        /// </summary>
        internal void CreatePerColorDataLinks()
        {
            var lastColorData = new Dictionary<int, LinkedYarnSegmentSpan.PerColorData>();
            this.firstColorDataOfRow = new Dictionary<int, LinkedYarnSegmentSpan.PerColorData>();
            foreach (LinkedYarnSegmentSpan span in this.spansOfRow)
                foreach (LinkedYarnSegmentSpan.PerColorData cData in span.dataPerColor)
                {
                    // Subcolors share one chain because the key drops the subcolor.
                    int colorIndex = cData.ExpandedColor.Color.ColorIndexWithoutSubcolor;
                    if (lastColorData.ContainsKey(colorIndex))
                    {
                        lastColorData[colorIndex].nextOfSameColorInSameRow = cData;
                        lastColorData[colorIndex] = cData;
                    }
                    else
                    {
                        this.firstColorDataOfRow.Add(colorIndex, cData);
                        lastColorData.Add(colorIndex, cData);
                    }
                }
        }

        /// <summary>
        /// Unequal span counts are reported once through HandleDifference. Otherwise spans are
        /// compared pairwise by position, so both rows must be in the same order.
        /// </summary>
        internal static void Chk4Differences(LinkedYarnSegmentSpanRow yNative, LinkedYarnSegmentSpanRow yManaged, bool doThrow, ref bool identical)
        {
            if (yNative.Length != yManaged.Length)
                DebugSupport.HandleDifference(doThrow, ref identical);
            else
            {
                for (int s = 0; s < yNative.spansOfRow.Count; s++)
                {
                    LinkedYarnSegmentSpan.Chk4Differences(yNative[s], yManaged[s], doThrow, ref identical, true);
                }
            }
        }

        #region Methode FindEquivalentSpans
        /// <summary>
        /// Erzeugt Links zwischen den Farbsegmenten, die auf beiden Arbeitsteilen äquivalent sind.
        /// </summary>
        /// <param name="distOfParts">Distanz der Arbeitsteile</param>
        /// <returns>Falls false Zuweisung nicht möglich.</returns>
        public bool FindEquivalentSpans(int distOfParts)
        {

            // Every earlier span and per-color equivalence link is cleared first, so links from a
            // previous call or a different distOfParts do not survive.
            bool ret = true;
            for (int spanIdx = 0; spanIdx < this.spansOfRow.Count; spanIdx++)
            {
                this.spansOfRow[spanIdx].equivalentSpanOfOtherPart = null;
                foreach (LinkedYarnSegmentSpan.PerColorData cData in this.spansOfRow[spanIdx].dataPerColor)
                    cData.equivalentPerColorDataOfOtherPart = null;
            }

            for (int spanIdx = 0; spanIdx < this.spansOfRow.Count; spanIdx++)
            {
                // Set here only when this span was already paired as the later partner of an
                // earlier span.
                if (this.spansOfRow[spanIdx].equivalentSpanOfOtherPart != null)
                    continue;

                LinkedYarnSegmentSpan lastSpan = this.spansOfRow[spanIdx];
                // Spans whose color is technic are neither matched nor counted as failures.
                if (lastSpan.Color.IsTechnic)
                    continue;

                bool foundEquivalentSpan = false;
                // Searches only later spans, taking the first whose left column equals this one's
                // plus distOfParts, in the same doubled units. For example, LeftColTimes2 10 with
                // distOfParts 40 looks for 50. Because only later indices are searched, a sorted
                // list is needed for a positive distance to find its partner.
                for (int laterSpanIdx = spanIdx + 1; laterSpanIdx < this.spansOfRow.Count; laterSpanIdx++)
                {
                    LinkedYarnSegmentSpan nextSpan = this.spansOfRow[laterSpanIdx];
                    if (nextSpan.LeftColTimes2 != lastSpan.LeftColTimes2 + distOfParts)
                        continue;

                    foundEquivalentSpan = true;
                    bool sameColors = true;
                    // A color-count mismatch makes the result false. The span stays unlinked, and
                    // since a span was found, the later check does not apply.
                    if (lastSpan.dataPerColor.Length != nextSpan.dataPerColor.Length)
                    {
                        ret = false;
                        break;
                    }

                    for (int c = 0; c < lastSpan.dataPerColor.Length; c++)
                    {
                        LinkedYarnSegmentSpan.PerColorData lastColData = lastSpan.dataPerColor[c];
                        LinkedYarnSegmentSpan.PerColorData nextColData = nextSpan.dataPerColor[c];
                        // A color slot matches when the index is equal, or both slots are technic,
                        // or both are magazine. Matching slots are linked both ways even when
                        // other slots of the same span differ.
                        if (lastColData.ExpandedColor.Color.ColorIndex == nextColData.ExpandedColor.Color.ColorIndex ||
                          (lastColData.ExpandedColor.Color.IsTechnic && nextColData.ExpandedColor.Color.IsTechnic) ||
                          (lastColData.ExpandedColor.Color.IsMagazin && nextColData.ExpandedColor.Color.IsMagazin))
                        {
                            lastColData.equivalentPerColorDataOfOtherPart = nextColData;
                            nextColData.equivalentPerColorDataOfOtherPart = lastColData;
                        }
                        else
                            sameColors = false;
                    }

                    // Spans are linked only if every slot matched and the earlier span is part 1
                    // and the later one part 2. Otherwise only the slot links remain, yet the
                    // result is not set to false.
                    if (sameColors && lastSpan.PartNumber == 1 && nextSpan.PartNumber == 2)
                    {
                        lastSpan.equivalentSpanOfOtherPart = nextSpan;
                        nextSpan.equivalentSpanOfOtherPart = lastSpan;
                    }
                    // Only the first span at the offset is examined.
                    break;
                }
                // A missing partner makes the result false, but the remaining spans are still
                // processed.
                if (!foundEquivalentSpan)
                    ret = false;
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// Uses &amp;= rather than &amp;&amp;, so CompareLinks runs on every span even after one
        /// fails.
        /// </summary>
        internal bool CompareLinks()
        {
            bool ret = true;
            for (int s = 0; s < this.spansOfRow.Count; s++)
                ret &= this.spansOfRow[s].CompareLinks();
            return ret;
        }
    }

    /// <summary>
    /// Caches machine values from the state data. If no machine data is found, the constructor
    /// returns early and fields keep their defaults (0, false, null). ClampPositions is set to null
    /// when its IsValid check fails, so readers must test for null. IsGrobMaschine is always false
    /// here.
    /// </summary>
    class MachineInfoCache
    {
        internal double needlesPerInch;
        internal int sysDistanceInch;
        internal bool IsGrobMaschine;
        internal ClampPositions ClampPositions;
        internal MachineInfoCache(IStateDataBase stateData, ITableRefYc currentYcTable)
        {
            IMachineData MachinePar = stateData.FindMachineData();
            if (MachinePar == null)
                return;
            // Picks the gauge element whose Id equals the machine's configured GaugeId.
            GaugeElement gaugeElement = GaugeDefinition.GaugeElements.Where(gI => gI.Id == MachinePar.Attrib.Gauges.GaugeId).FirstOrDefault();
            this.needlesPerInch = gaugeElement.NeedlesPerInch;
            // The cast to int drops any fractional part of SysDistance.
            this.sysDistanceInch = (int)MachinePar.Attrib.System.SysDistance;
            this.IsGrobMaschine = false;
            this.ClampPositions = new ClampPositions(stateData, currentYcTable);
            if (!this.ClampPositions.IsValid())
                this.ClampPositions = null;
        }
    }

    #region NASpan
    /// <summary>
    /// Immutable after construction; all three values are set once by the constructor.
    /// </summary>
    class NASpan
    {
        /// <summary>
        /// Zeilennummer des Spans
        /// </summary>
        internal readonly int RowNumber;

        /// <summary>
        /// Linke Spalte des Spans (Nadel)
        /// </summary>
        internal readonly int LeftCol;

        /// <summary>
        /// Rechte Spalte des Spans (Nadel)
        /// </summary>
        internal readonly int RightCol;

        public override string ToString()
        {
            return "(" + LeftCol.ToString() + "..." + RightCol.ToString() + ")";
        }

        internal NASpan(int rowNumber, int leftCol, int rightCol)
        {
            this.RowNumber = rowNumber;
            this.LeftCol = leftCol;
            this.RightCol = rightCol;
        }
    }
    #endregion

    #region NASpanRow
    /// <summary>
    /// Zeile mit NASpans.
    /// Z.B. fehlende Maschen in einer Zeile.
    /// </summary>
    class NASpanRow : IEnumerable<NASpan>
    {
        /// <summary>
        /// Cached extent of the row. int.MaxValue/int.MinValue mark an empty row, which ToString
        /// prints as "Empty" because left &gt; right.
        /// </summary>
        private List<NASpan> spansOfRow;
        private int leftNeedle;
        private int rightNeedle;

        public override string ToString()
        {
            if (this.leftNeedle <= this.rightNeedle)
                return "(" + this.leftNeedle.ToString() + "..." + this.rightNeedle.ToString() + ")";
            else return "Empty";
        }

        public IEnumerator<NASpan> GetEnumerator()
        {
            foreach (NASpan s in this.spansOfRow)
                yield return s;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal NASpanRow()
        {
            this.spansOfRow = new List<NASpan>();
            this.leftNeedle = int.MaxValue;
            this.rightNeedle = int.MinValue;
        }

        /// <summary>
        /// Left and Right are not recomputed here; they stay stale until UpdateBorders is called.
        /// </summary>
        internal void Add(NASpan span)
        {
            this.spansOfRow.Add(span);
            // no update !
        }

        internal int Length
        {
            get { return this.spansOfRow.Count; }
        }

        internal NASpan this[int index]
        {
            get { return this.spansOfRow[index]; }
        }

        internal int Left
        {
            get { return this.leftNeedle; }
        }

        internal int Right
        {
            get { return this.rightNeedle; }
        }

        /// <summary>
        /// Aktualisiert den Linken und rechten Rand im Bezug auf die NASpan in der Zeile
        /// </summary>
        internal void UpdateBorders()
        {
            // Recomputes the extent from scratch. For example, spans (5..9) and (2..6) give Left 2
            // and Right 9. An empty row gets back the empty markers.
            this.leftNeedle = int.MaxValue;
            this.rightNeedle = int.MinValue;
            foreach (NASpan sp in this.spansOfRow)
            {
                this.leftNeedle = Math.Min(this.leftNeedle, sp.LeftCol);
                this.rightNeedle = Math.Max(this.rightNeedle, sp.RightCol);
            }
        }
    }
    #endregion

    #region PartSeparation

    /// <summary>
    ///  ColTimes2 und PartNumber
    /// </summary>
    class PartSeparation
    {
        /// <summary>
        /// A separation column in doubled units, paired with a part number.
        /// </summary>
        internal int SeparationColumneTimes2;
        internal int SeparationPartNumber;

        internal int _ObjId;           // for reading


        internal PartSeparation(int columneTimes2, int partnumber)
        {
            this.SeparationColumneTimes2 = columneTimes2;
            this.SeparationPartNumber = partnumber;
        }

        internal PartSeparation() { }

        internal void Read(TypedReader r, ImportArrays a)
        {
            int version;
            // Only version 1 is read; other versions leave the fields at their defaults.
            r.ReadVersionHeader(46423534, out version, out this._ObjId);
            switch (version)
            {
                case 1:
                    {// read your version data here
                        r.Read(out this.SeparationColumneTimes2);
                        r.Read(out this.SeparationPartNumber);
                        break;
                    }
            }
        }

        internal static PartSeparation ReadLink(TypedReader r, ImportArrays a)
        {
            long ri = r.ReadInt(); // read relative position in array and not the index!!
            if (ri < 0)
                return null;
            return a.partSeparations[(int)ri];
        }

        internal static PartSeparation[] CreateArray(int nrOfElements)
        {
            PartSeparation[] ret = new PartSeparation[nrOfElements];
            for (int e = 0; e < ret.Length; e++)
                ret[e] = new PartSeparation();
            return ret;
        }

        /// <summary>
        /// Compares both fields and reports any difference as false without throwing.
        /// </summary>
        internal static bool DebugTraceDifferences(PartSeparation f1, PartSeparation f2)
        {
            bool ret = true;
            if (f1.SeparationColumneTimes2 != f2.SeparationColumneTimes2) ret = false;
            if (f1.SeparationPartNumber != f2.SeparationPartNumber) ret = false;
            return ret;
        }

        /// <summary>
        /// StackFrame(1, true) describes the caller, so the message names the calling method and,
        /// when debug symbols are present, its file and line.
        /// </summary>
        internal static void ThrowOnDifferences(PartSeparation f1, PartSeparation f2)
        {
            if (f1.SeparationColumneTimes2 != f2.SeparationColumneTimes2)
            {
                StackFrame currentFrame = new StackFrame(1, true);
                throw new Exception(currentFrame.GetMethod().Name + "(...)  File:" + currentFrame.GetFileName() + " Line:" + currentFrame.GetFileLineNumber());
            }
            if (f1.SeparationPartNumber != f2.SeparationPartNumber)
            {
                StackFrame currentFrame = new StackFrame(1, true);
                throw new Exception(currentFrame.GetMethod().Name + "(...)  File:" + currentFrame.GetFileName() + " Line:" + currentFrame.GetFileLineNumber());
            }
        }

        public override string ToString()
        {
            return "(" + SeparationColumneTimes2.ToString() + ":" + SeparationPartNumber.ToString() + ")";
        }
    }
    #endregion


    #region PartSeparationRow 

    class PartSeparationRow : IEnumerable<PartSeparation>
    {
        /// <summary>
        /// Separation entries in the order they were added or read.
        /// </summary>
        private List<PartSeparation> separations;
        private int _ObjId;
        /// <summary>
        /// Measured in single columns, while separation columns are doubled;
        /// GetShiftedColumneTimes2 therefore subtracts it twice.
        /// </summary>
        private int shiftLeftAmount;

        public IEnumerator<PartSeparation> GetEnumerator()
        {
            foreach (var i in this.separations)
                yield return i;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }


        internal PartSeparationRow()
        {
            this.separations = new List<PartSeparation>();
            this._ObjId = 0;
            this.shiftLeftAmount = 0;
        }
        internal static PartSeparationRow ReadLink(TypedReader r, ImportArrays a)
        {
            long ri = r.ReadInt(); // read relative position in array and not the index!!
            if (ri < 0)
                return null;
            return a.PartSeparationRows[(int)ri];
        }
        internal static PartSeparationRow[] CreateArray(int nrOfElements)
        {
            PartSeparationRow[] ret = new PartSeparationRow[nrOfElements];
            for (int e = 0; e < ret.Length; e++)
                ret[e] = new PartSeparationRow();
            return ret;
        }

        public int ShiftLeftAmount
        {
            get { return this.shiftLeftAmount; }
            // Negative values are clamped to 0. Read writes the field directly through out, so it
            // does not go through this clamp.
            set { this.shiftLeftAmount = Math.Max(value, 0); }
        }

        internal void Read(TypedReader r, ImportArrays a)
        {
            int version;
            r.ReadVersionHeader(4235323, out version, out this._ObjId);
            switch (version)
            {
                case 1:
                    {// read your version data here                        
                        // Order in the stream: shift amount, then link count, then one link per
                        // separation resolved from a.partSeparations.
                        r.Read(out this.shiftLeftAmount);

                        this.separations = new List<PartSeparation>();
                        long count = r.ReadLinkCount();
                        for (long e = 0; e < count; e++)
                            this.separations.Add(PartSeparation.ReadLink(r, a)); 
                        break;
                    }
            }
        }

        internal void Add(PartSeparation p)
        {
            this.separations.Add(p);
        }

        internal int Length
        {
            get { return this.separations.Count; }
        }

        internal PartSeparation this[int index]
        {
            get { return this.separations[index]; }
        }

        internal int GetPartNumber(int index)
        {
            return this.separations[index].SeparationPartNumber;
        }

        /// <summary>
        /// Original ColumneTimes2, ohne shiftLeftAmount
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        internal int GetColumneTimes2(int index)
        {
            return this.separations[index].SeparationColumneTimes2;
        }

        /// <summary>
        /// Zugehöriger ColumneTimes2, inklusive shiftLeftAmount
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        internal int GetShiftedColumneTimes2(int index)
        {
            // Example: SeparationColumneTimes2 30 with shiftLeftAmount 4 gives 30 - 8 = 22.
            return this.separations[index].SeparationColumneTimes2 - (shiftLeftAmount * 2);
        }

        /// <summary>
        /// Returns false at once on a shift or count mismatch. Otherwise it ANDs the element
        /// comparisons by position, so order matters.
        /// </summary>
        internal static bool DebugTraceDifferences(PartSeparationRow f1, PartSeparationRow f2)
        {
            bool ret = true;
            if (f1.shiftLeftAmount != f2.shiftLeftAmount)
            {
                return false;
            }
            if (f1.separations.Count != f2.separations.Count)
            {
                return false;
            }
            for (int i = 0; i < f1.separations.Count; i++)
            {
                ret &= PartSeparation.DebugTraceDifferences(f1.separations[i], f2.separations[i]);
            }
            return ret;
        }

        /// <summary>
        /// Checks in the same order as DebugTraceDifferences but throws at the first mismatch.
        /// </summary>
        internal static void ThrowOnDifferences(PartSeparationRow f1, PartSeparationRow f2)
        {
            if (f1.shiftLeftAmount != f2.shiftLeftAmount)
            {
                StackFrame currentFrame = new StackFrame(1, true);
                throw new Exception(currentFrame.GetMethod().Name + "(...)  File:" + currentFrame.GetFileName() + " Line:" + currentFrame.GetFileLineNumber());
            }
            if (f1.separations.Count != f2.separations.Count)
            {
                StackFrame currentFrame = new StackFrame(1, true);
                throw new Exception(currentFrame.GetMethod().Name + "(...)  File:" + currentFrame.GetFileName() + " Line:" + currentFrame.GetFileLineNumber());
            }
            for (int i = 0; i < f1.separations.Count; i++)
            {
                PartSeparation.ThrowOnDifferences(f1.separations[i], f2.separations[i]);
            }
        }

        /// <summary>
        /// For example, "SL: 2 (30:1) (60:2) ", with a trailing space after each part.
        /// </summary>
        public override string ToString()
        {
            string str = "SL: " + this.shiftLeftAmount.ToString() + " ";
            foreach (PartSeparation ps in this.separations)
            {
                str += ps.ToString() + " ";
            }
            return str;
        }
    }
    #endregion
}
