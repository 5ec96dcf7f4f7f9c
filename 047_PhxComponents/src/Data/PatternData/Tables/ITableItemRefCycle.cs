using System;
using Phx.Components.Data.PatternData.Pattern;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// interface to an item of a cycle (PSY_SCHLEIFE) have to be saved as course cycle (knitting direction independent).
	/// </summary>
	public interface ITableItemRefCycle : ITableItemRefParameterBase<ITableItemRefNodeCycle>
	{
		/// <summary>
		/// Event fired on
		/// - changing Description for this table item.
		/// - changing all items of the ItemCollection.
		/// </summary>
		public new event EventHandler<EventArgs<TableItemRefCycleProperties>> TableItemChanged;

		/// <summary>
		/// Event fired when a node is added to or removed from the item.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeCycle>> NodesCollectionChanged;

		/// <summary>
		/// PhxClone interface method implementation. Creates a copy of the object.
		/// </summary>
		/// <returns> Returns a copy of the object.</returns>
		[NotNull]
		new ITableItemRefCycle PhxClone();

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
		TableItemCycleType ItemType { get; set; }
		
		/// <summary>
		/// GET/SET the RowStitch index number on which cycle
		/// shall check before increasing its counter. May be null.
		/// </summary>
		[CanBeNull]
		ushort? RSIndex { get; set; }

		/// <summary>
		/// GET/SET CounterName.
		/// </summary>
		[NotNull]
		string CounterName { get; set; }

		/// <summary>
		/// GET the current value of cycle counter.
		/// </summary>
		ushort Counter { get; }

		/// <summary>
		/// GET/SET the lower border of counter value (0-2048).
		/// </summary>
		ushort MinValue { get; set; }

		/// <summary>
		/// GET/SET the upper border of counter value (0-2048).
		/// </summary>
		ushort MaxValue { get; set; }

		/// <summary>
		/// GET/SET the value which determines if the cycle counter
		/// "bounces" (i.e. starts to count in reverse order)
		/// or jumps back to MinValue after reaching MaxValue.
		/// </summary>
		CycleBehaviorType CycleBehavior { get; set; }

		/// <summary>
		/// GET access to the main tree node in cycle values tree.
		/// </summary>
		ITableItemRefNodeCycle MainNode { get; }

		/// <summary>
		///  GET the effective value of cycle counter as it is programmed.
		/// </summary>
		ushort GetValue([NotNull] ISinglePatternData singlePattern);

		/// <summary>
		/// Removes the nodes of single patterns that no longer exist.
		/// </summary>
		void RemoveInvalidNodes([NotNull] ISinglePatternData[] existingSinglePatterns);

		/// <summary>
		/// GET the text of EM field Beschreibung.
		/// </summary>
		string GetDescription([NotNull] ISinglePatternData singlePattern);
	}
}
