/*
 * Clamp opening: automatic is 0, and opening after rows is 1.
 */
namespace Phx.Components.Data.PatternData.Tables;

[M1PlusImport]
public enum ClampOpen
{
    Automatic = 0,
    ClampOpenAfterRows = 1,
}
