/*
 * Fixed key values for row range marks, each written as 30000 plus an offset. Each group starts
 * with a Group member at a round offset (100, 110, 200, 300, 310 or 320), followed by its entries.
 * For example, FloatInAndLockInnerGroupLeft is 30000 + 111 = 30111.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum FixedDalranixRowRangeMarkKeyValues
{
	//Values in the range from 30000 up to 30999, except 30000 (reserved as artifical signal value)

	GroupYarnCarrierRight			= 30000 + 100,
	/// <summary>
	/// The right-side float entries 101 to 104 follow the same order as the left-side entries 111
	/// to 114.
	/// </summary>
	FloatInAndLockInnerGroupRight	= 30000 + 101,
	FloatInAndLockOuterGroupRight	= 30000 + 102,
	FloatOutAndLockInnerGroupRight	= 30000 + 103,
	FloatOutAndLockOuterGroupRight	= 30000 + 104,

	GroupYarnCarrierLeft			= 30000 + 110,
	FloatInAndLockInnerGroupLeft	= 30000 + 111,
	FloatInAndLockOuterGroupLeft	= 30000 + 112,
	FloatOutAndLockInnerGroupLeft	= 30000 + 113,
	FloatOutAndLockOuterGroupLeft	= 30000 + 114,

	GroupFastBindingOff				= 30000 + 200,
	FollowUpRacking					= 30000 + 201,
	RepetitionUntilVlVrMax			= 30000 + 202,
	WidthAdaption					= 30000 + 203,

	GroupDoubling					= 30000 + 300,
	NotInsertTransferRows			= 30000 + 301,
	KnitToInterspaceFromLeft		= 30000 + 302,
	KnitToInterspaceFromRight		= 30000 + 303,

	GroupLengthCompensation			= 30000 + 310,
	ResidualYarnRepeatingInsert		= 30000 + 311,
	KnitInSeparateRow				= 30000 + 312,

	GroupWaistbandHeight			= 30000 + 320,
	MinimumWaistbandHeight			= 30000 + 321,
}
