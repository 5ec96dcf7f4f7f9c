#nullable enable
using System;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Interface that describes the node carriage speed reference. 
	/// </summary>
	public partial interface ITableItemRefNodeCarriageSpeed : ITableItemRefNodeBase
    {
		/// <summary>
		/// Event appears, if the node carriage speed changed.
        /// </summary>
		event EventHandler<EventArgs<TableItemRefNodeCarriageSpeedProperties>>? NodeChanged;

		/// <summary>
		/// Copies this node's values onto the given target. The description flag defaults to true,
		/// so a caller that passes only the target gets the default behaviour for the description.
		/// </summary>
		void CopyTo(ITableItemRefNodeCarriageSpeed target, bool withEmptyDescription = true);
        /// <summary>
        /// This overload sits beside the base IsDifferentToMainNode and adds a flag for whether the
        /// comment takes part in the comparison.
        /// </summary>
        bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase, bool withComment);
		/// <summary>
		/// Compares with another node while leaving the description out. The argument is typed as
		/// the base node interface, so a node of another kind can be passed in.
		/// </summary>
		public bool IsEqualWithoutDescription(ITableItemRefNodeBase other);

		/// <summary>
		/// Gets or sets the speed in cycles per minute (together with a comment).
		/// </summary>
		ushort? Speed { get; set; }
	}
}
