/*
 * Builds a symmetric compatibility table between YcType values from the JSON machine database and
 * hands it out read-only. The constructor fills every pair of types from TableYcType with
 * NotCompatible, then raises the pairs named in TableYcCompatible in both directions. Load and
 * Save do nothing, so the table comes only from the JSON constructor or from CopyTo.
 */
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.PatternData.Machine;

// ------------------------------------------------------------------------------
// Stammdaten für Attribute IMcAttribYcCompatible
// ------------------------------------------------------------------------------
internal class McAttribYcCompatible : IMcAttribYcCompatible
{
    private readonly Dictionary<YcType, Dictionary<YcType, YcCompatibility>> ycCompatibleTypeMapping = [];

    public McAttribYcCompatible()
    {
    }

    public McAttribYcCompatible(JsonMcDbReader jsonMcDb)
    {
        var jsonMachine = jsonMcDb.Stollmachine.YcTypes;
        JsonTableYcType tableYcType = jsonMcDb.DalranixTables.TableYcType;
        JsonTableYcCompatible tableYcCompatible = jsonMcDb.DalranixTables.TableYcCompatible;
        // A type listed twice resets its row and refills it with the same NotCompatible entries,
        // so duplicates change nothing.
        List<int> validTypes = [];
        foreach (var tableYcTypeItem in tableYcType.YcTypes)
        {
            validTypes.Add((int)McAttribUtil.GetYcTypeID(tableYcTypeItem.Type));
        }
        foreach (var type1 in validTypes)
        {
            YcType type1ID = (YcType)type1;
            ycCompatibleTypeMapping[type1ID] = [];
            foreach (var type2 in validTypes)
            {
                YcType type2ID = (YcType)type2;
                ycCompatibleTypeMapping[type1ID][type2ID] = YcCompatibility.NotCompatible;
            }
        }
        // Each entry sets both [a][b] and [b][a]; for example, (A, B, "Not_Same_Track") gives
        // MachineCompatible both ways. Any other string leaves NotCompatible, and a type absent
        // from TableYcType throws KeyNotFoundException.
        foreach (var tableYcCompatibleItem in tableYcCompatible.CompatibleList)
        {
            var type1ID = McAttribUtil.GetYcTypeID(tableYcCompatibleItem.Type1);
            var type2ID = McAttribUtil.GetYcTypeID(tableYcCompatibleItem.Type2);
            switch (tableYcCompatibleItem.Compatible)
            {
                case "Compatible":
                    ycCompatibleTypeMapping[type1ID][type2ID] = YcCompatibility.FullCompatible;
                    ycCompatibleTypeMapping[type2ID][type1ID] = YcCompatibility.FullCompatible;
                    break;
                case "Not_Same_Track":
                    ycCompatibleTypeMapping[type1ID][type2ID] = YcCompatibility.MachineCompatible;
                    ycCompatibleTypeMapping[type2ID][type1ID] = YcCompatibility.MachineCompatible;
                    break;
            }
        }
        // Runs last, so it overrides whatever the table set. It needs InlayThreadQw to be among
        // the listed types.
        ycCompatibleTypeMapping[YcType.InlayThreadQw][YcType.InlayThreadQw] = YcCompatibility.FullCompatible;
    }

    /// <summary>交換部品の持ち替えタイプによるセット可否テーブル</summary>
    /// <remarks>第1キーは自ノードのタイプ、第2キーは隣合ったノードのタイプで参照</remarks>
    public IReadOnlyDictionary<YcType, IReadOnlyDictionary<YcType, YcCompatibility>> YcCompatibleTypeMapping
    {
        // A new outer dictionary is built on each call, but the inner values are read-only views
        // over the stored rows, not copies.
        get
        {
            Dictionary<YcType, IReadOnlyDictionary<YcType, YcCompatibility>> copy = [];
            foreach (KeyValuePair<YcType, Dictionary<YcType, YcCompatibility>> type1Mapping in ycCompatibleTypeMapping)
            {
                IReadOnlyDictionary<YcType, YcCompatibility> type2Mapping = type1Mapping.Value.AsReadOnly();
                copy[type1Mapping.Key] = type2Mapping;
            }
            return copy;
        }
    }

    /// <param name="destination">nullable</param>
    public void CopyTo(IMcAttribYcCompatible? destination)
    {
        if (destination is null)
            return;
        McAttribYcCompatible d = (McAttribYcCompatible)destination;
        foreach (var kvpFirstType in ycCompatibleTypeMapping)
        {
            // Add throws if the destination already holds a first key. ToDictionary gives the
            // destination its own rows.
            d.ycCompatibleTypeMapping.Add(kvpFirstType.Key, kvpFirstType.Value.ToDictionary(e => e.Key, e => e.Value));
        }
    }

    /// <summary>
    /// Nothing is read, so loading keeps whatever the instance already holds.
    /// </summary>
    public bool Load(YElement node)
    {
        return true;
    }

    public YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        return null;
    }
}
