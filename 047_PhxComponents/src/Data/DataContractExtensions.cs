/*
 * Encodes a BitmapSource as a single-frame PNG and returns the bytes, or null when no bitmap is
 * given.
 */
using System.IO;
using System.Windows.Media.Imaging;

namespace Phx.Components.Data
{
	public static class DataContractExtensions
	{
		public static byte[] ToByteArray(this BitmapSource bitmapSource)
		{
			if (bitmapSource == null) { return null; }

			var memStream = new MemoryStream();
			var encoder = new PngBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
			encoder.Save(memStream);
			return memStream.ToArray();
		}
	}
}
