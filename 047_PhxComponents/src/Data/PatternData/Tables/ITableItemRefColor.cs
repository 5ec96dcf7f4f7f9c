/*
 * Color table item addressed by main and sub index, holding a non-null DataColor and description;
 * Table here is typed as the color table.
 */
namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;

public interface ITableItemRefColor : ITableItemRefBase
{
    event EventHandler<EventArgs<TableItemRefColorProperties>> TableItemChanged;

    [NotNull]
    new ITableItemRefColor PhxClone();

    /// <summary>
    /// isWithColor chooses whether the item color takes part in the comparison.
    /// </summary>
    bool IsEqual(ITableItemRefColor other, bool isWithColor);

    ushort MainIndex { get; }

    ushort SubIndex { get; }

    bool IsSubItem { get; }

    /// <summary> Liefert eine Referenz auf die enthaltende Tabelle </summary>
    [CanBeNull]
    ITableRefColor Table { get; }

    TableColorTypes ColorType { get; }

    #region Member
    [NotNull]
    DataColor ItemColor { get; set; }
    [NotNull]
    string Description { get; set; }
    #endregion
}
