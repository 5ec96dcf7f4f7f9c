// Stand-in for the native fabric view renderer behind the fabric view contracts that no file
// implements (the single pattern view and its overview, the predefined distortion view, the two development
// views and the renderer check; C++/CLI code that is in no file). It renders nothing and writes no
// file: the bitmaps stay as given, nothing is exported, no distortion is calculated or written.
// It keeps what it is given and gives it back (display size, translation, rotation, zoom, export
// settings, yarn parameters, test values) and answers "nothing there" to every query: no stitch
// at a pixel, a world of no size, no scroll range, no relaxation step, no progress. The renderer
// check passes, as every call is taken.
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Phx.Components.Data.PatternData.KnittingElements.PredefinedDistortion;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Native.Types;

namespace Phx.Components.Native
{
    /// <summary>
    /// The members every fabric view renderer has.
    /// </summary>
    internal abstract class FabricViewCppStandInBase : IFabricViewCppBase
    {
        private float scrollPositionX;
        private float scrollPositionY;
        private float pitch;
        private float yaw;
        private float roll;
        private float zoomValue = 1f;
        private readonly ExportSettings exportSettings = new ExportSettings();

        public void SavePatternToFile(string fileName)
        {
        }

        public void StartDisplay(int width, int height)
        {
        }

        public void StartAsBitmapEngine()
        {
        }

        public void SetScaleFactorForOriginalSize()
        {
        }

        public void ShowCompletePattern()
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

        public void GetSurroundingRectangleInWorldCoordinates(ref float minX, ref float minY, ref float maxX, ref float maxY)
        {
            minX = minY = maxX = maxY = 0f;
        }

        public void GetSurroundingRectangleInWorldCoordinatesInStitchDensity(ref float minX, ref float minY, ref float maxX, ref float maxY)
        {
            minX = minY = maxX = maxY = 0f;
        }

        public void ZoomToMousePosition(float zoomValue, int x, int y)
        {
            this.zoomValue = zoomValue;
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

        public void SetZoomValue(float zoomValue)
        {
            this.zoomValue = zoomValue;
        }

        public float GetZoomValue() => zoomValue;

        public KnittingElementInformationCpp GetKeAtPixelPosition(int x, int y) => new KnittingElementInformationCpp();

        public void ResetCursor()
        {
        }

        public void ResetHighlightStitch()
        {
        }

        public ExportSettings GetExportSettings() => exportSettings;

        public void AdjustSizesAfterChange(ExportSettings exportSettings, SizeAdjustmentCpp sizeAdjustment)
        {
        }

        public bool ExportImage(ExportSettings exportSettings) => false;

        public void GetExportImageProgress(ref int currentProgress, ref int totalProgress)
        {
            currentProgress = 0;
            totalProgress = 0;
        }

        public void UpdateDisplayMode(DisplayParameterCpp displayParameter)
        {
        }

        public void MoveKnittingElement(int dx, int dy, int dz, int keIndex, bool snapToRaster, int rasterSize)
        {
        }

        public void GetWorldSize(ref float width, ref float height)
        {
            width = height = 0f;
        }

        public void GetWorldSizeInStitchDensity(ref float width, ref float height)
        {
            width = height = 0f;
        }

        public void GetViewWorldSize(ref float width, ref float height)
        {
            width = height = 0f;
        }

        public void GetViewWorldSizeInStitchDensity(ref float width, ref float height)
        {
            width = height = 0f;
        }

        public void GetViewRectangleInStitchDensity(ref float buttom, ref float left)
        {
            buttom = left = 0f;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The members of the renderers of one single pattern.
    /// </summary>
    internal abstract class SinglePatternFabricViewCppStandInBase : FabricViewCppStandInBase, ISinglePatternFabricViewCppBase
    {
        public void HighlightStitch(int rowIndex, int columnIndex)
        {
        }

        public void CenterView(int rowIndex, int columnIndex)
        {
        }

        public void Init(ISinglePatternStateDataBase singlePatternStateDataBase, DisplayParameterCpp displayParameter)
        {
        }

        public void ReloadStateData()
        {
        }

        public void UpdateStitchDensity()
        {
        }

        public void UpdateStitchLength()
        {
        }

        public void UpdateState(ISinglePatternStateDataBase singlePatternStateDataBase)
        {
        }

        public void UpdateColorItem(ITableItemRefColor changeColor)
        {
        }

        public void UpdateYarnToColorAssignment()
        {
        }

        public void UpdateYarnStitchGeometryModel()
        {
        }

        public bool GetIsPatternDropped() => false;

        public bool GetHasPatternToManyNeedles() => false;

        public void GetProgressbarValues(ref double currentProgress, ref int totalProgress)
        {
            currentProgress = 0d;
            totalProgress = 0;
        }
    }

    internal class OverviewSinglePatternFabricViewCppStandIn : SinglePatternFabricViewCppStandInBase, IOverviewSinglePatternFabricViewCpp
    {
        private IList<YarnParameter> yarnParameter = new List<YarnParameter>();

        public void RenderForBitmapEngine(WriteableBitmap writeableBitmap)
        {
        }

        public IList<YarnParameter> GetYarnParameter() => yarnParameter;

        public void SetYarnParameter(IList<YarnParameter> yarnParameter)
        {
            this.yarnParameter = yarnParameter;
        }
    }

    internal class SinglePatternFabricViewCppStandIn : SinglePatternFabricViewCppStandInBase, ISinglePatternFabricViewCpp
    {
    }

    internal class PredefinedDistortionFabricViewCppStandIn : SinglePatternFabricViewCppStandInBase, IPredefinedDistortionFabricViewCpp
    {
        public void LoadPredefinedDistortion()
        {
        }

        /// <summary>
        /// No distortion was calculated, so none is written.
        /// </summary>
        public bool WriteDistortionToData(IPredefinedDistortionData distortionRegionData) => false;

        public void CalculateGlobalRelaxation()
        {
        }

        public void ResetDistortionCalculation()
        {
        }
    }

    /// <summary>
    /// The members of the development views.
    /// </summary>
    internal abstract class DevelopmentFabricViewCppStandInBase : FabricViewCppStandInBase, IDevelopmentFabricViewCppBase
    {
        private IList<TestValueCli> testValues = new List<TestValueCli>();

        public DebugDataCpp GetDebugData() => new DebugDataCpp();

        public ConstantBufferCpp GetConstantBufferCpp() => new ConstantBufferCpp();

        public void ResetDistortionCalculation()
        {
        }

        public void CalculateGlobalRelaxation()
        {
        }

        public void SetTestValues(IList<TestValueCli> testValues)
        {
            this.testValues = testValues;
        }

        public IList<TestValueCli> GetTestValues() => testValues;

        public void SetTestValuesStitchDensity(float height, float width, float reference)
        {
        }

        public void ShakeAllPositions(float intensity)
        {
        }

        public int GetRelaxationSteps(bool gpu) => 0;

        public void ShowRelaxationStep(int step, bool gpu)
        {
        }

        public int GetNumZSteps() => 0;

        public void ShowStepZToDisplay(int step)
        {
        }

        public void GetStepInformation(int step, bool gpu, ref string whatHappened, ref float maxForce, ref long tellPos)
        {
            whatHappened = string.Empty;
            maxForce = 0f;
            tellPos = 0L;
        }

        public void GetStepInformationZ(int step, ref string whatHappened, ref long tellPos)
        {
            whatHappened = string.Empty;
            tellPos = 0L;
        }

        public string GetRenderTimingInformation() => string.Empty;

        public string GetStartupTimingInformation() => string.Empty;

        public string GetDistortionTimingInformation() => string.Empty;
    }

    internal class DevelopmentFabricViewCppStandIn : DevelopmentFabricViewCppStandInBase, IDevelopmentFabricViewCpp
    {
        public void InitByFile(string file, DisplayParameterCpp displayParameter)
        {
        }
    }

    internal class DevelopmentWarpKnittingFabricViewCppStandIn : DevelopmentFabricViewCppStandInBase, IDevelopmentWarpKnittingFabricViewCpp
    {
        public void LoadFromKmoFile(string fileName, DisplayParameterCpp displayParameter)
        {
        }
    }

    internal class FabricView2CheckStandIn : IFabricView2Check
    {
        public FabricViewCheckResult Verify2() => FabricViewCheckResult.Success;
    }
}
