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

[EnumNativeExport]
public enum NeedleTransparency : byte
{
	InsideForm = 0,
	Fixed = 1,
	Dynamic = 2,
	OutsideForm = 3,
	DeleteTransparency = 4,
	/// <summary>A needle of a copied selection that was not selected: CopySelection marks it so the copy passes over it.</summary>
	TransparentForStatistic = 5,
	/// <summary>A needle the merged rastered and overlay form lets through: an overlay or form action or colour other than plain knitting sits on it.</summary>
	AllTransparent = 6,
	/// <summary>The default transparency of a merged rastered and overlay form state when forms are used: needles no form touches.</summary>
	ControlNeedleAflJ = 7,
	/// <summary>A needle the design filter leaves out: it does not knit in the next row (put).</summary>
	NotKnitNextRowPut = 8,
	/// <summary>A needle a repetition element copies from its repeat ranges: shown and knitted as the source needle is.</summary>
	Auto = 9,
	/// <summary>A needle of a repeat range in a fabric pattern that carries no symbol: the element lets the pattern below through.</summary>
	Transparent = 10,
	/// <summary>A needle of a repetition element that no repeat range covers: the element leaves it out entirely.</summary>
	FullyTransparent = 11,
	/// <summary>No transparency read: the raster views' form lookup at a position outside the state, and the pick's form data before it reads one.</summary>
	NoTransparency = 12,
	/// <summary>A needle an imported image marks with the no-action colour: it has no needle action.</summary>
	NoAction = 13,
}
