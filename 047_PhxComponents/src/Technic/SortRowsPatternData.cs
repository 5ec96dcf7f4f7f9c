/*
 * Gathers per-row inputs for row sorting: the row id and kind flags, the carriage direction,
 * knit-out info, racking data, and front and rear needle data layers. It also holds the shape
 * spans, Yc ranges and pattern span units of the row. All fields are public and set by callers.
 * Only CdControlData is initialised here, to an array of 68 null slots.
 */
using Phx.Components.Data;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    public class SortRowsPatternData
    {
        public uint rowId;
        public int visualRowNumber;
        public bool isKnitRow;
        public bool isTransferRow;
        public bool isCastOffLoopSinkRow;
        public bool isCaInRow;
        public CarriageDirection? cdCarDir;
        public HashSet<KnitInAndOutInfo> knitOutInfo;
        /// <summary>
        /// Bundles the four racking control-data values held in SortRowsRackingData.
        /// </summary>
        public SortRowsRackingData rackingData;
        public INeedleDataColorIndexFront ndCiFront;
        public INeedleDataColorIndexRear ndCiRear;
        public INeedleDataYcDefinitionColorKeyFront ndYcFront;
        public INeedleDataYcDefinitionColorKeyRear ndYcRear;
        public INeedleDataNeedleActionFront ndNaFront;
        public INeedleDataNeedleActionRear ndNaRear;
        public INeedleDataFormFlags ndFormFlags;
        public INeedleDataExpandFlag ndExpandFlags;
        public INeedleDataKeKey ndKeKey;
        public INeedleDataKeOffsetX ndKeOffsetX;
        public INeedleDataKeOffsetY ndKeOffsetY;
        public INeedleDataCaOffsetX ndCaOffsetX;
        public INeedleDataCaOffsetY ndCaOffsetY;
        public INeedleDataFormModuleKey ndFormModuleKey;
        public INeedleDataStitchLengthIndexFront ndStitchLengthFront;
        public INeedleDataStitchLengthIndexRear ndStitchLengthRear;
        public INeedleDataJacquardKey ndJacKey;
        public INeedleDataSourceRow ndSourceRow;
        public INeedleDataSourceNeedle ndSourceNeedle;
        /// <summary>
        /// Each tuple has the same shape as ShapeSpanData.ShapeSpan.
        /// </summary>
        public IReadOnlyList<(PhxSpan<int> ShapeSpan, byte MultiPieceNumber, byte KwPieceNumber)> shapeSpans;
        public IEnumerable<YcRangeInfo> ycRangesOfRow;
        public IEnumerable<PatternSpanUnit> patternSpanUnits;
        public bool isBindOffInserted;
        // Optimization: Direct array instead of dictionary for faster control data access
        public IControlDataBase[] CdControlData = new IControlDataBase[68];
    }
}
