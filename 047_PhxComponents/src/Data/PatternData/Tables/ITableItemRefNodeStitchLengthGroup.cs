#nullable enable
using System;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Interface that describes the node stitch length group reference. 
	/// </summary>
	public partial interface ITableItemRefNodeStitchLengthGroup : ITableItemRefNodeBase
    {
		/// <summary>
		/// Event appears, if the properties of the node changed.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefNodeStitchLengthGroupProperties>>? NodeChanged;

		/// <summary>
		/// Copies both correction values onto the target. The description flag defaults to true.
		/// </summary>
		void CopyTo(ITableItemRefNodeStitchLengthGroup target, bool withEmptyDescription = true);
        /// <summary>
        /// Compares NpCorrectionValue and MmCorrectionValue while ignoring the description.
        /// </summary>
        public bool IsEqualWithoutDescription(ITableItemRefNodeBase other);

		/// <summary>
		/// Gets or sets the np value - dn value (together with a comment).
		/// </summary>
		short? NpCorrectionValue { get; set; }

		/// <summary>
		/// Gets or sets the mm value - dn value (together with a comment).
		/// </summary>
		short? MmCorrectionValue { get; set; }
	}
}
