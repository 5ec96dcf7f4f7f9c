/*
 * Names the changed setting in PropertyChangedEvent: four switches, then the current
 * configuration.
 */
namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip
{
    public enum SymbolViewToolTipOptionProperties
    {
        IsSymbolViewToolTipActive,
        IsKnittingElementPreviewActive,
        IsSymbolViewControlDataToolTipActive,
        IsControlDataKnittingElementPreviewActive,
        CurrentToolTipConfiguration,
    }
}
