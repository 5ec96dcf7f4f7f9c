using System;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Encapsulation of PSY_EM_STK item.
	/// </summary>
	public interface ITableItemRefFormPiece : ITableItemRefBase, IDataContractRef
	{
		/// <summary>
		/// Event is fired on changing any of any item properties.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefFormPieceProperties>> TableItemChanged;

		/// <summary>
		/// PhxClone interface method implementation. Creates a copy of the object.
		/// </summary>
		/// <returns> Returns a copy of the object.</returns>
		[NotNull]
		ITableItemRefFormPiece PhxClone();

		/// <summary>
		/// GET reference to the table this element is included to. May be null.
		/// </summary>
		[CanBeNull]
		ITableRefFormPiece Table { get; }

		/// <summary>
		/// GET/SET table row color.
		/// </summary>
		[NotNull]
		DataColor ItemColor { get; set; }

		/// <summary>
		/// GET/SET Form piece name.
		/// </summary>
		[NotNull]
		string Name { get; set; }

		/// <summary>
		/// GET/SET Form piece number.
		/// </summary>
		byte CaFormPiece { get; set; }
	}
}
