/*
 * Buffers row-by-row edits to one pattern element's needle data and writes them back on request.
 * Reopen takes a snapshot of the element's rows and dimensions, caches the knitting layer of every
 * row and column, and allocates one empty slot per row for each needle data kind. Accessors such
 * as ShapeLineKeyLeft or ColorIndexFront fill their slot on first use with a writable copy of the
 * row's data, then hand out the array from OpenDirectData for in-place editing. Save closes only
 * the slots that were opened and stores them into their rows. The ZIndex arrays are plain
 * in-memory int arrays that Save does not write.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    /// <summary>
    /// All per-row slot arrays are indexed by row index and sized by Height. A slot stays null
    /// until its accessor is first called for that row, and Save uses that null check to skip rows
    /// and kinds that were never touched.
    /// </summary>
    internal sealed class Form
    {
        /// <summary>
        /// Supplies rows, dimensions and column layers through StateData. It is set once in the
        /// constructor, so every Reopen re-reads the same element.
        /// </summary>
        private readonly IPatternElementData targetElementData;

        /// <summary>
        /// List with all rows of the current form data
        /// </summary>
        private IRowData[] targetRows;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataShapeLineKeyLeftRw[] shapeLineKeyLeft;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataShapeLineKeyRightRw[] shapeLineKeyRight;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataShapeLineKeyTopRw[] shapeLineKeyTop;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataShapeLineKeyBottomRw[] shapeLineKeyBottom;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataNeedleActionRw[] needleActionFront;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataNeedleActionRw[] needleActionRear;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataSystemModificationFrontRw[] systemModificationFront;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataSystemModificationRearRw[] systemModificationRear;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataSymbolIdRw[] needleSymbolId;

        /// <summary>
        /// Overwrites for ZIndex for actions per row.
        /// </summary>
        private int[][] needleActionZIndex;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataKeKeyRw[] needleKeKey;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataKeOffsetXRw[] needleKeOffsetX;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataKeOffsetYRw[] needleKeOffsetY;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataFormFlagsRw[] shapeFlags;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataFormModuleKeyRw[] formModuleKey;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataFormFlagsL1Rw[] shapeFlagsL1;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataFormModuleKeyL1Rw[] formModuleKeyL1;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataExpandFlagRw[] expandFlags;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataColorIndexRw[] colorFront;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataColorIndexRw[] colorRear;

        /// <summary>
        /// Overwrites for ZIndex per color/row.
        /// </summary>
        private int[][] colorZIndex;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataStitchLengthIndexFrontRw[] stitchLengthFront;

        /// <summary>
        /// Overwrites for ZIndex per stitch length/row.
        /// </summary>
        private int[][] stitchLengthFrontZIndex;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataStitchLengthIndexRearRw[] stitchLengthRear;

        /// <summary>
        /// Overwrites for ZIndex per stitch length/row.
        /// </summary>
        private int[][] stitchLengthRearZIndex;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataStitchLengthSecondFrontRw[] stitchLengthSecondFront;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataStitchLengthSecondRearRw[] stitchLengthSecondRear;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataFormFadeoutKeyRw[] rasterFadeoutKey;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataFormReferenceKeyRw[] rasterFormReferenceKey;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataJacquardKeyRw[] jacquardKey;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataFormMarkKeyRw[] formMarkKey;

        /// <summary>
        /// Writable direct data for all rows.
        /// </summary>
        private INeedleDataFormBorderColorKeyRw[] borderColorKey;

        /// <summary>
        /// Overwrites for ZIndex border color/row.
        /// </summary>
        private int[][] borderColorZIndex;

        /// <summary>
        /// Knitting layer of each row.
        /// </summary>
        private KwLayer[] kwLayerOfRows;

        /// <summary>
        /// Knitting layer of each column.
        /// </summary>
        private KwLayer[] kwLayerOfColumns;

        /// <summary>
        /// Taken from StateData.NrOfNeedles at the last Reopen. It sizes the column layer cache and
        /// every lazily created ZIndex array.
        /// </summary>
        private int width;
        /// <summary>
        /// Taken from StateData.NrOfRows at the last Reopen. It sizes every per-row slot array, so
        /// valid rowIndex values run from 0 to height - 1.
        /// </summary>
        private int height;

        /// <summary>
        /// Opens the form at once, so a new instance is ready for accessor calls without a separate
        /// Reopen call.
        /// </summary>
        public Form(IPatternElementData targetElementData)
        {
            this.targetElementData = targetElementData;
            // Must run after targetElementData is assigned, because Reopen reads StateData from
            // that field.
            Reopen();
        }

        /// <summary>
        /// Opens current form structure for changes.
        /// </summary>
        public void Reopen()
        {
            // Reopen data for elements related to rows
            targetRows = targetElementData.StateData.Rows.ToArray();

            // Width and height come from the StateData counts, not from targetRows.Length, so the
            // arrays below are sized by NrOfRows even though the row loop walks the snapshot.
            width = targetElementData.StateData.NrOfNeedles;
            height = targetElementData.StateData.NrOfRows;

            // Row layers are read only here. A later change to a row's KwLayer control data is
            // seen only after the next Reopen.
            kwLayerOfRows = new KwLayer[height];
            // The loop walks the rows actually returned by StateData.Rows, while the array length
            // is NrOfRows. Any entry past targetRows.Length keeps the default KwLayer value.
            for (int rowIndex = 0; rowIndex < targetRows.Length; rowIndex++)
            {
                // A row whose KwLayer control data has no KnittingLayer value gets (KwLayer)255.
                // GetRowKwLayer returns the same value for an index outside the array.
                kwLayerOfRows[rowIndex] = targetRows[rowIndex].GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer.GetValueOrDefault((KwLayer)255);
            }
            kwLayerOfColumns = new KwLayer[width];
            // Columns are fetched one by one by index from 0 to NrOfNeedles - 1, rather than
            // enumerated from a collection.
            for (int colIndex = 0; colIndex < width; colIndex++)
            {
                // Unlike rows, a column with no KnittingLayer value falls back to
                // default(KwLayer), not 255. Only an out-of-range index in GetColumnKwLayer yields
                // 255 for columns.
                kwLayerOfColumns[colIndex] = targetElementData.StateData.GetColumnByIndex(colIndex).GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer.GetValueOrDefault();
            }

            // Every slot array is replaced with a fresh all-null array. Writables opened before
            // this Reopen and not yet stored by Save are dropped here, so their edits never reach
            // the rows.
            shapeLineKeyLeft = new INeedleDataShapeLineKeyLeftRw[height];
            shapeLineKeyRight = new INeedleDataShapeLineKeyRightRw[height];
            shapeLineKeyTop = new INeedleDataShapeLineKeyTopRw[height];
            shapeLineKeyBottom = new INeedleDataShapeLineKeyBottomRw[height];
            // Front and rear needle actions share one writable type. Only the NeedleDataKind
            // passed to Set in Save keeps the two apart.
            needleActionFront = new INeedleDataNeedleActionRw[height];
            needleActionRear = new INeedleDataNeedleActionRw[height];
            systemModificationFront = new INeedleDataSystemModificationFrontRw[height];
            systemModificationRear = new INeedleDataSystemModificationRearRw[height];
            needleSymbolId = new INeedleDataSymbolIdRw[height];
            // Only the outer dimension of each ZIndex jagged array is created here. Each inner
            // int[width] is created on the first request for that row, and any earlier overwrites
            // are discarded.
            needleActionZIndex = new int[height][];
            needleKeKey = new INeedleDataKeKeyRw[height];
            needleKeOffsetX = new INeedleDataKeOffsetXRw[height];
            needleKeOffsetY = new INeedleDataKeOffsetYRw[height];
            shapeFlags = new INeedleDataFormFlagsRw[height];
            formModuleKey = new INeedleDataFormModuleKeyRw[height];
            shapeFlagsL1 = new INeedleDataFormFlagsL1Rw[height];
            formModuleKeyL1 = new INeedleDataFormModuleKeyL1Rw[height];
            expandFlags = new INeedleDataExpandFlagRw[height];
            // Front and rear colours share the INeedleDataColorIndexRw type, just as needle
            // actions do. The kind used in Save decides which one each slot is stored as.
            colorFront = new INeedleDataColorIndexRw[height];
            colorRear = new INeedleDataColorIndexRw[height];
            colorZIndex = new int[height][];
            stitchLengthFront = new INeedleDataStitchLengthIndexFrontRw[height];
            stitchLengthFrontZIndex = new int[height][];
            stitchLengthRear = new INeedleDataStitchLengthIndexRearRw[height];
            stitchLengthRearZIndex = new int[height][];
            stitchLengthSecondFront = new INeedleDataStitchLengthSecondFrontRw[height];
            stitchLengthSecondRear = new INeedleDataStitchLengthSecondRearRw[height];
            rasterFadeoutKey = new INeedleDataFormFadeoutKeyRw[height];
            rasterFormReferenceKey = new INeedleDataFormReferenceKeyRw[height];
            jacquardKey = new INeedleDataJacquardKeyRw[height];
            formMarkKey = new INeedleDataFormMarkKeyRw[height];
            borderColorKey = new INeedleDataFormBorderColorKeyRw[height];
            // After this line every slot and ZIndex entry is null. Nothing is read from the rows
            // until an accessor asks for a specific row and kind.
            borderColorZIndex = new int[height][];
        }

        /// <summary>
        /// Returns the snapshot row object itself, the same instance Save later writes into.
        /// Control data changed through it and needle data stored by Save therefore end up on one
        /// object. The index is not checked, so a value outside the snapshot throws
        /// IndexOutOfRangeException.
        /// </summary>
        public IRowData GetRowByIndexForControlData(int rowIndex)
        {
            return targetRows[rowIndex];
        }

        /// <summary>
        /// Bounds-checked lookup into the row layer cache. With height 10, index 9 returns the
        /// cached layer, while -1 or 10 return (KwLayer)255 instead of throwing.
        /// </summary>
        public KwLayer GetRowKwLayer(int rowIndex)
        {
            if ((rowIndex >= 0) && (rowIndex < kwLayerOfRows.Length))
            {
                return kwLayerOfRows[rowIndex];
            }
            return (KwLayer)255;
        }

        /// <summary>
        /// Same pattern as GetRowKwLayer, but over the column cache of length width. With width
        /// 200, index 199 is cached, while index 200 or -1 returns (KwLayer)255.
        /// </summary>
        public KwLayer GetColumnKwLayer(int colIndex)
        {
            if ((colIndex >= 0) && (colIndex < kwLayerOfColumns.Length))
            {
                return kwLayerOfColumns[colIndex];
            }
            return (KwLayer)255;
        }

        /// <summary>
        /// Writes back every writable opened since the last Reopen, row by row and then in a fixed
        /// kind order. Slots never requested stay null, and the row keeps its existing data for
        /// that kind. The slots are not cleared afterwards, so a later accessor call reuses the
        /// same writable and a second Save stores it again.
        /// </summary>
        public void Save()
        {
            // Set all opened contents to targetElementData
            for (int rowIndex = 0; rowIndex < targetRows.Length; rowIndex++)
            {
                // The same row instance handed out by GetRowByIndexForControlData, so needle data
                // set here joins any control data changed through that method.
                IRowData rowData = targetRows[rowIndex];

                // Needle data set ShapeLineKeyLeft
                if (shapeLineKeyLeft[rowIndex] != null)
                {
                    // Each writable first has its direct data closed with true, and only then is
                    // handed to the row through Set. The same close-then-set order repeats for
                    // every kind below.
                    shapeLineKeyLeft[rowIndex].CloseDirectData(true);

                    // The NeedleDataKind argument, not the field, decides which data of the row is
                    // replaced. Each block pairs one slot array with exactly one kind.
                    rowData.Set(NeedleDataKind.ShapeLineKeyLeft, shapeLineKeyLeft[rowIndex]);
                }

                // Needle data set ShapeLineKeyRight
                if (shapeLineKeyRight[rowIndex] != null)
                {
                    shapeLineKeyRight[rowIndex].CloseDirectData(true);

                    rowData.Set(NeedleDataKind.ShapeLineKeyRight, shapeLineKeyRight[rowIndex]);
                }

                // Needle data set ShapeLineKeyTop
                if (shapeLineKeyTop[rowIndex] != null)
                {
                    shapeLineKeyTop[rowIndex].CloseDirectData(true);

                    rowData.Set(NeedleDataKind.ShapeLineKeyTop, shapeLineKeyTop[rowIndex]);
                }

                // Needle data set ShapeLineKeyBottom
                if (shapeLineKeyBottom[rowIndex] != null)
                {
                    shapeLineKeyBottom[rowIndex].CloseDirectData(true);

                    rowData.Set(NeedleDataKind.ShapeLineKeyBottom, shapeLineKeyBottom[rowIndex]);
                }

                // Needle data set NeedleActionFront
                if (needleActionFront[rowIndex] != null)
                {
                    needleActionFront[rowIndex].CloseDirectData(true);

                    // This is where the shared INeedleDataNeedleActionRw type splits: the front
                    // slot is stored as NeedleActionFront and the rear slot below as
                    // NeedleActionRear.
                    rowData.Set(NeedleDataKind.NeedleActionFront, needleActionFront[rowIndex]);
                }

                // Needle data set NeedleActionRear
                if (needleActionRear[rowIndex] != null)
                {
                    needleActionRear[rowIndex].CloseDirectData(true);

                    rowData.Set(NeedleDataKind.NeedleActionRear, needleActionRear[rowIndex]);
                }

                // Needle data set SystemModificationFront
                if (systemModificationFront[rowIndex] != null)
                {
                    systemModificationFront[rowIndex].CloseDirectData(true);

                    rowData.Set(NeedleDataKind.SystemModificationFront, systemModificationFront[rowIndex]);
                }

                // Needle data set SystemModificationRear
                if (systemModificationRear[rowIndex] != null)
                {
                    systemModificationRear[rowIndex].CloseDirectData(true);

                    rowData.Set(NeedleDataKind.SystemModificationRear, systemModificationRear[rowIndex]);
                }

                // Needle data set SymbolId
                if (needleSymbolId[rowIndex] != null)
                {
                    needleSymbolId[rowIndex].CloseDirectData(true);

                    // SymbolId is stored after the system modification kinds. The order of blocks
                    // follows this method's listing, not the order the accessors were called in.
                    rowData.Set(NeedleDataKind.SymbolId, needleSymbolId[rowIndex]);
                }

                // Needle data set KeKey
                if (needleKeKey[rowIndex] != null)
                {
                    needleKeKey[rowIndex].CloseDirectData(true);

                    rowData.Set(NeedleDataKind.KeKey, needleKeKey[rowIndex]);
                }

                // Needle data set KeOffsetX
                if (needleKeOffsetX[rowIndex] != null)
                {
                    needleKeOffsetX[rowIndex].CloseDirectData(true);

                    rowData.Set(NeedleDataKind.KeOffsetX, needleKeOffsetX[rowIndex]);
                }

                // Needle data set KeOffsetY
                if (needleKeOffsetY[rowIndex] != null)
                {
                    needleKeOffsetY[rowIndex].CloseDirectData(true);

                    rowData.Set(NeedleDataKind.KeOffsetY, needleKeOffsetY[rowIndex]);
                }

                // Needle data set FormFlags
                if (shapeFlags[rowIndex] != null)
                {
                    shapeFlags[rowIndex].CloseDirectData(true);

                    // The shapeFlags slot is stored under NeedleDataKind.FormFlags. Its field name
                    // differs from the kind, as do shapeFlagsL1, rasterFadeoutKey and
                    // rasterFormReferenceKey below.
                    rowData.Set(NeedleDataKind.FormFlags, shapeFlags[rowIndex]);
                }

                // Needle data set FormModuleKey
                if (formModuleKey[rowIndex] != null)
                {
                    formModuleKey[rowIndex].CloseDirectData(true);

                    rowData.Set(NeedleDataKind.FormModuleKey, formModuleKey[rowIndex]);
                }

                // Needle data set FormFlagsL1
                if (shapeFlagsL1[rowIndex] != null)
                {
                    shapeFlagsL1[rowIndex].CloseDirectData(true);

                    // shapeFlagsL1 is stored under FormFlagsL1, separate from the FormFlags data
                    // written above.
                    rowData.Set(NeedleDataKind.FormFlagsL1, shapeFlagsL1[rowIndex]);
                }

                // Needle data set FormModuleKeyL1
                if (formModuleKeyL1[rowIndex] != null)
                {
                    formModuleKeyL1[rowIndex].CloseDirectData(true);

                    rowData.Set(NeedleDataKind.FormModuleKeyL1, formModuleKeyL1[rowIndex]);
                }

                // Needle data set ExpandFlags
                if (expandFlags[rowIndex] != null)
                {
                    expandFlags[rowIndex].CloseDirectData(true);

                    rowData.Set(NeedleDataKind.ExpandFlags, expandFlags[rowIndex]);
                }

                // Needle data set ColorIndexFront
                if (colorFront[rowIndex] != null)
                {
                    colorFront[rowIndex].CloseDirectData(true);

                    // colorFront and colorRear share one writable type, so ColorIndexFront and
                    // ColorIndexRear here decide which colour data each slot becomes.
                    rowData.Set(NeedleDataKind.ColorIndexFront, colorFront[rowIndex]);
                }

                // Needle data set ColorIndexRear
                if (colorRear[rowIndex] != null)
                {
                    colorRear[rowIndex].CloseDirectData(true);

                    rowData.Set(NeedleDataKind.ColorIndexRear, colorRear[rowIndex]);
                }

                // Needle data set StitchLengthIndexFront
                if (stitchLengthFront[rowIndex] != null)
                {
                    stitchLengthFront[rowIndex].CloseDirectData(true);

                    // Only the stitch length index slots are written. stitchLengthFrontZIndex and
                    // stitchLengthRearZIndex have no counterpart in this method.
                    rowData.Set(NeedleDataKind.StitchLengthIndexFront, stitchLengthFront[rowIndex]);
                }

                // Needle data set StitchLengthIndexRear
                if (stitchLengthRear[rowIndex] != null)
                {
                    stitchLengthRear[rowIndex].CloseDirectData(true);

                    rowData.Set(NeedleDataKind.StitchLengthIndexRear, stitchLengthRear[rowIndex]);
                }

                // Needle data set StitchLengthSecondFront
                if (stitchLengthSecondFront[rowIndex] != null)
                {
                    stitchLengthSecondFront[rowIndex].CloseDirectData(true);

                    rowData.Set(NeedleDataKind.StitchLengthSecondFront, stitchLengthSecondFront[rowIndex]);
                }

                // Needle data set StitchLengthSecondRear
                if (stitchLengthSecondRear[rowIndex] != null)
                {
                    stitchLengthSecondRear[rowIndex].CloseDirectData(true);

                    rowData.Set(NeedleDataKind.StitchLengthSecondRear, stitchLengthSecondRear[rowIndex]);
                }

                // Needle data set RasterFadeoutKey
                if (rasterFadeoutKey[rowIndex] != null)
                {
                    rasterFadeoutKey[rowIndex].CloseDirectData(true);

                    // The rasterFadeoutKey slot is stored as NeedleDataKind.FormFadeoutKey.
                    rowData.Set(NeedleDataKind.FormFadeoutKey, rasterFadeoutKey[rowIndex]);
                }

                // Needle data set RasterFormKey
                if (rasterFormReferenceKey[rowIndex] != null)
                {
                    rasterFormReferenceKey[rowIndex].CloseDirectData(true);

                    // The rasterFormReferenceKey slot, filled by the RasterFormKey accessor, is
                    // stored as NeedleDataKind.FormReferenceKey.
                    rowData.Set(NeedleDataKind.FormReferenceKey, rasterFormReferenceKey[rowIndex]);
                }

                // Needle data set JacquardKey
                if (jacquardKey[rowIndex] != null)
                {
                    jacquardKey[rowIndex].CloseDirectData(true);

                    rowData.Set(NeedleDataKind.JacquardKey, jacquardKey[rowIndex]);
                }

                // Needle data set FormMarkKey
                if (formMarkKey[rowIndex] != null)
                {
                    formMarkKey[rowIndex].CloseDirectData(true);

                    rowData.Set(NeedleDataKind.FormMarkKey, formMarkKey[rowIndex]);
                }

                // Needle data set FormBorderColorKey
                if (borderColorKey[rowIndex] != null)
                {
                    borderColorKey[rowIndex].CloseDirectData(true);

                    // The last kind written for a row. borderColorZIndex, like the other ZIndex
                    // overwrites, is never passed to the row.
                    rowData.Set(NeedleDataKind.FormBorderColorKey, borderColorKey[rowIndex]);
                }
            }
        }

        /// <summary>
        /// On the first call for a row, reads the row's ShapeLineKeyLeft data with GetOrDefault,
        /// takes a writable through GetWriteable and caches it in its slot. Every call returns
        /// OpenDirectData of that cached writable, so edits to the returned array reach the row
        /// only after Save. rowIndex is not checked; outside 0..Height-1 the slot array throws.
        /// </summary>
        public Key16[] ShapeLineKeyLeft(int rowIndex)
        {
            // The null slot is the only record of whether this kind was opened for the row. Save
            // relies on the same check to decide what to write.
            if (shapeLineKeyLeft[rowIndex] == null)
            {
                shapeLineKeyLeft[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataShapeLineKeyLeft>(NeedleDataKind.ShapeLineKeyLeft).GetWriteable();
            }
            return shapeLineKeyLeft[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Same lazy open-and-cache pattern as ShapeLineKeyLeft, for the right shape line keys. The
        /// result is stored under ShapeLineKeyRight.
        /// </summary>
        public Key16[] ShapeLineKeyRight(int rowIndex)
        {
            if (shapeLineKeyRight[rowIndex] == null)
            {
                shapeLineKeyRight[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataShapeLineKeyRight>(NeedleDataKind.ShapeLineKeyRight).GetWriteable();
            }
            return shapeLineKeyRight[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Same pattern for the top shape line keys, stored under ShapeLineKeyTop on Save.
        /// </summary>
        public Key16[] ShapeLineKeyTop(int rowIndex)
        {
            if (shapeLineKeyTop[rowIndex] == null)
            {
                shapeLineKeyTop[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataShapeLineKeyTop>(NeedleDataKind.ShapeLineKeyTop).GetWriteable();
            }
            return shapeLineKeyTop[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Same pattern for the bottom shape line keys, stored under ShapeLineKeyBottom on Save.
        /// </summary>
        public Key16[] ShapeLineKeyBottom(int rowIndex)
        {
            if (shapeLineKeyBottom[rowIndex] == null)
            {
                shapeLineKeyBottom[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataShapeLineKeyBottom>(NeedleDataKind.ShapeLineKeyBottom).GetWriteable();
            }
            return shapeLineKeyBottom[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Opens the per-needle SymbolId data of the row for writing. Repeated calls reuse the
        /// cached writable rather than reading the row again.
        /// </summary>
        public SymbolId[] NeedleSymbolId(int rowIndex)
        {
            if (needleSymbolId[rowIndex] == null)
            {
                needleSymbolId[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
            }
            return needleSymbolId[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// The row is read with the NeedleActionFront kind here. Save later uses the same kind to
        /// store the slot back.
        /// </summary>
        public NeedleActionId[] NeedleActionFront(int rowIndex)
        {
            if (needleActionFront[rowIndex] == null)
            {
                needleActionFront[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            }
            return needleActionFront[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Mirrors NeedleActionFront for the rear side. It fills a separate slot array of the same
        /// writable type.
        /// </summary>
        public NeedleActionId[] NeedleActionRear(int rowIndex)
        {
            if (needleActionRear[rowIndex] == null)
            {
                needleActionRear[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            }
            return needleActionRear[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Gets a overwrite array for the ZIndex of an action.
        /// </summary>
        public int[] NeedleActionZIndex(int rowIndex)
        {
            // Creates a zero-filled int[width] on the first request for the row and returns that
            // same array on later calls, so writes persist until Reopen. With width 200, row 3's
            // first call creates 200 zeros, and a second call returns the same array with whatever
            // was written. Nothing here reads from or writes to the row data.
            return needleActionZIndex[rowIndex] ?? (needleActionZIndex[rowIndex] = new int[width]);
        }

        /// <summary>
        /// KeKey, KeOffsetX and KeOffsetY are three independent slots. Opening one does not open
        /// the others, and Save stores only those actually requested.
        /// </summary>
        public KeKey16[] NeedleKeKey(int rowIndex)
        {
            if (needleKeKey[rowIndex] == null)
            {
                needleKeKey[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
            }
            return needleKeKey[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Returns the writable KeOffsetX values of the row as UInt16 entries, cached like every
        /// other needle data slot.
        /// </summary>
        public UInt16[] NeedleKeOffsetX(int rowIndex)
        {
            if (needleKeOffsetX[rowIndex] == null)
            {
                needleKeOffsetX[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
            }
            return needleKeOffsetX[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Counterpart of NeedleKeOffsetX for the KeOffsetY kind, with its own slot array.
        /// </summary>
        public UInt16[] NeedleKeOffsetY(int rowIndex)
        {
            if (needleKeOffsetY[rowIndex] == null)
            {
                needleKeOffsetY[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
            }
            return needleKeOffsetY[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Opens the front system modification kinds of the row. The rear side uses a separate slot
        /// and writable type.
        /// </summary>
        public SystemModificationKind[] SystemModificationFront(int rowIndex)
        {
            if (systemModificationFront[rowIndex] == null)
            {
                systemModificationFront[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
            }
            return systemModificationFront[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Rear counterpart of SystemModificationFront, stored under SystemModificationRear on
        /// Save.
        /// </summary>
        public SystemModificationKind[] SystemModificationRear(int rowIndex)
        {
            if (systemModificationRear[rowIndex] == null)
            {
                systemModificationRear[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();
            }
            return systemModificationRear[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// The row is read with the ColorIndexFront kind. Save later stores the shared-type slot
        /// back under that same kind.
        /// </summary>
        public Key16[] ColorIndexFront(int rowIndex)
        {
            if (colorFront[rowIndex] == null)
            {
                colorFront[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
            }
            return colorFront[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Rear counterpart of ColorIndexFront, kept in the separate colorRear slot array.
        /// </summary>
        public Key16[] ColorIndexRear(int rowIndex)
        {
            if (colorRear[rowIndex] == null)
            {
                colorRear[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
            }
            return colorRear[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Gets a overwrite array for the ZIndex of a color.
        /// </summary>
        public int[] ColorZIndex(int rowIndex)
        {
            // Same lazy int[width] allocation as NeedleActionZIndex, kept per row for colours. It
            // is reset by Reopen and never saved.
            return colorZIndex[rowIndex] ?? (colorZIndex[rowIndex] = new int[width]);
        }

        /// <summary>
        /// Reads and caches the FormFlags kind, although the method and field are named ShapeFlags.
        /// </summary>
        public FormFlags[] ShapeFlags(int rowIndex)
        {
            if (shapeFlags[rowIndex] == null)
            {
                shapeFlags[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
            }
            return shapeFlags[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Opens the FormModuleKey data as KeKey16 entries. It is independent of FormModuleKeyL1
        /// below.
        /// </summary>
        public KeKey16[] FormModuleKey(int rowIndex)
        {
            if (formModuleKey[rowIndex] == null)
            {
                formModuleKey[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
            }
            return formModuleKey[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// The row is read with NeedleDataKind.ExpandFlags through INeedleDataExpandFlag. The
        /// cached slot is stored back under the same kind.
        /// </summary>
        public ExpandFlags[] ExpandFlags(int rowIndex)
        {
            if (expandFlags[rowIndex] == null)
            {
                expandFlags[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataExpandFlag>(NeedleDataKind.ExpandFlags).GetWriteable();
            }
            return expandFlags[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Separate slot from ShapeFlags. It reads FormFlagsL1, and editing one does not change the
        /// other.
        /// </summary>
        public FormFlags[] ShapeFlagsL1(int rowIndex)
        {
            if (shapeFlagsL1[rowIndex] == null)
            {
                shapeFlagsL1[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1).GetWriteable();
            }
            return shapeFlagsL1[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// The L1 counterpart of FormModuleKey, with its own slot array and kind.
        /// </summary>
        public KeKey16[] FormModuleKeyL1(int rowIndex)
        {
            if (formModuleKeyL1[rowIndex] == null)
            {
                formModuleKeyL1[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataFormModuleKeyL1>(NeedleDataKind.FormModuleKeyL1).GetWriteable();
            }
            return formModuleKeyL1[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Reads the FormFadeoutKey kind under the RasterFadeoutKey name. Save writes it back under
        /// FormFadeoutKey.
        /// </summary>
        public Key16[] RasterFadeoutKey(int rowIndex)
        {
            if (rasterFadeoutKey[rowIndex] == null)
            {
                rasterFadeoutKey[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataFormFadeoutKey>(NeedleDataKind.FormFadeoutKey).GetWriteable();
            }
            return rasterFadeoutKey[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Returns FKey32 entries from the FormReferenceKey kind. This is the only accessor here
        /// whose element type is FKey32.
        /// </summary>
        public FKey32[] RasterFormKey(int rowIndex)
        {
            if (rasterFormReferenceKey[rowIndex] == null)
            {
                rasterFormReferenceKey[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataFormReferenceKey>(NeedleDataKind.FormReferenceKey).GetWriteable();
            }
            return rasterFormReferenceKey[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Front stitch length index, cached in stitchLengthFront. Its ZIndex overwrites are kept
        /// apart in stitchLengthFrontZIndex.
        /// </summary>
        public Key16[] StitchLengthIndexFront(int rowIndex)
        {
            if (stitchLengthFront[rowIndex] == null)
            {
                stitchLengthFront[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
            }
            return stitchLengthFront[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Rear stitch length index, cached in stitchLengthRear. It has its own ZIndex array,
        /// separate from the front one.
        /// </summary>
        public Key16[] StitchLengthIndexRear(int rowIndex)
        {
            if (stitchLengthRear[rowIndex] == null)
            {
                stitchLengthRear[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
            }
            return stitchLengthRear[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Gets a overwrite array for the ZIndex of a stitch length.
        /// </summary>
        public int[] StitchLengthFrontZIndex(int rowIndex)
        {
            // Lazy int[width] per row for front stitch length overwrites. The first call creates
            // zeros and later calls return the same array until Reopen.
            return stitchLengthFrontZIndex[rowIndex] ?? (stitchLengthFrontZIndex[rowIndex] = new int[width]);
        }

        /// <summary>
        /// Gets a overwrite array for the ZIndex of a stitch length.
        /// </summary>
        public int[] StitchLengthRearZIndex(int rowIndex)
        {
            // Rear counterpart of StitchLengthFrontZIndex, allocated and reset the same way.
            return stitchLengthRearZIndex[rowIndex] ?? (stitchLengthRearZIndex[rowIndex] = new int[width]);
        }

        /// <summary>
        /// Opens the StitchLengthSecondFront kind. Unlike the stitch length index, it has no ZIndex
        /// array.
        /// </summary>
        public StitchLengthSecondKind[] StitchLengthSecondFront(int rowIndex)
        {
            if (stitchLengthSecondFront[rowIndex] == null)
            {
                stitchLengthSecondFront[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).GetWriteable();
            }
            return stitchLengthSecondFront[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Rear counterpart of StitchLengthSecondFront, stored under StitchLengthSecondRear on
        /// Save.
        /// </summary>
        public StitchLengthSecondKind[] StitchLengthSecondRear(int rowIndex)
        {
            if (stitchLengthSecondRear[rowIndex] == null)
            {
                stitchLengthSecondRear[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).GetWriteable();
            }
            return stitchLengthSecondRear[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Opens the JacquardKey data of the row as JKey16 entries, cached like the other slots.
        /// </summary>
        public JKey16[] JacquardKey(int rowIndex)
        {
            if (jacquardKey[rowIndex] == null)
            {
                jacquardKey[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
            }
            return jacquardKey[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Opens the FormMarkKey data. Save stores it after JacquardKey in its fixed order.
        /// </summary>
        public Key16[] FormMarkKey(int rowIndex)
        {
            if (formMarkKey[rowIndex] == null)
            {
                formMarkKey[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetWriteable();
            }
            return formMarkKey[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Opens the FormBorderColorKey data of the row. Its overwrite array comes from
        /// FormBorderColorZIndex and is handled separately.
        /// </summary>
        public Key16[] FormBorderColorKey(int rowIndex)
        {
            if (borderColorKey[rowIndex] == null)
            {
                borderColorKey[rowIndex] = targetRows[rowIndex].GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
            }
            return borderColorKey[rowIndex].OpenDirectData();
        }

        /// <summary>
        /// Gets a overwrite array for the ZIndex of a border color.
        /// </summary>
        public int[] FormBorderColorZIndex(int rowIndex)
        {
            // Same lazy int[width] pattern as the other ZIndex accessors, for border colours. Its
            // contents live only in this object.
            return borderColorZIndex[rowIndex] ?? (borderColorZIndex[rowIndex] = new int[width]);
        }

        /// <summary>
        /// Porperty getter for the form width.
        /// </summary>
        public int Width
        {
            // Equals NrOfNeedles at the last Reopen. It is also the length of every ZIndex array
            // and of the column layer cache.
            get { return width; }
        }

        /// <summary>
        /// Porperty getter for the form height.
        /// </summary>
        public int Height
        {
            // Equals NrOfRows at the last Reopen. It is the length of every slot array, which need
            // not match the number of rows in the snapshot.
            get { return height; }
        }
    }
}
