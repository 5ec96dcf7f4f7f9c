/*
 * The three tooltip configurations: Dot, Comma and Minus.
 */
namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip
{
    public enum ToolTipConfigurationType
    {
        Dot,
        Comma,
        Minus,
    }
}
