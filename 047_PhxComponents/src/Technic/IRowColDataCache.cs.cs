using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic;

/// <summary>
/// Caching helper class IRowColDataWeblikeCaching
/// classe to allow fast browsing trough the pattern
/// </summary>
[Guid("9DCC9165-0708-4C19-8A7C-1A6083B14CEF")]
public interface IRowColDataCache
{
    /// <summary>
    /// Property to reduce to actual selected or visual row.
    /// </summary>
    ushort RestrictToActualVisualRow
    {
        // Read-only through this interface and typed as ushort, so the restricted visual row can
        // never exceed 65535.
        get;
    }

    /// <summary>
    /// Jump search from iRowData.VisualRow to row with next use of nx column in direction (only rows which are set).
    /// </summary>
    /// <param name="iRowData">iRowData to start search from</param>
    /// <param name="nx">column to check</param>
    /// <param name="nWidth">distance to check</param>
    /// <param name="bUp">move up direction flag</param>
    /// <param name="isLeftToRight">search column in direction from left to right or reverse</param>
    /// <param name="bStartFromRowUid">beginning with actual uID</param>
    /// <param name="bSearchColor">only return if position is outside or when colors are different</param>
    /// <param name="isVisualRowBased">visual row for upper part of a pattern</param>
    IRowData GetNextRowUidSameLayer(IRowData iRowData, int nx, int nWidth, KwLayer layer, bool bUp, bool isLeftToRight, bool bStartFromRowUid = false, bool bSearchColor = true, bool isVisualRowBased = false);

    /// <summary>
    /// determine if a certain rowUid is in cache
    /// </summary>
    /// <param name="rowUid">the UID to search for</param>
    bool IsRowUidValid(uint rowUid);

    /// <summary>
    /// add new rows in the RowColCache after inserting new columns
    /// </summary>
    /// <param name="nx">column-index at which to insert</param>
    /// <param name="nCount">number of columns to insert</param>
    /// <param name="bBefore">to insert before or after nx</param>
    bool InsertColumn(int nx, int nCount, bool bBefore);

    /// <summary>
    /// get visual row from state IRowData
    /// </summary>
    /// <param name="rowUid">uid row to search for in cache</param>
    uint GetVisualRowOfUidRow(uint rowUid);

    /// <summary>
    /// determine if a certain column is inside or outside shape flags
    /// </summary>
    /// <param name="rowUid">RowUid to determine</param>
    /// <param name="nx">column to determine</param>
    /// <param name="hasIgnoreShapeFlags">can be used to activate 'shape flags ignoration' to let Start and End area of shape look be regarded as outside the form by CA-Expand</param>
    bool IsPositionInsideForm(uint rowUid, int nx, bool hasIgnoreShapeFlags = true);

    /// <summary>
    /// Search rows with 'column' in direction for count rows inside before nWitdth (e.g. NF), return first uidRow of searchrange and
    /// count rows before nWitdth (<paramref name="nCount" />), else last uidRow (which was null)
    /// </summary>
    /// <param name="rowUid">row ID</param>
    /// <param name="nx">row position to search for</param>
    /// <param name="nCount">number of rows to search</param>
    /// <param name="nWidth">width of area (NF)</param>
    /// <param name="bUp">movement direction</param>
    /// <param name="rowUidLast">ID of last row</param>
    /// <param name="bStartFromRowUid">search start from uID (or next none null row)</param>
    bool IsCountRowsInside(uint rowUid, int nx, int nCount, int nWidth, List<Key16> listLayer, bool bUp, out uint rowUidLast, bool bStartFromRowUid = true);

    /// <summary>
    /// Determine last/first inside row on direction. To calculate an outside form position. If all rows are outside result is <see cref="ShapeBand.Padding"/>.
    /// </summary>
    /// <param name="rowUid">row UID we have to check</param>
    /// <param name="nx">actual position in row</param>
    /// <param name="isRightToLeft">search direction </param>
    int GetLastInsideFormPositionInDir(uint rowUid, int nx, bool isRightToLeft);

    /// <summary>
    /// Searches next row (up / down) where the given flags are in the given position
    /// </summary>
    /// <param name="rowUid">Row Id accordingly basis for search</param>
    /// <param name="nx">Position in row</param>
    /// <param name="bUp">search up or down</param>
    /// <param name="isInside">search inside or out</param>
    /// <param name="isLeftToRight">search direction </param>
    /// <param name="length">length of search space</param>
    /// <param name="hasOutsideFormFound">shall be Implanted</param>
    /// <param name="sFlags">(Optional) Shape flags to search for</param>
    /// <param name="presettingFlags">(Optional) Knit-presetting flags to search for</param>
    /// <param name="layer">(Optional) Knit-Width layer</param>
    IRowData GetNextRowUidFromPos(uint rowUid, int nx, bool bUp, bool isInside, bool isLeftToRight, int length, out bool hasOutsideFormFound, FormFlags sFlags = 0, ExpandFlags presettingFlags = 0, KwLayer layer = KwLayer.L0L1);

    /// <summary>
    /// Jump search from Uid to next row with used color index in direction which has front or rear action (only rows which are set).
    /// </summary>
    /// <param name="rowUid">PhxrowID of search position</param>
    /// <param name="isUp">move up direction flag</param>
    uint GetNextKnittingRow(uint rowUid, bool isUp);

    /// <summary>
    /// Get actual visual row size.
    /// </summary>
    int GetVisualRowSize();

    /// <summary>
    /// get CA color of row from cache
    /// </summary>
    /// <param name="visualRow">visual row</param>
    Key16 GetCAFromRow(uint visualRow);

    /// <summary>
    /// get MA color of row from cache
    /// </summary>
    /// <param name="visualRow">visual row</param>
    Key16 GetMAFromRow(uint visualRow);

    /// <summary>
    /// get KwLayer at col from given row (NULL_GAUGE or MINI_GAUGE)
    /// </summary>
    /// <param name="row">state IRowData</param>
    /// <param name="needle">needle position</param>
    KwLayer GetKwLayer(IRowData row, int needle);

    /// <summary>
    /// get KwLayer at col (NULL_GAUGE or MINI_GAUGE)
    /// </summary>
    /// <param name="needle">needle position</param>
    KwLayer GetKwColLayer(int needle);
}
