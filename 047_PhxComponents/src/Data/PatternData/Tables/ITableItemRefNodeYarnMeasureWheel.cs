#nullable enable
using System;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Interface that describes the node yarn measure wheel reference. 
	/// </summary>
	public partial interface ITableItemRefNodeYarnMeasureWheel : ITableItemRefNodeBase
	{
		/// <summary>
		/// Event appears, if the properties of the node changed.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefNodeYarnMeasureWheelProperties>>? NodeChanged;

		/// <summary>
		/// This overload takes only the target, with no description flag. Correction is a short,
		/// yet it documents a range up to 65535, which is beyond short.
		/// </summary>
		void CopyTo(ITableItemRefNodeYarnMeasureWheel target);

		/// <summary>
		/// Gets or sets the Y-yarn carrier key (together with a comment).
		/// </summary>
		Key16 YYarnCarrierKey { get; set; }

		/// <summary>
		/// Gets or sets the YCU number (together with a comment). Possible range 0 to 15.
		/// </summary>
		byte YCUNumber { get; set; }

		/// <summary>
		/// Gets or sets the correction (together with a comment). Possible range 5 to 65535..
		/// </summary>
		short Correction { get; set; }
	}
}
