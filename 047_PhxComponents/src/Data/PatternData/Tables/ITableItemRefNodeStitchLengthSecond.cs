#nullable enable
using System;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Interface that describes the node stitch length second reference. 
	/// </summary>
	public partial interface ITableItemRefNodeStitchLengthSecond : ITableItemRefNodeBase
	{
		/// <summary>
		/// Event appears, if the properties of the node changed.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefNodeStitchLengthSecondProperties>>? NodeChanged;

		/// <summary>
		/// The description flag defaults to true. This node declares no comparison of its own
		/// beyond the base IsEqual and IsDifferentToMainNode.
		/// </summary>
		void CopyTo(ITableItemRefNodeStitchLengthSecond target, bool withEmptyDescription = true);

		/// <summary>
		/// Gets or sets the stitch length second.
		/// </summary>
		short? Value { get; set; }
	}
}
