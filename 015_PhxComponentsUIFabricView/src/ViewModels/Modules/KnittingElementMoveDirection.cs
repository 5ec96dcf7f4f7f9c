/*
 * Axis limit for knitting element drags, chosen from the Shift and Ctrl keys.
 */
namespace Phx.Components.UI.FabricView.ViewModels.Modules
{
    public enum KnittingElementMoveDirection
    {
        XY,
        X,
        Y,
        Z
    }

}
