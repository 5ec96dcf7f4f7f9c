/*
 * Code-behind for a main window that takes its position, size and window state from the shared
 * IInterProcessData store when it is built, and stores them again when it closes. When it loads,
 * it gives its DockSite to a MainWindowViewModelBase data context, then activates and shows
 * itself.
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
    /// Interaction logic for MainWindowPatternElementView.xaml
    /// </summary>
    public partial class MainWindowPatternElementView : MainWindowBaseView
    {
        #region Constructors

        public MainWindowPatternElementView()
        {
            // InitializeComponent has to come first so DockSite exists before the focus call at
            // the end of the constructor.
            InitializeComponent();
            LoadChromeTitleBarRightContentTemplate();
            LoadWindowSize();

            // These run after LoadWindowSize so they adjust the restored bounds; running them
            // first would let the stored values replace their result.
            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
            this.DockSite.Focus();
        }

        #endregion Constructors

        protected override void OnClosed(EventArgs e)
        {
            // State is written under the PatternElement key on each close, and LoadWindowSize
            // reads it back when the window is next constructed.
            SaveWindowSize();
            base.OnClosed(e);
        }

        #region Private methods

        private void LoadWindowSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetMainWindowPatternElementPositionSizeAndWindowsState());
        }

        private void SaveWindowSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.SetMainWindowPatternElementPositionSizeAndWindowsState(this.GetPositionSizeAndWindowsState());
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // If DataContext is anything else or null, the DockSite is not handed over, but
            // activation and showing still happen.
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
