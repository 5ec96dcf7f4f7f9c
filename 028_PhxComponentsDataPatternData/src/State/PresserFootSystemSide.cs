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
/// Defines the usage of a presserfoot type on system side, only for XNT and later models.
/// </summary>
[M1PlusExport(OwnerMetaModuleType = M1PlusExportOwner.Domain), M1PlusImport] // also native for Method1.lib
[EnumNativeExport]
public enum PresserFootSystemSide
{
	/// <summary>
	/// Automatic decision of the side by calculation, depending on color, technique art and model type.
	/// </summary>
	Automatic = 0,
	/// <summary>
	/// The needles of the front needle bed may be selected.
	/// </summary>
	Front,
	/// <summary>
	/// The needles of the rear needle bed may be selected.
	/// </summary>
	Rear
}
