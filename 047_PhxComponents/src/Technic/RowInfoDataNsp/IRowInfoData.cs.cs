using System.Collections.Generic;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic
{
    /// <summary>
    /// interface definition for all relevant data of a row stored in IStateData 
    /// structure for extraction optimization
    /// </summary>
    public interface IRowInfoData
    {
        /// <summary>
        /// get/set IRowData structure
        /// </summary>
        IRowData IRowData
        {
            // Settable so one info object can be re-pointed at another row; the uid and racking
            // arrays below are not tied to it by this interface.
            get;
            set;
        }

        /// <summary>
        /// get/set IsateData structure
        /// </summary>
        IStateDataBase IStateData
        {
            get;
            set;
        }

        /// <summary>
        /// local storage current uidRow
        /// </summary>
        uint UidRow
        {
            // Stored separately from the row data, so it can differ from the row currently
            // assigned if only one of them is updated.
            get;
            set;
        }

        /// <summary>
        /// get/set values of racking values of currrent row
        /// </summary>
        sbyte[] RackValue
        {
            // Racking values are sbyte, so each entry is limited to -128..127.
            get;
            set;
        }

        /// <summary>
        /// get/set racking differences of currrent row
        /// </summary>
        sbyte[] RackDifference
        {
            // Differences are sbyte too; a difference between two extreme racking values (e.g. 100
            // and -100) would not fit in this type.
            get;
            set;
        }

        /// <summary>
        /// get racking values of currrent row
        /// </summary>
        ControlDataKind[] RackValueCDValue
        {
            // Read-only control data kinds that belong to the racking values of the current row.
            get;
        }

        /// <summary>
        /// get 'IsNull' flags of currrent row
        /// </summary>
        bool IsNull
        {
            get;
        }

        /// <summary>
        /// get 'IsTransferRow' flags of currrent row
        /// </summary>
        bool IsTransferRow
        {
            get;
        }

        /// <summary>
        /// get 'IsKnitRow' flags of currrent row
        /// </summary>
        bool IsKnitRow
        {
            get;
        }

        /// <summary>
        /// get 'IsCastOffLoopSinkRow' flags of currrent row
        /// </summary>
        bool IsCastOffLoopSinkRow
        {
            get;
        }

        /// <summary>
        /// get 'IsRackingEmpty' flags of currrent row
        /// </summary>
        bool IsRackingEmpty
        {
            get;
        }

        /// <summary>
        /// get 'IsEmptyOrNANotRow' flags of currrent row
        /// </summary>
        bool IsEmptyOrNANotRow
        {
            get;
        }

        /// <summary>
        /// get 'IsAllNotOffInRow' flags of currrent row
        /// </summary>
        bool IsAllNotOffInRow
        {
            get;
        }

        /// <summary>
        /// get 'IsAuxNeedleActionInRow' flags of currrent row
        /// </summary>
        bool IsAuxNeedleActionInRow
        {
            get;
        }

        /// <summary>
        /// get 'IsSearchRowNeedleAllocationRow' flags of currrent row
        /// </summary>
        bool IsSearchRowNeedleAllocationRow
        {
            get;
        }

        /// <summary>
        /// get/set 'IsReferenceRow' flags of currrent row
        /// </summary>
        bool? IsReferenceRow
        {
            // Nullable, so there are three states; callers must treat null separately from false.
            get;
            set;
        }

        /// <summary>
        /// get/set 'KnittingInRacking' flags of currrent row
        /// </summary>
        KnittingInRacking KnittingInRacking
        {
            get;
            set;
        }

        /// <summary>
        /// get/set CarriageInstruction for row
        /// </summary>
        RackingRelation RackingRelationInstruction
        {
            get;
            set;
        }

        /// <summary>
        /// get/set list of color keys if row is pure plating (no racking) and better material usage (for multi colors)
        /// </summary>
        HashSet<Key16> ColorKey16s
        {
            // Plain and yarn color keys are kept in separate sets; a HashSet drops duplicate keys.
            get;
            set;
        }

        /// <summary>
        /// get/set list of yarn color keys if row is pure plating (no racking) and better material usage (for multi colors)
        /// </summary>
        HashSet<Key16> ColorYCKey16s
        {
            get;
            set;
        }

        /// <summary>
        /// Check both row need/knit settings (relative to all rows).
        /// </summary>
        /// <param name="rowInfoDataDest">data to compare</param>
        /// <param name="nxDest">start position in row</param>
        /// <param name="searchAreaDest">search range</param>
        /// <param name="hasConsiderKwLayer">compare kwLayer only when true</param>
        bool SameRowType(IRowInfoData rowInfoDataDest, int nxDest, PhxSpan<int> searchAreaDest, bool hasConsiderRackType, bool hasConsiderKwLayer);

        /// <summary>
        /// Check both row need/knit settings (relative to all rows).
        /// </summary>
        /// <param name="rowInfoDataDest">data to compare</param>
        /// <param name="nxDest">start position in row</param>
        /// <param name="searchAreaDest">search area</param>
        /// <param name="hasConsiderKwLayer">compare kwLayer only when true</param>
        /// <param name="bFirst">first row do not consider racking direction</param>
        bool CompatibleRowType(IRowInfoData rowInfoDataDest, int nxDest, PhxSpan<int> searchAreaDest, bool hasConsiderKwLayer, bool bFirst);

        /// <summary>
        /// fast check of front and rear racking's
        /// </summary>
        /// <param name="rowInfoData">second row</param>
        bool SameRackValue(IRowInfoData rowInfoData, bool hasConsiderRackType);

        /// <summary>
        /// Analyses whether new value belongs to empty area, inside, outside or inside-outside area.
        /// </summary>
        /// <param name="rInfoData">new row with data</param>
        /// <param name="nx">search position</param>
        /// <param name="nWidth">search width</param>
        RowInfoDataNsp.KEAreaTyp GetKEAreaTyp(IRowInfoData rInfoData, int nx, int nWidth);

        /// <summary>
        /// Calculate the two 'Don't Care' areas (left & right) of each line on the outside of the form and save the columns in the <see cref="IRowInfoData.KnittingInRacking"/> member in every <see cref="IRowInfoData"/>.
        /// The summarized size of both areas stored in <paramref name="nDontCaresInBreite"/>.
        /// </summary>
        /// <param name="aRowInfoData">to search on</param>
        /// <param name="nDontCaresInBreite">count of 'Don't Care' areas (0 count on asymmetric shape)</param>
        /// <param name="nOutSizex">max size of area on asymmetric shape</param>
        /// <param name="rect">Optional paramter to restrict the evaluated area to a given bounding box</param>
        void CalculateDontCareAreas(IRowInfoData[] aRowInfoData, out int nDontCaresInBreite, out int nOutSizex, Rect rect);

        /// <summary>
        /// Get KwLayer at given position
        /// </summary>
        /// <param name="nx">Position in row (0.. based)</param>
        KwLayer GetKwLayer(int nx = -1);

        /// <summary>
        /// Determine, if range is transfer range (all transfer colors in it).
        /// </summary>
        /// <param name="rInfoData">row to check.</param>
        bool IsTransferRange(IRowInfoData rInfoData);

        /// <summary>
        /// Determine, if range is knit range (all knit colors in it).
        /// </summary>
        /// <param name="rInfoData">row to check.</param>
        bool IsKnitRange(IRowInfoData rInfoData);

        /// <summary>
        /// Determine, if range is cast-off range (all cast-off colors in it).
        /// </summary>
        /// <param name="rInfoData">row to check.</param>
        bool IsAbwKulRange(IRowInfoData rInfoData);

        /// <summary>
        /// getShiftDiffImpl between needle beds in needle diameters without displacement in row relevant stored in <see cref="IRowData.RowControlData" />
        /// </summary>
        /// <param name="eBaseBed">base bed</param>
        /// <param name="eAskBed">target bed</param>
        int GetShiftDiff(IControlDataEnums.NeedleBed eBaseBed, IControlDataEnums.NeedleBed eAskBed);
    }
}
