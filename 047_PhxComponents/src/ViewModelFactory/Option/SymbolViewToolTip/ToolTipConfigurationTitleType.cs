/*
 * Tooltip title styles: none, text, or symbol.
 */
namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip
{
    public enum ToolTipConfigurationTitleType
    {
        None,
        Text,
        Symbol
    }
}
