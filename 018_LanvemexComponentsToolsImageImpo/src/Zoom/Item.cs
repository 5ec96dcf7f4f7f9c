/*
 * Wraps a byte array as one read-only cell of a Row.
 */
namespace Phx.Components.Tools.ImageImport.Zoom
{
    public class Item
    {

        public Item(byte[] bytes)
        {
            Bytes = bytes;
        }

        public byte[] Bytes { get; }
    }
}
