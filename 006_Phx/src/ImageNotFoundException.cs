/*
 * Signals that an image resource could not be loaded and carries the requested relative path;
 * LoadBitmap raises it with the underlying IOException message.
 */
using System.IO;

namespace Phx
{
    public class ImageNotFoundException : FileNotFoundException
    {
        public ImageNotFoundException(string relativeImagePath)
        {
            RelativeImagePath = relativeImagePath;
        }
        public ImageNotFoundException(string message, string relativeImagePath) : base(message)
        {
            RelativeImagePath = relativeImagePath;
        }

        public string RelativeImagePath { get; private set; }
    }
}
