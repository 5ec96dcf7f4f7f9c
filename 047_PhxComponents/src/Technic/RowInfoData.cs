/*
 * Holds cached classification and racking information for one pattern row, wrapping an IRowData
 * and its state object. The two-argument constructor reads the row's racking control data into a
 * six-slot rack array and three bed-pair differences. Boolean row properties ask the row once on
 * first read and then keep the answer, and their setters override it. Matching methods
 * (SameRowType, CompatibleRowType, SameRackValue) decide whether two rows, or a needle area of the
 * destination row, fit together. Ordering methods (IsKeRackingOrderBigger, IsTypeOrderBigger and
 * the blocking checks) rank rows by racking size, direction and row type. The parameterless
 * constructor marks the instance IsNull with no row, and most members dereference the row, so they
 * need the other constructor.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using KEAreaTyp = Phx.Components.Technic.RowInfoDataNsp.KEAreaTyp;

namespace Phx.Components.Technic
{
    internal class RowInfoData : IRowInfoData
    {
        #region TypeOrder

        /// <summary>
        /// Rank of a row kind; IsTypeOrderBigger compares these numerically with &gt;, so the
        /// numeric order is the ranking and must not be renumbered carelessly.
        /// </summary>
        public enum TypeOrder
        {
            Unknown = -1 // Bitter to debug inits, -1 easier to identify than not init 0
            , EmptyRow = 0
            , TransferRow = 1
            , CastOffLoopSinkRow = 2
            , KnitRow = 3
        };
        #endregion;

        private IRowData iRowData;
        private IStateDataBase iStateData;
        private sbyte[] rackValue; // RackingTop, BedId, AtMovingBed, RackingFrontValue, RackingRearValue, RackingCarries
        /// <summary>
        /// Control-data kinds parallel to the six rackValue slots, index for index; set only by the
        /// two-argument constructor, so it is null for the parameterless one.
        /// </summary>
        private ControlDataKind[] rackValueCDValue;
        public IRowData IRowData { get { return iRowData; } set { iRowData = value; } }
        public IStateDataBase IStateData { get { return iStateData; } set { iStateData = value; } }
        /// <summary>
        /// Three racking differences from GetRackingDifferenz: [0] rear against front, [1] rear
        /// against auxiliary front, [2] front against auxiliary rear; GetShiftDiff returns them
        /// negated.
        /// </summary>
        private sbyte[] rackDifference;
        /// <summary>
        /// Per-needle layer buffer taken from the row the first time GetKwLayer is asked for a
        /// needle position, then reused for every later call.
        /// </summary>
        private KwLayer[] internalKwLayer;
        private KnittingInRacking knittingInRacking;
        private Data.PatternData.State.RackingTypeKind rackingType /* = Data.PatternData.State.RackingTypeKind.Unknown (other version: RackingTypeKind holds no "unknown" value) */;
        /// <summary>
        /// Bit field read by IsKeRackingOrderBigger: bit value 4 selects "larger racking first",
        /// bit value 2 selects the forward direction rule; the default 6 sets both.
        /// </summary>
        private int rackingPriority = 6;
        private Data.PatternData.State.RackingRelation rackingRelationInstruction;

        public uint UidRow { get; set; }
        public sbyte[] RackValue { get { return rackValue; } set { rackValue = value; } }
        public sbyte[] RackDifference { get { return rackDifference; } set { rackDifference = value; } }
        public ControlDataKind[] RackValueCDValue { get { return rackValueCDValue; } }
        public Data.PatternData.State.RackingTypeKind RackingType { set { rackingType = value; } get { return rackingType; } }
        public int RackingPriority { set { rackingPriority = value; } get { return rackingPriority; } }
        public KnittingInRacking KnittingInRacking { set { knittingInRacking = value; } get { return knittingInRacking; } }
        public Data.PatternData.State.RackingRelation RackingRelationInstruction { set { rackingRelationInstruction = value; } get { return rackingRelationInstruction; } }

        /// <summary>
        /// True only for instances made by the parameterless constructor, which carry no row data.
        /// </summary>
        public bool IsNull { get; private set; }
        /// <summary>
        /// Worked out once via ??= and stored; for an IModuleArrangementStateData state it is true
        /// when any needle carries the ManualSwitchOfPintable symbol, otherwise false. Setting null
        /// makes the next read compute it again.
        /// </summary>
        public bool? IsReferenceRow { get =>
                isReferenceRow ??= (IStateData is IModuleStateData md && false /* md.Module.ModuleType == ModuleTypes.Regionized: other version */)
                || (IStateData is IModuleArrangementStateData)
                    ? iRowData?.GetOrDefault<Data.PatternData.State.INeedleDataSymbolId>(NeedleDataKind.SymbolId)?.Any(i => i == SymbolId.ManualSwitchOfPintable) ?? false
                    : false;
            set => isReferenceRow = value;
        }

        /// <summary>
        /// Unknown here means "not yet computed"; IsTypeOrderBigger fills it lazily and
        /// EmptyTypeOrder can preset it.
        /// </summary>
        private TypeOrder eTypeOrder = TypeOrder.Unknown;
        private bool isTransferRow = false;
        private bool isKnitRow = false;
        private bool isCastOffLoopSinkRow = false;
        private bool isEmptyOrNANotRow = false;
        private bool isRackingEmpty = false;
        private bool isAllNotOffInRow = false;

        /// <summary>
        /// Cache flags for the lazy properties below: the byte flags use 0 for "not computed" and 1
        /// for "cached", the int flags use -1 for "not computed". Each setter sets its flag, so an
        /// assigned value is never replaced by a later query of the row.
        /// </summary>
        private bool isSearchRowNeedleAllocationRow = false;

        private byte isCalcSearchRowNeedleAlloc = 0;
        private int nIsTransferRow = -1;
        private int nIsKnitRow = -1;
        private int nIsCastOffLoopSinkRow = -1;
        private int nIsEmptyOrNANotRow = -1;
        private bool isAuxNeedleActionInRow = false;
        private byte isCalcAuxNeedleActionInRow = 0;
        private bool isAnyAuxTransferUpInRow = false;
        private byte isCalcAnyAuxTransferUpInRow = 0;
        private bool isAnyAuxTransferDownInRow = false;
        private byte isCalcAnyAuxTransferDownInRow = 0;
        private byte isAllNotTpOffInRow = 0;
        private bool? isReferenceRow;
        //order for ColorYC per region
        private HashSet<Key16> colorKey16s = new HashSet<Key16>();
        public HashSet<Key16> ColorKey16s { get => colorKey16s; set => colorKey16s = value; }

        //order for ColorYC per needle
        private HashSet<Key16> colorYCKey16s = new HashSet<Key16>();
        public HashSet<Key16> ColorYCKey16s { get => colorYCKey16s; set => colorYCKey16s = value; }

        /// <summary>
        /// Row-less instance: IsAllNotOffInRow is set here so its getter never touches the absent
        /// row, and rackValue stays null so IsRackingEmpty reports true.
        /// </summary>
        public RowInfoData()
        {
            iRowData = null; // IRowData
            iStateData = null;
            IsAllNotOffInRow = true;
            IsNull = true;
        }

        /// <summary>
        /// Requires a non-null rowData, since several reads below dereference it without a null
        /// check.
        /// </summary>
        public RowInfoData(IRowData rowData, IStateDataBase stateData)
        {
            iRowData = rowData;
            iStateData = stateData;
            IsNull = false;
            rackValue = new sbyte[6];
            // Six entries so that each index matches the rackValue slot filled below.
            rackValueCDValue = [
                (ControlDataKind)0 /* ControlDataKind.S8Instruction (other version; 0 is "no control data kind" here) */,
                (ControlDataKind)0 /* ControlDataKind.Unknown (other version; 0 is "no control data kind" here) */,
                ControlDataKind.RackingRearValue,
                ControlDataKind.RackingAdditionalFrontValue,
                ControlDataKind.RackingAdditionalRearValue,
                ControlDataKind.RackingRearType,
            ];

            // rackDifference
            rackDifference = new sbyte[3]; // [0],[1],[2]
            // Constant arguments passed through to NeedleBedToControlDataKind for all three
            // differences.
            bool bIsDivided = false;
            bool bIsLeft = true;
            // Front maps to no control-data kind, so it contributes 0 and [0] equals the rear
            // racking value; e.g. rear 3 gives [0] = 3. [2] likewise is 0 minus the auxiliary rear
            // value.
            rackDifference[0] = GetRackingDifferenz(iRowData, IControlDataEnums.NeedleBed.Rear, IControlDataEnums.NeedleBed.Front, bIsDivided, bIsLeft);
            rackDifference[1] = GetRackingDifferenz(iRowData, IControlDataEnums.NeedleBed.Rear, IControlDataEnums.NeedleBed.AuxFront, bIsDivided, bIsLeft);
            rackDifference[2] = GetRackingDifferenz(iRowData, IControlDataEnums.NeedleBed.Front, IControlDataEnums.NeedleBed.AuxRear, bIsDivided, bIsLeft);

            // A missing racking type falls back to the enum default.
            rackingType = iRowData.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType).RackingType ?? default /* Data.PatternData.State.RackingTypeKind.Unknown (other version) */;

            // Only the IsVjaV flag of the knitting-in-racking control data is taken over; a
            // missing entry or false gives the default value.
            knittingInRacking = (iRowData?.GetOrDefault<IControlDataKnittingInRacking>(ControlDataKind.KnittingInRacking)?.IsVjaV ?? false) ? KnittingInRacking.IsVjaV : default;

            // Slot 0 is never assigned and stays 0, and slot 1 is set to 0, so SameRackValue
            // always finds both equal between constructed rows.
            rackValue[1] = 0;
            // Slot 5 stores the racking type; Unknown is -1, which SameRackValue treats as a
            // wildcard (another version's type: no row carries it here).
            rackValue[5] = (sbyte)rackingType;
            var rackValueRear = (IControlDataRackingRearValue)iRowData.GetOrDefault(ControlDataKind.RackingRearValue);
            // Cached here so IsRackingEmpty does not need to read the row again; an unknown or
            // transparent rear racking counts as empty.
            isRackingEmpty = rackValueRear.IsUnknown || rackValueRear.IsTransparent;
            // Missing values are stored as 0, so an absent rear racking and a rear racking of 0
            // compare equal in SameRackValue.
            rackValue[2] = rackValueRear.Value ?? 0;
            rackingRelationInstruction = rackValueRear.RackingRelationInstruction ?? 0;

            var rackValueFront = (IControlDataRackingAdditionalFrontValue)iRowData.GetOrDefault(ControlDataKind.RackingAdditionalFrontValue);
            rackValue[3] = rackValueFront.Value ?? 0;

            var rackValueRearAdditional = (IControlDataRackingAdditionalRearValue)iRowData.GetOrDefault(ControlDataKind.RackingAdditionalRearValue);
            rackValue[4] = rackValueRearAdditional.Value ?? 0;

            UidRow = iRowData.RowId;

            // Left Unknown so GetTypeOrder is run lazily on the first IsTypeOrderBigger call.
            eTypeOrder = TypeOrder.Unknown;
        }

        /// <summary>
        /// On first read the getter assigns through the setter, which stores the row's answer and
        /// flips the -1 flag to 1; after that, or after any explicit set, the row is not asked
        /// again.
        /// </summary>
        public bool IsTransferRow
        {
            get
            {
                if (-1 == nIsTransferRow)
                {
                    IsTransferRow = iRowData.IsTransferRow;
                }

                return isTransferRow;
            }
            set
            {
                isTransferRow = value;
                nIsTransferRow = 1;
            }
        }

        /// <summary>
        /// Same lazy cache as IsTransferRow, fed by the row's knit classification.
        /// </summary>
        public bool IsKnitRow
        {
            get
            {
                if (-1 == nIsKnitRow)
                {
                    IsKnitRow = iRowData.IsKnitRow;
                }

                return isKnitRow;
            }
            set
            {
                isKnitRow = value;
                nIsKnitRow = 1;
            }
        }

        /// <summary>
        /// Same lazy cache as IsTransferRow, fed by the row's cast-off/loop-sink classification.
        /// </summary>
        public bool IsCastOffLoopSinkRow
        {
            get
            {
                if (-1 == nIsCastOffLoopSinkRow)
                {
                    IsCastOffLoopSinkRow = iRowData.IsCastOffLoopSinkRow;
                }

                return isCastOffLoopSinkRow;
            }
            set
            {
                isCastOffLoopSinkRow = value;
                nIsCastOffLoopSinkRow = 1;
            }
        }

        /// <summary>
        /// A null rack array only comes from the parameterless constructor and always counts as
        /// empty; otherwise the value cached by the constructor or the setter is returned.
        /// </summary>
        public bool IsRackingEmpty
        {
            get
            {
                if (rackValue == null)
                {
                    return true;
                }

                return isRackingEmpty;
            }
            set
            {
                isRackingEmpty = value;
            }
        }

        /// <summary>
        /// Same lazy cache as IsTransferRow, fed by the row's empty-or-not-row classification.
        /// </summary>
        public bool IsEmptyOrNANotRow
        {
            get
            {
                if (-1 == nIsEmptyOrNANotRow)
                {
                    IsEmptyOrNANotRow = iRowData.IsEmptyOrNANotRow;
                }

                return isEmptyOrNANotRow;
            }
            set
            {
                isEmptyOrNANotRow = value;
                nIsEmptyOrNANotRow = 1;
            }
        }

        /// <summary>
        /// Cached with a byte flag; the getter stores the negation of whether any needle's
        /// transparency matches the predicate below.
        /// </summary>
        public bool IsAllNotOffInRow
        {
            set
            {
                isAllNotOffInRow = value;
                isAllNotTpOffInRow = 1;
            }

            get
            {
                if (0 == isAllNotTpOffInRow)
                {
                    IsAllNotOffInRow = !iRowData
                        .GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency)
                        .Any(a => false /* a == NeedleTransparency.NotOff: other version */);
                }

                return isAllNotOffInRow;
            }
        }

        /// <summary>
        /// True when any needle of the row carries the NeedleSearchRow symbol; computed once and
        /// cached.
        /// </summary>
        public bool IsSearchRowNeedleAllocationRow
        {
            set
            {
                isSearchRowNeedleAllocationRow = value;
                isCalcSearchRowNeedleAlloc = 1;
            }

            get
            {
                if (0 == isCalcSearchRowNeedleAlloc)
                {
                    IsSearchRowNeedleAllocationRow = iRowData
                        .GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)
                        .Contains(SymbolId.NeedleSearchRow);
                }

                return isSearchRowNeedleAllocationRow;
            }
        }

        /// <summary>
        /// Cached result of the row's auxiliary-needle-action check, asked only on first read
        /// unless set beforehand.
        /// </summary>
        public bool IsAuxNeedleActionInRow
        {
            set
            {
                isAuxNeedleActionInRow = value;
                isCalcAuxNeedleActionInRow = 1;
            }

            get
            {
                if (0 == isCalcAuxNeedleActionInRow)
                {
                    IsAuxNeedleActionInRow = iRowData.IsAnyAuxNeedleActionInRow();
                }

                return isAuxNeedleActionInRow;
            }
        }

        /// <summary>
        /// Cached; IsBlocked, IsPatBlocked and IsFirstBlocked pair this with the down check of a
        /// neighbouring row.
        /// </summary>
        public bool IsAnyAuxTransferUpInRow
        {
            set
            {
                isAnyAuxTransferUpInRow = value;
                isCalcAnyAuxTransferUpInRow = 1;
            }

            get
            {
                if (0 == isCalcAnyAuxTransferUpInRow)
                {
                    IsAnyAuxTransferUpInRow = iRowData.IsAnyAuxTransferUpInRow();
                }

                return isAnyAuxTransferUpInRow;
            }
        }

        public bool IsAnyAuxTransferDownInRow
        {
            set
            {
                isAnyAuxTransferDownInRow = value;
                isCalcAnyAuxTransferDownInRow = 1;
            }

            get
            {
                if (0 == isCalcAnyAuxTransferDownInRow)
                {
                    IsAnyAuxTransferDownInRow = iRowData.IsAnyAuxTransferDownInRow();
                }

                return isAnyAuxTransferDownInRow;
            }
        }

        /// <summary>
        /// True when both rows share at least one kind (knit, cast-off, transfer, empty), their
        /// rack values match and, if asked, their layers match. This row's layer is the row-level
        /// one (no needle index), while the destination's is read at nxDest.
        /// </summary>
        public bool SameRowType(IRowInfoData rowInfoDataDest, int nxDest, PhxSpan<int> searchAreaDest, bool hasConsiderRackType, bool hasConsiderKwLayer)
        {
            if (searchAreaDest == PhxSpan<int>.Empty)
            {
                if (((IsKnitRow && rowInfoDataDest.IsKnitRow)
                     || (IsCastOffLoopSinkRow && rowInfoDataDest.IsCastOffLoopSinkRow)
                     || (IsTransferRow && rowInfoDataDest.IsTransferRow)
                     || (IsEmptyOrNANotRow && rowInfoDataDest.IsEmptyOrNANotRow)) && (SameRackValue(rowInfoDataDest, hasConsiderRackType) && (!hasConsiderKwLayer || GetKwLayer() == rowInfoDataDest.GetKwLayer(nxDest))))
                {
                    {
                        return true;
                    }
                }
            }
            else
            {
                // The helper classifies the destination row's needles in [Start, Start+Count), so
                // with an area the destination's whole-row flags are replaced by that area's type.
                var typSrcArea = GetKEAreaTyp(rowInfoDataDest, searchAreaDest.Start, searchAreaDest.Count);
                if (((IsKnitRow && IsKnitting(typSrcArea))
                     || (IsCastOffLoopSinkRow && IsCastOffLoopSinking(typSrcArea))
                     || (IsTransferRow && IsTransfer(typSrcArea))
                     || (IsEmptyOrNANotRow && IsEmpty(typSrcArea))) && SameRackValue(rowInfoDataDest, hasConsiderRackType) && (!hasConsiderKwLayer || GetKwLayer() == rowInfoDataDest.GetKwLayer(nxDest)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tests whether this row can be paired with an empty counterpart: apart from the bFirst
        /// shortcut and the both-reference case, it is true only when exactly one side is empty.
        /// When one side is a reference row, the non-empty side that is not the reference must be a
        /// knit row.
        /// </summary>
        public bool CompatibleRowType(IRowInfoData rowInfoDataDest, int nxDest, PhxSpan<int> searchAreaDest, bool hasConsiderKwLayer, bool bFirst)
         {
            if (searchAreaDest == PhxSpan<int>.Empty)
            {
                // An empty destination on the first call is accepted before racking is even
                // compared.
                if (rowInfoDataDest.IsEmptyOrNANotRow && bFirst)
                {
                    return true;
                }

                // Racking must match including the racking type slot.
                if (!SameRackValue(rowInfoDataDest, true))
                {
                    return false;
                }
                // (comparison of a table row with a graphical row or analog to graphical editor)
                if (IsReferenceRow is true && rowInfoDataDest.IsReferenceRow is true)
                {
                    // Two reference rows fall back to the strict kind match, with racking type
                    // considered.
                    return SameRowType(rowInfoDataDest, nxDest, searchAreaDest, true, hasConsiderKwLayer);
                }
                if (hasConsiderKwLayer && GetKwLayer() != rowInfoDataDest.GetKwLayer(nxDest))
                {
                    return false;
                }


                if (IsReferenceRow is true)
                {
                    // This row is the reference: an empty reference accepts only a non-empty knit
                    // destination, and a non-empty reference accepts any empty destination.
                    return IsEmptyOrNANotRow && !rowInfoDataDest.IsEmptyOrNANotRow && rowInfoDataDest.IsKnitRow || !IsEmptyOrNANotRow && rowInfoDataDest.IsEmptyOrNANotRow;
                }

                if (rowInfoDataDest.IsReferenceRow is true)
                {
                    // The destination is the reference: a non-empty source must be a knit row to
                    // pair with an empty reference.
                    return IsEmptyOrNANotRow && !rowInfoDataDest.IsEmptyOrNANotRow || !IsEmptyOrNANotRow && rowInfoDataDest.IsEmptyOrNANotRow && IsKnitRow;
                }
                // Neither is a reference row: both empty or both non-empty gives false.
                return IsEmptyOrNANotRow && !rowInfoDataDest.IsEmptyOrNANotRow || !IsEmptyOrNANotRow && rowInfoDataDest.IsEmptyOrNANotRow;
            }
            // Same decision chain as above, with the destination's emptiness taken from the area
            // type; IsEmpty(KEAreaTyp) treats undefined, 0 and eNichtTyp as empty.
            var typSrcArea = GetKEAreaTyp(rowInfoDataDest, searchAreaDest.Start, searchAreaDest.Count);
            if (IsEmpty(typSrcArea) && bFirst)
            {
                return true;
            }

            if (!SameRackValue(rowInfoDataDest, true))
            {
                return false;
            }
            // (comparison of a table row with a graphical row or analog to graphical editor)
            if (IsReferenceRow is true && rowInfoDataDest.IsReferenceRow is true)
            {
                return SameRowType(rowInfoDataDest, nxDest, searchAreaDest, true, hasConsiderKwLayer);
            }
            if (hasConsiderKwLayer && GetKwLayer() != rowInfoDataDest.GetKwLayer(nxDest))
            {
                return false;
            }

            if (IsReferenceRow is true)
            {
                return IsEmptyOrNANotRow && !IsEmpty(typSrcArea) && rowInfoDataDest.IsKnitRow || !IsEmptyOrNANotRow && IsEmpty(typSrcArea);
            }

            if (rowInfoDataDest.IsReferenceRow is true)
            {
                return IsEmptyOrNANotRow && !IsEmpty(typSrcArea) || !IsEmptyOrNANotRow && IsEmpty(typSrcArea) && IsKnitRow;
            }

            return IsEmptyOrNANotRow && !IsEmpty(typSrcArea) || !IsEmptyOrNANotRow && IsEmpty(typSrcArea);
        }

        /// <summary>
        /// Expects both rack arrays non-null with six slots, as the two-argument constructor
        /// creates them. The same array, or both null, matches at once. Slots 0 to 4 must be equal.
        /// Slot 5 (racking type) may differ when hasConsiderRackType is false or either side is -1;
        /// e.g. types 1 and 2 with the flag set give false, while 1 and -1 give true.
        /// </summary>
        public bool SameRackValue(IRowInfoData rowInfoData, bool hasConsiderRackType)
        {
            if (RackValue == rowInfoData.RackValue)
            {
                return true;
            }

            var typeKwChangeRow = 5;
            for (int i = 0; i < 6; i++)
            {
                // one different RackValue is no problem?
                if (RackValue[i] != rowInfoData.RackValue[i])
                {
                    if (typeKwChangeRow != i)
                    {
                        return false;
                    }
                    else if (hasConsiderRackType && RackValue[i] != -1 && rowInfoData.RackValue[i] != -1)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the reference bed's racking value minus the other bed's. A bed without a
        /// control-data kind, a missing or transparent entry, or an unknown or null value
        /// contributes 0. Auto zeroes the compared bed always, but the reference bed only when it
        /// is not the rear value. E.g. rear 2 and auxiliary front 5 give 2 - 5 = -3.
        /// </summary>
        public sbyte GetRackingDifferenz(IRowData iRowDataRdData, Data.PatternData.State.IControlDataEnums.NeedleBed nBedReference, Data.PatternData.State.IControlDataEnums.NeedleBed nBed, bool bDivided = false, bool bLeft = true)
        {
            var cdRearReference = NeedleBedToControlDataKind(nBedReference, bDivided, bLeft);
            var cdRear = NeedleBedToControlDataKind(nBed, bDivided, bLeft);

            // Kind 0 means "no control data", so no lookup is made and the value counts as 0.
            var rearRefReference = cdRearReference != (ControlDataKind)0 /* ControlDataKind.Unknown (other version; 0 is "no control data kind" here) */ ? iRowDataRdData.GetOrDefault(cdRearReference) : null;
            var rearRef = cdRear != (ControlDataKind)0 /* ControlDataKind.Unknown (other version; 0 is "no control data kind" here) */ ? iRowDataRdData.GetOrDefault(cdRear) : null;

            sbyte valRefReference;
            if (rearRefReference == null)
            {
                valRefReference = 0;
            }
            else
            {
                if (rearRefReference.IsTransparent || (rearRefReference.Kind != ControlDataKind.RackingRearValue && rearRefReference.IsAuto))
                {
                    valRefReference = 0;
                }
                else if (rearRefReference is IControlDataRackingRearValue)
                {
                    var val = rearRefReference as IControlDataRackingRearValue;
                    valRefReference = val.Value == null || val.IsUnknown ? (sbyte)0 : (sbyte)val.Value;
                }
                else if (rearRefReference is IControlDataRackingAdditionalRearValue)
                {
                    var val = rearRefReference as IControlDataRackingAdditionalRearValue;
                    valRefReference = val.Value ?? 0;
                }
                else if (rearRefReference is IControlDataRackingAdditionalFrontValue)
                {
                    var val = rearRefReference as IControlDataRackingAdditionalFrontValue;
                    valRefReference = val.Value ?? 0;
                }
                else
                    valRefReference = 0;
            }

            sbyte valRef;
            if (rearRef == null)
            {
                valRef = 0;
            }
            else
            {
                if (rearRef.IsAuto || rearRef.IsTransparent)
                {
                    valRef = 0;
                }
                else if (rearRef is IControlDataRackingRearValue)
                {
                    var val = rearRef as IControlDataRackingRearValue;
                    valRef = val.Value == null || val.IsUnknown ? (sbyte)0 : (sbyte)val.Value;
                }
                else if (rearRef is IControlDataRackingAdditionalRearValue)
                {
                    var val = rearRef as IControlDataRackingAdditionalRearValue;
                    valRef = val.Value ?? 0;
                }
                else if (rearRef is IControlDataRackingAdditionalFrontValue)
                {
                    var val = rearRef as IControlDataRackingAdditionalFrontValue;
                    valRef = val.Value ?? 0;
                }
                else
                    valRef = 0;
            }

            return (sbyte)(valRefReference - valRef);
        }

        /// <summary>
        /// Only the three (base, ask) pairs stored in rackDifference give a value, negated; every
        /// other pair, including the reversed ones, gives 0. E.g. rear racking 3 gives
        /// GetShiftDiff(Front, Rear) = -3.
        /// </summary>
        public int GetShiftDiff(Data.PatternData.State.IControlDataEnums.NeedleBed eBaseBed, Data.PatternData.State.IControlDataEnums.NeedleBed eAskBed)
        {
            if (IControlDataEnums.NeedleBed.Front == eBaseBed && IControlDataEnums.NeedleBed.Rear == eAskBed)
            {
                return -rackDifference[0];
            }

            else if (IControlDataEnums.NeedleBed.AuxRear == eBaseBed && IControlDataEnums.NeedleBed.Front == eAskBed)
            {
                return -rackDifference[2];
            }

            else if (IControlDataEnums.NeedleBed.AuxFront == eBaseBed && IControlDataEnums.NeedleBed.Rear == eAskBed)
            {
                return -rackDifference[1];
            }

            return 0;
        }

        /// <summary>
        /// Maps a bed to the control-data kind holding its racking; Front and any unlisted bed give
        /// kind 0, which GetRackingDifferenz treats as "no value".
        /// </summary>
        public ControlDataKind NeedleBedToControlDataKind(Data.PatternData.State.IControlDataEnums.NeedleBed nBed, bool bDivided, bool bLeft)
        {
            switch (nBed)
            {
                case IControlDataEnums.NeedleBed.Rear: return ControlDataKind.RackingRearValue;
                case IControlDataEnums.NeedleBed.Front: return (ControlDataKind)0 /* ControlDataKind.Unknown (other version; 0 is "no control data kind" here) */;
                case IControlDataEnums.NeedleBed.AuxFront: return ControlDataKind.RackingAdditionalFrontValue;
                case IControlDataEnums.NeedleBed.AuxRear: return ControlDataKind.RackingAdditionalRearValue;
            }
            return (ControlDataKind)0 /* ControlDataKind.Unknown (other version; 0 is "no control data kind" here) */;
        }

        /// <summary>
        /// Decision cascade: a blocked pattern predecessor gives false; a blocked rowKeInfo
        /// predecessor gives true. Then the sizes of the two rear-front differences decide (smaller
        /// first when priority bit 4 is clear, larger first when set). Ties fall to the direction
        /// rule of bit 2, and last to the row-type rank. E.g. priority 0 with diffs 1 and 3 gives
        /// true; priority 6 with diffs -2 and 2 ties on size and the forward rule gives true.
        /// </summary>
        public bool IsKeRackingOrderBigger(RowInfoData rowKeInfo, RowInfoData rowKeInfoBefore, RowInfoData rowPatInfoBefore)
        {
            int nShiftDiff1 = rackDifference[0];
            int nShiftDiff2 = rowKeInfo.rackDifference[0];
            bool bMinRackingStartImportant = ((4 & rackingPriority) != 0);
            bool bShiftForward = ((2 & rackingPriority) != 0);
            if (IsPatBlocked(rowPatInfoBefore))
            {
                return false;
            }

            if (rowKeInfo.IsBlocked(rowKeInfoBefore))
            {
                return true;
            }

            if (!bMinRackingStartImportant)
            {
                // minimal racking before knitting
                if (Math.Abs(nShiftDiff1) > Math.Abs(nShiftDiff2))
                {
                    return false;
                }
                else if (Math.Abs(nShiftDiff1) < Math.Abs(nShiftDiff2))
                {
                    return true;
                }
            }
            else
            {
                // minimal racking can be at the end
                if (Math.Abs(nShiftDiff1) < Math.Abs(nShiftDiff2))
                {
                    return false;
                }
                else if (Math.Abs(nShiftDiff1) > Math.Abs(nShiftDiff2))
                {
                    return true;
                }
            }

            if (!bShiftForward)
            {
                // first but not know forward or backward
                if (nShiftDiff1 > 0 && nShiftDiff2 < 0)
                {
                    return true;
                }

                if (IsTypeOrderBigger(rowKeInfo))
                {
                    return true;
                }

                return false;
            }
            else
            {
                // forward
                if (nShiftDiff1 < 0 && nShiftDiff2 > 0)
                {
                    return true;
                }

                if (IsTypeOrderBigger(rowKeInfo))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Fills the cached rank of both rows when still Unknown, writing into the other instance
        /// too; true only when rowKeInfo ranks strictly higher. A rank preset by EmptyTypeOrder is
        /// kept.
        /// </summary>
        public bool IsTypeOrderBigger(RowInfoData rowKeInfo)
        {
            if (TypeOrder.Unknown == eTypeOrder)
            {
                eTypeOrder = GetTypeOrder();
            }

            if (TypeOrder.Unknown == rowKeInfo.eTypeOrder)
            {
                rowKeInfo.eTypeOrder = rowKeInfo.GetTypeOrder();
            }

            if (rowKeInfo.eTypeOrder > eTypeOrder)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The first matching flag wins, in the order transfer, cast-off, knit; a row flagged both
        /// transfer and knit ranks as TransferRow. Not cached here; IsTypeOrderBigger stores the
        /// result.
        /// </summary>
        public TypeOrder GetTypeOrder()
        {
            if (IsTransferRow)
            {
                return TypeOrder.TransferRow;
            }
            else if (IsCastOffLoopSinkRow)
            {
                return TypeOrder.CastOffLoopSinkRow;
            }
            else if (IsKnitRow)
            {
                return TypeOrder.KnitRow;
            }
            else
            {
                return TypeOrder.EmptyRow;
            }
        }

        /// <summary>
        /// Presets rank 0; because it is no longer Unknown, IsTypeOrderBigger will not recompute
        /// it.
        /// </summary>
        public void EmptyTypeOrder()
        {
            eTypeOrder = TypeOrder.EmptyRow;
        }

        /// <summary>
        /// Blocked by the row before when this row moves auxiliary stitches down after that row
        /// moved them up, or when both are transfer rows with equal racking including type; a null
        /// predecessor never blocks.
        /// </summary>
        public bool IsBlocked(RowInfoData rowInfoBefore)
        {
            if (null == rowInfoBefore)
            {
                return false;
            }

            if (IsAnyAuxTransferDownInRow && rowInfoBefore.IsAnyAuxTransferUpInRow)
            {
                return true;
            }

            if (IsTransferRow && rowInfoBefore.IsTransferRow)
            {
                return SameRackValue(rowInfoBefore, true);
            }

            return false;
        }

        /// <summary>
        /// Same conditions as IsBlocked; IsKeRackingOrderBigger calls this one on the pattern side
        /// and IsBlocked on the other side.
        /// </summary>
        public bool IsPatBlocked(RowInfoData rowInfoBefore)
        {
            if (null == rowInfoBefore)
            {
                return false;
            }

            if (IsAnyAuxTransferDownInRow && rowInfoBefore.IsAnyAuxTransferUpInRow)
            {
                return true;
            }

            if (IsTransferRow && rowInfoBefore.IsTransferRow)
            {
                return SameRackValue(rowInfoBefore, true);
            }

            return false;
        }

        /// <summary>
        /// Forward-looking mirror of IsBlocked: this row's upward auxiliary transfer against the
        /// next row's downward one, or equal racking between two transfer rows.
        /// </summary>
        public bool IsFirstBlocked(RowInfoData rowInfoNext)
        {
            if (null == rowInfoNext)
            {
                return false;
            }

            if (IsAnyAuxTransferUpInRow && rowInfoNext.IsAnyAuxTransferDownInRow)
            {
                return true;
            }

            if (IsTransferRow && rowInfoNext.IsTransferRow)
            {
                return SameRackValue(rowInfoNext, true);
            }

            return false;
        }

        /// <summary>
        /// Classifies needles nx to nx+nWidth-1 of rInfoData, clipped to that row's needle count.
        /// The first needle in scan order with a knit, transfer or cast-off action sets the type;
        /// later needles only affect the DontCare and empty flags. An all-DontCare range, including
        /// a range lying wholly past the last needle where the loop never runs, returns
        /// eDontCareTyp over any type found.
        /// </summary>
        public KEAreaTyp GetKEAreaTyp(IRowInfoData rInfoData, int nx, int nWidth)
        {
            KEAreaTyp typ = KEAreaTyp.eUndefinedTyp;
            // A negative start or non-positive width returns undefined, which IsEmpty(KEAreaTyp)
            // counts as empty.
            if (nx < 0 || nWidth <= 0)
            {
                return typ;
            }

            var needleActionFrontRw = rInfoData.IRowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            var needleActionRearRw = rInfoData.IRowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

            bool bKEFlagDont = true;
            bool bKEFlagEmpty = false;
            int nNrOfNeedles = rInfoData.IStateData.NrOfNeedles;
            for (var nPos = nx; 0 <= nPos && nPos < nx + nWidth && nPos < nNrOfNeedles; nPos++)
            {
                // Test if every action ist DontCare
                if (!(Data.PatternData.State.NeedleActionId.DontCare == needleActionFrontRw[nPos]
                    && Data.PatternData.State.NeedleActionId.DontCare == needleActionRearRw[nPos]))
                {
                    bKEFlagDont = false;
                }

                if (KEAreaTyp.eUndefinedTyp == typ)
                { // skip can be set from every type
                    // On one needle knitting outranks transfer, which outranks cast-off, on either
                    // bed.
                    if (IsKnitting(needleActionFrontRw[nPos]) || IsKnitting(needleActionRearRw[nPos]))
                    {
                        typ = KEAreaTyp.eKnittingTyp;

                    }
                    else if (IsTransfer(needleActionFrontRw[nPos]) || IsTransfer(needleActionRearRw[nPos]))
                    { // Maschenübergabe Haupt oder Zusatznadeln
                        typ = KEAreaTyp.eTransferTyp;
                    }
                    else if (IsCastOffLoopSinking(needleActionFrontRw[nPos]) || IsCastOffLoopSinking(needleActionRearRw[nPos]))
                    { // Abwerfen Haupt oder Zusatznadeln
                        typ = KEAreaTyp.eAbwKulTyp;
                    }
                    else if (IsEmpty(needleActionFrontRw[nPos]) || IsEmpty(needleActionRearRw[nPos]))
                    { // No Action Typ and Skip Typ
                        bKEFlagEmpty = true;
                    }
                }
            }

            if (bKEFlagDont)
            {
                return KEAreaTyp.eDontCareTyp;
            }

            // Only empty actions and no typed action found: reported as eNichtTyp.
            if (KEAreaTyp.eUndefinedTyp == typ && bKEFlagEmpty)
            {
                return KEAreaTyp.eNichtTyp;
            }

            return typ;
        }

        /// <summary>
        /// Finds, over the selected rows, the smallest sum of leading and trailing needles where
        /// both beds are DontCare. E.g. one row with 2 leading and 3 trailing gives 5, another with
        /// 1 and 0 gives 1, so the result is 1. A null or empty array gives 0 for both outputs.
        /// </summary>
        public void CalculateDontCareAreas(IRowInfoData[] aRowInfoData, out int nDontCaresInBreite, out int nOutSizex, Rect rect)
        {
            nDontCaresInBreite = 0;
            nOutSizex = 0;
            if (aRowInfoData == null || aRowInfoData.Length == 0)
            {
                return;
            }

            int nNeedleX, nNrOfNeedles;
            // Sizes come from the first row's state; every row is assumed to have at least this
            // many needles.
            nDontCaresInBreite = nNrOfNeedles = aRowInfoData[0].IStateData.NrOfNeedles;
            nOutSizex = nNrOfNeedles;

            int nRowIndex;
            int nx = 0;
            int nRowStart = 0, nRowEnd = aRowInfoData.Length - 1;
            // A non-empty rect limits rows to Y through Y+Height-1 and needles to X through
            // X+Width-1, clipped to the array and needle count, and starts the minimum at the rect
            // width.
            if (!rect.IsEmpty)
            {
                nDontCaresInBreite = (int)rect.Width;
                nRowStart = Math.Max(0, (int)rect.Y);
                nRowEnd = Math.Min(aRowInfoData.Length - 1, (int)(rect.Y + rect.Height - 1));
                nx = Math.Max(0, (int)rect.X);
                nNrOfNeedles = Math.Min(nNrOfNeedles, (int)rect.X + (int)rect.Width);
                nOutSizex = (int)rect.Width;
            }
            for (nRowIndex = nRowStart; nRowIndex <= nRowEnd; nRowIndex++)
            {
                var actionFrontRw = aRowInfoData[nRowIndex].IRowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                var actionRearRw = aRowInfoData[nRowIndex].IRowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

                int nFront = 0, nRear = 0;
                for (nNeedleX = nx; nNeedleX < nNrOfNeedles; nNeedleX++)
                {
                    if (!(Data.PatternData.State.NeedleActionId.DontCare == actionFrontRw[nNeedleX] && Data.PatternData.State.NeedleActionId.DontCare == actionRearRw[nNeedleX]))
                    {
                        break;
                    }

                    nFront++;
                }
                // Scanned separately from the right, so an all-DontCare row counts every needle
                // twice; e.g. 10 needles give 20, which cannot lower a minimum capped at the
                // width.
                for (nNeedleX = nNrOfNeedles - 1; nNeedleX >= nx; nNeedleX--)
                {
                    if (!(Data.PatternData.State.NeedleActionId.DontCare == actionFrontRw[nNeedleX] && Data.PatternData.State.NeedleActionId.DontCare == actionRearRw[nNeedleX]))
                    {
                        break;
                    }

                    nRear++;
                }
                if (nFront + nRear < nDontCaresInBreite)
                {
                    nDontCaresInBreite = nFront + nRear;
                }
            }
        }

        /// <summary>
        /// Returns the per-needle layer when nx is a valid index and the row carries RowLayer
        /// needle data, otherwise the row-level KwLayer control data or the enum default. The
        /// default nx of -1 always selects the row-level value.
        /// </summary>
        public KwLayer GetKwLayer(int nx = -1)
        {
            var isWithDataPerNeedle = nx >= 0 && nx < iRowData.State.NrOfNeedles && iRowData.UsedNeedleData.Contains(NeedleDataKind.RowLayer);
            if (!isWithDataPerNeedle)
            {
                return iRowData.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)?.KnittingLayer ?? default;
            }
            else
            {
                if (internalKwLayer == null)
                {
                    // Fetched once; later calls read the same buffer even if the row's layer data
                    // changes afterwards.
                    iRowData.GetOrDefault<INeedleDataRowLayer>(NeedleDataKind.RowLayer).TryGetInternalBuffer(out internalKwLayer);
                }
                return internalKwLayer[nx];
            }
        }

        #region IKERowInfoHelper Interface

        /// <summary>
        /// Cast-off/loop-sink rows count as part of the transfer range as well.
        /// </summary>
        public bool IsTransferRange(IRowInfoData rInfoData)
        {
            return (rInfoData.IsTransferRow || rInfoData.IsCastOffLoopSinkRow);
        }
        public bool IsKnitRange(IRowInfoData rInfoData)
        {
            return rInfoData.IsKnitRow;
        }
        public bool IsAbwKulRange(IRowInfoData rInfoData)
        {
            return rInfoData.IsCastOffLoopSinkRow;
        }
        public bool IsTransfer(NeedleActionId nId)
        {
            // The top three bits of the action byte (mask 224 = 0xE0) must be exactly 010; e.g.
            // 0x60 masks to 96, not 64, so it is not a transfer.
            return ((byte)nId & 224) == 64;
        }
        public bool IsKnitting(NeedleActionId nId)
        {
            // Only bit 7 matters, so a value with bits 7 and 5 set is both knitting and cast-off;
            // GetKEAreaTyp checks knitting first.
            return ((byte)nId & 128) == 128;
        }
        public bool IsCastOffLoopSinking(NeedleActionId nId)
        {
            // Bit 5 alone decides, regardless of the other high bits.
            return ((byte)nId & 32) == 32;
        }
        public bool IsEmpty(NeedleActionId nId)
        {
            // Empty when none of the top three bits is set; the low five bits are ignored.
            return ((byte)nId & 224) == 0;
        }
        public bool IsTransfer(KEAreaTyp typ)
        {
            return KEAreaTyp.eTransferTyp == typ;
        }
        public bool IsKnitting(KEAreaTyp typ)
        {
            return KEAreaTyp.eKnittingTyp == typ;
        }
        public bool IsCastOffLoopSinking(KEAreaTyp typ)
        {
            return KEAreaTyp.eAbwKulTyp == typ;
        }
        public bool IsEmpty(KEAreaTyp typ)
        {
            // The raw value 0 is also accepted as empty.
            return KEAreaTyp.eUndefinedTyp == typ || 0 == typ || KEAreaTyp.eNichtTyp == typ;
        }
        #endregion
    }
}
