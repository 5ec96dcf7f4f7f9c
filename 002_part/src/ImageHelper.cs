/// <summary>
/// Converts between image files, Image objects and byte arrays with static, stateless methods,
/// returning null for null input or for a file whose name fails the format check.
/// </summary>
internal sealed class ImageHelper
{
    public ImageHelper()
    {
    }

    public static global::System.Drawing.Image LoadImage(string fileName)
    {
        if (devDept.Geometry.Utility.IsUnsupportedFormat(fileName))
        {
            return null;
        }

        global::System.Drawing.Image image;
        global::System.Drawing.Bitmap source = new global::System.Drawing.Bitmap(fileName);
        try
        {
            // Copying into a new Bitmap and then disposing the file-backed one frees the file,
            // which GDI+ keeps locked while that bitmap lives.
            image = new global::System.Drawing.Bitmap(source);
        }
        finally
        {
            ((global::System.IDisposable)source).Dispose();
        }

        return image;
    }

    public static byte[] ImageToBytes(global::System.Drawing.Image image)
    {
        if (image != null)
        {
            return (byte[])new global::System.Drawing.ImageConverter().ConvertTo(image, typeof(byte[]));
        }

        return null;
    }

    public static global::System.Drawing.Bitmap BytesToBitmap(byte[] data)
    {
        if (data == null)
        {
            return null;
        }

        return new global::System.Drawing.Bitmap(new global::System.IO.MemoryStream(data));
    }
}
