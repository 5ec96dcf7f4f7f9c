// Stand-in for the native renderer's state colour thumbnail renderer (C++ code that is in no file;
// no file wraps it). It is no renderer: it lets the data
// classes that ask DI for a thumbnail run. The core builds this file and DIFactoryConfig.xml binds
// the contract to it.
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Native.NativeExtensions;

namespace Phx.Components.Native
{
    /// <summary>
    /// Colour thumbnails of states: an empty (transparent) bitmap of the asked size, where the
    /// callers store the result without a check.
    /// </summary>
    internal class StateColorThumbnailStandIn : IStateColorThumbnail
    {
        public BitmapSource CreateDesignThumbnail(IDesignStateData designState, int cx, int cy) => null;

        public BitmapSource CreateThumbnail(IStateDataBase state, int cx, int cy) => new WriteableBitmap(cx, cy, 96, 96, PixelFormats.Pbgra32, null);
    }
}
