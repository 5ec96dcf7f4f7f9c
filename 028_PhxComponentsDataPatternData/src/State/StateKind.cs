using Phx.Platform.Serialization;

#if NET

using M1PlusExportAttribute = Phx.Platform.Serialization.M1PlusNativeExportAttribute;
using M1PlusImportAttribute = Phx.Platform.Serialization.M1PlusNativeImportAttribute;
using M1PlusExportOwner = Phx.Platform.Serialization.M1PlusNativeAttribute.MetaModuleType;

#else

using M1PlusExportAttribute = Phx.Platform.Serialization.M1PlusExportAttribute;
using M1PlusImportAttribute = Phx.Platform.Serialization.M1PlusImportAttribute;
using M1PlusExportOwner = Phx.Platform.Serialization.M1PlusAttribute.MetaModuleType;

#endif

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// LDV 36 StateKind und etabliert ein neues Attribut fuer
/// Baugruppen, welche Datenfluss-Onlinefaehig sind.
/// </summary>
[M1PlusExport(OwnerMetaModuleType = M1PlusExportOwner.Domain)] // also native for Method1.lib
[EnumNativeExport]
public enum StateKind
{
    Design,
    Expanded,
    Technic,
    KnittingElement,
    PatternElement,
    YarnCarrier,
    RecolorSlim,
    Overlay,
    ColorArrangement,
    ModuleArrangement,
    DesignFilter,
	RecolorDesign,
	PartialExpanded
}
