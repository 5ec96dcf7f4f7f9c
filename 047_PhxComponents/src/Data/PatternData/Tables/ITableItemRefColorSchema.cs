using System;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Yarn;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Encapsulation of PSY_FARB_SCHEMA data item.
	/// </summary>
	public interface ITableItemRefColorSchema : ITableItemRefBase, IDataContractRef
	{
		/// <summary>
		/// Event is fired on changing any of any item properties.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefColorSchemaProperties>> TableItemChanged;

		/// <summary>
		/// PhxClone interface method implementation. Creates a copy of the object.
		/// </summary>
		/// <returns> Returns a copy of the object.</returns>
		[NotNull]
		ITableItemRefColorSchema PhxClone();

		/// <summary>
		/// The table this scheme row belongs to. May be null when the row is detached, so check it
		/// before navigating to sibling rows.
		/// </summary>
		[CanBeNull]
		ITableRefColorSchema Table { get; }

		/// <summary>
		/// GET/SET the <see cref="YarnId"/>.
		/// </summary>
		[Obsolete("Use YarnKey")]
		YarnId Yarn { get; set; }

		/// <summary>
		/// GET/SET the <see cref="YarnKey"/>.
		/// </summary>
		YarnKey YarnKey { get; set; }

		/// <summary>
		/// Get / set the possibility to use this colour scheme item as ground colour.
		/// </summary>
		bool CanBeUsedAsGroundColor { get; set; }

		/// <summary>
		/// Get / set the possibility to use this colour scheme item as intarsia colour.
		/// </summary>
		bool CanBeUsedAsSecondColor { get; set; }

		/// <summary>
		/// GET/SET Items of <see cref="Yarn"/> which no be combined.
		/// </summary>
		[NotNull]
		Key16[] SchemaItemKeysNotCombinable { get; set; }
	}
}
