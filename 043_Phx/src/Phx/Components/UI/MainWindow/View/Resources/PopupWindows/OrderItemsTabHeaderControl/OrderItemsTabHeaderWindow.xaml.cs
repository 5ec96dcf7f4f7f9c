/*
 * Popup window, optionally opened at a given screen point, that on its first activation asks
 * WindowPositionHelper for a position that keeps it within the screen.
 */
using Phx.Components.UI.BasicControls.Helpers;
using System;
using System.Windows;

namespace Phx.Components.UI.MainWindow.View.Resources.PopupWindows.OrderItemsTabHeaderControl
{
    /// <summary>
    /// Interaktionslogik für OrderItemsTabHeaderWindow.xaml
    /// </summary>
    public partial class OrderItemsTabHeaderWindow : Window
    {
        public OrderItemsTabHeaderWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Top and Left are set after InitializeComponent, so they replace any position given in
        /// the XAML.
        /// </summary>
        public OrderItemsTabHeaderWindow(Point startupPosition)
        {
            this.InitializeComponent();
            Top = startupPosition.Y;
            Left = startupPosition.X;
        }

        /// <summary>
        /// boolean variable to reseed the change in the inizialize window.
        /// </summary>
        private bool FitWindowToScreenRespectMousePositionInitialize { get; set; }

        #region EventProcessingWPF
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // OnActivated runs each time the window gains focus, so this flag limits the fitting
            // to the first activation.
            if (FitWindowToScreenRespectMousePositionInitialize)
                return;

            FitWindowToScreenRespectMousePositionInitialize = true;
            Point currentPosition = WindowPositionHelper.FitWindowIntoScreen(new Point(Left, Height), RenderSize);
            // Only the horizontal result is applied, and Top keeps its current value.
            Left = currentPosition.X;
        }
        #endregion
    }
}
