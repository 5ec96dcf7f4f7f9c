using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic;

/// <summary>
/// One entry of the AUp/ADown lists of ITAssignRow: a row uid, a flag and the row data it refers
/// to.
/// </summary>
public interface IStructStructTranfer
{
    /// <summary>
    /// row UID of an row.
    /// </summary>
    public uint RowUid
    {
        get;
        set;
    }


    /// <summary>
    /// StructTranfer-Section.
    /// </summary>
    public bool IsBStructTranfer
    {
        get;
        set;
    }


    /// <summary>
    /// StructTranfer-Section.
    /// </summary>
    public IRowData FormIRowData
    {
        get;
        set;
    }
}
