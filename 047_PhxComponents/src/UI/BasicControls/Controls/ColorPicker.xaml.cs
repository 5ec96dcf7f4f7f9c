using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace Phx.Components.UI.BasicControls.Controls
{
    /// <summary>
    /// Interaction logic for ColorPicker.xaml
    /// </summary>
    public partial class ColorPicker : UserControl
    {
        #region Dependency Props
        /// <summary>
        /// Identifiziert die <see cref="InitialColor"/> Abhängigkeitseigenschaft.
        /// </summary>
        /// <returns>
        /// Der Bezeichner für die <see cref="InitialColor"/> Abhängigkeitseigenschaft.
        /// </returns>
        public static readonly DependencyProperty InitialColorProperty =
            DependencyProperty.Register(
                "InitialColor",
                typeof(Color),
                typeof(ColorPicker),
                new UIPropertyMetadata(Colors.Red));

        /// <summary>
        /// Identifiziert die <see cref="SelectedColor"/> Abhängigkeitseigenschaft.
        /// </summary>
        /// <returns>
        /// Der Bezeichner für die <see cref="SelectedColor"/> Abhängigkeitseigenschaft.
        /// </returns>
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register(
                "SelectedColor",
                typeof(Color),
                typeof(ColorPicker),
                new FrameworkPropertyMetadata(Colors.Blue)
                {
                    BindsTwoWayByDefault = true,
                    DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

        /// <summary>
        /// Identifiziert die <see cref="CanChangeAlpha"/> Abhängigkeitseigenschaft.
        /// </summary>
        /// <returns>
        /// Der Bezeichner für die <see cref="CanChangeAlpha"/> Abhängigkeitseigenschaft.
        /// </returns>
        public static readonly DependencyProperty CanChangeAlphaProperty =
            DependencyProperty.Register(
                "CanChangeAlpha",
                typeof(bool),
                typeof(ColorPicker),
                new UIPropertyMetadata(false));
        #endregion
        #region Props

        /// <summary>
        /// Die ausgewählte Farbe
        /// </summary>
        public Color SelectedColor
        {
            get => (Color)this.GetValue(SelectedColorProperty);
            set => this.SetValue(SelectedColorProperty, value);
        }

        /// <summary>
        /// Die initial gesetzte Farbe
        /// </summary>
        public Color InitialColor
        {
            get => (Color)this.GetValue(InitialColorProperty);
            set => this.SetValue(InitialColorProperty, value);
        }

        /// <summary>
        /// Gibt an, ob der Alpha-Wert (Transparenz) einstellbar sein soll
        /// </summary>
        public bool CanChangeAlpha
        {
            get => (bool)this.GetValue(CanChangeAlphaProperty);
            set => this.SetValue(CanChangeAlphaProperty, value);
        }

        /// <summary>
        /// Identifiziert die <see cref="IsCloseButtonVisible"/> Abhängigkeitseigenschaft.
        /// </summary>
        /// <returns>
        /// Der Bezeichner für die <see cref="IsCloseButtonVisible"/> Abhängigkeitseigenschaft.
        /// </returns>
        public static readonly DependencyProperty IsCloseButtonVisibleProperty =
            DependencyProperty.Register(
                "IsCloseButtonVisible",
                typeof(bool),
                typeof(ColorPicker),
                new PropertyMetadata(true));

        /// <summary>
        /// Gibt an ob der unten eingeblendete Close-Button sichtbarkeit finden soll.
        /// </summary>
        public bool IsCloseButtonVisible
        {
            get => (bool)this.GetValue(IsCloseButtonVisibleProperty);
            set => this.SetValue(IsCloseButtonVisibleProperty, value);
        }
        #endregion

        #region CTor

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorPicker" /> class.
        /// </summary>
        public ColorPicker()
        {
            this.InitializeComponent();
            // This repeats the registered default of false as a local value. It follows
            // InitializeComponent, so a value set in this control's own XAML is overwritten, while
            // a value set by the user of the control afterwards still applies.
            this.CanChangeAlpha = false;
        }
        #endregion

        #region Eventhandler

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            // Closing only works when the picker is the direct logical child of a PopupButton.
            // Inside any other container the click does nothing.
            if (this.Parent is PopupButton parentPopupButton)
            {
                // Setting IsDropDownOpen to false closes the popup. SelectedColor keeps whatever
                // value was already pushed, since it updates its source on every change.
                parentPopupButton.IsDropDownOpen = false;
            }
        }
        #endregion
    }
}
