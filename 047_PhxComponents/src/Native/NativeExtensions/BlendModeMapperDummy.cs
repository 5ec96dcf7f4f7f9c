/*
 * Exposes a private, fixed WriteableBitmapExtensions Additive blend mode value.
 */
namespace Phx.Components.Native.NativeExtensions
{
    internal class BlendModeMapperDummy
    {
        private WriteableBitmapExtensions.BlendMode BlendMode => WriteableBitmapExtensions.BlendMode.Additive;
    }
}
