/*
 * Opens and closes a single non-modal background editor window. BackgroundEditorController keeps
 * the open window in a field. Open creates the window, owned by the main window and bound to the
 * given OptionViewModel. Close and the window's own Closed event both clear the field and raise
 * the controller's Closed event, which is held as a weak event.
 */
using System;
using System.Windows;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.YcView.Common.Resources;
using Phx.Components.UI.YcView.ViewModels.Options;

namespace Phx.Components.UI.YcView.Common.Resources
{
    /// <summary>
    /// Interaction logic for BackgroundEditorWindow.xaml
    /// </summary>
    public partial class BackgroundEditorWindow : PopupBase
    {
        public BackgroundEditorWindow()
        {
            InitializeComponent();
        }
    }
}

namespace Phx.Components.UI.YcView.ViewModels.Options
{
    public class BackgroundEditorController
    {
        readonly WeakEvent closedWeakEvent = new WeakEvent();
        public event EventHandler<EventArgs> Closed
        {
            add => closedWeakEvent.Add(value);
            remove => closedWeakEvent.Remove(value);
        }
        public void Close()
        {
            if (backgroundEditorWindow == null)
                return;
            // Close unsubscribes before closing the window so that OnClosed does not also run, and
            // Closed is raised once per close.
            backgroundEditorWindow.Closed -= OnClosed;
            backgroundEditorWindow.Close();
            backgroundEditorWindow = null;
            closedWeakEvent.FireEvent(this, EventArgs.Empty);
        }

        BackgroundEditorWindow backgroundEditorWindow;

        public void Open (OptionViewModel viewmodel)
        {
            // A second Open while the window exists is ignored, so the first view model stays
            // bound.
            if (backgroundEditorWindow != null)
                return;//already open

            backgroundEditorWindow = new BackgroundEditorWindow { Owner = Application.Current.MainWindow, DataContext = viewmodel };
            backgroundEditorWindow.InitViewModel();
            backgroundEditorWindow.Closed += OnClosed;
            backgroundEditorWindow.Show();
        }

        void OnClosed(object sender, EventArgs eventArgs)
        {
            backgroundEditorWindow.Closed -= OnClosed;
            backgroundEditorWindow = null;
            closedWeakEvent.FireEvent(this, EventArgs.Empty);
        }
    }
}
