/*
 * Keeps the per-row span data of one pattern: yarn segment rows, linked rows, error rows, form
 * rows, two sets of part separation rows, and per-row knit-out and ypiIsQ values. All of these sit
 * in parallel arrays sized by the row count given to the constructor. Passes such as Sort,
 * CreatePerColorDataLinks, CalculateWidth and the part number maximums act on every row at once,
 * and results are read back through the indexers and iterators. The carrier counting methods scan
 * the linked rows and sum, over all colors, the largest number of separate carriers that any one
 * row needs for that color. A static pass assigns part numbers to carrier areas and reports
 * conflicts as evidence messages, and connection module errors collect in a lazily created list.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.SequentialIO;
using Phx.Components.Technic.Messages;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Phx.Components.Technic
{
    internal class SpansOfSinglePattern
    {
        /// <summary>
        /// Parallel per-row arrays: index i in each of these, and in knitOut and ypiIsQ, refers to
        /// the same pattern row.
        /// </summary>
        private YarnSegmentSpanRow[] colorRows;
        private ErrorSpanRow[] errorRows;
        private LinkedYarnSegmentSpanRow[] linkedColorRows;

        /// <summary>
        /// Starts empty, and this class only exposes it and never adds to it.
        /// </summary>
        private List<List<LinkedYarnSegmentSpan>> connectedLinkedSpanRows;
        private FormSpanRow[] formRows;
        private PartSeparationRow[] partSeparationRows;
        private PartSeparationRow[] kwPartSeparationRows;
        private ushort? [] knitOut;
        private ushort[] ypiIsQ;
        private LinkedList<ConnectionModuleInstance> completedConnectionModules = new LinkedList<ConnectionModuleInstance>();
        /// <summary>
        /// Stays null until the first error is added.
        /// </summary>
        private List<ConnectionModuleError> connectionModuleErrors = null;
        /// <summary>
        /// Null for instances built by the parameterless constructor; the row constructor creates
        /// an empty list.
        /// </summary>
        private List<EvidenceMessage> messages = null;
        private int numCols;
        private int maxPartNumber;
        private int maxKwPartNumber;
        private bool useAutomaticKnitInOpositeSide = false;

        internal readonly int _ObjId;
        internal SpansOfSinglePattern()
        {
        }

        /// <summary>
        /// Reads a stored index; a negative value means no link and yields null, otherwise the
        /// instance at that index in the import array is returned, so the array must already hold
        /// it.
        /// </summary>
        internal static SpansOfSinglePattern ReadLink(TypedReader r, ImportArrays a)
        {
            long l = r.ReadInt();
            if (l < 0)
            {
                return null;
            }
            return a.spansOfSinglePatterns[l];
        }

        /// <summary>
        /// Fills the array with instances from the parameterless constructor, whose row arrays are
        /// null.
        /// </summary>
        internal static SpansOfSinglePattern[] CreateArray(int nrOfElements)
        {
            SpansOfSinglePattern[] r = new SpansOfSinglePattern[nrOfElements];
            for (int i = 0; i < r.Length; i++)
            {
                r[i] = new SpansOfSinglePattern();
            }
            return r;
        }
        public List<EvidenceMessage> Messages
        {
            get { return this.messages; }
        }

        internal LinkedList<ConnectionModuleInstance> CompletedConnectionModules
        {
            get { return completedConnectionModules; }
            set { completedConnectionModules = value; }
        }

        /// <summary>
        /// These iterators walk the live row objects lazily, so a change made to a row before
        /// enumeration reaches it is seen.
        /// </summary>
        internal IEnumerable<YarnSegmentSpanRow> ColorRows
        {
            get
            {
                foreach (YarnSegmentSpanRow cr in colorRows)
                {
                    yield return cr;
                }
            }
        }
        internal YarnSegmentSpanRow ColorRow(int index)
        {
            return colorRows[index];
        }

        internal IEnumerable<LinkedYarnSegmentSpanRow> LinkedColorRows
        {
            get
            {
                foreach (LinkedYarnSegmentSpanRow cr in linkedColorRows)
                {
                    yield return cr;
                }
            }
        }

        internal LinkedYarnSegmentSpanRow LinkedColorRow(int index)
        {
            return linkedColorRows[index];
        }

        internal IEnumerable<FormSpanRow> FormRows
        {
            get
            {
                foreach (FormSpanRow cr in formRows)
                {
                    yield return cr;
                }
            }
        }
        internal FormSpanRow FormRow(int i)
        {
            return formRows[i];
        }

        internal PartSeparationRow PartRow(int i)
        {
            return partSeparationRows[i];
        }

        internal PartSeparationRow KwPartRow(int i)
        {
            return kwPartSeparationRows[i];
        }

        internal IEnumerable<ErrorSpanRow> ErrorRows
        {
            get
            {
                foreach (ErrorSpanRow cr in errorRows)
                {
                    yield return cr;
                }
            }
        }
        internal ErrorSpanRow ErrorRow(int i)
        {
            return errorRows[i];
        }

        internal List<List<LinkedYarnSegmentSpan>> ConnectedLinkedSpanRows
        {
            get { return connectedLinkedSpanRows; }
        }

        public int NumCols { get { return numCols; } }
        public int MaxPartNumber { get { return maxPartNumber; } }

        /// <summary>
        /// Creates an empty row object for every row, so no row entry is null; knitOut starts with
        /// every value null and ypiIsQ with every value zero.
        /// </summary>
        internal SpansOfSinglePattern(int numRows, int numCols)
        {
            colorRows = new YarnSegmentSpanRow[numRows];
            errorRows = new ErrorSpanRow[numRows];
            linkedColorRows = new LinkedYarnSegmentSpanRow[numRows];
            connectedLinkedSpanRows = new List<List<LinkedYarnSegmentSpan>>();
            formRows = new FormSpanRow[numRows];
            partSeparationRows = new PartSeparationRow[numRows];
            kwPartSeparationRows = new PartSeparationRow[numRows];
            knitOut = new ushort?[numRows];
            ypiIsQ = new ushort[numRows];
            completedConnectionModules = new LinkedList<ConnectionModuleInstance>();
            for (int i = 0; i < numRows; i++)
            {
                colorRows[i] = new YarnSegmentSpanRow();
                errorRows[i] = new ErrorSpanRow();
                linkedColorRows[i] = new LinkedYarnSegmentSpanRow();
                formRows[i] = new FormSpanRow();
                partSeparationRows[i] = new PartSeparationRow();
                kwPartSeparationRows[i] = new PartSeparationRow();
            }
            messages = new List<EvidenceMessage>();
            this.numCols = numCols;
            this.useAutomaticKnitInOpositeSide = false;
        }

        /// <summary>
        /// Row count, taken from the color rows; the row constructor gives every parallel array
        /// this same length.
        /// </summary>
        internal int Length
        {
            get
            {
                return colorRows.Length;
            }
        }

        /// <summary>
        /// Only non-null, non-empty form rows recompute their borders; empty rows are left as they
        /// are.
        /// </summary>
        internal void CalculateWidth()
        {
            for (int i = 0; i < Length; i++)
            {
                FormSpanRow row = FormRow(i);
                if (row != null && row.Length > 0)
                {
                    row.UpdateBorders();
                }
            }
        }

        /// <summary>
        /// The strict comparison keeps the first row on a tie, and when no row has any span the
        /// results are 0 and -1; for example, row lengths 2, 4 and 4 give 4 and row 1.
        /// </summary>
        internal void MaxNumberOfAreasPerRow(out int maxNumberOfAreas, out int rowWithMaxNumberOfAreas)
        {
            int maxA = 0;
            int maxAI = -1;
            for (int i = 0; i < Length; i++)
            {
                YarnSegmentSpanRow row = ColorRow(i);
                if (row != null)
                {
                    int numA = row.Length;
                    if (numA > maxA)
                    {
                        maxA = numA;
                        maxAI = i;
                    }
                }
            }
            maxNumberOfAreas = maxA;
            rowWithMaxNumberOfAreas = maxAI;
        }

        /// <summary>
        /// Returns the index of the first row that contains a span whose color is not technic, or
        /// -1 when no row does.
        /// </summary>
        internal int FirstRowWithNonTechnicColor()
        {
            for (int i = 0; i < Length; i++)
            {
                YarnSegmentSpanRow row = ColorRow(i);
                if (row != null)
                {
                    foreach (YarnSegmentSpan ys in row)
                    {
                        if (!ys.Color.IsTechnic)
                        {
                            return i;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Only the plain color rows are sorted; the linked rows are left untouched.
        /// </summary>
        internal void Sort()
        {
            foreach (YarnSegmentSpanRow row in colorRows)
            {
                row.Sort();
            }
        }

        internal void CreatePerColorDataLinks()
        {
            foreach (LinkedYarnSegmentSpanRow row in linkedColorRows)
            {
                row.CreatePerColorDataLinks();
            }
        }

        /// <summary>
        /// knitOut holds one optional value per row, with null meaning none has been set; the row
        /// index must be below Length.
        /// </summary>
        internal void SetKnitOut(int row, ushort? knitOut)
        {
            this.knitOut[row] = knitOut;
        }

        internal ushort? GetKnitOut(int row)
        {
            return knitOut[row];
        }

        /// <summary>
        /// ypiIsQ holds one value per row and is zero until set.
        /// </summary>
        internal void SetYpiIsQ(int row, ushort ypiIsQ)
        {
            this.ypiIsQ[row] = ypiIsQ;
        }

        internal ushort GetYpiIsQ(int row)
        {
            return ypiIsQ[row];
        }

        /// <summary>
        /// The flag starts false in the row constructor and is changed after construction only
        /// here.
        /// </summary>
        internal void SetUseAutomaticKnitInOpositeSide(bool useAutomatic)
        {
            this.useAutomaticKnitInOpositeSide = useAutomatic;
        }

        internal bool UseAutomaticKnitInOpositeSide()
        {
            return this.useAutomaticKnitInOpositeSide;
        }

        /// <summary>
        /// Counts carriers per color within each row, keeps each color's largest row count and sums
        /// those counts. Within a row, a yarn span reuses the carrier of the previous span of its
        /// color when that span ended no more than 2 earlier in times-2 units. For example, a span
        /// ending at 20 followed by one starting at 22 gives 20 &gt;= 20, so the carrier is shared;
        /// a start of 24 gives 20 &gt;= 22, false, so a second carrier is counted. Spans in a
        /// connection instance chain, or without per-color data, are skipped.
        /// </summary>
        internal int CalculateMinimimumNumberOfYarnCarriers()
        {
            Dictionary<int, int> minNumYcRequiredPerColor = new Dictionary<int, int>(); ;
            // Last right edge and last row per color index; the 256 slots require color indices
            // below 256, and the row comparison makes entries left from earlier rows count as not
            // adjacent.
            int[] colIndexOfLatsSpanInColorQuiewed = new int[256];
            LinkedYarnSegmentSpanRow[] linkedSpanRowOfLatsSpanInColorQuiewed = new LinkedYarnSegmentSpanRow[256];
            foreach (LinkedYarnSegmentSpanRow lr in linkedColorRows)
            {
                Dictionary<int, int> minNumYcRequiredPerColorInSpanRow = new Dictionary<int, int>();
                foreach (LinkedYarnSegmentSpan ls in lr)
                {
                    if (ls.connectionModuleParameters.conInstanceChain == null && ls.dataPerColor != null)
                    {
                        foreach (LinkedYarnSegmentSpan.PerColorData pcd in ls.dataPerColor)
                        {
                            ColorEntry colorEntry = pcd.ExpandedColor.Color;
                            int ici = colorEntry.ColorIndexWithoutSubcolor;
                            if (colorEntry.IsYarn)
                            {
                                bool sameYc = false;
                                if (lr == linkedSpanRowOfLatsSpanInColorQuiewed[ici] && colIndexOfLatsSpanInColorQuiewed[ici] >= ls.LeftColTimes2 - 2)
                                {
                                    sameYc = true;
                                }
                                if (!sameYc)
                                {
                                    if (!minNumYcRequiredPerColorInSpanRow.ContainsKey(ici))
                                    {
                                        minNumYcRequiredPerColorInSpanRow.Add(ici, 0);
                                    }
                                    minNumYcRequiredPerColorInSpanRow[ici]++;
                                }
                                // The span becomes the latest of its color whether or not it
                                // needed a new carrier.
                                colIndexOfLatsSpanInColorQuiewed[ici] = ls.RightColTimes2;
                                linkedSpanRowOfLatsSpanInColorQuiewed[ici] = lr;
                            }
                            else
                            {
                                // A color that is not yarn counts as exactly one carrier in the
                                // row, however many spans use it.
                                minNumYcRequiredPerColorInSpanRow[ici] = 1;
                            }
                        }
                    }
                }
                // Merging keeps, for each color, the largest row count seen so far; for example,
                // counts 1, 3 and 2 in three rows leave 3.
                foreach (KeyValuePair<int, int> colorNumber in minNumYcRequiredPerColorInSpanRow)
                {
                    if (!minNumYcRequiredPerColor.ContainsKey(colorNumber.Key))
                    {
                        minNumYcRequiredPerColor.Add(colorNumber.Key, colorNumber.Value);
                    }
                    else
                    {
                        if (minNumYcRequiredPerColor[colorNumber.Key] < colorNumber.Value)
                        {
                            minNumYcRequiredPerColor[colorNumber.Key] = colorNumber.Value;
                        }
                    }
                }
            }
            // Sum over all colors; a pattern without any qualifying span gives 0.
            int s = 0;
            foreach (KeyValuePair<int, int> entry in minNumYcRequiredPerColor)
            {
                s += entry.Value;
            }
            return s;
        }

        /// <summary>
        /// Counts the same way as CalculateMinimimumNumberOfYarnCarriers, except that spans are
        /// skipped when they have a connection instance rather than when they belong to an instance
        /// chain.
        /// </summary>
        internal int CalculateMinimimumNumberOfYarnCarriersWithoutKnowingConInstanceChains()
        {
            Dictionary<int, int> minNumYcRequiredPerColor = new Dictionary<int, int>(); ;
            int[] colIndexOfLatsSpanInColorQuiewed = new int[256];
            LinkedYarnSegmentSpanRow[] linkedSpanRowOfLatsSpanInColorQuiewed = new LinkedYarnSegmentSpanRow[256];
            foreach (LinkedYarnSegmentSpanRow lr in linkedColorRows)
            {
                Dictionary<int, int> minNumYcRequiredPerColorInSpanRow = new Dictionary<int, int>();
                foreach (LinkedYarnSegmentSpan ls in lr)
                {
                    // A null connectionModuleParameters counts as having no instance, so such a
                    // span is still counted.
                    if (ls?.connectionModuleParameters?.conInstance == null && ls.dataPerColor != null)
                    {
                        foreach (LinkedYarnSegmentSpan.PerColorData pcd in ls.dataPerColor)
                        {
                            ColorEntry colorEntry = pcd.ExpandedColor.Color;
                            int ici = colorEntry.ColorIndexWithoutSubcolor;
                            if (colorEntry.IsYarn)
                            {
                                bool sameYc = false;
                                if (lr == linkedSpanRowOfLatsSpanInColorQuiewed[ici] && colIndexOfLatsSpanInColorQuiewed[ici] >= ls.LeftColTimes2 - 2)
                                {
                                    sameYc = true;
                                }
                                if (!sameYc)
                                {
                                    if (!minNumYcRequiredPerColorInSpanRow.ContainsKey(ici))
                                    {
                                        minNumYcRequiredPerColorInSpanRow.Add(ici, 0);
                                    }
                                    minNumYcRequiredPerColorInSpanRow[ici]++;
                                }
                                colIndexOfLatsSpanInColorQuiewed[ici] = ls.RightColTimes2;
                                linkedSpanRowOfLatsSpanInColorQuiewed[ici] = lr;
                            }
                            else
                            {
                                minNumYcRequiredPerColorInSpanRow[ici] = 1;
                            }
                        }
                    }
                }
                foreach (KeyValuePair<int, int> colorNumber in minNumYcRequiredPerColorInSpanRow)
                {
                    if (!minNumYcRequiredPerColor.ContainsKey(colorNumber.Key))
                    {
                        minNumYcRequiredPerColor.Add(colorNumber.Key, colorNumber.Value);
                    }
                    else
                    {
                        if (minNumYcRequiredPerColor[colorNumber.Key] < colorNumber.Value)
                        {
                            minNumYcRequiredPerColor[colorNumber.Key] = colorNumber.Value;
                        }
                    }
                }
            }
            int s = 0;
            foreach (KeyValuePair<int, int> entry in minNumYcRequiredPerColor)
            {
                s += entry.Value;
            }
            return s;
        }

        /// <summary>
        /// A null array is ignored, and AddConnectionModuleError skips null entries.
        /// </summary>
        internal void AddConnectionModuleErrors(ConnectionModuleError[] errors)
        {
            if (errors == null)
            {
                return;
            }
            foreach (ConnectionModuleError e in errors)
            {
                AddConnectionModuleError(e);
            }
        }

        internal void AddConnectionModuleError(ConnectionModuleError error)
        {
            if (error == null)
            {
                return;
            }
            if (connectionModuleErrors == null)
            {
                connectionModuleErrors = new List<ConnectionModuleError>();
            }
            connectionModuleErrors.Add(error);
        }

        /// <summary>
        /// Returns the live list, or null when no error has been added.
        /// </summary>
        internal List<ConnectionModuleError> GetConnectionModuleErrors()
        {
            return connectionModuleErrors;
        }

        /// <summary>
        /// Compares the two instances row by row, using each row type's own check, for color,
        /// linked and form rows; differences go through DebugSupport.HandleDifference with doThrow
        /// and identical passed along. The column count check is only a Debug.Assert, and error
        /// rows, part separations, knit-out and ypiIsQ values are not compared.
        /// </summary>
        internal static void Chk4Differences(SpansOfSinglePattern yNative, SpansOfSinglePattern yManaged, bool doThrow, ref bool identical)
        {
            int numCols = yNative.numCols;
            Debug.Assert(numCols == yManaged.numCols);
            if (yNative.colorRows.Length != yManaged.colorRows.Length)
            {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }
            for (int i = 0; i < yNative.colorRows.Length; i++)
            {
                YarnSegmentSpanRow.Chk4Differences(yNative.colorRows[i], yManaged.colorRows[i], doThrow, ref identical);
            }
            for (int i = 0; i < yNative.linkedColorRows.Length; i++)
            {
                LinkedYarnSegmentSpanRow.Chk4Differences(yNative.linkedColorRows[i], yManaged.linkedColorRows[i], doThrow, ref identical);
            }
            for (int i = 0; i < yNative.formRows.Length; i++)
            {
                FormSpanRow.Chk4Differences(yNative.formRows[i], yManaged.formRows[i], doThrow, ref identical);
            }
        }

        /// <summary>
        /// Highest SeparationPartNumber over all part separation rows, or 0 when there are none;
        /// the Kw variant below does the same over kwPartSeparationRows.
        /// </summary>
        internal void CalculateMaxPartNumber()
        {
            maxPartNumber = 0;
            foreach (PartSeparationRow psr in partSeparationRows)
            {
                foreach (PartSeparation ps in psr)
                {
                    maxPartNumber = Math.Max(maxPartNumber, ps.SeparationPartNumber);
                }
            }
        }

        internal void CalculateMaxKwPartNumber()
        {
            maxKwPartNumber = 0;
            foreach (PartSeparationRow psr in kwPartSeparationRows)
            {
                foreach (PartSeparation ps in psr)
                {
                    maxKwPartNumber = Math.Max(maxKwPartNumber, ps.SeparationPartNumber);
                }
            }
        }

        /// <summary>
        /// For pattern spi, each carrier area gets the part number of the first span that uses it.
        /// Every later span of that area with another part number adds a rectangle, and all
        /// rectangles are reported in one message. The numbers are then carried over to the sorted
        /// carrier areas, where a clash between two defined numbers adds a merged-parts message.
        /// numPartsInSinglePattern is the largest sorted-area part number, raised to 1 when that is
        /// not positive.
        /// </summary>
        internal static void FindPartnumbersInSinglePattern(SpansOfOrder S, int spi, int[][] rowIndexesInRecolorSlimState, out int[] partNumberOfSortedYcArea, out int numPartsInSinglePattern, List<EvidenceMessage> messages)
        {
            SpansOfSinglePattern[] rsF = S.SpansOfSinglePattern;
            List<BackReferenceRectangle> repeatedFormPartNumber = new List<BackReferenceRectangle>();
            int[] partNumberOfYcArea = new int[S.YcAreas.Count];
            for (int i = 0; i < partNumberOfYcArea.Length; i++)
            {
                partNumberOfYcArea[i] = -2;   // undefined
            }
            for (int fri = 0; fri < rsF[spi].Length; fri++)
            {
                foreach (YarnSegmentSpan ys in rsF[spi].ColorRow(fri))
                {
                    if (ys.Color != null)
                    {
                        foreach (LinkedYarnSegmentSpan.PerColorData pcd in ys.dataPerColor)
                        {
                            int yaIndex = pcd.YAIndex;
                            int ycAreaIndex = -1;
                            // A negative yarn area index, or a yarn area without a carrier area,
                            // leaves ycAreaIndex at -1, and that color data is skipped.
                            if (yaIndex >= 0)
                            {
                                ycAreaIndex = S.YarnAreas[yaIndex].YcAreaIndex;
                            }
                            if (ycAreaIndex >= 0)
                            {
                                if (partNumberOfYcArea[ycAreaIndex] == -2)
                                {
                                    partNumberOfYcArea[ycAreaIndex] = ys.PartNumber;
                                }
                                else if (partNumberOfYcArea[ycAreaIndex] != ys.PartNumber)
                                {
                                    int rowInRecolorSlimState = rowIndexesInRecolorSlimState[spi][fri];
                                    // The rectangle covers the span's columns on row fri, halving
                                    // the times-2 values; for example, a span from 10 to 17 on row
                                    // 3 gives columns 5 to 8 on row 3.
                                    BackReferenceRectangle brr = BackReferenceRectangle.ConstructWithStartAndEndPoint(
                                        (uint)ys.FromColTimes2 / 2, (uint)fri,
                                        (uint)ys.ToColTimes2 / 2, (uint)fri);
                                    repeatedFormPartNumber.Add(brr);
                                }
                            }
                        }
                    }
                }
            }
            if (repeatedFormPartNumber.Count > 0)
            {
                // One message collects every rectangle and is pinned at the first rectangle's
                // position.
                YCA_RepeatedFormPartNumberInRowMessage repeatedFormPartMessage = new YCA_RepeatedFormPartNumberInRowMessage(repeatedFormPartNumber[0].PinPosition);
                foreach (BackReferenceRectangle brr in repeatedFormPartNumber)
                {
                    repeatedFormPartMessage.Data.BackReferenceRectangles.Rectangles.Add(brr);
                }
                messages.Add(repeatedFormPartMessage);
            }
            partNumberOfSortedYcArea = new int[S.SortedYcAreas.Length];
            for (int i = 0; i < partNumberOfSortedYcArea.Length; i++)
            {
                partNumberOfSortedYcArea[i] = -2;   // undefined
            }
            for (int ycid = 0; ycid < S.YcAreas.Count; ycid++)
            {
                int newPartNumber = partNumberOfYcArea[ycid];
                YcArea ycArea = S.YcAreas[ycid];
                YcArea sortedYcArea = ycArea.SortedYcArea;
                // Carrier areas without a sorted area take no part in the second stage.
                if (sortedYcArea == null)
                {
                    continue;
                }
                int sortedycid = sortedYcArea.YcAreaIndex;
                // An undefined slot takes the incoming number even when that number is itself -2,
                // so a later defined number can still fill it.
                if (partNumberOfSortedYcArea[sortedycid] == -2)
                {
                    partNumberOfSortedYcArea[sortedycid] = newPartNumber;
                }
                else if (newPartNumber != -2 && partNumberOfSortedYcArea[sortedycid] != newPartNumber)
                {
                    // The message gets a default position and lists the design color keys of every
                    // carrier area sharing this sorted area, each key followed by a space.
                    Position<uint> pos = new Position<uint>();
                    string keys = "";
                    for (int i = 0; i < S.YcAreas.Count; i++)
                    {
                        if (S.YcAreas[i].SortedYcArea == sortedYcArea)
                        {
                            keys += S.YcAreas[i].DesignColorKey.ToString() + " ";
                        }
                    }
                    YCA_YarnCarrierAreasOfDifferentPartsMergedMessage m = new YCA_YarnCarrierAreasOfDifferentPartsMergedMessage(keys, pos);
                    messages.Add(m);
                }
            }
            numPartsInSinglePattern = 0;
            if (partNumberOfSortedYcArea.Length > 0)
            {
                // For example, sorted part numbers 2, -2 and 1 give 2; if every entry is -2, or
                // there are no entries, the result becomes 1.
                numPartsInSinglePattern = (int)partNumberOfSortedYcArea.Max();
            }
            if (numPartsInSinglePattern <= 0)
            {
                numPartsInSinglePattern = 1;
            }
        }

        /// <summary>
        /// A negative distOfParts is replaced by a distance measured in the first row where part 1
        /// and some other part both have spans before the row's first technic span. The leftmost
        /// part 1 edge is subtracted from the leftmost edge of the other parts, so edges 10 and 50
        /// in times-2 units give 40. A distance that ends up zero or negative returns false;
        /// otherwise every linked row searches with that distance.
        /// </summary>
        public bool FindEquivalentSpans(int distOfParts)
        {
            if (distOfParts < 0)
            {
                foreach (LinkedYarnSegmentSpanRow erow in linkedColorRows)
                {
                    int startP1 = int.MaxValue;
                    int startP2 = int.MaxValue;
                    foreach (LinkedYarnSegmentSpan espan in erow)
                    {
                        // Spans after the first technic span in a row are not looked at.
                        if (espan.Color.IsTechnic)
                        {
                            break;
                        }
                        if (espan.PartNumber == 1)
                        {
                            startP1 = Math.Min(startP1, espan.LeftColTimes2);
                        }
                        else
                        {
                            startP2 = Math.Min(startP2, espan.LeftColTimes2);
                        }
                    }
                    if (startP1 < int.MaxValue && startP2 < int.MaxValue)
                    {
                        distOfParts = startP2 - startP1;
                        break;
                    }
                }
            }
            if (distOfParts <= 0)
            {
                return false;
            }

            bool result = true;
            foreach (LinkedYarnSegmentSpanRow erow in linkedColorRows)
            {
                result |= erow.FindEquivalentSpans(distOfParts);
            }
            return result;
        }

        /// <summary>
        /// True only when every linked row's check passes; with no rows the result stays true.
        /// </summary>
        internal bool CompareLinks()
        {
            bool result = true;
            foreach (LinkedYarnSegmentSpanRow erow in linkedColorRows)
            {
                result &= erow.CompareLinks();
            }
            return result;
        }
    }
}
