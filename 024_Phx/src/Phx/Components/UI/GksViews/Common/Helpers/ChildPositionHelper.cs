/*
 * Wraps an element placed on a Canvas and reads and writes its Canvas.Left, Canvas.Top and ZIndex
 * attached properties directly, so changes apply to the element at once. Right, Bottom and
 * Rectangle are set in the constructor and do not follow later moves.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.Helpers
{
    class ChildPositionHelper
    {
        public ChildPositionHelper(FrameworkElement element)
        {
            Source = element;
            // Left and Top are read truncated to whole numbers, and the sizes are truncated here
            // too: Left 10.7 with width 50.9 gives Right 60.
            Right = Left + (int)element.ActualWidth;
            Bottom = Top + (int)element.ActualHeight;

            Rectangle = new Rect(Left, Top, element.ActualWidth, element.ActualHeight);
        }

        public FrameworkElement Source { get; private set; }

        public int ZIndex
        {
            get { return Panel.GetZIndex(Source); }
            set { Panel.SetZIndex(Source, value); }
        }

        public Rect Rectangle { get; set; }

        public double Left
        {
            get { return (int)Canvas.GetLeft(Source); }
            set { Canvas.SetLeft(Source, value); }
        }

        public double Top
        {
            get { return (int)Canvas.GetTop(Source); }
            set { Canvas.SetTop(Source, value); }
        }

        public double Right { get; private set; }

        public double Bottom { get; private set; }

        public Point Position
        {
            get { return new Point(Left, Top); }
        }
    }
}
