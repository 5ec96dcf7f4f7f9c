/*
 * Renders a state's image at 1000 by 1000 through the thumbnail service resolved from dependency
 * injection, encodes it as PNG, and then hands it to FileMetaBlock.ImageAsJpeg, returning those
 * bytes.
 */
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList.Helper
{
    internal static class ThumbnailSupport
    {
        internal static byte[] GetThumbnailAsByteArray(this IStateDataBase stateData)
        {
            // Stays null when no thumbnail service is registered or the state data is null.
            byte[] result = null;
            var rasterImageThumbnail = DependencyInjectionFactory.GetInstance<IRasterImageThumbnail>();
            if (rasterImageThumbnail != null && stateData != null)
            {
                rasterImageThumbnail.SetStateAndFilter(stateData, null);
                var bitmap = rasterImageThumbnail.CreateThumbnail(1000, 1000);
                var encoder = new PngBitmapEncoder
                {
                    Interlace = PngInterlaceOption.On
                };
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                using (var stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    // Saving leaves the position at the end of the stream, so it must be rewound
                    // before the image is read back.
                    stream.Seek(0, SeekOrigin.Begin);
                    result = FileMetaBlock.ImageAsJpeg(Image.FromStream(stream));
                }

                // The service instance is disposed after one use; it is not reached if encoding
                // throws.
                rasterImageThumbnail.Dispose();
            }

            return result;
        }
    }
}
