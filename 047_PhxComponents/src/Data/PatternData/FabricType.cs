namespace Phx.Components.Data.PatternData;

/// <summary>
/// Kind of fabric
/// </summary>
public enum FabricType
{
    /// <summary>
    /// FullyFashion is 0 and Kw is 1 by declaration order, so a default-initialized FabricType is
    /// FullyFashion.
    /// </summary>
    FullyFashion,
    Kw
}
