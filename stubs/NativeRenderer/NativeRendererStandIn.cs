// Stand-in for the native renderer (the raster engine's thumbnail renderer, C++ code that is in no
// file; its decompiled C++/CLI wrapper in 017 stays out). It is no renderer: it lets the data
// classes that ask DI for a thumbnail run. The core builds this file and DIFactoryConfig.xml binds
// the two contracts to it.
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Native.NativeExtensions;

namespace Phx.Components.Native
{
    /// <summary>
    /// Thumbnails of states and of knitting elements: an empty (transparent) bitmap of the asked
    /// size, where the callers store the result without a check.
    /// </summary>
    internal class RasterImageThumbnailStandIn : IRasterImageThumbnail, IStateColorThumbnail
    {
        public void SetStateAndFilter(IStateDataBase state, IStateFilter optionalFilter)
        {
        }

        public WriteableBitmap CreateThumbnail(int cx, int cy) => new WriteableBitmap(cx, cy, 96, 96, PixelFormats.Pbgra32, null);

        public WriteableBitmap CreateThumbnail(int zoom, int maxCx, int maxCy) => CreateThumbnail(maxCx, maxCy);

        public BitmapSource CreateDesignThumbnail(IDesignStateData designState, int cx, int cy) => null;

        public BitmapSource CreateThumbnail(IStateDataBase state, int cx, int cy) => CreateThumbnail(cx, cy);

        public void Dispose()
        {
        }
    }
}
