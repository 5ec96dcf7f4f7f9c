/*
 * Holds the function-call row table for a pattern project and wraps each data row in an item view
 * model. The constructor wraps every existing row first and then initialises the used and
 * referenced flags. Item view models call FireItemChangeEvent, which re-raises their change on
 * this table's weak ItemChanged event together with the item that changed. Cleanup runs the base
 * teardown and then clears those subscribers.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;

using System;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef
{
    public class TableRowSintralFunctionCallViewModel :
        TableRefBaseViewModel<ITableRefRowSintralFunctionCall, ITableItemRefRowSintralFunctionCall, ITableItemRowSintralFunctionCallViewModel>,
        ITableRowSintralFunctionCallViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// The table itself goes to the base constructor, and the project view model is kept
        /// locally and exposed through PatternProjectDataViewModel.
        /// </summary>
        public TableRowSintralFunctionCallViewModel(PatternProjectDataViewModel parentViewModel, ITableRefRowSintralFunctionCall table)
            : base(table)
        {
            this.ParentViewModel = parentViewModel;

            foreach (var item in DataTable)
            {
                this.OnItemAdded(item);
            }

            InitUsedFlags();
            InitReferencedFlags();
        }
        public PatternProjectDataViewModel ParentViewModel { get; }

        public override IPatternProjectDataViewModel PatternProjectDataViewModel
        {
            get
            {
                return this.ParentViewModel;
            }
        }

        public event EventHandler<EventArgs<ITableItemRowSintralFunctionCallViewModel, TableItemRefRowSintralFunctionCallProperties>> ItemChanged
        {
            add
            {
                this.itemChangedUiWeakEvent.Add(value);
            }
            remove
            {
                this.itemChangedUiWeakEvent.Remove(value);
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();
            this.itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Called by each row's change handler. Subscribers of the table get the item and the
        /// changed property in one argument.
        /// </summary>
        internal void FireItemChangeEvent(ITableItemRowSintralFunctionCallViewModel tableItemSintralPrintViewModel, EventArgs<TableItemRefRowSintralFunctionCallProperties> e)
        {
            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemRowSintralFunctionCallViewModel, TableItemRefRowSintralFunctionCallProperties>(tableItemSintralPrintViewModel, e.Argument));
        }

        /// <summary>
        /// A data item that already has a view model is not wrapped a second time, and the method
        /// returns null in that case. New view models are added to the collection through the
        /// UI-thread sync call.
        /// </summary>
        protected sealed override ITableItemRowSintralFunctionCallViewModel OnItemAdded(ITableItemRefRowSintralFunctionCall item)
        {
            if (this.MyItems.All(itm => itm.DataItem != item))
            {
                var newItem = new TableItemRowSintralFunctionCallViewModel(this, item);
                this.InternalItems.AddSyncToUiThread(newItem);
                return newItem;
            }
            return null;
        }

        /// <summary>
        /// The white icon name is the normal name with "_White" appended, so "SintralFunction16"
        /// becomes "SintralFunction16_White".
        /// </summary>
        protected override void SetBaseInformation()
        {
            this.DisplayName = this.Translation["SintralFunction_ControlDataFindReplaceDialog"].ToString();
            this.BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupSintral;
            this.IconResource = "SintralFunction16";
            this.IconWhiteResource = this.IconResource + "_White";
        }
    }
}
