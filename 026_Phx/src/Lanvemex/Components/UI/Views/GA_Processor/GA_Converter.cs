/*
 * Turns the row-by-row needle actions read through pa into a linked graph of loop, tuck and float
 * elements, then derives positions, grid lines and stacking layers for drawing. ConvertrowRange
 * runs the pipeline in a fixed order. Phase 1 replays each row against a skyline of per-bed,
 * per-column lists of what each needle holds, and snapshots that skyline into NC before the row so
 * a later call can restart there. Dropped elements are then unlinked, Y positions and grid points
 * computed, elements sharing an fdf index chained into float lines, and GA_Overlaps orders wales
 * and assigns Z layers. Each row's elements sit in a doubly linked list between the sentinels
 * FirstInRow[r] and LastInRow[r], and the row walks here rely on that. Arrays and fdf state are
 * allocated on first use and kept across calls, so rows outside the requested range are compared
 * or relinked rather than rebuilt.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.Interfaces;
using Phx.Components.UI.Views.Colors;
using Phx.Components.UI.Views.GA_Processor;
using Phx.Infrastructure.Graphics;
using Phx.Infrastructure.Log;
using Lanvemex.VmContainer.Pattern;
using Dalranix.Cps.FabricView;
using System;
using System.Collections.Generic;
using System.Drawing;
using static Phx.Components.UI.Views.GA_Processor.GA_KnittingElement;
using static Phx.Components.UI.Views.GA_Processor.GA_Types;

namespace Phx.Components.UI.Views.GA_Processor
{
    public class GA_Converter
    {
        /// <summary>
        /// Pairs a parameter U with a Z interval from MinZ to MaxZ; Set overwrites all three fields
        /// in one call.
        /// </summary>
        public struct ZRange
        {
            public float U;
            public int MinZ;
            public int MaxZ;

            public void Set(float u, int minZ, int maxZ)
            {
                this.U = u;
                this.MinZ = minZ;
                this.MaxZ = maxZ;
            }
        }

        // Konstanten für eine gegebene Struktur
        public int NumBeds;
        /// <summary>
        /// NumRows, NumCols and NumBeds are filled by pa.GetSizes in the constructor and again at
        /// the start of each ConvertrowRange. The arrays that InitSkylineAndStorage sizes from them
        /// are only allocated while still null, so they keep the dimensions of the first
        /// conversion.
        /// </summary>
        public int NumRows;
        public int NumCols;

        /// <summary>
        /// Sizes connectInsideRow and the per-needle buffers fdfIndexes, newKEs and newTucks in
        /// phase 1.
        /// </summary>
        protected int numFdfs;

        /// <summary>
        /// Set by pa.GetDimentsions; divides the raw ML values when loop lengths are computed, so a
        /// larger needle distance gives shorter loops in grid units.
        /// </summary>
        protected float needleDistance;

        /// <summary>
        /// Filled together with needleDistance by pa.GetDimentsions at the start of
        /// ConvertrowRange.
        /// </summary>
        public float BedDistance;

        /// <summary>
        /// Source of sizes, dimensions, fdf infos and rows. GetNextRow reads sequentially, so
        /// StartFromGivenRow must position it before each pass over rows, as ConvertrowRange does
        /// before phase 1 and before phase 2.
        /// </summary>
        protected IGA_PatternAccess pa;

        // Interne Arrays zum schrittweisen Aufbau des Musterdaten-Graphen
        protected GA_KnittingElementLoopOrTuckList[][] skyline;
        /// <summary>
        /// Allocated once as 4 beds by NumCols in InitSkylineAndStorage and kept for later
        /// conversions.
        /// </summary>
        protected GA_GridLine[,] headLines;

        /// <summary>
        /// Per-fdf state that ProcessRowPhase2 carries from element to element and from row to row
        /// to decide which elements become float neighbours.
        /// </summary>
        protected class LastFdfKEInfo
        {
            /// <summary>
            /// Carriage direction of the last row in which this fdf index produced elements; it
            /// picks which side of LastKEOfLastRow receives the link when a float continues into
            /// the next row.
            /// </summary>
            public CarriageDirection CDInLastRow;
            public GA_KnittingElementLoopTuckFloat LastKEOfLastRow;
            /// <summary>
            /// Null until the fdf index gets its first element in the current row; phase 2 only
            /// connects to the previous row while this is still null, so each row gets at most one
            /// cross-row float per fdf.
            /// </summary>
            public GA_KnittingElementLoopTuckFloat FirstKEOfthisRow;
            public GA_KnittingElementLoopTuckFloat LastKEOfThisRow;
            public GA_GridPoint FdfPoint;
            public GA_GridLine FdfLine;
            /// <summary>
            /// Set at the start of phase 2 from the row's fdf movements: ToCol when the carriage
            /// moves right, FromCol otherwise. Values below -10 or above NumCols+10 cut the chain
            /// at the end of the row when FdfPoint is set.
            /// </summary>
            public int LastFDFNeedlePosThisRow;

            /// <summary>
            /// Delegates to Init so a new instance starts in exactly the state a reset one has.
            /// </summary>
            public LastFdfKEInfo(CarriageDirection cd)
            {
                this.Init(cd);
            }

            public void Init(CarriageDirection cd)
            {
                this.CDInLastRow = cd;
                this.LastKEOfLastRow = null;
                this.FirstKEOfthisRow = null;
                this.LastKEOfThisRow = null;
                this.FdfPoint = null;
                this.FdfLine = null;
                this.LastFDFNeedlePosThisRow = 0;
            }
        }

        /// <summary>
        /// Table of LastFdfKEInfo entries with 65536 slots, one per ushort value. Slots are chosen
        /// by the Key16 main number of the key, not by the raw key, so keys whose main numbers
        /// match share one entry.
        /// </summary>
        protected class LastFdfKEInfos
        {
            private LastFdfKEInfo[] infos;

            public LastFdfKEInfos(int numFdfs)
            {
                this.infos = new LastFdfKEInfo[65536];
            }

            public LastFdfKEInfo this[int key]
            {
                get
                {
                    // The key is truncated to 16 bits first; for example 65537 is read as 1 before
                    // the main number is taken.
                    Key16 key16 = new Key16 { Key = (ushort)key };
                    // Slots that were never assigned return null, which ProcessRowPhase2 uses to
                    // detect an fdf index seen for the first time.
                    return this.infos[key16.GetColorKeyMainNumber()];
                }

                set
                {
                    Key16 key16 = new Key16 { Key = (ushort)key };
                    this.infos[key16.GetColorKeyMainNumber()] = value;
                }
            }
        }

        /// <summary>
        /// Created once by InitFdfInfos and not reset there, so the per-fdf chains survive from one
        /// ConvertrowRange to the next.
        /// </summary>
        protected LastFdfKEInfos lastFdfKEInfos;
        /// <summary>
        /// numUsedFdfs counts the filled prefix of usedFdfIndexes, which lists fdf indexes in the
        /// order phase 2 first met them, so the end-of-row pass visits only entries that exist.
        /// </summary>
        protected int numUsedFdfs;
        protected int[] usedFdfIndexes;

        /// <summary>
        /// Indexed by bed 0 to 3: beds 0 and 2 give RechteMasche, beds 1 and 3 give LinkeMasche.
        /// The type decides the slash test used for float lengths and Z ranges.
        /// </summary>
        protected KnittingElementType[] keTypeForMasche = new KnittingElementType[]
         {
            KnittingElementType.RechteMasche,
            KnittingElementType.LinkeMasche,
            KnittingElementType.RechteMasche,
            KnittingElementType.LinkeMasche
         };

        /// <summary>
        /// Same bed pattern as keTypeForMasche, for tucks: even beds give RechterFang, odd beds
        /// LinkerFang.
        /// </summary>
        protected KnittingElementType[] keTypeForFang = new KnittingElementType[]
        {
            KnittingElementType.RechterFang,
            KnittingElementType.LinkerFang,
            KnittingElementType.RechterFang,
            KnittingElementType.LinkerFang
        };

        /// <summary>
        /// A true entry makes AddKEsToSkyline and the transfer case append at the end of the
        /// destination needle list; false prepends. Beds 1 and 3 append, beds 0 and 2 prepend.
        /// </summary>
        protected bool[] transferToFrontOfList = new bool[]
        {
            false, true, false, true
        };

        protected bool[] bedIsFront = new bool[]
        {
            true, false, true, false
        };

        // Objekte des Graphen
        public GA_KnittingElement[] FirstInRow;
        /// <summary>
        /// FirstInRow and LastInRow hold one GA_KnittingElementRowEnd sentinel per row. Real
        /// elements lie strictly between them through NextInRow and PreviousInRow, and an empty row
        /// has FirstInRow[r].NextInRow equal to LastInRow[r].
        /// </summary>
        public GA_KnittingElement[] LastInRow;
        /// <summary>
        /// Carriage direction per row, written in phase 1 from RowInfo.CD; InsertKEIntoRowList and
        /// FindRightRightInRows use it to decide element order.
        /// </summary>
        public CarriageDirection[] CDInRow;
        /// <summary>
        /// Indexed [row][bed 0..3][column][] and filled by CopySkylineToNeedleCoverage with the
        /// elements held on each needle just before that row is knitted. Unused beds and empty
        /// columns stay null, and the row arrays are created in InitSkylineAndStorage.
        /// </summary>
        public GA_KnittingElementLoopTuckFloat[][][][] NC;

        /// <summary>
        /// Four entries per row from CalculateRackingDifferences; the Right row is often the same
        /// array instance as the Left row and only differs when the row's RackDiff[3] or
        /// RackDiff[4] amount is non-zero.
        /// </summary>
        public RackingDifferenz[][] RackingAmountOfRowLeft;
        public RackingDifferenz[][] RackingAmountOfRowRight;

        /// <summary>
        /// Replaced by a new GA_Overlaps on each ConvertrowRange; all wale and Z ordering steps run
        /// on it.
        /// </summary>
        public GA_Overlaps Overlaps;

        /// <summary>
        /// Only ever raised by UpdateHighestTagnumber, which never lowers it.
        /// </summary>
        public int HighestTagnumber;

        public float maxDestRow;

        /// <summary>
        /// Comes from GA_Overlaps.AssignWaleZValues and is stored before IncreaseAllLayers shifts
        /// every layer, so it does not include that shift.
        /// </summary>
        public int MaxZIndex;

        /// <summary>
        /// Set from GA_Overlaps.GetIntersectionCoordinates after wale Z values are assigned.
        /// </summary>
        public List<FloatVector2d> IntersectionCoordinates;

        // Hilfsarrays zum Laden einer Masche
        private int[] bedOrderLeft4;
        /// <summary>
        /// Bed visiting orders: the Right arrays ascend (0,1 or 0,1,2,3) and the Left arrays
        /// descend, so beds are walked in the direction of carriage travel.
        /// </summary>
        private int[] bedOrderRight4;
        private int[] bedOrderLeft2;
        private int[] bedOrderRight2;
        /// <summary>
        /// Indexed by the byte value of a transfer NeedleAction; the constructor sets four entries
        /// to beds 1, 0, 3 and 2 and leaves the rest at 0.
        /// </summary>
        private int[] transferDestinationBed;
        /// <summary>
        /// Per fdf index flag copied from FdfInfo.ConnectInsideRow; it allows phase 2 to link
        /// across large column gaps and to the previous row.
        /// </summary>
        private bool[] connectInsideRow;

        /// <summary>
        /// Only reads the sizes and fills the bed-order and transfer tables; the skyline, row
        /// lists, NC and fdf state are allocated later by ConvertrowRange.
        /// </summary>
        public GA_Converter(IGA_PatternAccess patAccess)
        {
            this.pa = patAccess;

            // Konstanten für die aktuelle Struktur ermitteln
            pa.GetSizes(out NumRows, out NumCols, out NumBeds, out numFdfs);

            // Hilfsarrays initialisieren
            this.bedOrderLeft4 = new int[4];
            this.bedOrderRight4 = new int[4];
            this.bedOrderLeft2 = new int[2];
            this.bedOrderRight2 = new int[2];

            for (int i = 0; i < 4; i++)
            {
                this.bedOrderRight4[i] = i;
            }

            for (int i = 0; i < 4; i++)
            {
                // Reverses the index: i = 0 gives bed 3 and i = 3 gives bed 0.
                this.bedOrderLeft4[i] = 4 - i - 1;
            }

            for (int i = 0; i < 2; i++)
            {
                this.bedOrderRight2[i] = i;
            }

            for (int i = 0; i < 2; i++)
            {
                // Same reversal for two beds: i = 0 gives 1, i = 1 gives 0.
                this.bedOrderLeft2[i] = 2 - i - 1;
            }

            // Fifteen entries so that the byte value of each transfer action used in phase 1 is a
            // valid index.
            this.transferDestinationBed = new int[15];
            this.transferDestinationBed[5] = 1;
            this.transferDestinationBed[6] = 0;
            this.transferDestinationBed[11] = 3;
            this.transferDestinationBed[12] = 2;
        }

        /// <summary>
        /// Adds the same amount to HeadLayer of each element and to BaseLayer of each loop, so
        /// relative layer order is kept. ConvertrowRange passes max(1, -lowestTuckLayer); for a
        /// lowest tuck layer of -3 every layer rises by 3.
        /// </summary>
        public void IncreaseAllLayers(int numberToAdd)
        {
            foreach (GA_KnittingElementLoopTuckFloat ke in AllKEs())
            {
                ke.HeadLayer = ke.HeadLayer + numberToAdd;
                GA_KnittingElementLoop ke2 = ke as GA_KnittingElementLoop;
                if (ke2 != null)
                {
                    ke2.BaseLayer += numberToAdd;
                }
            }
        }

        /// <summary>
        /// Runs the per-row intersection search for rows 0 to NumRows-1 and only reports progress
        /// to the monitor.
        /// </summary>
        public void CalculateFloatLineIntersections(GA_ProgressMonitor monitor)
        {
            for (int row = 0; row < this.NumRows; ++row)
            {
                if (monitor != null)
                {
                    monitor.ProcessingRow = row;
                }
                CalculateFloatLineIntersections(row);
            }
        }

        /// <summary>
        /// For each long float leaving an element to a neighbour in the same row, walks every
        /// needle position strictly between the two ends in bed order, and records each crossing
        /// with a loop line found in NC for this row. Crossings are appended to the float's
        /// Intersections list in walk order, not by position along the line.
        /// </summary>
        public void CalculateFloatLineIntersections(int knitRow)
        {
            foreach (GA_KnittingElementLoopTuckFloat stich in AllKEsInRow(knitRow))
            {
                if (stich.RightFloatLine != null)
                {
                    GA_GridLine line = stich.RightFloatLine; // Alle Linien gehören der linken Masche
                    GA_KnittingElementLoopTuckFloat rightStich = stich.RightNeighbor;
                    // Short connection floats and floats to a neighbour in another row are
                    // skipped, so they get no intersections and AssignLineZValues leaves them
                    // untouched.
                    if (((line.Flags & GA_GridLine.GridLineFlags.IsShortConnectionFloat) == 0) && (stich.KnitRow == rightStich.KnitRow))
                    {
                        Int16 linkeMascheCol = stich.KnitCol;
                        int leftBed = stich.Bed;
                        int rechteMascheCol = rightStich.KnitCol;
                        int rightBed = rightStich.Bed;
                        // The walk uses the right-going two-bed order whatever the carriage
                        // direction, so within a column bed 0 is visited before bed 1.
                        int[] bedOrder = bedOrderRight2;

                        // Subtracting each bed's racking amount puts both ends on one unracked
                        // column axis; the body adds the amount back for each bed visited to index
                        // NC.
                        int colIndex = linkeMascheCol - this.RackingAmountOfRowLeft[knitRow][leftBed].Amount;
                        int endColIndex = rechteMascheCol - this.RackingAmountOfRowLeft[knitRow][rightBed].Amount;

                        // Finds where the start and end beds sit in bedOrder; a bed outside 0 and
                        // 1 leaves its index at -1.
                        int iterBedIndex = -1;
                        int endBedIndex = -1;
                        for (int i = 0; i < 2; i++)
                        {
                            if (bedOrder[i] == leftBed)
                                iterBedIndex = i;
                            if (bedOrder[i] == rightBed)
                                endBedIndex = i;
                        }
                        // Steps once past the starting element. With the start on bed 1 at column
                        // 5 the index wraps to 0 and the walk starts at bed 0, column 6; with the
                        // start on bed 0 it starts at bed 1 in the same column.
                        if (++iterBedIndex >= bedOrder.Length)
                        {
                            iterBedIndex = 0;
                            colIndex++;
                        }
                        int bed = bedOrder[iterBedIndex];

                        GA_KnittingElementLoopTuckFloat[][][] ncRow = this.NC[knitRow];
                        if (ncRow != null)
                        {
                            // The float segment runs from the second endpoint of stich to the
                            // first endpoint of rightStich.
                            stich.GetFloatEndpoints(out _, out FloatVector2d start);
                            rightStich.GetFloatEndpoints(out FloatVector2d end, out _);


                            // Continues while the column is below the end column, or the bed index
                            // is below the end bed's index. From bed 0 at column 5 to bed 0 at
                            // column 7 it visits (bed 1, col 5), (bed 0, col 6) and (bed 1, col
                            // 6), then stops.
                            while (colIndex < endColIndex || iterBedIndex < endBedIndex)
                            {
                                GA_KnittingElementLoopTuckFloat[][] bedNA = ncRow[bed];
                                if (bedNA != null)
                                {
                                    int index = colIndex + this.RackingAmountOfRowLeft[knitRow][bed].Amount;
                                    GA_KnittingElementLoopTuckFloat[] colNA = null;
                                    // Racked positions outside the bed's column array are skipped
                                    // rather than clamped.
                                    if ((index >= 0) && (index < bedNA.Length))
                                    {
                                        colNA = bedNA[index];
                                    }

                                    if (colNA != null)
                                    {
                                        foreach (GA_KnittingElementLoopTuckFloat ke in colNA)
                                        {
                                            // Only loops that already have a line are tested; U1
                                            // and U2 from CalculateIntersection are stored on the
                                            // intersection, and AssignLineZValues later reads U1
                                            // as the position along the float.
                                            if ((ke is GA_KnittingElementLoop keMasche) && (keMasche.Line != null) &&
                                                GA_OrderGrid.CalculateIntersection(start, end, keMasche.Line.P1.Pos, keMasche.Line.P2.Pos, out float u1, out float u2))
                                            {
                                                // The fourth constructor argument is true only for
                                                // crossings with loops on bed 0.
                                                bool l2LeftSide = bed > 0;
                                                GA_Intersection intersection = new GA_Intersection(null, line, keMasche.Line, !l2LeftSide);
                                                intersection.U1 = u1;
                                                intersection.U2 = u2;
                                                line.Intersections.AddLast(intersection);
                                            }
                                        }
                                    }
                                }
                                if (++iterBedIndex >= bedOrder.Length)
                                {
                                    iterBedIndex = 0;
                                    colIndex++;
                                }
                                bed = bedOrder[iterBedIndex];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each float with intersections, walks them in list order while keeping an allowed Z
        /// interval from curZ to curMaxZ, and writes a ZInfo breakpoint wherever the interval must
        /// jump. The breakpoints are then clamped away from the ends, sorted, deduplicated and
        /// stored as the line's ZInfoTable; lines with fewer than two breakpoints get none.
        /// </summary>
        public void AssignLineZValues(GA_ProgressMonitor monitor)
        {
            for (int knitRow = 0; knitRow < this.NumRows; ++knitRow)
            {
                if (monitor != null)
                {
                    monitor.ProcessingRow = knitRow;
                }
                List<GA_GridLine.ZInfo> zValues = new List<GA_GridLine.ZInfo>();

                foreach (GA_KnittingElementLoopTuckFloat stich in AllKEsInRow(knitRow))
                {
                    if (stich.RightFloatLine != null && stich.RightFloatLine.Intersections != null && stich.RightFloatLine.Intersections.First != null)
                    {
                        zValues.Clear();
                        GA_GridLine line = stich.RightFloatLine; // Alle Linien gehören der linken Masche
                        float lineLength = line.MaxLength;
                        // A quarter unit of length expressed as a fraction of the line: for
                        // MaxLength 2 the step is 0.125. Breakpoints are placed this far before or
                        // after a crossing.
                        float uDelta = 0.25f / lineLength;
                        float lastU = uDelta;
                        int curZ = 0;
                        int curMaxZ = int.MaxValue;
                        GA_KnittingElementLoop loopMe = stich as GA_KnittingElementLoop;
                        // Both branches start with curZ equal to curMaxZ, taken from BaseLayer for
                        // loops and HeadLayer otherwise, so the float begins at exactly the layer
                        // of its left element.
                        if ((stich.Typ == KnittingElementType.LinkeMasche) || (stich.Typ == KnittingElementType.LinkerFang))
                        {
                            if (loopMe != null)
                            {
                                curZ = loopMe.BaseLayer;
                            }
                            else
                            {
                                curZ = stich.HeadLayer;
                            }
                            curMaxZ = curZ;
                        }
                        else
                        {
                            if (loopMe != null)
                            {
                                curMaxZ = loopMe.BaseLayer;
                            }
                            else
                            {
                                curMaxZ = stich.HeadLayer;
                            }
                            curZ = curMaxZ;
                        }
                        foreach (GA_Intersection intersection in line.Intersections)
                        {
                            GA_KnittingElementLoop other = intersection.L2.Loop;
                            int otherHeadLayer = other.HeadLayer;
                            int otherBaseLayer = other.BaseLayer;
                            // The crossing loop lies on top, so the float must stay below the
                            // loop's lowest layer, one lower again for LinkeMasche and LinkerFang.
                            if (intersection.L2IsTop)
                            {
                                int otherMinLayer = Math.Min(otherHeadLayer, otherBaseLayer);
                                if ((other.Typ == KnittingElementType.LinkeMasche) || (other.Typ == KnittingElementType.LinkerFang))
                                {
                                    otherMinLayer -= 1;
                                }
                                // If the float is already above that limit, the current segment
                                // ends just before the crossing and a new one starts with range 0
                                // to the limit. Example: curZ 3, other layers 2 and 4, type
                                // RechteMasche gives limit 2, so ZInfo(3, U1 - uDelta) is written
                                // and the range becomes 0 to 2.
                                if (otherMinLayer < curZ)
                                {
                                    // Der aktuelle Z-Bereich wird mit dieser Masche unterbrochen.
                                    lastU = Math.Max(lastU, intersection.U1 - uDelta);
                                    var zi = new GA_GridLine.ZInfo();
                                    zi.ZIndex = curZ;
                                    zi.UValue = lastU;
                                    zValues.Add(zi);

                                    curZ = 0;
                                    curMaxZ = otherMinLayer;
                                }
                                else
                                {
                                    // Otherwise the float passes under without a break and only
                                    // its upper bound shrinks.
                                    lastU = Math.Max(lastU, intersection.U1 + uDelta);
                                    curMaxZ = Math.Min(curMaxZ, otherMinLayer);
                                }
                            }
                            else // Schnitt links von stich
                            {
                                // The crossing loop lies underneath, so the float must stay above
                                // the loop's highest layer, one higher again for RechteMasche and
                                // RechterFang.
                                int otherMaxLayer = Math.Max(otherHeadLayer, otherBaseLayer);
                                if ((other.Typ == KnittingElementType.RechteMasche) || (other.Typ == KnittingElementType.RechterFang))
                                {
                                    otherMaxLayer += 1;
                                }
                                // If that exceeds the current upper bound, the segment ends before
                                // the crossing and a new one starts at the limit with no upper
                                // bound; otherwise only the lower bound rises.
                                if (otherMaxLayer > curMaxZ)
                                {
                                    lastU = Math.Max(lastU, intersection.U1 - uDelta);
                                    var zi = new GA_GridLine.ZInfo();
                                    zi.ZIndex = curZ;
                                    zi.UValue = lastU;
                                    zValues.Add(zi);

                                    curZ = otherMaxLayer;
                                    curMaxZ = Int32.MaxValue;
                                }
                                else
                                {
                                    lastU = Math.Max(lastU, intersection.U1 + uDelta);
                                    curZ = Math.Max(curZ, otherMaxLayer);
                                }
                            }
                        }
                        // At the right end, the neighbour's BaseLayer for loops or HeadLayer
                        // otherwise is checked against the final interval; if it falls outside, a
                        // last breakpoint is written just before U = 1.
                        GA_KnittingElementLoopTuckFloat rightKE = stich.RightNeighbor;
                        GA_KnittingElementLoop rightLoopKE = rightKE as GA_KnittingElementLoop;
                        if ((rightKE.Typ == KnittingElementType.LinkeMasche) || (rightKE.Typ == KnittingElementType.LinkerFang))
                        {
                            int zOfRightKE = rightLoopKE != null ? rightLoopKE.BaseLayer : rightKE.HeadLayer;
                            if ((zOfRightKE < curZ) || (zOfRightKE > curMaxZ))
                            {
                                lastU = Math.Max(lastU, 1f - uDelta);
                                var zi = new GA_GridLine.ZInfo();
                                zi.ZIndex = curZ;
                                zi.UValue = lastU;
                                zValues.Add(zi);
                            }
                        }
                        else
                        {
                            int zOfRightKE = rightLoopKE != null ? rightLoopKE.BaseLayer : rightKE.HeadLayer;
                            if ((zOfRightKE < curZ) || (zOfRightKE > curMaxZ))
                            {
                                lastU = Math.Max(lastU, 1f - uDelta);
                                var zi = new GA_GridLine.ZInfo();
                                zi.ZIndex = curZ;
                                zi.UValue = lastU;
                                zValues.Add(zi);
                            }
                        }
                        float maxLen = stich.RightFloatLine.MaxLength;
                        // Only lines longer than half a unit get a table. Each U is clamped to
                        // [0.5 / length, 1 - 0.5 / length]; for length 4 that is [0.125, 0.875].
                        if ((zValues.Count > 0) && (maxLen > 0.5f))
                        {
                            float minUDelta = 0.5f / maxLen;
                            for (int i = 0; i < zValues.Count; ++i)
                            {
                                if (zValues[i].UValue < minUDelta)
                                {
                                    GA_GridLine.ZInfo zi = new GA_GridLine.ZInfo();
                                    zi.ZIndex = zValues[i].ZIndex;
                                    zi.UValue = minUDelta;
                                    zValues[i] = zi;
                                }
                                else if (zValues[i].UValue > 1f - minUDelta)
                                {
                                    GA_GridLine.ZInfo zi = new GA_GridLine.ZInfo();
                                    zi.ZIndex = zValues[i].ZIndex;
                                    zi.UValue = 1f - minUDelta;
                                    zValues[i] = zi;
                                }
                            }
                            // Breakpoints were collected in crossing order, so they are sorted by
                            // U here before being stored.
                            zValues.Sort((a, b) => (a.UValue.CompareTo(b.UValue)));
                            int index = 0;
                            // Of two neighbouring entries with the same U after sorting, the one
                            // at the lower index is removed and the later one kept.
                            while (index < zValues.Count - 1)
                            {
                                if (zValues[index].UValue == zValues[index + 1].UValue)
                                {
                                    zValues.RemoveAt(index);
                                }
                                else
                                {
                                    index++;
                                }
                            }
                            // A single breakpoint carries no change of Z along the line, so it is
                            // discarded and the table set to null.
                            if (zValues.Count > 1)
                            {
                                stich.RightFloatLine.ZInfoTable = new GA_GridLine.ZInfo[zValues.Count];
                                zValues.CopyTo(stich.RightFloatLine.ZInfoTable);
                            }
                            else
                            {
                                stich.RightFloatLine.ZInfoTable = null;
                            }
                        }
                        else
                        {
                            stich.RightFloatLine.ZInfoTable = null;
                        }
                        zValues.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// For each loop, walks its LowerNeighbors from last to first and gives each tuck a head
        /// layer one below the element that follows it in the array; a tuck in the last slot gets
        /// 0. Example: [loop with layer 5, tuck, tuck] gives the tucks 0 and -1. Returns the lowest
        /// head layer seen.
        /// </summary>
        public int AssignTuckTopZValues(GA_ProgressMonitor monitor)
        {
            // Starts at 0, so the result is never positive; ConvertrowRange negates it to lift all
            // layers to at least zero.
            int lowestHeadLayer = 0;
            for (int row = 0; row < NumRows; ++row)
            {
                if (monitor != null)
                {
                    monitor.ProcessingRow = row;
                }
                GA_KnittingElement ke = FirstInRow[row];
                GA_KnittingElement lastKE = LastInRow[row];
                if (ke.NextInRow != lastKE)
                {
                    ke = ke.NextInRow;
                    while (ke != lastKE)
                    {
                        var loopKE = ke as GA_KnittingElementLoop;
                        if ((loopKE != null) && (loopKE.LowerNeighbors != null))
                        {
                            // Start value for the last array entry, so that entry's tuck ends up
                            // at layer 0.
                            int lastHeadLayer = 1;
                            for (int i = loopKE.LowerNeighbors.Length - 1; i >= 0; --i)
                            {
                                var lowerNeighbor = loopKE.LowerNeighbors[i];
                                var neighborTuck = lowerNeighbor as GA_KnittingElementTuck;
                                // Aktualisieren, damit die +2/-2 Berechnung beim Hindurchfädeln an den richtigen Start-Wert anschliesst.
                                if (neighborTuck != null)
                                {
                                    neighborTuck.HeadLayer = lastHeadLayer - 1;
                                }
                                lastHeadLayer = lowerNeighbor.HeadLayer;
                                lowestHeadLayer = Math.Min(lowestHeadLayer, lastHeadLayer);
                            }
                        }
                        ke = ke.NextInRow;
                    }
                }
            }
            return lowestHeadLayer;
        }

        /// <summary>
        /// Raises HighestTagnumber to the largest TagNumber found on any head point and any loop
        /// base point; it must run after tag numbers are assigned and never lowers the stored
        /// value.
        /// </summary>
        public void UpdateHighestTagnumber()
        {
            foreach (GA_KnittingElementLoopTuckFloat ke in AllKEs())
            {
                if (ke != null)
                {
                    this.HighestTagnumber = Math.Max(this.HighestTagnumber, ke.HeadPoint.TagNumber);
                    GA_KnittingElementLoop loop = ke as GA_KnittingElementLoop;
                    if (loop != null)
                    {
                        this.HighestTagnumber = Math.Max(this.HighestTagnumber, loop.BasePoint.TagNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the per-element overload to every non-null element of every row.
        /// </summary>
        public void SetLineTorsionRelationsAndTagNumber()
        {
            foreach (GA_KnittingElementLoopTuckFloat ke in AllKEs())
            {
                if (ke != null)
                {
                    this.SetLineTorsionRelationsAndTagNumber(ke);
                }
            }
        }

        /// <summary>
        /// For a loop with a short float on either side, records on the loop line which float meets
        /// it at the end equal to BasePoint, and on the float which loop line meets it there. It
        /// then sets tag numbers from the truncated Y of the points' NewPos.
        /// </summary>
        public void SetLineTorsionRelationsAndTagNumber(GA_KnittingElementLoopTuckFloat ke)
        {
            var loop = ke as GA_KnittingElementLoop;
            if (loop != null)
            {
                if ((loop.LeftFloatLine != null) && (loop.LeftFloatLine.Flags & GA_GridLine.GridLineFlags.IsShortConnectionFloat) != 0)
                {
                    // Die Verbindung zum linken Float ist kurz. Lange Floate interessieren uns nicht.
                    // Lange Floats dürfen nicht einfach als parallel angesehen werden, weil sie bei verstrickten Maschen länger als 1.5 Schritte sind.
                    if (loop.BasePoint == loop.Line.P1)
                    {
                        loop.Line.LeftLineAtP1 = loop.LeftFloatLine;
                    }
                    else if (loop.BasePoint == loop.Line.P2)
                    {
                        loop.Line.LeftLineAtP2 = loop.LeftFloatLine;
                    }
                    // The float side uses the same test against its own ends; if BasePoint is
                    // neither end of a line, that line gets no entry.
                    if (loop.BasePoint == loop.LeftFloatLine.P1)
                    {
                        loop.LeftFloatLine.RightLineAtP1 = loop.Line;
                    }
                    else if (loop.BasePoint == loop.LeftFloatLine.P2)
                    {
                        loop.LeftFloatLine.RightLineAtP2 = loop.Line;
                    }
                }
                if ((loop.RightFloatLine != null) && (loop.RightFloatLine.Flags & GA_GridLine.GridLineFlags.IsShortConnectionFloat) != 0)
                {
                    // Die Verbindung zum rechten Float ist kurz. Lange Floate interessieren uns nicht.
                    // Lange Floats dürfen nicht einfach als parallel angesehen werden, weil sie bei verstrickten Maschen länger als 1.5 Schritte sind.
                    if (loop.BasePoint == loop.Line.P1)
                    {
                        loop.Line.RightLineAtP1 = loop.RightFloatLine;
                    }
                    else if (loop.BasePoint == loop.Line.P2)
                    {
                        loop.Line.RightLineAtP2 = loop.RightFloatLine;
                    }
                    if (loop.BasePoint == loop.RightFloatLine.P1)
                    {
                        loop.RightFloatLine.LeftLineAtP1 = loop.Line;
                    }
                    else if (loop.BasePoint == loop.RightFloatLine.P2)
                    {
                        loop.RightFloatLine.LeftLineAtP2 = loop.Line;
                    }
                }

                // Truncates toward zero: a Y of 7.8 gives tag 7. A head point is only tagged when
                // no loop sits above, because otherwise it is the upper loop's BasePoint and
                // receives its tag from that loop.
                loop.BasePoint.TagNumber = (int)loop.BasePoint.NewPos.Y;
                if (loop.UpperNeighbor == null)
                {
                    loop.HeadPoint.TagNumber = (int)loop.HeadPoint.NewPos.Y;
                }
            }
        }

        /// <summary>
        /// Rebuilds the graph for rows fromRow to toRow and whatever later rows it changes, then
        /// recomputes positions, links, wales and layers for the whole structure. Returns true in
        /// every path shown, and reports through firstRowToReload and lastRowToReload which rows a
        /// display must refresh.
        /// </summary>
        public bool ConvertrowRange(GA_ProgressMonitor monitor, GA_DisplayParameters dispParams, int fromRow, int toRow, out int firstRowToReload, out int lastRowToReload)
        {
            // Quarter of this width becomes the control point offset in
            // CalculateBaseControlPoints.
            float loopWidth = dispParams.LoopWidth;
            // Einstellungen aus dispParam übernehmen
            bool dropLoops = !dispParams.showDroppedStiches;

            // Sizes are reread on each call before the range is clamped against NumRows.
            pa.GetSizes(out NumRows, out NumCols, out NumBeds, out numFdfs);

            // Clamps the range to existing rows; if fromRow then exceeds toRow, no row is rebuilt
            // and later rows are only matched.
            if (fromRow < 0)
            {
                fromRow = 0;
            }
            if (toRow > NumRows - 1)
            {
                toRow = NumRows - 1;
            }

            pa.GetDimentsions(out needleDistance, out BedDistance);
            // Allocation must precede ClearUpdateRange and the skyline copy, which index the row
            // lists, skyline and NC.
            InitSkylineAndStorage();
            InitFdfInfos();
            // One RowInfo is reused for all rows and filled by reference through GetNextRow.
            RowInfo curRowInfo = RowInfo.EmptyRowInfo();

            // Bereich der geänderten Daten löschen
            // Abwerfen muss ein- oder ausgeschaltet werden
            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.Process_StichData;
            }
            // Unlinks every element of the rows being rebuilt and empties their row lists, from
            // toRow down to fromRow.
            ClearUpdateRange(fromRow, toRow);
            // Restores the needle contents as they were just before fromRow was knitted, from the
            // NC snapshot that the previous conversion stored for that row.
            CopySkylineFormNeedleCoverage(fromRow);
            // Maschen müssen tiefer gerutscht sein, und darum wieder hochgezogen werden.
            int firstRowWithUndrop = UndropLoopsOnSkyline(fromRow);

            // Positions pa so the next GetNextRow returns row fromRow, matching the loop start
            // below.
            pa.StartFromGivenRow(fromRow);
            // Stays at the last row unless the loop below stops early.
            int lastChangedRow = NumRows - 1;

            int row = fromRow;
            for (; row < NumRows; ++row)
            {
                // Abbruch, wenn alles an Maschenbestand und Maschenzustand unverändert ist.
                if (row > toRow)
                {
                    // Checked before the row is processed: once a row past toRow is entered with
                    // the same needle contents as last time, the following rows would come out
                    // identical, so processing stops there.
                    if (SkylineIsEqualToNeedleCoverage(row))
                    {
                        lastChangedRow = row;
                        break;
                    }
                }

                // The row's carriage direction is stored first because later row-order decisions
                // read CDInRow.
                pa.GetNextRow(ref curRowInfo);
                CDInRow[row] = curRowInfo.CD;
                // Phase 1 der Abarbeitung
                ProcessRowPhase1Incremental(row, curRowInfo, dropLoops, fromRow, toRow);
                if (monitor != null)
                {
                    monitor.ProcessingRow = row;
                }
            }
            // Only after all rows are processed are remaining tucks dropped and the needle
            // contents flushed, since an early stop leaves later rows from the previous conversion
            // in place.
            if (row == NumRows)
            {
                // Abwerfen nur dann abschalten, wenn die Reihe fertig bearbeitet wurde.
                if (dropLoops)
                {
                    DropAllTucksOnSkyline();
                }
                // Releases every element still held on a needle after the last row: upper
                // neighbours are cleared and column lists finished.
                SaveSkyline(NumRows + 1, curRowInfo);
            }
            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.Process_Drop;
            }
            // Stays int.MaxValue when no drop removes elements.
            int firstRowWithDrop = int.MaxValue;
            // Bereich der beiden Reihen die höher und tiefer von einer fallengelassenen Masche betroffen sind, aktualisieren
            if (dropLoops)
            {
                // Goes from the top row down so that DoDropBelow flags set on lower neighbours are
                // seen when their own row is reached later in this loop; firstRowWithDrop ends as
                // the lowest row that had a removal.
                for (int knitRow = this.NumRows - 1; knitRow >= 0; --knitRow)
                {
                    if (ProcessDroppedKEs(knitRow))
                    {
                        firstRowWithDrop = knitRow;
                    }
                    if (monitor != null)
                    {
                        monitor.ProcessingRow = knitRow;
                    }
                }
            }
            for (int knitRow = 0; knitRow < NumRows; ++knitRow)
            {
                if (monitor != null)
                {
                    monitor.ProcessingRow = knitRow;
                }
            }
            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.FindRightRightInRows;
                monitor.ProcessingRow = 0;
            }
            // Marks rows with a LinkeMasche directly following a RechteMasche in the same column.
            for (int knitRow = 0; knitRow < NumRows; ++knitRow)
            {
                this.FindRightRightInRows(knitRow);
                if (monitor != null)
                {
                    monitor.ProcessingRow = knitRow;
                }
            }

            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.Calculate_RowNumbers;
                monitor.ProcessingRow = 0;
            }

            float calculatedMaxDestRow;
            // Two ways to compute Y positions, chosen by whether pa supplies visual rows.
            if (this.pa.VisualRowsPresent())
            {
                this.CalculateDestRowsAfterPhase1VisualRows(monitor, out calculatedMaxDestRow);
            }
            else
            {
                this.CalculateDestRowsAfterPhase1(monitor, out calculatedMaxDestRow);
            }

            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.CreateGridDataFromPattern;
                monitor.ProcessingRow = 0;
            }
            // Grid points and loop lines are only rebuilt for the requested rows.
            this.CreateGridPointsAndLoopLines(monitor, fromRow, toRow);

            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.CreateLinks;
                monitor.ProcessingRow = 0;
            }

            // Start der Erstellung von Stichbeziehungen.
            int firstRowToCreateRelation = fromRow;
            // Float links are rebuilt from the lowest row touched by undropping or dropping, since
            // those rows changed membership even if outside the requested range.
            if (firstRowWithUndrop < int.MaxValue)
            {
                firstRowToCreateRelation = firstRowWithUndrop;
            }
            if (firstRowWithDrop < firstRowToCreateRelation)
            {
                firstRowToCreateRelation = firstRowWithDrop;
            }
            pa.StartFromGivenRow(firstRowToCreateRelation);
            // pa is positioned at firstRowToCreateRelation, and the row loop starts at the same
            // row.
            for (int knitRow = firstRowToCreateRelation; knitRow <= toRow; ++knitRow)
            {
                pa.GetNextRow(ref curRowInfo);
                this.ProcessRowPhase2(knitRow, curRowInfo);

                if (monitor != null)
                {
                    monitor.ProcessingRow = knitRow;
                }
            }

            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.Calculate_Base_Control_Points;
                monitor.ProcessingRow = 0;
            }

            // Needs the grid points from CreateGridPointsAndLoopLines, so it must come after them.
            this.CalculateBaseControlPoints(monitor, fromRow, toRow, loopWidth);

            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.SetLineTorsionRelations;
                monitor.ProcessingRow = 0;
            }

            // Tag numbers must be set before the highest one is collected.
            this.SetLineTorsionRelationsAndTagNumber();
            this.UpdateHighestTagnumber();

            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.FindStartOfWales;
                monitor.MaxRows = NumRows;
                monitor.ProcessingRow = 0;
            }

            // Each conversion starts with a new GA_Overlaps tied to this converter; the calls
            // below run on it in a required sequence.
            this.Overlaps = new GA_Overlaps(this);
            this.Overlaps.FindStartAndEndOfWales(monitor);

            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.AssignWaleIndexes;
                monitor.MaxRows = NumRows;
                monitor.ProcessingRow = 0;
            }

            this.Overlaps.AssignWaleIndexes(monitor);

            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.FindWaleLines;
                monitor.MaxRows = NumRows;
                monitor.ProcessingRow = 0;
            }

            this.Overlaps.FindWaleLines(monitor);

            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.CreateWaleLines;
                monitor.MaxRows = NumRows;
                monitor.ProcessingRow = 0;
            }

            this.Overlaps.CreateWaleLines(monitor);

            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.Calculate_IntersectionsFast;
                monitor.MaxRows = NumRows;
                monitor.ProcessingRow = 0;
            }


            this.Overlaps.CalculateLineIntersectionsFast(monitor);

            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.CreateRelationsForIntersections;
                monitor.MaxRows = NumRows;
                monitor.ProcessingRow = 0;
            }

            this.Overlaps.CreateRelationsForIntersections(this.RackingAmountOfRowLeft, this.RackingAmountOfRowRight, monitor);


            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.CreateWaleOverlaps;
                monitor.MaxRows = NumRows;
                monitor.ProcessingRow = 0;
            }

            this.Overlaps.CreateWaleRelationsForMultipleLoopsOnALine(monitor);

            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.SortWaleRenges;
                monitor.ProcessingRow = 0;
            }

            this.Overlaps.SortWaleRenges();

            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.MergeOverlappingRelations;
                monitor.ProcessingRow = 0;
            }

            this.Overlaps.MergeOverlapingWaleRelations();

            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.RemoveDuplicateWaleRanges;
                monitor.ProcessingRow = 0;
            }

            this.Overlaps.RemoveDuplicateWaleRenges();

            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.CalculateWaleZOrder;
                monitor.ProcessingRow = 0;
            }

            this.Overlaps.CalculateWaleZOrder();

            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.AssignWaleZValues;
                monitor.ProcessingRow = 0;
            }

            // The highest Z index from wale ordering; tuck layers and the later layer shift are
            // not included.
            this.MaxZIndex = this.Overlaps.AssignWaleZValues();

            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.AssignTuckTopZValues;
                monitor.ProcessingRow = 0;
            }

            // Tuck heads are placed below the element after them and may go negative.
            int lowestTuckLayer = this.AssignTuckTopZValues(monitor);

            // Taken after wale Z values and tuck layers are set.
            this.IntersectionCoordinates = this.Overlaps.GetIntersectionCoordinates();

            // Nach der Zuweisung der Z-Werte der Maschenreihen können wir die Z-Bereiche der Floatlinien berechnen.
            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.AssignLineZValues;
                monitor.ProcessingRow = 0;
            }

            // Intersections only depend on geometry and NC, so they can be found before the layer
            // shift.
            this.CalculateFloatLineIntersections(monitor);
            // Lifts all layers so the lowest becomes at least zero, or by one when nothing was
            // negative.
            this.IncreaseAllLayers(Math.Max(1, -lowestTuckLayer));
            // Must follow the shift, because the Z ranges are computed from the shifted layers.
            this.AssignLineZValues(monitor);

            if (monitor != null)
            {
                monitor.ActivePhase = GA_ProgressMonitor.Phase.DisplayResult;
                monitor.ProcessingRow = 0;
            }

            // Rows from fromRow to the last processed row are widened by their elements' upper and
            // lower neighbours.
            this.FindModifiedRowRange(fromRow, lastChangedRow, out firstRowToReload, out lastRowToReload);

            return true;
        }

        /// <summary>
        /// Lazily walks every row's list between its sentinels and yields each element through an
        /// as-cast, so an element of another type appears as null. Because NextInRow is followed
        /// lazily, changing row links while iterating changes what is visited.
        /// </summary>
        public IEnumerable<GA_KnittingElementLoopTuckFloat> AllKEs()
        {
            for (int row = 0; row < this.NumRows; row++)
            {
                GA_KnittingElement ke = this.FirstInRow[row];
                GA_KnittingElement lastKE = this.LastInRow[row];
                if (ke.NextInRow != lastKE)
                {
                    ke = ke.NextInRow;
                    while (ke != lastKE)
                    {
                        yield return ke as GA_KnittingElementLoopTuckFloat;
                        ke = ke.NextInRow;
                    }
                }
            }
        }

        /// <summary>
        /// Same lazy walk as AllKEs, limited to one row.
        /// </summary>
        public IEnumerable<GA_KnittingElementLoopTuckFloat> AllKEsInRow(int knitRow)
        {
            GA_KnittingElement ke = this.FirstInRow[knitRow];
            GA_KnittingElement lastKE = this.LastInRow[knitRow];
            if (ke.NextInRow != lastKE)
            {
                ke = ke.NextInRow;
                while (ke != lastKE)
                {
                    yield return ke as GA_KnittingElementLoopTuckFloat;
                    ke = ke.NextInRow;
                }
            }
        }

        /// <summary>
        /// Decodes a packed index: the top bit is the bed, bits 18 to 30 the column and bits 0 to
        /// 17 the row. For example 0x80040005 gives bed 1, column 1, row 5.
        /// </summary>
        public GA_KnittingElementLoopTuckFloat KEForIndex(uint keIndex)
        {
            int bed = 0;
            if ((keIndex & 0x80000000u) != 0)
            {
                bed = 1;
            }
            int knitCol = (int)((keIndex & int.MaxValue) >> 18);
            int knitRow = (int)(keIndex & 0x3ffff);
            // Out-of-range parts give null; otherwise the first element in the row list with that
            // bed and column is returned, found by a linear scan.
            if ((knitRow >= 0) && (knitRow < this.NumRows) &&
                (knitCol >= 0) && (knitCol < this.NumCols) &&
                (bed >= 0) && (bed < this.NumBeds))
            {
                foreach (var ke in this.AllKEsInRow(knitRow))
                {
                    if ((ke.Bed == bed) && (ke.KnitCol == knitCol))
                    {
                        return ke;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches the column only, so when both beds hold an element in that column the one
        /// earlier in the row list is returned.
        /// </summary>
        public GA_KnittingElementLoopTuckFloat KEForPosition(int knitRow, int knitCol)
        {
            if ((knitRow >= 0) && (knitRow < this.NumRows) &&
                (knitCol >= 0) && (knitCol < this.NumCols))
            {
                foreach (var ke in this.AllKEsInRow(knitRow))
                {
                    if (ke.KnitCol == knitCol)
                    {
                        return ke;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Bounds the head and base coordinates of loops and the head coordinates of tucks, with a
        /// one-unit margin on every side.
        /// </summary>
        public System.Drawing.RectangleF SurroundingRectangle()
        {
            System.Drawing.RectangleF surroundingRectangle = new System.Drawing.RectangleF();
            float minX = float.MaxValue;
            float maxX = float.MinValue;
            float minY = float.MaxValue;
            float maxY = float.MinValue;
            foreach (GA_KnittingElementLoopTuckFloat ke in this.AllKEs())
            {
                if (ke != null)
                {
                    GA_KnittingElementLoop loop = ke as GA_KnittingElementLoop;
                    GA_KnittingElementTuck tuck = ke as GA_KnittingElementTuck;
                    if (loop != null)
                    {
                        FloatVector2d head = loop.HeadCoordinates();
                        FloatVector2d baseP = loop.BaseCoordinates();

                        minX = Math.Min(minX, head.X);
                        minX = Math.Min(minX, baseP.X);
                        maxX = Math.Max(maxX, head.X);
                        maxX = Math.Max(maxX, baseP.X);

                        minY = Math.Min(minY, head.Y);
                        minY = Math.Min(minY, baseP.Y);
                        maxY = Math.Max(maxY, head.Y);
                        maxY = Math.Max(maxY, baseP.Y);
                    }
                    if (tuck != null)
                    {
                        FloatVector2d head = tuck.HeadCoordinates();

                        minX = Math.Min(minX, head.X);
                        maxX = Math.Max(maxX, head.X);

                        minY = Math.Min(minY, head.Y);
                        maxY = Math.Max(maxY, head.Y);
                    }
                }
            }
            // No element was found, so a 1 by 1 rectangle at the origin is returned.
            if (minX == float.MaxValue)
            {
                // No knitting elements
                surroundingRectangle.X = 0; surroundingRectangle.Width = 1;
                surroundingRectangle.Y = 0; surroundingRectangle.Height = 1;
            }
            else
            {
                // Example: X values from 2 to 5 give X = 1 and Width = 5.
                surroundingRectangle.X = minX - 1;
                surroundingRectangle.Width = maxX - minX + 2;
                surroundingRectangle.Y = minY - 1;
                surroundingRectangle.Height = maxY - minY + 2;
            }
            return surroundingRectangle;
        }

        /// <summary>
        /// Applies the per-row overload from fromRow to toRow with w set to a quarter of the loop
        /// width.
        /// </summary>
        public void CalculateBaseControlPoints(GA_ProgressMonitor monitor, int fromRow, int toRow, float loopWidth)
        {
            // LoopWidth*0.25
            float w = 0.25f * loopWidth;
            for (int knitRow = fromRow; knitRow <= toRow; ++knitRow)
            {
                this.CalculateBaseControlPoints(knitRow, w);
                if (monitor != null)
                {
                    monitor.ProcessingRow = knitRow;
                }
            }
        }

        /// <summary>
        /// Allocates the converter's storage on first use and resets the needle lists of beds 0 and
        /// 1. Later calls keep the row sentinels, NC, racking arrays and headLines, so data from
        /// the previous conversion stays available for rows outside the new range.
        /// </summary>
        protected void InitSkylineAndStorage()
        {
            if (this.skyline == null)
            {
                this.skyline = new GA_KnittingElementLoopOrTuckList[4][];
                this.skyline[0] = new GA_KnittingElementLoopOrTuckList[this.NumCols];
                this.skyline[1] = new GA_KnittingElementLoopOrTuckList[this.NumCols];
            }
            // Only beds 0 and 1 are created here; beds 2 and 3 get their arrays in
            // CopySkylineFormNeedleCoverage when NC holds data for them.
            for (int bedIndex = 0; bedIndex < 2; ++bedIndex)
            {
                for (int colIndex = 0; colIndex < this.NumCols; ++colIndex)
                {
                    if (this.skyline[bedIndex][colIndex] == null)
                    {
                        this.skyline[bedIndex][colIndex] = new GA_KnittingElementLoopOrTuckList();
                    }
                    else
                    {
                        this.skyline[bedIndex][colIndex].Clear();
                    }
                }
            }

            if (this.headLines == null)
            {
                this.headLines = new GA_GridLine[4, this.NumCols];
            }

            // pointTable erstellen
            bool newFirstInRow = false;
            // Each row starts with two sentinels; newFirstInRow ensures they are linked to each
            // other when either array is new.
            if (this.FirstInRow == null)
            {
                newFirstInRow = true;
                this.FirstInRow = new GA_KnittingElement[this.NumRows];
                for (int knitRow = 0; knitRow < this.NumRows; ++knitRow)
                {
                    this.FirstInRow[knitRow] = new GA_KnittingElementRowEnd();
                }
            }

            if (this.LastInRow == null)
            {
                newFirstInRow = true;
                this.LastInRow = new GA_KnittingElement[this.NumRows];
                for (int knitRow = 0; knitRow < this.NumRows; ++knitRow)
                {
                    this.LastInRow[knitRow] = new GA_KnittingElementRowEnd();
                }
            }

            // Links each row's two sentinels so the row reads as empty.
            if (newFirstInRow)
            {
                for (int knitRow = 0; knitRow < this.NumRows; ++knitRow)
                {
                    this.FirstInRow[knitRow].NextInRow = this.LastInRow[knitRow];
                    this.LastInRow[knitRow].PreviousInRow = this.FirstInRow[knitRow];
                }
            }

            if (this.CDInRow == null)
            {
                this.CDInRow = new CarriageDirection[this.NumRows];
            }

            // Bed arrays inside NC rows start as null and are created by
            // CopySkylineToNeedleCoverage when a bed holds elements.
            if (this.NC == null)
            {
                // Für jede Reihe 4 Betten vorsehen; die Nadel-Arrays werden erst bei Bedarf angelegt
                this.NC = new GA_KnittingElementLoopTuckFloat[this.NumRows][][][];
                for (int i = 0; i < this.NumRows; ++i)
                {
                    this.NC[i] = new GA_KnittingElementLoopTuckFloat[4][][];
                }
            }

            // Row entries stay null until phase 1 computes the racking for that row.
            if (this.RackingAmountOfRowLeft == null)
            {
                this.RackingAmountOfRowLeft = new RackingDifferenz[this.NumRows][];
            }
            if (this.RackingAmountOfRowRight == null)
            {
                this.RackingAmountOfRowRight = new RackingDifferenz[this.NumRows][];
            }
        }

        /// <summary>
        /// Copies the ConnectInsideRow flags on every call and creates the fdf tracking table only
        /// the first time.
        /// </summary>
        protected void InitFdfInfos()
        {
            // Recreated each call so flags match the current pattern; fdf indexes beyond the
            // returned infos stay false.
            this.connectInsideRow = new bool[this.numFdfs];
            FdfInfo[] fdfInfos;
            pa.GetFdfInfos(out fdfInfos);
            // Copies only as many flags as both arrays hold, so a short or long info array cannot
            // overrun either side.
            for (int i = 0; i < Math.Min(fdfInfos.Length, connectInsideRow.Length); ++i)
            {
                this.connectInsideRow[i] = fdfInfos[i].ConnectInsideRow;
            }

            // Initialsierung der FDFInfo Daten
            if (this.lastFdfKEInfos == null)
            {
                this.lastFdfKEInfos = new LastFdfKEInfos(this.numFdfs);
                this.numUsedFdfs = 0;
                this.usedFdfIndexes = new int[65536];
            }
        }

        /// <summary>
        /// Links two elements as float neighbours and, when both exist, creates the float line
        /// between their float endpoints. Each side flag chooses whether that element's left or
        /// right neighbour slot receives the other element.
        /// </summary>
        protected void CreateNeighbourLinksAndLine(GA_KnittingElementLoopTuckFloat leftKE, bool leftKELeftSide,
            GA_KnittingElementLoopTuckFloat rightKE, bool rightKELeftSide, int knitRow,
            GA_GridPoint.GridPointLayer floatLayer)
        {
            // With one side null, the other still gets a null neighbour in the chosen slot and no
            // line is made.
            if (leftKE != null)
            {
                if (leftKELeftSide)
                {
                    leftKE.LeftNeighbor = rightKE;
                }
                else
                {
                    leftKE.RightNeighbor = rightKE;
                }
            }
            if (rightKE != null)
            {
                if (rightKELeftSide)
                {
                    rightKE.LeftNeighbor = leftKE;
                }
                else
                {
                    rightKE.RightNeighbor = leftKE;
                }
            }
            if ((leftKE != null) && (rightKE != null))
            {
                // in case of MultiGauge, the point of the loop BASE layer may be the one closer to the head, so we take the neighbor head point
                GA_GridPoint p1 = leftKE.GetFloatLineEndpoint();
                GA_GridPoint p2 = rightKE.GetFloatLineEndpoint();
                GA_GridLine line = new GA_GridLine(null, p1, p2, null);
                p1.AddLine(line);
                p2.AddLine(line);
                // MaxLength starts as the straight distance between the endpoints.
                line.MaxLength = line.GetLength();

                bool leftKeIsSlash = (leftKE.Typ == KnittingElementType.LinkeMasche) || (leftKE.Typ == KnittingElementType.LinkerFang);
                bool rightKEIsSlash = (rightKE.Typ == KnittingElementType.LinkeMasche) || (rightKE.Typ == KnittingElementType.LinkerFang);
                // Wenn linker und rechter Endpunkt aber von unterschiedlichen Maschentypen sind, müssen wir die Länge noch anpassen.
                if (leftKeIsSlash != rightKEIsSlash)
                {
                    // When exactly one end is LinkeMasche or LinkerFang, one unit is added at
                    // right angles. A distance of 1 becomes about 1.414 and still counts as short;
                    // 1.2 becomes about 1.562 and does not.
                    line.MaxLength = (float)Math.Sqrt((line.MaxLength * line.MaxLength) + 1f);
                }

                // Short floats are skipped by the intersection search and are the only ones
                // SetLineTorsionRelationsAndTagNumber relates to loop lines.
                if (line.MaxLength <= 1.5)
                {
                    line.Flags |= GA_GridLine.GridLineFlags.IsShortConnectionFloat;
                }

                // The same line object goes into both elements' float slots, so clearing one side
                // later must also clear the other.
                if (leftKELeftSide)
                {
                    leftKE.LeftFloatLine = line;
                }
                else
                {
                    leftKE.RightFloatLine = line;
                }
                if (rightKELeftSide)
                {
                    rightKE.LeftFloatLine = line;
                }
                else
                {
                    rightKE.RightFloatLine = line;
                }
            }
        }

        /// <summary>
        /// Detaches an element from the graph: its lines, its upper neighbour's lower list and its
        /// left and right neighbour links.
        /// </summary>
        protected void RemoveAllLinksAndLinesFromKE(GA_KnittingElementLoopTuckFloat ke)
        {
            // Lines must go first, because RemoveAllLinesFromKE uses the neighbour links to find
            // which slot of each neighbour holds the shared float.
            RemoveAllLinesFromKE(ke);
            // Clears the upper neighbour's whole LowerNeighbors array, not just this element.
            if (ke.UpperNeighbor != null)
            {
                ke.UpperNeighbor.LowerNeighbors = null;
            }
            // A neighbour may point back through either slot, so the slot that refers to this
            // element is found before it is cleared.
            if (ke.LeftNeighbor != null)
            {
                if (ke.LeftNeighbor.RightNeighbor == ke)
                {
                    ke.LeftNeighbor.RightNeighbor = null;
                }
                else if (ke.LeftNeighbor.LeftNeighbor == ke)
                {
                    ke.LeftNeighbor.LeftNeighbor = null;
                }
            }
            if (ke.RightNeighbor != null)
            {
                if (ke.RightNeighbor.RightNeighbor == ke)
                {
                    ke.RightNeighbor.RightNeighbor = null;
                }
                else if (ke.RightNeighbor.LeftNeighbor == ke)
                {
                    ke.RightNeighbor.LeftNeighbor = null;
                }
            }
            ke.LeftNeighbor = null;
            ke.RightNeighbor = null;
        }

        /// <summary>
        /// Removes the loop line and both floats of the element, and clears the matching float slot
        /// on each neighbour, but leaves the neighbour links in place.
        /// </summary>
        protected void RemoveAllLinesFromKE(GA_KnittingElementLoopTuckFloat ke)
        {
            GA_KnittingElementLoop loop = ke as GA_KnittingElementLoop;

            if (loop != null)
            {
                loop.Line = null;
            }
            // The neighbour's slot pointing back to this element is the one whose float is
            // cleared.
            if (ke.LeftNeighbor != null)
            {
                if (ke.LeftNeighbor.RightNeighbor == ke)
                {
                    ke.LeftNeighbor.RightFloatLine = null;
                }
                else if (ke.LeftNeighbor.LeftNeighbor == ke)
                {
                    ke.LeftNeighbor.LeftFloatLine = null;
                }
            }
            if (ke.RightNeighbor != null)
            {
                if (ke.RightNeighbor.RightNeighbor == ke)
                {
                    ke.RightNeighbor.RightFloatLine = null;
                }
                else if (ke.RightNeighbor.LeftNeighbor == ke)
                {
                    ke.RightNeighbor.LeftFloatLine = null;
                }
            }
            ke.LeftFloatLine = null;
            ke.RightFloatLine = null;
        }

        /// <summary>
        /// Returns false when, for a linked neighbour, this element still has its own float on that
        /// side or the neighbour lacks the float in the slot pointing back.
        /// </summary>
        protected bool CheckAllLinkesFromKE(GA_KnittingElementLoopTuckFloat ke)
        {
            GA_GridLine leftLine = ke.LeftFloatLine;
            GA_GridLine rightLine = ke.RightFloatLine;

            bool result = true;
            // Both neighbours are checked even after a failure, so result only tells whether any
            // side failed.
            if (ke.LeftNeighbor != null)
            {
                if (ke.LeftNeighbor.RightNeighbor == ke)
                {
                    if ((leftLine != null) || (ke.LeftNeighbor.RightFloatLine == null))
                    {
                        result = false;
                    }
                }
                else if (ke.LeftNeighbor.LeftNeighbor == ke)
                {
                    if ((leftLine != null) || (ke.LeftNeighbor.LeftFloatLine == null))
                    {
                        result = false;
                    }
                }
            }
            if (ke.RightNeighbor != null)
            {
                if (ke.RightNeighbor.RightNeighbor == ke)
                {
                    if ((rightLine != null) || (ke.RightNeighbor.RightFloatLine == null))
                    {
                        result = false;
                    }
                }
                else if (ke.RightNeighbor.LeftNeighbor == ke)
                {
                    if ((rightLine != null) || (ke.RightNeighbor.LeftFloatLine == null))
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds per-bed racking for a row: bed 0 has amount 0, bed 1 takes RackDiff[0], and in
        /// 4-bed rows beds 2 and 3 take RackDiff[1] and RackDiff[2]. In 2-bed rows entries 2 and 3
        /// keep their default values.
        /// </summary>
        protected void CalculateRackingDifferences(ref RowInfo rowInfo, out RackingDifferenz[] rackingValueLeft,
            out RackingDifferenz[] rackingValueRight)
        {
            rackingValueLeft = new RackingDifferenz[4];
            // Left and right share one array unless the branch below creates a separate right
            // array.
            rackingValueRight = rackingValueLeft;
            rackingValueLeft[0].Amount = 0;
            rackingValueLeft[0].Kind = RackingKind.RC_Undefiniert;
            rackingValueLeft[1] = rowInfo.RackDiff[0];
            if (rowInfo.Contains4Bed)
            {
                rackingValueLeft[2] = rowInfo.RackDiff[1];
                rackingValueLeft[3] = rowInfo.RackDiff[2];
                // When RackDiff[3] or RackDiff[4] is non-zero, beds 2 and 3 use RackDiff[3] on the
                // left side and RackDiff[4] on the right side, overwriting the values set just
                // above.
                if ((rowInfo.RackDiff[3].Amount != 0) || (rowInfo.RackDiff[4].Amount != 0))
                {
                    rackingValueRight = new RackingDifferenz[4];
                    rackingValueRight[0] = rackingValueLeft[0];
                    rackingValueRight[1] = rackingValueLeft[1];
                    rackingValueLeft[2] = rowInfo.RackDiff[3];
                    rackingValueLeft[3] = rowInfo.RackDiff[3];
                    rackingValueRight[2] = rowInfo.RackDiff[4];
                    rackingValueRight[3] = rowInfo.RackDiff[4];
                }
            }
        }

        /// <summary>
        /// Adds a shift of 0.5 for each bed whose racking kind is RC_Normal and 0 otherwise; in
        /// 2-bed rows beds 2 and 3 keep the default 0.
        /// </summary>
        protected void CalculateRackingDifferencesAndShift(ref RowInfo rowInfo, out RackingDifferenz[] rackingValueLeft,
            out RackingDifferenz[] rackingValueRight, out float[] rackingShift)
        {
            this.CalculateRackingDifferences(ref rowInfo, out rackingValueLeft, out rackingValueRight);
            rackingShift = new float[4];
            rackingShift[0] = 0;
            // Bed 0 never shifts; beds 2 and 3 are only considered in 4-bed rows.
            if (rackingValueLeft[1].Kind == RackingKind.RC_Normal)
            {
                rackingShift[1] = 0.5f;
            }
            else
            {
                rackingShift[1] = 0;
            }
            if (rowInfo.Contains4Bed)
            {
                if (rackingValueLeft[2].Kind == RackingKind.RC_Normal)
                {
                    rackingShift[2] = 0.5f;
                }
                else
                {
                    rackingShift[2] = 0;
                }
                if (rackingValueLeft[3].Kind == RackingKind.RC_Normal)
                {
                    rackingShift[3] = 0.5f;
                }
                else
                {
                    rackingShift[3] = 0;
                }
            }
        }

        /// <summary>
        /// Resets PolygonIndex to 0 on every non-null element in all rows.
        /// </summary>
        protected void ClearPolygonIndexes()
        {
            // Alle bisherigen PolygonIndexes löschen.
            foreach (GA_KnittingElementLoopTuckFloat ke in this.AllKEs())
            {
                if (ke != null)
                {
                    ke.PolygonIndex = 0;
                }
            }
        }

        /// <summary>
        /// Walks the range from top to bottom, detaching each element, then resets the row to just
        /// its two sentinels.
        /// </summary>
        protected void ClearUpdateRange(int fromRow, int toRow)
        {
            for (int knitRow = toRow; knitRow >= fromRow; --knitRow)
            {
                foreach (GA_KnittingElementLoopTuckFloat ke in AllKEsInRow(knitRow))
                {
                    RemoveAllLinksAndLinesFromKE(ke);
                }
                // Elements are only unlinked from their neighbours, not from the row list, so the
                // row list is reset separately here.
                this.FirstInRow[knitRow].NextInRow = this.LastInRow[knitRow];
                this.LastInRow[knitRow].PreviousInRow = this.FirstInRow[knitRow];
            }
        }

        /// <summary>
        /// Removes only the lines of the elements in the range and keeps their neighbour links.
        /// </summary>
        protected void ClearLineInUpdateArea(int fromRow, int toRow)
        {
            for (int knitRow = toRow; knitRow >= fromRow; --knitRow)
            {
                foreach (GA_KnittingElementLoopTuckFloat ke in AllKEsInRow(knitRow))
                {
                    RemoveAllLinesFromKE(ke);
                }
            }
        }

        /// <summary>
        /// Checks every element and combines the results, so one failure does not stop the check.
        /// </summary>
        protected bool CheckLines()
        {
            bool allIsOk = true;
            foreach (GA_KnittingElementLoopTuckFloat ke in this.AllKEs())
            {
                bool thisOk = this.CheckAllLinkesFromKE(ke);
                allIsOk &= thisOk;
            }
            return allIsOk;
        }

        /// <summary>
        /// Rebuilds the skyline from NC[knitRow], the needle contents stored just before that row.
        /// Beds 0 and 1 keep their arrays and are emptied when NC has no data; beds 2 and 3 are set
        /// to null instead.
        /// </summary>
        protected void CopySkylineFormNeedleCoverage(int knitRow)
        {
            GA_KnittingElementLoopTuckFloat[][][] rowStichList = this.NC[knitRow];
            for (int bedIndex = 0; bedIndex < 4; ++bedIndex)
            {
                GA_KnittingElementLoopTuckFloat[][] bedNA = rowStichList[bedIndex];
                // A null NC bed means nothing was held on that bed entering this row.
                if (bedNA == null)
                {
                    // Wenn am Ziel kein Bett ist, muss auch in der Skyline keins sein.
                    if (bedIndex < 2)
                    {
                        // Beds 0 and 1 always exist in the skyline, so their lists are emptied
                        // instead of removed.
                        if (this.skyline[bedIndex] != null)
                        {
                            for (int colIndex = 0; colIndex < NumCols; colIndex++)
                            {
                                this.skyline[bedIndex][colIndex].Clear();
                            }
                        }
                    }
                    else
                    {
                        this.skyline[bedIndex] = null;
                    }
                }
                else
                {
                    // Arrays for beds 2 and 3 are created on demand here.
                    if (this.skyline[bedIndex] == null)
                    {
                        this.skyline[bedIndex] = new GA_KnittingElementLoopOrTuckList[this.NumCols];
                    }
                    for (int col = 0; col < this.NumCols; ++col)
                    {
                        if (bedNA[col] != null)
                        {
                            if (this.skyline[bedIndex][col] == null)
                            {
                                this.skyline[bedIndex][col] = new GA_KnittingElementLoopOrTuckList();
                            }
                            else
                            {
                                this.skyline[bedIndex][col].Clear();
                            }
                            foreach (GA_KnittingElementLoopTuckFloat ke in bedNA[col])
                            {
                                var loop = ke as GA_KnittingElementLoop;
                                if (loop != null)
                                {
                                    // Legacy code that prepares the temp ColumneNumbersPerRow list until the final array is available at the end of the row processing
                                    loop.ColumneNumbersPerRowTemp = new List<Int16>();
                                    // Keeps one entry per row between the loop's creation and
                                    // knitRow; a loop made in row 3 and restored at row 6 gets 3
                                    // entries. ColumneNumbersPerRow must already hold at least
                                    // that many.
                                    int n = knitRow - loop.KnitRow;
                                    for (int i = 0; i < n; ++i)
                                    {
                                        loop.ColumneNumbersPerRowTemp.Add(loop.ColumneNumbersPerRow[i]);
                                    }
                                }
                                // Same order as stored in NC, which phase 1 relies on when it
                                // compares and transfers lists.
                                this.skyline[bedIndex][col].AddLast(ke);
                            }
                        }
                        else if (this.skyline[bedIndex][col] != null)
                        {
                            this.skyline[bedIndex][col].Clear();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts an element into its row list, sorted by column and, within a column, by the bed
        /// order of the row's carriage direction. The row must already have a direction in CDInRow.
        /// </summary>
        protected void InsertKEIntoRowList(GA_KnittingElementLoopTuckFloat ke)
        {
            GA_KnittingElement ke2 = this.FirstInRow[ke.KnitRow];
            GA_KnittingElement lastInRow = this.LastInRow[ke.KnitRow];
            // An empty row holds only the two sentinels, so the element goes between them.
            if (ke2.NextInRow == lastInRow)
            {
                // Leere Reihe: direkt zwischen Anfang und Ende einfügen
                ke2.NextInRow = ke;
                ke.PreviousInRow = ke2;
                ke.NextInRow = lastInRow;
                lastInRow.PreviousInRow = ke;
                return;
            }
            // Moving right, bed 0 sorts before bed 1 in the same column; moving left, bed 1 comes
            // first.
            int[] bedOrder = (CDInRow[ke.KnitRow] == CarriageDirection.CD_ToTheRight) ? bedOrderRight2 : bedOrderLeft2;
            ke2 = ke2.NextInRow;
            while (ke2 != null)
            {
                // Stops at the first element with a larger column, or the same column and a later
                // bed, or at the row end; an element with the same column and bed is passed, so
                // the new one goes after it.
                if ((ke2 == lastInRow) || ((ke2 as GA_KnittingElementLoopTuckFloat).KnitCol > ke.KnitCol) ||
                    (((ke2 as GA_KnittingElementLoopTuckFloat).KnitCol == ke.KnitCol) && (bedOrder[(int)(ke2 as GA_KnittingElementLoopTuckFloat).Bed] > bedOrder[(int)ke.Bed])))
                {
                    ke2.PreviousInRow.NextInRow = ke;
                    ke.PreviousInRow = ke2.PreviousInRow;
                    ke.NextInRow = ke2;
                    ke2.PreviousInRow = ke;
                    break;
                }
                ke2 = ke2.NextInRow;
            }
        }

        /// <summary>
        /// Clears the drop flag on every element still held on a needle at fromRow, puts it back
        /// into its row list and, for loops, restores everything below it. Returns the lowest
        /// affected row, or int.MaxValue when nothing was dropped.
        /// </summary>
        protected int UndropLoopsOnSkyline(int fromRow)
        {
            int result = int.MaxValue;
            for (int bedIndex = 0; bedIndex < 4; ++bedIndex)
            {
                if (this.skyline[bedIndex] != null)
                {
                    foreach (GA_KnittingElementLoopOrTuckList loOt in this.skyline[bedIndex])
                    {
                        if (loOt != null)
                        {
                            foreach (GA_KnittingElementLoopTuckFloat ke in loOt)
                            {
                                // Only elements dropped by an earlier conversion carry this flag
                                // here, because the skyline was just restored from NC.
                                if ((ke.Flags & KEFalgs.KE_Flag_IsDropped) != 0)
                                {
                                    ke.Flags &= ~KEFalgs.KE_Flag_IsDropped;
                                    this.InsertKEIntoRowList(ke);
                                    // Any undrop means links must be rebuilt from fromRow at
                                    // least.
                                    result = Math.Min(result, fromRow);
                                    GA_KnittingElementLoop loopKE = ke as GA_KnittingElementLoop;
                                    if (loopKE != null)
                                    {
                                        int since = UndropKEsBelow(loopKE);
                                        result = Math.Min(result, since);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Recursively clears the drop flag on all lower neighbours of a loop and reinserts them
        /// into their rows. Returns the lowest row reached, starting from the loop's own row.
        /// </summary>
        protected int UndropKEsBelow(GA_KnittingElementLoop loopKE)
        {
            int result = loopKE.KnitRow;
            // LowerNeighbors must not be null here, since foreach over a null array throws.
            foreach (GA_KnittingElementLoopTuckFloat ke in loopKE.LowerNeighbors)
            {
                ke.Flags &= ~KEFalgs.KE_Flag_IsDropped;
                this.InsertKEIntoRowList(ke);
                result = Math.Min(result, ke.KnitRow);
                GA_KnittingElementLoop keLoop = ke as GA_KnittingElementLoop;
                if (keLoop != null)
                {
                    int since = UndropKEsBelow(keLoop);
                    result = Math.Min(result, since);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the lowest creation row of any element held in NC[knitRow], or knitRow itself
        /// when no held element is older.
        /// </summary>
        protected int FindFirstUpdateRow(int knitRow)
        {
            int firstRow = knitRow;
            GA_KnittingElementLoopTuckFloat[][][] rowStichList = this.NC[knitRow];
            for (int bedIndex = 0; bedIndex < 4; ++bedIndex)
            {
                GA_KnittingElementLoopTuckFloat[][] bedNA = rowStichList[bedIndex];
                if (bedNA != null)
                {
                    for (int col = 0; col < this.NumCols; ++col)
                    {
                        if (bedNA[col] != null)
                        {
                            foreach (GA_KnittingElementLoopTuckFloat ke in bedNA[col])
                            {
                                firstRow = Math.Min(firstRow, ke.KnitRow);
                            }
                        }
                    }
                }
            }
            return firstRow;
        }

        /// <summary>
        /// Stores the current needle contents as NC[knitRow] before the row is knitted, with one
        /// array per non-empty column. It also appends each held loop's position to its temporary
        /// column list, so each loop records where it sat in each row.
        /// </summary>
        protected void CopySkylineToNeedleCoverage(int knitRow)
        {
            GA_KnittingElementLoopTuckFloat[][][] rowStichList = this.NC[knitRow];
            for (int bedIndex = 0; bedIndex < 4; ++bedIndex)
            {
                GA_KnittingElementLoopTuckFloat[][] bedNA = rowStichList[bedIndex];
                bool bedIsUsed = false;
                GA_KnittingElementLoopOrTuckList[] skylineBed = this.skyline[bedIndex];
                if (skylineBed != null)
                {
                    for (int col = 0; col < this.NumCols; ++col)
                    {
                        if (skylineBed[col] != null)
                        {
                            // Empty needles are stored as null, which
                            // SkylineIsEqualToNeedleCoverage treats the same as an empty list.
                            int count = skylineBed[col].Count;
                            if (count == 0)
                            {
                                if (bedNA != null)
                                {
                                    bedNA[col] = null;
                                }
                            }
                            else
                            {
                                bedIsUsed = true;
                                if (bedNA == null)
                                {
                                    bedNA = new GA_KnittingElementLoopTuckFloat[this.NumCols][];
                                    rowStichList[bedIndex] = bedNA;
                                }
                                // A new array is created for each column, so later skyline changes
                                // do not alter the stored snapshot.
                                bedNA[col] = new GA_KnittingElementLoopTuckFloat[count];
                                GA_KnittingElementLoopTuckFloat[] colNA = bedNA[col];
                                int index = 0;
                                foreach (GA_KnittingElementLoopTuckFloat ke in skylineBed[col])
                                {
                                    colNA[index] = ke;
                                    GA_KnittingElementLoop loop = ke as GA_KnittingElementLoop;
                                    if ((loop != null) && (loop.ColumneNumbersPerRowTemp != null))
                                    {
                                        // Encodes column and bed in one number: column 7 on bed 1
                                        // gives 29.
                                        loop.ColumneNumbersPerRowTemp.Add((short)(4 * col + bedIndex));
                                    }
                                    index++;
                                }
                            }
                        }
                        else if (bedNA != null)
                        {
                            bedNA[col] = null;
                        }
                    }
                }
                // A bed with no held elements is stored as null, so bed arrays only exist in NC
                // rows where something is held.
                if (!bedIsUsed && (bedNA != null))
                {
                    rowStichList[bedIndex] = null;
                }
            }
        }

        /// <summary>
        /// Returns true when each needle's held elements in the skyline are the same objects, in
        /// the same order, as in NC[knitRow]. Null and empty lists count as equal.
        /// </summary>
        protected bool SkylineIsEqualToNeedleCoverage(int knitRow)
        {
            bool isEqual = true;
            GA_KnittingElementLoopTuckFloat[][][] rowStichList = this.NC[knitRow];
            for (int bedIndex = 0; bedIndex < 4; ++bedIndex)
            {
                GA_KnittingElementLoopTuckFloat[][] bedNA = rowStichList[bedIndex];
                GA_KnittingElementLoopOrTuckList[] skylineBed = this.skyline[bedIndex];
                // No stored bed means every skyline list for that bed must be empty or missing.
                if (bedNA == null)
                {
                    if (skylineBed != null)
                    {
                        for (int col = 0; col < this.NumCols; ++col)
                        {
                            if ((skylineBed[col] != null) && (skylineBed[col].Count != 0))
                            {
                                isEqual = false;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    for (int col = 0; col < this.NumCols; ++col)
                    {
                        // The stored order is compared element by element, and the counts must
                        // match.
                        if ((bedNA[col] != null) && (bedNA[col].Length != 0))
                        {
                            // The snapshot holds elements but the skyline has no list for this
                            // needle.
                            if ((skylineBed == null) || (skylineBed[col] == null))
                            {
                                isEqual = false;
                                break;
                            }
                            int index = 0;
                            int count = bedNA[col].Length;
                            foreach (GA_KnittingElementLoopTuckFloat ke in skylineBed[col])
                            {
                                if ((index >= count) || (ke != bedNA[col][index]))
                                {
                                    isEqual = false;
                                    break;
                                }
                                index++;
                            }
                            // Detects a skyline list shorter than the stored array; longer lists
                            // are caught inside the loop.
                            if (index != count)
                            {
                                isEqual = false;
                                break;
                            }
                        }
                        else if ((skylineBed != null) && (skylineBed[col] != null) && (skylineBed[col].Count != 0))
                        {
                            isEqual = false;
                            break;
                        }
                    }
                }
                if (!isEqual)
                {
                    break;
                }
            }
            return isEqual;
        }

        /// <summary>
        /// Creates a base grid point for each loop and a head point for each element, then the loop
        /// line from base to head. A head point is shared with the base point of the loop above,
        /// which must therefore already exist.
        /// </summary>
        protected void CreateGridPointsAndLoopLines(int knitRow)
        {
            GA_KnittingElement element = this.FirstInRow[knitRow];
            GA_KnittingElement lastInRow = this.LastInRow[knitRow];
            if (element.NextInRow == lastInRow)
            {
                return;
            }
            for (element = element.NextInRow; element != lastInRow; element = element.NextInRow)
            {
                GA_KnittingElementLoop loop = element as GA_KnittingElementLoop;
                if (loop != null)
                {
                    FloatVector2d basePos = loop.BaseCoordinates();
                    // A new base point is made each time, replacing the one from any earlier
                    // conversion.
                    loop.BasePoint = new GA_GridPoint(null, basePos.X, basePos.Y, loop.KnitRow, loop.KnitCol);
                }
                GA_KnittingElementLoopTuckFloat ke = element as GA_KnittingElementLoopTuckFloat;
                // Sharing the point joins the two loops in the grid, and the lines added to it
                // connect them.
                if (ke.UpperNeighbor != null)
                {
                    // Der Kopf liegt auf dem Fuss der darüberliegenden Masche
                    ke.HeadPoint = ke.UpperNeighbor.BasePoint;
                }
                else
                {
                    FloatVector2d headPos = ke.HeadCoordinates();
                    ke.HeadPoint = new GA_GridPoint(null, headPos.X, headPos.Y, ke.KnitRow, ke.KnitCol);
                }
                if (loop != null)
                {
                    // Both ends get the line added, so lines can be found from either point.
                    loop.Line = new GA_GridLine(null, loop.BasePoint, loop.HeadPoint, loop);
                    loop.Line.MaxLength = loop.LoopLength;
                    loop.BasePoint.AddLine(loop.Line);
                    loop.HeadPoint.AddLine(loop.Line);
                }
            }
        }

        /// <summary>
        /// Goes from toRow down so each upper loop has its new base point before the row below
        /// takes it as its head point.
        /// </summary>
        protected void CreateGridPointsAndLoopLines(GA_ProgressMonitor monitor, int fromRow, int toRow)
        {
            for (int knitRow = toRow; knitRow >= fromRow; --knitRow)
            {
                if (monitor != null)
                {
                    // Progress counts up while rows go down: with 100 rows, row 99 reports 1.
                    monitor.ProcessingRow = NumRows - knitRow;
                }
                this.CreateGridPointsAndLoopLines(knitRow);
            }
        }

        /// <summary>
        /// Replays one row of needle actions against the skyline. Rows inside the range are rebuilt
        /// by appending new elements; rows after toRow are matched in order against their existing
        /// list and only changed places get new elements. The skyline leaves this method holding
        /// the needle contents after the row.
        /// </summary>
        protected void ProcessRowPhase1Incremental(int knitRow, RowInfo rowInfo, bool dropLoops, int fromRow, int toRow)
        {
            // The snapshot is taken first, so NC[knitRow] describes the needles before this row.
            this.CopySkylineToNeedleCoverage(knitRow);

            // The bed order follows the carriage direction, so elements are met in knitting order.
            int numBedsInRow = 2;
            int[] bedOrder;
            if (rowInfo.Contains4Bed)
            {
                numBedsInRow = 4;
                bedOrder = (rowInfo.CD == CarriageDirection.CD_ToTheRight) ? bedOrderRight4 : bedOrderLeft4;
            }
            else
            {
                bedOrder = (rowInfo.CD == CarriageDirection.CD_ToTheRight) ? bedOrderRight2 : bedOrderLeft2;
            }

            // Per-needle buffers: only beds 0 and 1 produce elements, with at most one fdf each,
            // and numNewKEs is reset for each needle.
            int[] fdfIndexes = new int[numFdfs];
            GA_KnittingElementLoopTuckFloat[] newKEs = new GA_KnittingElementLoopTuckFloat[numFdfs];
            GA_KnittingElementLoopTuckFloat[] newTucks = new GA_KnittingElementLoopTuckFloat[numFdfs];
            int numNewKEs = 0;

            // Reihen im Änderungsbereich werden neu aufgebaut, Reihen danach werden mit den vorhandenen Elementen abgeglichen.
            bool rebuildRow = (knitRow >= fromRow) && (knitRow <= toRow);
            GA_KnittingElement lastInserted = null;
            // The head sentinel is cut loose; appends grow the list from it and the end is linked
            // again after the walk.
            if (rebuildRow)
            {
                lastInserted = this.FirstInRow[knitRow];
                lastInserted.NextInRow = null;
                lastInserted.PreviousInRow = null;
            }

            GA_KnittingElement existingKE;
            GA_KnittingElement rowEnd;
            // For rows past the range, the matching cursor starts at the first element that is not
            // a Flottung, or null when the row holds no such element.
            if (knitRow > toRow)
            {
                existingKE = this.FirstInRow[knitRow];
                rowEnd = this.LastInRow[knitRow];
                while ((existingKE != null) && (existingKE.NextInRow != rowEnd) && (existingKE.NextInRow.Typ == KnittingElementType.Flottung))
                {
                    existingKE = existingKE.NextInRow;
                }
                existingKE = (existingKE.NextInRow == rowEnd) ? null : existingKE.NextInRow;
            }
            else
            {
                existingKE = null;
                rowEnd = null;
            }

            // The largest absolute racking of the five RackDiff entries widens the walk so racked
            // beds stay inside it. Amounts 0, 2, -3, 0, 0 give 3, so moving right the first
            // position is -3.
            short maxRacking = 0;
            for (int i = 0; i < 5; i++)
            {
                maxRacking = Math.Max(maxRacking, (short)Math.Abs(rowInfo.RackDiff[i].Amount));
            }
            // Racking is stored per row because the intersection search and wale relations read it
            // later.
            this.CalculateRackingDifferences(ref rowInfo, out this.RackingAmountOfRowLeft[knitRow], out this.RackingAmountOfRowRight[knitRow]);
            RackingDifferenz[] rackingLeft = this.RackingAmountOfRowLeft[knitRow];
            RackingDifferenz[] rackingRight = this.RackingAmountOfRowRight[knitRow];
            int[] transferDestination = this.transferDestinationBed;

            // Starts one step outside the walk; UpdateColumneIndexes advances before the first
            // body runs and returns true once the far end is passed.
            this.InitColumneIndexes(maxRacking, rackingLeft, rackingRight, rowInfo.CD, out RackingDifferenz[] rackingValue, out int col, out int[] bedCols, numBedsInRow);
            while (!this.UpdateColumneIndexes(maxRacking, rackingLeft, rackingRight, ref col, bedCols, ref rackingValue, rowInfo.CD, rowInfo.Contains4Bed))
            {
                bool isMultiGauge = false;
                // The multi-gauge flag comes from bed 0's column at this position and applies to
                // every bed handled there.
                if ((bedCols[0] >= 0) && (bedCols[0] < NumCols))
                {
                    isMultiGauge = rowInfo.IsMg[bedCols[0]];
                }
                for (short bedOrderIndex = 0; bedOrderIndex < numBedsInRow; bedOrderIndex++)
                {
                    short bed = (short)bedOrder[bedOrderIndex];
                    GA_KnittingElementLoopOrTuckList[] skylineBed = this.skyline[bed];
                    // Beds without an action array, and racked columns off the machine, are
                    // skipped.
                    if (rowInfo.NAs[bed] == null)
                    {
                        continue;
                    }
                    short needleCol = (short)bedCols[bed];
                    if ((needleCol < 0) || (needleCol >= NumCols))
                    {
                        continue;
                    }

                    numNewKEs = 0;
                    int numFdfsAtNeedle;
                    // Beds 2 and 3 produce no elements here; their actions only move, flag or drop
                    // what they hold.
                    if (bed <= 1)
                    {
                        numFdfsAtNeedle = 1;
                        fdfIndexes[0] = rowInfo.FDFIndexes[bed][needleCol];
                    }
                    else
                    {
                        numFdfsAtNeedle = 0;
                    }

                    NeedleAction needleAction = rowInfo.NAs[bed][needleCol];
                    switch (needleAction)
                    {
                        case NeedleAction.NA_Masche:
                        case NeedleAction.NA_Maschekurz:
                        case NeedleAction.NA_Fang:
                        case NeedleAction.NA_FangKurz:
                            {
                                bool isLoop = (needleAction == NeedleAction.NA_Masche) || (needleAction == NeedleAction.NA_Maschekurz);
                                if (isLoop && ((skylineBed[needleCol] == null) || (skylineBed[needleCol].First == null)))
                                {
                                    // Ohne Masche auf der Nadel entsteht ein Fang.
                                    isLoop = false;
                                }
                                if (isLoop)
                                {
                                    for (int fdf = 0; fdf < numFdfsAtNeedle; fdf++)
                                    {
                                        GA_KnittingElementLoop loop;
                                        // Rebuilt rows always get a new loop, appended in walk
                                        // order.
                                        if (rebuildRow)
                                        {
                                            List<short> columnNumbers = (fdf == 0) ? FindColumneNumbersPerRowTemp(skylineBed[needleCol]) : null;
                                            loop = new GA_KnittingElementLoop(keTypeForMasche[bed], knitRow, needleCol, bed, fdfIndexes[fdf], skylineBed[needleCol], rackingValue[bed], rowInfo.VisualRow[needleCol], columnNumbers, rowInfo.DesignColors[bed][needleCol]);
                                            AppendToRow(ref lastInserted, loop);
                                        }
                                        else
                                        {
                                            // Past the range, the element at the cursor is used if
                                            // it matches: none gives a new loop before the cursor,
                                            // a tuck is replaced by a new loop, and a loop is
                                            // reused with its LowerNeighbors refreshed from the
                                            // needle.
                                            GA_KnittingElementLoopTuckFloat existing = TakeMatchingKE(ref existingKE, rowEnd, needleCol, bed);
                                            if (existing == null)
                                            {
                                                List<short> columnNumbers = (fdf == 0) ? FindColumneNumbersPerRowTemp(skylineBed[needleCol]) : null;
                                                loop = new GA_KnittingElementLoop(keTypeForMasche[bed], knitRow, needleCol, bed, fdfIndexes[fdf], skylineBed[needleCol], rackingValue[bed], rowInfo.VisualRow[needleCol], columnNumbers, rowInfo.DesignColors[bed][needleCol]);
                                                InsertBeforeInRow(existingKE ?? rowEnd, loop);
                                            }
                                            else if (existing is GA_KnittingElementTuck)
                                            {
                                                List<short> columnNumbers = (fdf == 0) ? FindColumneNumbersPerRowTemp(skylineBed[needleCol]) : null;
                                                loop = new GA_KnittingElementLoop(keTypeForMasche[bed], knitRow, needleCol, bed, fdfIndexes[fdf], skylineBed[needleCol], rackingValue[bed], rowInfo.VisualRow[needleCol], columnNumbers, rowInfo.DesignColors[bed][needleCol]);
                                                this.RemoveAllLinksAndLinesFromKE(existing);
                                                InsertBeforeInRow(existingKE ?? rowEnd, loop);
                                            }
                                            else
                                            {
                                                loop = existing as GA_KnittingElementLoop;
                                                loop.LowerNeighbors = new GA_KnittingElementLoopTuckFloat[skylineBed[needleCol].Count];
                                                skylineBed[needleCol].CopyTo(loop.LowerNeighbors, 0);
                                            }
                                        }
                                        // Loop length is ML / 100 / needleDistance / 3; an ML of
                                        // 900 with needle distance 3 gives 1. A stored value of
                                        // 65535 gives 1 directly.
                                        if (rowInfo.MLs[bed][needleCol] != 65535)
                                        {
                                            loop.LoopLength = rowInfo.MLs[bed][needleCol] / 100f / needleDistance / 3f;
                                        }
                                        else
                                        {
                                            loop.LoopLength = 1f;
                                        }
                                        // Multi-gauge loops get twice the length after the ML
                                        // conversion.
                                        if (isMultiGauge)
                                        {
                                            loop.Flags |= KEFalgs.KE_Flag_IsMultigauge;
                                            loop.LoopLength *= 2f;
                                        }
                                        newKEs[numNewKEs] = loop;
                                        numNewKEs++;
                                        // Each element leaving the needle gets the new loop as
                                        // upper neighbour, and its column list is finalised
                                        // because it is no longer held.
                                        foreach (GA_KnittingElementLoopTuckFloat lowerKE in skylineBed[needleCol])
                                        {
                                            lowerKE.UpperNeighbor = loop;
                                            FinishColumneNumbersPerRow(lowerKE);
                                        }
                                    }
                                    // On beds 2 and 3 no new loop takes over the held elements, so
                                    // they are flagged dropped, whether or not dropLoops is set.
                                    if (numFdfsAtNeedle == 0)
                                    {
                                        foreach (GA_KnittingElementLoopTuckFloat lowerKE in skylineBed[needleCol])
                                        {
                                            lowerKE.Flags |= KEFalgs.KE_Flag_IsDropped;
                                        }
                                    }
                                    // After a loop, the needle holds only the new elements.
                                    skylineBed[needleCol].Clear();
                                    AddKEsToSkyline(skylineBed[needleCol], newKEs, numNewKEs, transferToFrontOfList[bed]);
                                }
                                else
                                {
                                    // Tucks are added on top of what the needle holds; held
                                    // elements stay and get no upper neighbour.
                                    for (int fdf = 0; fdf < numFdfsAtNeedle; fdf++)
                                    {
                                        GA_KnittingElementTuck tuck;
                                        if (rebuildRow)
                                        {
                                            tuck = new GA_KnittingElementTuck(keTypeForFang[bed], knitRow, needleCol, bed, fdfIndexes[fdf], rowInfo.VisualRow[needleCol], rowInfo.DesignColors[bed][needleCol]);
                                            AppendToRow(ref lastInserted, tuck);
                                        }
                                        else
                                        {
                                            // The same cursor matching as for loops, with an
                                            // existing loop replaced by a new tuck.
                                            GA_KnittingElementLoopTuckFloat existing = TakeMatchingKE(ref existingKE, rowEnd, needleCol, bed);
                                            if (existing == null)
                                            {
                                                tuck = new GA_KnittingElementTuck(keTypeForFang[bed], knitRow, needleCol, bed, fdfIndexes[fdf], rowInfo.VisualRow[needleCol], rowInfo.DesignColors[bed][needleCol]);
                                                InsertBeforeInRow(existingKE ?? rowEnd, tuck);
                                            }
                                            else if (existing is GA_KnittingElementLoop)
                                            {
                                                tuck = new GA_KnittingElementTuck(keTypeForFang[bed], knitRow, needleCol, bed, fdfIndexes[fdf], rowInfo.VisualRow[needleCol], rowInfo.DesignColors[bed][needleCol]);
                                                InsertBeforeInRow(existingKE ?? rowEnd, tuck);
                                                this.RemoveAllLinksAndLinesFromKE(existing);
                                            }
                                            else
                                            {
                                                tuck = existing as GA_KnittingElementTuck;
                                            }
                                        }
                                        if (isMultiGauge)
                                        {
                                            tuck.Flags |= KEFalgs.KE_Flag_IsMultigauge;
                                        }
                                        newKEs[numNewKEs] = tuck;
                                        numNewKEs++;
                                    }
                                    AddKEsToSkyline(skylineBed[needleCol], newKEs, numNewKEs, transferToFrontOfList[bed]);
                                }
                                break;
                            }
                        case NeedleAction.NA_Abwerfen:
                        case NeedleAction.NA_Abwerfen_OhneAuflösen:
                            {
                                // Needles on a bed that has no skyline array are left alone.
                                if (skylineBed == null)
                                {
                                    break;
                                }
                                // Elements leave the needle either way; they are only flagged when
                                // dropped stitches are hidden, and only NA_Abwerfen also marks the
                                // elements below for removal.
                                bool dropBelow = needleAction == NeedleAction.NA_Abwerfen;
                                KEFalgs dropFlags = 0;
                                if (dropLoops)
                                {
                                    dropFlags = KEFalgs.KE_Flag_IsDropped;
                                    if (dropBelow)
                                    {
                                        dropFlags |= KEFalgs.KE_Flag_DoDropBelow;
                                    }
                                }
                                // Released elements get their column lists finalised, because the
                                // NC snapshots stop tracking them.
                                foreach (GA_KnittingElementLoopTuckFloat ke in skylineBed[needleCol])
                                {
                                    ke.Flags = ke.Flags | dropFlags;
                                    FinishColumneNumbersPerRow(ke);
                                }
                                skylineBed[needleCol].Clear();
                                break;
                            }
                        case NeedleAction.NA_GebenNachHinten:
                        case NeedleAction.NA_GebenNachVorne:
                        case NeedleAction.NA_GebenAufZusatzHinten:
                        case NeedleAction.NA_GebenAufZusatzVorne:
                            {
                                // The destination column is this position's column on the
                                // destination bed, so racking decides where the elements land;
                                // off-machine destinations leave them in place.
                                int destBed = transferDestination[(byte)needleAction];
                                int destCol = bedCols[destBed];
                                if ((destCol < 0) || (destCol >= NumCols))
                                {
                                    break;
                                }
                                // Appending keeps source order after what the destination holds.
                                if (transferToFrontOfList[destBed])
                                {
                                    foreach (GA_KnittingElementLoopTuckFloat ke in skylineBed[needleCol])
                                    {
                                        this.skyline[destBed][destCol].AddLast(ke);
                                    }
                                    skylineBed[needleCol].Clear();
                                }
                                else
                                {
                                    // Prepending moves from the last element backward so source
                                    // order is kept at the front: source [a, b] onto [c] gives [a,
                                    // b, c].
                                    LinkedListNode<GA_KnittingElementLoopTuckFloat> node = skylineBed[needleCol].Last;
                                    while (node != null)
                                    {
                                        this.skyline[destBed][destCol].AddFirst(node.Value);
                                        skylineBed[needleCol].RemoveLast();
                                        node = skylineBed[needleCol].Last;
                                    }
                                }
                                break;
                            }
                        // Elements stay on the needle; they are flagged and loops get 1.5 times
                        // their length.
                        case NeedleAction.NA_Kullieren:
                            {
                                foreach (GA_KnittingElementLoopTuckFloat ke in skylineBed[needleCol])
                                {
                                    ke.Flags = ke.Flags | KEFalgs.KE_Flag_Kullieren;
                                    GA_KnittingElementLoop loop = ke as GA_KnittingElementLoop;
                                    if (loop != null)
                                    {
                                        loop.LoopLength *= 1.5f;
                                    }
                                }
                                break;
                            }
                        case NeedleAction.NA_GebenSplitNachHinten:
                        case NeedleAction.NA_GebenSplitNachVorne:
                            {
                                short tuckBed;
                                short loopBed;
                                bool splitToBack;
                                // The split puts the new loop on loopBed at this position's column
                                // and the tuck on the other bed at its own racked column.
                                if (needleAction == NeedleAction.NA_GebenSplitNachHinten)
                                {
                                    tuckBed = 1;
                                    loopBed = 0;
                                    splitToBack = true;
                                }
                                else
                                {
                                    tuckBed = 0;
                                    loopBed = 1;
                                    splitToBack = false;
                                }
                                // Reihenfolge von Masche und Fang hängt von Schlittenrichtung und Split-Richtung ab
                                bool loopFirst = splitToBack == (rowInfo.CD == CarriageDirection.CD_ToTheRight);
                                // The tuck's column comes from bedCols, so racking between the
                                // beds moves the tuck.
                                short tuckCol = (short)bedCols[tuckBed];
                                short loopCol = needleCol;
                                float loopLength;
                                // Same ML conversion as for plain loops, read from the loop bed.
                                if (rowInfo.MLs[loopBed][loopCol] != 65535)
                                {
                                    loopLength = rowInfo.MLs[loopBed][loopCol] / 100f / needleDistance / 3f;
                                }
                                else
                                {
                                    loopLength = 1f;
                                }
                                for (int fdf = 0; fdf < numFdfsAtNeedle; fdf++)
                                {
                                    GA_KnittingElementLoop loop;
                                    GA_KnittingElementTuck tuck;
                                    // Rebuilt rows append loop and tuck in loopFirst order, and
                                    // matched rows take them from the cursor in the same order so
                                    // the existing list lines up.
                                    if (rebuildRow)
                                    {
                                        List<short> columnNumbers = (fdf == 0) ? FindColumneNumbersPerRowTemp(skylineBed[loopCol]) : null;
                                        if (loopFirst)
                                        {
                                            loop = new GA_KnittingElementLoop(keTypeForMasche[loopBed], knitRow, loopCol, loopBed, fdfIndexes[fdf], this.skyline[loopBed][loopCol], rackingValue[loopBed], rowInfo.VisualRow[loopCol], columnNumbers, rowInfo.DesignColors[bed][needleCol]);
                                            loop.LoopLength = loopLength;
                                            AppendToRow(ref lastInserted, loop);
                                            tuck = new GA_KnittingElementTuck(keTypeForFang[tuckBed], knitRow, tuckCol, tuckBed, fdfIndexes[fdf], rowInfo.VisualRow[needleCol], rowInfo.DesignColors[bed][needleCol]);
                                            AppendToRow(ref lastInserted, tuck);
                                        }
                                        else
                                        {
                                            tuck = new GA_KnittingElementTuck(keTypeForFang[tuckBed], knitRow, tuckCol, tuckBed, fdfIndexes[fdf], rowInfo.VisualRow[needleCol], rowInfo.DesignColors[bed][needleCol]);
                                            AppendToRow(ref lastInserted, tuck);
                                            loop = new GA_KnittingElementLoop(keTypeForMasche[loopBed], knitRow, loopCol, loopBed, fdfIndexes[fdf], this.skyline[loopBed][loopCol], rackingValue[loopBed], rowInfo.VisualRow[loopCol], columnNumbers, rowInfo.DesignColors[bed][needleCol]);
                                            loop.LoopLength = loopLength;
                                            AppendToRow(ref lastInserted, loop);
                                        }
                                    }
                                    else if (loopFirst)
                                    {
                                        // A missing element is inserted before the cursor; a found
                                        // one is reused as it is.
                                        GA_KnittingElementLoopTuckFloat existingLoop = TakeMatchingKE(ref existingKE, rowEnd, loopCol, loopBed);
                                        if (existingLoop == null)
                                        {
                                            List<short> columnNumbers = (fdf == 0) ? FindColumneNumbersPerRowTemp(skylineBed[loopCol]) : null;
                                            loop = new GA_KnittingElementLoop(keTypeForMasche[loopBed], knitRow, loopCol, loopBed, fdfIndexes[fdf], this.skyline[loopBed][loopCol], rackingValue[loopBed], rowInfo.VisualRow[loopCol], columnNumbers, rowInfo.DesignColors[bed][needleCol]);
                                            loop.LoopLength = loopLength;
                                            InsertBeforeInRow(existingKE ?? rowEnd, loop);
                                        }
                                        else
                                        {
                                            loop = existingLoop as GA_KnittingElementLoop;
                                        }
                                        GA_KnittingElementLoopTuckFloat existingTuck = TakeMatchingKE(ref existingKE, rowEnd, tuckCol, tuckBed);
                                        if (existingTuck == null)
                                        {
                                            tuck = new GA_KnittingElementTuck(keTypeForFang[tuckBed], knitRow, tuckCol, tuckBed, fdfIndexes[fdf], rowInfo.VisualRow[needleCol], rowInfo.DesignColors[bed][needleCol]);
                                            InsertBeforeInRow(existingKE ?? rowEnd, tuck);
                                        }
                                        else
                                        {
                                            tuck = existingTuck as GA_KnittingElementTuck;
                                        }
                                    }
                                    else
                                    {
                                        // Mirror of the branch above, with the tuck taken first.
                                        GA_KnittingElementLoopTuckFloat existingTuck = TakeMatchingKE(ref existingKE, rowEnd, tuckCol, tuckBed);
                                        if (existingTuck == null)
                                        {
                                            tuck = new GA_KnittingElementTuck(keTypeForFang[tuckBed], knitRow, tuckCol, tuckBed, fdfIndexes[fdf], rowInfo.VisualRow[needleCol], rowInfo.DesignColors[bed][needleCol]);
                                            InsertBeforeInRow(existingKE ?? rowEnd, tuck);
                                        }
                                        else
                                        {
                                            tuck = existingTuck as GA_KnittingElementTuck;
                                        }
                                        GA_KnittingElementLoopTuckFloat existingLoop = TakeMatchingKE(ref existingKE, rowEnd, loopCol, loopBed);
                                        if (existingLoop == null)
                                        {
                                            List<short> columnNumbers = (fdf == 0) ? FindColumneNumbersPerRowTemp(skylineBed[loopCol]) : null;
                                            loop = new GA_KnittingElementLoop(keTypeForMasche[loopBed], knitRow, loopCol, loopBed, fdfIndexes[fdf], this.skyline[loopBed][loopCol], rackingValue[loopBed], rowInfo.VisualRow[loopCol], columnNumbers, rowInfo.DesignColors[bed][needleCol]);
                                            loop.LoopLength = loopLength;
                                            InsertBeforeInRow(existingKE ?? rowEnd, loop);
                                        }
                                        else
                                        {
                                            loop = existingLoop as GA_KnittingElementLoop;
                                        }
                                    }
                                    // Multi-gauge doubles the loop length here as well and flags
                                    // both elements.
                                    if (isMultiGauge)
                                    {
                                        loop.Flags |= KEFalgs.KE_Flag_IsMultigauge;
                                        tuck.Flags |= KEFalgs.KE_Flag_IsMultigauge;
                                        loop.LoopLength *= 2f;
                                    }
                                    newKEs[numNewKEs] = loop;
                                    newTucks[numNewKEs] = tuck;
                                    numNewKEs++;
                                    // The loop records the split direction; the tuck is marked
                                    // only as a split tuck.
                                    if (splitToBack)
                                    {
                                        loop.Flags |= KEFalgs.KE_Flag_IsSplitLoopRight;
                                    }
                                    else
                                    {
                                        loop.Flags |= KEFalgs.KE_Flag_IsSplitLoopLeft;
                                    }
                                    tuck.Flags |= KEFalgs.KE_Flag_IsSplitTuck;
                                    // Elements held on the needle go up into the new loop and
                                    // record the split direction.
                                    foreach (GA_KnittingElementLoopTuckFloat lowerKE in skylineBed[loopCol])
                                    {
                                        lowerKE.UpperNeighbor = loop;
                                        if (splitToBack)
                                        {
                                            lowerKE.Flags |= KEFalgs.KE_Flag_IsSplitToTheRight;
                                        }
                                        else
                                        {
                                            lowerKE.Flags |= KEFalgs.KE_Flag_IsSplitToTheLeft;
                                        }
                                        FinishColumneNumbersPerRow(lowerKE);
                                    }
                                }
                                // The needle is emptied, then loops go to the loop bed and tucks
                                // to the tuck bed at their own columns.
                                skylineBed[loopCol].Clear();
                                AddKEsToSkyline(this.skyline[loopBed][loopCol], newKEs, numNewKEs, transferToFrontOfList[loopBed]);
                                AddKEsToSkyline(this.skyline[tuckBed][tuckCol], newTucks, numNewKEs, transferToFrontOfList[tuckBed]);
                                break;
                            }
                        // These actions leave the needle contents and the row list unchanged.
                        case NeedleAction.NA_Nichts:
                        case NeedleAction.NA_Float:
                        default:
                            break;
                    }
                }
            }

            // Terminates the rebuilt row, so the sentinels enclose exactly the appended elements.
            if (rebuildRow)
            {
                lastInserted.NextInRow = this.LastInRow[knitRow];
                this.LastInRow[knitRow].PreviousInRow = lastInserted;
            }
        }

        /// <summary>
        /// Returns the temporary column list instance of the first held loop that has one, or null;
        /// the list itself is returned, not a copy.
        /// </summary>
        private static List<short> FindColumneNumbersPerRowTemp(GA_KnittingElementLoopOrTuckList keList)
        {
            foreach (GA_KnittingElementLoopTuckFloat ke in keList)
            {
                GA_KnittingElementLoop loop = ke as GA_KnittingElementLoop;
                if ((loop != null) && (loop.ColumneNumbersPerRowTemp != null))
                {
                    return loop.ColumneNumbersPerRowTemp;
                }
            }
            return null;
        }

        /// <summary>
        /// Freezes a loop's temporary column list into ColumneNumbersPerRow and drops the temporary
        /// list; elements that are not loops or have no list are left unchanged.
        /// </summary>
        private static void FinishColumneNumbersPerRow(GA_KnittingElementLoopTuckFloat ke)
        {
            GA_KnittingElementLoop loop = ke as GA_KnittingElementLoop;
            if ((loop != null) && (loop.ColumneNumbersPerRowTemp != null))
            {
                loop.ColumneNumbersPerRow = new short[loop.ColumneNumbersPerRowTemp.Count];
                loop.ColumneNumbersPerRowTemp.CopyTo(loop.ColumneNumbersPerRow);
                // Clears the list before dropping the reference, so any other holder of the same
                // list instance sees it empty.
                loop.ColumneNumbersPerRowTemp.Clear();
                loop.ColumneNumbersPerRowTemp = null;
            }
        }

        /// <summary>
        /// Consumes the element at the cursor only if it has the given column and bed, then
        /// advances the cursor, setting it to null at the row end. On a mismatch the cursor stays,
        /// so the caller inserts before that element.
        /// </summary>
        private static GA_KnittingElementLoopTuckFloat TakeMatchingKE(ref GA_KnittingElement existingKE, GA_KnittingElement rowEnd, int knitCol, int bed)
        {
            GA_KnittingElementLoopTuckFloat match = null;
            if (existingKE != null)
            {
                match = existingKE as GA_KnittingElementLoopTuckFloat;
                // The cursor must point at a GA_KnittingElementLoopTuckFloat, since a failed cast
                // would leave match null here.
                if ((match.KnitCol == knitCol) && (match.Bed == bed))
                {
                    existingKE = existingKE.NextInRow;
                    if (existingKE == rowEnd)
                    {
                        existingKE = null;
                    }
                }
                else
                {
                    match = null;
                }
            }
            return match;
        }

        /// <summary>
        /// Sets only the back link of the new element and the forward link of the previous one; the
        /// new element's NextInRow stays open until the next append or the final termination.
        /// </summary>
        private static void AppendToRow(ref GA_KnittingElement lastInserted, GA_KnittingElement ke)
        {
            lastInserted.NextInRow = ke;
            ke.PreviousInRow = lastInserted;
            lastInserted = ke;
        }

        /// <summary>
        /// next must be linked into a row. Once the cursor has passed the row's last element the
        /// callers insert before the row end.
        /// </summary>
        private static void InsertBeforeInRow(GA_KnittingElement next, GA_KnittingElement ke)
        {
            // next.PreviousInRow is read twice before being overwritten, so these four assignments
            // must stay in this order.
            next.PreviousInRow.NextInRow = ke;
            ke.PreviousInRow = next.PreviousInRow;
            next.PreviousInRow = ke;
            ke.NextInRow = next;
        }

        /// <summary>
        /// Appending keeps array order; prepending reverses it, so [x, y] ends with y before x.
        /// </summary>
        private static void AddKEsToSkyline(GA_KnittingElementLoopOrTuckList keList, GA_KnittingElementLoopTuckFloat[] kes, int count, bool addLast)
        {
            for (int i = 0; i < count; i++)
            {
                if (addLast)
                {
                    keList.AddLast(kes[i]);
                }
                else
                {
                    keList.AddFirst(kes[i]);
                }
            }
        }

        /// <summary>
        /// Averages, over the row's loops, the head Y of each loop's first lower neighbour plus the
        /// loop length. If that is below the highest lower head, it becomes that head plus 0.7.
        /// Tuck-only rows go 0.5 above the last row, or 0 if none. Other rows return 0 and leave
        /// lastDestRow alone.
        /// </summary>
        protected void CalculateHeadRow(int knitRow, RowInfo rowInfo, out float destRowOut, ref float lastDestRow)
        {
            float destRow = -1;
            float sumHeadY = 0;
            int numLoopsInRow = 0;
            float maxHeadInRow = 0;
            int numTucksInRow = 0;
            foreach (GA_KnittingElementLoopTuckFloat ke in this.AllKEsInRow(knitRow))
            {
                float loopLength;
                // Length here is ML / 100 / needleDistance, without the further division by 3 used
                // when loops are created; 65535 gives 1.
                if (rowInfo.MLs[ke.Bed][ke.KnitCol] != 65535)
                {
                    loopLength = rowInfo.MLs[ke.Bed][ke.KnitCol] / 100f / needleDistance;
                }
                else
                {
                    loopLength = 1f;
                }
                if (ke != null)
                {
                    GA_KnittingElementLoop loop = ke as GA_KnittingElementLoop;
                    if (loop != null)
                    {
                        GA_KnittingElementLoopTuckFloat lowerKE = loop.LowerNeighbors[0];
                        sumHeadY += lowerKE.HeadPoint.NewPos.Y + loopLength;
                        numLoopsInRow++;
                        maxHeadInRow = Math.Max(maxHeadInRow, lowerKE.HeadPoint.NewPos.Y);
                    }
                    if (ke is GA_KnittingElementTuck)
                    {
                        numTucksInRow++;
                    }
                }
            }
            if (numLoopsInRow != 0)
            {
                destRow = sumHeadY / numLoopsInRow;
                // Example: lower heads 2.0 and 3.0 with lengths 1 average 3.5, which is not below
                // 3.0 and is kept.
                if (destRow < maxHeadInRow)
                {
                    destRow = maxHeadInRow + 0.7f;
                }
            }
            else if (numTucksInRow != 0)
            {
                if (lastDestRow != -1)
                {
                    destRow = lastDestRow + 0.5f;
                }
                else
                {
                    destRow = 0;
                }
            }
            if (destRow != -1)
            {
                lastDestRow = destRow;
                destRowOut = destRow;
                return;
            }
            destRowOut = 0;
        }

        /// <summary>
        /// Lets each loop in the row compute its base control points with offset w.
        /// </summary>
        protected void CalculateBaseControlPoints(int knitRow, float w)
        {
            GA_KnittingElement element = this.FirstInRow[knitRow];
            GA_KnittingElement lastInRow = this.LastInRow[knitRow];
            if (element.NextInRow == lastInRow)
            {
                return;
            }
            for (element = element.NextInRow; element != lastInRow; element = element.NextInRow)
            {
                GA_KnittingElementLoop loop = element as GA_KnittingElementLoop;
                if (loop != null)
                {
                    loop.CalculateBaseControlPoints(w);
                }
            }
        }

        /// <summary>
        /// Chains the row's elements that share an fdf index into floats, in row list order, and
        /// links the first one to the previous row when allowed. Afterwards each fdf's last element
        /// in this row becomes the starting point for the next row.
        /// </summary>
        protected void ProcessRowPhase2(int knitRow, RowInfo rowInfo)
        {
            // Records where each fdf ends this row, from ToCol when moving right and FromCol
            // otherwise, for the out-of-range check after the element loop.
            for (int i = 0; i < rowInfo.NumFdfMovements; i++)
            {
                var movement = rowInfo.FdfMovement[i];
                if (this.lastFdfKEInfos[movement.FdfIndex] != null)
                {
                    if (rowInfo.CD == CarriageDirection.CD_ToTheRight)
                    {
                        this.lastFdfKEInfos[movement.FdfIndex].LastFDFNeedlePosThisRow = movement.ToCol;
                    }
                    else
                    {
                        this.lastFdfKEInfos[movement.FdfIndex].LastFDFNeedlePosThisRow = movement.FromCol;
                    }
                }
            }

            GA_KnittingElement element = this.FirstInRow[knitRow];
            GA_KnittingElement lastInRow = this.LastInRow[knitRow];
            if (element.NextInRow == lastInRow)
            {
                return;
            }
            for (element = element.NextInRow; element != lastInRow; element = element.NextInRow)
            {
                GA_KnittingElementLoopTuckFloat ke = element as GA_KnittingElementLoopTuckFloat;
                int fdfIndex = ke.FdfIndex;
                int knitCol = ke.KnitCol;
                // An fdf index seen for the first time gets a new entry and is added to the list
                // of used indexes.
                if (this.lastFdfKEInfos[fdfIndex] == null)
                {
                    this.lastFdfKEInfos[fdfIndex] = new LastFdfKEInfo(rowInfo.CD);
                    this.usedFdfIndexes[this.numUsedFdfs] = fdfIndex;
                    this.numUsedFdfs++;
                }
                LastFdfKEInfo info = this.lastFdfKEInfos[fdfIndex];
                // Without ConnectInsideRow, a gap of more than two columns is only bridged if
                // every column strictly between carries the same fdf index in bed 0's data: from
                // column 3 to 7, columns 4 to 6 are checked.
                if ((info.LastKEOfThisRow != null) && !this.connectInsideRow[fdfIndex])
                {
                    int lastCol = info.LastKEOfThisRow.KnitCol;
                    if (Math.Abs(lastCol - knitCol) > 2)
                    {
                        // Nur verbinden, wenn der Faden dazwischen durchgehend vom selben Fadenführer stammt.
                        bool sameFdfBetween = true;
                        int minCol = Math.Min(lastCol, knitCol);
                        int maxCol = Math.Max(lastCol, knitCol);
                        minCol = Math.Max(0, minCol);
                        // Both bounds are clamped into bed 0's fdf data so the scan cannot leave
                        // the array.
                        minCol = Math.Min(rowInfo.FDFIndexes[0].Length - 1, minCol);
                        maxCol = Math.Max(0, maxCol);
                        maxCol = Math.Min(rowInfo.FDFIndexes[0].Length - 1, maxCol);
                        for (int col = minCol + 1; col < maxCol; col++)
                        {
                            if (rowInfo.FDFIndexes[0][col] != fdfIndex)
                            {
                                sameFdfBetween = false;
                                break;
                            }
                        }
                        if (!sameFdfBetween)
                        {
                            info.LastKEOfThisRow = null;
                        }
                    }
                }
                // Moving right, the previous element of this fdf becomes the left neighbour of ke.
                if (rowInfo.CD == CarriageDirection.CD_ToTheRight)
                {
                    if (info.LastKEOfThisRow != null)
                    {
                        // The float runs from the previous element's right side to ke's left side.
                        this.CreateNeighbourLinksAndLine(info.LastKEOfThisRow, false, ke, true, knitRow, GA_GridPoint.GridPointLayer.Unkonwn);
                    }
                    else if (this.connectInsideRow[fdfIndex] && (info.FirstKEOfthisRow == null) && (info.LastKEOfLastRow != null) &&
                        (info.CDInLastRow != CarriageDirection.CD_Unknown) && (rowInfo.CD != CarriageDirection.CD_Unknown))
                    {
                        // The first element of a row may continue the float from the previous row;
                        // the side used on the old element depends on that row's carriage
                        // direction, and ke gets the link on its left.
                        this.CreateNeighbourLinksAndLine(info.LastKEOfLastRow, info.CDInLastRow == CarriageDirection.CD_ToTheLeft, ke, true, -1, GA_GridPoint.GridPointLayer.Unkonwn);
                    }
                }
                else if (info.LastKEOfThisRow != null)
                {
                    // Moving left, ke lies left of the previous element, so ke's right side joins
                    // the previous element's left side.
                    this.CreateNeighbourLinksAndLine(ke, false, info.LastKEOfThisRow, true, knitRow, GA_GridPoint.GridPointLayer.Unkonwn);
                }
                else if (this.connectInsideRow[fdfIndex] && (info.FirstKEOfthisRow == null) && (info.LastKEOfLastRow != null) &&
                    (info.LastKEOfLastRow.HeadY + 20f > ke.HeadY) &&
                    (info.CDInLastRow != CarriageDirection.CD_Unknown) && (rowInfo.CD != CarriageDirection.CD_Unknown))
                {
                    // Moving left, a cross-row link also needs the old element's head Y to be
                    // above ke's head Y minus 20.
                    this.CreateNeighbourLinksAndLine(info.LastKEOfLastRow, info.CDInLastRow == CarriageDirection.CD_ToTheLeft, ke, false, -1, GA_GridPoint.GridPointLayer.Unkonwn);
                }
                // Stores the first and latest element of this fdf in the row for the checks above
                // and for the end-of-row hand-over.
                if (info.FirstKEOfthisRow == null)
                {
                    info.FirstKEOfthisRow = ke;
                }
                info.LastKEOfThisRow = ke;
            }

            // End-of-row pass over all fdf indexes seen so far.
            for (int i = 0; i < this.numUsedFdfs; i++)
            {
                LastFdfKEInfo info = this.lastFdfKEInfos[this.usedFdfIndexes[i]];
                if (info.FdfPoint != null)
                {
                    // Fadenführer ausserhalb des Strickbereichs: Verbindung abbrechen
                    if ((info.LastFDFNeedlePosThisRow < -10) || (info.LastFDFNeedlePosThisRow > NumCols + 10))
                    {
                        // Beyond 10 columns outside the machine on either side, the whole chain is
                        // reset, so the next row starts without a link to this one.
                        info.FirstKEOfthisRow = null;
                        info.LastKEOfLastRow = null;
                        info.LastKEOfThisRow = null;
                        info.FdfLine = null;
                        info.FdfPoint = null;
                        info.LastFDFNeedlePosThisRow = 0;
                    }
                }
                // Only fdf indexes with elements in this row move their last element into
                // LastKEOfLastRow; others keep the earlier one.
                if (info.FirstKEOfthisRow != null)
                {
                    info.CDInLastRow = rowInfo.CD;
                    info.LastKEOfLastRow = info.LastKEOfThisRow;
                    info.LastKEOfThisRow = null;
                    info.FirstKEOfthisRow = null;
                }
            }
        }

        /// <summary>
        /// Moves the walk one position in the carriage direction and returns true once it has
        /// passed the far end. All four bed columns shift by one; in 4-bed rows beds 2 and 3 switch
        /// between left and right racking at the middle of the machine.
        /// </summary>
        protected bool UpdateColumneIndexes(int maxRacking, RackingDifferenz[] rackingValueLeft, RackingDifferenz[] rackingValueRight,
            ref int col, int[] bedCols, ref RackingDifferenz[] rackingValue, CarriageDirection cd, bool contains4Bed)
        {
            bool finished;
            if (cd == CarriageDirection.CD_ToTheRight)
            {
                col = col + 1;
                // The last processed position is NumCols + maxRacking moving right, and
                // -maxRacking moving left.
                finished = col > NumCols + maxRacking;
                bedCols[0]++;
                bedCols[1]++;
                bedCols[2]++;
                bedCols[3]++;
                if (contains4Bed)
                {
                    // Moving right, once bed 2 or 3 passes column NumCols / 2 it is re-based on
                    // the right racking: with 20 columns this happens from column 11 on, and each
                    // following step re-bases it again.
                    if (bedCols[2] > NumCols / 2)
                    {
                        bedCols[2] = col + rackingValueRight[2].Amount;
                        rackingValue = rackingValueRight;
                    }
                    if (bedCols[3] > NumCols / 2)
                    {
                        bedCols[3] = col + rackingValueRight[3].Amount;
                        rackingValue = rackingValueRight;
                    }
                }
            }
            else
            {
                col = col - 1;
                finished = col < -maxRacking;
                bedCols[0]--;
                bedCols[1]--;
                bedCols[2]--;
                bedCols[3]--;
                // Moving left on right racking, once bed 2 reaches the middle the walk switches
                // back to left racking, if that puts the column below the middle.
                if (contains4Bed && (rackingValue == rackingValueRight) && (bedCols[2] <= NumCols / 2))
                {
                    if (col + rackingValueLeft[2].Amount < NumCols / 2)
                    {
                        bedCols[2] = col + rackingValueLeft[2].Amount;
                        bedCols[3] = col + rackingValueLeft[3].Amount;
                        rackingValue = rackingValueLeft;
                    }
                    else
                    {
                        // Otherwise beds 2 and 3 get -1, which phase 1 skips as off the machine.
                        bedCols[2] = -1;
                        bedCols[3] = -1;
                    }
                }
            }
            return finished;
        }

        /// <summary>
        /// Places the walk one step outside the machine on the starting side, with bed 0 unracked
        /// and beds 1 and up shifted by their racking; the racking array matching the direction is
        /// returned for later use.
        /// </summary>
        protected void InitColumneIndexes(int maxRacking, RackingDifferenz[] rackingValueLeft, RackingDifferenz[] rackingValueRight,
            CarriageDirection carriageDirection, out RackingDifferenz[] rackingValue, out int col, out int[] bedCols, int numBeds)
        {
            bedCols = new int[4];
            if (carriageDirection == CarriageDirection.CD_ToTheRight)
            {
                // One step before -maxRacking, because UpdateColumneIndexes advances before the
                // first position is processed.
                col = -maxRacking - 1;
                bedCols[0] = col;
                for (int bed = 1; bed < numBeds; bed++)
                {
                    bedCols[bed] = col + rackingValueLeft[bed].Amount;
                }
                rackingValue = rackingValueLeft;
                return;
            }
            // One step past NumCols + maxRacking for a leftward walk.
            col = NumCols + maxRacking + 1;
            bedCols[0] = col;
            for (int bed = 1; bed < numBeds; bed++)
            {
                bedCols[bed] = col + rackingValueRight[bed].Amount;
            }
            rackingValue = rackingValueRight;
        }

        /// <summary>
        /// After the last row, flags every tuck still on a needle as dropped.
        /// </summary>
        protected void DropAllTucksOnSkyline()
        {
            int numSkylineBeds = 4;
            for (int col = 0; col < NumCols; col++)
            {
                for (int bedIndex = 0; bedIndex < numSkylineBeds; bedIndex++)
                {
                    GA_KnittingElementLoopOrTuckList[] skylineBed = this.skyline[bedIndex];
                    if (skylineBed != null)
                    {
                        foreach (GA_KnittingElementLoopTuckFloat ke in skylineBed[col])
                        {
                            if (ke is GA_KnittingElementTuck)
                            {
                                ke.Flags |= KEFalgs.KE_Flag_IsDropped;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Releases all elements still held after the last row: they get no upper neighbour, their
        /// column lists are finished and the needles emptied. Beds 2 and 3 are only released when
        /// the given row info contains four beds.
        /// </summary>
        protected void SaveSkyline(int knitRow, RowInfo rowInfo)
        {
            int numBedsInRow = 2;
            if (rowInfo.Contains4Bed)
            {
                numBedsInRow = 4;
            }
            for (int col = 0; col < NumCols; col++)
            {
                for (int bedIndex = 0; bedIndex < numBedsInRow; bedIndex++)
                {
                    GA_KnittingElementLoopOrTuckList[] skylineBed = this.skyline[bedIndex];
                    if (skylineBed != null)
                    {
                        foreach (GA_KnittingElementLoopTuckFloat ke in skylineBed[col])
                        {
                            // Held elements have no loop above them, so their head stays a free
                            // grid point in CreateGridPointsAndLoopLines.
                            ke.UpperNeighbor = null;
                            FinishColumneNumbersPerRow(ke);
                        }
                        skylineBed[col].Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Removes elements flagged both dropped and DoDropBelow from the row list, and passes both
        /// flags to the lower neighbours of removed loops. Elements flagged dropped without
        /// DoDropBelow stay in the row. Returns true if anything was removed.
        /// </summary>
        protected bool ProcessDroppedKEs(int row)
        {
            bool droppedBelow = false;
            GA_KnittingElement element = this.FirstInRow[row];
            GA_KnittingElement lastInRow = this.LastInRow[row];
            if (element.NextInRow == lastInRow)
            {
                return droppedBelow;
            }
            element = element.NextInRow;
            while (element != lastInRow)
            {
                if ((element.Flags & KEFalgs.KE_Flag_IsDropped) != 0)
                {
                    // A dropped element without DoDropBelow stays in the row list.
                    bool doDropBelow = (element.Flags & KEFalgs.KE_Flag_DoDropBelow) != 0;
                    // The next element is taken before unlinking, because unlinking clears
                    // NextInRow.
                    GA_KnittingElement next = element.NextInRow;
                    if (doDropBelow)
                    {
                        droppedBelow = true;
                        GA_KnittingElementLoop loop = element as GA_KnittingElementLoop;
                        if (loop != null)
                        {
                            // Lower rows are processed later in ConvertrowRange's top-down loop,
                            // so these flags take effect there.
                            foreach (GA_KnittingElementLoopTuckFloat lowerKE in loop.LowerNeighbors)
                            {
                                lowerKE.Flags |= KEFalgs.KE_Flag_IsDropped | KEFalgs.KE_Flag_DoDropBelow;
                            }
                        }
                        // Aus der Reihenliste entfernen
                        element.NextInRow.PreviousInRow = element.PreviousInRow;
                        element.PreviousInRow.NextInRow = element.NextInRow;
                        element.NextInRow = null;
                        element.PreviousInRow = null;
                    }
                    element = next;
                }
                else
                {
                    element = element.NextInRow;
                }
            }
            return droppedBelow;
        }

        /// <summary>
        /// Flags every LinkeMasche in a row once the row has an undropped LinkeMasche whose
        /// knitting predecessor, in carriage direction, is an undropped RechteMasche in the same
        /// column.
        /// </summary>
        private void FindRightRightInRows(int row)
        {
            GA_KnittingElement element = this.FirstInRow[row];
            GA_KnittingElement lastInRow = this.LastInRow[row];
            CarriageDirection cd = this.CDInRow[row];
            if (element.NextInRow != lastInRow)
            {
                GA_KnittingElement nextInRow = element.NextInRow;
                bool hasRRR = false;
                while (nextInRow != lastInRow)
                {
                    element = nextInRow;
                    nextInRow = element.NextInRow;
                    if ((element.Typ == KnittingElementType.LinkeMasche) && (element.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsDropped) == 0)
                    {
                        GA_KnittingElement previousElement;
                        // The predecessor is the previous list element when moving right and the
                        // next one when moving left.
                        if (cd == CarriageDirection.CD_ToTheRight)
                        {
                            previousElement = element.PreviousInRow;
                        }
                        else
                        {
                            previousElement = element.NextInRow;
                        }
                        // In a left-moving row the predecessor may be the row's end sentinel,
                        // which fails this type test.
                        if ((previousElement.Typ == KnittingElementType.RechteMasche) && (previousElement.Flags & GA_KnittingElement.KEFalgs.KE_Flag_IsDropped) == 0)
                        {
                            GA_KnittingElementLoop leftLoop = element as GA_KnittingElementLoop;
                            GA_KnittingElementLoop rightLoop = previousElement as GA_KnittingElementLoop;
                            // Both elements are read as loops because their types are loop types.
                            if (leftLoop.KnitCol == rightLoop.KnitCol)
                            {
                                hasRRR = true;
                                break;
                            }
                        }
                    }
                }
                // The marking walk starts at the row sentinel and checks every element type up to
                // the end.
                if (hasRRR == true)
                {
                    element = this.FirstInRow[row];
                    while (element != lastInRow)
                    {
                        if (element.Typ == KnittingElementType.LinkeMasche)
                        {
                            element.Flags |= GA_KnittingElement.KEFalgs.KE_Flag_IsOnRightRightRow;
                        }
                        element = element.NextInRow;
                    }
                }
            }
        }

        /// <summary>
        /// Sets Y positions from visual rows in three passes over all rows, each depending on the
        /// one before. Stacks of loops sharing a whole base row are counted and spread inside that
        /// row, then head Y is taken from the loop above or from the loop's own length.
        /// </summary>
        private void CalculateDestRowsAfterPhase1VisualRows(GA_ProgressMonitor monitor, out float maxDestRow)
        {
            maxDestRow = 0;

            for (int knitRow = 0; knitRow < this.NumRows; ++knitRow)
            {
                GA_KnittingElement element = this.FirstInRow[knitRow];
                GA_KnittingElement lastInRow = this.LastInRow[knitRow];
                if (element.NextInRow != lastInRow)
                {
                    element = element.NextInRow;
                    while (element != lastInRow)
                    {
                        if (element != null)
                        {
                            GA_KnittingElementLoop loop = element as GA_KnittingElementLoop; ;
                            if (loop != null)
                            {
                                // A loop starts a stack when nothing is above it or the loop above
                                // has a different base Y.
                                bool isBase = (loop.UpperNeighbor == null) || (loop.UpperNeighbor.BaseY != loop.BaseY);
                                if (isBase == false)
                                {
                                    isBase = !(loop.UpperNeighbor.BaseY == loop.BaseY);
                                }
                                if (isBase)
                                {
                                    // Counts the longest chain going down through loops on the
                                    // same base row, then numbers it from that count at the top
                                    // down to 1.
                                    int totalCount = this.TraceDownLoopCount(loop);
                                    this.SetBaseLoopCountAndIndex(loop, totalCount, totalCount);
                                }
                            }
                        }
                        element = element.NextInRow;
                    }
                }
            }

            for (int knitRow = 0; knitRow < this.NumRows; ++knitRow)
            {
                GA_KnittingElement element = this.FirstInRow[knitRow];
                GA_KnittingElement lastInRow = this.LastInRow[knitRow];
                if (element.NextInRow != lastInRow)
                {
                    element = element.NextInRow;
                    while (element != lastInRow)
                    {
                        GA_KnittingElementLoop loop = element as GA_KnittingElementLoop;
                        if (loop != null)
                        {
                            float updatedBaseY = loop.BaseY;
                            // Spreads each stack inside its row: three loops at base 5 with
                            // indices 3, 2 and 1 move to about 5.667, 5.333 and 5.0.
                            float delta = ((float)(loop.BaseIndexInVisualRow - 1) / (float)loop.BaseNumInVisualRow);
                            loop.BaseY = updatedBaseY += delta;
                        }
                        element = element.NextInRow;
                    }
                }
            }

            for (int knitRow = 0; knitRow < this.NumRows; ++knitRow)
            {
                GA_KnittingElement element = this.FirstInRow[knitRow];
                GA_KnittingElement lastInRow = this.LastInRow[knitRow];
                if (element.NextInRow != lastInRow)
                {
                    element = element.NextInRow;
                    while (element != lastInRow)
                    {
                        GA_KnittingElementLoopTuckFloat ke = element as GA_KnittingElementLoopTuckFloat;
                        // Heads sit on the adjusted base of the loop above, and only these heads
                        // raise maxDestRow.
                        if (ke.UpperNeighbor != null)
                        {
                            ke.HeadY = ke.UpperNeighbor.BaseY;
                            maxDestRow = Math.Max(maxDestRow, ke.HeadY);
                        }
                        else
                        {
                            GA_KnittingElementLoop loop = element as GA_KnittingElementLoop;
                            if (loop != null)
                            {
                                // A loop with nothing above gets its head one loop length above
                                // its base.
                                loop.HeadY = loop.BaseY + loop.LoopLength;
                            }
                            else
                            {
                                GA_KnittingElementTuck tuck = element as GA_KnittingElementTuck;
                                // A tuck with nothing above takes the head Y of the element before
                                // it, or the largest head found so far when that element is a row
                                // sentinel.
                                if ((tuck != null) && (tuck.PreviousInRow != null))
                                {
                                    GA_KnittingElementLoopTuckFloat prevKE = tuck.PreviousInRow as GA_KnittingElementLoopTuckFloat;
                                    if (prevKE != null)
                                    {
                                        tuck.HeadY = prevKE.HeadY;
                                    }
                                    else
                                    {
                                        tuck.HeadY = maxDestRow;
                                    }
                                }
                            }
                        }
                        element = element.NextInRow;
                    }
                }
            }
        }

        /// <summary>
        /// Computes each row's head Y from the bottom up and writes it as the row's head Y and as
        /// the base Y of every loop above. The next row therefore reads bases set here, which
        /// requires the ascending order.
        /// </summary>
        private void CalculateDestRowsAfterPhase1(GA_ProgressMonitor monitor, out float maxDestRow)
        {
            float lastDestRow = -1;
            maxDestRow = 0;
            for (int knitRow = 0; knitRow < this.NumRows; ++knitRow)
            {
                if (monitor != null)
                {
                    monitor.ProcessingRow = knitRow;
                }
                float sumHeadY = 0;
                int numLoopsInRow = 0;
                // Starts at 0, so the lower limit below is never under 0.3.
                float maxBaseInRow = 0;
                int numTucksInRow = 0;
                foreach (GA_KnittingElementLoopTuckFloat ke in this.AllKEsInRow(knitRow))
                {
                    GA_KnittingElementLoop loop = ke as GA_KnittingElementLoop;
                    GA_KnittingElementTuck tuck = ke as GA_KnittingElementTuck;
                    if (loop != null)
                    {
                        sumHeadY += loop.BaseY + loop.LoopLength;
                        numLoopsInRow += 1;
                        maxBaseInRow = Math.Max(maxBaseInRow, loop.BaseY);
                    }
                    else if (tuck != null)
                    {
                        numTucksInRow++;
                    }
                }
                float destRow = -1;
                if (numLoopsInRow != 0)
                {
                    destRow = sumHeadY / numLoopsInRow;
                    // Heads stay at least 0.3 above the highest base of the row.
                    if (destRow < maxBaseInRow + 0.3f)
                    {
                        destRow = maxBaseInRow + 0.3f;
                    }
                }
                else if ((numTucksInRow != 0) && (lastDestRow != -1))
                {
                    // Tuck-only rows go 0.5 above the last placed row, and only once a row has
                    // been placed; rows with nothing keep their old values.
                    destRow = lastDestRow + 0.5f;
                }
                if (destRow != -1)
                {
                    // Adds a small offset that cycles over ten rows: row 13 gets 0.03. Example:
                    // loops with bases 2 and 2.4 and length 1 average 3.2, above 2.7, giving 3.23.
                    destRow += (knitRow % 10) / 100f;
                    lastDestRow = destRow;
                    maxDestRow = Math.Max(maxDestRow, destRow);
                    // Writing the upper neighbours' base Y here sets up the next row's loop bases.
                    foreach (GA_KnittingElementLoopTuckFloat ke in this.AllKEsInRow(knitRow))
                    {
                        ke.HeadY = destRow;
                        if (ke.UpperNeighbor != null)
                        {
                            ke.UpperNeighbor.BaseY = destRow;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns 1 plus the longest chain of lower loops whose base Y equals this loop's base Y
        /// truncated to an integer.
        /// </summary>
        private int TraceDownLoopCount(GA_KnittingElementLoop loopKE)
        {
            int baseYInt = (int)loopKE.BaseY;
            int maxThen = 0;
            if (loopKE.LowerNeighbors != null)
            {
                foreach (GA_KnittingElementLoopTuckFloat lowerNb in loopKE.LowerNeighbors)
                {
                    GA_KnittingElementLoop loopNb = lowerNb as GA_KnittingElementLoop;
                    // The comparison is exact against the truncated value: a base of 5.0 matches
                    // 5, but 5.4 does not.
                    if ((loopNb != null) && (loopNb.BaseY == baseYInt))
                    {
                        maxThen = Math.Max(maxThen, TraceDownLoopCount(loopNb));
                    }
                }
            }
            // A loop with no matching loop below counts as 1.
            return 1 + maxThen;
        }

        /// <summary>
        /// Stores the stack size on every loop of the chain, and an index that is the given count
        /// at the top and falls by one per level down.
        /// </summary>
        private void SetBaseLoopCountAndIndex(GA_KnittingElementLoop loopKE, int totalCount, int thisloopCount)
        {
            int baseYInt = (int)loopKE.BaseY;
            loopKE.BaseNumInVisualRow = (ushort)totalCount;
            loopKE.BaseIndexInVisualRow = (ushort)thisloopCount;
            if (loopKE.LowerNeighbors != null)
            {
                foreach (GA_KnittingElementLoopTuckFloat lowerNb in loopKE.LowerNeighbors)
                {
                    GA_KnittingElementLoop loopNb = lowerNb as GA_KnittingElementLoop;
                    if ((loopNb != null) && (loopNb.BaseY == baseYInt))
                    {
                        // The same base-row test as in TraceDownLoopCount keeps both walks on the
                        // same loops.
                        this.SetBaseLoopCountAndIndex(loopNb, totalCount, thisloopCount - 1);
                    }
                }
            }
        }

        /// <summary>
        /// Starts from the processed range and widens it up to the rows of upper neighbours and
        /// down to the rows of lower neighbours of loops, so display updates cover elements linked
        /// to changed ones.
        /// </summary>
        private void FindModifiedRowRange(int fromRow, int toRow, out int firstRowToReload, out int lastRowToReload)
        {
            firstRowToReload = fromRow;
            lastRowToReload = toRow;
            for (int knitRow = fromRow; knitRow <= toRow; knitRow++)
            {
                foreach (GA_KnittingElementLoopTuckFloat ke in AllKEsInRow(knitRow))
                {
                    // Elements with nothing above still count their own row.
                    if (ke.UpperNeighbor != null)
                    {
                        lastRowToReload = Math.Max(lastRowToReload, ke.UpperNeighbor.KnitRow);
                    }
                    else
                    {
                        lastRowToReload = Math.Max(lastRowToReload, ke.KnitRow);
                    }

                    GA_KnittingElementLoop loopKE = ke as GA_KnittingElementLoop;
                    if (loopKE != null)
                    {
                        // LowerNeighbors must be set on every loop in the range, since foreach
                        // over a null array throws.
                        foreach (GA_KnittingElementLoopTuckFloat lowerKE in loopKE.LowerNeighbors)
                        {
                            firstRowToReload = Math.Min(firstRowToReload, lowerKE.KnitRow);
                        }
                    }
                }
            }
        }
    }
}
