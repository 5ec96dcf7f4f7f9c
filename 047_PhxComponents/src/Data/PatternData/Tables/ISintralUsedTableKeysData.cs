namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;

using System.Collections.Generic;

/// <summary>
/// Table keys that are in use, grouped by table kind.
/// </summary>
public interface ISintralUsedTableKeysData : IDataContractRef
{
    /// <summary>
    /// Removes only the keys of the given kind.
    /// </summary>
    void Clear(TableKind kind);

    bool ContainsKey(TableKind kind);

    /// <summary> Enumerator </summary>
    [NotNull]
    IEnumerator<KeyValuePair<TableKind, Key16[]>> GetEnumerator();

    /// <summary> Zugriff mittels Property </summary>
    Key16[] this[TableKind kind] { [CanBeNull] get; [NotNull] set; }

    /// <summary> Hinzufügen eines Eintrags </summary>
    void Add(TableKind kind, Key16 key);
}
