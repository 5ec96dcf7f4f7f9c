using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Native;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the yarn carrier debug view of an order.
/// </summary>
public class OpenYcDebugViewParameter : OpenViewParameterBase
{
    /// <summary>
    /// The order whose yarn carriers are shown.
    /// </summary>
    public IOrderData OrderData { get; set; }

    /// <summary>
    /// The yarn carrier assignment the view shows.
    /// </summary>
    public IYcAssignment YcAssignment { get; set; }
}
