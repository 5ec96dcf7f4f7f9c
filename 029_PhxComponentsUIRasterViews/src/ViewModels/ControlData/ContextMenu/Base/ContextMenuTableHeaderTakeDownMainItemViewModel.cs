namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
    using Phx.Components.Data.PatternData.Tables;

    /// <summary>
    /// ViewModel für Kontextmenü TakeDownMain
    /// </summary>
    public class ContextMenuTableHeaderTakeDownMainItemViewModel : ContextMenuTableHeaderItemViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContextMenuTableHeaderTakeDownMainItemViewModel"/> class.
        /// </summary>
        /// <param name="kind">TableKind für die Header Item</param>
        /// <param name="isSubHeader">wenn SubHeader angezeigt werden sollen sonst sind nur die Overview Header sichtbar</param>
        public ContextMenuTableHeaderTakeDownMainItemViewModel(TableKind kind, bool isSubHeader = false)
        : base(kind, isSubHeader)
        {
        }

        /// <summary>
        /// Gets oder setzt den Sichtbarkeitsstatus von Takedown-Bezogenen Teilen der UI
        /// </summary>
        public UiTakeDownDataVisibility TakeDownDataVisibility { get; set; }

        /// <summary>
        /// Gets den Text für den <see cref="WazTypeIndicator"/>
        /// </summary>
        public string WazTypeIndicatorTextResource => this.TakeDownDataVisibility switch
        {
            UiTakeDownDataVisibility.All => "SymbolView_ContexMenuTooltip_WazTypeUndefined",
            UiTakeDownDataVisibility.RollerTakeDown => "SymbolView_ContexMenuTooltip_WazTypeWMF",
            UiTakeDownDataVisibility.BeltTakeDown => "SymbolView_ContexMenuTooltip_WazTypeWBF",
            _ => string.Empty,
        };
    }
}
