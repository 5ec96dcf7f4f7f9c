/*
 * Three layout kinds: current, default and custom, in that order.
 */
namespace Phx.Components.ViewModelFactory.Option.Layout.Enum
{
    public enum LayoutType
    {
        Current,
        Default,
        Custom,
    }
}
