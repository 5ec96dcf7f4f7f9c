/*
 * Runs the trigger's actions for its event, but ignores mouse-button events from any button other
 * than left; other event args pass through unchanged.
 */
using System;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Phx.Components.UI.BasicControls.Behavior
{
    public class LeftMouseDoubleClickEventTrigger : EventTrigger
    {
        protected override void OnEvent(EventArgs eventArgs)
        {
            if (eventArgs is MouseButtonEventArgs args && args.ChangedButton != MouseButton.Left) return;
            base.OnEvent(eventArgs);
        }
    }
}
