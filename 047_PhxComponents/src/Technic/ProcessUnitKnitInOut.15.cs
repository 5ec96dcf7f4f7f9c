using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.Messages;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Documents;

namespace Phx.Components.Technic;

public partial class ProcessUnitKnitInOut : ProcessUnitTechnicBase, IProcessUnitKnitInOut
{
    #region fields
    /// <summary>
    /// Keyed by a uint id, each entry holding the int spans recorded for that key; the spans are a
    /// list, so one key can hold several.
    /// </summary>
    private readonly Dictionary<uint, List<PhxSpan<int>>> rangesWithoutBinding = new Dictionary<uint, List<PhxSpan<int>>>();
    private readonly List<KnitInsertInfo> knitInInsertInfosLeft = new List<KnitInsertInfo>();
    private readonly List<KnitInsertInfo> knitInInsertInfosRight = new List<KnitInsertInfo>();
    private readonly List<KnitInsertInfo> knitOutInsertInfosLeft = new List<KnitInsertInfo>();
    private readonly List<KnitInsertInfo> knitOutInsertInfosRight = new List<KnitInsertInfo>();
    private readonly List<InsertedRows> visualRowsWithKnitInOut = new List<InsertedRows>();
    private readonly List<IRowData> rowsWithCastOff = new List<IRowData>();
    private readonly List<InsertInfoKickBack> rowsWithKickBack = new List<InsertInfoKickBack>();
    private readonly List<KnitOutRowInfo> knitOutRowsAlreadyInserted = new List<KnitOutRowInfo>();
    private readonly List<InsertedKnitInRow> knitInRowsAlreadyInserted = new List<InsertedKnitInRow>();
    private readonly List<IRowData> changedRows = new List<IRowData>();
    private readonly List<IRowData> insertedRows = new List<IRowData>();
    private readonly List<RowForKnot> refRowsForKnots = new List<RowForKnot>();
    private readonly List<IRowData> knotRowsInserted = new List<IRowData>();
    private readonly List<IRowData> kickBackRowsInserted = new List<IRowData>();

    /// <summary>
    /// -1 means no visual row is current yet; any valid index is 0 or greater.
    /// </summary>
    private int actVRowIndex = -1;
    private AttribSide actSide = AttribSide.BothSides;
    /// <summary>
    /// -1 means no processing order index has been set yet.
    /// </summary>
    private int actProcessingOrderIndex = -1;
    private readonly List<string> knotWarningList = new List<string>();
    /// <summary>
    /// Each warning text list is paired with a pin position list of the same tuple shape (uint?,
    /// uint, ControlDataKind?); keep both of a pair in step when adding entries.
    /// </summary>
    private readonly List<(uint?, uint, ControlDataKind?)> knotWarningPinPositions = new List<(uint?, uint, ControlDataKind?)>();
    private readonly List<string> fullWidthList = new List<string>();
    private readonly List<(uint?, uint, ControlDataKind?)> fullWidthPinPositions = new List<(uint?, uint, ControlDataKind?)>();
    private readonly List<string> offsetIgnoredList = new List<string>();
    private readonly List<(uint?, uint, ControlDataKind?)> offsetIgnoredPinPositions = new List<(uint?, uint, ControlDataKind?)>();
    private readonly List<string> noMatchList = new List<string>();
    private readonly List<(uint?, uint, ControlDataKind?)> notMatchedPinPositions = new List<(uint?, uint, ControlDataKind?)>();
    private readonly List<string> incompleteMatchList = new List<string>();
    private readonly List<(uint?, uint, ControlDataKind?)> incompleteMatchPinPositions = new List<(uint?, uint, ControlDataKind?)>();
    /// <summary>
    /// Per-key warning groups: the dictionary key groups the messages, and its pin position
    /// dictionary below uses the same keys.
    /// </summary>
    private readonly Dictionary<string, List<string>> noTileWithRepWidthList = new Dictionary<string, List<string>>();
    private readonly Dictionary<string, List<(uint?, uint, ControlDataKind?)>> noTileWithRepWidthPinPositions = new Dictionary<string, List<(uint?, uint, ControlDataKind?)>>();
    private readonly Dictionary<string, List<string>> noTileProcessingOrderList = new Dictionary<string, List<string>>();
    private readonly Dictionary<string, List<(uint?, uint, ControlDataKind?)>> noTileProcessingOrderPinPositions = new Dictionary<string, List<(uint?, uint, ControlDataKind?)>>();
    private readonly Dictionary<string, List<string>> noTileWithDirectionList = new Dictionary<string, List<string>>();
    private readonly Dictionary<string, List<(uint?, uint, ControlDataKind?)>> noTileWithDirectionPinPositions = new Dictionary<string, List<(uint?, uint, ControlDataKind?)>>();
    private readonly Dictionary<string, List<string>> noTileList = new Dictionary<string, List<string>>();
    private readonly Dictionary<string, List<(uint?, uint, ControlDataKind?)>> noTilePinPositions = new Dictionary<string, List<(uint?, uint, ControlDataKind?)>>();
    /// <summary>
    /// Unlike the string-keyed warning groups, carrier reach warnings are grouped by Key16 color.
    /// </summary>
    private readonly Dictionary<Key16, List<string>> ycNotReachableList = new Dictionary<Key16, List<string>>();
    private readonly Dictionary<Key16, List<(uint?, uint, ControlDataKind?)>> ycNotReachablePinPositions = new Dictionary<Key16, List<(uint?, uint, ControlDataKind?)>>();
    private readonly Dictionary<string, List<(uint?, uint, ControlDataKind?)>> noTileWithMatchingYcCountPinPositions = new Dictionary<string, List<(uint?, uint, ControlDataKind?)>>();
    private readonly Dictionary<string, List<string>> noTileWithMatchingYcCountList = new Dictionary<string, List<string>>();
    private readonly List<string> invalidModules = new List<string>();
    private readonly Dictionary<UInt16, List<YcField>> ycFields = new Dictionary<UInt16, List<YcField>>();
    private readonly List<KwPart> kwParts = new List<KwPart>();
    /// <summary>
    /// -1 means no shape span is selected yet; valid span indexes start at 0.
    /// </summary>
    private int currentShapeSpanIndex = -1;
    private readonly List<KnitInsertInfo> rowsInTile = new List<KnitInsertInfo>();
    /// <summary>
    /// Per knit-in row, the set of ushort values for that row; a HashSet keeps each value at most
    /// once.
    /// </summary>
    private readonly Dictionary<IRowData, HashSet<ushort>> knitInRowsWithInlayThread = new Dictionary<IRowData, HashSet<ushort>>();
    private readonly List<(Key16, Key16)> colorsToInsert = new List<(Key16, Key16)>();
    /// <summary>
    /// Resolved once per instance from the dependency injection factory when the object is
    /// constructed.
    /// </summary>
    private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
    #endregion
    public ProcessUnitKnitInOut()
    {
    }

    #region private classes
    /// <summary>
    /// Used with ScanLine protocol.
    /// See method AlternatingColorOccurrenceInCurrentLine.
    /// </summary>
    private class GapDetector
    {
        /// <summary>
        /// Colors of the scanned run; lastPosition starts at -1 so that no position has been seen
        /// before the first match.
        /// </summary>
        public Key16 designColor;
        public Key16 ycDefinitionColor;
        public int lastPosition = -1;
    }

    private class KnitOutRowInfo
    {
        public IRowData rowInserted;
        /// <summary>
        /// Shift applied to the inserted knit-out row, stored with it so later steps can look it
        /// up.
        /// </summary>
        public int shiftValue;
    }

    private class PrevMovement
    {
        public PhxSpan<int> ycSpan;
        public bool leftToRight;
        public bool onBorder;
        public bool borderWithTracking;
        public IRowData row;
        public PhxSpan<int> shapeSpan;
        /// <summary>
        /// Each entry pairs a span with two byte values; spanIndex selects an entry in this array.
        /// </summary>
        public (PhxSpan<int>, byte, byte)[] allSpans;
        public int spanIndex;
        public bool firstUsage;
    }

    private class YcField
    {
        public IRowData rowBegin;
        public IRowData rowEnd;
        /// <summary>
        /// The color fields default to 0 until set from the begin and end rows.
        /// </summary>
        public UInt16 designColorAtBegin = 0;
        public UInt16 designColorAtEnd = 0;
        public UInt16 ycColorAtBegin = 0;
        public UInt16 ycColorAtEnd = 0;
        public UInt16 fpmColorAtBegin = 0;
        public UInt16 fpmColorAtEnd = 0;
        public bool isProtectionRow;
        public bool beginsOnBorder;
        public bool endsOnBorder;
        /// <summary>
        /// Marks a field as already handled so later passes can skip it.
        /// </summary>
        public bool processed;
    }


    /// <summary>
    /// To save info if a tile matches or not.
    /// The count needed to compare a matching tile is the count
    /// of non transparent symbols in the less size of both tiles.
    /// </summary>
    private class MatchKeTile
    {
        /// <summary>
        /// matchCount is compared only over the smaller of the two tiles, counting non-transparent
        /// symbols.
        /// </summary>
        public bool match;
        public int matchCount;
        public int tileNr;
        public KeTile tile;
    }

    private class InsertedKnitInRow
    {
        public IRowData refRow;
        public IRowData insertedRow;
    }

    private class KwPart
    {
        public int kwPieceNumber;
        public bool isOutsideShape;
        public PhxSpan<int> span;
    }

    private class RowRange
    {
        public IRowData rowBegin;
        public IRowData rowEnd;
    }

    private class KnitRangeInfo
    {
        public IRowData refRow;
        public IRowData insertRow;
        public PhxSpan<int> ycSpan;
        public CarriageDirection directionToMove;
        public int position;
        public ITableItemRefYc tableItemYc;
        public Key16 designColor;
        public Key16 ycDefinitionColor;
        /// <summary>
        /// True when the knit in or knit out runs in the same direction as the knitting.
        /// </summary>
        public bool isKnitInOutEqualKnitDirection;
    }
    /// <summary>
    /// Used for knit in and knit out.
    /// Info is taken from trackings.
    /// </summary>
    private class KnitInsertInfo
    {
        public IRowData refRow;
        public PhxSpan<int> span;
        public Key16 designColor;
        public Key16 ycDefinitionColor;
        public CarriageDirection direction;
        public bool isKnitIn; // is either knit in or knit out
        public ITableItemRefYc tableItemYc;
        /// <summary>
        /// Forces a separate inserted row even when the operation could otherwise share one.
        /// </summary>
        public bool forceExtraRow;
        public bool doKickBack; // to react for different directions of knit in and kit out 
        public int posKickBack;
        public AttribSide side;
        /// <summary>
        /// Primary key for RangeComparer; set it before sorting the insert info lists.
        /// </summary>
        public int sortKey;

        // Values for sak knit in & out
        public bool isAutarkic;
        public bool isPlating;
        public bool doAllPlatingColors;

        /// <summary>
        /// If for the INS operation another row already exists,
        /// and the INS operation can be included in this row,
        /// this field is set to this row.
        /// </summary>
        public IRowData overWriteRow;


        /// <summary>
        /// This flag is true, if td exists for whole row
        /// </summary>
        public bool isFullWidth;
        /// <summary>
        /// Number of the fabric piece this info belongs to.
        /// </summary>
        public int fabricPieceNumber;

        public bool doSuppressKnitIn;
        public bool isKnitOutEqualKnitDirection;
    }

    /// <summary>
    /// To calc the InsertInfo from ComputeKeRangesToInsert.
    /// If count of knit in and knit out equal, 
    /// ke must only be copied to state,
    /// else extra row in state and ke for the knit
    /// in and out operations.
    /// </summary>
    private class InsertInfo
    {
        public Key16 designColor;
        public Key16 ycDefinitionColor;
        public int fromPosKe;
        public int length;
        /// <summary>
        /// Compared against the count of the opposite operation: when knit-in and knit-out counts
        /// are equal the ke only needs copying into state.
        /// </summary>
        public int countInsert;
        public int toPosState;
    }

    /// <summary>
    /// To grant access to source row in ke and to destination row in state
    /// </summary>
    private class RowInfo
    {
        public RowWithSymbolId rowInKe;
        public IRowData rowInPattern;
    }

    /// <summary>
    /// To grant access to shape by symbolId
    /// </summary>
    private class RowWithSymbolId
    {
        public IRowData row;
        public SymbolId symbolId;
    }

    /// <summary>
    /// Used to store results of ComputeInfoForInsert.
    /// </summary>
    private class InfoForInsert
    {
        /// <summary>
        /// Both lists start empty so callers can add results without a null check.
        /// </summary>
        public List<InsertInfo> insertRangesOfKe = [];
        public List<RowInfo> rows = [];
    }

    /// <summary>
    /// Ein Row mehr wird in STATE eingefügt, für alle X Efffekte.
    /// </summary>
    private class RowForKnot
    {
        public IRowData row;
        public IRowData colorFieldRefRow;
        public bool isBegin;
        public bool isProtectionRow;
        public bool isExtraRow;
        public Key16 designColor;
        public Key16 ycColor;
        public Key16 singleDesignColor;
        public Key16 singleYcColor;
        public UnionKeKeyOrId keyOrId;
        public int horizontalOffset;
        public int verticalOffset;
        /// <summary>
        /// -1 means no reference position has been set.
        /// </summary>
        public int refPos = -1;
        public AttribSide side;
        public KnittingRowPlacement placement;
    }

    private class NeedleRangeMarkPos
    {
        public IRowData row;
        public int pos;
        public NeedleRangeMark mark;
        /// <summary>
        /// Marks whether pos and mark hold a usable result for this row.
        /// </summary>
        public bool isValid;
    }

    /// <summary>
    /// Holds info which row is modified by kickIn or kickOut together with
    /// the pos of kickIn or kickOut.
    /// </summary>
    private class InsertInfoKickBack
    {
        public IRowData row;
        public int posKickBack;
        public Key16 designColor;
        public Key16 ycDefinitionColor;
        /// <summary>
        /// Visual row index at the time the kick-back was recorded, kept separately from the row
        /// object.
        /// </summary>
        public int vRowIndex;
        public bool isKnitIn;
        public bool isLeft;
        public bool isPlating;
        public bool isAutarkic;
        public CarriageDirection direction;
    }
    #endregion

    #region IComparer

    private struct InsertedRows
    {
        /// <summary>
        /// Visual row number where knit in or knit out rows were added, together with the colors
        /// involved.
        /// </summary>
        public int visualRowNr;
        public Key16 designColor;
        public Key16 ycDefinitionColor;
    }

    /// <summary>
    /// Comparer so that knit in and knit out ranges are in the needed order.
    /// </summary>
    private sealed class RangeComparer(bool isKnitOutRow) : IComparer<KnitInsertInfo>
    {
        /// <summary>
        /// Orders by sortKey first; the row index only breaks ties between infos with the same
        /// sortKey.
        /// </summary>
        public int Compare(KnitInsertInfo ra1, KnitInsertInfo ra2)
        {
            if (ra1.sortKey > ra2.sortKey)
            {
                return 1;
            }
            if (ra1.sortKey < ra2.sortKey)
            {
                return -1;
            }
            // For knit-out rows, ties go in ascending row index, so the lower reference row comes
            // first.
            if (isKnitOutRow)
            {
                if (ra1.refRow.RowIndex > ra2.refRow.RowIndex)
                {
                    return 1;
                }
                if (ra1.refRow.RowIndex < ra2.refRow.RowIndex)
                {
                    return -1;
                }
            }
            else
            {
                // For knit-in rows the tie order is reversed: a higher reference row index sorts
                // before a lower one. Example: with equal sortKey, infos on rows 5 and 9 sort as
                // 9, 5 for knit in and 5, 9 for knit out.
                if (ra1.refRow.RowIndex > ra2.refRow.RowIndex)
                {
                    return -1;
                }
                if (ra1.refRow.RowIndex < ra2.refRow.RowIndex)
                {
                    return 1;
                }
            }
            // Equal sortKey and equal row index give 0, so List.Sort may leave such entries in any
            // relative order because it is not stable.
            return 0;
        }
    }

    /// <summary>
    /// Sorting Rows for Insert
    /// </summary>
    private sealed class RowComparer : IComparer<IRowData>
    {
        /// <summary>
        /// Orders rows by RowIndex ascending only; two rows with the same index compare as equal.
        /// </summary>
        public int Compare(IRowData ra1, IRowData ra2)
        {
            if (ra1.RowIndex > ra2.RowIndex)
            {
                return 1;
            }
            if (ra1.RowIndex < ra2.RowIndex)
            {
                return -1;
            }
            return 0;
        }
    }
    #endregion

}
