/*
 * Subclasses StatusBarButton without adding or overriding any member.
 */
namespace Phx.Components.UI.BasicControls.Controls;

public class ImageBrushesToggleButton : StatusBarButton
{
}
