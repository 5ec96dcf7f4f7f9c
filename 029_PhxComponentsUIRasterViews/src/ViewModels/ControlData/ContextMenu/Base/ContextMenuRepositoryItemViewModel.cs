namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
    using System;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.UI.RasterViews.ViewModels.ControlData.SymbolView.Elements.Props;
    using Phx.Components.ViewModelFactory.Base;

    /// <summary>
    /// Kontext-Menü für Repositories
    /// </summary>
    public class ContextMenuRepositoryItemViewModel : ContextMenuActiveItemViewModel
    {
        /// <summary>
        /// A repository can be replaced at run time, for example when racking switches between
        /// relative and absolute mode.
        /// </summary>
        private IRepositoryBindingBase repository;
        private TableKind? tableKind;
        private ControlDataKind? controlDataKind;
        /// <summary>
        /// The range defaults to zero up to int.MaxValue until a caller narrows it.
        /// </summary>
        private int minimumValue = 0;
        private int maximumValue = int.MaxValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextMenuRepositoryItemViewModel"/> class.
        /// </summary>
        /// <param name="tableKind">Tabellenart</param>
        /// <param name="repository">Repository welches zum holen und setzen der Tabellenwerte benutzt wird</param>
        public ContextMenuRepositoryItemViewModel(TableKind tableKind, IRepositoryItem repository)
        {
            // Table entries set only TableKind and leave ControlDataKind null, so IsTableKind is
            // true for them alone.
            this.Repository = repository;
            this.TableKind = tableKind;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextMenuRepositoryItemViewModel"/> class.
        /// </summary>
        /// <param name="controlDataKind">Art des zu bearbeitenden ControlData-Datensatz</param>
        /// <param name="repository">Repository welches zum holen und setzen der Werte benutzt wird</param>
        public ContextMenuRepositoryItemViewModel(ControlDataKind controlDataKind, IRepositoryBindingBase repository)
        {
            // Sets only ControlDataKind; TableKind stays null, so IsTableKind reports false.
            this.Repository = repository;
            this.ControlDataKind = controlDataKind;
        }

        /// <summary>
        /// Gets oder setzt das Repository welches zum holen und setzen der Tabellenwerte benutzt wird
        /// </summary>
        public IRepositoryBindingBase Repository
        {
            get => this.repository;
            set
            {
                // Only a different reference notifies, so bindings that read Value refresh only
                // after an actual swap.
                if (this.repository != value)
                {
                    this.repository = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets oder setzt die Tabellenart welche im Kontextmenü angezeigt wird
        /// </summary>
        public TableKind? TableKind
        {
            get => this.tableKind;
            // Settable only in the constructor, so an entry never switches between table and
            // record kind.
            private set { this.tableKind = value; }
        }

        /// <summary>
        /// Gets oder setzt die Art des zu bearbeitenden ControlData-Datensatz
        /// </summary>
        public ControlDataKind? ControlDataKind
        {
            get => this.controlDataKind;
            set => this.controlDataKind = value;
        }

        /// <summary>
        /// Gets a value indicating whether liegt eine reine Tabellenart im Menü vor
        /// </summary>
        public bool IsTableKind => this.tableKind.HasValue;

        /// <summary>
        /// Gets oder setzt einen Wert, der angibt, ob die Menüoption auf der Oberseite des Contextmenüs angezeigt wird.
        /// </summary>
        public bool IsOversizedMenuItem { get; set; }

        /// <summary>
        /// Gets oder setzt der Wert im Controldata-Datensatz
        /// </summary>
        public object Value
        {
            // Reads through the delegate against the current repository; without GetValue the
            // value is null.
            get => this.GetValue?.Invoke(this.repository);
            set
            {
                // The write is silently dropped unless both delegates are set, so a read-only
                // entry never changes the record or notifies.
                if (this.GetValue != null && this.SetValue != null)
                {
                    // Notifies after the delegate returns, so bindings reread a value that is
                    // already stored.
                    this.SetValue.Invoke(this.repository, value);
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets ein Wert ob es Werte zum holen und setzen eines Wertes gibt
        /// </summary>
        public virtual bool HasValue => this.GetValue != null && this.SetValue != null;

        /// <summary>
        /// Gets oder setzt die Methode den Wert im Controldata-Datensatz zu setzten
        /// </summary>
        public Action<IRepositoryBindingBase, object> SetValue { get; set; }

        /// <summary>
        /// Gets oder setzt die Methode den Wert im Controldata-Datensatz zu holen
        /// </summary>
        public Func<IRepositoryBindingBase, object> GetValue { get; set; }

        /// <summary>
        /// Gets oder setzt der minimale Wert
        /// </summary>
        public int MinimumValue
        {
            get => this.minimumValue;
            set
            {
                if (this.minimumValue != value)
                {
                    this.minimumValue = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets oder setzt der maximale Wert
        /// </summary>
        public int MaximumValue
        {
            get => this.maximumValue;
            set
            {
                if (this.maximumValue != value)
                {
                    this.maximumValue = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }
    }
}
