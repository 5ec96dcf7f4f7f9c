/*
 * Code-behind for a main window that restores its position, size and window state from the shared
 * IInterProcessData store and saves them again on close. When it loads, it passes its DockSite to
 * a MainWindowViewModelBase data context and brings itself forward. It also decides where docking
 * windows without an explicit location are placed.
 */
using ActiproSoftware.Windows.Controls.Docking;
using Phx.Components.Data;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using System;
using System.Windows;

namespace Phx.Components.UI.MainWindow.View.MainWindow
{
    /// <summary>
    /// Interaction logic for MainWindowPatternView.xaml
    /// </summary>
    public partial class MainWindowPatternView : MainWindowBaseView
    {
        #region Constructors

        public MainWindowPatternView()
        {
            // Runs first so DockSite and MainTab exist before the focus call and the placement
            // handler use them.
            InitializeComponent();
            LoadChromeTitleBarRightContentTemplate();
            LoadWindowSize();

            // Applied after the stored bounds are restored, so these adjust the restored values
            // rather than being overwritten by them.
            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
            this.DockSite.Focus();
        }

        #endregion Constructors

        protected override void OnClosed(EventArgs e)
        {
            // Saved under the Pattern key on every close; LoadWindowSize reads it back when the
            // window is next built.
            SaveWindowSize();
            base.OnClosed(e);
        }

        #region Private methods

        private void LoadWindowSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetMainWindowPatternPositionSizeAndWindowsState());
        }

        private void SaveWindowSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.SetMainWindowPatternPositionSizeAndWindowsState(this.GetPositionSizeAndWindowsState());
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Any other DataContext, including null, skips the DockSite hand-over, but the window
            // is still activated and shown.
            if (DataContext is MainWindowViewModelBase mainWindowViewModel)
            {
                mainWindowViewModel.OnMainWindowLoadedCalled(this.DockSite);
            }

            this.Activate();
            this.Show();
        }

        /// <summary>
        /// Floating windows and windows in a named group keep the docking library's default
        /// location; every other window is sent to MainTab.
        /// </summary>
        private void OnWindowDefaultLocationRequested(object sender, DockingWindowDefaultLocationEventArgs e)
        {
            if (e.ShouldFloat)
                return;

            if (!string.IsNullOrEmpty(e.Window.WindowGroupName))
                return;

            // Example: a non-floating window whose WindowGroupName is null passes both checks and
            // is docked into MainTab.
            e.Target = this.MainTab;
        }

        #endregion Private methods
    }
}
