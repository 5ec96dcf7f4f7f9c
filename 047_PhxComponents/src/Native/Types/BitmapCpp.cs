using System;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

namespace Phx.Components.Native.Types
{
	/// <summary>
	/// Unlike its neighbours, this class has public fields and no BindingBase. Changes to it raise
	/// no notifications, so bound views will not refresh on their own.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
    public class BitmapCpp
    {
		/// <summary>
		/// The index of the bitmap.
		/// </summary>
		public int Index;

		/// <summary>
		/// The file name of the bitmap.
		/// </summary>
		public string FileName;

        /// <summary>
        /// The short file path of the bitmap.
        /// </summary>
        public string ShortFilePath;

        /// <summary>
        /// The width of the bitmap.
        /// </summary>
        public int Width;

		/// <summary>
		/// The height of the bitmap.
		/// </summary>
		public int Height;

		/// <summary>
		/// The thumbnail of the bitmap.
		/// </summary>
		public WriteableBitmap Thumbnail;
    }
}
