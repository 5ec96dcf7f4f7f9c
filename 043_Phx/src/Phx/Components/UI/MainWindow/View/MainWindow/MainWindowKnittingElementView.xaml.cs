/*
 * Manages the window placement for the knitting-element main window. The constructor restores the
 * position, size and window state kept in IInterProcessData, then calls SizeToScreen and
 * MoveIntoView on that result. OnClosed stores the current placement under the same
 * KnittingElement key. OnLoaded forwards the DockSite to the view model, then activates and shows
 * the window.
 */
using System;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;

namespace Phx.Components.UI.MainWindow.View.MainWindow
{
    public partial class MainWindowKnittingElementView : MainWindowBaseView
    {
        public MainWindowKnittingElementView()
        {
            InitializeComponent();
            LoadChromeTitleBarRightContentTemplate();
            // Loading first means the later screen-fit and move-into-view steps correct the
            // restored values; the other order would let the stored placement override them.
            LoadWindowSize();
            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
            this.DockSite.Focus();
        }

        protected override void OnClosed(EventArgs e)
        {
            // The save goes through the KnittingElement setter, which pairs with the getter in
            // LoadWindowSize. It runs before base.OnClosed.
            SaveWindowSize();
            base.OnClosed(e);
        }

        private void LoadWindowSize()
        {
            IInterProcessData interProcessData;
            interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetMainWindowKnittingElementPositionSizeAndWindowsState());
        }

        private void SaveWindowSize()
        {
            DependencyInjectionFactory.GetInstance<IInterProcessData>().SetMainWindowKnittingElementPositionSizeAndWindowsState(this.GetPositionSizeAndWindowsState());
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            MainWindowViewModelBase mainWindowViewModelBase = this.DataContext as MainWindowViewModelBase;
            // If DataContext is null or another type, the view model is skipped and the window is
            // still activated and shown.
            if (mainWindowViewModelBase != null)
            {
                mainWindowViewModelBase.OnMainWindowLoadedCalled(this.DockSite);
            }

            this.Activate();
            this.Show();
        }
    }
}
