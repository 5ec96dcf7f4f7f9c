
/*
 * Byte-sized knitting element kinds; Undefined is zero and so the default.
 */
namespace Phx.Components.Data.PatternData.KnittingElements;

[M1PlusImport]
[EnumNativeExport]
public enum KnittingElementTypes : byte
{
    Undefined,
    Module,
    ColorArrangement,
    ModuleArrangement,
    PatternElement
}
