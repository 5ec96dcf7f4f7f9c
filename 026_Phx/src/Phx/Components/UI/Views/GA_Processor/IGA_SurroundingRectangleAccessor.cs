/*
 * Gives the rectangle that surrounds an object, as a float RectangleF.
 */
using System.Drawing;

namespace Phx.Components.UI.Views.GA_Processor
{
    public interface IGA_SurroundingRectangleAccessor
    {
        RectangleF GetSurroundingRectangle();
    }
}
