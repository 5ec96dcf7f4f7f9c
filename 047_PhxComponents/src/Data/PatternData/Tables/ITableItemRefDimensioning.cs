using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Pattern;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Encapsulation of a dimensioning row for a fabric piece. MeasurementKey and FormulaKey are
	/// both nullable, so either or neither may be set; consumers must handle both being null. The
	/// row holds two separate collections, size-specific data and concrete data. Each has its own
	/// factory, add, remove and clear members and its own change event, so a change in one
	/// collection does not raise the other collection's event.
	/// </summary>
	public interface ITableItemRefDimensioning
		: ITableItemRefBase,
			IDataContractRef
	{
		/// <summary>
		/// Event is fired on changing any of any item properties.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefDimensioningProperties>> TableItemChanged;
		
		/// <summary>
		/// Event is fired on changing the size specific dimensioning data collection
		/// </summary>
		event EventHandler<EventArgs<SizeSpecificDimensioningDataChangeType, ISizeSpecificDimensioningData>>
			SizeSpecificDimensioningDataCollectionChanged;

		/// <summary>
		/// Event is fired on changing the concrete dimensioning data collection
		/// </summary>
		event EventHandler<EventArgs<ConcreteDimensioningDataChangeType, IConcreteDimensioningData>>
			ConcreteDimensioningDataCollectionChanged;

		/// <summary>
		/// PhxClone interface method implementation. Creates a copy of the object.
		/// </summary>
		/// <returns> Returns a copy of the object.</returns>
		[NotNull]
		ITableItemRefDimensioning PhxClone();

		/// <summary>
		/// GET/SET the Key of the piece (table control) to knit.
		/// </summary>
		Key16 FabricPieceKey { get; set; }

		/// <summary>
		/// GET/SET if the start gradingpoint is horizontal.
		/// </summary>
		bool IsHorizontal { get; set; }

		/// <summary>
		/// GET/SET the measuremnt key of the item.
		/// </summary>
		Key16? MeasurementKey { get; set; }

		/// <summary>
		/// GET/SET the formula key of the item.
		/// </summary>
		Key16? FormulaKey { get; set; }

		/// <summary>
		/// GET/SET the id of the shape type control.
		/// </summary>
		Guid ShapeTypeControlId { get; set; }

		// size specific dimensioning data

		/// <summary>
		/// GET all items of SizeSpecificDimensioningDataCollection.
		/// </summary>
		[NotNull]
		IReadOnlyList<ISizeSpecificDimensioningData> SizeSpecificDimensioningDataCollection { get; }

		/// <summary>
		/// Factory method to create the item.
		/// </summary>
		/// <returns>Created new item. Must not be null.</returns>
		[NotNull]
		ISizeSpecificDimensioningData CreateSizeSpecificDimensioningData();

		/// <summary>
		/// Adds the given item to SizeSpecificDimensioningDataCollection data.
		/// </summary>
		/// <param name="value">The item to add.</param>
		void AddSizeSpecificDimensioningData([NotNull] ISizeSpecificDimensioningData value);

		/// <summary>
		/// Removes the given item from SizeSpecificDimensioningDataCollection data.
		/// </summary>
		/// <param name="value">The item to remove.</param>
		/// <returns>A value indicating whether the item was removed or not.</returns>
		bool RemoveSizeSpecificDimensioningData([NotNull] ISizeSpecificDimensioningData value);

		/// <summary>
		/// Removes all items from SizeSpecificDimensioningCollection.
		/// </summary>
		void ClearAllSizeSpecificDimensioningData();

		// concrete dimensioning data

		/// <summary>
		/// GET all items of ConcreteDimensioningDataCollection.
		/// </summary>
		[NotNull]
		IReadOnlyList<IConcreteDimensioningData> ConcreteDimensioningDataCollection { get; }

		/// <summary>
		/// Factory method to create the item.
		/// </summary>
		/// <returns>Created new item. Must not be null.</returns>
		[NotNull]
		IConcreteDimensioningData CreateConcreteDimensioningData();

		/// <summary>
		/// Adds the given item to ConcreteDimensioningDataCollection data.
		/// </summary>
		/// <param name="value">The item to add.</param>
		void AddConcreteDimensioningData([NotNull] IConcreteDimensioningData value);

		/// <summary>
		/// Removes the given item from ConcreteDimensioningDataCollection data.
		/// </summary>
		/// <param name="value">The item to remove.</param>
		/// <returns>A value indicating whether the item was removed or not.</returns>
		bool RemoveConcreteDimensioningData([NotNull] IConcreteDimensioningData value);

		/// <summary>
		/// Removes all items from ConcreteDimensioningData.
		/// </summary>
		void ClearAllConcreteDimensioningData();
	}
}
