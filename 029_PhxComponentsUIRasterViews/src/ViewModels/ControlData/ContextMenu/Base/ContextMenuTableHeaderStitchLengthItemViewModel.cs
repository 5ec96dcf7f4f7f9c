namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
    using Phx.Components.Data.PatternData.Tables;

    /// <summary>
    /// ViewModel für Kontextmenü StitchLength und StitchWidth
    /// </summary>
    public class ContextMenuTableHeaderStitchLengthItemViewModel : ContextMenuTableHeaderItemViewModel
    {
        private string mmValueHeader;
        private string npValueHeader;
        private bool showMmValueHeader;
        private bool showNpValueHeader;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextMenuTableHeaderStitchLengthItemViewModel"/> class.
        /// </summary>
        /// <param name="kind">TableKind für die Header Item</param>
        /// <param name="isSubHeader">wenn SubHeader angezeigt werden sollen sonst sind nur die Overview Header sichtbar.</param>
        public ContextMenuTableHeaderStitchLengthItemViewModel(TableKind kind, bool isSubHeader = false)
        : base(kind, isSubHeader)
        {
        }

        /// <summary>
        /// Gets oder setzt MmValueHeader
        /// </summary>
        public string MmValueHeader
        {
            get => this.mmValueHeader;
            set
            {
                // Each of these setters notifies only on a real change, so setting a header twice
                // in a row refreshes the view once.
                if (this.mmValueHeader != value)
                {
                    this.mmValueHeader = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets oder setzt NpValueHeader
        /// </summary>
        public string NpValueHeader
        {
            get => this.npValueHeader;
            set
            {
                if (this.npValueHeader != value)
                {
                    this.npValueHeader = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets oder setzt ShowMmValueHeader
        /// </summary>
        public bool ShowMmValueHeader
        {
            get => this.showMmValueHeader;
            set
            {
                // The mm and np headers are shown independently; both, one or neither can be
                // visible.
                if (this.showMmValueHeader != value)
                {
                    this.showMmValueHeader = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets oder setzt ShowNpValueHeader
        /// </summary>
        public bool ShowNpValueHeader
        {
            get => this.showNpValueHeader;
            set
            {
                if (this.showNpValueHeader != value)
                {
                    this.showNpValueHeader = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }
    }
}
