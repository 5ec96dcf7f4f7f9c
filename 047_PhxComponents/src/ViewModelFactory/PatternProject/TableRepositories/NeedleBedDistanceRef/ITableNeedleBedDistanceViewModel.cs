using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef
{
	/// <summary>
	/// Table view model for needle bed distance rows; ItemChanged names both the row and the
	/// changed property, and the table also exposes the order data view model.
	/// </summary>
	public interface ITableNeedleBedDistanceViewModel
		: ITableRefBaseViewModel<ITableRefNeedleBedDistance, ITableItemRefNeedleBedDistance, ITableItemNeedleBedDistanceViewModel>
	{
		/// <summary>
		/// Event that indicates that a table item with ref was changed.
		/// </summary>
		public event EventHandler<EventArgs<ITableItemNeedleBedDistanceViewModel, TableItemRefNeedleBedDistanceProperties>>? ItemChanged;

		/// <summary>Gets the order data view model.</summary>
		public IOrderDataViewModel OrderDataViewModel { get; }
	}
}
