/*
 * Supplies the geometry used to hit-test this object.
 */
using System.Windows.Media;

namespace Phx.Components.UI.GksViews.Common.Interfaces
{
    public interface IHitTest
    {
        Geometry HitTestGeometry { get; }
    }
}
