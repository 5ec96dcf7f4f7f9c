using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;
using Phx.Components.UI.BasicControls.Controls.DataGrid;

namespace Phx.Components.UI.BasicControls.Behavior
{
    /// <summary>
    /// Dieses Verhalten bildet die Grundlage für das automatische Scrollen eines DataGrid. 
    /// Wichtig bei dieser Wirkungsweise sind der/die zu benutzenden Tastatureingabewerte. 
    /// Bei der Bedienung mit der Tastatur wird outomtisch auf den nächsten Wert im DataGrid gescrollt. 
    /// Festzuhalten bleibt, dass Pfeil, Pos1, Ende und auch die verschiedenen Buchstabenkombination, 
    /// die mit Alt oder Strg verbunden werden, scrollfähig sind.
    /// </summary>
    public class DataGridScrollToSelectedItemBehavior : Behavior<DataGridBase>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectionChanged += OnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SelectionChanged -= OnSelectionChanged;
        }

        /// <summary>
        /// Methode für die eigentliche Ausführung der oben gennanten Wirkungsweise
        /// </summary>
        /// <param name="sender">Objekt</param>
        /// <param name="e">Werte für das Routed-Event</param>
        private void OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Returns early only when an automation client listens for selection events and
            // nothing is selected. Otherwise a null selection falls through to the deferred check,
            // which then does nothing.
            if ((AutomationPeer.ListenerExists(AutomationEvents.SelectionItemPatternOnElementAddedToSelection)
                 || AutomationPeer.ListenerExists(AutomationEvents.SelectionItemPatternOnElementSelected)
                 || AutomationPeer.ListenerExists(AutomationEvents.SelectionItemPatternOnElementRemovedFromSelection))
                && (AssociatedObject.SelectedItem is null))
            {
                return;
            }

            // Deferred through the dispatcher so it runs after the selection change is processed.
            // The selection is read again because it may have changed meanwhile.
            AssociatedObject.Dispatcher.InvokeAsync(delegate
            {
                if (AssociatedObject.SelectedItems.Count == 1 && AssociatedObject.SelectedItem is not null)
                {
                    // Scrolls only for a single selected row. UpdateLayout runs first so the rows
                    // are measured before ScrollIntoView.
                    AssociatedObject.UpdateLayout();
                    AssociatedObject.ScrollIntoView(AssociatedObject.SelectedItem, null);
                }
            });
        }
    }
}
