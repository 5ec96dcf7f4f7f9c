
/*
 * Defines three byte-backed placement kinds, valued 0 to 2.
 */
namespace Phx.Components.UI.Dialogs.Shape.AssignKwShapes
{
    public enum LayerPlacementInfos : byte
    {
        L0DifferentL1,
        L0L1LeftFold,
        L0L1RightFold
    }
}
