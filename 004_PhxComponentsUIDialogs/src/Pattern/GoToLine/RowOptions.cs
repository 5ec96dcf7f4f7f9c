/*
 * Defines five row kinds, numbered 0 to 4 in declaration order.
 */
namespace Phx.Components.UI.Dialogs.Pattern.GoToLine
{
    public enum RowOptions { Pattern, Technic, RowId, Jacquard, Sintral }
}
