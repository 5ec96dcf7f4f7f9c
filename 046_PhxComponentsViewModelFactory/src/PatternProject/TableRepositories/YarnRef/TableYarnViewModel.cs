/*
 * Keeps the yarn table's view-model items in step with the data table and combines every item's
 * change notifications into one table-level ItemChanged event. The constructor wraps the rows
 * already present through OnItemAdded. Each item calls FireItemChangeEvent when its data changes,
 * and that method fires the weak event with the item attached.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef
{
	public class TableYarnViewModel : TableRefBaseViewModel<ITableRefYarn, ITableItemRefYarn, ITableItemYarnViewModel>, ITableYarnViewModel
	{
		#region ..Fields

		private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

		#endregion

		#region ..Constructors

		public TableYarnViewModel(PatternProjectDataViewModel parentViewModel, ITableRefYarn table) : base(table)
		{
			ParentViewModel = parentViewModel;

			// Existing rows are wrapped here through OnItemAdded so that they go through the same
			// duplicate check as rows added later.
			foreach (var item in DataTable)
			{
				OnItemAdded(item);
			}
		}

		#endregion

		#region ..Properties

		public PatternProjectDataViewModel ParentViewModel { get; }

		public override IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel;

		#endregion

		#region ..Events

		public event EventHandler<EventArgs<ITableItemYarnViewModel, TableItemRefYarnProperties>> ItemChanged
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

		internal void FireItemChangeEvent(ITableItemYarnViewModel tableItemYarnViewModel, EventArgs<TableItemRefYarnProperties> e)
		{
			itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemYarnViewModel, TableItemRefYarnProperties>(tableItemYarnViewModel, e.Argument));
		}

		protected sealed override ITableItemYarnViewModel OnItemAdded(ITableItemRefYarn item)
		{
			// Rows are matched by data-item reference; a row that is already wrapped returns null
			// and adds nothing.
			if (MyItems.All(itm => itm.DataItem != item))
			{
				var itemAdded = new TableItemYarnViewModel(this, item);
				// The item is added through the factory's UI-thread helper.
				Factory.AddSyncToUiThread(InternalItems,itemAdded);
				return itemAdded;
			}

			return null;
		}

		protected override void SetBaseInformation()
		{
			// The display name is looked up in the translation table by resource key.
			DisplayName = Translation["Tables_YarnDefinition_Title"].ToString();
		}

		#endregion
	}
}
