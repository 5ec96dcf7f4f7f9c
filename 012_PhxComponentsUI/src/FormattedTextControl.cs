/*
 * Renders whatever FormattedText is assigned to Text, placed at the element's top-left corner.
 */
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.UI
{
  internal class FormattedTextControl : FrameworkElement
  {
    public FormattedText Text { get; set; }

    protected override void OnRender(DrawingContext drawingContext)
    {
      drawingContext.DrawText(Text, new Point(0, 0));
    }
  }
}
