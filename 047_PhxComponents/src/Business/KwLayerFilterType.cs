namespace Phx.Components.Business
{
    /// <summary>
    /// All means no layer filter is applied.
    /// </summary>
    public enum KwLayerFilterType
    {
        All,
        L0,
        L1,
        C0,
        C1
    }
}
