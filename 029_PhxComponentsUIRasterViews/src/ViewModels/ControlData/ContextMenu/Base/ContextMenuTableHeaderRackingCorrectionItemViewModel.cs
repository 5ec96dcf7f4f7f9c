namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
    using Phx.Components.Data.PatternData.Tables;
    
    /// <summary>
    ///  Kontext-Menü für RackingCorrection
    /// </summary>
    public class ContextMenuTableHeaderRackingCorrectionItemViewModel : ContextMenuTableHeaderItemViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContextMenuTableHeaderRackingCorrectionItemViewModel"/> class.
        /// </summary>
        /// <param name="kind">TableKind für die Header Item</param>
        /// <param name="isSubHeader">wenn SubHeader angezeigt werden sollen sonst sind nur die Overview Header sichtbar</param>
        public ContextMenuTableHeaderRackingCorrectionItemViewModel(TableKind kind, bool isSubHeader = false)
        : base(kind, isSubHeader)
        {
        }

        /// <summary>
        /// Gets oder setzt die Sichtbarkeit des Headers der zusätzlichen RackingLeftRight-Tabellen
        /// </summary>
        public bool IsAdditionalLeftRightVisible { get; set; }

        /// <summary>
        /// Gets oder setzt die Sichtbarkeit des Headers der zusätzlichen RackingFrontRear-Tabellen
        /// </summary>
        public bool IsAdditionalFrontRearVisible { get; set; }
    }
}
