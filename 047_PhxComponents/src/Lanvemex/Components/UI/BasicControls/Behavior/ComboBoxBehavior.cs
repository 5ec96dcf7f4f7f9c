/*
 * Adds three opt-in behaviors to a ComboBox through attached bool properties. DirectOpen puts the
 * enclosing DataGrid cell into edit mode on a left mouse press. DirectClose ends editing and
 * deselects that cell when the drop-down closes. IgnoreSelectionChanged marks the combo's
 * SelectionChanged as handled so it stops bubbling. Each property-changed callback hooks its
 * handler together with Loaded and Unloaded: Unloaded strips the handlers, and the next Loaded
 * re-adds every one whose flag is still true. Every subscription is preceded by a removal, which
 * keeps each handler attached at most once per element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.BasicControls.Behavior
{
    /// <summary>
    /// Stellt Verhaltensweisen die auf ein 'ComboBox' angewendet werden kann bereit
    /// </summary>
    public static class ComboBoxBehavior
    {
        #region constants

        /// <summary>
        /// Berechtigungen zum öffnen/schließen einer Combobox direkt anhängen
        /// </summary>
        public static readonly DependencyProperty DirectCloseProperty =
            DependencyProperty.RegisterAttached("DirectClose", typeof (bool), typeof (ComboBoxBehavior),
                                                new PropertyMetadata(false, OnDirectCloseChanged));

        /// <summary>
        /// Attached flag read by OnDirectOpenChanged and OnLoaded; default false.
        /// </summary>
        public static readonly DependencyProperty DirectOpenProperty =
            DependencyProperty.RegisterAttached("DirectOpen", typeof (bool), typeof (ComboBoxBehavior),
                                                new PropertyMetadata(false, OnDirectOpenChanged));

        /// <summary>
        /// When true on a ComboBox, its SelectionChanged events are marked handled before they
        /// bubble further; default false.
        /// </summary>
        public static readonly DependencyProperty IgnoreSelectionChangedProperty =
            DependencyProperty.RegisterAttached("IgnoreSelectionChanged", typeof (bool), typeof (ComboBoxBehavior),
                                                new PropertyMetadata(false, OnIgnoreSelectionChangedChanged));

        #endregion

        #region publicStaticMethods

        /// <summary>
        /// Liefert den aktuellen Wert der zugeordneten Abhängigkeitseigenschaft
        /// </summary>
        /// <param name="obj">Element für das die Eigenschaft gelesen werden soll</param>
        /// <returns>Aktueller Wert der Abhängigkeitseigenschaft</returns>
        public static bool GetDirectClose(DependencyObject obj)
        {
            return (bool) obj.GetValue(DirectCloseProperty);
        }

        public static bool GetDirectOpen(DependencyObject obj)
        {
            return (bool) obj.GetValue(DirectOpenProperty);
        }

        public static bool GetIgnoreSelectionChanged(DependencyObject obj)
        {
            return (bool) obj.GetValue(IgnoreSelectionChangedProperty);
        }

        /// <summary>
        /// Setzt den Wert der zugeordneten Abhängigkeitseigenschaft
        /// </summary>
        /// <param name="obj">Element dessen Abhängigkeitseigenschaft gesetzt werden soll</param>
        /// <param name="value">Wert der zugeordneten Abhängigkeitseigenschaft</param>
        public static void SetDirectClose(DependencyObject obj, bool value)
        {
            obj.SetValue(DirectCloseProperty, value);
        }

        public static void SetDirectOpen(DependencyObject obj, bool value)
        {
            obj.SetValue(DirectOpenProperty, value);
        }

        public static void SetIgnoreSelectionChanged(DependencyObject obj, bool value)
        {
            obj.SetValue(IgnoreSelectionChangedProperty, value);
        }

        #endregion

        #region privateStaticMethods

        /// <summary>
        /// Erlaubt es den Wert der zugeordneten Abhängigkeitseigenschaft des 'ComboBox' Objekts zu ändern
        /// </summary>
        /// <param name="d">Referenz auf ein Element mit nachweislich dem Datentyp der zugeordneten Abhängigkeitseigenschaft</param>
        /// <param name="e"> Eigenschaft die sich ändert aber auch, bei Bedarf, exakt den vorherigen sowie aktuellen Wert für diese Änderung enthält</param>
        private static void OnDirectCloseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only ComboBox targets are handled; on other elements the flag is stored but has no
            // effect.
            if (d is not ComboBox combo) return;
            // Removing first and adding only for true means toggling the flag repeatedly leaves at
            // most one subscription, and none while it is false.
            combo.DropDownClosed -= OnDropDownClosed;
            if ((bool) e.NewValue) combo.DropDownClosed += OnDropDownClosed;
            // Loaded and Unloaded are hooked whatever the new value, so OnLoaded can re-apply the
            // current flags after the combo re-enters the visual tree.
            combo.Loaded -= OnLoaded;
            combo.Loaded += OnLoaded;
            combo.Unloaded -= OnUnloaded;
            combo.Unloaded += OnUnloaded;
        }

        private static void OnDirectOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Accepts any FrameworkElement, unlike the other two callbacks, and adds the mouse
            // handler for true and false alike; only for a ComboBox does OnLoaded later drop it
            // again when GetDirectOpen returns false.
            if (d is not FrameworkElement element) return;
            // The tunneling Preview event runs before the bubbling MouseLeftButtonDown handlers of
            // the element and its children.
            element.PreviewMouseLeftButtonDown -= OnDirectOpenMouseLeftButtonDown;
            element.PreviewMouseLeftButtonDown += OnDirectOpenMouseLeftButtonDown;
            element.Loaded -= OnLoaded;
            element.Loaded += OnLoaded;
            element.Unloaded -= OnUnloaded;
            element.Unloaded += OnUnloaded;
        }

        private static void OnDirectOpenMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Without an enclosing DataGridCell, or a DataGrid above that cell, the press passes
            // on unchanged.
            var cell = (sender as FrameworkElement).FindVisualParent<DataGridCell>();
            if (cell is null) return;
            var grid = cell.FindVisualParent<DataGrid>();
            if (grid is null) return;
            // Clearing the grid's cell selection, then focusing and selecting this cell, leaves it
            // as the only selected cell before BeginEdit is called. The event is not marked
            // handled, so the press still reaches the control itself.
            grid.SelectedCells.Clear();
            cell.Focus();
            cell.IsSelected = true;
            grid.BeginEdit();
        }

        private static void OnDropDownClosed(object sender, EventArgs e)
        {
            // As soon as the drop-down closes, the cell holding the combo leaves edit mode and
            // loses its selection; outside a DataGridCell nothing changes.
            if (sender is not ComboBox combo) return;
            var cell = combo.FindVisualParent<DataGridCell>();
            if (cell is null) return;
            cell.IsEditing = false;
            cell.IsSelected = false;
        }

        private static void OnIgnoreSelectionChangedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ComboBox combo) return;
            combo.SelectionChanged -= OnSelectionChanged;
            if ((bool) e.NewValue) combo.SelectionChanged += OnSelectionChanged;
            combo.Loaded -= OnLoaded;
            combo.Loaded += OnLoaded;
            combo.Unloaded -= OnUnloaded;
            combo.Unloaded += OnUnloaded;
        }

        private static void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marking the routed event handled keeps ordinary handlers on ancestors, such as a
            // hosting DataGrid, from seeing the combo's selection change; handlers registered for
            // handled events still receive it.
            e.Handled = true;
        }

        private static void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Removes every handler but Loaded, whichever property added it; removing one that was never
            // added has no effect.
            if (sender is not ComboBox combo) return;
            combo.DropDownClosed -= OnDropDownClosed;
            combo.PreviewMouseLeftButtonDown -= OnDirectOpenMouseLeftButtonDown;
            combo.SelectionChanged -= OnSelectionChanged;
            combo.Unloaded -= OnUnloaded;
        }

        private static void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Non-ComboBox elements that got Loaded from OnDirectOpenChanged are ignored here and
            // in OnUnloaded, so their mouse handler stays as subscribed.
            if (sender is not ComboBox combo) return;
            // Each handler is removed and then re-added only if its flag is true now, restoring
            // what OnUnloaded took away according to the current values.
            combo.DropDownClosed -= OnDropDownClosed;
            if (GetDirectClose(combo)) combo.DropDownClosed += OnDropDownClosed;
            combo.PreviewMouseLeftButtonDown -= OnDirectOpenMouseLeftButtonDown;
            if (GetDirectOpen(combo)) combo.PreviewMouseLeftButtonDown += OnDirectOpenMouseLeftButtonDown;
            combo.SelectionChanged -= OnSelectionChanged;
            if (GetIgnoreSelectionChanged(combo)) combo.SelectionChanged += OnSelectionChanged;
            // Unloaded has to be re-subscribed because OnUnloaded removes itself.
            combo.Unloaded -= OnUnloaded;
            combo.Unloaded += OnUnloaded;
        }

        #endregion
    }
}
