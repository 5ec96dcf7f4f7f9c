/*
 * Builds, from a regionized module's per-row state data, the per-row connection and
 * carriage-direction tables that the module-flattening code reads, and restores the same fields
 * from a typed stream. CreateConnectionModule scans each row's front and rear needle actions,
 * front colours, symbol ids, direction data and range marks. Connection symbols are paired by
 * colour into ConnectionData entries. From these it derives, in order, the incoming and outgoing
 * colour per row, the knit-row mapping, two alternative direction arrays and the inside-colour
 * masks, each step reading arrays the step before filled. Without connections only the direction
 * and design-row arrays are filled and the rest stay null. Read fills an instance made by
 * CreateArray, and ReadLink resolves stored indices into that array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure.SequentialIO;

namespace Phx.Components.Technic
{
    #region ConnectionModuleData
    public partial class ConnectionModuleData
    {
        #region Members

        public string name;
        public UInt16 moduleKey;
        /// <summary>
        /// Number of distinct colours met on connection symbols, numbered 1..numColors. Value 0 in
        /// the per-row colour arrays therefore means no colour. Colours whose connection is later
        /// removed still count here.
        /// </summary>
        public UInt16 numColors;
        /// <summary>
        /// Module row count; every per-row array built by CreateConnectionModule has this length.
        /// </summary>
        public int numRows;
        public int numCols;
        /// <summary>
        /// Rows whose isDesignRow flag is false; after creation this equals
        /// designRowPerKnitRow.Length.
        /// </summary>
        public int numKnitRows;
        public int numDesignRows;

        /// <summary>
        /// Colour index to its pairing of first and second symbol. Entries seen only once are
        /// removed, and the field is null when none remain or the module has no connections.
        /// </summary>
        internal Dictionary<UInt16, ConnectionData> connections;

        /// <summary>
        /// Per module row, the colour index of the connection whose first symbol lies in that row,
        /// or 0; outgoingConnectionColor does the same for the second symbol.
        /// </summary>
        public UInt16[] incomingConnectionColor;
        public UInt16[] outgoingConnectionColor;
        /// <summary>
        /// Per row, the colour the inside-colour simulation uses: the outgoing colour, else the
        /// incoming one, else a colour picked from those currently inside.
        /// </summary>
        internal UInt16[] colorToUse;
        /// <summary>
        /// Bit i is set when colour i was inside before the row was processed, and the after-row
        /// mask likewise once it is done; bit 0 is never set because colours start at 1.
        /// </summary>
        internal UInt16[] maskOfInsideColorsBeforeRow;
        internal UInt16[] maskOfInsideColorsAfterRow;

        /// <summary>
        /// Maps a knit row number to its module row index, listing the non-design rows in ascending
        /// order.
        /// </summary>
        public int[] designRowPerKnitRow;

        /// <summary>
        /// index: moduleRow
        /// </summary>
        internal bool[] isDesignRow;

        /// <summary>
        /// Lowest and highest needle with a valid front or rear action in each row. A row with no
        /// valid needle keeps int.MaxValue and int.MinValue, so first &gt; last marks it as empty.
        /// </summary>
        internal int[] firstNAs;
        internal int[] lastNAs;
        /// <summary>
        /// Per row and needle, whether the front action is transparent; needles carrying a
        /// connection symbol are forced to true.
        /// </summary>
        internal bool[][] isTransparentNa;

        internal SpanType.SpanContens[] spanContens;

        /// <summary>
        /// Row of the first connection created during the scan, or -1 when none was created.
        /// </summary>
        public int FirstKnitInRow;

        public bool[] carriageDirectionIsYCA;

        /// <summary>
        /// Direction per row as converted from the row's carriage direction data; only the
        /// checkMode1 branch writes into it afterwards.
        /// </summary>
        public CarriageDirectionForExpand[] carriageDirectionsForExpand;

        /// <summary>
        /// Two alternative direction assignments per row, each run through flattening separately.
        /// Known directions are copied into both, while unknown connection rows get opposite values
        /// in the two arrays.
        /// </summary>
        public CarriageDirectionForExpand[] carriageDirections1;
        public CarriageDirectionForExpand[] carriageDirections2;

        public CarriageDirection?[] carriageDirections;

        /// <summary>
        /// Needle range marks of each row, copied from the row data.
        /// </summary>
        public NeedleRangeMark[][] rangeMarkPerRow;

        /// <summary>
        /// Connection symbols of each row in needle order; rows without any symbol keep null.
        /// </summary>
        internal LinkedList<ConnectionSymbolInfo>[] symbolsOfRow;

        #endregion Members

        /// <summary>
        /// Returns null when data is null. Otherwise it returns a new instance, whose connection
        /// tables are filled only when the metadata reports connections.
        /// </summary>
        public static ConnectionModuleData CreateConnectionModule(UInt16 keKey, IRegionizedModuleData data)
        {
            // Maps the front colour key found at a connection symbol to a dense index from 1,
            // given in order of first appearance; keys 7, 3, 7 become 1, 2, 1.
            var ikfColorDict = new Dictionary<UInt16, UInt16>();

            if (data == null)
            {
                return null;
            }

            var connectionModuleData = new ConnectionModuleData();
            var moduleDataMetaData = data.MetaData;
            var hasConnections = moduleDataMetaData.HasConnections;

            var numberOfRows = data.StateData.NrOfRows;
            var numberOfneedles = data.StateData.NrOfNeedles;

            // These four arrays are used in both branches below, so they are allocated before the
            // split.
            connectionModuleData.carriageDirectionsForExpand = new CarriageDirectionForExpand[numberOfRows];
            connectionModuleData.carriageDirections = new CarriageDirection?[numberOfRows];
            connectionModuleData.carriageDirectionIsYCA = new bool[numberOfRows];
            connectionModuleData.isDesignRow = new bool[numberOfRows];
            connectionModuleData.FirstKnitInRow = -1;

            connectionModuleData.name = moduleDataMetaData.Name;
            connectionModuleData.numRows = numberOfRows;
            connectionModuleData.numCols = numberOfneedles;
            connectionModuleData.moduleKey = keKey;

            if (hasConnections)
            {
                connectionModuleData.connections = new Dictionary<UInt16, ConnectionData>();
                connectionModuleData.firstNAs = new int[numberOfRows];
                connectionModuleData.lastNAs = new int[numberOfRows];
                connectionModuleData.spanContens = new SpanType.SpanContens[numberOfRows];
                connectionModuleData.incomingConnectionColor = new UInt16[numberOfRows];
                connectionModuleData.outgoingConnectionColor = new UInt16[numberOfRows];
                connectionModuleData.colorToUse = new UInt16[numberOfRows];
                connectionModuleData.maskOfInsideColorsBeforeRow = new UInt16[numberOfRows];
                connectionModuleData.maskOfInsideColorsAfterRow = new UInt16[numberOfRows];
                connectionModuleData.symbolsOfRow = new LinkedList<ConnectionSymbolInfo>[numberOfRows];
                connectionModuleData.rangeMarkPerRow = new NeedleRangeMark[numberOfRows][];

                // Only the outer array is made here; each row's inner array is allocated inside
                // the row loop.
                connectionModuleData.isTransparentNa = new bool[numberOfRows][];
                connectionModuleData.numColors = 0;

                data.StateData.GetColumnByIndex(0);
                for (int r = 0; r < numberOfRows; r++)
                {
                    // Each row is scanned twice: first over needle actions to find its valid span
                    // and span contents, then over symbols, because a symbol's side depends on
                    // that span.
                    var rowData = data.StateData.GetRowByIndex(r);

                    var naf = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                    var naa = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                    var colorFront = rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                    var symbolIds = rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                    var carriageDirectionData = rowData.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                    var needleRangeMarks = rowData.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks);

                    connectionModuleData.isDesignRow[r] = rowData.IsDesignRow;
                    connectionModuleData.rangeMarkPerRow[r] = needleRangeMarks.ToArray();
                    connectionModuleData.carriageDirectionsForExpand[r] = carriageDirectionData.ToCarriageDirection();
                    connectionModuleData.carriageDirections[r] = carriageDirectionData.ToCarriageDirectionEnum();
                    connectionModuleData.carriageDirectionIsYCA[r] = carriageDirectionData.IsYCACarriageDirection();

                    connectionModuleData.isTransparentNa[r] = new bool[numberOfneedles];
                    // Any valid needle replaces these start values; if none is valid they remain,
                    // leaving first > last.
                    int first = int.MaxValue;
                    int last = int.MinValue;

                    bool anyDrop = false;
                    bool anyTransfer = false;
                    bool anyKnitting = false;
                    SpanType.SpanContens spanContens;

                    for (int n = 0; n < numberOfneedles; n++)
                    {
                        // A needle counts as valid when either its front or its rear action is
                        // valid.
                        bool naIsValid = false;

                        int needleFrontIndex = n;
                        if (needleFrontIndex >= 0)
                        {
                            byte naFront = (byte)naf[needleFrontIndex];

                            naIsValid = SpanType.naIsValid[naFront];
                            anyDrop |= SpanType.naIsDrop[naFront];
                            anyTransfer |= SpanType.naIsTransfer[naFront];
                            anyKnitting |= SpanType.naIsKnitting[naFront];
                            // Only the front action decides transparency here; the symbol loop
                            // below may still set it to true.
                            connectionModuleData.isTransparentNa[r][n] = SpanType.naIsTransparent[naFront];
                        }

                        int needleBackIndex = n;
                        if (needleBackIndex >= 0)
                        {
                            byte naBack = (byte)naa[needleBackIndex];

                            naIsValid |= SpanType.naIsValid[naBack];
                            anyDrop |= SpanType.naIsDrop[naBack];
                            anyTransfer |= SpanType.naIsTransfer[naBack];
                            anyKnitting |= SpanType.naIsKnitting[naBack];
                        }

                        if (naIsValid)
                        {
                            first = Math.Min(first, n);
                            last = Math.Max(last, n);
                        }
                    }

                    connectionModuleData.firstNAs[r] = first;
                    connectionModuleData.lastNAs[r] = last;
                    // The three flags select one cell of a 2x2x2 table; for example knitting and
                    // transfer without drop selects [1, 1, 0].
                    spanContens = SpanType.contensTable[anyKnitting ? 1 : 0, anyTransfer ? 1 : 0, anyDrop ? 1 : 0];
                    connectionModuleData.spanContens[r] = spanContens;

                    for (int n = 0; n < numberOfneedles; n++)
                    {
                        // Both symbol kinds are handled alike. The first occurrence of a colour
                        // becomes the incoming side and the second the outgoing side, whichever
                        // kind each one is.
                        if ((symbolIds[n] == SymbolId.connectionIn) || (symbolIds[n] == SymbolId.connectionOut))
                        {
                            connectionModuleData.isTransparentNa[r][n] = true;
                            // A symbol counts as left when it is strictly nearer the first valid
                            // needle than the last. Ties and rows with no valid needle give false.
                            // For first 2, last 10 and n 5, |3| < |5|, so the symbol is left.
                            bool isLeft = first <= last && (Math.Abs(n - first) < Math.Abs(n - last));

                            UInt16 ikfColor = colorFront[n].Key;
                            UInt16 index;
                            if (ikfColorDict.ContainsKey(ikfColor))
                            {
                                index = ikfColorDict[ikfColor];
                            }
                            else
                            {
                                // Pre-increment makes the first colour index 1, keeping 0 free to
                                // mean no connection.
                                connectionModuleData.numColors++;
                                index = connectionModuleData.numColors;
                                ikfColorDict.Add(ikfColor, index);
                            }

                            if (connectionModuleData.symbolsOfRow[r] == null)
                            {
                                connectionModuleData.symbolsOfRow[r] = new LinkedList<ConnectionSymbolInfo>();
                            }
                            connectionModuleData.symbolsOfRow[r].AddLast(
                                new ConnectionSymbolInfo(r, n, index));

                            // A colour's second symbol supplies the out side. Third and later
                            // symbols of that colour only go into symbolsOfRow. Two symbols of one
                            // colour in the same row give inRow equal to outRow.
                            if (connectionModuleData.connections.ContainsKey(index))
                            {
                                var cd = connectionModuleData.connections[index];
                                if (cd.outRow == -1)
                                {
                                    cd.outRow = r;
                                    cd.outFromCol = first;
                                    cd.outToCol = last;
                                    cd.outIsLeft = isLeft;
                                }
                            }
                            else
                            {
                                var cd = new ConnectionData(index);
                                cd.inRow = r;
                                cd.inFromCol = first;
                                cd.inToCol = last;
                                cd.inIsLeft = isLeft;
                                connectionModuleData.connections.Add(cd.color, cd);
                                // Set once, from the row of the first newly created connection.
                                if (connectionModuleData.FirstKnitInRow == -1)
                                {
                                    connectionModuleData.FirstKnitInRow = r;
                                }
                            }
                        }
                    }
                }

                // remove unused connections
                foreach (var item in connectionModuleData.connections.Keys.ToArray())
                {
                    // The keys were copied with ToArray, so entries can be removed while looping.
                    // A connection whose second symbol never appeared still has outRow -1 and is
                    // dropped, though its colour stays counted in numColors.
                    if (connectionModuleData.connections[item].outRow < 0)
                    {
                        connectionModuleData.connections.Remove(item);
                    }
                }
                // An empty dictionary becomes null, so later code tests connections != null rather
                // than Count.
                if (connectionModuleData.connections.Count == 0)
                {
                    connectionModuleData.connections = null;
                }

                if (connectionModuleData.connections != null)
                {
                    foreach (var cd in connectionModuleData.connections.Values)
                    {
                        // If two connections share a row, the one enumerated later overwrites that
                        // row's colour. Rows without a connection keep 0.
                        connectionModuleData.incomingConnectionColor[cd.inRow] = cd.color;
                        connectionModuleData.outgoingConnectionColor[cd.outRow] = cd.color;
                    }
                }

                connectionModuleData.numKnitRows = 0;
                connectionModuleData.numDesignRows = 0;
                var designRowPerKnitRow = new List<int>();
                // Example: isDesignRow [true, false, false, true] gives numDesignRows 2,
                // numKnitRows 2 and designRowPerKnitRow [1, 2].
                for (int i = 0; i < connectionModuleData.numRows; i++)
                {
                    if (connectionModuleData.isDesignRow[i])
                    {
                        connectionModuleData.numDesignRows++;
                    }
                    else
                    {
                        designRowPerKnitRow.Add(i);
                        connectionModuleData.numKnitRows++;
                    }
                }
                connectionModuleData.designRowPerKnitRow = designRowPerKnitRow.ToArray();

                bool checkMode1 = false;
                bool checkMode2 = false;

                int numColorsInRows;
                int numUnknownCarriageDirection;
                numColorsInRows = 0;
                {
                    numUnknownCarriageDirection = 0;
                    {
                        // numColorsInRows counts rows with an incoming or outgoing colour, and
                        // numUnknownCarriageDirection counts those among them whose direction is
                        // not unknown.
                        for (int i = 0; i < connectionModuleData.numRows; i++)
                        {
                            if (connectionModuleData.incomingConnectionColor[i] != 0 || connectionModuleData.outgoingConnectionColor[i] != 0)
                            {
                                numColorsInRows++;

                                if (connectionModuleData.carriageDirectionsForExpand[i] != CarriageDirectionForExpand.unknown)
                                {
                                    numUnknownCarriageDirection++;
                                }
                            }
                        }

                        // If every connection row has a known direction (also the case with no
                        // connection rows at all), checkMode1 applies. If only some do, checkMode2
                        // applies. If none do, the final else branch runs.
                        if (numColorsInRows == numUnknownCarriageDirection)
                        {

                            checkMode1 = true;
                        }
                        else if (numUnknownCarriageDirection > 0)
                        {

                            checkMode2 = true;
                        }

                        // Known rows are copied into both arrays. Each unknown in or out row of a
                        // connection gets opposite directions in the two arrays, chosen by the
                        // side of its symbol.
                        if (checkMode2)
                        {
                            connectionModuleData.carriageDirections1 = new CarriageDirectionForExpand[connectionModuleData.numRows];
                            connectionModuleData.carriageDirections2 = new CarriageDirectionForExpand[connectionModuleData.numRows];
                            for (int i = 0; i < connectionModuleData.numRows; i++)
                            {
                                if (connectionModuleData.carriageDirectionsForExpand[i] != CarriageDirectionForExpand.unknown)
                                {
                                    connectionModuleData.carriageDirections1[i] = connectionModuleData.carriageDirectionsForExpand[i];
                                    connectionModuleData.carriageDirections2[i] = connectionModuleData.carriageDirectionsForExpand[i];
                                }
                            }


                            if (connectionModuleData.connections != null)
                            {
                                foreach (var c in connectionModuleData.connections)
                                {
                                    int rowIndex = c.Value.inRow;
                                    if (connectionModuleData.carriageDirectionsForExpand[rowIndex] == CarriageDirectionForExpand.unknown)
                                    {
                                        // An incoming symbol on the left gives toTheRight in the
                                        // first array and toTheLeft in the second. Outgoing
                                        // symbols below use the reverse mapping.
                                        if (c.Value.inIsLeft)
                                        {
                                            connectionModuleData.carriageDirections1[rowIndex] = CarriageDirectionForExpand.toTheRight;
                                            connectionModuleData.carriageDirections2[rowIndex] = CarriageDirectionForExpand.toTheLeft;
                                        }
                                        else
                                        {
                                            connectionModuleData.carriageDirections1[rowIndex] = CarriageDirectionForExpand.toTheLeft;
                                            connectionModuleData.carriageDirections2[rowIndex] = CarriageDirectionForExpand.toTheRight;
                                        }
                                    }

                                    rowIndex = c.Value.outRow;
                                    if (connectionModuleData.carriageDirectionsForExpand[rowIndex] == CarriageDirectionForExpand.unknown)
                                    {
                                        if (c.Value.outIsLeft)
                                        {
                                            connectionModuleData.carriageDirections1[rowIndex] = CarriageDirectionForExpand.toTheLeft;
                                            connectionModuleData.carriageDirections2[rowIndex] = CarriageDirectionForExpand.toTheRight;
                                        }
                                        else
                                        {
                                            connectionModuleData.carriageDirections1[rowIndex] = CarriageDirectionForExpand.toTheRight;
                                            connectionModuleData.carriageDirections2[rowIndex] = CarriageDirectionForExpand.toTheLeft;
                                        }
                                    }
                                }
                            }

                        }
                        else if (checkMode1)
                        {
                            // Unknown rows are matched against connection in and out rows, and the
                            // first match sets a direction with the same mapping as checkMode2's
                            // first array. Unlike the other branches, this writes into
                            // carriageDirectionsForExpand itself.
                            for (int i = 0; i < connectionModuleData.numRows; i++)
                            {
                                if (connectionModuleData.carriageDirectionsForExpand[i] == CarriageDirectionForExpand.unknown)
                                {
                                    if (connectionModuleData.connections != null)
                                    {
                                        foreach (var c in connectionModuleData.connections)
                                        {
                                            if (i == c.Value.inRow)
                                            {
                                                if (c.Value.inIsLeft)
                                                {
                                                    connectionModuleData.carriageDirectionsForExpand[i] = CarriageDirectionForExpand.toTheRight;
                                                    break;
                                                }
                                                else
                                                {
                                                    connectionModuleData.carriageDirectionsForExpand[i] = CarriageDirectionForExpand.toTheLeft;
                                                    break;
                                                }
                                            }
                                            else if (i == c.Value.outRow)
                                            {
                                                if (c.Value.outIsLeft)
                                                {
                                                    connectionModuleData.carriageDirectionsForExpand[i] = CarriageDirectionForExpand.toTheLeft;
                                                    break;
                                                }
                                                else
                                                {
                                                    connectionModuleData.carriageDirectionsForExpand[i] = CarriageDirectionForExpand.toTheRight;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                            // ToArray makes two independent copies, so the mask step can change
                            // one alternative without touching the other or
                            // carriageDirectionsForExpand.
                            connectionModuleData.carriageDirections1 = connectionModuleData.carriageDirectionsForExpand.ToArray();
                            connectionModuleData.carriageDirections2 = connectionModuleData.carriageDirectionsForExpand.ToArray();
                        }
                        else
                        {
                            // No connection row has a known direction. Only the in and out rows of
                            // connections are filled, and every other row keeps the enum's default
                            // value in both arrays.
                            connectionModuleData.carriageDirections1 = new CarriageDirectionForExpand[connectionModuleData.numRows];
                            connectionModuleData.carriageDirections2 = new CarriageDirectionForExpand[connectionModuleData.numRows];


                            if (connectionModuleData.connections != null)
                            {
                                foreach (var connectionData in connectionModuleData.connections)
                                {
                                    int rowIndex = connectionData.Value.inRow;
                                    if (connectionData.Value.inIsLeft)
                                    {
                                        connectionModuleData.carriageDirections1[rowIndex] = CarriageDirectionForExpand.toTheRight;
                                        connectionModuleData.carriageDirections2[rowIndex] = CarriageDirectionForExpand.toTheLeft;
                                    }
                                    else
                                    {
                                        connectionModuleData.carriageDirections1[rowIndex] = CarriageDirectionForExpand.toTheLeft;
                                        connectionModuleData.carriageDirections2[rowIndex] = CarriageDirectionForExpand.toTheRight;
                                    }

                                    rowIndex = connectionData.Value.outRow;
                                    if (connectionData.Value.outIsLeft)
                                    {
                                        connectionModuleData.carriageDirections1[rowIndex] = CarriageDirectionForExpand.toTheLeft;
                                        connectionModuleData.carriageDirections2[rowIndex] = CarriageDirectionForExpand.toTheRight;
                                    }
                                    else
                                    {
                                        connectionModuleData.carriageDirections1[rowIndex] = CarriageDirectionForExpand.toTheRight;
                                        connectionModuleData.carriageDirections2[rowIndex] = CarriageDirectionForExpand.toTheLeft;
                                    }
                                }

                            }
                        }

                        //calculate maskOfInsideColors
                        for (int row = 0; row < numberOfRows; row++)
                        {
                            // When a row is both an in row and an out row, the outgoing colour
                            // wins because it is assigned second.
                            if (connectionModuleData.incomingConnectionColor[row] > 0)
                            {
                                connectionModuleData.colorToUse[row] = connectionModuleData.incomingConnectionColor[row];
                            }

                            if (connectionModuleData.outgoingConnectionColor[row] > 0)
                            {
                                connectionModuleData.colorToUse[row] = connectionModuleData.outgoingConnectionColor[row];
                            }
                        }


                        // Simulates which colours are inside while walking the rows top to bottom.
                        // Arrays sized numColors + 1 let colour indices be used directly, with
                        // slot 0 unused by connections.
                        if (connectionModuleData.numColors > 0)
                        {
                            var isInside = new bool[connectionModuleData.numColors + 1];
                            var carriageDirectionForExpand = new CarriageDirectionForExpand[connectionModuleData.numColors + 1];
                            var lastUsedIndex = 0;

                            for (int row = 0; row < numberOfRows; row++)
                            {
                                // The before-mask is recorded for every row, including rows the
                                // test below skips.
                                for (int i = 1; i <= connectionModuleData.numColors; i++)
                                {
                                    if (isInside[i])
                                    {
                                        connectionModuleData.maskOfInsideColorsBeforeRow[row] |= (UInt16)(1 << i);
                                    }
                                }

                                // Only non-design rows with at least one valid needle and a
                                // KnittingSpan take part. Every other row keeps an after-mask of 0
                                // and its colorToUse unchanged.
                                if (!connectionModuleData.isDesignRow[row] && connectionModuleData.firstNAs[row] <= connectionModuleData.lastNAs[row]
                                    && connectionModuleData.spanContens[row] == SpanType.SpanContens.KnittingSpan)
                                {
                                    var colorUsed = connectionModuleData.colorToUse[row];
                                    if (colorUsed > 0)
                                    {
                                        // Each knitting-span row of a connection colour toggles
                                        // it: the in row puts it inside and the out row takes it
                                        // out again.
                                        isInside[colorUsed] = !isInside[colorUsed];
                                        lastUsedIndex = colorUsed;
                                        //wenn die Farbe in ensprechender Reihe true ist, kommt er aus links bzw rechts
                                        if (isInside[colorUsed])
                                        {
                                            carriageDirectionForExpand[colorUsed] = connectionModuleData.carriageDirections1[row];
                                        }
                                    }
                                    else
                                    {
                                        // For a row without a connection colour, the search runs
                                        // cyclically from the colour after the last used one to
                                        // find a colour currently inside. For example, with
                                        // numColors 3, inside {1, 3} and lastUsedIndex 1, index 2
                                        // is skipped and 3 is chosen. If nothing is inside after
                                        // numColors steps, the index becomes 0.
                                        int index = lastUsedIndex + 1;

                                        if (index > connectionModuleData.numColors)
                                        {
                                            index = 1;
                                        }

                                        var countNotInside = 0;
                                        while (!isInside[index])
                                        {
                                            index++;
                                            countNotInside++;
                                            if (countNotInside >= connectionModuleData.numColors)
                                            {
                                                index = 0;
                                                break;
                                            }
                                            if (index > connectionModuleData.numColors)
                                            {
                                                index = 1;
                                            }
                                            if (index == lastUsedIndex && isInside[index])
                                            {
                                                break;
                                            }
                                        }
                                        connectionModuleData.colorToUse[row] = (UInt16)index;
                                        // With no fixed direction, the row takes the direction
                                        // stored for the chosen colour as carriageDirections2 and
                                        // its opposite as carriageDirections1. That opposite is
                                        // then stored back, so successive such rows of one colour
                                        // alternate.
                                        if (connectionModuleData.carriageDirections1[row] == CarriageDirectionForExpand.unknown)
                                        {
                                            connectionModuleData.carriageDirections2[row] = carriageDirectionForExpand[connectionModuleData.colorToUse[row]];
                                            connectionModuleData.carriageDirections1[row] = connectionModuleData.carriageDirections2[row].Oposite();
                                            carriageDirectionForExpand[connectionModuleData.colorToUse[row]] = connectionModuleData.carriageDirections1[row];
                                        }
                                        lastUsedIndex = index;
                                    }

                                    for (int i = 1; i <= connectionModuleData.numColors; i++)
                                    {
                                        if (isInside[i])
                                        {
                                            connectionModuleData.maskOfInsideColorsAfterRow[row] |= (UInt16)(1 << i);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // if (!hasConnections) only work with carriageDirectionsForExpand[]
                for (int rowIndex = 0; rowIndex < numberOfRows; rowIndex++)
                {
                    // Only design-row flags and directions are read here. Connection arrays and
                    // designRowPerKnitRow stay null, and numKnitRows stays 0.
                    var rowData = data.StateData.GetRowByIndex(rowIndex);
                    var carriageDirectionData = rowData.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

                    connectionModuleData.isDesignRow[rowIndex] = rowData.IsDesignRow;
                    connectionModuleData.carriageDirectionsForExpand[rowIndex] = carriageDirectionData.ToCarriageDirection();
                    connectionModuleData.carriageDirections[rowIndex] = carriageDirectionData.ToCarriageDirectionEnum();
                    connectionModuleData.carriageDirectionIsYCA[rowIndex] = carriageDirectionData.IsYCACarriageDirection();
                }
            }
            return connectionModuleData;
        }

        #region Constructor

        /// <summary>
        /// Private, so instances come only from CreateConnectionModule or CreateArray.
        /// </summary>
        private ConnectionModuleData()
        {
        }

        #endregion Constructor

        #region import/export

        /// <summary>
        /// Fills this instance from the stream in a fixed field order, each array preceded by its
        /// count. Fields are read only when the header reports version 1. The trailing integer is
        /// read in every case and discarded.
        /// </summary>
        internal void Read(TypedReader r, ImportArrays a)
        {
            int metaVersion = -1;
            r.ReadVersionHeader(347823434, out metaVersion, out _);
            if (metaVersion == 1)
            {
                moduleKey = r.ReadUInt16();
                name = r.ReadString();
                numRows = r.ReadInt();
                numKnitRows = r.ReadInt();
                numCols = r.ReadInt();
                numDesignRows = r.ReadInt();
                numColors = r.ReadUInt16();
                // Read and discarded.
                r.ReadBool();
                FirstKnitInRow = r.ReadInt();

                long count = r.ReadCount();
                this.carriageDirectionsForExpand = new CarriageDirectionForExpand[count];
                for (long i = 0; i < count; i++)
                {
                    this.carriageDirectionsForExpand[i] = (CarriageDirectionForExpand)r.ReadInt();
                }
                count = r.ReadCount();
                this.carriageDirectionIsYCA = new bool[count];
                for (long i = 0; i < count; i++)
                {
                    this.carriageDirectionIsYCA[i] = r.ReadBool();
                }
                count = r.ReadCount();
                this.isDesignRow = new bool[count];
                for (long i = 0; i < count; i++)
                {
                    this.isDesignRow[i] = r.ReadBool();
                }
                // Each connection is stored as a key plus a link index. ConnectionData.ReadLink
                // resolves that index into ImportArrays, so those objects must already exist
                // there. An empty count leaves an empty dictionary here, not null as
                // CreateConnectionModule would.
                count = r.ReadLinkCount();
                this.connections = new Dictionary<ushort, ConnectionData>();
                for (long i = 0; i < count; i++)
                {
                    ushort key = r.ReadUInt16();
                    ConnectionData cd = ConnectionData.ReadLink(r, a);
                    this.connections[key] = cd;
                }
                count = r.ReadCount();
                this.firstNAs = new int[count];
                for (long i = 0; i < count; i++)
                {
                    this.firstNAs[i] = r.ReadInt();
                }
                count = r.ReadCount();
                this.lastNAs = new int[count];
                for (long i = 0; i < count; i++)
                {
                    this.lastNAs[i] = r.ReadInt();
                }
                count = r.ReadCount();
                this.spanContens = new SpanType.SpanContens[count];
                for (long i = 0; i < count; i++)
                {
                    this.spanContens[i] = (SpanType.SpanContens)r.ReadInt();
                }
                count = r.ReadCount();
                this.incomingConnectionColor = new ushort[count];
                for (long i = 0; i < count; i++)
                {
                    this.incomingConnectionColor[i] = r.ReadUInt16();
                }
                count = r.ReadCount();
                this.outgoingConnectionColor = new ushort[count];
                for (long i = 0; i < count; i++)
                {
                    this.outgoingConnectionColor[i] = r.ReadUInt16();
                }
                count = r.ReadCount();
                this.colorToUse = new ushort[count];
                for (long i = 0; i < count; i++)
                {
                    this.colorToUse[i] = r.ReadUInt16();
                }
                count = r.ReadCount();
                this.maskOfInsideColorsBeforeRow = new ushort[count];
                for (long i = 0; i < count; i++)
                {
                    this.maskOfInsideColorsBeforeRow[i] = r.ReadUInt16();
                }
                count = r.ReadCount();
                this.maskOfInsideColorsAfterRow = new ushort[count];
                for (long i = 0; i < count; i++)
                {
                    this.maskOfInsideColorsAfterRow[i] = r.ReadUInt16();
                }
                count = r.ReadCount();
                // Every row gets a list here, even an empty one, whereas CreateConnectionModule
                // leaves rows without symbols null.
                this.symbolsOfRow = new LinkedList<ConnectionSymbolInfo>[count];
                for (long i = 0; i < count; i++)
                {
                    this.symbolsOfRow[i] = new LinkedList<ConnectionSymbolInfo>();
                    long count2 = r.ReadCount();
                    for (long j = 0; j < count2; j++)
                    {
                        ConnectionSymbolInfo cd = new ConnectionSymbolInfo();
                        cd.Read(r);
                        this.symbolsOfRow[i].AddLast(cd);
                    }
                }
                count = r.ReadCount();
                this.rangeMarkPerRow = new NeedleRangeMark[count][];
                for (long i = 0; i < count; i++)
                {
                    long count2 = r.ReadCount();
                    this.rangeMarkPerRow[i] = new NeedleRangeMark[count2];
                    for (long j = 0; j < count2; j++)
                    {
                        this.rangeMarkPerRow[i][j] = (NeedleRangeMark)r.ReadByte(true);
                    }
                }
                count = r.ReadCount();
                this.isTransparentNa = new bool[count][];
                for (long i = 0; i < count; i++)
                {
                    long count2 = r.ReadCount();
                    this.isTransparentNa[i] = new bool[count2];
                    for (long j = 0; j < count2; j++)
                    {
                        this.isTransparentNa[i][j] = r.ReadBool();
                    }
                }
                count = r.ReadCount();
                this.designRowPerKnitRow = new int[count];
                for (long i = 0; i < count; i++)
                {
                    this.designRowPerKnitRow[i] = r.ReadInt();
                }
                count = r.ReadCount();
                this.carriageDirections1 = new CarriageDirectionForExpand[count];
                for (long i = 0; i < count; i++)
                {
                    this.carriageDirections1[i] = (CarriageDirectionForExpand)r.ReadInt();
                }
                count = r.ReadCount();
                this.carriageDirections2 = new CarriageDirectionForExpand[count];
                for (long i = 0; i < count; i++)
                {
                    this.carriageDirections2[i] = (CarriageDirectionForExpand)r.ReadInt();
                }
                // From here the results of CalculateAllSolutions are restored: state tables, links
                // and solutions. directionsOfLastPass and fixedColorsOfLastPass are not part of
                // the stream.
                count = r.ReadCount();
                this.reachableStatesOfRow = new int[count];
                for (long i = 0; i < count; i++)
                {
                    this.reachableStatesOfRow[i] = r.ReadInt();
                }
                maxNumStates = r.ReadInt();
                count = r.ReadCount();
                this.stateTable = new int[count];
                for (long i = 0; i < count; i++)
                {
                    this.stateTable[i] = r.ReadInt();
                }
                count = r.ReadCount();
                this.inverseStateTable = new int[count];
                for (long i = 0; i < count; i++)
                {
                    this.inverseStateTable[i] = r.ReadInt();
                }
                count = r.ReadCount();
                this.leftLinks = new LinkInfo[count];
                for (long i = 0; i < count; i++)
                {
                    LinkInfo li = new LinkInfo();
                    li.Read(r);
                    this.leftLinks[i] = li;
                }
                count = r.ReadCount();
                this.rightLinks = new LinkInfo[count];
                for (long i = 0; i < count; i++)
                {
                    LinkInfo li = new LinkInfo();
                    li.Read(r);
                    this.rightLinks[i] = li;
                }

                count = r.ReadCount();
                this.AllSolutions = new LinkedList<SolutionRowInfo[]>();
                for (long i = 0; i < count; i++)
                {
                    long count2 = r.ReadCount();
                    SolutionRowInfo[] s = new SolutionRowInfo[count2];

                    for (long j = 0; j < count2; j++)
                    {
                        SolutionRowInfo sInfo = new SolutionRowInfo();
                        // SolutionRowInfo is a struct, so it is filled in the local variable first
                        // and then copied into the array slot.
                        sInfo.Read(r);
                        s[j] = sInfo;
                    }
                    this.AllSolutions.AddLast(s);
                }
            }
            r.ReadInt();
        }

        /// <summary>
        /// Resolves a stored index into the pre-created array in ImportArrays; a negative index
        /// stands for null.
        /// </summary>
        internal static ConnectionModuleData ReadLink(TypedReader r, ImportArrays a)
        {
            long index = r.ReadInt();
            if (index < 0)
            {
                return null;
            }
            else
            {
                return a.connectionModuleData[index];
            }

        }

        /// <summary>
        /// Allocates empty placeholders through the private constructor, so links can point at them
        /// before Read fills them.
        /// </summary>
        internal static ConnectionModuleData[] CreateArray(int nrOfElements)
        {
            var array = new ConnectionModuleData[nrOfElements];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = new ConnectionModuleData();
            }
            return array;
        }
        #endregion
    }
    #endregion ConnectionModuleData
}
