/*
 * Runs a WPF dialog for creating a line shape from an image, backed by a
 * NewLineShapeKwDialogViewModel built from the given shape collection. Init restores the saved
 * window placement from IInterProcessData, fits the window to the screen, then attaches and
 * initializes the view model, and closing writes the placement back. The View properties only
 * forward to the view model. In manual mode, clicking the image samples one pixel and toggles its
 * color in the view model's outside-shape color list, and the cursor becomes a pen while over the
 * image.
 */
#nullable enable
using System;
using System.Windows;
using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Point = System.Windows.Point;
namespace Phx.Components.UI.Dialogs.Shape.NewLineShape
{
    public partial class NewLineShapeKwDialog : Phx.Components.UI.BasicControls.BaseClasses.DialogBase, INewLineShapeKwDialog, INewLineShapeDialogBase, Phx.Components.UI.BasicControls.Contracts.IDialogBase, Phx.Components.Infrastructure.ICleanup, Phx.Components.UI.BasicControls.Contracts.IHotKeyClient, System.Windows.Markup.IComponentConnector
    {
        public NewLineShapeKwDialog()
        {
            // Runs before InitializeComponent so whatever it loads is in place when the XAML
            // markup is parsed.
            Theme.GenericLoader.Load();
            this.InitializeComponent();
            this.ShowInTaskbar = true;
        }

        public NewLineShapeKwDialogViewModel ViewModel
        {
            get
            {
                // The cast yields null when the base view model is missing or of another type,
                // such as before Init, so every forwarding property below throws in that state.
                return base.ViewModel as NewLineShapeKwDialogViewModel;
            }
        }

        public void Init(Phx.Components.Data.PatternData.Shape.IShapeCollection shapeData)
        {
            // Placement is restored first, then clamped to the screen and moved into view, so a
            // position saved on a different display setup still leaves the window visible.
            this.LoadDialogSize();
            this.SizeToScreen();
            Phx.Components.UI.BasicControls.Helpers.WindowPositionHelper.MoveIntoView(this);
            // DataContext must be set before InitViewModel, which initializes the base view model.
            base.DataContext = new Phx.Components.UI.Dialogs.Shape.NewLineShape.NewLineShapeKwDialogViewModel(shapeData);
            base.InitViewModel();
        }

        protected override void OnClosed(System.EventArgs e)
        {
            this.SaveDialogSize();
            base.OnClosed(e);
        }

        private void LoadDialogSize()
        {
            IInterProcessData interProcessData = Phx.DependencyInjectionFactory.GetInstance<IInterProcessData>();
            ((Window)this).SetPositionSizeAndWindowsState(interProcessData.GetNewLineShapeKwDialogPosition());
        }

        private void SaveDialogSize()
        {
            // Stores the current position, size and window state under the same key that
            // LoadDialogSize reads, so the next Init reopens the window where it was closed.
            Phx.DependencyInjectionFactory.GetInstance<IInterProcessData>().SetNewLineShapeKwDialogPosition(((Window)this).GetPositionSizeAndWindowsState());
        }


        #region View

        public string ImageFilePath
        {
            get
            {
                return this.ViewModel.ImageFilePath;
            }
        }

        public ShapeInputType SelectedInputType
        {
            get
            {
                return this.ViewModel.SelectedInputType;
            }
        }

        public ShapeInputUnit SelectedUnit
        {
            get
            {
                return this.ViewModel.SelectedUnit;
            }
        }

        public string Comment
        {
            get
            {
                return this.ViewModel.Comment;
            }
        }

        public bool IsCreateShapeFromImage
        {
            get
            {
                return this.ViewModel.IsCreateShapeFromImage;
            }
        }

        public bool IsFirstWiden
        {
            get
            {
                return this.ViewModel.IsFirstWiden;
            }
        }

        public string ProjectName
        {
            get
            {
                return this.ViewModel.ProjectName;
            }
        }

        public string LineShapeName
        {
            get
            {
                return this.ViewModel.LineShapeName;
            }
        }
        
        public bool IsManualMode
        {
            get
            {
                return this.ViewModel.IsManualMode;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<System.Windows.Media.Color> ColorsForOutsideShape => this.ViewModel.ColorsForOutsideShape;

        public System.Windows.Media.Imaging.WriteableBitmap Bitmap => this.ViewModel.Bitmap;

        #endregion

        
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.ViewModel.IsManualMode)
            {
                var clickPoint = e.GetPosition(this.Image);

                if (this.Image.Source is System.Windows.Media.Imaging.BitmapSource bitmapSource)
                {
                    // Maps the click from displayed size to bitmap pixels, truncating toward zero;
                    // for example, a click at X 50 on an image shown 200 wide with a 400-pixel
                    // source gives x 100.
                    var x = (int)(clickPoint.X * bitmapSource.PixelWidth / this.Image.ActualWidth);
                    var y = (int)(clickPoint.Y * bitmapSource.PixelHeight / this.Image.ActualHeight);

                    var croppedBitmap = new System.Windows.Media.Imaging.CroppedBitmap(
                        bitmapSource,
                        new System.Windows.Int32Rect(x, y, 1, 1));

                    // One pixel of four bytes, so the stride of the single copied row is 4.
                    var pixelColor = new byte[4];
                    croppedBitmap.CopyPixels(pixelColor, 4, 0);

                    // Bytes are read as blue, green, red, alpha, matching a 32-bit BGRA pixel
                    // layout.
                    var color = System.Windows.Media.Color.FromArgb(pixelColor[3], pixelColor[2], pixelColor[1], pixelColor[0]);
                    // A color already in the list is removed and a new one is added.
                    this.ViewModel.AddOrRemoveColorForOutsideShape(color);
                }
            }
        }

        private void Image_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (this.IsManualMode)
            {
                Mouse.OverrideCursor = Cursors.Pen;
            }
        }

        private void Image_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Sets the arrow whether or not manual mode is active, so it also replaces any cursor
            // override set elsewhere.
            Mouse.OverrideCursor = Cursors.Arrow;
        }
    }
}
