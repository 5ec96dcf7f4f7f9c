namespace Phx.Components.UI.VmControls.Common.ColorSelection.YarnCarrier;

/// <summary>
/// Lists all yarn carrier orders
/// </summary>
public enum YarnCarrierOrder
{
    /// <summary>
    /// First yarncarrier order
    /// </summary>
    First,

    /// <summary>
    /// Second yarncarrier order
    /// </summary>
    Second,

    /// <summary>
    /// Third yarncarrier order
    /// </summary>
    Third,

    /// <summary>
    /// Fourth yarncarrier order
    /// </summary>
    Fourth
}
