using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Controls
{
    /// <summary>
    /// Check box of the grid cells (CheckAbleIcon draws it as an icon): it knows whether its cell
    /// is selected and can be toggled from the keyboard handling of the grid.
    /// </summary>
    public class IconCheckBox : CheckBox
    {
        public static readonly RoutedEvent SelectedEvent =
            EventManager.RegisterRoutedEvent(nameof(Selected), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(IconCheckBox));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(IconCheckBox),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, OnIsSelectedChanged));

        /// <summary>
        /// Raised whenever IsSelected changes, so the look can follow the selection of the cell.
        /// </summary>
        public event RoutedEventHandler Selected
        {
            add { AddHandler(SelectedEvent, value); }
            remove { RemoveHandler(SelectedEvent, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Toggles the box as a click does (the grid calls it for the Space key in the cell).
        /// </summary>
        public void AutomationButtonBaseClick()
        {
            OnClick();
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((IconCheckBox)d).RaiseEvent(new RoutedEventArgs(SelectedEvent, d));
        }
    }
}
