/*
 * Code-behind for a main window that restores its position, size and window state from the shared
 * IInterProcessData store when it is built, and writes them back when it closes. Once loaded, it
 * hands its DockSite to a MainWindowViewModelBase data context and brings itself to the front.
 */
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
    /// Interaction logic for MainWindowMcJacquardView.xaml
    /// </summary>
    public partial class MainWindowMcJacquardView : MainWindowBaseView
    {
        #region Constructors

        public MainWindowMcJacquardView()
        {
            // InitializeComponent must run first so DockSite exists before DockSite.Focus is
            // called below.
            InitializeComponent();
            LoadChromeTitleBarRightContentTemplate();
            LoadWindowSize();

            // Screen sizing and moving into view run after the stored bounds are applied, so they
            // work on the restored values instead of being overwritten by them.
            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
            this.DockSite.Focus();
        }

        #endregion Constructors

        protected override void OnClosed(EventArgs e)
        {
            // Bounds are saved on every close under the McJacquard key, which LoadWindowSize reads
            // back the next time the window is built.
            SaveWindowSize();
            base.OnClosed(e);
        }

        #region Private methods

        private void LoadWindowSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetMainWindowMcJacquardPositionSizeAndWindowsState());
        }

        private void SaveWindowSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.SetMainWindowMcJacquardPositionSizeAndWindowsState(this.GetPositionSizeAndWindowsState());
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // With any other DataContext, including null, the view model hook is skipped, but the
            // window is still activated and shown.
            if (DataContext is MainWindowViewModelBase mainWindowViewModel)
            {
                mainWindowViewModel.OnMainWindowLoadedCalled(this.DockSite);
            }

            this.Activate();
            this.Show();
        }

        #endregion Private methods
    }
}
