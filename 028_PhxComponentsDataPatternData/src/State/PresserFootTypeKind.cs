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
/// We need different presserfoot types in the technic, so we can have less results with different switching
/// during optimization of languages, so that we take less fingerabdruecke of x-row cad calls.
/// </summary>
[M1PlusExport(OwnerMetaModuleType = M1PlusExportOwner.Domain), M1PlusImport] // also native for Method1.lib
[EnumNativeExport]
public enum PresserFootTypeKind
{
	Undefined = 0,
	Type1 = 1,
	Type2 = 2,
	Type3A = 3,
	Type3B = 4,
	Type10 = 7,
	Type3AB = 100
}
