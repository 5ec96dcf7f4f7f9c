/*
 * Describes a named area bounded by MinRowIndex and MaxRowIndex, with its name also held as a
 * writable bitmap.
 */
using System.Windows.Media.Imaging;
using Phx.Components.Native.Drawing;

namespace Phx.Components.Native.Types
{
    public class SinglePatternArea
    {
        public uint MinRowIndex;
        public uint MaxRowIndex;
        public string Name;
        public WriteableBitmap NameAsBitmap;
    }
}
