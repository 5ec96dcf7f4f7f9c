/*
 * Hosts the DXF import main window. The constructor restores the saved position and size, shrinks
 * the window to fit the virtual screen and then moves it into view. It also registers process-wide
 * PreviewKeyDown class handlers once, which send each key to the view model of the most recently
 * constructed window. On close the window stores its geometry and drops the static reference if it
 * still points to itself.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.DxfImport.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.VmControls.Common.DxfImport;

namespace Phx.Components.DxfImport.MainWindow.View.MainWindow
{
    /// <summary>
    /// Interaction logic for MainWindowDxfImport.xaml
    /// </summary>
    public partial class MainWindowDxfImport : IHotKeyReceiver
    {

        #region Interface

        #region Ctrs

        /// <summary>
        /// Set once per process so the class handlers below are registered only once; class
        /// handlers cannot be unregistered, and a second registration would deliver every key
        /// twice.
        /// </summary>
        private static bool _classHandlersRegistered;
        /// <summary>
        /// Receives keys from the class handlers. Each constructor overwrites it, so the newest
        /// window wins.
        /// </summary>
        private static MainWindowDxfImport _current;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindowDxfImport"/> class.
        /// </summary>
        public MainWindowDxfImport()
        {
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            _current = this;
            if (!_classHandlersRegistered)
            {
                _classHandlersRegistered = true;
                // Class handlers fire for every Window in the process, including dialogs, so keys
                // pressed there also reach this window's view model.
                EventManager.RegisterClassHandler(typeof(Window), PreviewKeyDownEvent, new KeyEventHandler(OnClassKeyDown));
                EventManager.RegisterClassHandler(typeof(System.Windows.Controls.Menu), PreviewKeyDownEvent, new KeyEventHandler(OnClassKeyDown));
            }

            InitializeComponent();
			// Runs after InitializeComponent so the restored geometry overrides any size or
			// position set in XAML.
			LoadWindowSize();
			// Sizing comes before MoveIntoView because the move math uses the final Width and
			// Height.
			this.SizeToScreen();
            this.MoveIntoView();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Far edges are clamped before near edges, so a window still larger than the screen keeps
        /// its top-left corner visible. Example: VirtualScreenTop 0, height 1080, Top 900, Height
        /// 400 gives Top = 1080 - 400 = 680.
        /// </summary>
        public void MoveIntoView()
        {
            //try to keep window size
            if (Top + Height > SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight)
            {
                Top = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight - Height;
            }

            if (Left + Width > SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth)
            {
                Left = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth - Width;
            }

            if (Top < SystemParameters.VirtualScreenTop)
            {
                Top = SystemParameters.VirtualScreenTop;
            }

            if (Left < SystemParameters.VirtualScreenLeft)
            {
                Left = SystemParameters.VirtualScreenLeft;
            }
        }

		/// <summary>
		/// Only the size is limited here; the position is left to MoveIntoView.
		/// </summary>
		public void SizeToScreen()
		{
			if (Height > SystemParameters.VirtualScreenHeight)
			{
				Height = SystemParameters.VirtualScreenHeight;
			}
			if (Width > SystemParameters.VirtualScreenWidth)
			{
				Width = SystemParameters.VirtualScreenWidth;
			}
		}

        public void DelegateHotKey(KeyEventArgs e)
        {
            // Keys are dropped when the DataContext is not the expected view model.
            var vm = this.DataContext as MainWindowDxfImportViewModel;
            if (vm != null)
                vm.DelegateHotKey(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Geometry is saved before base.OnClosed while the window's values are still readable.
            SaveDialogSize();
            // The check keeps a newer window's registration when an older window closes.
            if (_current == this)
                _current = null;

            base.OnClosed(e);
        }
        #endregion

        #region Private methods

        private void LoadWindowSize()
        {
            var interprocessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interprocessData.GetDxfImportStandalonePositionAndSize());
        }

        private void SaveDialogSize()
        {
            var interprocessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interprocessData.SetDxfImportStandalonePositionAndSize(this.GetPositionSizeAndWindowsState());
        }

        private static void OnClassKeyDown(object sender, KeyEventArgs e)
        {
            // The field is copied to a local once, so the null check and the call use the same
            // instance.
            var window = _current;
            // With no open window, keys are ignored.
            if (window != null)
                window.OnWindowKeyDown(sender, e);
        }

        private void OnWindowKeyDown(object sender, KeyEventArgs e)
        {
            var vm = this.DataContext as MainWindowDxfImportViewModel;
            if (vm != null)
                vm.DelegateHotKey(e);
        }

        private void Open_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Passes the command's sender and arguments to the view model's recent-file opener,
            // and does nothing without that view model.
            var vm = this.DataContext as MainWindowDxfImportViewModel;
            if (vm != null)
                vm.OpenRecentFileListItem(sender, e);
        }

        #endregion

        #endregion

    }
}
