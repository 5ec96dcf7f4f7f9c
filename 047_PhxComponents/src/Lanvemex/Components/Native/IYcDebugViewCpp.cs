using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using Phx.Components.Native.Types;

namespace Phx.Components.Native
{
    // ReSharper disable once InconsistentNaming
    [Guid("955090E1-D65A-45C8-9AC8-3F1CCD4E1DAF")]
    public interface IYcDebugViewCpp : IDisposable
    {
        /// <summary>
        /// Call Init and then StartDisplay before any render or query call.
        /// </summary>
        void Init(IYcAssignment ycAssignment);
        void StartDisplay(int width, int height);
        /// <summary>
        /// The bitmap must match the size given to StartDisplay or Resize.
        /// </summary>
        void RenderToBitmap(WriteableBitmap bitmap);
        void RenderPostProcessingToBitmap(WriteableBitmap bitmap);
        void Resize(int width, int height);
        // ReSharper disable once IdentifierTypo
        void CenterView(int rowIndex, int columnIndex);
        /// <summary>
        /// Writes the current scroll and rotation into the ref arguments.
        /// </summary>
        void GetTranslationValues(ref float scrollPositionX, ref float scrollPositionY, 
            ref float roll, ref float pitch, ref float yaw);
        void Translate(int dx, int dy);
        void SetYTranslation(float y);
        void SetXTranslation(float x);
        /// <summary>
        /// Scroll limits for SetXTranslation and SetYTranslation.
        /// </summary>
        void GetScrollRanges(ref float minX, ref float minY, ref float maxX, ref float maxY);
        void Rotate(int x, int y, int dx, int dy);
        void RotateToFrontSide();
        void RotateToBackSide();
        void SetRotationValues(float pitch, float yaw, float roll);

        /// <summary>
        /// Zooms around the pixel at x, y.
        /// </summary>
        void ZoomIn(int x, int y);
        void ZoomOut(int x, int y);
        void UpdateDisplayMode(YcDebugViewDisplayParameterCpp displayParameter);
        /// <param name="x">Left to Right, 0-based relative to <see cref="StartDisplay"/>.
        /// Must be in range [0, width-1]</param>
        /// <param name="y">Bottom to Top, 0-based relative to <see cref="StartDisplay"/>.
        /// Must be in range [0, height-1]</param>
        /// <returns>-1 for no stitch found</returns>
        int GetIndexAtPixelPosition(int x, int y);
        // ReSharper disable once IdentifierTypo
        void HighlightStitch(int rowIndex, int columnIndex);
        /// <summary>
        /// Clears the cursor; ResetHighlightStitch clears the highlight.
        /// </summary>
        void ResetCursor();
        void ResetHighlightStitch();
        void SetTestValues(IList<TestValueYcDebugView> testValues);
        IList<TestValueYcDebugView> GetTestValues();

        // ReSharper disable once UnusedMember.Global
        string GetRenderTimingInformation();
        /// <summary>
        /// Timing text for diagnostics.
        /// </summary>
        string GetStartupTimingInformation();

        void GetWorldSize(ref float width, ref float height);
    }
}
