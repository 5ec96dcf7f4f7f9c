using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;
using System.ComponentModel;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef
{
   
    /// <summary>
    /// ViewModel für Nadelplattierung
    /// </summary>
    public class TablePlatingColorViewModel : TableRefBaseViewModel<ITableRefPlatingColor, ITableItemRefPlatingColor, ITableItemPlatingColorViewModel>, ITablePlatingColorViewModel
    {
        #region private Member
        
        /// <summary>
        /// UiWeakEvent für das feuern vom ItemChanged-Event (Übergabe an TableItemViewModel)
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
        #endregion
        
        #region constructors

        /// <summary>
        /// Konstruktor der Klasse 
        /// </summary>
        /// <param name="parentViewModel">ParentViewModel</param>
        /// <param name="table">Tabellendata</param>
        public TablePlatingColorViewModel(PatternProjectDataViewModel parentViewModel, ITableRefPlatingColor table)
            : base(table)
        {
            // The parent is assigned before items are wrapped, because each item view model is
            // built with this table as its parent.
            ParentViewModel = parentViewModel;                        

            // bestehende Daten hinzufügen als ViewModels
            foreach (var item in DataTable)
            {
                // Wraps each existing data item; OnItemAdded skips items that already have a view
                // model, so repeated calls add no duplicates.
                this.OnItemAdded(item);
            }
            // Used and referenced flags are computed only after all items exist, so every item is
            // covered.
            this.InitUsedFlags();
            this.InitReferencedFlags();
        }

        #endregion

        #region properties

        /// <summary>
        /// Parent in Datenbaum für Farben
        /// </summary>
        public PatternProjectDataViewModel ParentViewModel { get; }



        /// <summary>Gibt das übergeordnete Pattern zurück. </summary>
        public override IPatternProjectDataViewModel PatternProjectDataViewModel
        {
            get { return ParentViewModel; }
        }

        /// <summary>
        /// Die Items dieser Collection mit TableItemPlatingColorViewModel als Typ
        /// </summary>
        protected IEnumerable<TableItemPlatingColorViewModel> MyItems
        {
            get
            {
                // Only items of the concrete type are returned; other entries in InternalItems are
                // skipped.
                return this.InternalItems.OfType< TableItemPlatingColorViewModel>();
            }
        }

        #endregion

        #region events
        /// <summary>
        /// Die EventHandler für das itemChangedUiWeakEvent
        /// </summary>
        public event EventHandler<EventArgs<ITableItemPlatingColorViewModel, TableItemRefPlatingColorProperties>> ItemChanged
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
        /// Forwards a single item's change to table listeners, adding the item so handlers know
        /// which row changed.
        /// </summary>
        internal void FireItemChangeEvent(ITableItemPlatingColorViewModel tableItemPlatingColorViewModel,
            EventArgs<TableItemRefPlatingColorProperties> e)
        {
            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemPlatingColorViewModel, TableItemRefPlatingColorProperties>(tableItemPlatingColorViewModel, e.Argument));
        }

        /// <summary>
        /// Methode. überprüft ob das ViewModel für das entsprechende TableItem bereits existiert, wenn nicht wird es erzeugt, der Tabelle hinzugefügt.
        /// </summary>
        /// <param name="item">Tabellenitem</param>
        protected override sealed ITableItemPlatingColorViewModel OnItemAdded(ITableItemRefPlatingColor item)
        {
            // Compares by data item reference, so a data item already wrapped returns null instead
            // of a second view model.
            if (this.MyItems.All(itm => itm.DataItem != item))
            {
                var itm = new TableItemPlatingColorViewModel(this, item);
                // The add goes through the UI thread, because the collection is bound to WPF
                // views.
                this.InternalItems.AddSyncToUiThread(itm);
                return itm;
            }
            return null;
        }
        /// <summary>
        /// prüft ob das Item gelöscht werden darf
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override bool CanRemoveItem(ITableItemPlatingColorViewModel item)
        {
            // A colour still referenced elsewhere can never be removed, even when the base rules
            // allow it.
            return base.CanRemoveItem(item) && !item.TableItemColorViewModel.IsReferenced;
        }
        

        protected override void SetBaseInformation()
        {
            this.DisplayName = this.Translation["PatternColor_NeedleDataFindReplaceDialog"].ToString();
        }

        #endregion
    }
}
