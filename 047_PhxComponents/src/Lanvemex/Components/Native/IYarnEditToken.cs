using System.Windows;
using Phx.Components.Native.Types;

namespace Phx.Components.Native
{
    /// <summary>
    /// Edit session returned by IYarnThumbnailGenerator2.StartEdit for one yarn element.
    /// </summary>
    public interface IYarnEditToken
    {
        /// <summary>
        /// Index of the color reference now being edited.
        /// </summary>
        int ColorReferenceIndexInEdit { get; }

        void SetColorReferenceInEdit(int index);
        void EndEditColorReference(int index);

        /// <summary>
        /// Triggers bitmap updates with given bitmap coordinates.
        /// </summary>
        /// <param name="bitmapType">0 for Measurement-, 1 for Special color mapping.</param>
        /// <param name="bitmapCoordinate">The modified coordinate in the given bitmap.</param>
        bool MouseMoveInBitmap(YarnThumbnailBitmapType bitmapType, Point bitmapCoordinate);

        /// <summary>
        /// Reacts upon executing the native Vision mouse click command.
        /// </summary>
        ReferencePointClickResultCpp BitmapMouseClick(YarnThumbnailBitmapType bitmapType, Point bitmapCoordinate);


        /// <summary>
        /// Reads the reference point values back from the native side.
        /// </summary>
        void ReadbackReferencePointValues();

        void SetHueRangeEditState(int index, int HighlightDirection);
        /// <summary>
        /// With onlyIfNew set, the histogram may be skipped when it has not changed.
        /// </summary>
        float[] GetHueHistogramm(bool onlyIfNew);
        uint[] GetHueRangeReferenceColors();
        float[] GetHueRangeReferenceAngles();
    }
}
