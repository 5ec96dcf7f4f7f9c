/*
 * Models one carriage stroke of a knitting plan as a list of stroke rows with cached extent,
 * speed, path and time, and links each stroke to its predecessor through Opti_BackLink so a whole
 * chain can be evaluated. UpdateStrokeLenght derives the leftmost and rightmost carriage positions
 * from pattern row ranges, knit system offsets, clamp moves and a reversal extension read from the
 * MinUmkehrTicks tables, and FindCarriageSpeed picks the stroke speed. CorrectStartPosition and
 * CorrectEndPosition turn those extents into the path actually travelled, tying each stroke's
 * start to its predecessor's end. Path and time totals are cached in fields reset to values at or
 * above InvalidInt or InvalidKnittingTime whenever an input changes. All pattern, machine and
 * timing data come through the static gA accessor, so SetOptimData must run before any length,
 * speed or time is computed.
 */
using Phx.Components.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.State;
using Phx.Components.TechnicStrokeGeneration;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Each instance is one node of a backward-linked chain; as an IReadOnlyList it exposes every
    /// stroke from the chain's root (index 0) up to this one. UpdateStrokeLenght casts this to
    /// WriteableStrokeData, so measuring a stroke needs that subclass.
    /// </summary>
    internal class StrokeData : System.Collections.Generic.IReadOnlyList<StrokeData>
    {
        /// <summary>
        /// Serial number per instance, taken from IndexCounter in both constructors; a copy gets a
        /// new one, and Debug_CopiedFromCreationIndex keeps the source's.
        /// </summary>
        internal readonly int creationIndex;
        /// <summary>
        /// Static and shared by all instances; the code here only increments it.
        /// </summary>
        internal static int IndexCounter = 0;

        internal enum Schwenkenzustand
        {
            NichtGeschwenkt,
            NachLinksGeschwenkt,
            NachRechtsGeschwenkt
        }

        /// <summary>
        /// Own row list of the stroke; the copy constructor wraps the source's rows in a new
        /// WriteableStrokeDataRows object instead of reusing the source's reference.
        /// </summary>
        protected WriteableStrokeDataRows strokeRows;
        /// <summary>
        /// Backing field of CarrDirection; only the constructor can store null here, because the
        /// property setter ignores anything other than the two directions.
        /// </summary>
        private CarriageDirection? carrDirection;

        private NeedlePresetKind kindOfStrokeCalculationForNeedlePreset;

        public AdditionalRackingValues AdditionalRacking;

        /// <summary>
        /// Debug info from cpy constructor
        /// </summary>
        internal readonly int Debug_CopiedFromCreationIndex;

        /// <summary>
        /// Set by FindCarriageSpeed; it is passed, times 100, to the reversal extension and used
        /// for the knitting time.
        /// </summary>
        public float CarriageSpeed;
        public Key16 CarriageSpeedKey;

        /// <summary>
        /// Sentinels for the cached path and time fields: any value at or above them means not
        /// computed. Invalidation stores the sentinel plus 1 to 5, which stays at or above the
        /// threshold and cannot overflow, since each sentinel sits 10 below its type's maximum.
        /// </summary>
        private const int InvalidInt = int.MaxValue - 10;
        private const long InvalidKnittingTime = long.MaxValue - 10;

        /// <summary>
        /// Cached result of CarrDirection == RightToLeft, assigned only by InitOpt and CopyOptFrom;
        /// setting CarrDirection later does not update it, yet the clamp, extension and position
        /// code reads this flag.
        /// </summary>
        internal bool CarrDirectionToLeft;
        /// <summary>
        /// Leftmost and rightmost carriage positions of this stroke's own rows after
        /// UpdateStrokeLenght; int.MaxValue and int.MinValue mean no row contributed.
        /// </summary>
        internal int Opti_LeftOverall;
        internal int Opti_RightOverall;
        /// <summary>
        /// Set true at the end of UpdateStrokeLenght and cleared by AddRow;
        /// UpdateStrokeLenghIfNecessary and both position getters check it to avoid remeasuring.
        /// </summary>
        internal bool StrokeLengthValid;
        /// <summary>
        /// Cached sum of OwnCarriagePath over this stroke and all its predecessors; see
        /// GetTotalCarriagePath.
        /// </summary>
        internal int Opti_totalCarriagePath;
        /// <summary>
        /// Cached sum of own knitting times along the chain; see GetTotalKnittingTime.
        /// </summary>
        internal long TotalKnittingTime;
        internal long OwnKnittngTime;
        internal int OwnCarriagePath;
        /// <summary>
        /// Starts true in InitOpt and is cleared by UpdateStrokeLenght once the extent is not
        /// inverted; no code here sets it back to true afterwards.
        /// </summary>
        internal bool Opti_isEmpty;
        /// <summary>
        /// Set by UpdateStrokeLenght when any S1 to S6 row is a knit or cast-off loop-sink row.
        /// </summary>
        internal bool Opti_isKnitting;
        /// <summary>
        /// Start position of the following stroke, written by that stroke's CorrectStartPosition
        /// through StartPositionOfNextStroke; int.MaxValue means there is none or it is empty.
        /// </summary>
        private int Opti_startPositionOfNextMove;
        /// <summary>
        /// Static accessor shared by all strokes and set by SetOptimData; pattern cache, machine
        /// configuration, state and time calculator are all read through it.
        /// </summary>
        private static StrokeGenGlobAccessor gA;
        /// <summary>
        /// Previous stroke in the chain, or null for the root; start position, totals and some
        /// speed fallbacks are read through it.
        /// </summary>
        internal StrokeData Opti_BackLink;
        /// <summary>
        /// Number of links from this stroke back to the root: 0 for a root, the predecessor's value
        /// plus one otherwise. It serves as this stroke's IReadOnlyList index.
        /// </summary>
        private readonly int Opti_lengthOfBacklinkChain;

        /// <summary>
        /// True only when the row list has no rows; it does not consult Opti_isEmpty, which tracks
        /// the measured extent instead.
        /// </summary>
        public bool IsEmpty()
        {
            if (strokeRows.Count == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A stroke counts as S0 as soon as any one of its rows uses system S0, not only when all
        /// of them do.
        /// </summary>
        public bool IsS0Stroke()
        {
            foreach (var sr in strokeRows)
            {
                if (sr.KnitSystem == IControlDataEnums.KnittingSystem.S0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts the rows at the end of the list for which IsAutarcMovement is true, stopping at
        /// the first one that is not. Example: rows knit, autarc, autarc give 2; a non-autarc last
        /// row gives 0.
        /// </summary>
        public int GetCountFinalAutarcicRows()
        {
            int c = 0;
            for (int i = StrokeRows.Count - 1; i >= 0; i--)
            {
                if (StrokeRows[i].IsAutarcMovement())
                {
                    c++;
                } else
                {
                    return c;
                }
            }
            return c;
        }

        /// <summary>
        /// Looks only at the trailing run of IsAutarcMovement rows and returns true if one of them
        /// has a direction other than the last row's. Rows without a direction are skipped, and the
        /// result is false for an empty list or a last row without direction.
        /// </summary>
        public bool HasDifferentDirectionInFinalAutarcicRows()
        {
            if (StrokeRows != null && StrokeRows.Count > 0 && StrokeRows.Last().CarrDirection.HasValue)
            {
                CarriageDirection lASTCarDir = StrokeRows.Last().CarrDirection.Value;
                for (int i = StrokeRows.Count - 1; i >= 0; i--)
                {
                    StrokeRowData row = StrokeRows[i];
                    if (row.IsAutarcMovement())
                    {
                        if (row.CarrDirection.HasValue)
                        {
                            if (row.CarrDirection.Value != lASTCarDir)
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Walks backwards and returns the numeric system value of the last row whose system lies
        /// from S1 to S6, or null if no row does.
        /// </summary>
        public int? GetLastUsedKnittingSystemS1ToS6()
        {
            for (int i = strokeRows.Count - 1; i >= 0; i--)
            {
                if (((int)strokeRows[i].KnitSystem >= (int)IControlDataEnums.KnittingSystem.S1 && (int)strokeRows[i].KnitSystem <= (int)IControlDataEnums.KnittingSystem.S6))
                {
                    return (int)strokeRows[i].KnitSystem;
                }
            }
            return null;
        }

        /// <summary>
        /// Same backward scan over a wider range, from S1 up to the value 101 inclusive.
        /// </summary>
        public int? GetLastUsedControlColumnSystemData()
        {
            for (int i = strokeRows.Count - 1; i >= 0; i--)
            {
                if ((int)strokeRows[i].KnitSystem >= (int)IControlDataEnums.KnittingSystem.S1 && (int)strokeRows[i].KnitSystem <= 101)
                {
                    return (int)strokeRows[i].KnitSystem;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the RowId of the last non-S0 row that has one; S0 rows and rows without an
        /// existing-row id are passed over, and null means none was found.
        /// </summary>
        public uint? GetLastRowIdOfExistingRow()
        {
            uint? rowId;
            for (int i = strokeRows.Count - 1; i >= 0; i--)
            {
                if (strokeRows[i].KnitSystem != IControlDataEnums.KnittingSystem.S0)
                {
                    rowId = strokeRows[i].StrokeRowExistingRowData.RowId;
                    if (rowId != null)
                    {
                        rowId = strokeRows[i].StrokeRowExistingRowData.RowId;
                        return rowId.Value;
                    }
                }
            }
            rowId = null;
            return rowId;
        }

        /// <summary>
        /// True if any row reports a clamp instruction; the order of the backward scan does not
        /// change the result.
        /// </summary>
        public bool HasClampInstruction(StrokeGenGlobAccessor globAccessor)
        {
            for (int i = strokeRows.Count - 1; i >= 0; i--)
            {
                if (strokeRows[i].HasClampInstruction(globAccessor))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when every row is clamp-only without knitting; for a stroke with no rows the loop
        /// does not run, so the result is also true.
        /// </summary>
        public bool IsClampOnlyStrokeWithoutKnitting(StrokeGenGlobAccessor globAccessor)
        {
            for (int i = strokeRows.Count - 1; i >= 0; i--)
            {
                if (!strokeRows[i].IsClampOnlyRowWithoutKnitting(globAccessor))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rows without an existing RowId are skipped; for the others the pattern cache row
        /// decides, by its front or rear deliver flag.
        /// </summary>
        public bool IsTransferBetweenFrontRearBedsRowInStroke(StrokeGenGlobAccessor globAccessor)
        {
            for (int i = strokeRows.Count - 1; i >= 0; i--)
            {
                if (strokeRows[i].StrokeRowExistingRowData.RowId != null)
                {
                    RowDataCache cacheRow = globAccessor.PatternCache.Get(strokeRows[i].StrokeRowExistingRowData.RowId.Value);
                    if (cacheRow.HasFrontDeliver || cacheRow.HasRearDeliver)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same lookup as above, testing the cache row's RR needle selection for knitting.
        /// </summary>
        public bool IsRRKnittingRowInStroke(StrokeGenGlobAccessor globAccessor)
        {
            for (int i = strokeRows.Count - 1; i >= 0; i--)
            {
                if (strokeRows[i].StrokeRowExistingRowData.RowId != null)
                {
                    RowDataCache cacheRow = globAccessor.PatternCache.Get(strokeRows[i].StrokeRowExistingRowData.RowId.Value);
                    if (cacheRow.HasRRNeedleSelectionForKnitting)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Scans backwards for the last row with a real carriage direction on S1 to S6. That row
        /// yields its RowIndex if it has an existing RowId, otherwise the pattern index of its
        /// insert reference; with neither, the scan moves on to earlier rows.
        /// </summary>
        public int? GetRowIndexOfLastSystemRow(StrokeGenGlobAccessor globAccessor)
        {
            for (int i = strokeRows.Count - 1; i >= 0; i--)
            {
                if (strokeRows[i].IsCarriageDirectionReal() && strokeRows[i].IsSystemS1ToS6())
                {
                    if (strokeRows[i].StrokeRowExistingRowData.RowId != null)
                    {
                        return strokeRows[i].RowIndex;
                    } else if (strokeRows[i].StrokeRowAdditionalRowData.RowDataInsertRefId != null)
                    {
                        return globAccessor.PatternCache.GetRowIndex(strokeRows[i].StrokeRowAdditionalRowData.RowDataInsertRefId.Value);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// leftSide picks which auxiliary bed flag is tested; a null flag counts as false.
        /// </summary>
        public bool IsTransferFromAnyDevidedAuxiliayNeedleBedInStroke(StrokeGenGlobAccessor globAccessor, bool leftSide)
        {
            for (int i = strokeRows.Count - 1; i >= 0; i--)
            {
                if (strokeRows[i].StrokeRowExistingRowData.RowId != null)
                {
                    RowDataCache cacheRow = globAccessor.PatternCache.Get(strokeRows[i].StrokeRowExistingRowData.RowId.Value);
                    if (leftSide)
                    {
                        if (cacheRow.IsTransferFromLeftAdditionalNeedleBed != null && cacheRow.IsTransferFromLeftAdditionalNeedleBed.Value)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (cacheRow.IsTransferFromRightAdditionalNeedleBed != null && cacheRow.IsTransferFromRightAdditionalNeedleBed.Value)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Like the previous method, but one and the same row must carry both the from and the to
        /// flag of the chosen side.
        /// </summary>
        public bool IsTransferFromBothDevidedAuxiliayNeedleBedInStroke(StrokeGenGlobAccessor globAccessor, bool leftSide)
        {
            for (int i = strokeRows.Count - 1; i >= 0; i--)
            {
                if (strokeRows[i].StrokeRowExistingRowData.RowId != null)
                {
                    RowDataCache cacheRow = globAccessor.PatternCache.Get(strokeRows[i].StrokeRowExistingRowData.RowId.Value);
                    if (leftSide)
                    {
                        if (cacheRow.IsTransferFromLeftAdditionalNeedleBed != null && cacheRow.IsTransferFromLeftAdditionalNeedleBed.Value &&
                            cacheRow.IsTransferToLeftAdditionalNeedleBed != null && cacheRow.IsTransferToLeftAdditionalNeedleBed.Value)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (cacheRow.IsTransferFromRightAdditionalNeedleBed != null && cacheRow.IsTransferFromRightAdditionalNeedleBed.Value &&
                           cacheRow.IsTransferToRightAdditionalNeedleBed != null && cacheRow.IsTransferToRightAdditionalNeedleBed.Value)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// frontNb selects whether the front or the rear receive-from-additional-cross flag of each
        /// cached row is tested.
        /// </summary>
        public bool IsTransferFromUnDevidedAuxiliayNeedleBedInStroke(StrokeGenGlobAccessor globAccessor, bool frontNb)
        {
            for (int i = strokeRows.Count - 1; i >= 0; i--)
            {
                if (strokeRows[i].StrokeRowExistingRowData.RowId != null)
                {
                    RowDataCache cacheRow = globAccessor.PatternCache.Get(strokeRows[i].StrokeRowExistingRowData.RowId.Value);
                    if (frontNb)
                    {
                        if (cacheRow.HasFrontNbReceiveFromAdditionalCross)
                        {
                            return true;
                        }
                    } else
                    {
                        if (cacheRow.HasRearNbReceiveFromAdditionalCross)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the settings and rows, keeps the same backlink and chain length so the copy
        /// occupies the same place in the chain as its source, and draws a fresh creationIndex.
        /// CopyOptFrom then takes over the measured extents but resets the cached paths and times.
        /// </summary>
        protected StrokeData(StrokeData other)
        {
            // Goes through the setter, so a null source direction leaves the new field at its
            // default null.
            this.CarrDirection = other.CarrDirection;
            this.CarriageSpeed = other.CarriageSpeed;
            this.CarriageSpeedKey = other.CarriageSpeedKey;
            this.AdditionalRacking = other.AdditionalRacking;
            this.KindOfStrokeCalculationForNeedlePreset = other.KindOfStrokeCalculationForNeedlePreset;
            this.strokeRows = new WriteableStrokeDataRows(other.strokeRows);

            //import opti data
            this.creationIndex = IndexCounter++;
            this.Opti_BackLink = other.Opti_BackLink; // can be unset
            this.Opti_lengthOfBacklinkChain = other.Opti_lengthOfBacklinkChain;

            this.Debug_CopiedFromCreationIndex = other.creationIndex;

            CopyOptFrom(other);
        }


        /// <summary>
        /// Starts a stroke with no rows after backlink, its chain length one more than the
        /// backlink's or 0 without one. InitOpt must run after carrDirection is set, since it
        /// derives CarrDirectionToLeft from it.
        /// </summary>
        protected StrokeData(CarriageDirection? cd, StrokeData backlink)
        {
            //optim
            this.Opti_BackLink = backlink;
            if (backlink != null)
            {
                this.Opti_lengthOfBacklinkChain = backlink.Opti_lengthOfBacklinkChain + 1;
            }
            else
            {
                this.Opti_lengthOfBacklinkChain = 0;
            }

            this.strokeRows = new WriteableStrokeDataRows();
            this.carrDirection = cd;

            //import from opt
            this.creationIndex = IndexCounter++;

            InitOpt();
        }

        public StrokeDataRows StrokeRows
        {
            get { return strokeRows;  }
        }

        /// <summary>
        /// Values other than LeftToRight and RightToLeft, null included, are ignored and the
        /// previous direction stays.
        /// </summary>
        public CarriageDirection? CarrDirection
        {
            get
            {
                return this.carrDirection;
            }
            set
            {
                if ((value == CarriageDirection.LeftToRight) || (value == CarriageDirection.RightToLeft))
                {
                    this.carrDirection = value;
                }
            }
        }

        public NeedlePresetKind KindOfStrokeCalculationForNeedlePreset
        {
            get
            {
                return kindOfStrokeCalculationForNeedlePreset;
            }
            set
            {
                kindOfStrokeCalculationForNeedlePreset = value;
            }
        }

        /// <summary>
        /// Builds a one-line debug text: direction marker, preset kind tag, one group per row, then
        /// used path, own extent and time. A LeftToRight FREE stroke whose first row has a
        /// modification gives for example '&gt;&gt; FREE (S1, 12[345LEFT]RemoveClamp,) ' before the
        /// path parts. Because it reads CorrectStartPosition and CorrectEndPosition, it can run
        /// UpdateStrokeLenght and change the backlink's StartPositionOfNextStroke.
        /// </summary>
        public override string ToString()
        {
            string retStr;
            string carrDirStr;
            if (carrDirection == CarriageDirection.LeftToRight)
            {
                carrDirStr = ">> ";
            }
            else if (carrDirection == CarriageDirection.RightToLeft)
            {
                carrDirStr = "<< ";
            }
            else
            {
                carrDirStr = "?? ";
            }

            if (this.KindOfStrokeCalculationForNeedlePreset == NeedlePresetKind.FreeSystemInFollowingStroke)
            {
                retStr = String.Concat(carrDirStr, "FREE ");
            }
            else if (this.KindOfStrokeCalculationForNeedlePreset == NeedlePresetKind.ExtendedCarriageWayForPreset)
            {
                retStr = String.Concat(carrDirStr, "PRES ");
            }
            else
            {
                retStr = String.Concat(carrDirStr, "     ");
            }

            foreach (StrokeRowData sr in strokeRows)
            {
                // A null RowIndex prints as 0; when the static state knows the row's RowId, that
                // row's RowNumber replaces the index.
                int rowNr = sr.RowIndex == null ? 0 : sr.RowIndex.Value;
                if (sr.StrokeRowExistingRowData.RowId != null)
                {
                    uint rowIdNr = sr.StrokeRowExistingRowData.RowId.Value;
                    if (gA != null && gA.State != null && gA.State.GetRowByUid(rowIdNr) != null)
                    {
                        rowNr = gA.State.GetRowByUid(rowIdNr).RowNumber;
                    }
                }
                List<StrokeRowModificationInfo> modInfos = sr.GetStrokeRowModificationInfo();
                if (modInfos.Count > 0) { 
                    retStr += "(" + sr.KnitSystem.ToString() + ", " + rowNr.ToString();
                    if (sr.StrokeRowExistingRowData.RowId != null)
                    {
                        retStr += "[";
                        retStr += sr.StrokeRowExistingRowData.RowId.Value.ToString();
                        if (sr.StrokeRowExistingRowData.SourceRowArea == ProcessRowArea.LeftArea)
                        {
                            retStr += "LEFT";
                        } else if (sr.StrokeRowExistingRowData.SourceRowArea == ProcessRowArea.RightArea)
                        {
                            retStr += "RIGHT";
                        }
                        retStr += "]";
                    }
                    foreach (StrokeRowModificationInfo modInfo in modInfos)
                    {
                        retStr += String.Concat(modInfo.RowModKind.ToString(), ",");
                    }
                    retStr += ") ";
                }
                else
                {
                    retStr = String.Concat(retStr, "(", sr.KnitSystem.ToString(), ", ", rowNr.ToString(), ") ");
                    if (sr.StrokeRowExistingRowData.RowId != null)
                    {
                        retStr += "[";
                        retStr += sr.StrokeRowExistingRowData.RowId.Value.ToString();
                        if (sr.StrokeRowExistingRowData.SourceRowArea == ProcessRowArea.LeftArea)
                        {
                            retStr += "LEFT";
                        }
                        else if (sr.StrokeRowExistingRowData.SourceRowArea == ProcessRowArea.RightArea)
                        {
                            retStr += "RIGHT";
                        }
                        retStr += "]";
                    }
                    retStr += ") ";
                }
            }

            string startPositionStr;
            string endPositionStr;
            string leftOverallStr;
            string rightOverallStr;

            // A start still at int.MaxValue when moving right, or int.MinValue otherwise, prints
            // as inv; the end uses the mirrored test.
            if ((carrDirection == CarriageDirection.LeftToRight && this.CorrectStartPosition == int.MaxValue ||
                carrDirection != CarriageDirection.LeftToRight && this.CorrectStartPosition == int.MinValue))
            {
                startPositionStr = "inv";
            } else { 
                startPositionStr = this.CorrectStartPosition.ToString();
            }


            if (carrDirection != CarriageDirection.LeftToRight && this.CorrectEndPosition == int.MaxValue ||
                carrDirection == CarriageDirection.LeftToRight && this.CorrectEndPosition == int.MinValue)
            {
                endPositionStr = "inv";
            }
            else
            {
                endPositionStr = this.CorrectEndPosition.ToString();
            }

            // The own extent prints inv for each edge still at its initial sentinel.
            if (this.Opti_LeftOverall == int.MaxValue)
            {
                leftOverallStr = "inv";
            }
            else
            {
                leftOverallStr = this.Opti_LeftOverall.ToString();
            }

            if (this.Opti_RightOverall == int.MinValue)
            {
                rightOverallStr = "inv";
            }
            else
            {
                rightOverallStr = this.Opti_RightOverall.ToString();
            }
          

            // The used path is always printed left value first, with the arrow showing the travel
            // direction.
            if (this.carrDirection == CarriageDirection.LeftToRight)
            {
                retStr += String.Concat("UsedPath(", startPositionStr, "->", endPositionStr, ") ");
            }
            else
            {
                retStr += String.Concat("UsedPath(", endPositionStr, "<-", startPositionStr, ") ");
            }
            retStr += "OwnPath(" + leftOverallStr + carrDirStr + rightOverallStr + ") ";
            // With a predecessor the total is shown as predecessor total plus own time; these are
            // the cached fields, which still hold an invalid sentinel if the time getters have not
            // run since the last reset.
            if (Opti_BackLink != null)
            {
                retStr += "Time: " + this.TotalKnittingTime.ToString("0.00") + " = " +
                    this.Opti_BackLink.TotalKnittingTime.ToString("0.00") + " + " + this.OwnKnittngTime.ToString("0.00");
            }
            else
            {
                retStr += "Time: " + this.OwnKnittngTime.ToString("0.00");
            }

            return retStr;
        }

        /// <summary>
        /// Shorter debug text: the positions divided by 5 with integer division, smaller value
        /// first, then system and row index of each row. Example: moving right from 1000 to 2503
        /// gives '&gt;&gt; 200-500'.
        /// </summary>
        public string ToStringIgnoringAdditionalRows()
        {
            string retStr;
            string carrDirStr;
            if (carrDirection == CarriageDirection.LeftToRight)
            {
                carrDirStr = ">> ";
                retStr = carrDirStr + (CorrectStartPosition / 5).ToString() + "-"
                     + (CorrectEndPosition / 5).ToString();
            }
            else if (carrDirection == CarriageDirection.RightToLeft)
            {
                carrDirStr = "<< ";
                retStr = carrDirStr + (CorrectEndPosition / 5).ToString() + "-"
                     + (CorrectStartPosition / 5).ToString();
            }
            else
            {
                carrDirStr = "?? ";
                retStr = carrDirStr;
            }
            // overall
            foreach (StrokeRowData sr in strokeRows)
            {
                if (sr.RowIndex < 0)
                {
                    retStr += " (" + sr.KnitSystem.ToString() + ", " + "-1" + ") ";
                }
                else
                {
                    retStr += " (" + sr.KnitSystem.ToString() + ", " + sr.RowIndex.ToString() + ") ";
                }
            }
            return retStr;
        }

        /// <summary>
        /// Returns the reversal extension: the table value for the speed index and the chosen
        /// manoeuvre column, multiplied by 10. Columns 3 and 4 follow from the transfer and split
        /// flags of this and the next stroke, 5 and 2 from the racking difference, 1 from a
        /// transfer on one side only, and column 0 applies when none was chosen.
        /// </summary>
        private int GetUmkehrverlaengerungDeziNic(int nVersatzDifferenz, int nLetzteGeschwindigkeit, bool bUmhaengenAktHub,
                bool bSplittenAktHub, bool bUmhaengenNaechsterHub, bool bSplittenNaechsterHub, bool isS0Stroke,
                bool isAdf, double systemDistance, double dNadeldichte)
        {
            int nManoeverart = 0;
            // The speed index is speed/5 - 1, clamped to 0..31 so it always hits one of the 32
            // table rows. The caller passes the speed times 100, so a speed of 1.2 becomes 120,
            // which gives index 23.
            int nGeschwindigkeitsart = nLetzteGeschwindigkeit / 5 - 1;
            int nUmkehrzeit = 0;
            if (nGeschwindigkeitsart < 0)
            {
                nGeschwindigkeitsart = 0;
            }
            if (nGeschwindigkeitsart > 31)
            {
                nGeschwindigkeitsart = 31;
            }

            // Column 3 needs transfers in both strokes and no split in either; column 4 takes any
            // other case where both strokes transfer or split. Example: transfers in both, no
            // splits, racking difference 0, speed argument 120 give index 23 and column 3, which
            // on a non-ADF machine with system distance below 5.3 reads 48 and returns 480.
            if (bUmhaengenNaechsterHub && bUmhaengenAktHub && !(bSplittenNaechsterHub || bSplittenAktHub))
            {
                nManoeverart = 3;
                int ldt = GetUmkehrValueNic(nGeschwindigkeitsart, nManoeverart, isAdf, systemDistance);
                nUmkehrzeit = Math.Max(nUmkehrzeit, ldt);
            }
            else if ((bUmhaengenNaechsterHub || bSplittenNaechsterHub) && (bUmhaengenAktHub || bSplittenAktHub))
            {
                nManoeverart = 4;
                int ldt = GetUmkehrValueNic(nGeschwindigkeitsart, nManoeverart, isAdf, systemDistance);
                nUmkehrzeit = Math.Max(nUmkehrzeit, ldt);
            }

            // Mittiges Umkehren
            if (nVersatzDifferenz > 0)
            {
                if (nVersatzDifferenz >= dNadeldichte)
                {
                    return 0;
                }
                double dVersatzDifferenz = nVersatzDifferenz * 25.4 / dNadeldichte;
                if (dVersatzDifferenz > 12.7)
                {
                    int ldt = GetUmkehrValueNic(nGeschwindigkeitsart, 5, isAdf, systemDistance);
                    if (ldt > nUmkehrzeit)
                    {
                        nManoeverart = 5;
                        nUmkehrzeit = ldt;
                    }
                }
                else if (dVersatzDifferenz > 7.68)
                {
                    int ldt = GetUmkehrValueNic(nGeschwindigkeitsart, 2, isAdf, systemDistance);
                    if (ldt > nUmkehrzeit)
                    {
                        nManoeverart = 2;
                        nUmkehrzeit = ldt;
                    }
                }
            }
            // Column 1 is tried for a transfer only in this stroke, or only in the next one when
            // no column was chosen yet; like the racking columns it replaces the current value
            // only when larger.
            if ((nManoeverart == 0 && bUmhaengenNaechsterHub && !bUmhaengenAktHub) || (!bUmhaengenNaechsterHub && bUmhaengenAktHub))
            {
                int ldt = GetUmkehrValueNic(nGeschwindigkeitsart, 1, isAdf, systemDistance);
                if (ldt > nUmkehrzeit)
                {
                    nManoeverart = 1;
                    nUmkehrzeit = ldt;
                }
            }
            // For an S0 stroke a value from a chosen manoeuvre is dropped, but when no manoeuvre
            // was chosen the column 0 value below still applies.
            if (isS0Stroke)
            {
                nUmkehrzeit = 0;
            }
            if (nManoeverart == 0)
            {
                nUmkehrzeit = GetUmkehrValueNic(nGeschwindigkeitsart, 0, isAdf, systemDistance);
            }
            // The caller adds or subtracts this result directly on the carriage extent.
            return nUmkehrzeit * 10;
        }

        /// <summary>
        /// Picks the table: the ADF table when isAdf is set, otherwise _5 below a system distance
        /// of 5.3, _9 above 6.1, and _6 from 5.3 to 6.1 inclusive. The index must lie from 0 to 31
        /// and type from 0 to 5.
        /// </summary>
        private static int GetUmkehrValueNic(int geschwindigkeitsIndex, int type, bool isAdf, double systemDistance)
        {
            if (isAdf)
            {
                return MinUmkehrTicks_ADF_5[geschwindigkeitsIndex, type];
            }
            else
            {
                if (systemDistance < 5.3)
                {
                    return MinUmkehrTicks_5[geschwindigkeitsIndex, type];
                }
                else if (systemDistance > 6.1)
                {
                    return MinUmkehrTicks_9[geschwindigkeitsIndex, type];
                }
                else
                {
                    return MinUmkehrTicks_6[geschwindigkeitsIndex, type];
                }

            }

        }

        /// <summary>
        /// Replaces the accessor for all instances at once; it must be called before any stroke
        /// measures its length, finds its speed or computes a time.
        /// </summary>
        internal static void SetOptimData(StrokeGenGlobAccessor globalAccessor)
        {
            gA = globalAccessor;
        }

        /// <summary>
        /// Resets everything UpdateStrokeLenght and the caches derive: extents inverted, stroke
        /// marked empty and unmeasured, no next stroke, and all four cached path and time values
        /// invalid.
        /// </summary>
        internal void InitOpt()
        {
            this.CarrDirectionToLeft = this.CarrDirection == CarriageDirection.RightToLeft;
            this.Opti_isEmpty = true;
            this.StrokeLengthValid = false;
            this.Opti_LeftOverall = int.MaxValue;
            this.Opti_RightOverall = int.MinValue;
            this.Opti_startPositionOfNextMove = int.MaxValue;
            this.Opti_totalCarriagePath = InvalidInt + 1;
            this.TotalKnittingTime = InvalidKnittingTime + 1;
            this.OwnCarriagePath = InvalidInt + 1;
            this.OwnKnittngTime = InvalidKnittingTime + 1;
        }

        /// <summary>
        /// Takes the source's extents, flags and next start so the copy need not be measured again,
        /// but sets the four cached totals invalid so they are recomputed on the next request.
        /// </summary>
        internal void CopyOptFrom(StrokeData other)
        {
            this.CarrDirectionToLeft = other.CarrDirectionToLeft;
            this.Opti_isEmpty = other.Opti_isEmpty;
            this.Opti_LeftOverall = other.Opti_LeftOverall;
            this.Opti_RightOverall = other.Opti_RightOverall;
            this.StrokeLengthValid = other.StrokeLengthValid;
            this.Opti_startPositionOfNextMove = other.Opti_startPositionOfNextMove;
            this.Opti_totalCarriagePath = InvalidInt + 2;
            this.TotalKnittingTime = InvalidKnittingTime + 2;
            this.OwnKnittngTime = InvalidKnittingTime + 2;
            this.OwnCarriagePath = InvalidInt + 2;
        }

        /// <summary>
        /// Two strokes count as the same machine state when direction, last S1 to S6 system, last
        /// control column system, trailing autarc row count, speed, start, end and preset kind all
        /// match. The cheap row scans come first; both strokes are then measured if needed, which
        /// runs FindCarriageSpeed before the speeds are compared.
        /// </summary>
        internal static bool IsEqualMachineState(StrokeData m1, StrokeData m2)
        {
            if (m1.CarrDirectionToLeft != m2.CarrDirectionToLeft)
            {
                return false;
            }
            if (m1.GetLastUsedKnittingSystemS1ToS6() != m2.GetLastUsedKnittingSystemS1ToS6())
            {
                return false;
            }
            if (m1.GetLastUsedControlColumnSystemData() != m2.GetLastUsedControlColumnSystemData())
            {
                return false;
            }
            if (m1.GetCountFinalAutarcicRows() != m2.GetCountFinalAutarcicRows())
            {
                return false;
            }
            m1.UpdateStrokeLenghIfNecessary();
            m2.UpdateStrokeLenghIfNecessary();
            if (!m1.CarriageSpeed.Equals(m2.CarriageSpeed))
            {
                return false;
            }
            // Reading these positions can also update each backlink's StartPositionOfNextStroke
            // and reset cached totals on both sides.
            if (m1.CorrectStartPosition != m2.CorrectStartPosition)
            {
                return false;
            }
            if (m1.CorrectEndPosition != m2.CorrectEndPosition)
            {
                return false;
            }
            if (m1.KindOfStrokeCalculationForNeedlePreset != m2.KindOfStrokeCalculationForNeedlePreset)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same test as IsEqualMachineState except that the start position is not compared.
        /// </summary>
        internal static bool IsEqualMachineStateIfNewStrokeIsStarted(StrokeData m1, StrokeData m2)
        {
            if (m1.CarrDirectionToLeft != m2.CarrDirectionToLeft)
            {
                return false;
            }
            if (m1.GetLastUsedKnittingSystemS1ToS6() != m2.GetLastUsedKnittingSystemS1ToS6())
            {
                return false;
            }
            if (m1.GetLastUsedControlColumnSystemData() != m2.GetLastUsedControlColumnSystemData())
            {
                return false;
            }
            if (m1.GetCountFinalAutarcicRows() != m2.GetCountFinalAutarcicRows())
            {
                return false;
            }
            m1.UpdateStrokeLenghIfNecessary();
            m2.UpdateStrokeLenghIfNecessary();
            if (!m1.CarriageSpeed.Equals(m2.CarriageSpeed))
            {
                return false;
            }
            if (m1.CorrectEndPosition != m2.CorrectEndPosition)
            {
                return false;
            }
            if (m1.KindOfStrokeCalculationForNeedlePreset != m2.KindOfStrokeCalculationForNeedlePreset)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Diagnostic variant: counter needs at least 10 entries; index 6 counts direction
        /// mismatches, 7 both positions differing, 8 only the end, 9 only the start. The other
        /// early exits count nothing, and speed and preset kind are not compared.
        /// </summary>
        internal static bool IsEqualMachineStateDebug(StrokeData m1, StrokeData m2, int[] counter)
        {
            if (m1.CarrDirectionToLeft != m2.CarrDirectionToLeft)
            {
                counter[6]++;
                return false;
            }
            if (m1.GetLastUsedKnittingSystemS1ToS6() != m2.GetLastUsedKnittingSystemS1ToS6())
            {
                return false;
            }
            if (m1.GetLastUsedControlColumnSystemData() != m2.GetLastUsedControlColumnSystemData())
            {
                return false;
            }
            if (m1.GetCountFinalAutarcicRows() != m2.GetCountFinalAutarcicRows())
            {
                return false;
            }
            m1.UpdateStrokeLenghIfNecessary();
            m2.UpdateStrokeLenghIfNecessary();
            if (m1.CorrectStartPosition != m2.CorrectStartPosition && m1.CorrectEndPosition != m2.CorrectEndPosition)
            {
                counter[7]++;
                return false;
            }
            if (m1.CorrectStartPosition == m2.CorrectStartPosition && m1.CorrectEndPosition != m2.CorrectEndPosition)
            {
                counter[8]++;
                return false;
            }
            if (m1.CorrectStartPosition != m2.CorrectStartPosition && m1.CorrectEndPosition == m2.CorrectEndPosition)
            {
                counter[9]++;
                return false;
            }
            return true;
        }

        internal void UpdateStrokeLenghIfNecessary()
        {
            if (!StrokeLengthValid)
            {
                UpdateStrokeLenght();
            }
        }

        /// <summary>
        /// Sums own paths back to the root recursively and caches each stroke's total, so a
        /// predecessor with a valid cache ends the recursion there; otherwise the depth equals the
        /// chain length.
        /// </summary>
        internal int GetTotalCarriagePath()
        {
            if (Opti_totalCarriagePath >= InvalidInt)
            {
                int ownPath = GetStokeCarriagePath();
                int previousPath = 0;
                if (Opti_BackLink != null)
                {
                    previousPath = Opti_BackLink.GetTotalCarriagePath();
                }
                Opti_totalCarriagePath = ownPath + previousPath;
            }
            return Opti_totalCarriagePath;
        }

        /// <summary>
        /// Distance between CorrectStartPosition and CorrectEndPosition; if either is still an
        /// int.MaxValue or int.MinValue sentinel the path is 0. Example: start 12000, end 9500 give
        /// 2500.
        /// </summary>
        internal int GetStokeCarriagePath()
        {
            if (OwnCarriagePath >= InvalidInt)
            {
                int startPos = CorrectStartPosition;
                int endPos = CorrectEndPosition;
                if (startPos == int.MaxValue || startPos == int.MinValue || endPos == int.MaxValue || endPos == int.MinValue)
                {
                    OwnCarriagePath = 0;
                }
                else
                {
                    OwnCarriagePath = Math.Abs(endPos - startPos);
                }
            }
            return OwnCarriagePath;
        }

        /// <summary>
        /// Own time from own path and CarriageSpeed via the timing calculator, cached until the
        /// next invalidation.
        /// </summary>
        internal long GetStrokeKnittingTime()
        {
            if (OwnKnittngTime >= InvalidKnittingTime)
            {
                int path = GetStokeCarriagePath();
                float speed = CarriageSpeed;
                OwnKnittngTime = CalculateTimeOfMoveLikeSintralCheck(path, speed);
            }
            return OwnKnittngTime;
        }

        /// <summary>
        /// Same recursive pattern as GetTotalCarriagePath, summing own knitting times back to the
        /// root.
        /// </summary>
        internal long GetTotalKnittingTime()
        {
            if (TotalKnittingTime >= InvalidKnittingTime)
            {
                long ownTime = GetStrokeKnittingTime();
                long previousTime = 0L;
                if (Opti_BackLink != null)
                {
                    previousTime = Opti_BackLink.GetTotalKnittingTime();
                }
                TotalKnittingTime = ownTime + previousTime;
            }
            return TotalKnittingTime;
        }

        /// <summary>
        /// Time for a move that accelerates, may cruise, and brakes. Example: path 1 m, speed 1,
        /// acceleration 2 give an acceleration time of 0.5 and a half time of about 0.707; as that
        /// is larger, each ramp covers 0.25, and the result is 0.5 / 1 + 1 = 1.5. Otherwise the
        /// carriage never reaches full speed and the result is twice the half time.
        /// </summary>
        internal static float CalculateTimeOfMove(float pathLenghtInDeciNic, float carriageSpeed, float carriageAcceleration)
        {
            // Divides by 160 and then by 39.37008 to get the value used as meters.
            float pathInMeter = pathLenghtInDeciNic / 160f / 39.37008f;
            float accelerationTime = carriageSpeed / carriageAcceleration;
            float halfTime = (float)Math.Sqrt(pathInMeter / carriageAcceleration);
            if (halfTime > accelerationTime)
            {
                float accelerationPath = carriageAcceleration * accelerationTime * accelerationTime / 2f;
                return (pathInMeter - 2f * accelerationPath) / carriageSpeed + 2f * accelerationTime;
            }
            return 2f * halfTime;
        }

        /// <summary>
        /// Converts the path as in CalculateTimeOfMove, scales speed and distance by fixed factors
        /// into unsigned and signed integers, truncating toward zero, and passes them with 0 as
        /// second argument to gA.OptData.timeCalc.
        /// </summary>
        internal static long CalculateTimeOfMoveLikeSintralCheck(double pathLenghtInDeciNic, double carriageSpeed)
        {
            double pathInMeter = pathLenghtInDeciNic / 160d / 39.370079040527344;
            uint velocity = (uint)(carriageSpeed * 12253d);
            int distance = (int)(pathInMeter * 98024d);
            return gA.OptData.timeCalc.Calculate_complete_vel_ramp_time(velocity, 0, distance);
        }

        /// <summary>
        /// The start is the own extent's edge on the side the carriage comes from, but for a linked
        /// stroke it becomes the predecessor's CorrectEndPosition. First it reports its own edge,
        /// or int.MaxValue when empty, to the predecessor as StartPositionOfNextStroke, resetting
        /// this stroke's cached totals if that changes, so reading this property can alter both
        /// strokes.
        /// </summary>
        private int CorrectStartPosition
        {
            get
            {
                UpdateStrokeLenghIfNecessary();
                int startPos;
                if (CarrDirectionToLeft)
                {
                    startPos = Opti_RightOverall;
                }
                else
                {
                    startPos = Opti_LeftOverall;
                }
                if (Opti_BackLink != null)
                {
                    int nextStartPos = int.MaxValue;
                    if (!Opti_isEmpty)
                    {
                        nextStartPos = startPos;
                    }
                    if (Opti_BackLink.StartPositionOfNextStroke != nextStartPos)
                    {
                        Opti_BackLink.StartPositionOfNextStroke = nextStartPos;
                        TotalKnittingTime = InvalidKnittingTime + 5;
                        Opti_totalCarriagePath = InvalidInt + 5;
                        OwnKnittngTime = InvalidKnittingTime + 5;
                        OwnCarriagePath = InvalidInt + 5;
                    }
                    startPos = Opti_BackLink.CorrectEndPosition;
                }
                return startPos;
            }
        }

        /// <summary>
        /// With a known next start, the end stretches to reach it: moving left it is the smaller of
        /// own left edge and next start, moving right the larger. An empty stroke simply ends at
        /// the next start.
        /// </summary>
        private int CorrectEndPosition
        {
            get
            {
                UpdateStrokeLenghIfNecessary();
                if (StartPositionOfNextStroke != int.MaxValue)
                {
                    // An S0 stroke with a predecessor ends at the next start unless that lies
                    // behind it: moving left from 5000 with next start 6000 it ends at 4330, with
                    // next start 4000 at 4000. Moving right the test and the 670 step are
                    // mirrored.
                    if (CarrDirection.HasValue && IsS0Stroke() && Opti_BackLink != null)
                    {
                        if (CarrDirection.Value == CarriageDirection.RightToLeft)
                        {
                            if (CorrectStartPosition < StartPositionOfNextStroke)
                            {
                                return CorrectStartPosition - 670;
                            }
                        }
                        else if (CorrectStartPosition > StartPositionOfNextStroke)
                        {
                            return CorrectStartPosition + 670;
                        }
                        return StartPositionOfNextStroke;
                    }
                    if (Opti_isEmpty)
                    {
                        return StartPositionOfNextStroke;
                    }
                    if (CarrDirectionToLeft)
                    {
                        return Math.Min(StartPositionOfNextStroke, Opti_LeftOverall);
                    }
                    return Math.Max(StartPositionOfNextStroke, Opti_RightOverall);
                }
                // Without a next stroke the end is the own edge in travel direction.
                int endPos;
                if (CarrDirectionToLeft)
                {
                    endPos = Opti_LeftOverall;
                }
                else
                {
                    endPos = Opti_RightOverall;
                }
                // If that edge is still a sentinel, a bed end is used: 9620 on the left, and on
                // the right the needle count times 160 over needlesPerInch, floored to a multiple
                // of 10, plus 9620. Example: 100 needles at 14 per inch give 1140 plus 9620, so
                // 10760.
                if (endPos == int.MaxValue || endPos == int.MinValue)
                {
                    double deciNicPerNeedle = 160d / gA.OptData.nbInfo.needlesPerInch;
                    int leftEndPos = (int)Math.Floor(0d * deciNicPerNeedle / 10d) * 10;
                    int rightEndPos = (int)Math.Floor(gA.OptData.nbInfo.NumNeedles * deciNicPerNeedle / 10d) * 10;
                    leftEndPos += 9620;
                    rightEndPos += 9620;
                    if (CarrDirectionToLeft)
                    {
                        endPos = leftEndPos;
                    }
                    else
                    {
                        endPos = rightEndPos;
                    }
                }
                return endPos;
            }
        }

        /// <summary>
        /// Only a real change resets the four cached totals; StrokeLengthValid stays as it is,
        /// since UpdateStrokeLenght does not read this value.
        /// </summary>
        internal int StartPositionOfNextStroke
        {
            get
            {
                return Opti_startPositionOfNextMove;
            }
            set
            {
                if (Opti_startPositionOfNextMove != value)
                {
                    TotalKnittingTime = InvalidKnittingTime + 3;
                    Opti_totalCarriagePath = InvalidInt + 3;
                    OwnKnittngTime = InvalidKnittingTime + 3;
                    OwnCarriagePath = InvalidInt + 3;
                    Opti_startPositionOfNextMove = value;
                }
            }
        }

        /// <summary>
        /// Clears StrokeLengthValid and sets all four cached path and time values invalid, so the
        /// next query remeasures the stroke and recomputes the totals.
        /// </summary>
        internal void AddRow(StrokeRowData strokeRow)
        {
            StrokeLengthValid = false;
            TotalKnittingTime = InvalidKnittingTime + 4;
            Opti_totalCarriagePath = InvalidInt + 4;
            OwnKnittngTime = InvalidKnittingTime + 4;
            OwnCarriagePath = InvalidInt + 4;
        }

        /// <summary>
        /// Recomputes Opti_LeftOverall and Opti_RightOverall: each S1 to S6 row contributes its
        /// needle selection range for direction and source area, adjusted for clamp moves and
        /// shifted by its knit system's offset. S0 rows and other systems do not widen the extent.
        /// The predecessor is measured first, and the reversal extension is added on the turning
        /// side at the end.
        /// </summary>
        internal void UpdateStrokeLenght()
        {
            Key16 emptyKey = Key16.Empty;
            Opti_isKnitting = false;
            Opti_BackLink?.UpdateStrokeLenghIfNecessary();
            Opti_LeftOverall = int.MaxValue;
            Opti_RightOverall = int.MinValue;
            // Requires this to be a WriteableStrokeData; the as-cast gives null otherwise and
            // reading state on the next line throws.
            OptimState state = (this as WriteableStrokeData).state;
            OptimState previousState = state.PreviousState;
            YcStateCollection ycStates = null;
            YcStateCollection previousYcStates = null;
            // Carrier states are compared only when a previous state exists; without one no
            // carrier can count as leaving the clamp.
            if (previousState != null)
            {
                ycStates = state.ProcStateData.YCsState;
                previousYcStates = previousState.ProcStateData.YCsState;
            }
            bool transferInStroke = false;
            bool splitInStroke = false;
            int? lastRowIndex = null;
            int lastRackingRear = 0;
            foreach (StrokeRowData sr in strokeRows)
            {
                List<StrokeRowModificationInfo> modInfos = sr.GetStrokeRowModificationInfo();
                RowDataCache cacheRow = null;
                // A null or negative row index leaves cacheRow null unless a CreateClamp
                // modification supplies a reference row further down.
                if (sr.RowIndex >= 0)
                {
                    cacheRow = gA.PatternCache.PatternRows[sr.RowIndex.Value];
                    lastRowIndex = sr.RowIndex.Value;
                    if (sr.RackingRearValue.HasValue)
                    {
                        lastRackingRear = sr.RackingRearValue.Value;
                    }
                }
                Key16 ycLeavingClamp = emptyKey;
                Key16 ycToClamp = emptyKey;
                // For each carrier of the row, one that was in the clamp before and no longer is
                // becomes ycLeavingClamp, and one with a Clamp instruction not cancelled by a
                // RemoveClamp modification for the same key becomes ycToClamp; a later carrier in
                // the list overwrites an earlier match.
                if (ycStates != null && sr.RowIndex >= 0)
                {
                    foreach (IControlDataYc yc in cacheRow.ControlDataYcs)
                    {
                        Key16 ycKey = yc.YcColorKey;
                        if (ycKey.Key != emptyKey.Key && !ycStates[ycKey].IsInClamp && previousYcStates[ycKey].IsInClamp)
                        {
                            ycLeavingClamp = ycKey;
                        }
                        if (yc.Clamp == ClampInstruction.Clamp)
                        {
                            bool clampRemoved = false;
                            foreach (StrokeRowModificationInfo modInfo in modInfos)
                            {
                                if (modInfo.RowModKind == RowModificationKind.RemoveClamp && modInfo.YcColorKey.Key == ycKey.Key)
                                {
                                    clampRemoved = true;
                                }
                            }
                            if (!clampRemoved)
                            {
                                ycToClamp = ycKey;
                            }
                        }
                    }
                }
                int system;
                if (sr.KnitSystem == IControlDataEnums.KnittingSystem.S0)
                {
                    system = 0;
                }
                else if (sr.IsSystemS1ToS6())
                {
                    system = (int)sr.KnitSystem;
                }
                else
                {
                    system = -1;
                }
                // Only S1 to S6 rows reach this block; system is 0 for S0 and -1 for any other
                // system.
                if (system > 0)
                {
                    // The offset table is read in travel order: with 6 usable systems, system 2
                    // maps to index 4 moving right and to index 1 moving left.
                    int systemIndex;
                    if (carrDirection == CarriageDirection.LeftToRight)
                    {
                        systemIndex = gA.McConfigData.MaxUsableKnitSys - system;
                    }
                    else
                    {
                        systemIndex = system - 1;
                    }
                    RowDataCache.ClampActionToPerform clampAction = RowDataCache.ClampActionToPerform.Normal;
                    // A CreateClamp modification turns the row into a clamp-only move and takes
                    // its range from the referenced pattern row instead.
                    foreach (StrokeRowModificationInfo modInfo in modInfos)
                    {
                        if (modInfo.RowModKind == RowModificationKind.CreateClamp)
                        {
                            clampAction = RowDataCache.ClampActionToPerform.ClampOnly;
                            ycToClamp = modInfo.YcColorKey;
                            int refRowIndex = gA.PatternCache.GetRowIndex(modInfo.RefRowId);
                            cacheRow = gA.PatternCache.Get(refRowIndex);
                        }
                    }
                    // The range is indexed by direction and source area; the preset kind picks
                    // whether the needle preset extension is included.
                    RowDataCache.RowRangeDeciNic range = cacheRow.RangesOfNeedleSelection[(byte)carrDirection.Value, (byte)sr.StrokeRowExistingRowData.SourceRowArea];
                    int leftPos;
                    int rightPos;
                    if (KindOfStrokeCalculationForNeedlePreset == NeedlePresetKind.ExtendedCarriageWayForPreset)
                    {
                        leftPos = range.LeftPosNeedleSelectionAndYcDeciNicWithNeedlePresetExtension;
                        rightPos = range.RightPosNeedleSelectionAndYcDeciNicWithNeedlePresetExtension;
                    }
                    else
                    {
                        leftPos = range.LeftPosNeedleSelectionAndYcDeciNicWithoutNeedlePresetExtension;
                        rightPos = range.RightPosNeedleSelectionAndYcDeciNicWithoutNeedlePresetExtension;
                    }
                    // Clamp-only: the path runs from the range's edge on the arrival side to the
                    // clamp, so moving left it spans the clamp position up to the range's left
                    // edge. A normal row with a clamping carrier only moves the turning side out
                    // to the clamp. Clamp positions are stored as ClampPosInNic32 and scaled by 5.
                    if (clampAction == RowDataCache.ClampActionToPerform.ClampOnly)
                    {
                        if (CarrDirectionToLeft)
                        {
                            rightPos = leftPos;
                            leftPos = 5 * gA.McConfigData.YcClampAndParkSystemReachabilityDict[ycToClamp].ClampPosInNic32;
                        }
                        else
                        {
                            leftPos = rightPos;
                            rightPos = 5 * gA.McConfigData.YcClampAndParkSystemReachabilityDict[ycToClamp].ClampPosInNic32;
                        }
                    }
                    else if (clampAction == RowDataCache.ClampActionToPerform.Normal && ycToClamp.Key != emptyKey.Key)
                    {
                        if (CarrDirectionToLeft)
                        {
                            leftPos = 5 * gA.McConfigData.YcClampAndParkSystemReachabilityDict[ycToClamp].ClampPosInNic32;
                        }
                        else
                        {
                            rightPos = 5 * gA.McConfigData.YcClampAndParkSystemReachabilityDict[ycToClamp].ClampPosInNic32;
                        }
                    }
                    // A carrier leaving the clamp moves the side the carriage starts from out to
                    // that carrier's clamp position.
                    if (ycLeavingClamp.Key != emptyKey.Key)
                    {
                        if (CarrDirectionToLeft)
                        {
                            rightPos = 5 * gA.McConfigData.YcClampAndParkSystemReachabilityDict[ycLeavingClamp].ClampPosInNic32;
                        }
                        else
                        {
                            leftPos = 5 * gA.McConfigData.YcClampAndParkSystemReachabilityDict[ycLeavingClamp].ClampPosInNic32;
                        }
                    }
                    // An inverted range is skipped; otherwise the system offset times 160 is
                    // subtracted from both edges and the stroke extent widened. Example: range
                    // 2000 to 5000 with offset 3 gives 1520 to 4520.
                    if (leftPos <= rightPos)
                    {
                        int systemOffset = (int)gA.McConfigData.KnitSystemOffset[systemIndex] * 160;
                        Opti_LeftOverall = Math.Min(Opti_LeftOverall, leftPos - systemOffset);
                        Opti_RightOverall = Math.Max(Opti_RightOverall, rightPos - systemOffset);
                    }
                    if (cacheRow != null)
                    {
                        Opti_isKnitting |= cacheRow.IsKnitRow || cacheRow.IsCastOffLoopSinkRow;
                        if (cacheRow.IsTransferRow)
                        {
                            transferInStroke = true;
                        }
                        if (cacheRow.HasFrontSplitStitch || cacheRow.HasRearSplitStitch)
                        {
                            splitInStroke = true;
                        }
                    }
                }
            }
            // The speed must be known here, since the reversal extension takes CarriageSpeed times
            // 100 as its speed argument.
            FindCarriageSpeed();
            // The extension is only added to a non-degenerate extent. It compares this stroke with
            // the pattern row after the last row seen; when that was the final pattern row, or no
            // row had an index, the next-row flags stay false and its racking 0.
            if (Opti_LeftOverall < Opti_RightOverall)
            {
                bool transferInNextRow = false;
                bool splitInNextRow = false;
                int nextRackingRear = 0;
                if (lastRowIndex.HasValue && lastRowIndex.Value < gA.PatternCache.PatternRows.Length - 1)
                {
                    RowDataCache nextRow = gA.PatternCache.PatternRows[lastRowIndex.Value + 1];
                    if (nextRow.IsTransferRow)
                    {
                        transferInNextRow = true;
                    }
                    if (nextRow.HasFrontSplitStitch || nextRow.HasRearSplitStitch)
                    {
                        splitInNextRow = true;
                    }
                    if (nextRow.RackingRearNeedles.HasValue)
                    {
                        nextRackingRear = nextRow.RackingRearNeedles.Value;
                    }
                }
                // The racking difference is the absolute change from the last rear racking value
                // found in this stroke's rows to the next pattern row's rear racking.
                int reversalExtension = GetUmkehrverlaengerungDeziNic(Math.Abs(nextRackingRear - lastRackingRear), (int)(CarriageSpeed * 100),
                    transferInStroke, splitInStroke, transferInNextRow, splitInNextRow, IsS0Stroke(),
                    gA.McConfigData.MachineData.Attrib.SupportedYc.IsYcTypeAutarc, gA.McConfigData.MachineData.Attrib.System.SysDistance,
                    gA.OptData.nbInfo.needlesPerInch);
                // The extension goes on the side where the carriage turns: left when moving left,
                // right when moving right.
                if (CarrDirectionToLeft)
                {
                    Opti_LeftOverall -= reversalExtension;
                }
                else
                {
                    Opti_RightOverall += reversalExtension;
                }
            }
            // Opti_isEmpty is only ever cleared here, so a stroke once measured as non-empty keeps
            // that flag even if a later measurement finds no range.
            if (Opti_LeftOverall <= Opti_RightOverall)
            {
                Opti_isEmpty = false;
            }
            StrokeLengthValid = true;
            FindCarriageSpeed();
        }

        /// <summary>
        /// Chooses CarriageSpeedKey and CarriageSpeed: an empty stroke takes the empty-stroke
        /// default, an S0 stroke its first row's pattern speed, and any other stroke the speed of
        /// its last knit or float row, with transfer, predecessor and knitting defaults as
        /// fallbacks.
        /// </summary>
        internal void FindCarriageSpeed()
        {
            if (strokeRows.Count == 0)
            {
                gA.PatternCache.GetCarriageSpeedForEmptyStrokes(out CarriageSpeedKey, out CarriageSpeed);
                return;
            }
            // S0 stroke: the first row's pattern speed when it has a valid index and a key, else
            // the empty-stroke default; a resulting speed of 0 is replaced by the predecessor's
            // speed and key.
            if (IsS0Stroke())
            {
                if (strokeRows[0].RowIndex.HasValue && strokeRows[0].RowIndex.Value >= 0)
                {
                    RowDataCache cacheRow = gA.PatternCache.PatternRows[strokeRows[0].RowIndex.Value];
                    CarriageSpeedKey = cacheRow.CarSpeedKey;
                    CarriageSpeed = cacheRow.CarSpeedValue;
                    if (CarriageSpeedKey.Key == Key16.Empty.Key)
                    {
                        gA.PatternCache.GetCarriageSpeedForEmptyStrokes(out CarriageSpeedKey, out CarriageSpeed);
                    }
                }
                else
                {
                    gA.PatternCache.GetCarriageSpeedForEmptyStrokes(out CarriageSpeedKey, out CarriageSpeed);
                }
                if (CarriageSpeed == 0f && Opti_BackLink != null)
                {
                    CarriageSpeed = Opti_BackLink.CarriageSpeed;
                    CarriageSpeedKey = Opti_BackLink.CarriageSpeedKey;
                    return;
                }
            }
            else
            {
                // Key and speed are cleared first so the fallbacks below can tell whether any row
                // supplied a speed.
                int count = strokeRows.Count;
                bool knittingRowFound = false;
                CarriageSpeedKey = Key16.Empty;
                CarriageSpeed = 0f;
                // Scans from the last row backwards over S1 to S6 rows. The first knit or float
                // row with a speed key wins and ends the scan; one without a key is passed over. A
                // non-knitting row's key is only provisional, taken when nothing is set yet and
                // replaced by a knit row found further back.
                for (int i = count - 1; i >= 0; i--)
                {
                    StrokeRowData sr = strokeRows[i];
                    RowDataCache cacheRow = null;
                    if (sr.IsSystemS1ToS6())
                    {
                        if (sr.RowIndex.HasValue)
                        {
                            cacheRow = gA.PatternCache.PatternRows[sr.RowIndex.Value];
                        }
                        else
                        {
                            // A row without an index takes its cache row from a CreateClamp
                            // modification's reference row, when that reference has a valid index.
                            foreach (StrokeRowModificationInfo modInfo in sr.GetStrokeRowModificationInfo())
                            {
                                if (modInfo.RowModKind == RowModificationKind.CreateClamp)
                                {
                                    int refRowIndex = gA.PatternCache.GetRowIndex(modInfo.RefRowId);
                                    if (refRowIndex >= 0)
                                    {
                                        cacheRow = gA.PatternCache.PatternRows[refRowIndex];
                                    }
                                }
                            }
                        }
                        if (cacheRow != null)
                        {
                            if (cacheRow.IsKnitRow || cacheRow.HasRearFloat || cacheRow.HasFrontFloat)
                            {
                                knittingRowFound = true;
                                if (cacheRow.CarSpeedKey.Key == Key16.Empty.Key)
                                {
                                    continue;
                                }
                                CarriageSpeedKey = cacheRow.CarSpeedKey;
                                CarriageSpeed = cacheRow.CarSpeedValue;
                                break;
                            }
                            if (cacheRow.CarSpeedKey.Key != Key16.Empty.Key && CarriageSpeedKey.Key == Key16.Empty.Key)
                            {
                                CarriageSpeedKey = cacheRow.CarSpeedKey;
                                CarriageSpeed = cacheRow.CarSpeedValue;
                            }
                        }
                    }
                }
                // Fallbacks run only when no row gave a nonzero speed: with no knit or float row
                // at all, the transfer default is used.
                if (CarriageSpeed.Equals(0f))
                {
                    Key16 transferSpeedKey;
                    float transferSpeed;
                    gA.PatternCache.GetDefaultCarriageSpeedForTransferStrokes(out transferSpeedKey, out transferSpeed);
                    if (!knittingRowFound)
                    {
                        CarriageSpeedKey = transferSpeedKey;
                        CarriageSpeed = transferSpeed;
                        return;
                    }
                    // Walks the chain back for the nearest non-S0 stroke whose key differs from
                    // the transfer default and copies its speed; if none is found, the knitting
                    // default applies.
                    for (StrokeData previous = Opti_BackLink; previous != null; previous = previous.Opti_BackLink)
                    {
                        if (!previous.IsS0Stroke() && previous.CarriageSpeedKey.Key != transferSpeedKey.Key)
                        {
                            CarriageSpeedKey = previous.CarriageSpeedKey;
                            CarriageSpeed = previous.CarriageSpeed;
                            break;
                        }
                    }
                    if (CarriageSpeed.Equals(0f))
                    {
                        gA.PatternCache.GetDefaultCarriageSpeedForKnittingStrokes(out CarriageSpeedKey, out CarriageSpeed);
                    }
                }
            }
        }

        /// <summary>
        /// Index is the position in the chain counted from the root: it walks back from this stroke
        /// until the chain length matches. An index above this stroke's own length or below 0
        /// throws IndexOutOfRangeException.
        /// </summary>
        StrokeData IReadOnlyList<StrokeData>.this[int index]
        {
            get
            {
                for (StrokeData stroke = this; stroke != null; stroke = stroke.Opti_BackLink)
                {
                    if (stroke.Opti_lengthOfBacklinkChain == index)
                    {
                        return stroke;
                    }
                }
                throw new IndexOutOfRangeException("Stroke Index out of range");
            }
        }

        /// <summary>
        /// Root counts as element 0, so the count is this stroke's chain length plus one.
        /// </summary>
        int IReadOnlyCollection<StrokeData>.Count
        {
            get
            {
                return Opti_lengthOfBacklinkChain + 1;
            }
        }

        /// <summary>
        /// Fills an array by each stroke's chain length while walking back, then yields root first.
        /// Example: for a stroke of length 2 the order is root, its successor, this stroke.
        /// </summary>
        IEnumerator<StrokeData> IEnumerable<StrokeData>.GetEnumerator()
        {
            StrokeData[] strokes = new StrokeData[Opti_lengthOfBacklinkChain + 1];
            for (StrokeData stroke = this; stroke != null; stroke = stroke.Opti_BackLink)
            {
                strokes[stroke.Opti_lengthOfBacklinkChain] = stroke;
            }
            for (int i = 0; i < strokes.Length; i++)
            {
                yield return strokes[i];
            }
        }

        /// <summary>
        /// Non-generic twin of the enumerator above, with the same root-first order.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            StrokeData[] strokes = new StrokeData[Opti_lengthOfBacklinkChain + 1];
            for (StrokeData stroke = this; stroke != null; stroke = stroke.Opti_BackLink)
            {
                strokes[stroke.Opti_lengthOfBacklinkChain] = stroke;
            }
            for (int i = 0; i < strokes.Length; i++)
            {
                yield return strokes[i];
            }
        }

        /// <summary>
        /// Rows are speed indices 0 to 31 as computed in GetUmkehrverlaengerungDeziNic, columns
        /// manoeuvre types 0 to 5; this table serves machines without ADF and with a system
        /// distance below 5.3.
        /// </summary>
        private static readonly int[,] MinUmkehrTicks_5 = new int[,]
            {
                {5, 2, 32, 48,0,0 },    // 2.5
                {5, 2, 33, 48,0,0 },    // 3.0
                {5, 2, 34, 48,0,0 },    // 3.5
                {5, 2, 35, 48,0,0 },    // 4.0
                {5, 2, 36, 48,0,0 },    // 4.5
                {5, 2, 37, 48,0,0 },    // 5.0
                {5, 2, 38, 48,0,0 },    // 5.5
                {5, 2, 39, 48,0,  6 },  // 6.0
                {5, 2, 40, 48,1,  7 },  // 6.5
                {5, 2, 41, 48,2,  8 },  // 7.0
                {5, 2, 42, 48,4, 10 },  // 7.5
                {5, 2, 43, 48,4, 11 },  // 8.0
                {5, 2, 44, 48,8, 12 },  // 8.5
                {5, 2, 45, 48,10,13 },  // 9.0
                {5, 2, 46, 48,12,14 },  // 9.5
                {5, 2, 48, 48,14, 15 }, // 10.0
                {5, 2, 50, 48,15, 16 }, // 10.5
                {5, 2, 51, 48,16, 17 }, // 11.0
                {5, 2, 53, 48,17, 18 }, // 11.5
                {5, 2, 54, 48,18, 20 }, // 12.0
                {5, 2, 55, 48,19, 22 }, // 12.5
                {5, 2, 56, 48,20, 28 }, // 13.0
                {5, 2, 57, 48,21, 32 }, // 13.5
                {5, 2, 58, 48,22, 36 }, // 14.0
                {5, 2, 59, 48,23, 40 }, // 14.5
                {5, 2, 60, 48,24, 44 }, // 15.0
                {5, 2, 61, 48,24, 48 }, // 15.5
                {5, 2, 62, 48,24, 52 }, // 16.0
                {5, 2, 63, 48,24, 52 }, // 16.5
                {5, 2, 64, 48,24, 52 }, // 17.0
                {5, 2, 65, 48,24, 52 }, // 17.5
                {5, 2, 66, 48,24, 52 },  // 18.0
            };

        /// <summary>
        /// Same layout, used without ADF for system distances from 5.3 to 6.1 inclusive.
        /// </summary>
        private static readonly int[,] MinUmkehrTicks_6 = new int[,]
            {
                {0, 6,  0, 0,0,0 },    // 2.5
                {0, 6,  1, 1,0,0 },    // 3.0
                {0, 6,  2, 2,0,0 },    // 3.5
                {0, 6,  3, 3,0,0 },    // 4.0
                {0, 6,  4, 4,0,0 },    // 4.5
                {0, 6,  5, 5,0,0 },    // 5.0
                {0, 6,  6, 6,0,0 },    // 5.5
                {0, 6,  7, 7,0,0 },  // 6.0
                {0, 6,  8, 8,1,0 },  // 6.5
                {0, 6,  9, 9,2,0 },  // 7.0
                {0, 6, 10, 10,4,0 },  // 7.5
                {0, 6, 11, 11,4,0 },  // 8.0
                {0, 6, 12, 12,8,0 },  // 8.5
                {0, 6, 13, 13,10,2 },  // 9.0
                {0, 6, 14, 14,12,3 },  // 9.5
                {0, 6, 15, 15,14,8 }, // 10.0
                {0, 6, 16, 16,15,9 }, // 10.5
                {0, 6, 17, 17,16,12 }, // 11.0
                {0, 6, 18, 18,17,17 }, // 11.5
                {0, 6, 19, 19,18,20 }, // 12.0
                {0, 6, 20, 20,19,22 }, // 12.5
                {0, 6, 24, 24,20,28 }, // 13.0
                {0, 6, 25, 25,21,32 }, // 13.5
                {0, 6, 26, 26,22,36 }, // 14.0
                {0, 6, 27, 27,23,40 }, // 14.5
                {0, 6, 28, 28,24,44 }, // 15.0
                {0, 6, 29, 29,24,48 }, // 15.5
                {0, 6, 30, 30,24,52 }, // 16.0
                {0, 6, 31, 31,24,52 }, // 16.5
                {0, 6, 32, 32,24,52 }, // 17.0
                {0, 6, 33, 33,24,52 }, // 17.5
                {0, 6, 34, 34,24,52 }, // 18.0
            };

        /// <summary>
        /// Same layout, used without ADF for system distances above 6.1.
        /// </summary>
        private static readonly int[,] MinUmkehrTicks_9 = new int[,]
            {
                {0,22,  0,36,0,0 },    // 2.5
                {0,22,  1,37,0,0 },    // 3.0
                {0,22,  2,38,0,0 },    // 3.5
                {0,22,  3,39,0,0 },    // 4.0
                {0,22,  4,40,0,0 },    // 4.5
                {0,22,  5,41,0,0 },    // 5.0
                {0,22,  6,42,0,0 },    // 5.5
                {0,22,  7,43,0,0 },  // 6.0
                {0,22,  8,44,1,0 },  // 6.5
                {0,22,  9,45,2,0 },  // 7.0
                {0,22, 10,46,4,0 },  // 7.5
                {0,22, 11,47,4,0 },  // 8.0
                {0,22, 12,48,8,0 },  // 8.5
                {0,22, 13,49,10,2 },  // 9.0
                {0,22, 14,50,12,3 },  // 9.5
                {0,22, 15,51,14,8 }, // 10.0
                {0,22, 16,52,15,9 }, // 10.5
                {0,22, 17,53,16,12 }, // 11.0
                {0,22, 18,54,17,17 }, // 11.5
                {0,22, 19,55,18,20 }, // 12.0
                {0,22, 20,56,19,22 }, // 12.5
                {0,22, 24,57,20,28 }, // 13.0
                {0,22, 25,58,21,32 }, // 13.5
                {0,22, 26,59,22,36 }, // 14.0
                {0,22, 27,60,23,40 }, // 14.5
                {0,22, 28,61,24,44 }, // 15.0
                {0,22, 29,62,24,48 }, // 15.5
                {0,22, 30,63,24,52 }, // 16.0
                {0,22, 31,64,24,52 }, // 16.5
                {0,22, 32,65,24,52 }, // 17.0
                {0,22, 33,66,24,52 }, // 17.5
                {0,22, 34,67,24,52 }, // 18.0
            };

        /// <summary>
        /// Same layout, used whenever isAdf is set, which UpdateStrokeLenght takes from
        /// IsYcTypeAutarc, whatever the system distance.
        /// </summary>
        private static readonly int[,] MinUmkehrTicks_ADF_5 = new int[,]
            {
                {5, 2,  2,35,0, 10 },    //  2.5
                {5, 2,  3,35,0, 11 },    //  3.0
                {5, 2,  4,35,0, 12 },    //  3.5
                {5, 2,  5,35,0, 13 },    //  4.0
                {5, 2,  6,35,0, 14 },    //  4.5
                {5, 2,  7,35,0, 15 },    //  5.0
                {5, 2,  8,35,0, 16 },    //  5.5
                {5, 2,  9,35,0, 17 },    //  6.0
                {5, 2, 10,35,1, 18 },    //  6.5
                {5, 2, 11,35,2, 19 },    //  7.0
                {5, 2, 12,35,4, 20 },    //  7.5
                {5, 2, 13,35,4, 22 },    //  8.0
                {5, 2, 14,35,8, 24 },    //  8.5
                {5, 2, 15,35,10,26 },    //  9.0
                {5, 2, 16,35,12,29 },    //  9.5
                {5, 2, 18,35,14,30 },    // 10.0
                {5, 2, 20,35,15,32 },    // 10.5
                {5, 2, 21,35,16,34 },    // 11.0
                {5, 2, 23,35,17,36 },    // 11.5
                {5, 2, 24,35,18,38 },    // 12.0
                {5, 2, 25,35,19,40 },    // 12.5
                {5, 2, 26,35,20,42 },    // 13.0
                {5, 2, 27,35,21,44 },    // 13.5
                {5, 2, 28,35,22,46 },    // 14.0
                {5, 2, 29,35,23,48 },    // 14.5
                {5, 2, 30,35,24,50 },    // 15.0
                {5, 2, 31,35,24,52 },    // 15.5
                {5, 2, 32,35,24,54 },    // 16.0
                {5, 2, 33,35,24,56 },    // 16.5
                {5, 2, 34,35,24,56 },    // 17.0
                {5, 2, 35,35,24,56 },    // 17.5
                {5, 2, 36,35,24,56 },    // 18.0
            };
    }
}
