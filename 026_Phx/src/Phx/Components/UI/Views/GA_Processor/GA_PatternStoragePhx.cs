/*
 * Converts a pattern's per-row state data into the row, needle-action, stitch-length and colour
 * arrays of the GA_PatternStorage base, which the fabric view draws from. ReadPhxData first builds
 * static needle-action lookup tables, which all instances share and which are built only once. It
 * then readies a per-instance stitch-length cache, converts every row through ReadRow and finally
 * builds the carrier colour (FDF) table with CalculateFDFTable. ReadPhxDataIncremental re-reads a
 * range of rows into the arrays that ReadPhxData allocated and then rebuilds the colour table.
 * highestValidRow tracks progress: -1 before any row is read, the last converted row index while
 * reading, and numRows + 1 once a pass is complete.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Contracts;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure.Extensions;
using Phx.Components.Infrastructure.VisionHelper.PixelBufferToolbox;
using Phx.Components.UI.Views.GA_Processor.FDFCollection;
using System;
using System.Linq;

namespace Phx.Components.UI.Views.GA_Processor
{
    /// <summary>
    /// Class derived from GA_PatternStorage to overwrite all routines reading pattern specific data
    /// </summary>
    public class GA_PatternStoragePhx : GA_PatternStorage
    {
        /// <summary>
        /// Pattern data of the pattern on the FabricView buffer
        /// </summary>
        protected ISinglePatternStateDataBase stateData;

        /// <summary>
        /// Flags to controll optional proccessing steps
        /// </summary>
        private int conversionFlags;

        /// <summary>
        /// Lookuptable to convert PhönixPattern KnitType nd NeedleAction to GA_PatternStorage NeedleAction
        /// </summary>
        static private GA_Types.NeedleAction[][] naConversionTable;

        /// <summary>
        /// Lookuptable to convert PhönixPattern KnitType nd NeedleAction to determine needleHit at 4 bed management machine
        /// </summary>
        static private bool[] is4BedNeedleAction;

        /// <summary>
        /// flags to track, that our lookuptable has been created once
        /// </summary>
        static private bool naTableInitDone = false;

        /// <summary>
        /// Stichlength table of the Phönix pattern
        /// </summary>
        private ITableRefStitchLength stitchLengthTable;

        /// <summary>
        /// Lookaside buffer to not calculate the 4 bed management.Hit value
        /// over and over again for FDF kinds. Only relevant for 4 bed management
        /// machines, keyed by FDFKind
        /// </summary>
        private ushort[] stichLengthCache;

        /// <summary>
        /// Lookaside buffer to not calculate the 4 bed management.Hit value
        /// over and over again for FDF kinds. Only relevant for 4 bed management
        /// machines, keyed by FDFKind
        /// </summary>
        private bool?[] mgCache;

        /// <summary>
        /// Constructs the PhoenixPattern derived version of a GA_ReplayVisionImage
        /// </summary>
        /// <param name="stateData">Stated Data of PhoenixPattern</param>
        /// <param name="flags">Flags to control conversion and processing of the pattern</param>
        public GA_PatternStoragePhx(ISinglePatternStateDataBase stateData, int flags)
        {
            // The row watermark starts at -1, so no row counts as converted until ReadPhxData or
            // ReadPhxDataIncremental has processed it.
            this.ClearHighestValidRow();

            // The state data is only stored here and nothing is read yet; ReadPhxData must run
            // before ReadPhxDataIncremental, because only ReadPhxData sizes the row arrays and
            // readies the lookup tables.
            this.stateData = stateData;
            this.conversionFlags = flags;
        }

        /// <summary>
        /// Maps a row UID of the state data to that row's 0-based index, or to -1 when GetRowByUid
        /// yields no row, so callers must treat a negative result as "no such row".
        /// </summary>
        public override int TransformRowIdToRowNumber(uint rowId)
        {
            var row = this.stateData.GetRowByUid(rowId);
            return row != null ? row.RowIndex : -1;
        }

        /// <summary>
        /// Clears the count of valid rows in the GA_PatternStorage
        /// </summary>
        public void ClearHighestValidRow()
        {
            // -1 is the value before any row has been read; the readers below then raise it to
            // each converted row index and finally to numRows + 1.
            highestValidRow = -1;
        }

        /// <summary>
        /// Full conversion of the pattern. oparam has to be a boxed (GA_ProgressMonitor, int) value
        /// tuple, or the cast throws; a null monitor inside the tuple just skips the progress
        /// updates. The order matters: dimensions, then lookup tables, then rows, then the colour
        /// table, since CalculateFDFTable scans rowInfos.
        /// </summary>
        public void ReadPhxData(object oparam)
        {
            var param = ((GA_ProgressMonitor progressMonitor, int) )oparam;
            var progressMonitor = param.progressMonitor;

            // The row count comes from enumerating stateData.Rows, and the rows are then fetched
            // by position 0 to numRows - 1.
            numRows = stateData.Rows.Count();
            // Width is taken from row 0's front needle actions alone; ReadRow then reads exactly
            // numCols entries per bed from every row.
            int maxConfirmedLoopLength = stateData.GetRowByIndex(0).GetOrDefault(NeedleDataKind.NeedleActionFront).Length;
            numCols = maxConfirmedLoopLength;
            // Only a front and a rear bed are converted; ReadRow sizes its per-bed arrays with
            // numBeds but loops over exactly two beds.
            numBeds = 2;
            numFdfs = 0x10000;                  // we create the pattern color table from Phoenix row data, so we inizialze with an empty 0x00000000 (transparent) color
            visualRowsPresent = false;

            this.isTechnicPattern = false;

            mgCache = new bool?[0x10000];

            needleDist = 1.814f;
            bedDist = 1.0f;

            // The needle-action tables are static and built once for all instances. The
            // stitch-length cache belongs to this instance and must be ready before the row loop,
            // because ReadRow calls GetStitchLength for every needle.
            this.InitNATable();
            this.InitStichLengthTable();

            // One RowInfo per row; ReadPhxDataIncremental later overwrites entries of this array
            // in place and never resizes it.
            this.rowInfos = new GA_Types.RowInfo[numRows];

            for (var r = 0; r < numRows; r++)
            {
                // The element is passed by ref, so ReadRow writes straight into rowInfos[r].
                this.ReadRow(this.stateData, r, ref this.rowInfos[r]);
                // Raised after each row, so the watermark names the last row that is fully
                // converted.
                this.highestValidRow = r;

                // The monitor is optional; when present, after the 42nd row of 120 it shows
                // ProcessingRow 41 and MaxRows 120.
                if (progressMonitor != null)
                {
                    progressMonitor.ProcessingRow = r;
                    progressMonitor.MaxRows = NumRows;
                }
            }

            // We have all relevant info to create a FDF color lookup table now:
            this.CalculateFDFTable(this.stateData, true);
            // Set only after CalculateFDFTable has finished, to a value above every row index.
            this.highestValidRow = this.numRows + 1;

            // Changing the monitor's phase makes it time the finished phase and signal the new
            // one; see GA_ProgressMonitor.ActivePhase.
            if (progressMonitor != null)
                progressMonitor.ActivePhase = GA_ProgressMonitor.Phase.Process_StichData;

        }

        /// <summary>
        /// Re-converts rows fromRow to toRow inclusive into the existing rowInfos array; for
        /// example, fromRow 10 and toRow 12 re-read three rows. It neither allocates rowInfos nor
        /// sets numCols, the lookup tables or the stitch-length cache, so ReadPhxData must have run
        /// first, and both bounds must lie within 0 to numRows - 1. The only return value in the
        /// code is true.
        /// </summary>
        public bool ReadPhxDataIncremental(int fromRow, int toRow)
        {
            for (int r = fromRow; r <= toRow; r++)
            {
                this.ReadRow(stateData, r, ref rowInfos[r]);
                this.highestValidRow = r; 
            }

            // The colour table is rebuilt over all rows, not just the re-read range, because
            // CalculateFDFTable allocates a fresh fdfInfos and rescans every rowInfos entry.
            this.CalculateFDFTable(this.stateData, true);

            // As in ReadPhxData, the watermark ends above every row index once the colour table is
            // current.
            this.highestValidRow = this.numRows + 1;

            return true;
        }

        /// <summary>
        /// Turns a colour table key into a packed 0x00BBGGRR value; for example, Red 0x12, Green
        /// 0x34 and Blue 0x56 give 0x00563412. The int is cast to ushort, so only its low 16 bits
        /// select the key, and a key missing from the project's colour table yields white.
        /// </summary>
        public override uint GetRgbColorForColorIndex(int ColorIndex)
        {
            // 'ColorIndex' is an top byte of FDF Index (= Alpha) + TableColor Key of a yarn color (= RGB)
            ITableRefColor colorTable = this.stateData.SinglePattern.Order.PatternCollection.PatternProject.TableColor;
            Key16 colorKey = new Key16((ushort)ColorIndex);
            uint rgbColor = 0x00FFFFFF; // Byte order is b-g-r(!)

            // Only keys present in the table change the result; otherwise the white default set
            // above is returned.
            if (colorTable.ContainsKey(colorKey))
            {
                var tableItem = colorTable[colorKey];

                uint r = tableItem.ItemColor.Red;
                uint g = tableItem.ItemColor.Green;
                uint b = tableItem.ItemColor.Blue;

                rgbColor = b << 16 | g << 8 | r;
            }

            return rgbColor;
        }

        /// <summary>
        /// Converts one state row into the processor's row info: per bed the needle actions
        /// (through naConversionTable), the stitch lengths (through the stitch length table, in
        /// 1/100 mm, 65535 where none is given) and the colour keys (the carrier (FDF) index and
        /// the design colour), then the visual row, racking, carriage direction and the carrier
        /// movements. This version's row holds a front and a rear bed only.
        /// </summary>
        private void ReadRow(IStateDataBase stateDataLocal, int currentRow, ref GA_Types.RowInfo row)
        {
            // The row is fetched by position, so currentRow is a 0-based index, not the row UID
            // that TransformRowIdToRowNumber takes.
            IRowData rowData = stateDataLocal.GetRowByIndex(currentRow);

            // Every array is freshly allocated, so re-reading a row replaces all of its earlier
            // data instead of merging into it.
            row.NAs = new GA_Types.NeedleAction[numBeds][];
            row.MLs = new ushort[numBeds][];
            row.FDFIndexes = new ushort[numBeds][];
            row.DesignColors = new ushort[numBeds][];
            // Five racking slots: only slot 0 takes the row's own racking, while slots 1 to 4 are
            // set below to transfer racking with amount 0.
            row.RackDiff = new GA_Types.RackingDifferenz[5];
            row.VisualRow = new ushort[numCols];
            // IsMg and Contains4Bed only get their defaults here, all false.
            row.IsMg = new bool[numCols];
            row.Contains4Bed = false;

            // The fabric view finds a row's elements by its visual row number (FindVisualRowBaseY).
            for (int col = 0; col < numCols; col++)
                row.VisualRow[col] = (ushort)rowData.VisualRowNumber;

            // Racking: the rear bed's value, negated, with its kind; the other slots transfer.
            var rackingType = rowData.GetOrDefault(ControlDataKind.RackingRearType) as IControlDataRackingRearType;
            var rackingValue = rowData.GetOrDefault(ControlDataKind.RackingRearValue) as IControlDataRackingRearValue;
            // With no racking value, the negation lifts to null and the amount falls back to 0; a
            // rear value of 3 becomes -3.
            row.RackDiff[0].Amount = -(rackingValue?.Value) ?? 0;
            // If the row has no racking type entry, slot 0 keeps the default Kind of a new array
            // element; an entry whose RackingType is null counts as transfer.
            if (rackingType != null)
            {
                switch (rackingType.RackingType ?? RackingTypeKind.Transfer)
                {
                    case RackingTypeKind.Normal:
                        row.RackDiff[0].Kind = GA_Types.RackingKind.RC_Normal;
                        break;
                    case RackingTypeKind.Half:
                        row.RackDiff[0].Kind = GA_Types.RackingKind.RC_Halb;
                        break;
                    case RackingTypeKind.Transfer:
                        row.RackDiff[0].Kind = GA_Types.RackingKind.RC_Umhaengen;
                        break;
                }
            }
            for (int i = 1; i < 5; i++)
            {
                row.RackDiff[i].Kind = GA_Types.RackingKind.RC_Umhaengen;
                row.RackDiff[i].Amount = 0;
            }

            // The front bed's empty colour key is used for both beds, so a rear colour equal to it
            // is also mapped to 0.
            ushort emptyColor = stateDataLocal.DefaultNeedleData.EmptyColorIndexFrontValue.Key;

            for (int bed = 0; bed < 2; bed++)
            {
                INeedleDataNeedleAction needleActions;
                INeedleDataColorIndex colors;
                INeedleDataStitchLengthIndex stitchLengths;
                // Bed 0 is compared with NB_Front; any other bed value reads the rear-bed data.
                if (bed == (int)GA_Types.NeedleBed.NB_Front)
                {
                    needleActions = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                    colors = rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                    stitchLengths = rowData.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront);
                }
                else
                {
                    needleActions = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                    colors = rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
                    stitchLengths = rowData.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear);
                }

                // The locals alias the arrays just stored in row, so filling them fills the row.
                var na = row.NAs[bed] = new GA_Types.NeedleAction[numCols];
                var ml = row.MLs[bed] = new ushort[numCols];
                var fdf = row.FDFIndexes[bed] = new ushort[numCols];
                var design = row.DesignColors[bed] = new ushort[numCols];

                for (int col = 0; col < numCols; col++)
                {
                    // The needle action's byte value indexes the table for this bed, built by
                    // InitNATable, so the same id can map differently per bed: id 64 becomes
                    // NA_GebenNachHinten on the front bed and NA_GebenNachVorne on the rear.
                    na[col] = naConversionTable[bed][(byte)needleActions[col]];
                    // Each distinct key is resolved through the instance cache, so the
                    // stitch-length table is consulted at most once per key while the cached value
                    // is non-zero.
                    ml[col] = this.GetStitchLength(stitchLengths[col]);

                    // The empty colour is key 0, which the FDF table draws white.
                    ushort color = colors[col].Key;
                    fdf[col] = color != emptyColor ? color : (ushort)0;
                    // The design colour is a copy of the mapped FDF key, so both arrays hold the
                    // same values after this loop.
                    design[col] = fdf[col];
                }
            }

            // Carrier movements: the carrier's colour key and its needle range in this row.
            row.NumFdfMovements = 0;
            // A row without carrier data keeps NumFdfMovements at 0 and a null FdfMovement array,
            // so readers must check for null.
            row.FdfMovement = null;
            if (rowData.GetOrDefault(ControlDataKind.Ycs) is IControlDataYcs ycs)
            {
                row.NumFdfMovements = ycs.Count;
                row.FdfMovement = new GA_Types.FdfMovement[ycs.Count];
                for (int i = 0; i < ycs.Count; i++)
                {
                    IControlDataYc yc = ycs.GetAt(i);
                    // Each movement carries the carrier's colour key and its left and right needle
                    // positions; the three trailing constructor values are passed as 0.
                    row.FdfMovement[i] = new GA_Types.FdfMovement(yc.YcColorKey.Key, yc.ColorPosLeftNeedle, yc.ColorPosRightNeedle, 0, 0, 0);
                }
            }

            // A row without a direction of its own alternates: even rows go left, odd rows right.
            var carriageDir = rowData.GetOrDefault(ControlDataKind.CarriageDirection) as IControlDataCarriageDirection;
            // An explicit instruction is used only if the entry exists, is not flagged as auto and
            // holds a value. LeftToRight maps to CD_ToTheRight, and any other instruction maps to
            // CD_ToTheLeft.
            if (carriageDir != null && !carriageDir.IsAuto && carriageDir.CarriageDirectionInstruction.HasValue)
            {
                row.CD = carriageDir.CarriageDirectionInstruction == CarriageDirection.LeftToRight
                    ? GA_Types.CarriageDirection.CD_ToTheRight
                    : GA_Types.CarriageDirection.CD_ToTheLeft;
            }
            else
            {
                row.CD = currentRow % 2 == 0 ? GA_Types.CarriageDirection.CD_ToTheLeft : GA_Types.CarriageDirection.CD_ToTheRight;
            }
        }

        /// <summary>
        /// Stitch length (1/100 mm) of a stitch length table key for this pattern's gauge, kept in
        /// stichLengthCache; 65535 (no length given) for a key the table does not hold.
        /// </summary>
        private ushort GetStitchLength(Key16 key)
        {
            // A slot of 0 means the key has not been looked up yet, so a length that really comes
            // out as 0 is looked up again on each call. The cache has one slot for every possible
            // 16-bit key, so any Key16 indexes it.
            if (this.stichLengthCache[key.Key] == 0)
            {
                // A missing table or a key the table lacks stores 65535, which then stays cached
                // like any real length.
                this.stichLengthCache[key.Key] = this.stitchLengthTable != null && this.stitchLengthTable.ContainsKey(key)
                    ? this.stitchLengthTable[key].GetMmValue(this.stateData.SinglePattern)
                    : (ushort)65535;
            }
            // Later calls for the same key return the cached value without touching the table.
            return this.stichLengthCache[key.Key];
        }

        /// <summary>
        /// Calculates Indexes for front and back Front Draw Color Table which is used by FabricView 
        /// control to display the pattern.
        /// </summary>
        /// <param name="stateData">the current StateData</param> 
        /// <param name="ignoreFdfs">ignore existing fdfs in cps using only yarnIds instead</param>
        private void CalculateFDFTable(IStateDataBase stateData, bool ignoreFdfs)
        {
            // Project and order tables come from the stateData field, while the first pass scans
            // rows through the stateData parameter; both callers pass the field, so both read the
            // same pattern.
            IPatternProjectData projectData = this.stateData.SinglePattern.Order.PatternCollection.PatternProject;
            // One flag per 16-bit key, shared by both passes, so each key gets its FdfInfo from
            // whichever pass meets it first and is written at most once per call.
            bool[] hashedFdfs = new bool[0x10000];
            hashedFdfs.Initialize();

            this.numFdfs = 0x10000; // reset FDF table (needed for incremental rendering while generating pattern)

            bool changedFdf = false;

            ITableRefColor colorTable = projectData.TableColor;
            ITableRefPlatingColor platingColorTable = projectData.TablePlatingColor;

            ITableRefYc ycTable;
            ITableRefPlatingYarnCarrier platingYcTable = null;
            // The order is cast to ITableYcAndTechnicPresenter to reach its carrier table; an
            // order that does not implement it makes the cast throw.
            ycTable = ((ITableYcAndTechnicPresenter)this.stateData.SinglePattern.Order).TableYc;
            platingYcTable = this.stateData.SinglePattern.Order.TablePlatingYarnCarrier;

            // A new array on every call drops all entries from an earlier call; keys met in
            // neither pass keep a default FdfInfo.
            this.fdfInfos = new GA_Types.FdfInfo[this.numFdfs];


            for (int i = 0; i < this.numRows; i++)
            {
                // First pass: carrier keys listed in the rows' carrier movement data, met in row
                // order.
                IControlDataYcs ycs = stateData.GetRowByIndex(i).GetOrDefault(ControlDataKind.Ycs) as IControlDataYcs;
                if (ycs != null)
                {
                    foreach (IControlDataYc fdfMovement in ycs)
                    {
                        if (!hashedFdfs[fdfMovement.YcColorKey.Key])
                        {
                            ushort fdfKey = fdfMovement.YcColorKey.Key;
                            hashedFdfs[fdfKey] = true;
                            byte r = colorTable[fdfMovement.YcColorKey].ItemColor.Red;
                            byte g = colorTable[fdfMovement.YcColorKey].ItemColor.Green;
                            byte b = colorTable[fdfMovement.YcColorKey].ItemColor.Blue;

                            // Packed as in GetRgbColorForColorIndex, with blue in the high byte:
                            // Red 0x10, Green 0x20 and Blue 0x30 give 0x302010. The working and
                            // plating colours start out equal.
                            int workingColor = b << 16 | g << 8 | r;
                            int platingColor = b << 16 | g << 8 | r;
                            int plainColor = workingColor;
                            int forgroundColor = workingColor;
                            int replaceColor = 0;

                            // The key's table colour type selects the extra handling below; yarn
                            // carrier and technic colours both count as process colours.
                            var tableColorKind = ((Key16)fdfKey).GetTableColorType();
                            bool isProcessColor = tableColorKind == TableColorTypes.YarnCarrierColor || tableColorKind == TableColorTypes.TechnicColor;

                            if (tableColorKind == TableColorTypes.YarnCarrierColor)
                            {
                                // For a yarn carrier key with a non-empty assigned yarn colour,
                                // the yarn's RGB becomes the plain colour and the yarn key becomes
                                // the foreground value. Otherwise the foreground stays the packed
                                // working colour.
                                var yarnColorKey = ycTable[fdfMovement.YcColorKey].AssignedYarnColor;
                                if (yarnColorKey.Key != KeKey16.Empty.Key)
                                {
                                    forgroundColor = yarnColorKey.Key;
                                    r = colorTable[yarnColorKey].ItemColor.Red;
                                    g = colorTable[yarnColorKey].ItemColor.Green;
                                    plainColor = colorTable[yarnColorKey].ItemColor.Blue << 16 | g << 8 | r;
                                }
                            }

                            // Storing any entry sets changedFdf, which tells the check below that
                            // this pass found at least one carrier.
                            this.fdfInfos[fdfKey] = new GA_Types.FdfInfo(workingColor, platingColor, plainColor, replaceColor, forgroundColor, isProcessColor);

                            changedFdf = true;
                        }
                    }
                }
            }

            // Both callers pass ignoreFdfs true, so this second pass always runs and adds any key
            // in the converted rows that the first pass did not meet. With false, it would run
            // only when the first pass found no carrier movements at all.
            if (!changedFdf || ignoreFdfs)
            {
                // This pattern has no FDF colors assigned to it, so use yarn colors from ConfirmedLoop GridData array to identify and set up FDFs
                for (int row = 0; row < this.numRows; row++)
                {
                    // For each row, the front bed is scanned first, then the rear bed of the same
                    // row, using the colour keys that ReadRow stored per needle.
                    ushort[] feIndex = this.rowInfos[row].FDFIndexes[(int)GA_Types.NeedleBed.NB_Front];

                    for (int c = 0; c < this.numCols; c++)
                    {
                        ushort fdfKey = feIndex[c];

                        if (!hashedFdfs[fdfKey])
                        {
                            hashedFdfs[fdfKey] = true;

                            byte r = colorTable[new Key16(fdfKey)].ItemColor.Red;
                            byte g = colorTable[new Key16(fdfKey)].ItemColor.Green;
                            byte b = colorTable[new Key16(fdfKey)].ItemColor.Blue;
                            if (fdfKey == 0)
                            {
                                r = 0xFF;
                                g = 0xFF;
                                b = 0xFF;
                            }

                            // Same packing as in the first pass, applied to the possibly whitened
                            // values.
                            int workingColor = b << 16 | g << 8 | r;
                            int platingColor = b << 16 | g << 8 | r;
                            int plainColor = workingColor;
                            int replaceColor = 0;

                            var tableColorKind = ((Key16)fdfKey).GetTableColorType();
                            // For yarn keys, the full key is used as the carrier key, as in the
                            // back-bed pass.
                            int yarnId = fdfKey;
                            bool isProcessColor = tableColorKind == TableColorTypes.YarnCarrierColor || tableColorKind == TableColorTypes.TechnicColor;

                            // For a yarn carrier key, the assigned yarn colour, if any, changes
                            // only the plain colour here; the working colour stays the key's own
                            // colour.
                            if (tableColorKind == TableColorTypes.YarnCarrierColor)
                            {
                                var yarnColorKey = ycTable[(Key16)yarnId].AssignedYarnColor;
                                if (yarnColorKey.Key != KeKey16.Empty.Key)
                                {
                                    r = colorTable[yarnColorKey].ItemColor.Red;
                                    g = colorTable[yarnColorKey].ItemColor.Green;
                                    b = colorTable[yarnColorKey].ItemColor.Blue;

                                    plainColor = b << 16 | g << 8 | r;
                                }
                            }
                            else if (tableColorKind == TableColorTypes.PlatingYcColor)
                            {
                                // A plating carrier key is resolved only if the plating table
                                // exists and holds the key; otherwise the key's own colour table
                                // entry stands.
                                if (platingYcTable != null)
                                {
                                    if (platingYcTable.ContainsKey(new Key16(fdfKey)))
                                    {
                                        var platingYarnItem = platingYcTable[new Key16(fdfKey)];
                                        var colorFound = false;
                                        // Four slots are checked. The first slot holding a yarn
                                        // carrier key sets the working colour and the last such
                                        // slot sets the plating colour, so slots A, a non-carrier
                                        // key, B and C give working A and plating C; slots of
                                        // other types are skipped.
                                        for (var i = 0; i < 4; i++)
                                        {
                                            var ykKey = platingYarnItem.GetYcColorKey(i);
                                            if (ykKey.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                                            {
                                                r = colorTable[ykKey].ItemColor.Red;
                                                g = colorTable[ykKey].ItemColor.Green;
                                                b = colorTable[ykKey].ItemColor.Blue;
                                                platingColor = b << 16 | g << 8 | r;

                                                if (!colorFound)
                                                {
                                                    workingColor = platingColor;
                                                    colorFound = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Unlike the first pass, the foreground argument here is the key
                            // itself, not a packed colour.
                            this.fdfInfos[fdfKey] = new GA_Types.FdfInfo(workingColor, platingColor, plainColor, replaceColor, fdfKey, isProcessColor);
                        }
                    }

                    // The rear-bed pass applies the same rules as the front pass; a key already
                    // met, on either bed in this row or an earlier one, is skipped.
                    var beIndex = this.rowInfos[row].FDFIndexes[(int)GA_Types.NeedleBed.NB_Rear];

                    for (int c = 0; c < this.numCols; c++)
                    {
                        ushort fdfKey = beIndex[c];

                        if (!hashedFdfs[fdfKey])
                        {
                            hashedFdfs[fdfKey] = true;

                            byte r = colorTable[new Key16(fdfKey)].ItemColor.Red;
                            byte g = colorTable[new Key16(fdfKey)].ItemColor.Green;
                            byte b = colorTable[new Key16(fdfKey)].ItemColor.Blue;
                            if (fdfKey == 0)
                            {
                                r = 0xFF;
                                g = 0xFF;
                                b = 0xFF;
                            }

                            int workingColor = b << 16 | g << 8 | r;
                            int platingColor = b << 16 | g << 8 | r;
                            int plainColor = workingColor;
                            int replaceColor = 0;

                            var tableColorKind = ((Key16)fdfKey).GetTableColorType();
                            bool isProcessColor = tableColorKind == TableColorTypes.YarnCarrierColor || tableColorKind == TableColorTypes.TechnicColor;

                            if (tableColorKind == TableColorTypes.YarnCarrierColor)
                            {
                                // The rear pass looks up the carrier table with the key directly,
                                // while the front pass reaches the same key through yarnId.
                                var yarnColorKey = ycTable[new Key16(fdfKey)].AssignedYarnColor;
                                if (yarnColorKey.Key != KeKey16.Empty.Key)
                                {
                                    r = colorTable[yarnColorKey].ItemColor.Red;
                                    g = colorTable[yarnColorKey].ItemColor.Green;
                                    b = colorTable[yarnColorKey].ItemColor.Blue;

                                    plainColor = b << 16 | g << 8 | r;
                                }
                            }
                            else if (tableColorKind == TableColorTypes.PlatingYcColor)
                            {
                                if (platingYcTable != null)
                                {
                                    if (platingYcTable.ContainsKey(new Key16(fdfKey)))
                                    {
                                        var platingYarnItem = platingYcTable[new Key16(fdfKey)];
                                        var colorFound = false;
                                        for (var i = 0; i < 4; i++)
                                        {
                                            var ykKey = platingYarnItem.GetYcColorKey(i);
                                            if (ykKey.GetTableColorType() == TableColorTypes.YarnCarrierColor)
                                            {
                                                r = colorTable[ykKey].ItemColor.Red;
                                                g = colorTable[ykKey].ItemColor.Green;
                                                b = colorTable[ykKey].ItemColor.Blue;
                                                platingColor = b << 16 | g << 8 | r;

                                                if (!colorFound)
                                                {
                                                    workingColor = platingColor;
                                                    colorFound = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            this.fdfInfos[fdfKey] = new GA_Types.FdfInfo(workingColor, platingColor, plainColor, replaceColor, fdfKey, isProcessColor);
                        }
                    }
                }
            }
        } // --- < #### CalculateFDFTable > -----------------------------------------------------------------------------------------

        /// <summary>
        /// Initializes the lookup table to create GA_Type NeedleActions out of existing
        /// PhxPattern NeedleActions
        /// </summary>
        private void InitNATable()
        {
            // The tables are static, so the first instance to read data builds them and later
            // instances reuse them.
            if (GA_PatternStoragePhx.naTableInitDone)
                return;

            // First we have to figure out the highest NA_ used in PHX_Pattern
            naConversionTable = new GA_Types.NeedleAction[2][];
            // 256 slots, one for each byte value of a needle action id; any slot not set below
            // stays false.
            GA_PatternStoragePhx.is4BedNeedleAction = new bool[256];

            // The conversion tables' length follows the highest NeedleActionId value, so every id
            // of that enum can index them after its byte cast.
            int maxNa = 0;
            foreach (GA_Types.NeedleAction pnaTag in Enum.GetValues(typeof(Phx.Components.Data.PatternData.State.NeedleActionId)))
            {
                maxNa = Math.Max(maxNa, (byte)pnaTag);
            }

            // Index 0 is the front bed and index 1 the rear bed. Both take the same ids, but
            // transfers are mirrored: the front bed's "to back" actions become NachHinten kinds,
            // the rear bed's become NachVorne, and double floats become split transfers in the
            // matching direction.
            GA_PatternStoragePhx.naConversionTable[0] = new GA_Types.NeedleAction[maxNa + 1];
            GA_PatternStoragePhx.naConversionTable[1] = new GA_Types.NeedleAction[maxNa + 1];

            // Default is NoAction
            for (int i = 0; i < maxNa + 1; i++)
            {
                // Any id without an explicit entry below maps to NA_Nichts, and so do several
                // listed ids, such as the trigger and keep-in-drop actions.
                GA_PatternStoragePhx.naConversionTable[0][i] = GA_Types.NeedleAction.NA_Nichts;
                GA_PatternStoragePhx.naConversionTable[1][i] = GA_Types.NeedleAction.NA_Nichts;
            }

            // Declare each of the conversions explicitly
            // --- front bed:

            // NA_VORA_CAST_OFF_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[0][33] = GA_Types.NeedleAction.NA_Abwerfen;

            // NA_VORA_CAST_OFF_RELEASE_LOOP
            GA_PatternStoragePhx.naConversionTable[0][34] = GA_Types.NeedleAction.NA_Abwerfen_OhneAuflösen;

            // NA_TECHNIC_CAST_OFF_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[0][137] = GA_Types.NeedleAction.NA_Abwerfen;

            // NAV_MISS_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[0][64] = GA_Types.NeedleAction.NA_GebenNachHinten;

            // NAV_MISS_TO_BACK_KEEP_IN_HOOK
            GA_PatternStoragePhx.naConversionTable[0][65] = GA_Types.NeedleAction.NA_GebenAufZusatzHinten;

            //NAV_KNIT_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[0][67] = GA_Types.NeedleAction.NA_GebenNachHinten;

            // NA_KNIT_TO_BACK_KEEP_IN_HOOK
            GA_PatternStoragePhx.naConversionTable[0][68] = GA_Types.NeedleAction.NA_GebenAufZusatzHinten;

            // NAV_TECHNIC_KNIT_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[0][136] = GA_Types.NeedleAction.NA_GebenNachHinten;

            //NAV_ADD_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[0][71] = GA_Types.NeedleAction.NA_GebenNachHinten;

            // NA_NOP
            GA_PatternStoragePhx.naConversionTable[0][2] = GA_Types.NeedleAction.NA_Nichts;

            // NA_CLOSED_FLOAT
            GA_PatternStoragePhx.naConversionTable[0][131] = GA_Types.NeedleAction.NA_Float;

            // NA_FLOAT
            GA_PatternStoragePhx.naConversionTable[0][134] = GA_Types.NeedleAction.NA_Float;

            // NA_TECHNIC_FLOAT
            GA_PatternStoragePhx.naConversionTable[0][135] = GA_Types.NeedleAction.NA_Float;

            // NAV_KULLIEREN
            GA_PatternStoragePhx.naConversionTable[0][32] = GA_Types.NeedleAction.NA_Kullieren;

            // NA_NRIV_NEW_ROW_TRIGGER
            GA_PatternStoragePhx.naConversionTable[0][1] = GA_Types.NeedleAction.NA_Nichts;

            // NA_SEP_RESTART_AFTER_HALOGAUGE_TRIGGER
            GA_PatternStoragePhx.naConversionTable[0][70] = GA_Types.NeedleAction.NA_Nichts;

            // NA_NIP_NEW_INTERRUPT_TRIGGER (Very confusingly named, just used for segment identification in the CAD system. Earlier PhoenixPattern used NA_VOR_BEGINN. Activated by S3/Programming/Interrupt_Settings/Activate_Pattern_Segmentation
            GA_PatternStoragePhx.naConversionTable[0][4] = GA_Types.NeedleAction.NA_Nichts;

            // NAV_MISS_TO_BACK_KEEP_IN_DROP
            GA_PatternStoragePhx.naConversionTable[0][66] = GA_Types.NeedleAction.NA_Nichts;

            // NAV_ADD_TO_BACK_KEEP_IN_DROP
            GA_PatternStoragePhx.naConversionTable[0][69] = GA_Types.NeedleAction.NA_Nichts;

            // NA_DOUBLE_FLOAT
            GA_PatternStoragePhx.naConversionTable[0][130] = GA_Types.NeedleAction.NA_GebenSplitNachHinten;

            // NAV_TECHNIC_DOUBLE_FLOAT
            GA_PatternStoragePhx.naConversionTable[0][138] = GA_Types.NeedleAction.NA_GebenSplitNachHinten;

            // NA_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[0][128] = GA_Types.NeedleAction.NA_Masche;

            // NAV_TECHNIC_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[0][139] = GA_Types.NeedleAction.NA_Masche;

            // NA_TECHNIC_MAYER_KEEP_ONE_RIGHT_LOOP
            GA_PatternStoragePhx.naConversionTable[0][132] = GA_Types.NeedleAction.NA_Masche;

            // NAV_CATCH
            GA_PatternStoragePhx.naConversionTable[0][129] = GA_Types.NeedleAction.NA_Fang;

            // NA_TECHNIC_MAYER_CATCH_ONE_RIGHT_LOOP
            GA_PatternStoragePhx.naConversionTable[0][133] = GA_Types.NeedleAction.NA_Fang;

            // NA_EMPTY
            GA_PatternStoragePhx.naConversionTable[0][0] = GA_Types.NeedleAction.NA_Nichts;

            // NA_BRI_KNIT_TO_BACK_KB_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[0][80] = GA_Types.NeedleAction.NA_GebenNachHinten;

            // NA_BRV_KNIT_TO_BACK_KB_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[0][81] = GA_Types.NeedleAction.NA_GebenNachHinten;

            // NA_BRI_KNIT_TO_BACK_KB_KEEP_IN_DROP
            GA_PatternStoragePhx.naConversionTable[0][82] = GA_Types.NeedleAction.NA_Nichts;

            // NA_BRV_KNIT_TO_BACK_KB_KEEP_IN_DROP
            GA_PatternStoragePhx.naConversionTable[0][83] = GA_Types.NeedleAction.NA_Nichts;

            // NA_BRI_KNIT_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[0][84] = GA_Types.NeedleAction.NA_GebenNachHinten;

            // NA_BRV_KNIT_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[0][85] = GA_Types.NeedleAction.NA_GebenNachHinten;

            // NA_BRI_KNIT_TO_BACK_KEEP_IN_DROP
            GA_PatternStoragePhx.naConversionTable[0][86] = GA_Types.NeedleAction.NA_Nichts;

            // NA_BRV_KNIT_TO_BACK_KEEP_IN_DROP
            GA_PatternStoragePhx.naConversionTable[0][87] = GA_Types.NeedleAction.NA_Nichts;

            // NA_BRI_KNIT_TO_BACK_KB_IN_ADD_HOOK
            GA_PatternStoragePhx.naConversionTable[0][88] = GA_Types.NeedleAction.NA_GebenAufZusatzHinten;

            // NA_BRV_KNIT_TO_BACK_KB_IN_ADD_HOOK
            GA_PatternStoragePhx.naConversionTable[0][89] = GA_Types.NeedleAction.NA_GebenAufZusatzHinten;

            // NA_BRI_KNIT_TO_BACK_IN_ADD_HOOK
            GA_PatternStoragePhx.naConversionTable[0][90] = GA_Types.NeedleAction.NA_Nichts;

            // NA_BRV_KNIT_TO_BACK_IN_ADD_HOOK
            GA_PatternStoragePhx.naConversionTable[0][91] = GA_Types.NeedleAction.NA_Nichts;

            // NA_BRI_KNIT_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[0][92] = GA_Types.NeedleAction.NA_GebenNachHinten;

            // NA_BRV_KNIT_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[0][93] = GA_Types.NeedleAction.NA_GebenNachHinten;


            // --- back bed
            // NA_VORA_CAST_OFF_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[1][33] = GA_Types.NeedleAction.NA_Abwerfen;

            // NA_VORA_CAST_OFF_RELEASE_LOOP
            GA_PatternStoragePhx.naConversionTable[1][34] = GA_Types.NeedleAction.NA_Abwerfen_OhneAuflösen;

            // NA_TECHNIC_CAST_OFF_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[1][137] = GA_Types.NeedleAction.NA_Abwerfen;

            // NAV_MISS_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[1][64] = GA_Types.NeedleAction.NA_GebenNachVorne;

            // NAV_MISS_TO_BACK_KEEP_IN_HOOK
            GA_PatternStoragePhx.naConversionTable[1][65] = GA_Types.NeedleAction.NA_GebenAufZusatzVorne;

            //NAV_KNIT_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[1][67] = GA_Types.NeedleAction.NA_GebenNachVorne;

            // NA_KNIT_TO_BACK_KEEP_IN_HOOK
            GA_PatternStoragePhx.naConversionTable[1][68] = GA_Types.NeedleAction.NA_GebenAufZusatzVorne;

            // NAV_TECHNIC_KNIT_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[1][136] = GA_Types.NeedleAction.NA_GebenNachVorne;

            //NAV_ADD_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[1][71] = GA_Types.NeedleAction.NA_GebenNachVorne;

            // NA_NOP
            GA_PatternStoragePhx.naConversionTable[1][2] = GA_Types.NeedleAction.NA_Nichts;

            // NA_CLOSED_FLOAT
            GA_PatternStoragePhx.naConversionTable[1][131] = GA_Types.NeedleAction.NA_Float;

            // NA_FLOAT
            GA_PatternStoragePhx.naConversionTable[1][134] = GA_Types.NeedleAction.NA_Float;

            // NA_TECHNIC_FLOAT
            GA_PatternStoragePhx.naConversionTable[1][135] = GA_Types.NeedleAction.NA_Float;

            // NAV_KULLIEREN
            GA_PatternStoragePhx.naConversionTable[1][32] = GA_Types.NeedleAction.NA_Kullieren;

            // NA_NRIV_NEW_ROW_TRIGGER
            GA_PatternStoragePhx.naConversionTable[1][1] = GA_Types.NeedleAction.NA_Nichts;

            // NA_SEP_RESTART_AFTER_HALOGAUGE_TRIGGER
            GA_PatternStoragePhx.naConversionTable[1][70] = GA_Types.NeedleAction.NA_Nichts;

            // NA_NIP_NEW_INTERRUPT_TRIGGER (Very confusingly named, just used for segment identification in the CAD system. Earlier PhoenixPattern used NA_VOR_BEGINN. Activated by S3/Programming/Interrupt_Settings/Activate_Pattern_Segmentation
            GA_PatternStoragePhx.naConversionTable[1][4] = GA_Types.NeedleAction.NA_Nichts;

            // NAV_MISS_TO_BACK_KEEP_IN_DROP
            GA_PatternStoragePhx.naConversionTable[1][66] = GA_Types.NeedleAction.NA_Nichts;

            // NAV_ADD_TO_BACK_KEEP_IN_DROP
            GA_PatternStoragePhx.naConversionTable[1][69] = GA_Types.NeedleAction.NA_Nichts;

            // NA_DOUBLE_FLOAT
            GA_PatternStoragePhx.naConversionTable[1][130] = GA_Types.NeedleAction.NA_GebenSplitNachVorne;

            // NAV_TECHNIC_DOUBLE_FLOAT
            GA_PatternStoragePhx.naConversionTable[1][138] = GA_Types.NeedleAction.NA_GebenSplitNachVorne;

            // NA_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[1][128] = GA_Types.NeedleAction.NA_Masche;

            // NAV_TECHNIC_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[1][139] = GA_Types.NeedleAction.NA_Masche;

            // NA_TECHNIC_MAYER_KEEP_ONE_RIGHT_LOOP
            GA_PatternStoragePhx.naConversionTable[1][132] = GA_Types.NeedleAction.NA_Masche;

            // NAV_CATCH
            GA_PatternStoragePhx.naConversionTable[1][129] = GA_Types.NeedleAction.NA_Fang;

            // NA_TECHNIC_MAYER_CATCH_ONE_RIGHT_LOOP
            GA_PatternStoragePhx.naConversionTable[1][133] = GA_Types.NeedleAction.NA_Fang;

            // NA_EMPTY
            GA_PatternStoragePhx.naConversionTable[1][0] = GA_Types.NeedleAction.NA_Nichts;

            // NA_BRI_KNIT_TO_BACK_KB_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[1][80] = GA_Types.NeedleAction.NA_GebenNachVorne;

            // NA_BRV_KNIT_TO_BACK_KB_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[1][81] = GA_Types.NeedleAction.NA_GebenNachVorne;

            // NA_BRI_KNIT_TO_BACK_KB_KEEP_IN_DROP
            GA_PatternStoragePhx.naConversionTable[1][82] = GA_Types.NeedleAction.NA_Nichts;

            // NA_BRV_KNIT_TO_BACK_KB_KEEP_IN_DROP
            GA_PatternStoragePhx.naConversionTable[1][83] = GA_Types.NeedleAction.NA_Nichts;

            // NA_BRI_KNIT_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[1][84] = GA_Types.NeedleAction.NA_GebenNachVorne;

            // NA_BRV_KNIT_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[1][85] = GA_Types.NeedleAction.NA_GebenNachVorne;

            // NA_BRI_KNIT_TO_BACK_KEEP_IN_DROP
            GA_PatternStoragePhx.naConversionTable[1][86] = GA_Types.NeedleAction.NA_Nichts;

            // NA_BRV_KNIT_TO_BACK_KEEP_IN_DROP
            GA_PatternStoragePhx.naConversionTable[1][87] = GA_Types.NeedleAction.NA_Nichts;

            // NA_BRI_KNIT_TO_BACK_KB_IN_ADD_HOOK
            GA_PatternStoragePhx.naConversionTable[1][88] = GA_Types.NeedleAction.NA_GebenAufZusatzVorne;

            // NA_BRV_KNIT_TO_BACK_KB_IN_ADD_HOOK
            GA_PatternStoragePhx.naConversionTable[1][89] = GA_Types.NeedleAction.NA_GebenAufZusatzVorne;

            // NA_BRI_KNIT_TO_BACK_IN_ADD_HOOK
            GA_PatternStoragePhx.naConversionTable[1][90] = GA_Types.NeedleAction.NA_Nichts;

            // NA_BRV_KNIT_TO_BACK_IN_ADD_HOOK
            GA_PatternStoragePhx.naConversionTable[1][91] = GA_Types.NeedleAction.NA_Nichts;

            // NA_BRI_KNIT_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[1][92] = GA_Types.NeedleAction.NA_GebenNachVorne;

            // NA_BRV_KNIT_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.naConversionTable[1][93] = GA_Types.NeedleAction.NA_GebenNachVorne;

            // Now we mark all needle actions that ARE hits, but conceptually are not
            // Needed for the correct 4BedMgt stichlength calculations

            // NA_VORA_CAST_OFF_KEEP_LOOP
            GA_PatternStoragePhx.is4BedNeedleAction[33] = false;

            // NA_TECHNIC_CAST_OFF_KEEP_LOOP
            GA_PatternStoragePhx.is4BedNeedleAction[137] = false;

            // NAV_MISS_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.is4BedNeedleAction[64] = false;

            // NAV_MISS_TO_BACK_KEEP_IN_HOOK
            GA_PatternStoragePhx.is4BedNeedleAction[65] = true;

            //NAV_KNIT_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.is4BedNeedleAction[67] = false;

            // NA_KNIT_TO_BACK_KEEP_IN_HOOK
            GA_PatternStoragePhx.is4BedNeedleAction[68] = true;

            // NAV_TECHNIC_KNIT_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.is4BedNeedleAction[136] = false;

            //NAV_ADD_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.is4BedNeedleAction[71] = false;

            // NA_NOP
            GA_PatternStoragePhx.is4BedNeedleAction[2] = false;

            // NA_CLOSED_FLOAT
            GA_PatternStoragePhx.is4BedNeedleAction[131] = false;

            // NA_FLOAT
            GA_PatternStoragePhx.is4BedNeedleAction[134] = false;

            // NA_TECHNIC_FLOAT
            GA_PatternStoragePhx.is4BedNeedleAction[135] = false;

            // NAV_KULLIEREN
            GA_PatternStoragePhx.is4BedNeedleAction[32] = false;

            GA_PatternStoragePhx.is4BedNeedleAction[141] = false;

            // NA_KEEP_LOOP
            GA_PatternStoragePhx.is4BedNeedleAction[128] = false;

            // NAV_TECHNIC_KEEP_LOOP
            GA_PatternStoragePhx.is4BedNeedleAction[139] = false;

            // NA_TECHNIC_MAYER_KEEP_ONE_RIGHT_LOOP
            GA_PatternStoragePhx.is4BedNeedleAction[132] = false;

            // NAV_CATCH
            GA_PatternStoragePhx.is4BedNeedleAction[129] = false;

            // NA_TECHNIC_MAYER_CATCH_ONE_RIGHT_LOOP
            GA_PatternStoragePhx.is4BedNeedleAction[133] = false;

            // NA_EMPTY
            GA_PatternStoragePhx.is4BedNeedleAction[0] = false;

            // NA_NRIV_NEW_ROW_TRIGGER
            GA_PatternStoragePhx.is4BedNeedleAction[1] = false;

            // NA_SEP_RESTART_AFTER_HALOGAUGE_TRIGGER
            GA_PatternStoragePhx.is4BedNeedleAction[70] = false;

            // NA_NIP_NEW_INTERRUPT_TRIGGER
            GA_PatternStoragePhx.is4BedNeedleAction[4] = false;

            // NAV_MISS_TO_BACK_KEEP_IN_DROP
            GA_PatternStoragePhx.is4BedNeedleAction[66] = true;

            // NAV_ADD_TO_BACK_KEEP_IN_DROP
            GA_PatternStoragePhx.is4BedNeedleAction[69] = true;

            // NA_DOUBLE_FLOAT
            GA_PatternStoragePhx.is4BedNeedleAction[130] = false;

            // NAV_TECHNIC_DOUBLE_FLOAT
            GA_PatternStoragePhx.is4BedNeedleAction[138] = false;

            // NA_BRI_KNIT_TO_BACK_KB_KEEP_LOOP
            GA_PatternStoragePhx.is4BedNeedleAction[80] = false;

            // NA_BRI_KNIT_TO_BACK_KB_IN_ADD_HOOK
            GA_PatternStoragePhx.is4BedNeedleAction[88] = true;

            // NA_BRI_KNIT_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.is4BedNeedleAction[84] = false;

            // NA_BRI_KNIT_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.is4BedNeedleAction[92] = false;

            // NA_BRV_KNIT_TO_BACK_KB_KEEP_LOOP
            GA_PatternStoragePhx.is4BedNeedleAction[81] = false;

            // NA_BRV_KNIT_TO_BACK_KB_IN_ADD_HOOK
            GA_PatternStoragePhx.is4BedNeedleAction[89] = true;

            // NA_BRV_KNIT_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.is4BedNeedleAction[85] = false;

            // NA_BRV_KNIT_TO_BACK_KEEP_LOOP
            GA_PatternStoragePhx.is4BedNeedleAction[93] = false;

            // NA_BRI_KNIT_TO_BACK_KB_KEEP_IN_DROP
            GA_PatternStoragePhx.is4BedNeedleAction[82] = false;

            // NA_BRI_KNIT_TO_BACK_KEEP_IN_DROP
            GA_PatternStoragePhx.is4BedNeedleAction[86] = false;

            // NA_BRI_KNIT_TO_BACK_IN_ADD_HOOK
            GA_PatternStoragePhx.is4BedNeedleAction[90] = true;

            // NA_BRV_KNIT_TO_BACK_KB_KEEP_IN_DROP
            GA_PatternStoragePhx.is4BedNeedleAction[83] = false;

            // NA_BRV_KNIT_TO_BACK_KEEP_IN_DROP
            GA_PatternStoragePhx.is4BedNeedleAction[87] = false;

            // NA_BRV_KNIT_TO_BACK_IN_ADD_HOOK
            GA_PatternStoragePhx.is4BedNeedleAction[91] = true;

            // Set only after both tables are complete, so every later call skips the whole build.
            GA_PatternStoragePhx.naTableInitDone = true;
        }


        /// <summary>
        /// Init of the internel stichLengthTable and cache to speed up our logic
        /// </summary>
        private void InitStichLengthTable()
        {
            // Init the internal SL Table and cache
            this.stitchLengthTable = this.stateData.PatternProject.TableStitchLength;

            // One slot per 16-bit key, all 0, meaning "not looked up yet". Because the cache
            // belongs to the instance, lengths from another pattern are never reused. The table is
            // read from stateData.PatternProject, so the constructor must already have set
            // stateData.
            this.stichLengthCache = new ushort[0x10000];
            this.stichLengthCache.Initialize();
        }

    }
}
