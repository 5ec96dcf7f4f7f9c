// Stand-in for the native raster engine (CRasterService, C++ code that is in no file), which the
// decompiled C++/CLI raster wrappers of 017 (RasterImage, RasterImageThumbnail, the mask and the
// palette mappers) call through the module class. It renders nothing and draws nothing with the
// palettes it takes; it keeps the view settings it is given (zoom, design view mode, control data
// widths, column cycles, mask, echo) and gives them back, lays out no cells (no cell size, no
// virtual size, no horizontal offset, no control or column data areas), answers "nothing there" to
// every position query and writes no export.

/// <summary>
/// The engine's instance, constructed in the memory the wrapper allocates for it (560 bytes).
/// </summary>
public struct CRasterService
{
    internal double Zoom;
    internal int DesignViewMode;
    internal int ControlDataVisualWidthBehavior;
    internal int ControlDataVisualFixedWidth;
    internal bool IsColumnCyclesVisible;
    internal int MaskKind;
    internal unsafe void* EchoState;
    internal unsafe void* EchoInsertInformation;
}

/// <summary>
/// What lies at a position, or a laid out area: the rectangle in pixels, the kind and the indexes.
/// </summary>
internal struct RasterHit
{
    internal int Left;
    internal int Top;
    internal int Width;
    internal int Height;
    internal int Kind;
    internal int Column;
    internal int Row;
    internal int StateColumn;
    internal int StateRow;
    internal ushort Key;
}

/// <summary>
/// The area of the raster image a position query asks about.
/// </summary>
internal enum RasterArea
{
    NdArea,
    NdAreaByRowHeight,
    CdArea,
    NdBarArea,
}

internal partial class Module1
{
    /// <summary>
    /// Constructor of CRasterService in the memory given (which comes zeroed).
    /// </summary>
    internal static unsafe global::CRasterService* cnw(global::CRasterService* service) => service;

    /// <summary>
    /// Destructor of CRasterService: it holds nothing to release.
    /// </summary>
    internal static unsafe void cnv(global::CRasterService* service)
    {
    }

    /// <summary>
    /// Drops the forms the engine has rasterized for drawing (it keeps none).
    /// </summary>
    internal static unsafe void cjg(global::CRasterService* service)
    {
    }

    /// <summary>
    /// The member functions of CRasterService.
    /// </summary>
    internal static unsafe class CRasterService
    {
        internal static void SetZoom(global::CRasterService* service, double zoom) => service->Zoom = zoom;

        internal static double GetZoom(global::CRasterService* service) => service->Zoom;

        internal static void SetDesignViewMode(global::CRasterService* service, int mode) => service->DesignViewMode = mode;

        internal static int GetDesignViewMode(global::CRasterService* service) => service->DesignViewMode;

        internal static void SetControlDataVisualWidth(global::CRasterService* service, int behavior, int fixedWidth)
        {
            service->ControlDataVisualWidthBehavior = behavior;
            service->ControlDataVisualFixedWidth = fixedWidth;
        }

        internal static int GetControlDataVisualWidthBehavior(global::CRasterService* service) => service->ControlDataVisualWidthBehavior;

        internal static int GetControlDataVisualFixedWidth(global::CRasterService* service) => service->ControlDataVisualFixedWidth;

        internal static void SetColumnCyclesVisible(global::CRasterService* service, bool isVisible) => service->IsColumnCyclesVisible = isVisible;

        internal static bool IsColumnCyclesVisible(global::CRasterService* service) => service->IsColumnCyclesVisible;

        internal static void SetMask(global::CRasterService* service, int maskKind) => service->MaskKind = maskKind;

        /// <summary>
        /// Takes the palette entry of a table item, knitting element or arrangement: it draws
        /// nothing with it.
        /// </summary>
        internal static void UpdatePalette(global::CRasterService* service, ushort key)
        {
        }

        /// <summary>
        /// Loads the digit images the engine draws numbers with, once for all instances: it draws
        /// none.
        /// </summary>
        internal static void InitNumericCache()
        {
        }

        /// <summary>
        /// Loads the symbol images the engine draws with, once for all instances: it draws none.
        /// </summary>
        internal static void InitImageCache()
        {
        }

        internal static void SetEcho(global::CRasterService* service, void* echoState, void* insertInformation)
        {
            service->EchoState = echoState;
            service->EchoInsertInformation = insertInformation;
        }

        internal static void ResetEcho(global::CRasterService* service)
        {
            service->EchoState = null;
            service->EchoInsertInformation = null;
        }

        /// <summary>
        /// Renders the state of the given size into the bitmaps' buffers: nothing is drawn.
        /// </summary>
        internal static void Render(global::CRasterService* service, int columns, int rows)
        {
        }

        /// <summary>
        /// Lays out no cells: the cell size, the virtual size and the state's horizontal offset are 0.
        /// </summary>
        internal static void GetLayout(global::CRasterService* service, int* cellWidth, int* cellHeight, int* virtualWidth, int* virtualHeight, int* horizontalStateOffset)
        {
            *cellWidth = 0;
            *cellHeight = 0;
            *virtualWidth = 0;
            *virtualHeight = 0;
            *horizontalStateOffset = 0;
        }

        /// <summary>
        /// Position query: nothing there (false; the hit is left as it is).
        /// </summary>
        internal static bool HitTest(global::CRasterService* service, RasterArea area, int x, int y, RasterHit* hit) => false;

        /// <summary>
        /// Virtual position of a state cell: none (false), as no cell is laid out.
        /// </summary>
        internal static bool GetVirtualPosition(global::CRasterService* service, int stateColumn, int stateRow, int* x, int* y) => false;

        /// <summary>
        /// The laid out control data or column data areas: none.
        /// </summary>
        internal static int GetVisibleAreaCount(global::CRasterService* service, RasterArea area) => 0;

        /// <summary>
        /// One laid out area (kind, index, position); as none is laid out, none is asked for.
        /// </summary>
        internal static void GetVisibleArea(global::CRasterService* service, RasterArea area, int index, RasterHit* hit) => throw new System.ArgumentOutOfRangeException(nameof(index));

        /// <summary>
        /// Exports the rendered image: nothing is rendered, so nothing is written (false).
        /// </summary>
        internal static bool ExportImage(global::CRasterService* service, string imageFullPath, int imageFormat, bool withContour, bool selectionOnly) => false;
    }
}
