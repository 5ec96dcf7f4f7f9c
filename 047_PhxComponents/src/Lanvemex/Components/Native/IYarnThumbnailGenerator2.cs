using System;
using System.Runtime.InteropServices;

using System.Windows.Media.Imaging;

using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Native.Types;
using JetBrains.Annotations;
using Svg;

namespace Phx.Components.Native
{
    /// <summary>
    /// One shared instance. Pair every StartEdit with EndEdit for the same element.
    /// </summary>
    [SingletonAttribute]
    [Guid("92EFD98B-7914-450B-ACDF-32816E73C830")]
    public interface IYarnThumbnailGenerator2 : IDisposable
    {
        IYarnEditToken StartEdit(IYarnBaseElementData yarnElement);
        void EndEdit(IYarnBaseElementData yarnElement);

        /// <summary>
        /// Create a bitmap image from current texture.
        /// Parameter width and height are override if the have been set by related edit session. 
        /// </summary>
        /// <param name="width">Call value has unit pixel</param>
        /// <param name="height">Call value has unit pixel</param>
        /// <param name="yarnThumbnailBitmapType">The underlying texture buffer has a defined resolution.
        /// 0-measurement and 1-special color mapping,  
        /// </param>
        BitmapSource CreateBitmapSource(IYarnEditToken yarnEditToken, int width, int height,
            IYarnBaseElementData yarnBaseElement, YarnThumbnailBitmapType yarnThumbnailBitmapType);

        /// <summary>
        /// Renders one color variant at the given pixel size.
        /// </summary>
        BitmapSource CreateBitmapSource(
            int width, int height,
            IYarnBaseElementData yarnBaseElement, int colorVariant);

        /// <summary>
        /// Renders a color variant at the generator's own size.
        /// </summary>
        BitmapSource CreateBitmapSource(
            IYarnBaseElementData yarnBaseElement, int colorVariant);

        /// <summary>
        /// Frees the native texture data held for this element.
        /// </summary>
        void FreeResources(IYarnBaseElementData yarnBaseElement);

        void InitEngineFromFile(string fileName);

        /// <summary>
        /// Renders this element's bitmap again after its data has changed.
        /// </summary>
        void UpdateBitmap(IYarnBaseElementData dbElement);
    }
}
