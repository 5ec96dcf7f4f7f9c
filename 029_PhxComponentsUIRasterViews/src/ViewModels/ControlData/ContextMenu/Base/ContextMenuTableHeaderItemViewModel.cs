namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
    using Phx.Components.ViewModelFactory.Base;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;

    /// <summary>
    /// ViewModel für Kontextmenüeinträge
    /// </summary>
    public class ContextMenuTableHeaderItemViewModel : ContextMenuItemBaseViewModel
    {
        /// <summary>
        /// Text in der Kopfzeile des ContextMenüs
        /// </summary>
        private string headerText;

        /// <summary>
        /// Soll der Datensatz anstelle des Titels mit Übrschrift angezeigt werden.
        /// Wichtig für Bindings sonst immer sichtbar.
        /// </summary>
        private bool isSubHeader;

        /// <summary>
        /// Wert für die TableKind
        /// </summary>
        private TableKind kind;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextMenuTableHeaderItemViewModel"/> class.
        /// </summary>
        /// <param name="kind">TableKind für die Header Item</param>
        /// <param name="isSubHeader">wenn SubHeader angezeigt werden sollen sonst sind nur die Overview Header sichtbar.</param>
        public ContextMenuTableHeaderItemViewModel(TableKind kind, bool isSubHeader = false)
        {
            // Kind has no notification, so a later change to it does not refresh bindings.
            this.Kind = kind;
            this.IsSubHeader = isSubHeader;
            // Marks the entry as a table header for the menu; every derived header shares this
            // type.
            this.ContextMenuItemType = ContextMenuItemType.TableHeader;
        }

        /// <summary>
        /// Gets oder setzt den Text in der Kopfzeile des ContextMenüs
        /// </summary>
        public string HeaderText
        {
            get => this.headerText;
            set
            {
                if (this.headerText != value)
                {
                    this.headerText = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets oder setzt den Wert, ob der Datensatz anstelle des Titels mit Überschrift angezeigt werden soll.
        /// </summary>
        public bool IsSubHeader
        {
            get => this.isSubHeader;
            set
            {
                // Notifies so the binding can switch between title and subheader display.
                if (this.isSubHeader != value)
                {
                    this.isSubHeader = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets oder setzt den Wert für die TableKind
        /// </summary>
        public TableKind Kind
        {
            get => this.kind;
            set => this.kind = value;
        }
    }
}
