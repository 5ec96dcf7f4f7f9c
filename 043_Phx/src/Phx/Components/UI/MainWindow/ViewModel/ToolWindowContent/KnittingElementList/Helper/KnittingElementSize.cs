/*
 * Holds a knitting element's width and its visual and technical row heights, and compares sizes so
 * that larger ones sort first.
 */
namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList.Helper
{
    public class KnittingElementSize : System.IComparable
    {
        /// <summary>
        /// Int.MinValue is the default so that Empty sorts after every size built with real values.
        /// </summary>
        private readonly int width = int.MinValue;
        private readonly int visualRowHeight = int.MinValue;
        private readonly int technicRowHeight = int.MinValue;
        public static KnittingElementSize Empty = new KnittingElementSize();

        private KnittingElementSize() { }

        public KnittingElementSize(int width, int visualRowHeight, int technicRowHeight)
        {
            this.width = width;
            this.visualRowHeight = visualRowHeight;
            this.technicRowHeight = technicRowHeight;
        }

        /// <summary>
        /// Compares width first, then visual row height, then technical row height, and returns -1
        /// when this instance is larger; e.g. (10,5,3) against (8,9,9) gives -1 because the width
        /// decides.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is KnittingElementSize size)
            {
                if (width > size.width)
                {
                    return -1;
                }
                if (width == size.width)
                {
                    if (visualRowHeight > size.visualRowHeight)
                    {
                        return -1;
                    }
                    if (visualRowHeight == size.visualRowHeight)
                    {
                        if (technicRowHeight > size.technicRowHeight)
                        {
                            return -1;
                        }
                        if (technicRowHeight == size.technicRowHeight)
                        {
                            return 0;
                        }
                    }
                }
            }
            // This is reached when the other size is larger, and also when obj is not a
            // KnittingElementSize.
            return 1;
        }
    }
}
