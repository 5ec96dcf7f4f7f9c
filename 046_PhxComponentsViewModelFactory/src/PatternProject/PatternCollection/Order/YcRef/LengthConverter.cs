namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;

/// <summary>
/// The length unit factor the yarn carrier rows convert their 1/32-inch cabinet width with (declared
/// nowhere; its callers give 25.4 mm per inch). It stands in this namespace so that it does not clash
/// with System.Windows.LengthConverter, which the callers also import.
/// </summary>
internal static class LengthConverter
{
    public const double OneInchInMillimeter = 25.4;
}
