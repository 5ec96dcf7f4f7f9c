using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef
{
    /// <summary>
    /// ViewModel für Alle Tabelle für die DaFa Abstände.Tabelle wird für jede 
    /// entsprechende Maschine angelegt.
    /// </summary>
    public class TableNeedleBedDistanceViewModel : TableRefBaseViewModel<ITableRefNeedleBedDistance, ITableItemRefNeedleBedDistance, ITableItemNeedleBedDistanceViewModel>, ITableNeedleBedDistanceViewModel
    {
        #region private Member
        
        /// <summary>
        /// UiWeakEvent für das feuern vom ItemChanged-Event (Übergabe an TableItemViewModel)
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
        #endregion
        
        #region constructors

        /// <summary>
        /// Konstruktor der Klasse <see cref="TableNeedleBedDistanceViewModel"/>
        /// </summary>
        /// <param name="parentViewModel">das 'übergeordnete' ViewModel für Tabellen</param>
        /// <param name="table">Tabellendata</param>
        public TableNeedleBedDistanceViewModel(OrderDataViewModel parentViewModel, ITableRefNeedleBedDistance table)
            : base(table)
        {
            ParentViewModel = parentViewModel;

            // An order table takes the pattern project from its grandparent, so that chain must
            // already be set.
            this.PatternProjectDataViewModel = ParentViewModel.ParentViewModel.PatternProjectDataViewModel;

            // bestehende Daten hinzufügen als ViewModels
            foreach (var item in DataTable)
            {
                // Wraps existing data; duplicates are skipped by OnItemAdded.
                this.OnItemAdded(item);
            }
            // Flags are computed only once all items are wrapped.
            this.InitUsedFlags();
            this.InitReferencedFlags();
        }


        /// <summary>
        /// Konstruktor der Klasse <see cref="TableNeedleBedDistanceViewModel"/>
        /// </summary>
        /// <param name="parentViewModel">das 'übergeordnete' ViewModel von Tabellen f. Pattern Projekt Template</param>
        /// <param name="table">Tabellendata</param>
        public TableNeedleBedDistanceViewModel(PatternProjectDataViewModel parentViewModel, ITableRefNeedleBedDistance table)
            : base(table)
        {
            // In this constructor ParentViewModel stays null, so OrderDataViewModel also returns
            // null.
            this.PatternProjectDataViewModel = parentViewModel;

            // bestehende Daten hinzufügen als ViewModels
            foreach (var item in DataTable)
            {
                this.OnItemAdded(item);
            }
            this.InitUsedFlags();
            this.InitReferencedFlags();
        }


        #endregion

        #region properties


        /// <summary>
        /// Parent in Datenbaum
        /// </summary>
        public OrderDataViewModel ParentViewModel { get; }


        /// <summary>
        /// Access auf wv mit IOrder
        /// </summary>
        public IOrderDataViewModel OrderDataViewModel
        {
            get
            {
                return this.ParentViewModel;
            }
        }


        /// <summary>Gibt das übergeordnete Pattern zurück. </summary>
        public override IPatternProjectDataViewModel PatternProjectDataViewModel { get; }


        #endregion

        #region events
        /// <summary>
        /// Die EventHandler für das itemChangedUiWeakEvent
        /// </summary>
        public event EventHandler<EventArgs<ITableItemNeedleBedDistanceViewModel, TableItemRefNeedleBedDistanceProperties>> ItemChanged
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



        #endregion
        #region methods

        /// <summary>
        /// Zerstören aller ViewmodelDependencies 
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            this.itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Neuen Eintrag anlegen und der Tabelle hinzufügen
        /// </summary>
        /// <returns>neuer Eintrag</returns>
        public override ITableItemRefNeedleBedDistance CreateItem()
        {
            return base.CreateItem();
        }

        
        internal void FireItemChangeEvent(ITableItemNeedleBedDistanceViewModel tableItemNeedleBedDistanceViewModel,
            EventArgs<TableItemRefNeedleBedDistanceProperties> e)
        {
            // Forwards an item's change to table listeners, adding the item that changed.
            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemNeedleBedDistanceViewModel, TableItemRefNeedleBedDistanceProperties>(tableItemNeedleBedDistanceViewModel, e.Argument));
        }

        /// <summary>
        /// Methode. überprüft ob das ViewModel für das entsprechende TableItem bereits existiert, wenn nicht wird es erzeugt, der Tabelle hinzugefügt.
        /// </summary>
        /// <param name="item">Tabellenitem</param>
        protected override sealed ITableItemNeedleBedDistanceViewModel OnItemAdded(ITableItemRefNeedleBedDistance item)
        {
            // Compares by data item reference, so a data item already wrapped returns null.
            if (MyItems.All(itm => itm.DataItem != item))
            {
                // A sort index of 0 means none is set; the item gets count plus one, so the first
                // item is 1 and the third is 3.
                if (item.SortIndex == 0)
                {
                    // This writes to the data item, also while existing data is being loaded in
                    // the constructor.
                    item.SortIndex = (ushort)(this.InternalItems.Count + 1);
                }

                var itm  = new TableItemNeedleBedDistanceViewModel(this, item);
                // The add goes through the UI thread for the WPF bound collection.
                this.InternalItems.AddSyncToUiThread(itm);
                return itm;
            }
            return null;
        }




        protected override void SetBaseInformation()
        {
            this.DisplayName = this.Translation["Tables_NeedleBedDistance_Title"].ToString();
            this.BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupTakeDown;
            this.IconResource = "NeedleBedDistance16";
            // The white icon name is derived from the normal one by adding the "_White" suffix.
            this.IconWhiteResource = this.IconResource + "_White";

        }

        #endregion
    }
}
