/*
 * The ribbon main window of the user template editor. On construction it restores its saved
 * position and size through the inter-process data service, shrinks itself to the virtual screen,
 * then moves fully into view; on close it saves them back. Key presses, whether caught by class
 * handlers or delegated through IHotKeyReceiver, go to the view model when DataContext has the
 * expected type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UserTemplateEditor.ViewModel.MainWindow;
using ActiproSoftware.Windows.Controls.Bars;
using System;

namespace Phx.Components.UserTemplateEditor.View.MainWindow
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindowUserTemplateEditor : RibbonWindow, IHotKeyReceiver
    {
        #region Constructors

        public MainWindowUserTemplateEditor()
        {
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);  // Blur-Effekt entfernen. Also: 1=display; 0=ideal

            // Class handlers apply to every Window and Menu in the process, not only to this
            // instance, so previews of keys pressed in other windows also reach this view model.
            EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewKeyDownEvent, new KeyEventHandler(this.OnWindowKeyDown));
            EventManager.RegisterClassHandler(typeof(Menu), UIElement.PreviewKeyDownEvent, new KeyEventHandler(this.OnWindowKeyDown));

            InitializeComponent();

            // The order matters. The size is clamped before the move, so MoveIntoView works with a
            // window that already fits.
            LoadWindowSize();
            SizeToScreen();
            MoveIntoView();
        }

        /// <summary>
        /// Bottom and right are corrected first, top and left last, so the top-left corner stays
        /// visible. For example, on a 0-to-1920 virtual screen, Left 1500 with Width 800 ends at
        /// 2300, so Left becomes 1120.
        /// </summary>
        public void MoveIntoView()
        {
            if (this.Top + this.Height > SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight)
            {
                this.Top = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight - this.Height;
            }

            if (this.Left + this.Width > SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth)
            {
                this.Left = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth - this.Width;
            }

            if (this.Top < SystemParameters.VirtualScreenTop)
            {
                this.Top = SystemParameters.VirtualScreenTop;
            }

            if (this.Left < SystemParameters.VirtualScreenLeft)
            {
                this.Left = SystemParameters.VirtualScreenLeft;
            }
        }

        /// <summary>
        /// Clamps each dimension to the virtual screen, which spans all monitors, so a window may
        /// still be larger than a single monitor.
        /// </summary>
        public void SizeToScreen()
        {
            if (this.Height > SystemParameters.VirtualScreenHeight)
            {
                this.Height = SystemParameters.VirtualScreenHeight;
            }

            if (this.Width > SystemParameters.VirtualScreenWidth)
            {
                this.Width = SystemParameters.VirtualScreenWidth;
            }
        }

        /// <summary>
        /// If DataContext is not the expected view model, the key is silently dropped.
        /// </summary>
        public void DelegateHotKey(KeyEventArgs e)
        {
            (DataContext as MainWindowUserTemplateEditorViewModel)?.DelegateHotKey(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // The size is saved before base.OnClosed runs.
            SaveDialogSize();
            base.OnClosed(e);
        }

        #region private methods

        private void LoadWindowSize()
        {
            var ipcData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            // Applies the stored position, size and window state in one call, before the size is
            // clamped.
            this.SetPositionSizeAndWindowsState(ipcData.GetUserTemplateEditorPositionAndSize());
        }

        private void SaveDialogSize()
        {
            var ipcData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            ipcData.SetUserTemplateEditorPositionAndSize(this.GetPositionSizeAndWindowsState());
        }

        private void OnWindowKeyDown(object sender, KeyEventArgs e)
        {
            (DataContext as MainWindowUserTemplateEditorViewModel)?.DelegateHotKey(e);
        }

        #endregion
        #endregion
    }
}
