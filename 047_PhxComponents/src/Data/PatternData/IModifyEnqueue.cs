/*
 * Collects changes that data contracts report: one parameterless modified flag, and for each kind
 * of reference an update that carries the old value, the new value and the reporting contract.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;

namespace Phx.Components.Data.PatternData;

public interface IModifyEnqueue
{
    void SetModified();

    void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source);

    void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source);

    void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source);

    void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source);

    void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source);

    /// <summary>
    /// Unlike the other updates, table keys come with the kind of table they refer to.
    /// </summary>
    void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source);
}
