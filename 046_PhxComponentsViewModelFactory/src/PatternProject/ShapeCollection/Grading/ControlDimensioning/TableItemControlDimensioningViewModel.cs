using System;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Extensions;
using System.Collections.ObjectModel;

using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning
{
    /// <summary>
    /// Definiert die View-Modell Klasse für Tabellen Items und erweitert diese um direkte Zugriffe auf die jeweils gekoppelten Elemente im UI, im spezifischen Fall auf alle Elemente vom Typ
    /// "ITableItemControlDimensioningViewModel" sowie deren Ableitungen.<br />
    /// Sollten von durchzuführenden Änderungen Sprachressourcen betroffen sein, folgen Sie bitte den Hinweisen zur Lokalisierung:<br />
    /// "../0.Entwicklungsrichtlinien/Lokalisierung"
    /// </summary>
    [DebuggerDisplay("{" + nameof(DebuggerDisplay) + "}")]
    public class TableItemControlDimensioningViewModel : TableItemRefBaseViewModel<TableControlDimensioningViewModel, ITableItemRefControlDimensioning>,
        ITableItemControlDimensioningViewModel
    {
        #region Constants and Fields
        /// <summary>
        /// Caches the lookup result; it is reset when the end key changes and during cleanup.
        /// </summary>
        private ITableItemGradingPointViewModel endGradingPointViewModel;

        /// <summary>
        /// Weak event: subscribers are not kept alive by this item, and the event is raised through
        /// the UI dispatch.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
        private ITableItemGradingPointViewModel startGradingPointViewModel;
        internal AsyncObservableCollection<ISizeSpecificControlDimensioningViewModel> SizeSpecificControlDimensionings { get; } =
            new AsyncObservableCollection<ISizeSpecificControlDimensioningViewModel>();

        #endregion //Constants and Fields

        #region Ctor

        /// <summary>
        /// Klassenkonstruktor
        /// </summary>
        /// <param name="parentViewModel">das View-Modell der übergeordneten Tabelle</param>
        /// <param name="tableDataItem">der Datencontainer des Table "TableRefBaseViewModel.DataTable"</param>
        public TableItemControlDimensioningViewModel(TableControlDimensioningViewModel parentViewModel,
            ITableItemRefControlDimensioning tableDataItem) : base(parentViewModel, tableDataItem)
        {
            // Subscribe first, then fill the collection, so no data change in between is missed.
            // An entry added in that gap could appear twice, though.
            DataItem.TableItemChanged += OnTableItemChanged;
            DataItem.SizeSpecificControlDimensioningDataCollectionChanged += OnSizeSpecificControlDimensioningCollectionChanged;

            InitSizeSpecificControlDimensionings();
            // The read-only wrapper is built after the initial fill and shares the live
            // collection, so later adds and removes show through it.
            SizeSpecificControlDimensioningCollection=new ReadOnlyObservableCollection<ISizeSpecificControlDimensioningViewModel>(SizeSpecificControlDimensionings);
        }
        #endregion //Ctor

        #region Protected Properties

        /// <summary>
        /// Gibt für Debugzwecke einen String zurück, welcher im Debugger im Item "View->Debug Windows->locals" unter "This->DebuggerDisplay" erscheint.
        /// </summary>
        public string DebuggerDisplay
        {
            get
            {
                return $"{nameof(TableItemControlDimensioningViewModel)} {nameof(Key)} : {Key.Key}";
            }
        }
        /// <summary>
        /// Gibt den Wert vom View-Modell Datencontainer "ControlDimensioningViewModel.EndGradingPointKey" zurück oder legt diesen fest.
        /// </summary>
        public Key16 EndGradingPointKey
        {
            get { return DataItem.EndGradingPointKey; }
            set
            {
                // Unchanged values are skipped so that no empty undo transaction is recorded.
                if (!EndGradingPointKey.Equals(value))
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.EndGradingPointKey = value);

            }
        }

        /// <summary>
        /// Gibt den Wert vom View-Modell Datencontainer "ITableGradingPointViewModel" zurück.
        /// </summary>
        private ITableGradingPointViewModel TableGradingPointViewModel
        {
            // Three parent levels up to the shape collection, then into its grading data for the
            // grading point table.
            get { return ParentViewModel.ParentViewModel.ParentViewModel.GradingDataViewModel.TableGradingPointViewModel; }
        }
        /// <summary>
        /// Gibt die per Zugriffsanforderung bereitgestellte View-Modell Implementierung vom Typ
        /// "ITableItemGradingPointViewModel"
        /// zum Wert des View-Modell Datencontainers "ITableItemControlDimensioningViewModel.EndGradingPointKey" zurück.
        /// </summary>
        public ITableItemGradingPointViewModel EndGradingPointViewModel
        {
            get
            {
                // A failed lookup is not cached: if no grading point matches, FirstOrDefault
                // returns null and the next access searches again.
                return this.endGradingPointViewModel ?? (this.endGradingPointViewModel = this.TableGradingPointViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(this.EndGradingPointKey)));
            }
        }

        /// <summary>
        /// Gibt die per Zugriffsanforderung bereitgestellte View-Modell Implementierung vom Typ 
        /// "ITableItemGradingPointViewModel" 
        /// zum Wert des View-Modell Datencontainers "ITableItemControlDimensioningViewModel.StartGradingPointKey" zurück.
        /// </summary>
        public ITableItemGradingPointViewModel StartGradingPointViewModel
        {
            get
            {
                // Same caching as the end point: it is reset when the start key changes, and a
                // null result is searched again on every access.
                return this.startGradingPointViewModel ?? (this.startGradingPointViewModel = this.TableGradingPointViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(this.StartGradingPointKey)));
            }
        }

        /// <summary>
        /// Gibt den Wert vom View-Modell Datencontainer "ITableItemControlDimensioningViewModel.IsHorizontal" zurück oder legt diesen fest.
        /// </summary>
        public bool IsHorizontal
        {
            get { return DataItem.IsHorizontal; }
            set
            {
                if (IsHorizontal != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.IsHorizontal = value);

            }
        }
        /// <summary>
        /// Gibt den Wert vom View-Modell Datencontainer "ITableItemControlDimensioningViewModel.Offset" zurück oder legt diesen fest.
        /// </summary>
        public double Offset
        {
            get { return DataItem.Offset; }
            set
            {
                // double.Equals treats NaN as equal to NaN, so setting NaN again does not start a
                // transaction.
                if (!Offset.Equals(value))
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.Offset = value);

            }
        }

        /// <summary>
        /// Gibt die per Zugriffsanforderung bereitgestellte View-Modell Implementierung vom Typ
        /// "IShapeCollectionViewModel"
        /// des übergeordneten Containers zurück.
        /// </summary>
        public IShapeCollectionViewModel ShapeCollectionViewModel
        {
            get
            {
                return ParentViewModel.ParentViewModel.ParentViewModel;
            }
        }

        /// <summary>
        /// Gibt eine Auflistung vom Typ "ISizeSpecificControlDimensioningViewModel" der View-Modell Datencontainer des View-Modell Datencontainers
        /// "ITableItemControlDimensioningViewModel" zurück.
        /// </summary>
        public ReadOnlyObservableCollection<ISizeSpecificControlDimensioningViewModel> SizeSpecificControlDimensioningCollection { get; }

        /// <summary>
        /// Gibt den Wert vom View-Modell Datencontainer "IControlDimensioningViewModel.StartGradingPointKey" zurück oder legt diesen fest.
        /// </summary>
        public Key16 StartGradingPointKey
        {
            get { return DataItem.StartGradingPointKey; }
            set
            {
                if (!StartGradingPointKey.Equals(value))
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => DataItem.StartGradingPointKey = value);

            }
        }

        /// <inheritdoc/>
        public ITableControlDimensioningViewModel TableControlDimensioningViewModel => this.ParentViewModel;
        #endregion //Protected Properties

        #region Public Methods

        /// <summary>
        /// Erstellt den Datencontainer vom Typ "ISizeSpecificControlDimensioningData".
        /// </summary>
        public ISizeSpecificControlDimensioningData CreateSizeSpecificControlDimensioningData()
        {
            return DataItem.CreateSizeSpecificControlDimensioningData();
        }

        /// <summary>
        /// Fügt das Element "value" dem View-Modell Datencontainer "ControlDimensioningViewModel.SizeSpecificControlDimensioningCollection" hinzu.
        /// </summary>
        /// <param name="value">Datencontainer vom Typ "ISizeSpecificControlDimensioningModelReference".</param>
        public void AddSizeSpecificControlDimensioningData(ISizeSpecificControlDimensioningData value)
        {
            DataItem.AddSizeSpecificControlDimensioningData(value);
        }

        /// <summary>
        /// Entfernt das Element "value" aus dem View-Modell Datencontainer "IControlDimensioningModelReference.SizeSpecificControlDimensioningCollection".
        /// </summary>
        /// <param name="value">Datencontainer vom Typ "ISizeSpecificControlDimensioningModelReference".</param>
        /// <returns>true, falls das Element entfernt wurde, sonst false.</returns>
        public bool RemoveSizeSpecificControlDimensioningData(ISizeSpecificControlDimensioningData value)
        {
            return DataItem.RemoveSizeSpecificControlDimensioningData(value);
        }
        public void ClearAllSizeSpecificControlDimensioningData()
        {
            DataItem.ClearAllSizeSpecificControlDimensioningData();
        }

        /// <summary>
        /// Tritt auf, sobald der "value" "TableItemRefControlDimensioningProperties" entsprechenden Datencontainer im View-Modell bearbeitet wurde.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefControlDimensioningProperties>> ItemChanged
        {
            add { this.itemChangedUiWeakEvent.Add(value); }
            remove { this.itemChangedUiWeakEvent.Remove(value); }
        }
        #endregion //Public Methods

        #region IUnitializable Members

        /// <summary>
        /// Bereinigt alle zusätzliche Abonnements des View-Modells
        /// </summary>
        public override void Cleanup()
        {
            // Every size-specific view model is cleaned up before the collection is cleared, so
            // none of them is left holding subscriptions.
            this.SizeSpecificControlDimensionings?.ForEach(itm =>
            {
                ((ICleanup)itm).Cleanup();
            });

            this.SizeSpecificControlDimensionings.ClearSyncToUiThread();
            // Both data item handlers are unsubscribed here.
            this.DataItem.SizeSpecificControlDimensioningDataCollectionChanged -= this.OnSizeSpecificControlDimensioningCollectionChanged;
            this.DataItem.TableItemChanged -= this.OnTableItemChanged;

            this.startGradingPointViewModel = null;
            this.endGradingPointViewModel = null;
            this.itemChangedUiWeakEvent.Clear();
        }
        #endregion //IUnitializable Members

        #region Public Methods
        /// <summary>
        /// Gibt für Debugzwecke einen String zurück, welcher im Debugger im Item "View-&gt;Debug Windows-&gt;locals" unter "This-&gt;"
        /// erscheint.<br />
        /// Sollen von durchzuführenden Änderungen Sprachressourcen betroffen sein, folgen Sie bitte den Hinweisen zur Lokalisierung:<br />
        /// "../0.Entwicklungsrichtlinien/Lokalisierung"
        /// </summary>
        public override string ToString()
        {
            return DebuggerDisplay;
        }
        #endregion //Public Methods

        #region Private Methods

        //initialisiert das Collection, welche die sizeSpecificControlDimensioning beherbergt
        private void InitSizeSpecificControlDimensionings()
        {
            foreach (var item in DataItem.SizeSpecificControlDimensioningDataCollection)
            {
                SizeSpecificControlDimensionings.Add(new SizeSpecificControlDimensioningViewModel(this, item));
            }
        }
        //Verarbeitet Änderung im Modell, insbesondere Hinzufügen/Löschen einer sizeSpecific
        private void OnSizeSpecificControlDimensioningCollectionChanged(object sender, EventArgs<SizeSpecificControlDimensioningChangeType, ISizeSpecificControlDimensioningData> e)
        {
            switch (e.FirstArgument)
            {
                case SizeSpecificControlDimensioningChangeType.Added:
                    // A new view model is created for every Added notification; nothing checks
                    // whether the data item already has one.
                    SizeSpecificControlDimensionings.AddSyncToUiThread(new SizeSpecificControlDimensioningViewModel(this, e.SecondArgument));
                    break;
                case SizeSpecificControlDimensioningChangeType.Removed:
                    // Matched by reference to the data object; a Removed notification for an
                    // unknown entry is ignored.
                    ISizeSpecificControlDimensioningViewModel def = this.SizeSpecificControlDimensionings.FirstOrDefault(itm => itm.SizeSpecificControlDimensioningData == e.SecondArgument);
                    if (def != null)
                    {
                        // Removed from the UI collection first, then cleaned up, so the view never
                        // binds to a view model that has already been cleaned up.
                        this.SizeSpecificControlDimensionings.RemoveSyncToUiThread(def);
                        ((SizeSpecificControlDimensioningViewModel)def).Cleanup();
                    }
                    break;
            }
        }
        private void OnTableItemChanged(object sender, EventArgs<TableItemRefControlDimensioningProperties> eventArgs)
        {
            switch (eventArgs.Argument)
            {
                case TableItemRefControlDimensioningProperties.Key:
                    OnPropertyChanged(() => Key);
                    break;

                case TableItemRefControlDimensioningProperties.StartGradingPointKey:
                    OnPropertyChanged(() => StartGradingPointKey);
                    // The cache is cleared between the two notifications so that readers of
                    // StartGradingPointViewModel look up the new key.
                    this.startGradingPointViewModel = null;
                    OnPropertyChanged(() => StartGradingPointViewModel);
                    break;
                case TableItemRefControlDimensioningProperties.EndGradingPointKey:
                    OnPropertyChanged(() => EndGradingPointKey);
                    this.endGradingPointViewModel = null;
                    OnPropertyChanged(() => EndGradingPointViewModel);
                    break;
                case TableItemRefControlDimensioningProperties.Offset:
                    OnPropertyChanged(() => Offset);
                    break;
                case TableItemRefControlDimensioningProperties.IsHorizontal:
                    OnPropertyChanged(() => IsHorizontal);
                    break;
            }
            // Raised for every property, also for values not handled above, after the matching
            // PropertyChanged has been sent.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefControlDimensioningProperties>(eventArgs.Argument));
        }
        #endregion //Private Methods
    }
}
