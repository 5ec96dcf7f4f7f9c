using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.Common.Notification
{
    /// <summary>
    /// A short notice (declared nowhere; written from its callers, the drawing tools' "Pasted..."
    /// and "Control data applied..." notices, shown non-modal): a small borderless window with the
    /// message, as wide as its NotificationDialogSize (widths chosen), shown after DisplayDelay
    /// milliseconds, at the mouse when IsDialogOverMousePosition is set. No code gives how long it
    /// stays: it closes on a click or when it is no longer the active window.
    /// </summary>
    public partial class NotificationDialog : DialogBase, INotificationDialog
    {
        private readonly NotificationDialogViewModel viewModel = new NotificationDialogViewModel();

        public NotificationDialog()
        {
            InitializeComponent();
            DataContext = viewModel;
            InitViewModel();
            NotificationDialogSize = NotificationDialogSize.Medium;
        }

        public string Message
        {
            get => viewModel.Message;
            set => viewModel.Message = value;
        }

        public NotificationDialogSize NotificationDialogSize
        {
            get => viewModel.NotificationDialogSize;
            set
            {
                viewModel.NotificationDialogSize = value;
                Width = value switch
                {
                    NotificationDialogSize.Small => 200,
                    NotificationDialogSize.Large => 400,
                    NotificationDialogSize.RadiusMode => 150,
                    _ => 300
                };
            }
        }

        public int DisplayDelay { get; set; }

        public bool IsDialogOverMousePosition { get; set; }

        public new void DoNonModal(Window owner, bool openByMousePosition = false)
        {
            if (DisplayDelay <= 0)
            {
                base.DoNonModal(owner, openByMousePosition || IsDialogOverMousePosition);
                return;
            }

            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(DisplayDelay) };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                base.DoNonModal(owner, openByMousePosition || IsDialogOverMousePosition);
            };
            timer.Start();
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            Close();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Close();
        }
    }

    public class NotificationDialogViewModel : DialogViewModelBase
    {
        private string message;

        public string Message
        {
            get => message;
            set
            {
                message = value;
                OnAutoPropertyChanged();
            }
        }

        public NotificationDialogSize NotificationDialogSize { get; set; }
    }
}
