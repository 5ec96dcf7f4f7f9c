using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Pattern;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Encapsulation of a control dimensioning row between two grading points. StartGradingPointKey
	/// and EndGradingPointKey identify those points, and IsHorizontal tells which axis Offset,
	/// given in stitches, applies to. Per-size values live in a separate collection that is changed
	/// only through the Create, Add, Remove and Clear members. Each change raises
	/// SizeSpecificControlDimensioningDataCollectionChanged, while TableItemChanged covers the
	/// plain properties.
	/// </summary>
	public interface ITableItemRefControlDimensioning
		: ITableItemRefBase,
			IDataContractRef
	{
		/// <summary>
		/// Event fired on changing any of any item properties.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefControlDimensioningProperties>> TableItemChanged;

		/// <summary>
		/// Event fired on changing the size specific dimensioning data collection
		/// </summary>
		event EventHandler<EventArgs<SizeSpecificControlDimensioningChangeType, ISizeSpecificControlDimensioningData>>
			SizeSpecificControlDimensioningDataCollectionChanged;

		/// <summary>
		/// PhxClone interface method implementation. Creates a copy of the object.
		/// </summary>
		/// <returns> Returns a copy of the object.</returns>
		[NotNull]
		ITableItemRefControlDimensioning PhxClone();

		/// <summary>
		/// GET/SET the <see cref="Key16"/> of first start gradingpoint.
		/// </summary>
		Key16 StartGradingPointKey { get; set; }
		
		/// <summary>
		/// GET/SET the <see cref="Key16"/> of second start gradingpoint.
		/// </summary>
		Key16 EndGradingPointKey { get; set; }

		/// <summary>
		/// GET/SET the offset located vertically or horizontally in stitches.
		/// </summary>
		double Offset { get; set; }

		/// <summary>
		/// GET/SET if it is a horizontal element.
		/// </summary>
		bool IsHorizontal { get; set; }
		
		// size specific dimensioning data

		/// <summary>
		/// GET all items of SizeSpecificControlDimensioningDataCollection.
		/// </summary>
		[NotNull]
		IReadOnlyList<ISizeSpecificControlDimensioningData> SizeSpecificControlDimensioningDataCollection { get; }

		/// <summary>
		/// Factory method to create the item.
		/// </summary>
		/// <returns>Created new item. Must not be null.</returns>
		[NotNull]
		ISizeSpecificControlDimensioningData CreateSizeSpecificControlDimensioningData();

		/// <summary>
		/// Adds the given item to SizeSpecificDimensioningDataCollection data.
		/// </summary>
		/// <param name="value">The item to add.</param>
		void AddSizeSpecificControlDimensioningData([NotNull] ISizeSpecificControlDimensioningData value);

		/// <summary>
		/// Removes the given item from SizeSpecificDimensioningDataCollection data.
		/// </summary>
		/// <param name="value">The item to remove.</param>
		/// <returns>A value indicating whether the item was removed or not.</returns>
		bool RemoveSizeSpecificControlDimensioningData([NotNull] ISizeSpecificControlDimensioningData value);

		/// <summary>
		/// Removes all items from SizeSpecificControlDimensioningData.
		/// </summary>
		void ClearAllSizeSpecificControlDimensioningData();
	}
}
