/*
 * Chooses automatic or manual yarn rotation; Automatic is zero and so the default.
 */
namespace Phx.Components.Data.PatternData.Yarn
{
    [EnumNativeExport(true)]
    public enum YarnRotationModel
    {
        Automatic = 0,
        Manual = 1
    }
}
