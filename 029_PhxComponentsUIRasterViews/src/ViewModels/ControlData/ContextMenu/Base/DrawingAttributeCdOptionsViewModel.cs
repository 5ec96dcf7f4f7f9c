namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
    using Phx.Components.Data.PatternData.DrawingAttributes;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.UI.RasterViews.ViewModels.ControlData.Base;
    using Phx.Components.ViewModelFactory.Base;


    using Phx.Components.UI.RasterViews.ViewModels.ControlData.SymbolView.Elements.Props.DrawingAttribute;
    using Phx.WpfBasics;

    /// <summary>
    /// Kontextmenü-Option zur Auswahl von DrawingAttributes
    /// </summary>
    public class DrawingAttributeCdOptionsViewModel : ContextMenuActiveItemViewModel
    {
        private string displayText;
        private string indicatorText;
        private System.Windows.Media.Color indicatorColor;

        public DrawingAttributeCdOptionsViewModel(object drawingAttribute)
        {
            // The attribute is fixed at construction and has no setter.
            this.DrawingAttribute = drawingAttribute;
        }

        /// <summary>
        /// Liefert oder setzt den Wert zur Anzeige als Matpunkt oder Lineatur
        /// </summary>
        public string DisplayText
        {
            get => this.displayText;

            set
            {
                // Only a changed text notifies, so repeated assignments with the same string cause
                // no rebinding.
                if (this.displayText != value)
                {
                    this.displayText = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Die DrawingAttribute die über die Auswahl gesetzt werden
        /// </summary>
        public object DrawingAttribute { get; }

        /// <summary>
        /// Liefert oder setzt die Farbe des LedIndicators, falls die Option aktiv ist
        /// </summary>
        public System.Windows.Media.Color IndicatorColor
        {
            get => this.indicatorColor;
            set
            {
                // Color is a value type, so this compares channel values rather than references.
                if (this.indicatorColor != value)
                {
                    this.indicatorColor = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Liefert oder setzt den Text des LedIndicators
        /// </summary>
        public string IndicatorText
        {
            get => this.indicatorText;
            set
            {
                // Only a changed text notifies; a null text is compared like any other value.
                if (this.indicatorText != value)
                {
                    this.indicatorText = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }
    }
}
