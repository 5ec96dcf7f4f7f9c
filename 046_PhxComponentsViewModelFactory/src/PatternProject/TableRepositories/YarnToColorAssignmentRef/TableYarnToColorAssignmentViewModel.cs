/*
 * Keeps the yarn-to-color assignment table's view-model items in step with the data table and
 * combines every item's change notifications into one table-level ItemChanged event. The
 * constructor wraps the existing rows through OnItemAdded, which skips rows that are already
 * wrapped. FireItemChangeEvent re-raises one item's change together with that item, and Cleanup
 * runs the base cleanup before dropping weak subscribers.
 */
using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnToColorAssignmentRef
{
	public class TableYarnToColorAssignmentViewModel : TableRefBaseViewModel<ITableRefYarnToColorAssignment, ITableItemRefYarnToColorAssignment, ITableItemYarnToColorAssignmentViewModel>, ITableYarnToColorAssignmentViewModel
	{
		#region ..Fields

		private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

		#endregion

		#region ..Constructors

		public TableYarnToColorAssignmentViewModel(PatternProjectDataViewModel parentViewModel, ITableRefYarnToColorAssignment table) : base(table)
		{
			ParentViewModel = parentViewModel;

			foreach (var item in DataTable)
			{
				OnItemAdded(item);
			}
		}

		#endregion

		#region ..Properties

		public override IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel;

		public PatternProjectDataViewModel ParentViewModel { get; }

		#endregion

		#region ..Events

		public event EventHandler<EventArgs<ITableItemYarnToColorAssignmentViewModel, TableItemRefYarnToColorAssignmentProperties>> ItemChanged
		{
			add => itemChangedUiWeakEvent.Add(value);
			remove => itemChangedUiWeakEvent.Remove(value);
		}

		#endregion

		#region ..Methods

		public override void Cleanup()
		{
			base.Cleanup();
			itemChangedUiWeakEvent.Clear();
		}

		/// <summary>
		/// Item view models call this method; the item argument travels with the property id so
		/// that table-level listeners know which row changed.
		/// </summary>
		internal void FireItemChangeEvent(ITableItemYarnToColorAssignmentViewModel tableItemYarnToColorAssignmentViewModel, EventArgs<TableItemRefYarnToColorAssignmentProperties> e)
		{
			itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemYarnToColorAssignmentViewModel, TableItemRefYarnToColorAssignmentProperties>(tableItemYarnToColorAssignmentViewModel, e.Argument));
		}

		protected sealed override ITableItemYarnToColorAssignmentViewModel OnItemAdded(ITableItemRefYarnToColorAssignment item)
		{
			// A data row that is already wrapped, compared by reference, returns null rather than
			// creating a second view model.
			if (MyItems.All(itm => itm.DataItem != item))
			{
				var itemAdded = new TableItemYarnToColorAssignmentViewModel(this, item);
				Factory.AddSyncToUiThread(InternalItems, itemAdded);
				return itemAdded;
			}

			return null;
		}

		/// <summary>
		/// Unlike the yarn table, this override sets no display name.
		/// </summary>
		protected override void SetBaseInformation()
		{
		}

		#endregion
	}
}
