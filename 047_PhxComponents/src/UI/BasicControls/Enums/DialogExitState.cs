/*
 * Two exit values, OK as 0 and Cancel as 1; every other name is an alias of one of them.
 */
namespace Phx.Components.UI.BasicControls.Enums
{
    public enum DialogExitState
    {
        OK,
        Cancel,
        Ok = OK,
        Success = OK,
        Positive = OK,
        Canceled = Cancel,
    }
}
