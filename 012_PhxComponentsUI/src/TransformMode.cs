/*
 * States which transform is in progress; None is the default zero value.
 */
namespace Phx.Components.UI
{
    internal enum TransformMode
    {
        None,
        Moving,
        Rotating,
        Scaling,
        Sizing,
        SizingLeft
    }
}
