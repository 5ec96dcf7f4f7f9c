/*
 * Names the changed setting in PropertyChangedEvent, one per settable configuration property.
 */
namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip
{
    public enum ToolTipConfigurationViewModelProperties
    {
        Name,
        ThresholdNumeric,
        ThresholdReferenceType,
        ThresholdStitch,
        TitleType,
        Unit,
    }
}
