/*
 * View model for one needle bed distance table row. It shows the row's distances, which the data
 * item stores as ushort hundredths, as doubles and wraps every write in a DefaultChangeValue
 * transaction on the data item. The constructor subscribes to the data item's TableItemChanged.
 * OnTableItemChanged raises PropertyChanged for the affected properties, then passes the change to
 * listeners of this item's weak ItemChanged event and then to the parent table's
 * FireItemChangeEvent. Cleanup removes that subscription and clears the weak event's handlers.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Translation;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemNeedleBedDistanceViewModel : TableItemRefBaseViewModel<TableNeedleBedDistanceViewModel, ITableItemRefNeedleBedDistance>, ITableItemNeedleBedDistanceViewModel
    {
        #region private Member

        /// <summary>
        /// UiWeakEvent für das feuern vom ItemChanged-Event (Übergabe an TableItemViewModel)
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
        #endregion

        #region constructors

        /// <summary>
        /// Konstruktor der Klasse <see cref="TableItemNeedleBedDistanceViewModel"/>
        /// </summary>
        /// <param name="parentViewModel">'übergeordnete' Repository-Item</param>
        /// <param name="tableDataItem">'Daten' Item dieses ViewModels</param>
        public TableItemNeedleBedDistanceViewModel(TableNeedleBedDistanceViewModel parentViewModel, ITableItemRefNeedleBedDistance tableDataItem)
            : base(parentViewModel, tableDataItem)
        {
            // The data item keeps this handler and so keeps a reference to this view model until
            // Cleanup removes it.
            this.DataItem.TableItemChanged += this.OnTableItemChanged;            
        }


        #endregion

        #region properties

        /// <summary>
        /// Gets the DebuggerDisplay-Attribute value
        /// </summary>
        public string DebuggerDisplay
        {
            get
            {
                // Produces text such as "TableItemNeedleBedDistanceViewModel Key : 3"; ToString
                // returns the same text.
                return $"{nameof(TableItemNeedleBedDistanceViewModel)} {"Key"} : {this.Key.Key}";
            }
        }

        /// <summary>
        /// Prüft ob das aktuelle DaFA in einer Funktion benutzt wird.
        /// </summary>
        public bool IsUsedInSintralFunction
        {
            // Returns a constant false without inspecting any function.
            get { return false; }
        }

        public string IndicatorText
        {
            get
            {
                return this.KeyAsUshort.ToString();
            }
        }
        public Color IndicatorColor
        {
            get
            {
                // Derived from ItemColor, so OnTableItemChanged raises IndicatorColor whenever
                // ItemColor changes.
                return this.ItemColor.Color; 
            }
        }

        /// <summary>
        /// Access auf die 'Entfernung gesamt'
        /// </summary>
        public double DistanceComplete
        {
            get
            {
                // The stored value is in hundredths, so a stored 250 reads as 2.5.
                return this.DataItem.DistanceComplete / 100.0;
            }
            set
            {
                // Converts to hundredths and rounds to the nearest whole number, for example 2.504
                // becomes 250.4 and then 250.
                var calcDist = Math.Round(value * 100.0);
                // Compares with the current getter value, so a change of 0.01 or less (for example
                // 2.505 over 2.50) writes nothing.
                if (Math.Abs(DistanceComplete - value) > 0.01)
                {
                   
                    // All three writes share one transaction, so the total and its split form a
                    // single change.
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () =>
                        {
                            DataItem.DistanceComplete = (ushort)calcDist;
                            // Splits the total evenly and truncates on the cast, so a total of 251
                            // gives front 125 and rear 125.
                            DataItem.DistanceFront = (ushort)(calcDist / 2.0);
                            DataItem.DistanceRear = (ushort)(calcDist / 2.0);
                        });

                }
            }
        }

        /// <summary>
        /// Access auf die 'Entfernung vorne'
        /// </summary>
        public double DistanceFront
        {
            get
            {
                return this.DataItem.DistanceFront / 100.0;
            }
            set
            {
                var calcDist = Math.Round(value * 100.0);
                // Same rounding and 0.01 threshold as DistanceComplete.
                if (Math.Abs(DistanceFront - value) > 0.01)
                {
                    
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () =>
                        {
                            DataItem.DistanceFront = (ushort)calcDist;
                            // The total is rebuilt from the new front and the stored rear, for
                            // example front 130 plus rear 120 gives a total of 250.
                            var calcDistComplete = calcDist + DataItem.DistanceRear;
                            DataItem.DistanceComplete = (ushort)calcDistComplete;
                        });
                }
            }
        }
        /// <summary>
        /// Access auf die 'Entfernung hinten'
        /// </summary>
        public double DistanceRear
        {
            get
            {
                return this.DataItem.DistanceRear / 100.0;
            }
            set
            {
                var calcDist = Math.Round(value * 100.0);
                // Same rounding and 0.01 threshold as DistanceComplete.
                if (Math.Abs(DistanceRear - value) > 0.01)
                {
                   
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () =>
                        {
                            DataItem.DistanceRear = (ushort)calcDist;
                            // The total is rebuilt from the new rear and the stored front, so the
                            // front value is left unchanged.
                            var calcDistComplete = calcDist + DataItem.DistanceFront;
                            DataItem.DistanceComplete = (ushort)calcDistComplete;
                        });
                }
            }
        }

        /// <summary>
        /// Sortierindex
        /// </summary>
        public ushort SortIndex
        {
            get { return this.DataItem.SortIndex; }
            set
            {
                // Writes only when the value differs, so setting an equal value opens no
                // transaction.
                if (SortIndex != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => DataItem.SortIndex = value);
                }
            }
        }


        /// <summary>
        /// Access auf die Farbe
        /// </summary>
        public DataColor ItemColor
        {
            get
            {
                return this.DataItem.ItemColor;
            }
            set
            {
                if (ItemColor != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => DataItem.ItemColor = value);
                }
            }
        }
        /// <summary>
        /// Beschreibung als string
        /// </summary>
        public string Description
        {
            get
            {
                // The data item holds a text GID that is translated for display. The setter
                // compares the new value with this translated text and passes the value unchanged
                // to the data item.
                return TranslationManager.GetTextByGID(this.DataItem.Description);
            }
            set
            {
                if (Description != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => DataItem.Description = value);
                }
            }
        }

        /// <summary>
        /// ist 'nur lesen'
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return this.DataItem.IsReadOnly;
            }
            set
            {
                if (IsReadOnly != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => DataItem.IsReadOnly = value);
                }
            }
        }

        /// <summary>
        /// Can 'IsEnabled' --> 'state of stop' aktiv/nicht aktiv inaktiv
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                // Derived from IsReadOnly, so OnTableItemChanged raises IsEnabled whenever
                // IsReadOnly changes.
                return (!this.IsReadOnly);
                
            }
           
        }

        #endregion


        #region events
        /// <summary>
        /// Die EventHandler für das itemChangedUiWeakEvent
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNeedleBedDistanceProperties>> ItemChanged
        {
            add
            {
                // Handlers are kept in the UiWeakEvent, and Cleanup clears them.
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
        /// Sortierung der Items nach ihrem Key
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override int CompareTo(object obj)
        {
            var data = obj as TableItemNeedleBedDistanceViewModel;
            if (data != null)
            {
                // Orders by ascending key: keys 3 and 5 give -2, so key 3 sorts first.
                return this.Key.Key - data.Key.Key;
            }
            // Objects of any other type fall back to the base comparison.
            return base.CompareTo(obj);
        }

        /// <summary>
        ///  Zerstören aller ViewmodelDependencies 
        /// </summary>
        public override void Cleanup()
        {
            // Removes the handler added in the constructor so that later data changes no longer
            // reach this view model.
            this.DataItem.TableItemChanged -= this.OnTableItemChanged;
            // Drops every handler registered through ItemChanged.
            this.itemChangedUiWeakEvent.Clear();
        }

        public override string ToString()
        {
            return this.DebuggerDisplay;
        }

        private void OnTableItemChanged(object sender, EventArgs<TableItemRefNeedleBedDistanceProperties> eventArgs)
        {
            // Maps each changed data property to the PropertyChanged notification of the matching
            // view-model property.
            switch (eventArgs.Argument)
            {

                case TableItemRefNeedleBedDistanceProperties.Key:
                    base.OnPropertyChanged(() => this.Key);
                    break;
                case TableItemRefNeedleBedDistanceProperties.DistanceComplete:
                    base.OnPropertyChanged(() => this.DistanceComplete);
                    break;
                case TableItemRefNeedleBedDistanceProperties.DistanceFront:
                    base.OnPropertyChanged(() => this.DistanceFront);
                    break;
                case TableItemRefNeedleBedDistanceProperties.DistanceRear:
                    base.OnPropertyChanged(() => this.DistanceRear);
                    break;
                case TableItemRefNeedleBedDistanceProperties.ItemColor:
                    base.OnPropertyChanged(() => this.ItemColor);
                    // IndicatorColor is read from ItemColor and must be refreshed with it.
                    base.OnPropertyChanged(() => this.IndicatorColor);
                    break;
                case TableItemRefNeedleBedDistanceProperties.Description:
                    base.OnPropertyChanged(() => this.Description);
                    break;
                case TableItemRefNeedleBedDistanceProperties.IsReadOnly:
                    base.OnPropertyChanged(() => this.IsReadOnly);
                    // IsEnabled is the negation of IsReadOnly and must be refreshed with it.
                    base.OnPropertyChanged(() => this.IsEnabled);
                    break;
                case TableItemRefNeedleBedDistanceProperties.SortIndex:
                    base.OnPropertyChanged(() => this.SortIndex);
                    break;
                // Properties without a case raise no PropertyChanged, but they are still forwarded
                // below.
                default:
                    break;
            }

            // Item-level listeners are notified first, with this item as the sender.
            this.itemChangedUiWeakEvent.FireEvent(this,
                new EventArgs<TableItemRefNeedleBedDistanceProperties>(eventArgs.Argument));

            // The table then raises its own ItemChanged with the table as sender and this item
            // passed in the arguments, so one handler can watch every row.
            this.ParentViewModel.FireItemChangeEvent(this,
                new EventArgs<TableItemRefNeedleBedDistanceProperties>(eventArgs.Argument));
        }
        #endregion

    }
}
