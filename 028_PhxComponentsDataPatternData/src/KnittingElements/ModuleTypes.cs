using System.Diagnostics.CodeAnalysis;


namespace Phx.Components.Data.PatternData.KnittingElements;

/// <summary>
/// Byte-backed and exported natively, so the numbering is fixed from Undefined = 0 onwards.
/// </summary>
[M1PlusImport]
[EnumNativeExport]
public enum ModuleTypes : byte
{
    Undefined,
    DrawingModule,
    TechnicModule,

    [Obsolete("Entfällt hier (hier nur Module-Typen, Enum wird bald umbenannt in ModuleTypes, Strickelemente sind unter KnittingElementTypes definiert)")]
    ColorArrangement = 3, // in neuer KP-kan.dll bereits in neuem Enum enthalten, in Altsystemen kann dieser Wert noch für ModuleArrangements so vorhanden sind
    [Obsolete("Entfällt hier (hier nur Module-Typen, Enum wird bald umbenannt in ModuleTypes, Strickelemente sind unter KnittingElementTypes definiert)")]
    ModuleArrangement,
    StartElement,
    NarrowingFormModule,
    MultiNarrowingFormModule,
    WideningFormModule,
    MultiWideningFormModule,
    BindOffFormModule,
    TechnicFormModule,
    JacquardElement,
    DesignTechnicModule,

    [Obsolete("Entfällt hier (hier nur Module-Typen, Enum wird bald umbenannt in ModuleTypes, Strickelemente sind unter KnittingElementTypes definiert)")]
    PatternElement,

    // Nicht zum Anzeigen von Modules im prodCAD verwenden, daher InternalUsageOnly
    [InternalUsageOnly("Verwendet für MCJacquard Stufe 2 (nicht für den Anwender sichtbare bzw. editierbare Module")]
    JacquardSymbol,
}
