using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

using JetBrains.Annotations;

#nullable enable

using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Types;

namespace Phx.Components.Native
{
  /// <summary>
  /// Stable Guid for lookup across component boundaries; keep it unchanged when editing members.
  /// </summary>
  [Guid("5131C129-8A1E-4E86-AEC2-D70B7E927300")]
  public interface IHitPointApply
  {
    /// <summary>
    /// Only Apply takes protected start rows, and that collection may be null.
    /// </summary>
    HitPointApplyResult Apply([NotNull] IRasterImageEchoProxy echoProxy, InsertExtensionMode insertExtensionMode, int horizontalStateOffset, bool isShowRacking, IReadOnlyCollection<IRowData>? protectedRowsOfStart, bool isGsDrawingWithSelectionActive);

    HitPointApplyResult ApplyInKnittingElement(IRasterImageEchoProxy echoProxy, InsertExtensionMode insertExtensionMode, bool isDetermineControlData, int horizontalStateOffset, bool isShowRacking, bool isGsDrawingWithSelectionActive);

    HitPointApplyResult ApplyInColorArrangeElement(IRasterImageEchoProxy echoProxy, InsertExtensionMode insertExtensionMode, bool isDetermineControlData, int horizontalStateOffset, bool isGsDrawingWithSelectionActive);

    HitPointApplyResult ApplyInModuleArrangeElement(IRasterImageEchoProxy echoProxy, InsertExtensionMode insertExtensionMode, bool isDetermineControlData, int horizontalStateOffset, bool isShowRacking, bool isGsDrawingWithSelectionActive);


    HitPointApplyResult ApplyInOverlay(IRasterImageEchoProxy echoProxy, InsertExtensionMode insertExtensionMode, int horizontalStateOffset, bool isShowRacking, bool isGsDrawingWithSelectionActive);

    /// <summary>
    /// Returns null when no pattern element is created from the echo.
    /// </summary>
    Data.PatternData.KnittingElements.IPatternElementData? CreatePatternElementFromEcho([NotNull] IRasterImageEchoProxy echoProxy, InsertExtensionMode insertExtensionMode, int horizontalStateOffset);

    bool UpdateColumnCycles([NotNull] IStateDataBase targetState);
  }

  #region IFabricView2Check
  /// <summary>
  /// Stable Guid for lookup across component boundaries; keep it unchanged when editing members.
  /// </summary>
  [Guid("7912863C-FF04-4D6E-AE5A-D6FA89539543")]
  public interface IFabricView2Check
  {
    FabricViewCheckResult Verify2();
  }
  #endregion

  #region FabricViewCpp base interfaces
  /// <summary>
  /// This interface represents a common interface for all fabric view cpp classes.
  /// </summary>
  public interface IFabricViewCppBase: System.IDisposable
  {
    /// <summary>
    /// Saves the pattern to file.
    /// </summary>
    /// <param name="fileName">The file name.</param>
    void SavePatternToFile(string fileName);

    /// <summary>
    /// Starts the display.
    /// </summary>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    void StartDisplay(int width, int height);

    /// <summary>
    /// Starts the fabric view as bitmap engine.
    /// </summary>
    void StartAsBitmapEngine();

    /// <summary>
    /// Sets the scale factor such that the model has the size in the real world (stitch density taken into account).
    /// </summary>
    void SetScaleFactorForOriginalSize();

    /// <summary>
    /// Shows the complete pattern.
    /// </summary>
    void ShowCompletePattern();

    /// <summary>
    /// Renders for normal display.
    /// </summary>
    void RenderToBitmap(WriteableBitmap bitmap);

    /// <summary>
    /// Renders for post processing.
    /// </summary>
    void RenderPostProcessingToBitmap(WriteableBitmap bitmap);

    /// <summary>
    /// Resizes.
    /// </summary>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    void Resize(int width, int height);

    /// <summary>
    /// Gets the translation values.
    /// </summary>
    void GetTranslationValues(ref float scrollPositionX, ref float scrollPositionY, ref float roll, ref float pitch, ref float yaw);

    /// <summary>
    /// Sets the translation.
    /// </summary>
    /// <param name="dx">The dx.</param>
    /// <param name="dy">The dy.</param>
    void Translate(int dx, int dy);

    /// <summary>
    /// Sets the y translation.
    /// </summary>
    /// <param name="y">The y.</param>
    void SetYTranslation(float y);

    /// <summary>
    /// Sets the x translation.
    /// </summary>
    /// <param name="x">The x.</param>
    void SetXTranslation(float x);

    /// <summary>
    /// Gets the scroll ranges.
    /// </summary>
    void GetScrollRanges(ref float minX, ref float minY, ref float maxX, ref float maxY);

    /// <summary>
    /// Gets the surrounding rectangle in world coordinates.
    /// </summary>
    void GetSurroundingRectangleInWorldCoordinates(ref float minX, ref float minY, ref float maxX, ref float maxY);

    /// <summary>
    /// Gets the surrounding rectangle in world coordinates (stitch density is taken into account).
    /// </summary>
    void GetSurroundingRectangleInWorldCoordinatesInStitchDensity(ref float minX, ref float minY, ref float maxX, ref float maxY);

    /// <summary>
    /// Zooms to position.
    /// </summary>
    void ZoomToMousePosition(float zoomValue, int x, int y);

    /// <summary>
    /// Sets the rotation.
    /// </summary>
    /// <param name="dx">The dx.</param>
    /// <param name="dy">The dy.</param>
    void Rotate(int x, int y, int dx, int dy);

    /// <summary>
    /// Rotates the pattern such that the front side is visible.
    /// </summary>
    void RotateToFrontSide();

    /// <summary>
    /// Rotates the pattern such that the back side is visible.
    /// </summary>
    void RotateToBackSide();

    /// <summary>
    /// Sets the rotation.
    /// </summary>
    /// <param name="pitch">The pitch.</param>
    /// <param name="yaw">The yaw.</param>
    /// <param name="roll">The roll.</param>
    void SetRotationValues(float pitch, float yaw, float roll);

    /// <summary>
    /// Zooms the in.
    /// </summary>
    void ZoomIn(int x, int y);

    /// <summary>
    /// Zooms the out.
    /// </summary>
    void ZoomOut(int x, int y);

    /// <summary>
    /// Sets the zoom value.
    /// </summary>
    /// <param name="zoomValue">The zoom value.</param>
    void SetZoomValue(float zoomValue);

    /// <summary>
    /// Gets the zoom value.
    /// </summary>
    float GetZoomValue();

    /// <summary>
    /// Gets the ke at pixel position.
    /// </summary>
    /// <param name="x">The x.</param>
    /// <param name="y">The y.</param>
    KnittingElementInformationCpp GetKeAtPixelPosition(int x, int y);

    /// <summary>
    /// Resets the cursor.
    /// </summary>
    void ResetCursor();

    /// <summary>
    /// Resets the highlight stitch.
    /// </summary>
    void ResetHighlightStitch();

    /// <summary>
    /// Gets the export settings.
    /// </summary>
    ExportSettings GetExportSettings();

    /// <summary>
    /// Adjusts the sizes after change.
    /// </summary>
    /// <param name="exportSettings">The export settings.</param>
    /// <param name="sizeAdjustment">The size adjustment.</param>
    void AdjustSizesAfterChange(ExportSettings exportSettings, SizeAdjustmentCpp sizeAdjustment);

    /// <summary>
    /// Exports the image.
    /// </summary>
    /// <param name="exportSettings">The export settings.</param>
    bool ExportImage(ExportSettings exportSettings);

    /// <summary>
    /// Gets the export image progress.
    /// </summary>
    /// <param name="currentProgress">The current progress.</param>
    /// <param name="totalProgress">The total progress.</param>
    void GetExportImageProgress(ref int currentProgress, ref int totalProgress);

    /// <summary>
    /// Updates the state of the display.
    /// </summary>
    /// <param name="displayParameter">The display parameter.</param>
    void UpdateDisplayMode(DisplayParameterCpp displayParameter);

    /// <summary>
    /// Moves the knitting element.
    /// </summary>
    /// <param name="dx">The dx.</param>
    /// <param name="dy">The dy.</param>
    /// <param name="dz">The dz.</param>
    /// <param name="keIndex">Index of the ke.</param>
    /// <param name="snapToRaster">Snaps the delta to raster size.</param>
    /// <param name="rasterSize">Size of the raster.</param>
    void MoveKnittingElement(int dx, int dy, int dz, int keIndex, bool snapToRaster, int rasterSize);

    /// <summary>
    /// Gets the world element size.
    /// </summary>
    /// <param name="width">The width of the world element.</param>
    /// <param name="height">The height of the world element.</param>
    void GetWorldSize(ref float width, ref float height);

    /// <summary>
    /// Gets the world element size in stitch density.
    /// </summary>
    /// <param name="width">The width of the world element.</param>
    /// <param name="height">The height of the world element.</param>
    void GetWorldSizeInStitchDensity(ref float width, ref float height);

    /// <summary>
    /// Gets the current view world element size.
    /// </summary>
    /// <param name="width">The width of the curent view world element.</param>
    /// <param name="height">The height of the current view world element.</param>
    void GetViewWorldSize(ref float width, ref float height);

    /// <summary>
    /// Gets the current view world element size in stitch density.
    /// </summary>
    /// <param name="width">The width of the curent view world element.</param>
    /// <param name="height">The height of the current view world element.</param>
    void GetViewWorldSizeInStitchDensity(ref float width, ref float height);

    /// <summary>
    /// Gets the current view rectangle in stitch density, offset.
    /// </summary>
    /// <param name="buttom">The buttom.</param>
    /// <param name="left">The left.</param>
    void GetViewRectangleInStitchDensity(ref float buttom, ref float left);
  }

  /// <summary>
  /// This interface represents a single pattern (up to 5 knitting element tree) fabric view cpp.
  /// </summary>
  [Guid("7912863C-FF04-4D6E-AE5A-D6FA89539541")]
  public interface IPredefinedDistortionFabricViewCpp : ISinglePatternFabricViewCppBase
  {
    /// <summary>
    /// Both this interface and the development base declare ResetDistortionCalculation and
    /// CalculateGlobalRelaxation, so the same names exist on more than one view interface.
    /// </summary>
    void LoadPredefinedDistortion();
    bool WriteDistortionToData(Data.PatternData.KnittingElements.PredefinedDistortion.IPredefinedDistortionData distortionRegionData);
    void CalculateGlobalRelaxation();
    void ResetDistortionCalculation();
  }

  /// <summary>
  /// The development view Guids share the same prefix and differ only in the last digit; each must
  /// stay unique.
  /// </summary>
  [Guid("7912863C-FF04-4D6E-AE5A-D6FA89539547")]
  public interface IDevelopmentWarpKnittingFabricViewCpp : IDevelopmentFabricViewCppBase
  {
    void LoadFromKmoFile(string fileName, DisplayParameterCpp displayParameter);
  }

  #endregion FabricViewCpp base interfaces

  /// <summary>
  /// RenderForBitmapEngine pairs with StartAsBitmapEngine on the base interface, which sets the
  /// view up for off-screen rendering.
  /// </summary>
  [Guid("7912863C-FF04-4D6E-AE5A-D6FA89539545")]
  public interface IOverviewSinglePatternFabricViewCpp: ISinglePatternFabricViewCppBase
  {
    void RenderForBitmapEngine(WriteableBitmap writeableBitmap);

    /// <summary>
    /// Yarn parameters travel as a list read with GetYarnParameter and written back with
    /// SetYarnParameter.
    /// </summary>
    IList<YarnParameter> GetYarnParameter();
    void SetYarnParameter(IList<YarnParameter> yarnParameter);
  }

  #region IDevelopmentFabricViewCpp
  [Guid("7912863C-FF04-4D6E-AE5A-D6FA89539546")]
  public interface IDevelopmentFabricViewCpp: IDevelopmentFabricViewCppBase
  {
    /// <summary>
    /// Loads its display from a file together with the display parameters, not from live pattern
    /// data.
    /// </summary>
    void InitByFile(string file, DisplayParameterCpp displayParameter);
  }
  #endregion
}
