// ReSharper disable once CheckNamespace
namespace System.Windows.Media;

/// <summary>
/// Written from its callers (the symbol cache's cell-coloured symbols, the GKS knitting range
/// labels), which call it on a colour in this namespace; no file declared it.
/// </summary>
public static class ColorBrushExtensions
{
    /// <summary>A new solid brush of the colour (not a shared instance).</summary>
    public static SolidColorBrush GetBrush(this Color color)
    {
        return new SolidColorBrush(color);
    }
}
