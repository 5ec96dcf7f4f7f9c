using System;
using Phx.Components.Data.PatternData.Pattern;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// interface to an item of a cycle (PSY_SCHLEIFEw) have to be saved as column cycle {knitting direction dependent).
	/// </summary>
	public interface ITableItemRefColumnCycle : ITableItemRefParameterBase<ITableItemRefNodeColumnCycle>
	{
		/// <summary>
		/// Event is fired on 
		/// - changing Description for this table item.
		/// - changing all items of the ItemCollection
		/// </summary>
		public new event EventHandler<EventArgs<TableItemRefColumnCycleProperties>> TableItemChanged;

		/// <summary>
		/// PhxClone interface method implementation. Creates a copy of the object.
		/// </summary>
		/// <returns> Returns a copy of the object.</returns>
		[NotNull]
		new ITableItemRefColumnCycle PhxClone();

		/// <summary>
		/// Checks if the given item is euqal to this instance
		/// without comparing the description properties.
		/// </summary>
		/// <param name="other">The Item to compare with this.</param>
		/// <param name="singlePatternData">The SinglePatternData for comparing the items.</param>
		/// <returns>True if the items are equal.</returns>
		new bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData);

		/// <summary>
		/// Checks if the given item is euqal to this instance.
		/// </summary>
		/// <param name="other">The Item to compare with this.</param>
		/// <param name="singlePatternData">The SinglePatternData for comparing the items.</param>
		/// <returns>True if the items are equal.</returns>
		new bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData);

		/// <summary>
		/// GET/SET the type of the table item.
		/// </summary>
		TableItemColumnCycleType ItemType { get; set; }

		/// <summary>
		/// GET/SET the RowStitch index numbe on which cycle shall check before increasing its counter.
		/// </summary>
		[CanBeNull]
		ushort? RSIndex { get; set; }
		
		/// <summary>
		/// GET/SET CounterName.
		/// </summary>
		[NotNull]
		string CounterName { get; set; }

		/// <summary>
		///  GET the current value of Counter.
		/// </summary>
		ushort Counter { get; }

		/// <summary>
		/// GET/SET the lower border of counter value (0-2048).
		/// </summary>
		ushort MinValue { get; set; }

		/// <summary>
		///  GET/SET the upper border of counter value (0-2048).
		/// </summary>
		ushort MaxValue { get; set; }

		/// <summary>
		/// GET/SET the value to determine if the counter of cycle
		/// "bounces" (i.e. if it starts to count in reverse order)
		/// or jumps back to MinValue after reaching of MaxValue.
		/// </summary>
		ColumnCycleBehaviorType CycleBehavior { get; set; }

		/// <summary>
		/// GET Access to the main tree node in cycle values tree.
		/// </summary>
		ITableItemRefNodeColumnCycle MainNode { get; }

		/// <summary>
		/// GET the effective value of value of cycle counter as it is programmed.
		/// </summary>
		ushort GetValue([NotNull] ISinglePatternData singlePattern);

		/// <summary>
		/// GET the text of EM field Beschreibung.
		/// </summary>
		string GetDescription([NotNull] ISinglePatternData singlePattern);

		/// <summary>
		/// Returns the text of the size modification.
		/// </summary>
		string GetSizeModificationText(ISinglePatternData singlePattern);
	}
}
