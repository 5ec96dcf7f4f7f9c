/*
 * Two ruler placements: Top is 0 and Left is 1.
 */
namespace Phx.Components.UI.BasicControls.Controls.PositionManagers
{
    public enum RulerPosition
    {
        Top,
        Left
    }
}
