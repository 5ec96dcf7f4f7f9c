/*
 * A drawing visual that renders its content with aliased, non-antialiased edges.
 */
using System.Windows.Media;

internal class MyDrawingVisual : DrawingVisual
{
    public MyDrawingVisual()
    {
        VisualEdgeMode = EdgeMode.Aliased;
    }
}
