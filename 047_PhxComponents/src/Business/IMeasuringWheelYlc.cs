using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business
{
	/// <summary>
	/// This Interface has Methods to handle with Ylc/Ylae and Mw/Mwa
	/// </summary>
	[Singleton]
	[Guid("8E83A635-DB5A-46C5-AB5E-0D526214C255")]
	public interface IMeasuringWheelYlc
	{
		/// <summary>
		/// Update Dynamic Measureting Wheel
		/// This Method Adds new Measuring Wheel (nach XrgPayload)
		/// Modifies Existing Measuring Wheel
		/// </summary>
		void UpdateTableYarnMeasureWheel(IPatternProjectData patternProjectData);

		/// <summary>
		/// Remove Unused table items, so dynamic Measuring wheel delete method removes table items which are in no order
		/// </summary>
		void RemoveUnusedItemsInTableYarnMeasureWheel(IPatternProjectData patternProjectData);

		/// <summary>
		/// Sets Yarn to Measureing Wheel
		/// </summary>
		void SetYarnCarrierToMeasureWheel(IPatternProjectData patternProjectData, Key16 yarnCarrierKey, IOrderData order, byte yarnMeasureWheelNumber);
		/// <summary>
		/// Same as SetYarnCarrierToMeasureWheel, but the carrier is addressed by its ycu number.
		/// </summary>
		void SetYarnYcuCarrierToMeasureWheel(IPatternProjectData patternProjectData, byte ycuNumber, IOrderData order, byte yarnMeasureWheelNumber);

		/// <summary>
		/// Returns all Yarns of patternProjectData in Dictionary
		/// </summary>
		IReadOnlyDictionary<byte, IReadOnlyList<IMeasuringWheelYlcYarnDatas>> GetYarnTableDatas(IPatternProjectData patternProjectData);
		

	}

	/// <summary>
	/// Flat record describing one yarn assigned to a measuring wheel.
	/// </summary>
	public interface IMeasuringWheelYlcYarnDatas
	{
		/// <summary>
		/// Matches the byte key of the dictionary returned by GetYarnTableDatas.
		/// </summary>
		byte YarnMeasureWheelNumber { get; set; }
		ISinglePatternData SinglePattern { get; set; }
		Key16 YYarnCarrierKey { get; set; }
		string YarnCarrierSintralName { get; set; }
		Key16 YarnKey { get; set; }
		/// <summary>
		/// ThreadCount and ThreadsInYarn are separate fields and are not interchangeable.
		/// </summary>
		ushort ThreadCount { get; set; }
		string Description { get; set; }
		string YarnNumber { get; set; }
		YarnQualityUnit QualityUnit { get; set; }
		/// <summary>
		/// Quality is interpreted in the unit given by QualityUnit.
		/// </summary>
		double Quality { get; set; }
		int ThreadsInYarn { get; set; }
	}
}
