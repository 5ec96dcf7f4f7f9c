namespace Phx.Components.UI.VmControls.Common.StartConfig
{
    /// <summary>
    /// <see cref="DistanceTableKind"/> kind containing narrowing and widening.
    /// </summary>
    public enum DistanceTableKind
    {
        /// <summary>
        /// Narrowing attribute of the distance table.
        /// </summary>
        Narrowing,

        /// <summary>
        /// Widening attribute of the distance table
        /// </summary>
        Widening
    }
}
