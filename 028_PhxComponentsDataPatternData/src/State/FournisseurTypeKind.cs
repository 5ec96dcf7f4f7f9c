
/*
 * Types T1 to T4 are numbered 1 to 4; zero names no member.
 */
namespace Phx.Components.Data.PatternData.State;

[M1PlusImport]
[EnumNativeExport]
public enum FournisseurTypeKind
{
    T1 = 1,
    T2,
    T3,
    T4,
}
