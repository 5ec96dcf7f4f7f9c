using System;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef
{

	/// <summary>
	/// A cycle repository item child node.
	///
	/// The parent item is <see cref="ITableItemCycleViewModel"/> .
	///
	/// Sample for an model for a table repository child node item is implemented in <see cref="ITableItemNodeCycleViewModel"/> .
	/// </summary>
	public interface ITableItemNodeCycleViewModel: ITableItemNodeBaseViewModel<ITableItemRefNodeCycle>
	{
		/// <summary>
		/// The count factor for increasing/decreasing the number of stitches to adapt parts of the pattern to the desired body sizes.
		/// </summary>
		[CanBeNull]
		ushort? Value
		{
			// Null means the node has no value. The setting lies between ValueRangeMinimumValue
			// and ValueRangeMinimumValue's counterpart, ValueRangeMaximumValue, of the parent
			// cycle.
			get;
			set;
		}

		/// <summary>
		/// The highest possible value within the parent <see cref="ITableItemRefCycle" />.
		/// </summary>
		ushort ValueRangeMaximumValue
		{
			get;
		}

		/// <summary>
		/// The lowest possible value within the parent <see cref="ITableItemRefCycle" />.
		/// </summary>
		ushort ValueRangeMinimumValue
		{
			get;
		}

		/// <summary>
		/// A value of <see cref="TableItemRefNodeCycle.RSIndex" /> of this node to sort the node list by this.
		/// </summary>
		uint? RSIndexSortable
		{
			// Widened to uint and nullable, so nodes without an index can still be placed in the
			// sort order.
			get;
		}


		/// <summary>
		/// Will be risen, when any relevant property in the wrapped data object changes through an internal
		/// or an external change.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefNodeCycleProperties>> NodeChanged;

	}

}
