/*
 * Holds the per-row records that stroke generation builds and passes along. A StrokeRowData keeps
 * a carriage direction, knitting system, optional rear racking and a list of modifications. It
 * also points either to an existing pattern row (DataExistingRow) or to an inserted one
 * (DataAdditionalRow). Rows are collected in StrokeDataRows, an array-backed read-only list, and
 * its writeable subclass appends to it. Copy constructors build new lists and new nested row
 * objects but keep references to the same IRowData objects. MultiSystemData is a copyable snapshot
 * of three info lists plus a direction and first flag, and IsEqualState compares two snapshots.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Phx.Components.Technic
{
    /// <summary>
    /// StrokeData that also carries an OptimState and can have rows appended to it.
    /// </summary>
    internal class WriteableStrokeData : StrokeData
    {
        /// <summary>
        /// Kept by reference; neither constructor copies it.
        /// </summary>
        internal OptimState state;

        internal WriteableStrokeData(CarriageDirection? cd, StrokeData backlink, OptimState state)
            : base(cd, backlink)
        {
            this.state = state;
        }
        /// <summary>
        /// Copies the base data from other but attaches the state passed in, not the one other
        /// holds.
        /// </summary>
        internal WriteableStrokeData(WriteableStrokeData other, OptimState state)
            : base(other)
        {
            this.state = state;
        }
        /// <summary>
        /// The row is stored by reference, not copied. StrokeLengthValid is cleared because the
        /// appended row changes the stroke, so any length computed earlier no longer holds.
        /// </summary>
        internal void AddRowToStroke(StrokeRowData row)
        {
            strokeRows.Add(row);
            StrokeLengthValid = false;
        }
    }

    /// <summary>
    /// One row of a stroke. GetIRowData returns the row's pattern data from the existing-row part
    /// or the additional-row part, as chosen by IsAdditonalStrokeRow.
    /// </summary>
    internal class StrokeRowData
    {
        /// <summary>
        /// Stays null until a caller assigns RowIndex.
        /// </summary>
        private int? rowIndex = null;

        private CarriageDirection? carrDirection = null;

        private IControlDataEnums.KnittingSystem knitSystem;

        private sbyte? rackingRearValue;

        /// <summary>
        /// Both nested data objects are created in every constructor and never replaced, so the
        /// properties exposing them never return null.
        /// </summary>
        private readonly DataExistingRow dataExistingRow;

        private readonly DataAdditionalRow dataAdditionalRow;

        /// <summary>
        /// Shared with callers through GetStrokeRowModificationInfo, so entries added there are
        /// what the clamp queries below scan.
        /// </summary>
        private readonly List<StrokeRowModificationInfo> strokeRowModificationInfo = new List<StrokeRowModificationInfo>();

        private Key16? multiSystemOptimizedYcKey;

        /// <summary>
        /// True only for the two plain directions LeftToRight and RightToLeft; null or any YCA or
        /// vertical value gives false.
        /// </summary>
        internal bool IsCarriageDirectionReal()
        {
            if (this.carrDirection == null || CarriageDirection.RightToLeft != this.carrDirection && CarriageDirection.LeftToRight != this.carrDirection)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True for any of the five YCA directions, that is, exactly when IsAutarcMovement or
        /// IsAutarcVertical is true.
        /// </summary>
        internal bool IsAutarcMovementOrVertical()
        {
            if (this.carrDirection == null || (CarriageDirection.LeftToRightYCA != this.carrDirection && CarriageDirection.RightToLeftYCA != this.carrDirection && CarriageDirection.VerticalKnittingPosYCA != this.carrDirection && CarriageDirection.VerticalUpperPosYCA != this.carrDirection && CarriageDirection.VerticalLowerPosYCA != this.carrDirection))
            {
                return false;
            }
            return true;
        }

        internal bool IsAutarcMovement()
        {
            if (this.carrDirection == null || CarriageDirection.LeftToRightYCA != this.carrDirection && CarriageDirection.RightToLeftYCA != this.carrDirection)
            {
                return false;
            }
            return true;
        }

        internal bool IsAutarcVertical()
        {
            if (this.carrDirection == null || CarriageDirection.VerticalKnittingPosYCA != this.carrDirection && CarriageDirection.VerticalUpperPosYCA != this.carrDirection && CarriageDirection.VerticalLowerPosYCA != this.carrDirection)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Scans the modifications in list order and the first clamp entry decides: CreateClamp
        /// gives true, RemoveClamp gives false. For example, [RemoveClamp, CreateClamp] returns
        /// false. Only when neither kind occurs does the cached pattern row answer.
        /// </summary>
        internal bool IsClampOnlyRowWithoutKnitting(TechnicStrokeGeneration.StrokeGenGlobAccessor globAccessor)
        {
            foreach (StrokeRowModificationInfo strokeRowModificationInfo in this.GetStrokeRowModificationInfo())
            {
                RowModificationKind rowModKind = strokeRowModificationInfo.RowModKind;
                if (rowModKind == RowModificationKind.CreateClamp)
                {
                    return true;
                }
                if (rowModKind == RowModificationKind.RemoveClamp)
                {
                    return false;
                }
            }
            // Without a RowId there is no cached row to ask, so the result is false.
            if (this.StrokeRowExistingRowData.RowId != null && globAccessor.PatternCache.Get(this.StrokeRowExistingRowData.RowId.Value).IsAClampOnlyRow)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any CreateClamp entry answers true at once. Otherwise RemoveClamp entries are counted
        /// and set against the Clamp instructions in the cached row's ControlDataYcs. Example:
        /// three Clamp instructions and two RemoveClamp entries give 3 &gt; 2, so true; two of each
        /// give false.
        /// </summary>
        public bool HasClampInstruction(TechnicStrokeGeneration.StrokeGenGlobAccessor globAccessor)
        {
            List<StrokeRowModificationInfo> modificationInfos = this.GetStrokeRowModificationInfo();
            int clampCount = 0;
            int removeClampCount = 0;
            foreach (StrokeRowModificationInfo strokeRowModificationInfo in modificationInfos)
            {
                RowModificationKind rowModKind = strokeRowModificationInfo.RowModKind;
                if (rowModKind == RowModificationKind.CreateClamp)
                {
                    return true;
                }
                if (rowModKind == RowModificationKind.RemoveClamp)
                {
                    removeClampCount++;
                }
            }
            // With no RowId the counted removals are never compared, and the method returns false.
            if (this.StrokeRowExistingRowData.RowId != null)
            {
                foreach (IControlDataYc controlDataYc in globAccessor.PatternCache.Get(this.StrokeRowExistingRowData.RowId.Value).ControlDataYcs)
                {
                    if (controlDataYc.Clamp == ClampInstruction.Clamp)
                    {
                        clampCount++;
                    }
                }
                if (clampCount > removeClampCount)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A fresh row has KnittingSystem.None, no direction, index, racking or optimized key, an
        /// empty modification list and default nested data.
        /// </summary>
        internal StrokeRowData()
        {
            this.knitSystem = IControlDataEnums.KnittingSystem.None;
            this.carrDirection = null;
            this.dataExistingRow = new DataExistingRow();
            this.dataAdditionalRow = new DataAdditionalRow();
            this.multiSystemOptimizedYcKey = null;
            this.rackingRearValue = null;
        }

        /// <summary>
        /// Gives the copy its own modification list and its own nested data objects. The
        /// modification entries themselves and any referenced IRowData are shared with other.
        /// </summary>
        internal StrokeRowData(StrokeRowData other)
        {
            this.rowIndex = other.rowIndex;
            this.carrDirection = other.carrDirection;
            this.knitSystem = other.knitSystem;
            this.rackingRearValue = other.rackingRearValue;
            this.strokeRowModificationInfo = new List<StrokeRowModificationInfo>(other.strokeRowModificationInfo);
            this.dataExistingRow = new DataExistingRow(other.dataExistingRow);
            this.dataAdditionalRow = new DataAdditionalRow(other.dataAdditionalRow);
            this.multiSystemOptimizedYcKey = other.multiSystemOptimizedYcKey;
        }

        internal int? RowIndex
        {
            get
            {
                return this.rowIndex;
            }
            set
            {
                this.rowIndex = value;
            }
        }

        internal sbyte? RackingRearValue
        {
            get
            {
                return this.rackingRearValue;
            }
            set
            {
                this.rackingRearValue = value;
            }
        }

        internal IControlDataEnums.KnittingSystem KnitSystem
        {
            get
            {
                return this.knitSystem;
            }
            set
            {
                this.knitSystem = value;
            }
        }

        internal CarriageDirection? CarrDirection
        {
            get
            {
                return this.carrDirection;
            }
            set
            {
                this.carrDirection = value;
            }
        }

        /// <summary>
        /// A range test on the enum's underlying values, so any value ordered between S1 and S6
        /// inclusive counts.
        /// </summary>
        internal bool IsSystemS1ToS6()
        {
            return this.KnitSystem >= IControlDataEnums.KnittingSystem.S1 && this.KnitSystem <= IControlDataEnums.KnittingSystem.S6;
        }

        internal DataExistingRow StrokeRowExistingRowData
        {
            get
            {
                return this.dataExistingRow;
            }
        }

        internal DataAdditionalRow StrokeRowAdditionalRowData
        {
            get
            {
                return this.dataAdditionalRow;
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so adding to it changes this row.
        /// </summary>
        internal List<StrokeRowModificationInfo> GetStrokeRowModificationInfo()
        {
            return this.strokeRowModificationInfo;
        }

        internal Key16? MultiSystemOptimizedYcKey
        {
            get
            {
                return this.multiSystemOptimizedYcKey;
            }
            set
            {
                this.multiSystemOptimizedYcKey = value;
            }
        }

        /// <summary>
        /// Decided only by whether an insert reference id is set; an id of 0 still marks the row as
        /// additional.
        /// </summary>
        internal bool IsAdditonalStrokeRow()
        {
            return this.dataAdditionalRow.RowDataInsertRefId != null;
        }

        /// <summary>
        /// Either reference can be null, since both constructors of the nested classes start with
        /// null row data.
        /// </summary>
        internal IRowData GetIRowData()
        {
            if (!this.IsAdditonalStrokeRow())
            {
                return this.dataExistingRow.ExistingRowData;
            }
            return this.dataAdditionalRow.InsertedRowData;
        }
    }

    /// <summary>
    /// Describes a row inserted by stroke generation, identified by RowDataInsertRefId and carrying
    /// its own IRowData.
    /// </summary>
    internal class DataAdditionalRow
    {
        private uint? rowDataInsertRefId;

        private IRowData insertedRowData;

        /// <summary>
        /// Public and mutable; the copy constructor gives the copy its own list of the same keys.
        /// </summary>
        public List<Key16> CycleKeys;

        internal uint? RowDataInsertRefId
        {
            get
            {
                return this.rowDataInsertRefId;
            }
            set
            {
                this.rowDataInsertRefId = value;
            }
        }
        internal IRowData InsertedRowData
        {
            get
            {
                return this.insertedRowData;
            }
            set
            {
                this.insertedRowData = value;
            }
        }
        public DataAdditionalRow()
        {
            this.rowDataInsertRefId = null;
            this.CycleKeys = new List<Key16>();
            this.insertedRowData = null;
        }
        /// <summary>
        /// Copies the key list, but the copy refers to the same inserted IRowData object.
        /// </summary>
        public DataAdditionalRow(DataAdditionalRow source)
        {
            this.rowDataInsertRefId = source.RowDataInsertRefId;
            this.CycleKeys = new List<Key16>(source.CycleKeys);
            this.insertedRowData = source.insertedRowData;
        }
    }

    /// <summary>
    /// Describes a row taken from the pattern: its id (used for PatternCache lookups), its IRowData
    /// and the area it came from.
    /// </summary>
    internal class DataExistingRow
    {
        private uint? rowId;

        private IRowData existingRowData;

        private ProcessRowArea sourceRowArea;

        /// <summary>
        /// -1 is the value set by the default constructor.
        /// </summary>
        public int? MsColorIndexForReRun;

        public Key16 MsYc;

        internal uint? RowId
        {
            get
            {
                return this.rowId;
            }
            set
            {
                this.rowId = value;
            }
        }

        internal IRowData ExistingRowData
        {
            get
            {
                return this.existingRowData;
            }
            set
            {
                this.existingRowData = value;
            }
        }

        internal ProcessRowArea SourceRowArea
        {
            get
            {
                return this.sourceRowArea;
            }
            set
            {
                this.sourceRowArea = value;
            }
        }
        /// <summary>
        /// Defaults: no row id, MsColorIndexForReRun -1, area LeftAndRightArear, MsYc Key16.Empty
        /// and no row data.
        /// </summary>
        public DataExistingRow()
        {
            this.rowId = null;
            this.MsColorIndexForReRun = -1;
            this.sourceRowArea = ProcessRowArea.LeftAndRightArear;
            this.MsYc = Key16.Empty;
            this.existingRowData = null;
        }
        /// <summary>
        /// Field-by-field copy; existingRowData is the same reference as in other.
        /// </summary>
        public DataExistingRow(DataExistingRow other)
        {
            this.rowId = other.rowId;
            this.MsColorIndexForReRun = other.MsColorIndexForReRun;
            this.MsYc = other.MsYc;
            this.sourceRowArea = other.sourceRowArea;
            this.existingRowData = other.existingRowData;
        }
    }

    /// <summary>
    /// One change applied to a stroke row. The constructor used decides which payload is filled:
    /// the YC info, the rear racking position, a W or E presser-foot info, or none. All other
    /// payload fields stay at their default values.
    /// </summary>
    internal class StrokeRowModificationInfo
    {
        private RowModificationKind rowModKind;

        private int rackingPositionRearNb;

        private StrokeRowModificationInfo.YcModInfo ycModInfo;

        private StrokeRowModificationInfo.PresserFootModInfoW presserFootModInfoW;

        private StrokeRowModificationInfo.PresserFootModInfoE presserFootModInfoE;
        internal RowModificationKind RowModKind
        {
            get
            {
                return this.rowModKind;
            }
        }
        /// <summary>
        /// YcColorKey, UsedDesignColorKey, UsedYcDefinitionColorKey and RefRowId all read
        /// ycModInfo. For an instance built without a YcModInfo they return the default struct
        /// values.
        /// </summary>
        internal Key16 YcColorKey
        {
            get
            {
                return this.ycModInfo.ycColorKey;
            }
        }
        internal Key16 UsedDesignColorKey
        {
            get
            {
                return this.ycModInfo.usedDesignColorKey;
            }
        }
        internal Key16 UsedYcDefinitionColorKey
        {
            get
            {
                return this.ycModInfo.usedYcDefinitionColorKey;
            }
        }
        internal uint RefRowId
        {
            get
            {
                return this.ycModInfo.refRowId;
            }
        }
        /// <summary>
        /// Zero unless the instance was built with the racking constructor.
        /// </summary>
        internal int RackingPositionRearNb
        {
            get
            {
                return this.rackingPositionRearNb;
            }
        }
        internal StrokeRowModificationInfo.PresserFootModInfoW GetPresserFootModInfoW
        {
            get
            {
                return this.presserFootModInfoW;
            }
        }
        internal StrokeRowModificationInfo.PresserFootModInfoE GetPresserFootModInfoE
        {
            get
            {
                return this.presserFootModInfoE;
            }
        }

        /// <summary>
        /// Sets only the kind and the YC payload; racking stays 0 and both presser-foot infos stay
        /// default.
        /// </summary>
        internal StrokeRowModificationInfo(RowModificationKind modKind, StrokeRowModificationInfo.YcModInfo ycModInfoToSet)
        {
            this.rowModKind = modKind;
            this.ycModInfo = ycModInfoToSet;
        }

        internal StrokeRowModificationInfo(RowModificationKind modKind, int rackingPosition)
        {
            this.rowModKind = modKind;
            this.rackingPositionRearNb = rackingPosition;
        }

        internal StrokeRowModificationInfo(RowModificationKind modKind, StrokeRowModificationInfo.PresserFootModInfoW presserFootInfoW)
        {
            this.rowModKind = modKind;
            this.presserFootModInfoW = presserFootInfoW;
        }

        internal StrokeRowModificationInfo(RowModificationKind modKind, StrokeRowModificationInfo.PresserFootModInfoE presserFootInfoE)
        {
            this.rowModKind = modKind;
            this.presserFootModInfoE = presserFootInfoE;
        }

        /// <summary>
        /// For kinds such as CreateClamp or RemoveClamp that need no payload, every other field
        /// keeps its default.
        /// </summary>
        internal StrokeRowModificationInfo(RowModificationKind modKind)
        {
            this.rowModKind = modKind;
        }

        /// <summary>
        /// Goes through CopyTo so that every field, including the unused payloads, is carried over.
        /// The payloads are structs and are copied by value.
        /// </summary>
        internal StrokeRowModificationInfo(StrokeRowModificationInfo source)
        {
            source.CopyTo(this);
        }

        private void CopyTo(StrokeRowModificationInfo target)
        {
            target.rowModKind = this.rowModKind;
            target.ycModInfo = this.ycModInfo;
            target.rackingPositionRearNb = this.rackingPositionRearNb;
            target.presserFootModInfoW = this.presserFootModInfoW;
            target.presserFootModInfoE = this.presserFootModInfoE;
        }
        /// <summary>
        /// The E and W presser-foot structs have the same shape. Their nullable fields let a
        /// modification leave the kind or the side unset.
        /// </summary>
        public struct PresserFootModInfoE
        {
            public PresserFootTypeKind? presserFootKindE;
            public PresserFootSystemSide? presserFootSideE;
        }
        public struct PresserFootModInfoW
        {
            public PresserFootTypeKind? presserFootKindW;
            public PresserFootSystemSide? presserFootSideW;
        }
        public struct YcModInfo
        {
            public Key16 ycColorKey;
            public Key16 usedYcDefinitionColorKey;
            public Key16 usedDesignColorKey;
            public uint refRowId;
        }
    }
    /// <summary>
    /// The only type here that can grow a StrokeDataRows; the base class exposes the rows
    /// read-only.
    /// </summary>
    internal class WriteableStrokeDataRows : StrokeDataRows
    {
        internal WriteableStrokeDataRows()
        {
        }
        internal WriteableStrokeDataRows(WriteableStrokeDataRows other)
            : base(other)
        {
        }
        /// <summary>
        /// When the array is full its capacity doubles before storing. For example, the seventh Add
        /// on a new list (capacity 6) moves six rows into a 12-slot array. The item is stored by
        /// reference.
        /// </summary>
        internal void Add(StrokeRowData item)
        {
            if (rows.Length == NumRows)
            {
                var rowsNew = new StrokeRowData[2 * rows.Length];
                for (int i = 0; i < NumRows; i++)
                    rowsNew[i] = rows[i];
                rows = rowsNew;
            }
            rows[NumRows] = item;
            NumRows++;
        }
    }
    /// <summary>
    /// Array-backed list in which only the first NumRows slots hold rows; the slots after them are
    /// unused.
    /// </summary>
    internal class StrokeDataRows : IReadOnlyList<StrokeRowData>
    {
        protected StrokeRowData[] rows;
        /// <summary>
        /// The count of valid rows; Count and enumeration stop here rather than at the array
        /// length.
        /// </summary>
        internal int NumRows;
        /// <summary>
        /// Taken from the static IndexCounter, which every constructor, copies included,
        /// increments. Each instance therefore gets a number one higher than the one created before
        /// it.
        /// </summary>
        internal readonly int creationIndex;
        internal static int IndexCounter = 0;

        public StrokeDataRows()
        {
            // Starts with room for six rows; WriteableStrokeDataRows.Add grows the array from
            // there.
            rows = new StrokeRowData[6];
            NumRows = 0;
            this.creationIndex = IndexCounter++;
        }

        /// <summary>
        /// Keeps other's capacity and copies each valid row through StrokeRowData's copy
        /// constructor. Changing a row in the copy then leaves the original untouched, but the copy
        /// gets a new creationIndex.
        /// </summary>
        public StrokeDataRows(StrokeDataRows other)
        {
            rows = new StrokeRowData[other.rows.Length];
            NumRows = other.NumRows;
            this.creationIndex = IndexCounter++;
            for (int i = 0; i < other.NumRows; i++)
            {
                rows[i] = new StrokeRowData(other.rows[i]);
            }
        }

        #region IReadOnlyList-Implementierung
        /// <summary>
        /// Reads the backing array directly.
        /// </summary>
        public StrokeRowData this[int index]
        {
            get { return rows[index]; }
        }

        public int Count { get { return NumRows; } }

        /// <summary>
        /// Always true: callers outside WriteableStrokeDataRows have no way to add rows.
        /// </summary>
        public bool IsReadOnly
        {
            get { return true; }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        /// <summary>
        /// Yields the first NumRows rows in insertion order.
        /// </summary>
        public IEnumerator<StrokeRowData> GetEnumerator()
        {
            for (int i = 0; i < NumRows; i++)
            {
                yield return rows[i];
            }
        }
    }
    /// <summary>
    /// Snapshot of three lists of MultiSystemGlobalYcInfo, a carriage direction and a first flag.
    /// IsEqualState compares two such snapshots.
    /// </summary>
    struct MultiSystemData
    {
        internal List<TechnicStrokeGeneration.MultiSystemGlobalYcInfo> ycWrongSide;
        internal List<TechnicStrokeGeneration.MultiSystemGlobalYcInfo> ycActLeft;
        internal List<TechnicStrokeGeneration.MultiSystemGlobalYcInfo> ycActRight;
        internal CarriageDirection carriageDirections;
        internal bool isFirst;

        /// <summary>
        /// The argument only sets isFirst. The three lists start empty and the direction takes the
        /// enum's default value.
        /// </summary>
        public MultiSystemData(bool init)
        {
            ycWrongSide = new List<TechnicStrokeGeneration.MultiSystemGlobalYcInfo>();
            ycActLeft = new List<TechnicStrokeGeneration.MultiSystemGlobalYcInfo>();
            ycActRight = new List<TechnicStrokeGeneration.MultiSystemGlobalYcInfo>();
            carriageDirections = default(CarriageDirection);
            isFirst = init;
        }
        /// <summary>
        /// Gives the copy its own lists of the same entries; a null list in other stays null in the
        /// copy.
        /// </summary>
        public MultiSystemData(MultiSystemData other)
        {
            if (other.ycWrongSide != null)
                ycWrongSide = new List<TechnicStrokeGeneration.MultiSystemGlobalYcInfo>(other.ycWrongSide);
            else
                ycWrongSide = null;

            if (other.ycActLeft != null)
                ycActLeft = new List<TechnicStrokeGeneration.MultiSystemGlobalYcInfo>(other.ycActLeft);
            else
                ycActLeft = null;

            if (other.ycActRight != null)
                ycActRight = new List<TechnicStrokeGeneration.MultiSystemGlobalYcInfo>(other.ycActRight);
            else
                ycActRight = null;

            carriageDirections = other.carriageDirections;
            isFirst = other.isFirst;
        }
        /// <summary>
        /// Compares each of the three lists by count first and then checks that every entry of this
        /// list has an Equals match in the other list. Order does not matter, and all three lists
        /// must be non-null on both sides. Because matches are not consumed, [a, a] counts as equal
        /// to [a, b]: both have two entries and each a finds a match.
        /// </summary>
        public bool IsEqualState(MultiSystemData other)
        {
            if (this.ycWrongSide.Count != other.ycWrongSide.Count)
                return false;

            foreach (var itWrongSide in this.ycWrongSide)
            {
                bool found = false;
                foreach (var itWrongSideOp in other.ycWrongSide)
                {
                    if (itWrongSide.Equals(itWrongSideOp))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    return false;
            }

            if (this.ycActLeft.Count != other.ycActLeft.Count)
                return false;

            foreach (var itsActLeft in this.ycActLeft)
            {
                bool found = false;
                foreach (var itsActLeftOp in other.ycActLeft)
                {
                    if (itsActLeft.Equals(itsActLeftOp))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    return false;
            }

            if (this.ycActRight.Count != other.ycActRight.Count)
                return false;

            foreach (var itsActRight in this.ycActRight)
            {
                bool found = false;
                foreach (var itsActRightOp in other.ycActRight)
                {
                    if (itsActRight.Equals(itsActRightOp))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    return false;
            }
            // The lists are checked first; direction and isFirst must then also match for the
            // snapshots to be equal.
            if (this.carriageDirections != other.carriageDirections)
                return false;

            if (this.isFirst != other.isFirst)
                return false;
            return true;
        }
    }
}
