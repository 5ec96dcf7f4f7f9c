using System;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Encapsulation of PSY_FOURNISSEURGROUP data item.
	/// </summary>
	public interface ITableItemRefFournisseurGroup
		: ITableItemRefBase,
			IDataContractRef
	{
		/// <summary>
		/// Event is fired on changing any of any item properties.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefFournisseurGroupProperties>> TableItemChanged;

		/// <summary>
		/// Returns a typed copy of this row; the result is never null.
		/// </summary>
		[NotNull]
		ITableItemRefFournisseurGroup PhxClone();

		/// <summary>
		/// The owning table. May be null while the row is detached.
		/// </summary>
		[CanBeNull]
		ITableRefFournisseurGroup Table { get; }

		/// <summary>
		/// GET/SET Model.
		/// </summary>
		FournisseurModel Model { get; set; }

		/// <summary>
		/// GET/SET IsUsed.
		/// </summary>
		bool IsUsed { get; set; }
	}
}
