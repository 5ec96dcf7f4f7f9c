/*
 * Wraps an SFO reference data table as a list of item view models. The constructor first wraps
 * every existing data item through OnItemAdded, then initialises the used and referenced flags.
 * OnItemAdded skips data items that are already wrapped and numbers unsorted ones. Per-item
 * changes are republished through a weak event with the item attached, and Cleanup clears that
 * event's subscribers.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using System;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoRef {

    public class TableSfoViewModel : TableRefParameterBaseViewModel<ITableRefSfo, ITableItemRefSfo, ITableItemSfoViewModel, ITableItemRefNodeSfo, ITableItemNodeSfoViewModel>,
      ITableSfoViewModel {

        #region constructor
        /// <summary>
        /// ParentViewModel is set again after the base constructor, before the items are wrapped.
        /// The flag initialisation runs only once every data item has its view model.
        /// </summary>
        public TableSfoViewModel( PatternProjectDataViewModel parentViewModel, ITableRefSfo table )
          : base( parentViewModel, table ) {
            ParentViewModel = parentViewModel;
            foreach( var item in DataTable ) {
                OnItemAdded( item );
            }
            InitUsedFlags();
            InitReferencedFlags();
        }


        public override ITableItemRefSfo CreateItem() {
            return base.CreateItem();
        }

        #endregion

        #region Event

        /// <summary>
        /// Handlers are stored in itemChangedUiWeakEvent rather than a delegate field. Cleanup
        /// empties it.
        /// </summary>
        public event EventHandler<EventArgs<ITableItemSfoViewModel, TableItemRefSfoProperties>> ItemChanged {
            add { itemChangedUiWeakEvent.Add( value ); }
            remove { itemChangedUiWeakEvent.Remove( value ); }
        }

        #endregion

        #region Method


        public override void Cleanup() {
            base.Cleanup();
            itemChangedUiWeakEvent.Clear();
        }


        /// <summary>
        /// Re-raises a single item's change with the item view model attached, so listeners learn
        /// both which item changed and which property.
        /// </summary>
        internal void FireItemChangeEvent( TableItemSfoViewModel tableItemSfoViewModel, EventArgs<TableItemRefSfoProperties> e ) {

            itemChangedUiWeakEvent.FireEvent( this, new EventArgs<ITableItemSfoViewModel, TableItemRefSfoProperties>( tableItemSfoViewModel, e.Argument ) );
        }

        #endregion

        #region private method


        protected sealed override ITableItemSfoViewModel OnItemAdded( ITableItemRefSfo item ) {

            // A data item is compared by reference. If a view model already wraps it, nothing is
            // added and null is returned.
            if( MyItems.All( itm => itm.DataItem != item ) ) {
                // A SortIndex of 0 counts as unset and becomes the next position: with 3 items
                // present it becomes 4.
                if( item.SortIndex == 0 ) {
                    item.SortIndex = (ushort) ( InternalItems.Count + 1 );
                }

                var erg = new TableItemSfoViewModel( this, item );
                // The new view model is added through the factory rather than inserted directly
                // into InternalItems.
                Factory.AddSyncToUiThread( InternalItems, erg );
                return erg;
            }
            return null;
        }


        protected override void SetBaseInformation() {
            DisplayName = Translation[ "FournisseurSfoiTableTitle" ].ToString();
            BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupYarnCarrier;
            IconResource = "Dummy16";
            // The white icon name is derived by suffix, so "Dummy16" becomes "Dummy16_White".
            IconWhiteResource = IconResource + "_White";
        }
        #endregion

        readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
    }
}
