/*
 * Declares a native-backed interactive view. Init takes slim state data, view input, knit-out
 * data, single-pattern areas and startup options, and StartDisplay sets the pixel size.
 * RenderToBitmap, RenderPostProcessingToBitmap and RenderOverviewBitmap then draw into bitmaps the
 * caller passes in. Camera members translate, rotate and zoom, and their getters return several
 * values at once through ref parameters. Update methods push changed colors, knit-out data,
 * single-pattern areas or all inputs together, and query methods report mouse-over, GPU and timing
 * information.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Native.Types;

namespace Phx.Components.Native
{
    // ReSharper disable once InconsistentNaming
    [Guid("955090E1-D65A-45C8-9AC8-3F1CCD4E1FFF")]
    public interface IYcViewCpp : IDisposable
    {
        // ReSharper disable once IdentifierTypo
        // ReSharper disable once UnusedParameter.Global
        void Init(IRecolorSlimStateData recolorSlimStateData, YcViewInputData[] viewData,
            KnitOutInputData[] knitOutData, SinglePatternArea[] singlePatternAreas,
            YcViewDisplayParameterCpp startupOption);

        /// <summary>
        /// Resize later takes the same width and height pair to change the render size after
        /// startup.
        /// </summary>
        void StartDisplay(int width, int height);

        void UpdateColorItem(ITableItemRefColor changedColor);

        void HighlightYarnAreas(uint[] yarnAreaIds);

        void RenderToBitmap(WriteableBitmap bitmap);
        void RenderPostProcessingToBitmap(WriteableBitmap bitmap);

        void Resize(int width, int height);

        void RenderOverviewBitmap(WriteableBitmap overviewBitmap);

        bool HasSelection();

        // ReSharper disable once IdentifierTypo
        void CenterView(int rowIndex, int columnIndex);

        /// <summary>
        /// All five parameters are outputs: callers pass variables and read back the scroll
        /// position and the three rotation angles.
        /// </summary>
        void GetTranslationValues(ref float scrollPositionX, ref float scrollPositionY, 
            ref float roll, ref float pitch, ref float yaw);
        void GetWorldSizeValues(ref float worldSizeX, ref float worldSizeY);
        void Translate(int dx, int dy);
        void SetYTranslation(float y);
        void SetXTranslation(float x);
        /// <summary>
        /// Writes a minimum and a maximum for each axis through ref parameters. These ranges sit
        /// beside SetXTranslation and SetYTranslation, which take float positions on the same axes.
        /// </summary>
        void GetScrollRanges(ref float minX, ref float minY, ref float maxX, ref float maxY);

        void Rotate(int x, int y, int dx, int dy);
        void RotateToFrontSide();
        void RotateToBackSide();
        void SetRotationValues(float pitch, float yaw, float roll);

        /// <summary>
        /// Relative zoom is anchored at a pixel position, while SetZoomFactor, GetZoomFactor and
        /// GetZoomPercentValue work with absolute values.
        /// </summary>
        void ZoomIn(int x, int y);
        void ZoomOut(int x, int y);

        float GetZoomFactor();

        void SetZoomFactor(float zoomValue);

        float GetZoomPercentValue();

        void UpdateDisplayMode(YcViewDisplayParameterCpp displayParameter);

        /// <summary>
        /// Takes a pixel position in the same coordinate space as StartDisplay's width and height.
        /// </summary>
        MouseOverInformationCpp GetMouseOverInformationAtPixelPosition(int x, int y);

        // ReSharper disable once IdentifierTypo
        void HighlightStitch(int rowIndex, int columnIndex);
        void ResetCursor();
        void ResetHighlightStitch();

        // ReSharper disable once UnusedMember.Global
        string GetRenderTimingInformation();
        string GetStartupTimingInformation();

        GpuInformationCpp GetGpuInformation();

        void GetWorldSize(ref float width, ref float height);

        void UpdateSelectedEvidenceMessages(IList<IEvidenceMessageDataBackReferenceRectangles> evidenceMessageDataBackReferenceRectangles);

        void UpdateKnitOut(KnitOutInputData[] knitOutData);

        void UpdateSinglePattern(SinglePatternArea[] singlePatternAreas);

        /// <summary>
        /// Takes the same four data inputs as Init but no startup option, so display settings go
        /// through UpdateDisplayMode instead.
        /// </summary>
        void UpdateAll(IRecolorSlimStateData recolorSlimStateData, YcViewInputData[] viewData, 
            KnitOutInputData[] knitOutData, SinglePatternArea[] singlePatternAreas);
    }
}
