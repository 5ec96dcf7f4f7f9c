// Stand-in for the native renderer (the state colour thumbnail renderer and the fabric view's
// yarn renderer, C++ code that is in no file; the yarn renderer's decompiled C++/CLI wrapper in 040
// stays out, and no file wraps the colour thumbnail renderer). It is no renderer: it lets the data
// classes that ask DI for a thumbnail run. The core builds this file and DIFactoryConfig.xml binds
// the two contracts to it.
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

    /// <summary>
    /// Yarn thumbnails: none (null, which every caller takes as "no new bitmap"); no edit session.
    /// </summary>
    internal class YarnThumbnailGenerator2StandIn : IYarnThumbnailGenerator2
    {
        public IYarnEditToken StartEdit(IYarnBaseElementData yarnElement) => null;

        public void EndEdit(IYarnBaseElementData yarnElement)
        {
        }

        public BitmapSource CreateBitmapSource(IYarnEditToken yarnEditToken, int width, int height, IYarnBaseElementData yarnBaseElement, YarnThumbnailBitmapType yarnThumbnailBitmapType) => null;

        public BitmapSource CreateBitmapSource(int width, int height, IYarnBaseElementData yarnBaseElement, int colorVariant) => null;

        public BitmapSource CreateBitmapSource(IYarnBaseElementData yarnBaseElement, int colorVariant) => null;

        public void FreeResources(IYarnBaseElementData yarnBaseElement)
        {
        }

        public void InitEngineFromFile(string fileName)
        {
        }

        public void UpdateBitmap(IYarnBaseElementData dbElement)
        {
        }

        public void Dispose()
        {
        }
    }
}
