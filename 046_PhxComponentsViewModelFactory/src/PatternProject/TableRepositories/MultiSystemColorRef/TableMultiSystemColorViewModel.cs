/*
 * Holds the view models for every row of a multi-system color table and keeps them in step with
 * the data table. The constructor wraps each existing data row through OnItemAdded and then sets
 * up the used and referenced flags. Item view models report their changes back through
 * FireItemChangeEvent, which re-raises them on ItemChanged with the changed item attached.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef
{
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Infrastructure;
    using Phx.Components.ViewModelFactory.Base.Table;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class TableMultiSystemColorViewModel : TableRefBaseViewModel<ITableRefMultiSystemColor, ITableItemRefMultiSystemColor, ITableItemMultiSystemColorViewModel>, ITableMultiSystemColorViewModel
    {
        /// <summary>
        /// The item changed ui weak event.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public TableMultiSystemColorViewModel(PatternProjectDataViewModel parentViewModel, ITableRefMultiSystemColor table)
            : base(table)
        {
            // Assigned before the items are created, so item view models that reach the project's
            // color table through this parent find it set.
            this.ParentViewModel = parentViewModel;

            foreach (var item in this.DataTable)
            {
                this.OnItemAdded(item);
            }

            // The used and referenced flags are initialised only after the item list is filled.
            this.InitUsedFlags();
            this.InitReferencedFlags();
        }

        public PatternProjectDataViewModel ParentViewModel { get; }

        public override IPatternProjectDataViewModel PatternProjectDataViewModel => this.ParentViewModel;

        /// <summary>
        /// Filters the base item list down to this concrete item type, for example so OnItemAdded
        /// can inspect DataItem.
        /// </summary>
        protected IEnumerable<TableItemMultiSystemColorViewModel> MyItems => this.InternalItems.OfType<TableItemMultiSystemColorViewModel>();

        /// <summary>
        /// Occurs when [item changed].
        /// </summary>
        /// <argument sender="TableMultiSystemColorViewModel" e="TableItemRefMultiSystemColorProperties" type="EventHandler{EventArgs{ITableItemMultiSystemColorViewModel, TableItemRefMultiSystemColorProperties}}" />
        public event EventHandler<EventArgs<ITableItemMultiSystemColorViewModel, TableItemRefMultiSystemColorProperties>> ItemChanged
        {
            add => this.itemChangedUiWeakEvent.Add(value);
            remove => this.itemChangedUiWeakEvent.Remove(value);
        }

        public override void Cleanup()
        {
            base.Cleanup();
            this.itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// States whether he given item can be removed.
        /// </summary>
        /// <param name="item">Item to check.</param>
        /// <returns><c>True</c> when item can be removed, otherwise <c>False</c></returns>
        public override bool CanRemoveItem(ITableItemMultiSystemColorViewModel item)
        {
            // An item is also blocked from removal while its matching color table entry is marked
            // as referenced.
            return base.CanRemoveItem(item) && !item.TableItemColorViewModel.IsReferenced;
        }

        internal void FireItemChangeEvent(ITableItemMultiSystemColorViewModel tableItemMultiSystemColorViewModel, EventArgs<TableItemRefMultiSystemColorProperties> e)
        {
            // Wraps the item and the changed property into one argument so table-level listeners
            // know which row changed.
            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemMultiSystemColorViewModel, TableItemRefMultiSystemColorProperties>(tableItemMultiSystemColorViewModel, e.Argument));
        }

        protected sealed override ITableItemMultiSystemColorViewModel OnItemAdded(ITableItemRefMultiSystemColor item)
        {
            // Guards against wrapping the same data row twice; a duplicate returns null and adds
            // nothing.
            if (!this.MyItems.Any(itm => itm.DataItem == item))
            {
                var viewModel = new TableItemMultiSystemColorViewModel(this, item);

                // The new view model is added to the item list through the UI thread helper.
                Factory.AddSyncToUiThread(this.InternalItems, viewModel);

                return viewModel;
            }

            return null;
        }

        protected override void SetBaseInformation()
        {
            // The table's display name comes from the translation table.
            this.DisplayName = this.Translation["PatternColor_NeedleDataFindReplaceDialog"].ToString();
        }
    }
}
