using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;

namespace Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// Opens the yarn carrier view of an order.
/// </summary>
public class OpenYarnCarrierViewParameter : OpenStateDataViewParameterBase
{
    /// <summary>
    /// The order whose yarn carriers the view shows.
    /// </summary>
    public IOrderDataViewModel OrderDataViewModel { get; set; }
}
