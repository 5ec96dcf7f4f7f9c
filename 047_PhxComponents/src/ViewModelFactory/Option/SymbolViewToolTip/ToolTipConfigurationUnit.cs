/*
 * Measurement system for tooltip values: metric or imperial.
 */
namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip
{
    public enum ToolTipConfigurationUnit
    {
        Metric,
        Imperial
    }
}
