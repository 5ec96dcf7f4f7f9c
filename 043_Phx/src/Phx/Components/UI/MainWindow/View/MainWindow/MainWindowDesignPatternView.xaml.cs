/*
 * Manages the window placement for the design-pattern main window and picks where docked windows
 * land. The constructor restores the stored position, size and state under the CPSDesign key
 * before resizing and moving the window into view. OnClosed stores the values again under that
 * key. OnLoaded gives the DockSite to the view model. OnWindowDefaultLocationRequested sends
 * non-floating, ungrouped docking windows to MainTab.
 */
using System;
using System.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;

namespace Phx.Components.UI.MainWindow.View.MainWindow
{
    public partial class MainWindowDesignPatternView : MainWindowBaseView
    {
        public MainWindowDesignPatternView()
        {
            InitializeComponent();
            LoadChromeTitleBarRightContentTemplate();
            // The restore comes first so that SizeToScreen and MoveIntoView adjust the restored
            // placement; swapping the order would let stored values undo those adjustments.
            LoadWindowSize();
            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
            this.DockSite.Focus();
        }

        protected override void OnClosed(EventArgs e)
        {
            // The save uses the CPSDesign setter, which pairs with the getter in LoadWindowSize; a
            // mismatched pair would lose the placement between sessions.
            SaveWindowSize();
            base.OnClosed(e);
        }

        private void LoadWindowSize()
        {
            IInterProcessData interProcessData;
            interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetMainWindowCPSDesignPositionSizeAndWindowsState());
        }

        private void SaveWindowSize()
        {
            DependencyInjectionFactory.GetInstance<IInterProcessData>().SetMainWindowCPSDesignPositionSizeAndWindowsState(this.GetPositionSizeAndWindowsState());
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            MainWindowViewModelBase mainWindowViewModelBase = this.DataContext as MainWindowViewModelBase;
            // A DataContext that is missing or of another type skips this call only; Activate and
            // Show still run.
            if (mainWindowViewModelBase != null)
            {
                mainWindowViewModelBase.OnMainWindowLoadedCalled(this.DockSite);
            }

            this.Activate();
            this.Show();
        }

        /// <summary>
        /// Answers a docking window's default-location request. A floating request returns early
        /// and keeps its default. A window with a non-empty WindowGroupName also keeps its default.
        /// Otherwise, for example a docked window whose group name is null or "", the target is set
        /// to MainTab.
        /// </summary>
        private void OnWindowDefaultLocationRequested(object sender, DockingWindowDefaultLocationEventArgs e)
        {
            if (e.ShouldFloat)
            {
                return;
            }

            if (!String.IsNullOrEmpty(e.Window.WindowGroupName))
            {
                return;
            }

            e.Target = this.MainTab;
        }
    }
}
