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

namespace Phx.Components.Data.PatternData.State
{
	/// <summary>
	/// Ranges of aux symbols.
	/// 
	/// Adapted to latest aux symbol definition. See GSR.
	/// 
	/// Hinweis: Die Definition der ersten, letzten Symbolen MUSS bei den Bereichgrenzen (FirstAuxSymbolNumber und LastAuxSymbolNumber)
	/// mit den neuen Defintionen ebennfalls angepasst werden!
	/// </summary>
	[M1PlusExport(OwnerMetaModuleType = M1PlusExportOwner.Domain)] // also native for Method1.lib
	public enum SymbolAuxRanges : short
	{
		/// <summary>
		/// First needle action symbol.
		/// </summary>
		FirstNeedleActionSymbol = 0,

		/// <summary>
		/// Last needle action symbol.
		/// </summary>
		LastNeedleActionSymbol = 999,

		/// <summary>
		/// First vector symbol.
		/// </summary>
		FirstAuxSymbolVector = 1000,

		/// <summary>
		/// Last vector symbol.
		/// </summary>
		LastAuxSymbolVector = 1499,

		/// <summary>
		/// First font symbol.
		/// </summary>
		FirstAuxSymbolFont = 1500,

		/// <summary>
		/// Last font symbol.
		/// </summary>
		LastAuxSymbolFont = 1755,

		/// <summary>
		/// First MES symbol
		/// </summary>
		FirstAuxSymbolAutomatic = 1800,

		/// <summary>
		/// Last MES symbol
		/// </summary>
		LastAuxSymbolAutomatic = 2299,

		/// <summary>
		/// First vector special symbol.
		/// </summary>
		FirstSpecialSymbolVector = 2300,

		/// <summary>
		/// Last vector special symbol.
		/// </summary>
		LastSpecialSymbolVector = 2799,
		
		/// <summary>
		/// First repetition width number.
		/// </summary>
		FirstRepetitionWidthNumber = 2601,

		/// <summary>
		/// Last repetition width number.
		/// </summary>
		LastRepetitionWidthNumber = 2699,

		/// <summary>
		/// First excess width number.
		/// </summary>
		FirstExcessWidthNumber = 2701,

		/// <summary>
		/// Last excess width number.
		/// </summary>
		LastExcessWidthNumber = 2799,

		/// <summary>
		/// First font special symbol
		/// </summary>
		FirstSpecialSymbolFont = 2800,

		/// <summary>
		/// Last font special symbol
		/// </summary>
		LastSpecialSymbolFont = 2999,

		/// <summary>
		/// First reference number of a form.
		/// </summary>
		FirstReferenceNumber = 3000,

		/// <summary>
		/// Last reference number of a form.
		/// </summary>
		LastReferenceNumber = 3999,

		/// <summary>
		/// First shape symbol.
		/// </summary>
		FirstShapeSymbolVector = 4000,

		/// <summary>
		/// Last shape symbol.
		/// </summary>
		LastShapeSymbolVector = 4099,

		/// <summary>
		/// First overlay symbol.
		/// </summary>
		FirstOverlaySymbolVector = 4100,
	
		/// <summary>
		/// Last overlay symbol.
		/// </summary>
		LastOverlaySymbolVector = 4199,

		/// <summary>
		/// The first piece number of CA
		/// </summary>
		FirstCaFormPieceNo = 4200,       

        /// <summary>
        /// The last piece number of CA.
        /// </summary>
        LastCaFormPieceNo = 4231,

		/// <summary>
		/// FirstReferenceNumberL0
		/// </summary>
		FirstReferenceNumberL0 = 5000,  

		/// <summary>
		/// LastReferenceNumberL0
		/// </summary>
		LastReferenceNumberL0 = 5999,  
		
		/// <summary>
		/// FirstReferenceNumberL1
		/// </summary>
		FirstReferenceNumberL1 = 6000,
		
		/// <summary>
		/// LastReferenceNumberL1
		/// </summary>
		LastReferenceNumberL1 = 6999,

		/// <summary>
		/// FirstAdditionalNumber
		/// </summary>
		FirstAdditionalNumber = 7000,

		/// <summary>
		/// LastAdditionalNumber
		/// </summary>
		LastAdditionalNumber = 7999,

		/// <summary>
		/// FirstIncrementReferenceNumber
		/// </summary>
		FirstIncrementReferenceNumber = 8000,
		/// <summary>
		/// LastIncrementReferenceNumber
		/// </summary>
		LastIncrementReferenceNumber = 8002,
		/// <summary>
		/// FirstIncrementReferenceNumberL0
		/// </summary>
		FirstIncrementReferenceNumberL0 = 8010,
		/// <summary>
		/// LastIncrementReferenceNumberL0
		/// </summary>
		LastIncrementReferenceNumberL0 = 8013,
		/// <summary>
		/// FirstIncrementReferenceNumberL1
		/// </summary>
		FirstIncrementReferenceNumberL1 = 8020,
		/// <summary>
		/// LastIncrementReferenceNumberL1
		/// </summary>
		LastIncrementReferenceNumberL1 = 8023,
		/// <summary>
		/// FirstAdditionalIncrementNumber
		/// </summary>
		FirstAdditionalIncrementNumber = 8030,
		/// <summary>
		/// LastAdditionalIncrementNumber
		/// </summary>
		LastAdditionalIncrementNumber = 8032,
		/// <summary>
		/// FirstAdditionalIncrementNumberL0
		/// </summary>
		FirstAdditionalIncrementNumberL0 = 8040,
		/// <summary>
		/// LastAdditionalIncrementNumberL0
		/// </summary>
		LastAdditionalIncrementNumberL0 = 8043,
		/// <summary>
		/// FirstAdditionalIncrementNumberL1
		/// </summary>
		FirstAdditionalIncrementNumberL1 = 8050,
		/// <summary>
		/// LastAdditionalIncrementNumberL1
		/// </summary>
		LastAdditionalIncrementNumberL1 = 8053,

		/// <summary>
		/// FirstAdditionalNumberL0
		/// </summary>
		FirstAdditionalNumberL0 = 9000,

		/// <summary>
		/// LastAdditionalNumberL0
		/// </summary>
		LastAdditionalNumberL0 = 9999,
		/// <summary>
		/// FirstAdditionalNumberL1
		/// </summary>
		FirstAdditionalNumberL1 = 10000,

		/// <summary>
		/// LastAdditionalNumberL1
		/// </summary>
		LastAdditionalNumberL1 = 10999,

		/// <summary>
		/// First needle action symbol to be used for view pattern operation.
		/// </summary>
		FirstViewRackingSymbol = 20000,

		/// <summary>
		/// Last needle action symbol to be used for view pattern operation.
		/// </summary>
		LastViewRackingSymbol = 20999
	}
}
