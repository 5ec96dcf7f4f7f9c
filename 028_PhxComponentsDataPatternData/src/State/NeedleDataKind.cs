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
/// Selects which set of constituents and up-to-date cached properties are allowed to be loaded or saved into
/// setters for NeedleData values, i.e. this value can say e.g. IF you can work with these values,
/// so our value SymbolId | NeedleActionsFront means 'If Symbol is set, you must explicitly tell 
/// CAD to read or write the needle action array separately, because we do not load other arrays and their
/// dependant constituents etc. if you do not explicitly ask for all properties. 
///
/// Without any flag set, no data can be loaded from 'somewhere/undefined/need define', so use the 'None' for
/// non-root Methods like GetPrintItemKind and use 'HeadPattern' or 'AuxPattern' for root operations like
/// GetMemorySize.
///
/// GetNeedleDataKinds computes the default values of your selection. If you determine the value by yourself - non root -
/// use the 'None' value to indicate 'll values are cached and can be loaded / saved. If you determine the value yourself - 
/// root - use the 'HeadPattern' or 'AuxPattern' values to indicate 'll values are cached and can be loaded / saved. In your 
/// setter-call you can lateron add flags to load and save additional data from your charges.
/// </summary>
[M1PlusExport(OwnerMetaModuleType = M1PlusExportOwner.Domain)] // also native for Method1.lib
[Flags, EnumNativeExport]
public enum NeedleDataKind : long
{
    SymbolId = 1 << 0,

    ColorIndexFront = 1 << 1,

    ColorIndexRear =  1 << 2,

    NeedleActionFront = 1 << 3,

    NeedleActionRear = 1 << 4,

    KeKey = 1 << 5,

    StitchLengthIndexFront = 1 << 6,

    StitchLengthIndexRear = 1 << 7,

    StitchLengthSecondFront = 1 << 8,

    StitchLengthSecondRear = 1 << 9,

    KeOffsetX = 1 << 10,

    KeOffsetY = 1 << 11,

    NeedleAllocationFront = 1 << 12,

    FormModuleKey = 1 << 13,

    FormModuleKeyL1 = 1 << 14,

    FormFlags = 1 << 15,

    FormFlagsL1 = 1 << 16,

    TransferBlocking = 1 << 17,

    TechnicInsertion = 1 << 18,

    FormBorderColorKey = 1 << 19,

    ExpandFlags = 1 << 20,

	VisualSymbol = 1 << 21,

    Selection = 1 << 22,

    NeedleAllocationRear = 1 << 23,

    NeedleAllocationAuxFront = 1 << 24,

    NeedleAllocationAuxRear = 1 << 25,

    SourceRow = 1 << 26,

	SourceNeedle = 1 << 27,

	Transparency = 1 << 28,
    
    ShapeLineKeyLeft = 1 << 29,
    
    ShapeLineKeyRight = 1 << 30,
    
    ShapeLineKeyTop = (long)1 << 31,
    
    ShapeLineKeyBottom = (long)1 << 32,
    
    YarnArea = (long)1 << 33,
    
    DesignVisualRow = (long)1 << 34,
    
    NeedleRangeMarks = (long)1 << 35,
    
    CaOffsetX = (long)1 << 36,
    
    FormFadeoutKey = (long)1 << 37,
    
    
	ProtectionFlag = (long)1 << 38,
	
	ChangedFlag = (long)1 << 39,
    
    JacquardKey = (long)1 << 40,
    
    FormMarkKey = (long)1 << 41,
    
    YcDefinitionColorKeyFront = (long)1 << 42,
    
    YcDefinitionColorKeyRear = (long)1 << 43,
    
    CaOffsetY = (long)1 << 44,
    
    FormReferenceKey = (long)1 << 45,
    
    WarpYcColorKey = (long)1 << 46,
    
    WarpRotation = (long)1 << 47,
    
	SelectionSearchResult = (long)1 << 48,
	
	SelectionSearchHit = (long)1 << 49,
	
	DeleteFlags = (long)1 << 50,
	
	SystemModificationFront = (long)1 << 51,
	
	SystemModificationRear = (long)1 << 52,
	
	RowLayer = (long)1 << 53,

    FormPieceSeparation = (long)1L << 54,
	
	Distortions = (long)1L << 55
}
