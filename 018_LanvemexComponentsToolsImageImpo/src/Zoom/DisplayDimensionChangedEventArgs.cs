/*
 * Immutable event data carrying a width, a height and a byte array, all set once in the
 * constructor and exposed read-only.
 */
using System;

namespace Phx.Components.Tools.ImageImport.Zoom
{
    public sealed class DisplayDimensionChangedEventArgs : EventArgs
    {
        public DisplayDimensionChangedEventArgs(int width, int height, byte[] bytes)
        {
            Bytes = bytes;
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
        public byte[] Bytes { get; }
    }
}
