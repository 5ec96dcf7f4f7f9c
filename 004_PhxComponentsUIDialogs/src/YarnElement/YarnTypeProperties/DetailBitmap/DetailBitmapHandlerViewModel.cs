/*
 * Opens and closes a non-modal detail bitmap window through the bindable IsDialogOpen flag.
 * Setting the flag to true builds a new dialog view model from the stored bitmap function,
 * subscribes to its mouse events, sizes the window to the screen and shows it over the
 * application's main window. Setting it to false closes the window, and the Closed handler then
 * unsubscribes, cleans up and drops both references. A close started by the user also resets the
 * flag and notifies bindings.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Phx.Components.UI.Dialogs.YarnElement.YarnTypeProperties.DetailBitmap
{
    public class DetailBitmapHandlerViewModel : Phx.Components.UI.BasicControls.BaseClasses.BindingBase
    {
        private DetailBitmapDialogViewModel detailBitmapDialogViewModel;
        private DetailBitmapDialog detailBitmapDialog;

        private bool isDialogOpen;
        private Func<BitmapSource> functionToGetTheBitmap;

        public DetailBitmapHandlerViewModel(Phx.Components.ViewModelFactory.PatternProject.YarnCollection.IYarnElementViewModel yarnElementViewModel,
                                            Phx.Components.Native.YarnThumbnailBitmapType bitmapType,
                                            Func<BitmapSource> functionToGetTheBitmap)
        {
            YarnElementViewModel = yarnElementViewModel;
            this.BitmapType = bitmapType;
            this.functionToGetTheBitmap = functionToGetTheBitmap;
        }

        public Phx.Components.ViewModelFactory.PatternProject.YarnCollection.IYarnElementViewModel YarnElementViewModel { get; }
        public Phx.Components.Native.YarnThumbnailBitmapType BitmapType { get; }

        public bool IsDialogOpen
        {
            get { return this.isDialogOpen; }
            set
            {
                // Repeated sets are ignored, so setting true while open creates no second window,
                // and setting false with no window open never reaches Close.
                if (this.IsDialogOpen != value)
                {
                    this.isDialogOpen = value;
                    if (value)
                    {
                        // Every opening gets a fresh view model and window, since both are
                        // released when the window closes.
                        detailBitmapDialogViewModel = new DetailBitmapDialogViewModel(this.BitmapType, functionToGetTheBitmap);
                        detailBitmapDialogViewModel.MouseClickEvent += this.OnMoveClick;
                        detailBitmapDialogViewModel.MouseMoveEvent += this.OnMouseMove;

                        detailBitmapDialog = new DetailBitmapDialog
                        {
                            Title = "Detail Bitmap View",
                            DataContext = detailBitmapDialogViewModel,
                        };

                        detailBitmapDialog.SizeToScreen();

                        // Subscribed before the window is shown, so any later close reaches the
                        // handler.
                        detailBitmapDialog.Closed += this.OnDetailBitmapDialogClosed;
                        detailBitmapDialog.DoNonModal(System.Windows.Application.Current.MainWindow, false);
                    }
                    else
                    {
                        // The Closed handler runs from here and releases the dialog and its view
                        // model.
                        detailBitmapDialog.Close();
                    }
                    this.OnAutoPropertyChanged("IsDialogOpen");
                }
            }
        }

        private void OnMoveClick(object sender, EventArgs<Point> e)
        {
        }

        private void OnMouseMove(object sender, EventArgs<Point> e)
        {
        }

        private void OnDetailBitmapDialogClosed(object sender, EventArgs e)
        {
            detailBitmapDialogViewModel.MouseClickEvent -= this.OnMoveClick;
            detailBitmapDialogViewModel.MouseMoveEvent -= this.OnMouseMove;
            detailBitmapDialogViewModel.Cleanup();
            detailBitmapDialogViewModel = null;
            detailBitmapDialog.Closed -= this.OnDetailBitmapDialogClosed;
            detailBitmapDialog = null;
            // Writes the field rather than the property, so the setter does not call Close on a
            // window that is already closing.
            this.isDialogOpen = false;
            this.OnPropertyChanged(() => this.IsDialogOpen);
        }

        public void Cleanup()
        {
            // Going through the property closes an open window, and does nothing if none is open.
            this.IsDialogOpen = false;
            functionToGetTheBitmap = null;
        }
    }
}
