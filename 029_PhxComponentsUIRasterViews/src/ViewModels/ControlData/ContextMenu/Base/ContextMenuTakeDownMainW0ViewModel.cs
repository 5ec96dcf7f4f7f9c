namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.ViewModelFactory.Base;

    /// <summary>
    /// Kontext-Menü für TakedownMainW0
    /// </summary>
    internal class ContextMenuTakeDownMainW0ViewModel : ContextMenuRepositoryItemViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContextMenuTakeDownMainW0ViewModel"/> class.
        /// </summary>
        /// <param name="controlDataKind">Art des zu bearbeitenden ControlData-Datensatz</param>
        /// <param name="repositoryItem">Repository welches zum holen und setzen der Werte benutzt wird</param>
        public ContextMenuTakeDownMainW0ViewModel(ControlDataKind controlDataKind,  IRepositoryBindingBase repositoryItem)
            : base(controlDataKind, repositoryItem)
        {
        }

        /// <summary>
        /// Gets oder sets den Sichtbarkeitsstatus von Takedown-Bezogenen Teilen der UI
        /// </summary>
        public UiTakeDownDataVisibility TakeDownDataVisibility { get; set; }

        /// <summary>
        /// Gets den Beschreibungstext für Option Rollen
        /// </summary>
        public string WmfW0DescriptionStringResource => "SymbolView_ContexMenu_WazTypeWmfW0Description";

        /// <summary>
        /// Gets den Beschreibungstext für Option Gurtband
        /// </summary>
        public string WbfW0DescriptionStringResource => "SymbolView_ContexMenu_WazTypeWbfW0Description";
    }
}
