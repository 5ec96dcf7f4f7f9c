#nullable enable
using System;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Interface that describes the node yarn measure np reference. 
	/// </summary>
	public partial interface ITableItemRefNodeYarnMeasureNp : ITableItemRefNodeBase
	{
		/// <summary>
		/// Event appears, if the properties of the node changed.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefNodeYarnMeasureNpProperties>>? NodeChanged;

		/// <summary>
		/// This overload takes only the target, with no description flag. Description is marked
		/// obsolete on this node and is redeclared with new, so it hides the base member.
		/// </summary>
		void CopyTo(ITableItemRefNodeYarnMeasureNp target);

		/// <summary>
		/// Gets or sets the description(not supported).
		/// </summary>
		[ObsoleteAttribute("Wird an diesem Knoten nicht unterstützt")]
        new string Description { get; set; }

		/// <summary>
		/// Gets or sets the stitch length key for the front.
		/// </summary>
		Key16 StitchLengthKeyFront { get; set; }

		/// <summary>
		/// Gets or sets the stitch length key for the rear.
		/// </summary>
		Key16 StitchLengthKeyRear { get; set; }

		/// <summary>
		/// Gets or sets the wheel number.
		/// </summary>
		byte WheelNumber { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is active.
		/// </summary>
		bool IsActive { get; set; }
	}
}
