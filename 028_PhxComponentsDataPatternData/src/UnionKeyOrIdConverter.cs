namespace Phx.Components.Data.PatternData;

/// <summary>
/// Written from its callers (no file held it): turns a pattern element's key or id into the
/// knitting element form that the knitting action selectors and fill/fade-out fields hold, and
/// back. A key stays a key and an id an id; the knitting element form's technology, layer and
/// mirror are not set (a pattern element has none) and are dropped on the way back.
/// </summary>
public static class UnionKeyOrIdConverter
{
    public static UnionKeKeyOrId ConvertPatternElementKeyOrId(this UnionKeyOrId patternElementKeyOrId)
    {
        return patternElementKeyOrId.IsKey
                   ? new UnionKeKeyOrId(patternElementKeyOrId.Key)
                   : new UnionKeKeyOrId(patternElementKeyOrId.Id);
    }

    public static UnionKeyOrId ConvertKeKeyOrIdToPatternElementKeyOrId(this UnionKeKeyOrId keKeyOrId)
    {
        return keKeyOrId.IsKey
                   ? new UnionKeyOrId(keKeyOrId.Key)
                   : new UnionKeyOrId(keKeyOrId.Id);
    }
}
