/*
 * Scroll directions passed to TransformationHandler by the wheel behaviour.
 */
namespace Phx.Components.UI.FabricView.ViewModels.Modules
{
    public enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }

}
