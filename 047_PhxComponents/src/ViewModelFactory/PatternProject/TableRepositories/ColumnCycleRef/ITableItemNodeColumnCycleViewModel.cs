using System;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef
{

	/// <summary>
	/// A column cycle repository item child node.
	///
	/// The parent item is <see cref="ITableItemColumnCycleViewModel"/> .
	///
	/// Sample for an model for a table repository child node item is implemented in <see cref="ITableItemNodeColumnCycleViewModel"/> .
	/// </summary>
	public interface ITableItemNodeColumnCycleViewModel: ITableItemNodeBaseViewModel<ITableItemRefNodeColumnCycle>
	{
		/// <summary>
		/// The count factor for increasing/decreasing the number of stitches to adapt parts of the pattern to the desired body sizes.
		/// </summary>
		[CanBeNull]
		ushort? Value
		{
			// Null means the node has no value. The setting lies between ValueRangeMinimumValue
			// and ValueRangeMaximumValue of the parent cycle.
			get;
			set;
		}

		/// <summary>
		/// The highest possible value within the parent <see cref="ITableItemRefColumnCycle" />.
		/// </summary>
		ushort ValueRangeMaximumValue
		{
			get;
		}

		/// <summary>
		/// The lowest possible value within the parent <see cref="ITableItemRefColumnCycle" />.
		/// </summary>
		ushort ValueRangeMinimumValue
		{
			get;
		}

		/// <summary>
		/// A value of <see cref="TableItemRefNodeColumnCycle.RSIndex" /> of this node to sort the node list by this.
		/// </summary>
		uint? RSIndexSortable
		{
			// Widened to uint and nullable, so nodes without an index can still be placed in the
			// sort order.
			get;
		}

		/// <summary>
		/// The string to display it in the display of the column cycle table of the pattern. The <see cref="ITableItemRefNodeColumnCycle.RSIndex"/>
		/// with the radom or systematic index is converted into a string containing a prefix for an index representation. To sample with a
		/// <see cref="RSIndexSortable"/> represented by the value 2:
		/// <list type="">
		/// <item>RANDOM index type:			the display shows 'R( 2)'.</item>
		/// <item>SYSTEMATIC index type:		the display shows 'P( 2)'.</item>
		/// <item>FIRST_LAST index type:		the display shows 'A( 2)'.</item>
		/// <item>NO systematic/random index:	the display shows '-'.</item>
		/// </list>
		/// </summary>
		[CanBeNull]
		string SizeModificationText
		{
			// Can be null, even though the documented display for a node without an index is '-'.
			get;
			set;
		}



		/// <summary>
		/// Will be risen, when any relevant property in the wrapped data object changes through an internal
		/// or an external change.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefNodeColumnCycleProperties>> NodeChanged;

	}

}
