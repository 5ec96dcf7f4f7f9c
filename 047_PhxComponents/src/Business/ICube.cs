/*
 * A color cube holds colors with integer counts and one cube color, and it can split into two new
 * cubes.
 */
namespace Phx.Components.Business
{
    using System.Collections.Generic;
    using System.Windows.Media;

    public interface ICube
    {
        IList<KeyValuePair<Color, int>> ColorInfos { get; }

        Color CubeColor { get; }

        void Split(out ICube cube1, out ICube cube2);
    }
}
