namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;

/// <summary>
/// Base of every table entry: key, kind, copying and comparing.
/// </summary>
public interface ITableItemRefBase : IDataContractRef, IPhxCloneable<ITableItemRefBase>, System.IComparable
{
    Key16 Key { get; set; }

    TableKind Kind { get; }

    /// <summary>
    /// Read-only flag with the same name as on the other entries.
    /// </summary>
    bool IsBare { get; }

    bool IsMarkedAsError { get; set; }
    /// <summary>
    /// Marks an entry that comes from a template.
    /// </summary>
    bool IsFromTemplate { get; set; }

    /// <summary> Liefert eine Referenz auf die enthaltende Tabelle </summary>
    [CanBeNull]
    ITableRefBase Table { get; }

    /// <summary>
    /// Compares values, not identity.
    /// </summary>
    bool IsEqual(ITableItemRefBase other);

    /// <summary> Prüft, ob das zu bearbeitende Objekt kopiert werden kann </summary>
    bool CanCopyTo([NotNull] ITableItemRefBase item);

    /// <summary>
    /// withKey false copies the values but keeps the target's key; call CanCopyTo before.
    /// </summary>
    void CopyTo([NotNull] ITableItemRefBase item, bool withKey = false);
}
