using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic;

/// <summary>
/// Settings/Structure definition for all relevant data to search analyse different pattern related information.
/// </summary>
[Guid("789D30F6-73C1-4BC5-8BB6-BBAE56B2D6C8")]
public interface ISearchSettings
{
    /// <summary>
    /// search color scale ci (e.g. ma or ca color)
    /// </summary>
    Key16 CAKey
    {
        // Search settings are mutable properties; Init is the member meant to prepare the
        // structure before a search.
        get;
        set;
    }

    /// <summary>
    /// nx-position of column to check
    /// </summary>
    int Column
    {
        get;
        set;
    }

    /// <summary>
    /// column border for isPositionInsideForm check (e.g. NF)
    /// </summary>
    int BorderColumn
    {
        get;
        set;
    }

    /// <summary>
    /// column border step (e.g. ribbing with shorter row)
    /// </summary>
    int BorderRackStep
    {
        get;
        set;
    }

    /// <summary>
    /// count of px from actual position
    /// </summary>
    int SpanLength
    {
        get;
        set;
    }

    /// <summary>
    /// condition expand flags of row
    /// </summary>
    ExpandFlags Presetting
    {
        // Expand flags checked against rows; PresetUidRows pairs each row with its own flags.
        get;
        set;
    }

    /// <summary>
    /// search up or down
    /// </summary>
    bool IsUp
    {
        get;
        set;
    }

    /// <summary>
    /// search only in visual row
    /// </summary>
    bool IsOnlyInVisualRow
    {
        get;
        set;
    }

    /// <summary>
    /// search starts at prepared row
    /// </summary>
    IRowData RowData
    {
        get;
        set;
    }

    /// <summary>
    ///  search for color idx in row 
    /// </summary>
    Key16 ColorIndex
    {
        get;
        set;
    }

    /// <summary>
    /// search for needle position
    /// </summary>
    KwLayer Layer
    {
        get;
        set;
    }

    /// <summary>
    /// preset rows together with their expand flags
    /// </summary>
    IList<(IRowData row, ExpandFlags rowExpandFlags)> PresetUidRows
    {
        // Each entry carries its own expand flags, which can differ from the Presetting value
        // above.
        get;
        set;
    }

    /// <summary>
    /// Initialize search structure
    /// </summary>
    void Init();
}
