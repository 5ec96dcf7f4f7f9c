using System.Windows;

namespace Phx.Extensions.UI
{
    /// <summary>
    /// Size arithmetic beside PointExtension's (the GKS views scale and extend sizes): width and
    /// height each take the matching part of the other operand.
    /// </summary>
    public static class SizeExtension
    {
        /// <summary>The size extended by an offset: width + X, height + Y.</summary>
        public static Size Addition(this Size source, Point additionPoint)
        {
            return new Size(source.Width + additionPoint.X, source.Height + additionPoint.Y);
        }

        public static Size Divide(this Size source, double divisor)
        {
            return new Size(source.Width / divisor, source.Height / divisor);
        }

        public static Size Multiply(this Size source, double multiplicator)
        {
            return new Size(source.Width * multiplicator, source.Height * multiplicator);
        }

        public static Size Multiply(this Size source, Size multiplicator)
        {
            return new Size(source.Width * multiplicator.Width, source.Height * multiplicator.Height);
        }
    }
}
