/*
 * Gives an object a settable integer Z index for stacking order.
 */
namespace Phx.Components.UI.GksViews.Common.Interfaces
{
    public interface IZIndexed
    {
        int ZIndex { get; set; }
    }
}
