/*
 * Keeps a requested thumbnail size, 64 by 64 at start, and asks bound views to re-read Bitmap
 * whenever Width or Height actually changes; Cleanup drops the bitmap before the base cleanup
 * runs.
 */
using System.Windows.Media.Imaging;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.ExtensionMethods;

namespace Phx.Components.UI.FabricView.Common.Dialog
{
    public class ThumbnailTestDialogViewModel : DialogViewModelBase
    {
        private int height = 64;
        private int width = 64;

        public ThumbnailTestDialogViewModel(string fileName)
        {
            UpdateBitmap();
        }

        public int Width
        {
            get => width;
            set
            {
                // Equal values return early, so neither UpdateBitmap nor a notification runs;
                // Height behaves the same way.
                if (Width == value)
                    return;
                width = value;
                UpdateBitmap();
                OnAutoPropertyChanged();
            }
        }

        public int Height
        {
            get => height;
            set
            {
                if (Height == value)
                    return;
                height = value;
                UpdateBitmap();
                OnAutoPropertyChanged();
            }
        }

        public BitmapSource Bitmap { get; set; }

        public override void Cleanup()
        {
            Bitmap = null;
            base.Cleanup();
        }

        protected override bool OnOk()
        {
            return true;
        }

        /// <summary>
        /// Only raises the Bitmap change notification so bindings re-read the current Bitmap value.
        /// </summary>
        private void UpdateBitmap()
        {
            OnPropertyChanged(() => Bitmap);
        }
    }
}
