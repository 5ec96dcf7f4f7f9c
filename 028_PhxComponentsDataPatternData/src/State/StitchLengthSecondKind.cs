/*
 * Byte flags for a second stitch length; Valid and Delete may be set together.
 */
namespace Phx.Components.Data.PatternData.State
{
    [EnumNativeExport]
    [Flags]
    public enum StitchLengthSecondKind : byte
    {
        Empty = 0,
        Valid = 1,
        Delete = 2
    }
}
