/*
 * The new line shape dialog window. Init must be called with the shape collection before any of
 * the read-only properties are read, because Init creates the view model they forward to. In
 * manual mode, a click on the image reads the colour of the pixel under the pointer and hands it
 * to the view model to add or remove as a colour outside the shape. While the pointer is over the
 * image, the cursor shows a pen.
 */
#nullable enable
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.Shape.NewLineShape
{
    /// <summary>
    /// The new line shape dialog of a fully fashion pattern (declared nowhere; written as its Kw
    /// sibling NewLineShapeKwDialog over NewLineShapeDialogViewModel; no stored window position
    /// exists for it, so it opens at its default place).
    /// </summary>
    public partial class NewLineShapeDialog : DialogBase, INewLineShapeDialog
    {
        public NewLineShapeDialog()
        {
            // The theme resources are loaded before the XAML is built from them.
            Theme.GenericLoader.Load();
            InitializeComponent();
            ShowInTaskbar = true;
        }

        /// <summary>
        /// A direct cast, so a view model of another type throws instead of giving null.
        /// </summary>
        public NewLineShapeDialogViewModel ViewModel => (NewLineShapeDialogViewModel)base.ViewModel;

        public void Init(IShapeCollection shapeData)
        {
            DataContext = new NewLineShapeDialogViewModel(shapeData);
            InitViewModel();
        }

        public string ImageFilePath => ViewModel.ImageFilePath;

        public ShapeInputType SelectedInputType => ViewModel.SelectedInputType;

        public ShapeInputUnit SelectedUnit => ViewModel.SelectedUnit;

        public string Comment => ViewModel.Comment;

        public bool IsCreateShapeFromImage => ViewModel.IsCreateShapeFromImage;

        public bool IsFirstWiden => ViewModel.IsFirstWiden;

        public string ProjectName => ViewModel.ProjectName;

        public string LineShapeName => ViewModel.LineShapeName;

        public bool IsManualMode => ViewModel.IsManualMode;

        public ObservableCollection<Color> ColorsForOutsideShape => ViewModel.ColorsForOutsideShape;

        public WriteableBitmap? Bitmap => ViewModel.Bitmap;

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ViewModel.IsManualMode && Image.Source is BitmapSource bitmapSource)
            {
                // The clicked pixel (display units scaled to image pixels), as the Kw dialog reads it.
                var clickPoint = e.GetPosition(Image);
                // Display coordinates are scaled to pixels and truncated. A click at x 50 on an
                // image shown 100 wide that has 400 pixels picks pixel 200.
                var x = (int)(clickPoint.X * bitmapSource.PixelWidth / Image.ActualWidth);
                var y = (int)(clickPoint.Y * bitmapSource.PixelHeight / Image.ActualHeight);
                var pixelColor = new byte[4];
                // A one-pixel crop is copied into four bytes with a stride of 4. They are then
                // read as blue, green, red, alpha, so index 3 is alpha and index 0 is blue.
                new CroppedBitmap(bitmapSource, new System.Windows.Int32Rect(x, y, 1, 1)).CopyPixels(pixelColor, 4, 0);
                ViewModel.AddOrRemoveColorForOutsideShape(Color.FromArgb(pixelColor[3], pixelColor[2], pixelColor[1], pixelColor[0]));
            }
        }

        private void Image_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // The pen appears only in manual mode. Leaving the image always sets the arrow,
            // whatever mode is active.
            if (IsManualMode)
            {
                Mouse.OverrideCursor = Cursors.Pen;
            }
        }

        private void Image_OnMouseLeave(object sender, MouseEventArgs e) => Mouse.OverrideCursor = Cursors.Arrow;
    }
}
