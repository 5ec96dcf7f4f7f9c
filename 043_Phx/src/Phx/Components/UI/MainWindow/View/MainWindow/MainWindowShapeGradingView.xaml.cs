/*
 * Code-behind for a main window that loads its position, size and window state from the shared
 * IInterProcessData store when constructed, and saves them when it closes. After loading, it hands
 * its DockSite to a MainWindowViewModelBase data context, then activates and shows itself.
 */
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using System;
using System.Windows;

namespace Phx.Components.UI.MainWindow.View.MainWindow
{
    /// <summary>
    /// Interaction logic for MainWindowShapeGradingView.xaml
    /// </summary>
    public partial class MainWindowShapeGradingView : MainWindowBaseView
    {
        #region Constructors

        public MainWindowShapeGradingView()
        {
            // Must run before anything else so DockSite exists when it is focused at the end of
            // the constructor.
            InitializeComponent();
            LoadChromeTitleBarRightContentTemplate();
            LoadWindowSize();

            // Runs after the stored bounds are applied, so it corrects the restored values instead
            // of having them overwrite its result.
            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
            this.DockSite.Focus();
        }

        #endregion Constructors

        protected override void OnClosed(EventArgs e)
        {
            // Bounds are stored under the ShapeGrading key on each close and read back by
            // LoadWindowSize on the next construction.
            SaveWindowSize();
            base.OnClosed(e);
        }

        #region Private methods

        private void LoadWindowSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetMainWindowShapeGradingPositionSizeAndWindowsState());
        }

        private void SaveWindowSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.SetMainWindowShapeGradingPositionSizeAndWindowsState(this.GetPositionSizeAndWindowsState());
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // For any other DataContext, including null, the DockSite is not passed on, but the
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
