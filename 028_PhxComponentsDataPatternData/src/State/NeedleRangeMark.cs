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

[M1PlusExport(OwnerMetaModuleType = M1PlusExportOwner.Domain), M1PlusImport] // also native for Method1.lib
[EnumNativeExport]
public enum NeedleRangeMark : byte
{
	Empty = 0,
	None = Empty,
	StartRange = 1,
	RepeatRange1 = 2,
	RepeatRange2 = 3,
	EndRange = 4,
	ChangeNeedleActionStart = 5,
	OccupancyGroup1 = 6,
	OccupancyGroup2 = 7,
	ChangeNeedleActionEnd = 8
}
