using System;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Encapsulation of PSY_EM_MARKIERUNG data item.
	/// </summary>
	public interface ITableItemRefFormMarks : ITableItemRefBase, IDataContractRef
	{
		/// <summary>
		/// Event is fired on changing any of any item properties.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefFormMarksProperties>> TableItemChanged;

		/// <summary>
		/// PhxClone interface method implementation. Creates a copy of the object.
		/// </summary>
		/// <returns> Returns a copy of the object.</returns>
		[NotNull]
		ITableItemRefFormMarks PhxClone();

		/// <summary>
		/// GET reference to the table this element is included to. May be null.
		/// </summary>
		[CanBeNull]
		ITableRefFormMarks Table { get; }

		/// <summary>
		/// GET Id can be used by server as key.
		/// </summary>
		Guid Id { get; }

		/// <summary>
		/// GET/SET table row color.
		/// </summary>
		[NotNull]
		DataColor ItemColor { get; set; }

		/// <summary>
		/// GET/SET code of knitting element which should be used for marking.
		/// </summary>
		UnionKeKeyOrId KnittingElement { get; set; }

		/// <summary>
		/// GET/SET the code of PE which should be used for marking (combination of
		/// original values PAE Groesse, PAE Variante and PAE Col).
		/// </summary>
		UnionKeyOrId PatternElement { get; set; }

		/// <summary>
		/// GET/SET how should the marking be used. Left or right side (of graded shape).
		/// </summary>
		ShapeSideAnchor Anchor { get; set; }

		/// <summary>
		/// GET/SET offset in X direction.
		/// </summary>
		short OffsetX { get; set; }

		/// <summary>
		/// GET/SET offset in Y direction.
		/// </summary>
		short OffsetY { get; set; }

		/// <summary>
		/// GET/SET position of the mark in Z direction.
		/// </summary>
		ushort ZIndex { get; set; }
	}
}
