/*
 * Nested data types that track column positions, knit-area borders and shape-definition entries
 * for one row of a CaCloneData, plus the flag enums they share. Columns inserted on the left are
 * handled by an insert count that each position-holding type adds when a position is read.
 * CaFormInfo.InsertColumnCntLeft pushes one count down to its knit-position items and to both
 * layers' knit-area items, and each CaKnitPosItem forwards it to its attached additional-data
 * items. The CaFormInfo constructor builds one KnitAreaItem per shape area of each layer, gathers
 * shape-define entries from the row's border segments and marks areas as used. Position pairs
 * initialised to int.MaxValue/int.MinValue mean nothing has been recorded yet.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Here this class only contains the nested item types and enums, and its constructor does no
    /// setup.
    /// </summary>
    public class ExpandCaData
    {
        public ExpandCaData()
        {

        }
        #region 内部クラス

        /// <summary>
        /// Holds position ranges taken from one source row. Positions are kept relative to zero
        /// inserted columns: every position setter subtracts the current InsertColumnCntLeft and
        /// every getter adds it back, so raising the count later shifts all reads by the same
        /// amount. Example: with a count of 2, setting SrcColorFromPos = 10 stores 8; after the
        /// count becomes 5 it reads 13.
        /// </summary>
        internal class CaKnitPosItem
        {
            public CaKnitPosItem()
            {
                // These are assigned while InsertColumnCntLeft is still 0, so the sentinels are
                // stored unchanged; a min above its max marks a range with nothing recorded.
                SrcUsedMinPos = int.MaxValue;
                SrcUsedMaxPos = int.MinValue;
                SrcUsedMinPosWithKnitData = int.MaxValue;
                SrcUsedMaxPosWithKnitData = int.MinValue;
                // Starts empty rather than null, so entries can be added without a null check.
                OutsideFormPositions = new List<int>();
                IsOutsideForm = false;
            }
            /// <summary>
            /// Written only through the InsertColumnCntLeft setter, which keeps the attached
            /// additional-data items in step.
            /// </summary>
            private int insertColumnCntLeft;
            public IRowData SrcRow { get; set; }
            private int srcKnitAreaBorderLeftPos;
            public int SrcKnitAreaBorderLeftPos
            {
                get
                {
                    return srcKnitAreaBorderLeftPos + InsertColumnCntLeft;
                }
                set
                {
                    srcKnitAreaBorderLeftPos = value - InsertColumnCntLeft;
                }
            }
            private int srcKnitAreaBorderRightPos;
            public int SrcKnitAreaBorderRightPos
            {
                get
                {
                    return srcKnitAreaBorderRightPos + InsertColumnCntLeft;
                }
                set
                {
                    srcKnitAreaBorderRightPos = value - InsertColumnCntLeft;
                }
            }
            public int SrcKnitAreaIndexInFabricPiece { get; set; }
            public byte SrcMultiPieceNumber { get; set; }
            public byte SrcKwPieceNumber { get; set; }

            public bool IsOutsideForm { get; set; }

            private int srcColorFromPos;
            public int SrcColorFromPos
            {
                get
                {
                    return srcColorFromPos + InsertColumnCntLeft;
                }
                set
                {
                    srcColorFromPos = value - InsertColumnCntLeft;
                }
            }

            private int srcColorToPos;
            public int SrcColorToPos
            {
                get
                {
                    return srcColorToPos + InsertColumnCntLeft;
                }
                set
                {
                    srcColorToPos = value - InsertColumnCntLeft;
                }
            }

            private int srcUsedMinPos;
            public int SrcUsedMinPos
            {
                get
                {
                    // The sentinel is returned without the shift, so a comparison against
                    // int.MaxValue still detects an empty range; adding the count to int.MaxValue
                    // would wrap to a negative number in unchecked arithmetic.
                    if (srcUsedMinPos != int.MaxValue)
                    {
                        return srcUsedMinPos + InsertColumnCntLeft;
                    }
                    else
                    {
                        return srcUsedMinPos;
                    }
                }
                set
                {
                    // The round trip still holds for the sentinel. With a count of 3, setting
                    // int.MaxValue stores int.MaxValue - 3, which is not the sentinel, so the
                    // getter adds 3 back and returns int.MaxValue.
                    srcUsedMinPos = value - InsertColumnCntLeft;
                }
            }

            private int srcUsedMaxPos;
            public int SrcUsedMaxPos
            {
                get
                {
                    if (srcUsedMaxPos != int.MinValue)
                    {
                        return srcUsedMaxPos + InsertColumnCntLeft;
                    }
                    else
                    {
                        return srcUsedMaxPos;
                    }
                }
                set
                {
                    srcUsedMaxPos = value - InsertColumnCntLeft;
                }
            }

            private int srcUsedMinPosWithKnitData;
            /// <summary>
            /// Like SrcUsedMinPos, the int.MaxValue sentinel is returned unshifted, so an empty
            /// range stays recognisable after columns are inserted.
            /// </summary>
            public int SrcUsedMinPosWithKnitData
            {
                get
                {
                    if (srcUsedMinPosWithKnitData != int.MaxValue)
                    {
                        return srcUsedMinPosWithKnitData + InsertColumnCntLeft;
                    }
                    else
                    {
                        return srcUsedMinPosWithKnitData;
                    }
                }
                set
                {
                    srcUsedMinPosWithKnitData = value - InsertColumnCntLeft;
                }
            }

            private int srcUsedMaxPosWithKnitData;
            /// <summary>
            /// Like SrcUsedMaxPos, the int.MinValue sentinel is returned unshifted.
            /// </summary>
            public int SrcUsedMaxPosWithKnitData
            {
                get
                {
                    if (srcUsedMaxPosWithKnitData != int.MinValue)
                    {
                        return srcUsedMaxPosWithKnitData + InsertColumnCntLeft;
                    }
                    else
                    {
                        return srcUsedMaxPosWithKnitData;
                    }
                }
                set
                {
                    srcUsedMaxPosWithKnitData = value - InsertColumnCntLeft;
                }
            }

            public int AddShapeBorderPosLeftCnt { get; set; }

            public int AddShapeBorderPosRightCnt { get; set; }

            public List<int> OutsideFormPositions { get; set; }

            public LayerInfo Layer { get; set; }

            public CaSegment CaSegmentUsed { get; set; }

            public CaAdditionalDataItem? CaAdditionalDataLeft { get; set; }

            public CaAdditionalDataItem? CaAdditionalDataRight { get; set; }

            public bool DoSuppressBindingLeft { get; set; }

            public bool DoSuppressBindingRight { get; set; }

            /// <summary>
            /// Setting the count also copies it into whichever additional-data items are attached
            /// at that moment. An item attached afterwards keeps its own count until the next set,
            /// so attach items before setting the count. This item's own position getters see the
            /// new value immediately.
            /// </summary>
            public int InsertColumnCntLeft
            {
                get
                {
                    return insertColumnCntLeft;
                }
                set
                {
                    insertColumnCntLeft = value;

                    if (CaAdditionalDataLeft != null)
                    {
                        CaAdditionalDataLeft.InsertColumnCntLeft = value;
                    }

                    if (CaAdditionalDataRight != null)
                    {
                        CaAdditionalDataRight.InsertColumnCntLeft = value;
                    }
                }
            }

        }

        /// <summary>
        /// One entry per layer for each border segment that starts a shape in the row; entries are
        /// built by the CaFormInfo constructor, which takes BorderPos from the segment's position
        /// in the sequence.
        /// </summary>
        internal class CaShapeDefineItem
        {
            public int CaShapeAreaIndex;
            public int CaShapeAreaIndexInFabricPiece { get; set; }
            public LayerInfo Layer { get; set; }
            public BorderPosition BorderPos { get; set; }
        }

        /// <summary>
        /// One per shape area of one layer, created by CaFormInfo. IsUsed is set there, and IsValid
        /// starts true. InsertColumnCntLeft is only stored here; BorderInformation does not read
        /// it, and it has to be passed to GetCalculatedPos.
        /// </summary>
        internal class KnitAreaItem
        {
            public KnitAreaItem()
            {
                // Passing true gives the left border an int.MaxValue start position, and false
                // gives the right border int.MinValue.
                BorderLeft = new BorderInformation(true);
                BorderRight = new BorderInformation(false);
                IsValid = true;
            }
            public int KnitAreaIndexInFabricPiece { get; set; }
            public bool IsUsed { get; set; }
            public BorderInformation BorderLeft;
            public BorderInformation BorderRight;
            public byte TmpPatternMultiPieceNumber;
            public byte TmpPatternKwPieceNumber;
            public bool IsValid { get; set; }
            public int InsertColumnCntLeft { get; set; }
            public CaCloneData.CaShapeArea CaShapeArea;
            public bool IsShiftNeedleDataDone { get; set; }

            internal class BorderInformation
            {
                public BorderInformation(bool isLeft)
                {
                    CalculatedPos = isLeft ? int.MaxValue : int.MinValue;
                    AdditionalShapePositions = 0;
                    IsMasterPos = false;
                    IsShapeTransfer = false;
                    DockingInfo = DockingSymbols.Undefined;
                    CaPatternBorderData = null;
                }

                private int calculatedPos;
                /// <summary>
                /// Only master positions follow column insertion; other positions are returned as
                /// stored. Example: with 20 stored and an insertColumnCntLeft of 4, this returns 24
                /// when IsMasterPos is true and 20 otherwise. The constructor's sentinels are not
                /// master positions, so they come back unchanged.
                /// </summary>
                public int GetCalculatedPos(int insertColumnCntLeft)
                {
                    if (!IsMasterPos)
                    {
                        return calculatedPos;
                    }
                    else
                    {
                        return calculatedPos + insertColumnCntLeft;
                    }
                }
                /// <summary>
                /// Write-only, so every read goes through GetCalculatedPos and the
                /// master/insert-count rule is applied in one place.
                /// </summary>
                public int CalculatedPos
                {
                    set
                    {
                        calculatedPos = value;
                    }
                }
                public int AdditionalShapePositions { get; set; }
                public bool IsMasterPos { get; set; }
                public bool IsShapeTransfer { get; set; }
                public DockingSymbols DockingInfo { get; set; }
                public CaAdditionalDataItem? CaPatternBorderData { get; set; }
            }
        }

        internal class CaAdditionalDataItem
        {
            /// <summary>
            /// A value of -1 marks an unset column or position, and null marks an unset row or
            /// column set.
            /// </summary>
            public CaAdditionalDataItem()
            {
                CaBorderColumns = null;
                SrcBorderRow = null;
                SrcBorderFromPos = -1;
                SrcBorderToPos = -1;
                SrcAdditionalDataRow = null;
                CaStartAddColumn = -1;
                CaEndAddColumn = -1;
                CaKindOfAddData = SymbolId.Undefined;
                PatternPos = -1;
                IsLeftToRight = false;
                IsAdditionalRow = false;
                InsertColumnCntLeft = 0;
            }
            public HashSet<CaSegment.ColorColumnRange>? CaBorderColumns { get; set; }
            public IRowData? SrcBorderRow { get; set; }
            public int SrcBorderFromPos { get; set; }
            public int SrcBorderToPos { get; set; }
            public IRowData? SrcAdditionalDataRow { get; set; }
            public int CaStartAddColumn { get; set; }
            public int CaEndAddColumn { get; set; }
            public SymbolId CaKindOfAddData { get; set; }
            private int patternPos;
            /// <summary>
            /// Unlike CaKnitPosItem, the setter stores the value without subtracting anything, so
            /// an assigned value counts as a position before any inserted columns. Example: set to
            /// 7 with a count of 3, it reads 10; writing that 10 back would read 13.
            /// </summary>
            public int PatternPos
            {
                get
                {
                    return patternPos + InsertColumnCntLeft;
                }
                set
                {
                    patternPos = value;
                }
            }
            public bool IsLeftToRight { get; set; }
            public bool IsAdditionalRow { get; set; }
            /// <summary>
            /// Kept in step by the owning CaKnitPosItem's InsertColumnCntLeft setter whenever this
            /// item is attached to it.
            /// </summary>
            public int InsertColumnCntLeft { get; set; }
        }

        internal class CaFormInfo
        {
            /// <summary>
            /// Builds the destination knit areas for both layers, then the shape-define entries for
            /// row caRowIndex. The row's needle cache is looked up with CaRowIndex, so that
            /// property must be assigned first, as it is here.
            /// </summary>
            public CaFormInfo(CaCloneData caClone, int caRowIndex, bool isKnitRow, bool isKw)
            {
                CaIndex = caClone.CaIndexInternal;
                CaRowIndex = caRowIndex;
                IsKnitRow = isKnitRow;
                CaKnitPosData = new List<CaKnitPosItem>();
                CaShapeDefineData = new List<CaShapeDefineItem>();

                // Each layer's per-fabric-piece lists are flattened into one list, so destI
                // indexes areas across all pieces. L0 fills the front array and L1 the rear array.
                var caShapeAreas = caClone.CaShapeAreasByFabricPieceL0.SelectMany(a => a.AsReadOnly()).ToList();
                var caShapeAreasL1 = caClone.CaShapeAreasByFabricPieceL1.SelectMany(a => a.AsReadOnly()).ToList();

                DestKnitAreaDataLayerFront = new KnitAreaItem[caShapeAreas.Count];
                DestKnitAreaDataLayerRear = new KnitAreaItem[caShapeAreasL1.Count];

                // Counts areas within a run of equal CaMultiPieceNumber and CaFormPieceNumber, and
                // restarts at 0 when either number differs from the previous area. Example: pairs
                // (1,1),(1,1),(2,1) get indices 0, 1, 0. Only the previous area is compared, so a
                // piece pair that appears again after another pair starts over at 0.
                var knitAreaIndexInFabricPieceL0 = 0;
                var knitAreaIndexInFabricPieceL1 = 0;
                for (var destI = 0; destI < caShapeAreas.Count; destI++)
                {
                    if (destI > 0)
                    {
                        if (caShapeAreas[destI].CaMultiPieceNumber != caShapeAreas[destI - 1].CaMultiPieceNumber
                            || caShapeAreas[destI].CaFormPieceNumber != caShapeAreas[destI - 1].CaFormPieceNumber)
                        {
                            knitAreaIndexInFabricPieceL0 = 0;
                        }
                    }
                    DestKnitAreaDataLayerFront[destI] = new KnitAreaItem
                    {
                        KnitAreaIndexInFabricPiece = knitAreaIndexInFabricPieceL0,
                        TmpPatternMultiPieceNumber = caShapeAreas[destI].CaMultiPieceNumber,
                        TmpPatternKwPieceNumber = caShapeAreas[destI].CaFormPieceNumber,
                        CaShapeArea = caShapeAreas[destI]
                    };
                    knitAreaIndexInFabricPieceL0++;
                }
                for (var destI = 0; destI < caShapeAreasL1.Count; destI++)
                {
                    if (destI > 0)
                    {
                        if (caShapeAreasL1[destI].CaMultiPieceNumber != caShapeAreasL1[destI - 1].CaMultiPieceNumber
                            || caShapeAreasL1[destI].CaFormPieceNumber != caShapeAreasL1[destI - 1].CaFormPieceNumber)
                        {
                            knitAreaIndexInFabricPieceL1 = 0;
                        }
                    }
                    DestKnitAreaDataLayerRear[destI] = new KnitAreaItem
                    {
                        KnitAreaIndexInFabricPiece = knitAreaIndexInFabricPieceL1,
                        TmpPatternMultiPieceNumber = caShapeAreasL1[destI].CaMultiPieceNumber,
                        TmpPatternKwPieceNumber = caShapeAreasL1[destI].CaFormPieceNumber,
                        CaShapeArea = caShapeAreasL1[destI]
                    };
                    knitAreaIndexInFabricPieceL1++;
                }
                IsVjaV = false;

                //形状定義情報をCaCloneDataから収集
                var cacheNeedleData = caClone.CachesOfNeedleData[CaRowIndex];
                var isS0Row = caClone.CacheIfS0Row[CaRowIndex];
                // Advances for every border segment, including ones that add no entry, so Left and
                // Right alternate by position in caClone.Segments: the 1st and 3rd segments are
                // Left, the 2nd and 4th are Right.
                var segmentCount = 0;

                foreach (var itemSegment in caClone.Segments.Where(a => a.CaSegmentKind == CaSegmentKind.KnitAreaBorderSegment))
                {
                    if (((cacheNeedleData.SymbolIdCache[itemSegment.CaSegmentColumns.Start] == SymbolId.KnitShapeStartLeftToRight
                       || cacheNeedleData.SymbolIdCache[itemSegment.CaSegmentColumns.Start] == SymbolId.KnitShapeStartLeftToRightDockingLeftToRight
                       || cacheNeedleData.SymbolIdCache[itemSegment.CaSegmentColumns.Start] == SymbolId.KnitShapeStartLeftToRightDockingRightToLeft)
                        || isS0Row))
                    {
                        // A front entry is added for the plain start symbol or its LeftToRight
                        // docking variant. The rear block below accepts the plain symbol or the
                        // RightToLeft variant. The plain symbol and S0 rows therefore add both
                        // layers for one segment, and both entries share the same BorderPos.
                        if ((cacheNeedleData.SymbolIdCache[itemSegment.CaSegmentColumns.Start] == SymbolId.KnitShapeStartLeftToRight
                           || cacheNeedleData.SymbolIdCache[itemSegment.CaSegmentColumns.Start] == SymbolId.KnitShapeStartLeftToRightDockingLeftToRight)
                            || isS0Row)
                        {
                            var addItem = new CaShapeDefineItem
                            {
                                BorderPos = segmentCount % 2 == 0 ? BorderPosition.Left : BorderPosition.Right,
                                CaShapeAreaIndexInFabricPiece = itemSegment.CaShapeAreaIndexInFabricPieceL0,
                                CaShapeAreaIndex = itemSegment.CaShapeAreaIndexL0,
                                Layer = LayerInfo.Front
                            };

                            CaShapeDefineData.Add(addItem);
                        }

                        if ((cacheNeedleData.SymbolIdCache[itemSegment.CaSegmentColumns.Start] == SymbolId.KnitShapeStartLeftToRight
                           || cacheNeedleData.SymbolIdCache[itemSegment.CaSegmentColumns.Start] == SymbolId.KnitShapeStartLeftToRightDockingRightToLeft)
                            || isS0Row)
                        {
                            var addItem = new CaShapeDefineItem
                            {
                                BorderPos = segmentCount % 2 == 0 ? BorderPosition.Left : BorderPosition.Right,
                                CaShapeAreaIndexInFabricPiece = itemSegment.CaShapeAreaIndexInFabricPieceL1,
                                CaShapeAreaIndex = itemSegment.CaShapeAreaIndexL1,
                                Layer = LayerInfo.Rear
                            };

                            CaShapeDefineData.Add(addItem);
                        }
                    }
                    segmentCount++;
                }

                // Any front entry marks every front area as used, not only the areas whose indexes
                // the entries name.
                if (CaShapeDefineData.Any(shapeDefineData => shapeDefineData.Layer == LayerInfo.Front))
                {
                    foreach (var item in DestKnitAreaDataLayerFront)
                    {
                        item.IsUsed = true;
                    }
                }
                // Rear areas are marked only when isKw is set; otherwise rear IsUsed stays false
                // even if rear entries exist.
                if (isKw)
                {
                    if (CaShapeDefineData.Any(shapeDefineData => shapeDefineData.Layer == LayerInfo.Rear))
                    {
                        foreach (var item in DestKnitAreaDataLayerRear)
                        {
                            item.IsUsed = true;
                        }
                    }
                }
            }

            public int CaIndex { get; set; }
            public int CaRowIndex { get; set; }
            public bool IsKnitRow { get; set; }
            public List<CaKnitPosItem> CaKnitPosData { get; set; }
            public List<CaShapeDefineItem> CaShapeDefineData { get; set; }
            public KnitAreaItem[] DestKnitAreaDataLayerFront { get; set; }
            public KnitAreaItem[] DestKnitAreaDataLayerRear { get; set; }
            public bool IsVjaV;

            /// <summary>
            /// Set-only. It pushes the count to every knit-position item and to both layers' areas
            /// present at that moment, and each CaKnitPosItem forwards it to its attached
            /// additional data. Items added to CaKnitPosData later keep their own count.
            /// </summary>
            public int InsertColumnCntLeft
            {
                set
                {
                    foreach (var item in CaKnitPosData)
                    {
                        item.InsertColumnCntLeft = value;
                    }
                    foreach (var item in DestKnitAreaDataLayerFront)
                    {
                        item.InsertColumnCntLeft = value;
                    }
                    foreach (var item in DestKnitAreaDataLayerRear)
                    {
                        item.InsertColumnCntLeft = value;
                    }
                }
            }
        }

        /// <summary>
        /// Identifies one knit area by multi-piece number, Kw piece number, index in its fabric
        /// piece and layer, and carries a validity flag.
        /// </summary>
        internal class PatternFormInfo
        {
            public byte MultiPieceNumber;
            public byte KwPieceNumber;
            public int KnitAreaIndexInFabricPiece;
            public LayerInfo Layer;
            public IRowData? MaxPatternRow;
            public bool MaxPatternRowWorked;

            public bool IsValid;

            public PatternFormInfo(byte multiPieceNumber, byte kwPieceNumber, int areaIndexInFabricPiece, LayerInfo layer)
            {
                MultiPieceNumber = multiPieceNumber;
                KwPieceNumber = kwPieceNumber;
                KnitAreaIndexInFabricPiece = areaIndexInFabricPiece;
                Layer = layer;
                MaxPatternRow = null;
                MaxPatternRowWorked = false;

                Init();
            }

            /// <summary>
            /// Resets only IsValid to true; MaxPatternRow and MaxPatternRowWorked keep their values
            /// when this is called again.
            /// </summary>
            public void Init()
            {
                IsValid = true;
            }
        }
        #endregion

        #region 定数

        /// <summary>
        /// Both bits can be set together, giving the value 3.
        /// </summary>
        [Flags]
        public enum DockingSymbols
        {
            Undefined = 0,
            DockingLeftToRight = 1 << 0,
            DockingRightToLeft = 1 << 1
        }

        /// <summary>
        /// Front | Rear, with the value 3, names both layers at once.
        /// </summary>
        [Flags]
        public enum LayerInfo
        {
            Undefined = 0,
            Front = 1 << 0,
            Rear = 1 << 1
        }

        [Flags]
        public enum BorderPosition
        {
            Undefined = 0,
            Left = 1 << 0,
            Right = 1 << 1,
        }

        /// <summary>
        /// Vja1 is 0, so it is also the value when no bits are set, and HasFlag(Vja1) returns true
        /// for every value; check it by equality instead.
        /// </summary>
        [Flags]
        public enum VjaValue
        {
            Vja1 = 0,
            Vja0 = 1 << 0,
            VjaV = 1 << 1,
        }
        #endregion
    }
}
