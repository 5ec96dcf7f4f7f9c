/*
 * Shared string markers held in public static fields of an internal class, so code in the same
 * assembly can read or reassign them.
 */
namespace Phx.Components.ViewModelFactory.Base.Table.TableItem;

internal static class StaticTableItem
{
    public static string DirectValueString = "D";

    public static string UndefinedIndex = "?";

    // -----------------------------
    public static string YpiTypeQ = "Q";

    public static string CarriageSpeedTypeMSEC0 = "MSEC0";

    public static string CarriageSpeedTypeMSEC1 = "MSEC1";
}
