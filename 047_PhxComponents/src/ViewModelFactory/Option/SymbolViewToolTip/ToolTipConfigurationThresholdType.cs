/*
 * Two threshold references: stitch density or gauge.
 */
namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip
{
    public enum ToolTipConfigurationThresholdType
    {
                  StitchDensity,
      Gauge
    }
}
