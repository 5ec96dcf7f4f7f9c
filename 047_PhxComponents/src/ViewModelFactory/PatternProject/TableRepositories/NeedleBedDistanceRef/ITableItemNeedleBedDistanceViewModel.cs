using System;
using System.Windows.Media;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef
{
	/// <summary>
	/// Interface for view model for table items with ref.
	/// </summary>
	public interface ITableItemNeedleBedDistanceViewModel
		: ITableItemRefBaseViewModel<ITableItemRefNeedleBedDistance>
	{
		/// <summary>
		/// Event that indicates that a table item with ref was changed.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefNeedleBedDistanceProperties>>? ItemChanged;

		/// <summary>Gets or sets the index sort.</summary>
		public ushort SortIndex { get; set; }

		/// <summary>Gets or sets the distance complete.</summary>
		public double DistanceComplete { get; set; }

		/// <summary>Gets or sets the distance front.</summary>
		public double DistanceFront { get; set; }

		/// <summary>Gets or sets the distance rear.</summary>
		public double DistanceRear { get; set; }

		/// <summary>Gets the indicate color.</summary>
		public Color IndicatorColor { get; }

		/// <summary>Gets or sets the item color.</summary>
		public DataColor ItemColor { get; set; }

		/// <summary>
		/// Gets or sets the Description
		/// </summary>
		[NotNull]
		public string Description { get; set; }

		/// <summary>
		/// Gets a value indicating whether this instance is enabled.
		/// </summary>
		public bool IsEnabled { get; }
	}
}
