/*
 * Numbered from one, so a default value of zero matches no member.
 */
namespace Phx.Components.UI.GksViews.Common.Adorners;

public enum BorderVisibilityState : int
{
    None = 1,
    Highlighted,
    Selected,
}
