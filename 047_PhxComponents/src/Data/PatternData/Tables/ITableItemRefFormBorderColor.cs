using System;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Encapsulation of a form border colour row describing the fadeout at a form border. Front and
	/// rear stitch lengths are kept as separate keys, one per knitting direction. Id is read-only
	/// and can be used by the server as the key of the row, so it must stay stable across clones
	/// that are meant to represent the same row.
	/// </summary>
	public interface ITableItemRefFormBorderColor : ITableItemRefBase, IDataContractRef
	{
		/// <summary>
		/// Event is fired on changing any of any item properties.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefFormBorderColorProperties>> TableItemChanged;

		/// <summary>
		/// PhxClone interface method implementation. Creates a copy of the object.
		/// </summary>
		/// <returns> Returns a copy of the object.</returns>
		[NotNull]
		ITableItemRefFormBorderColor PhxClone();

		/// <summary>
		/// GET reference to the table this element is included to. May be null.
		/// </summary>
		[CanBeNull]
		ITableRefFormBorderColor Table { get; }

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
		/// GET/SET the direction.
		/// </summary>
		DirectionType Direction { get; set; }

		/// <summary>
		/// GET/SET the NadelAktion code of fadeout is relevant.
		/// </summary>
		UnionKeKeyOrId FadeoutKnittingElementKeyOrId { get; set; }

		/// <summary>
		/// GET/SET the code of patten element. Combination of PAE code and Col (it is a combination
		/// of original values PAE Groesse, PAE Variante and PAE Col).
		/// </summary>
		UnionKeyOrId FadeoutPatternElementKeyOrId { get; set; }

		/// <summary>
		/// GET/SET the code of used knitting element for jacquard fadeout.
		/// </summary>
		UnionKeKeyOrId FadeoutJacquardKnittingElementKeyOrId { get; set; }

		/// <summary>
		/// GET/SET the number of stitches/width of jacquard fadeout.
		/// </summary>
		ushort FadeoutJacquardWidth { get; set; }

		/// <summary>
		/// GET/SET the stitch length for fadeout of FormBorder front knitting direction.
		/// </summary>
		Key16 StitchLengthKeyFront { get; set; }

		/// <summary>
		/// GET/SET the stitch length for fadeout of FormBorder rear knitting direction.
		/// </summary>
		Key16 StitchLengthKeyRear { get; set; }

		/// <summary>
		/// GET/SET the form piece to used by key.
		/// </summary>
		Key16 FormPieceKey { get; set; }
	}
}
