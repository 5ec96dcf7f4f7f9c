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
/// Kind of on / off for S type presser foot, which can behave different depending on the row type.
/// </summary>
[M1PlusExport(OwnerMetaModuleType = M1PlusExportOwner.Domain), M1PlusImport] // also native for Method1.lib
[EnumNativeExport]
public enum PresserFootS
{
	/// <summary>
	/// Presser foot s has switched on.
	/// </summary>
	TypeSOn = 0,
	/// <summary>
	/// Presser foot s has switched on in a knitting row.
	/// </summary>
	TypeSOnInKnittingRow = 1,
	/// <summary>
	/// Presser foot s has switched on in a transfer row.
	/// </summary>
	TypeSOnInTransferRow = 2
}
