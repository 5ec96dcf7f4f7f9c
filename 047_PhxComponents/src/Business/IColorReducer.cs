/*
 * Builds a map from each source color to its reduced color, given a target color count, colors
 * paired with integer counts, and a progress callback.
 */
namespace Phx.Components.Business
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Media;

    public interface IColorReducer
    {
        Dictionary<Color, Color> GetReducedColorMap(int colorCount, IList<KeyValuePair<Color, int>> totalColors, Action<double, int> progressAction);
    }
}
