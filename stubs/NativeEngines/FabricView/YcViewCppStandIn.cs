// Stand-in for the native renderers of the yarn carrier view and its debug view (IYcViewCpp,
// IYcDebugViewCpp; C++/CLI code that is in no file). They render nothing: the bitmaps stay as
// given. They keep what they are given and give it back (translation, rotation, zoom, the
// highlighted yarn areas, test values) and answer "nothing there" to every query: nothing under
// the mouse, a world of no size, no scroll range, no timing, no graphics memory.
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Native.Types;

namespace Phx.Components.Native
{
    internal class YcViewCppStandIn : IYcViewCpp
    {
        private float scrollPositionX;
        private float scrollPositionY;
        private float pitch;
        private float yaw;
        private float roll;
        private float zoomFactor = 1f;
        private uint[] highlightedYarnAreaIds = new uint[0];

        public void Init(IRecolorSlimStateData recolorSlimStateData, YcViewInputData[] viewData, KnitOutInputData[] knitOutData, SinglePatternArea[] singlePatternAreas, YcViewDisplayParameterCpp startupOption)
        {
        }

        public void StartDisplay(int width, int height)
        {
        }

        public void UpdateColorItem(ITableItemRefColor changedColor)
        {
        }

        public void HighlightYarnAreas(uint[] yarnAreaIds)
        {
            highlightedYarnAreaIds = yarnAreaIds;
        }

        public void RenderToBitmap(WriteableBitmap bitmap)
        {
        }

        public void RenderPostProcessingToBitmap(WriteableBitmap bitmap)
        {
        }

        public void Resize(int width, int height)
        {
        }

        public void RenderOverviewBitmap(WriteableBitmap overviewBitmap)
        {
        }

        /// <summary>
        /// True while yarn areas are highlighted.
        /// </summary>
        public bool HasSelection() => highlightedYarnAreaIds.Length > 0;

        public void CenterView(int rowIndex, int columnIndex)
        {
        }

        public void GetTranslationValues(ref float scrollPositionX, ref float scrollPositionY, ref float roll, ref float pitch, ref float yaw)
        {
            scrollPositionX = this.scrollPositionX;
            scrollPositionY = this.scrollPositionY;
            roll = this.roll;
            pitch = this.pitch;
            yaw = this.yaw;
        }

        public void GetWorldSizeValues(ref float worldSizeX, ref float worldSizeY)
        {
            worldSizeX = worldSizeY = 0f;
        }

        public void Translate(int dx, int dy)
        {
        }

        public void SetYTranslation(float y)
        {
            scrollPositionY = y;
        }

        public void SetXTranslation(float x)
        {
            scrollPositionX = x;
        }

        public void GetScrollRanges(ref float minX, ref float minY, ref float maxX, ref float maxY)
        {
            minX = minY = maxX = maxY = 0f;
        }

        public void Rotate(int x, int y, int dx, int dy)
        {
        }

        public void RotateToFrontSide()
        {
        }

        public void RotateToBackSide()
        {
        }

        public void SetRotationValues(float pitch, float yaw, float roll)
        {
            this.pitch = pitch;
            this.yaw = yaw;
            this.roll = roll;
        }

        public void ZoomIn(int x, int y)
        {
        }

        public void ZoomOut(int x, int y)
        {
        }

        public float GetZoomFactor() => zoomFactor;

        public void SetZoomFactor(float zoomValue)
        {
            zoomFactor = zoomValue;
        }

        public float GetZoomPercentValue() => zoomFactor * 100f;

        public void UpdateDisplayMode(YcViewDisplayParameterCpp displayParameter)
        {
        }

        public MouseOverInformationCpp GetMouseOverInformationAtPixelPosition(int x, int y) => new MouseOverInformationCpp { Index = -1 };

        public void HighlightStitch(int rowIndex, int columnIndex)
        {
        }

        public void ResetCursor()
        {
        }

        public void ResetHighlightStitch()
        {
        }

        public string GetRenderTimingInformation() => string.Empty;

        public string GetStartupTimingInformation() => string.Empty;

        public GpuInformationCpp GetGpuInformation() => new GpuInformationCpp();

        public void GetWorldSize(ref float width, ref float height)
        {
            width = height = 0f;
        }

        public void UpdateSelectedEvidenceMessages(IList<IEvidenceMessageDataBackReferenceRectangles> evidenceMessageDataBackReferenceRectangles)
        {
        }

        public void UpdateKnitOut(KnitOutInputData[] knitOutData)
        {
        }

        public void UpdateSinglePattern(SinglePatternArea[] singlePatternAreas)
        {
        }

        public void UpdateAll(IRecolorSlimStateData recolorSlimStateData, YcViewInputData[] viewData, KnitOutInputData[] knitOutData, SinglePatternArea[] singlePatternAreas)
        {
        }

        public void Dispose()
        {
        }
    }

    internal class YcDebugViewCppStandIn : IYcDebugViewCpp
    {
        private float scrollPositionX;
        private float scrollPositionY;
        private float pitch;
        private float yaw;
        private float roll;
        private IList<TestValueYcDebugView> testValues = new List<TestValueYcDebugView>();

        public void Init(IYcAssignment ycAssignment)
        {
        }

        public void StartDisplay(int width, int height)
        {
        }

        public void RenderToBitmap(WriteableBitmap bitmap)
        {
        }

        public void RenderPostProcessingToBitmap(WriteableBitmap bitmap)
        {
        }

        public void Resize(int width, int height)
        {
        }

        public void CenterView(int rowIndex, int columnIndex)
        {
        }

        public void GetTranslationValues(ref float scrollPositionX, ref float scrollPositionY, ref float roll, ref float pitch, ref float yaw)
        {
            scrollPositionX = this.scrollPositionX;
            scrollPositionY = this.scrollPositionY;
            roll = this.roll;
            pitch = this.pitch;
            yaw = this.yaw;
        }

        public void Translate(int dx, int dy)
        {
        }

        public void SetYTranslation(float y)
        {
            scrollPositionY = y;
        }

        public void SetXTranslation(float x)
        {
            scrollPositionX = x;
        }

        public void GetScrollRanges(ref float minX, ref float minY, ref float maxX, ref float maxY)
        {
            minX = minY = maxX = maxY = 0f;
        }

        public void Rotate(int x, int y, int dx, int dy)
        {
        }

        public void RotateToFrontSide()
        {
        }

        public void RotateToBackSide()
        {
        }

        public void SetRotationValues(float pitch, float yaw, float roll)
        {
            this.pitch = pitch;
            this.yaw = yaw;
            this.roll = roll;
        }

        public void ZoomIn(int x, int y)
        {
        }

        public void ZoomOut(int x, int y)
        {
        }

        public void UpdateDisplayMode(YcDebugViewDisplayParameterCpp displayParameter)
        {
        }

        /// <summary>
        /// -1: no stitch at the pixel.
        /// </summary>
        public int GetIndexAtPixelPosition(int x, int y) => -1;

        public void HighlightStitch(int rowIndex, int columnIndex)
        {
        }

        public void ResetCursor()
        {
        }

        public void ResetHighlightStitch()
        {
        }

        public void SetTestValues(IList<TestValueYcDebugView> testValues)
        {
            this.testValues = testValues;
        }

        public IList<TestValueYcDebugView> GetTestValues() => testValues;

        public string GetRenderTimingInformation() => string.Empty;

        public string GetStartupTimingInformation() => string.Empty;

        public void GetWorldSize(ref float width, ref float height)
        {
            width = height = 0f;
        }

        public void Dispose()
        {
        }
    }
}
