using System;
using System.Collections.Generic;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Yarn;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Encapsulation of PSY_RGB_KOMB data item.
	/// </summary>
	public interface ITableItemRefColorCombination
		: ITableItemRefBase,
			IDataContractRef
	{
		/// <summary>
		/// Event is fired on changing any of any item properties.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefColorCombinationProperties>> TableItemChanged;

		/// <summary>
		/// Event is fired on changing a content of ColorCombinations collection.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefColorCombinationsChangeKind, Key16>>
			ColorCombinationsCollectionChanged;

		/// <summary>
		/// Returns a new item of the same row type; the [NotNull] contract means callers never need
		/// a null check on the result.
		/// </summary>
		[NotNull]
		ITableItemRefColorCombination PhxClone();

		/// <summary>
		/// The table this row belongs to. May be null while the row is not part of any table.
		/// </summary>
		[CanBeNull]
		ITableRefColorCombination Table { get; }

		/// <summary>
		/// GET/SET the Description.
		/// </summary>
		[NotNull]
		string Description { get; set; }

		/// <summary>
		/// GET/SET the Rating.
		/// </summary>
		ushort Rating { get; set; }

		/// <summary>
		/// Add a yarn color combination.
		/// </summary>
		/// <param name="newItem">New item to add. Must not be null and Key must be defined.</param>
		/// <returns>True if item was added, false otherwise.</returns>
		bool Add(YarnColorCombinationItem newItem);

		/// <summary>
		/// Removes a yarn color combination item.
		/// </summary>
		/// <param name="item">removed item. Must not be null.</param>
		void Remove(YarnColorCombinationItem item);

		/// <summary>
		/// Removes a yarn color combination item.
		/// </summary>
		/// <param name="yarnColorKey">removed key.</param>
		void Remove(Key16 yarnColorKey);

		/// <summary>
		/// Gets or sets an <see cref="YarnColorCombinationItem"/> for
		/// the given <see cref="YarnColorKey"/>.
		/// </summary>
		/// <value>The value.</value>
		YarnColorCombinationItem this[Key16 yarnColorKey] { get; set; }

		/// <summary>
		/// GET all items.
		/// </summary>
		IReadOnlyList<YarnColorCombinationItem> Items { get; }
	}
}
