namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
    /// <summary>
    /// Einfaches Auswahl Kontextmenü an dem der Wert im ViewModel gesetzt wird.
    /// </summary>
    public class ContextMenuSimpleOptionViewModel : ContextMenuActiveItemViewModel
    {
        /// <summary>
        /// Gets oder setzt ob das Eintrag selektiert wurde
        /// </summary>
        public bool IsSelected { get; set; }
    }
}
