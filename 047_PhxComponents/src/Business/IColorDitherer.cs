/*
 * Produces a dithered copy of a bitmap from a map of colors to pattern color details, with
 * optional progress reporting.
 */
namespace Phx.Components.Business
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using Phx.Components.Business.TypeDefinition;

    using JetBrains.Annotations;

    public interface IColorDitherer
    {
        /// <summary>
        /// The returned image is annotated not null, but the progress callback may be null.
        /// </summary>
        [NotNull]
        BitmapSource GetDitheredImage([NotNull] BitmapSource image, [NotNull] Dictionary<Color, PatternColorDetail> colorMap, [CanBeNull] Action<double, int> progressAction, bool isOriginalColor);
    }
}
