/*
 * Three view orientations: front, back and left side.
 */
namespace Phx.Components.UI.FabricView.Common.Enums
{
    public enum RotationState
    {
        Front,
        Back,
        LeftSide
    }

}
