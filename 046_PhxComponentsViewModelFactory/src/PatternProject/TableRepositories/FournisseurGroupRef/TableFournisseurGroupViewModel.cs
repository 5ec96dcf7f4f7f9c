/*
 * Keeps a view model for each row of a fournisseur group table, where each row pairs a 16-bit
 * group key with a FournisseurModel. The table can belong to an order, in which case renames also
 * update the Yc table of the order's recolor state. It can instead belong directly to a pattern
 * project, in which case ParentViewModel stays null and that update is skipped. Both constructors
 * wrap the rows already in DataTable through OnItemAdded. Row view models report property changes
 * through FireItemChangeEvent and request renames through RenameFournisseurGroup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurGroupRef
{
    public class TableFournisseurGroupViewModel : TableRefBaseViewModel<ITableRefFournisseurGroup, ITableItemRefFournisseurGroup, ITableItemFournisseurGroupViewModel>, ITableFournisseurGroupViewModel
    {

        /// <summary>
        /// Fires the item change event.
        /// </summary>
        /// <param name="tableItemFournisseurGroupViewModel">The table item fournisseur group view model.</param>
        /// <param name="e">The <see cref="System.EventArgs{TableItemRefFournisseurGroupProperties}"/> instance containing the event data.</param>
        internal void FireItemChangeEvent(ITableItemFournisseurGroupViewModel tableItemFournisseurGroupViewModel, EventArgs<TableItemRefFournisseurGroupProperties> e)
        {
            // Combines the row view model and the changed property into one argument, so
            // ItemChanged subscribers know which group changed and how.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemFournisseurGroupViewModel, TableItemRefFournisseurGroupProperties>(tableItemFournisseurGroupViewModel, e.Argument));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableFournisseurGroupViewModel" /> class.
        /// </summary>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="table">The table.</param>
        public TableFournisseurGroupViewModel(OrderDataViewModel parentViewModel, ITableRefFournisseurGroup table)
            : base(table)
        {
            // The project view model is taken from the order's parent before any row is wrapped.
            ParentViewModel = parentViewModel;
            this.PatternProjectDataViewModel = this.ParentViewModel.ParentViewModel.PatternProjectDataViewModel;
            foreach (ITableItemRefFournisseurGroup item in DataTable)
            {
                // Wraps the rows that already exist; OnItemAdded ignores any row that already has
                // a view model.
                OnItemAdded(item);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableFournisseurGroupViewModel"/> class.
        /// </summary>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="table">The table.</param>
        public TableFournisseurGroupViewModel(PatternProjectDataViewModel parentViewModel, ITableRefFournisseurGroup table)
            : base(table)
        {
            // No order is set on this path, so OrderDataViewModel returns null and
            // RenameFournisseurGroup leaves Yc rows untouched.
            this.PatternProjectDataViewModel = parentViewModel;
            foreach (ITableItemRefFournisseurGroup item in DataTable)
            {
                OnItemAdded(item);
            }
        }

        /// <summary>
        /// Gets the parent view model.
        /// </summary>
        /// <value>The parent view model.</value>
        public OrderDataViewModel ParentViewModel { get; }

        /// <summary>
        /// Gets the order data view model.
        /// </summary>
        /// <value>The order data view model.</value>
        public IOrderDataViewModel OrderDataViewModel
        {
            // Returns the same object as ParentViewModel, typed by its interface, and is null when
            // the table was built for a pattern project.
            get { return this.ParentViewModel; }
        }


        /// <summary>
        /// Gets the pattern project data view model.
        /// </summary>
        /// <value>The pattern project data view model.</value>
        public override IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        /// <summary>
        /// Occurs when [item change event].
        /// </summary>
        public event EventHandler<EventArgs<ITableItemFournisseurGroupViewModel, TableItemRefFournisseurGroupProperties>> ItemChanged
        {
            // Handlers are kept in the weak event and released together by Cleanup.
            add { this.itemChangedUiWeakEvent.Add(value); }
            remove { this.itemChangedUiWeakEvent.Remove(value); }
        }

        /// <summary>
        /// The item changed UI weak event.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();


        /// <summary>
        /// Renames the fournisseur group.
        /// </summary>
        /// <param name="oldKey">The old key.</param>
        /// <param name="newKey">The new key.</param>
        public void RenameFournisseurGroup(ushort oldKey, ushort newKey)
        {

            //die alte Gruppe finden
            ITableItemFournisseurGroupViewModel oldGroup = Items.FirstOrDefault(x => x.Key.Key == oldKey);

            //den Fournisseur der alten Gruppe beachten
            FournisseurModel oldFournisseur = default; // FournisseurModel.Undefined (other version: FournisseurModel holds no Undefined)
            // If no row has oldKey, the new group is created with the default FournisseurModel.
            if (oldGroup != null)
            {
                // The model is captured before the old row is deleted, so it can be carried over
                // to the new key.
                oldFournisseur = oldGroup.Model;
            }

            //alte Gruppe löschen
            this.DataTable.Remove(new Key16(oldKey));

            // Yc rows refer to a group only by key, so when the table belongs to an order with a
            // recolor state, every Yc row pointing at oldKey is repointed. For example, renaming 3
            // to 5 makes Yc rows on group 3 point at group 5, and rows with no group are skipped.
            if (this.OrderDataViewModel?.RecolorSlimStateViewModel != null)
                {
                //tableYCitem finden
                foreach (var yityc in this.OrderDataViewModel.RecolorSlimStateViewModel.TableYcViewModel.Items)
                {
                    if (yityc.FournisseurGroup.HasValue)
                    {
                        if (yityc.FournisseurGroup.Value.Key == oldKey)
                        {
                            yityc.FournisseurGroup = new Key16(newKey);
                        }
                    }
                }
                }

            //neue Gruppe mit altem Fournisseur erstellen
            ITableItemRefFournisseurGroup neueGruppe = DataTable.CreateItem(new Key16(newKey));
            // The new row takes over the old model, so taken together the steps turn group 3 with
            // model M into group 5 with model M.
            neueGruppe.Model = oldFournisseur;
        }
        /// <summary>
        /// Actions to take during cleanup of ViewModel.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            // Table-level subscribers are cleared after the base cleanup.
            this.itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Called when item added.
        /// </summary>
        /// <param name="item">The item.</param>
        protected sealed override ITableItemFournisseurGroupViewModel OnItemAdded(ITableItemRefFournisseurGroup item)
        {
            // Skips rows that are already wrapped and returns null for them, so the constructor
            // loop and later adds never create two view models for one row. The method is sealed
            // because the constructors call it.
            if (MyItems.All(itm => itm.DataItem != item))
            {
                var newEntry = new TableItemFournisseurGroupViewModel(this, item);


                // The entry reaches InternalItems through Factory.AddSyncToUiThread rather than by
                // direct insertion.
                Factory.AddSyncToUiThread(this.InternalItems, newEntry);

                return newEntry;
            }
            return null;
        }

        /// <summary>
        /// Sets the base information.
        /// </summary>
        protected override void SetBaseInformation()
        {
            // Only the display name is set here; its text comes from the translation table under
            // this key.
            this.DisplayName = this.Translation["Tables_FournisseurGroup_Title"].ToString();
        }

    }
}
