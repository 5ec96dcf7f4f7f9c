/*
 * Three tooltip item categories: needle data, control data, drawing.
 */
namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip
{
    public enum ToolTipConfigurationCategory
    {
        NeedleData,
        ControlData,
        Drawing
    }
}
