/*
 * Defines the string keys that name where a document or table window opens, and maps the four
 * docked table positions onto a ToolItemDockSide.
 */
namespace Phx.Components.UI.ApplicationService.Services;

public static class DocumentWindowLayoutConstants
{
    public const string OpenPositionMainTab = "Main";
    public const string OpenPositionRightTab = "Right";
    public const string OpenPositionFloat = "Float";
    public const string OpenPositionTableRight = "TableRight";
    public const string OpenPositionTableLeft = "TableLeft";
    public const string OpenPositionTableTop = "TableTop";
    public const string OpenPositionTableBottom = "TableBottom";
    public const string OpenPositionTableFloat = "TableFloat";

    /// <summary>
    /// Only the TableRight, TableLeft, TableTop and TableBottom keys map to a side. Main, Right,
    /// Float, TableFloat, null and any other string give null, and matching is exact and
    /// case-sensitive, so "tableright" also gives null.
    /// </summary>
    public static ToolItemDockSide? ConvertOpenPositionToToolItemDockSide(string value)
    {
        return value switch
               {
                   OpenPositionTableRight => ToolItemDockSide.Right,
                   OpenPositionTableLeft => ToolItemDockSide.Left,
                   OpenPositionTableTop => ToolItemDockSide.Top,
                   OpenPositionTableBottom => ToolItemDockSide.Bottom,
                   _ => null,
               };
    }
}
