using System;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.StaticRepositories.ColumnCycleBehaviorType;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef
{
	/// <summary>
	/// A column cycle repository item.
	///
	/// A sample instantiable model for a table repository item is implemented in Patterns.PatternProject.Repositories.SampleRepository.ColumnCycleRef.TableItemColumnCycleViewModel .
	/// </summary>
	public interface ITableItemColumnCycleViewModel: ITableItemRefParameterBaseViewModel<ITableItemRefColumnCycle, ITableItemNodeColumnCycleViewModel, ITableItemRefNodeColumnCycle>, IIndicatorViewModel
	{


		/// <summary>
		/// The reference counter of the column cycle.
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
			// Can be null.
			get;
			set;
		}

		/// <summary>
		/// The cycle behavior happens depends on row/round modification.
		/// </summary>
		ColumnCycleBehaviorType CycleBehavior
		{
			get;
			set;
		}

		/// <summary>
		/// Indicates if the column cycle is a repeatable piece.
		/// </summary>
		bool IsRepeatablePiece
		{
			// Read-only, unlike CycleBehavior and ItemType, which can both be set.
			get;
		}

		/// <summary>
		/// The cycle behavior type item.
		/// </summary>
		IColumnCycleBehaviorTypeItemViewModel CycleBehaviorTypeItemViewModel
		{
			get;
		}


		/// <summary>
		/// Counter of step number of column cycle.
		/// </summary>
		TableItemColumnCycleType ItemType
		{
			get;
			set;
		}


		/// <summary>
		/// The maximum value of the cycle.
		/// </summary>
		ushort MaxValue
		{
			// MaxValue and MinValue bound the node values. Each child node reports them as
			// ValueRangeMaximumValue and ValueRangeMinimumValue.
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
		event EventHandler<EventArgs<TableItemRefColumnCycleProperties>> ItemChanged;

	}

}
