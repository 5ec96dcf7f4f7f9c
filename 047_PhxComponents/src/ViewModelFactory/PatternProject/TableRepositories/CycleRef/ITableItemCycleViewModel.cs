using System;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.StaticRepositories.CycleBehaviorType;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef
{
	/// <summary>
	/// A cycle repository item.
	///
	/// A sample instantiable model for a table repository item is implemented in Patterns.PatternProject.Repositories.SampleRepository.CycleRef.TableItemCycleViewModel .
	/// </summary>
	public interface ITableItemCycleViewModel: ITableItemRefParameterBaseViewModel<ITableItemRefCycle, ITableItemNodeCycleViewModel, ITableItemRefNodeCycle>, IIndicatorViewModel
	{


		/// <summary>
		/// The reference counter of the cycle.
		/// </summary>
		ushort Counter
		{
			// Read-only here, so callers cannot change the counter through this view model.
			get;
		}

		/// <summary>
		/// The solid name to identify the not deletable system item.
		/// </summary>
		[CanBeNull]
		string CounterName
		{
			get;
			set;
		}

		/// <summary>
		/// The cycle behavior happens depends on row/round modification.
		/// </summary>
		CycleBehaviorType CycleBehavior
		{
			get;
			set;
		}

		/// <summary>
		/// The cycle behavior type item.
		/// </summary>
		ICycleBehaviorTypeItemViewModel CycleBehaviorTypeItemViewModel
		{
			get;
		}


		/// <summary>
		/// Counter of step number of cycle.
		/// </summary>
		TableItemCycleType ItemType
		{
			get;
			set;
		}


		/// <summary>
		/// The maximum value of the cycle.
		/// </summary>
		ushort MaxValue
		{
			get;
			set;
		}

		/// <summary>
		/// The minimum value of the cycle.
		/// </summary>
		ushort MinValue
		{
			get;
			set;
		}

		/// <summary>
		/// The random/systematic index; it is the index of the partition of the shape.
		/// </summary>
		[CanBeNull]
		ushort? RSIndex
		{
			// Null means the cycle has no random or systematic index.
			get;
			set;
		}

		/// <summary>
		/// The RSIndex value of <see cref="RSIndex"/> with a prefix as string for a display for the user.
		/// </summary>
		string RSIndexEditable
		{
			// This is the string form of RSIndex, so a setter here stands in for setting RSIndex
			// directly.
			get;
			set;
		}

		/// <summary>
		/// Helper validation for the repository item.
		/// </summary>
		Validator IndexValidation
		{
			get;
		}


		/// <summary>
		/// Will be risen, when any relevant property in the wrapped data object changes through an internal
		/// or an external change.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefCycleProperties>> ItemChanged;


		/// <remarks>
		/// Accessible after initializing only.
		/// </remarks>
		ITableItemSinglePatternValueCycleViewModel GetSinglePatternValueCycle(ISinglePatternDataViewModel singlePatternDataViewModel);
	}

}
