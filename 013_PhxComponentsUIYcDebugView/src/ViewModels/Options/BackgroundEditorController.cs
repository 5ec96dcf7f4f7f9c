/*
 * Opens at most one background editor popup, owned by the application's main window and bound to
 * the given option view model. It raises its Closed event whether the window is closed by the user
 * or through Close.
 */
using System;
using System.Windows;
using Phx.Components.Infrastructure;
using Phx.Components.UI.YcView.Common.Resources;

namespace Phx.Components.UI.YcDebugView.ViewModels.Options
{
    public class BackgroundEditorController
    {
        private readonly WeakEvent closedWeakEvent = new WeakEvent();

        private BackgroundEditorWindow backgroundEditorWindow;

        /// <summary>
        /// Unsubscribes before closing the window so that OnClosed does not run as well and the
        /// event is raised only once, here. The field is cleared before the event is raised, so a
        /// handler that calls Close again returns at the null check.
        /// </summary>
        public void Close()
        {
            if (this.backgroundEditorWindow == null)
            {
                return;
            }

            this.backgroundEditorWindow.Closed -= OnClosed;
            this.backgroundEditorWindow.Close();
            this.backgroundEditorWindow = null;

            this.closedWeakEvent.FireEvent(this, new EventArgs());
        }

        public event EventHandler<EventArgs> Closed
        {
            add => this.closedWeakEvent.Add(value);
            remove => this.closedWeakEvent.Remove(value);
        }

        public void Open(OptionViewModel viewmodel)
        {
            // A call while a window already exists is ignored, so the popup is never duplicated.
            if (this.backgroundEditorWindow != null)
            {
                return;
            }

            this.backgroundEditorWindow = new BackgroundEditorWindow
            {
                Owner = Application.Current.MainWindow,
                DataContext = viewmodel
            };

            this.backgroundEditorWindow.InitViewModel();

            this.backgroundEditorWindow.Closed += OnClosed;

            this.backgroundEditorWindow.Show();
        }

        private void OnClosed(object sender, EventArgs eventArgs)
        {
            this.backgroundEditorWindow.Closed -= OnClosed;
            this.backgroundEditorWindow = null;

            this.closedWeakEvent.FireEvent(this, new EventArgs());
        }
    }
}
