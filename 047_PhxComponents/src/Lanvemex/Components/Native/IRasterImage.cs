/*
 * Declares a raster view that renders a pattern state or filter into separate WriteableBitmap
 * layers for the Nd area, the Nd bar area, the Cd area and a Cd default area. Callers bracket
 * setup with BeginInit and EndInit and supply data through the SetStateOrFilter overloads. Zoom,
 * size, offsets and display modes are set through properties, and hit-test methods map pixel
 * positions to cells, bars and state parts. Events report changed bitmap instances per region, a
 * changed situation or state data, and finished renders. A preview is shown by passing UpdateEcho
 * a proxy from the echo business interfaces, and ResetEcho is its counterpart.
 */
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Phx.Components.Native
{
    /// <summary>
    /// The Guid attribute gives the interface a fixed COM identity, so changing it breaks any
    /// consumer bound to that id.
    /// </summary>
    [Guid("213034ED-4752-483A-B196-7AD57683A9EF")]
    public interface IRasterImage : IDisposable
    {
        /// <summary>
        /// There is one event per bitmap group declared below (Nd, NdBar, Cd, CdDefault), so a
        /// listener can refresh only the group named in the event.
        /// </summary>
        event EventHandler NdAreaBitmapInstancesChanged;
        event EventHandler NdBarAreaBitmapInstancesChanged;
        event EventHandler CdAreaBitmapInstancesChanged;
        event EventHandler CdDefaultAreaBitmapInstancesChanged;
        event EventHandler<RasterSituation> CurrentSituationChanged;
        event EventHandler<StateDataChangedMessage> StateDataHasChangedAndHandled;
        event EventHandler VirtualPanelSizeChangeEvent;

        event EventHandler<int> Rendered;


        /// <summary>
        /// BeginInit and EndInit form a pair, and each BeginInit is meant to be closed by an
        /// EndInit.
        /// </summary>
        void BeginInit();

        void EndInit();

        // Masking
        [NotNull]
        IRasterImageMask Mask { get; }

        // Bitmaps
        [NotNull]
        WriteableBitmap NdAreaBackgroundBitmap { get; }

        /// <summary>
        /// Each Nd layer is a separate bitmap so a view can stack them. Only the background above
        /// is annotated NotNull, so any of these layers may be null and callers must check.
        /// </summary>
        WriteableBitmap NdAreaSymbolsBitmap { get; }
        WriteableBitmap NdAreaSystemModificationBitmap { get; }
        WriteableBitmap NdAreaFormSymbolsBitmap { get; }
        WriteableBitmap NdAreaRasterFormSymbolsBitmap { get; }
        WriteableBitmap NdAreaFormOutsideBitmap { get; }
        WriteableBitmap NdAreaSelectionBitmap { get; }
        WriteableBitmap NdAreaAllocationBitmap { get; }
        WriteableBitmap NdAreaYarnCarrierMovementBitmap { get; }

        [NotNull]
        WriteableBitmap NdBarAreaBackgroundBitmap { get; }

        /// <summary>
        /// Unlike NdBarAreaBackgroundBitmap, these two carry no NotNull annotation and may be null.
        /// </summary>
        WriteableBitmap NdBarAreaSymbolsBitmap { get; }
        WriteableBitmap NdBarAreaSelectionBitmap { get; }

        /// <summary>
        /// None of the Cd or Cd default bitmaps is annotated NotNull, so each may be null.
        /// </summary>
        WriteableBitmap CdAreaBackgroundBitmap { get; }
        WriteableBitmap CdAreaSymbolsBitmap { get; }
        WriteableBitmap CdAreaDefaultBitmap { get; }
        WriteableBitmap CdAreaSelectionBitmap { get; }

        WriteableBitmap CdDefaultAreaBackgroundBitmap { get; }
        WriteableBitmap CdDefaultAreaSymbolsBitmap { get; }

        // Memory Consumption
        uint MemorySizeSingleBitmap { get; }
        uint MemorySizeAllBitmaps { get; }

        // Situation
        RasterSituation CurrentSituation { get; }
        
        // Dimensions with States
        (int Width, int Height) VisualStateDimension { get; }
        int HorizontalStateOffset { get; }

        /// <summary>
        /// The four overloads accept either a state, with an optional merged layer cache and
        /// shape-symbol flag, or a filter. State and Filter below are both CanBeNull, so a reader
        /// must handle either being absent.
        /// </summary>
        void SetStateOrFilter([NotNull] IStateDataBase state, IMergedStateLayerCache newMergedStateLayerCache, bool doIgnoreShapeSymbols);

        void SetStateOrFilter([NotNull] IStateDataBase state, IMergedStateLayerCache newMergedStateLayerCache);

        void SetStateOrFilter([NotNull] IStateDataBase state);

        void SetStateOrFilter([NotNull] IStateFilter filter);

        [CanBeNull]
        IStateDataBase State { get; }

        [CanBeNull]
        IStateFilter Filter { get; }

        [NotNull]
        IColorsAndSettingsForRasterViewsData ColorsAndSettings { get; set; }

        /// <summary>
        /// zoom value from 0.001 to 1000 (percentage values)
        /// </summary>
        /// <value>
        /// Values greater than 1000 or smaller than 0.001 will be rounded to the lower or upper value.
        /// </value>
        double Zoom { get; set; }

        RasterImageDesignViewMode DesignViewImageMode { get; set; }
        Size CellSize { get; }

        /// <summary>
        /// Width and Height are settable alongside the IsAutoWidth and IsAutoHeight flags.
        /// </summary>
        double Width { get; set; }
        double Height { get; set; }

        bool IsAutoHeight { get; set; }
        bool IsAutoWidth { get; set; }

        /// <summary>
        /// The caps are ushort, so each lies between 0 and 65535, and a negative or larger value
        /// cannot be passed.
        /// </summary>
        void SetAutoSizeMaximum(ushort maxX, ushort maxY);

        ControlDataVisualWidthBehaviorKind ControlDataVisualWidthBehavior { get; set; }
        ControlDataVisualFixedWidthKind ControlDataVisualFixedWidth { get; set; }

        /// <summary>
        /// Pure marks these two calculations as free of observable side effects, so callers may
        /// repeat them, for example while computing scroll extents.
        /// </summary>
        [Pure]
        int CalculateVirtualStateHeight();

        [Pure]
        int CalculateVirtualStateWidth();

        double VerticalOffset { get; set; }
        double HorizontalOffset { get; set; }

        RasterImageBackgroundMode BackgroundMode { get; set; }
        bool IsFormBorderColorVisible { get; set; }
        bool IsStitchDensityStretchingEnabled { get; set; }
        bool IsStitchDensityStretchingPossible { get; }

        /// <summary>
        /// Both export methods report their outcome as a bool.
        /// </summary>
        bool ExportImage(string imageFullPath, RasterImageExportFormats imageFormat, bool withConture);
        bool ExportImageFromSelection(string imageFullPath, RasterImageExportFormats imageFormat, bool withConture);

        RasterImageNeedleAllocationMode NeedleAllocationMode { get; set; }
        RasterImageYarnCarrierMovementMode YarnCarrierMovementMode { get; set; }

        Color BackgroundUserColor { get; set; }

        RasterImageSymbolMode SymbolMode { get; set; }
        RasterImageShapeSymbolMode ShapeSymbolMode { get; set; }
        RasterImageForegroundMode ForegroundMode { get; set; }

        /// <summary>
        /// The array is NotNull, so an empty array, not null, expresses that no control data kind
        /// is visible. The same holds for VisibleColumnData.
        /// </summary>
        [NotNull]
        RasterImageControlDataKind[] VisibleControlData { get; set; }
        bool IsDefaultControlDataVisible { get; set; }
        bool IsNeedleBedMiddleVisible { get; set; }

        [NotNull]
        RasterImageColumnDataKind[] VisibleColumnData { get; set; }
        bool IsColumnCyclesVisible { get; set; }
        bool IsRacking { get; set; }

        bool IsKnittingElementBorder { get; set; }
        bool IsStructureShadesVisible { get; set; }
        bool IsKwLayerShadesVisible { get; set; }

 
        bool IsGridVisible { get; set; }

        (Rect Rect, RasterImageControlDataKind ControlDataKind, int ControlDataAreaIndex, 
            CdInfoBase MouseOverObject) GetCdAreaInfoAtMousePosition(int xPosition, int yPosition);

        /// <summary>
        /// The result is NotNull, so callers get an array that may be empty and need no null check.
        /// The same holds for GetNdBarAreaVisibleInformation.
        /// </summary>
        [NotNull]
        (RasterImageControlDataKind ControlDataKind, int ControlDataAreaIndex, int AbsoluteTopPosition)[] GetCdAreaVisibleInformation();

        (Rect Rect, RasterImageColumnDataKind ColumnDataKind, int ScaledAreaIndex) GetNdBarAreaInfoAtMousePosition(int xPosition, int yPosition);

        [NotNull]
        (RasterImageColumnDataKind ColumnDataKind, int ScaledAreaIndex, int AbsoluteLeftPosition)[] GetNdBarAreaVisibleInformation();

        (Rect Rect, RasterImageCellKind CellKind, int Column, int Row) GetNdAreaInfoAtMousePosition(int xPosition, int yPosition);

        /// <summary>
        /// Returns the same as <see cref="GetNdAreaInfoAtMousePosition(int,int)" /> but the y-value is calculated in a different way.
        /// </summary>
        (Rect Rect, RasterImageCellKind CellKind, int Column, int Row) GetNdAreaInfoAtMousePosition2(int xPosition, int yPosition);

        (int horizontalPartIndex, int verticalPartIndex, Key16 verticalKey, int horizontalPartWidth, int verticalPartHeight) GetNdAreaStateInfoAtMousePosition(int xPosition, int yPosition);

        /// <summary>
        /// Only the x coordinate is passed here, while the Cd counterpart below takes only y.
        /// </summary>
        int GetNdBarAreaStateInfoAtMousePosition(int xPosition);

        (int horizontalPartIndex, Key16 cdTypeKey, int cdTypeHeight) GetCdAreaStateInfoAtMousePosition(int yPosition);

        /// <summary>
        /// The result is nullable, so null means no virtual position exists for the given state
        /// indexes.
        /// </summary>
        Position<int>? GetVirtualPositionByStateIndexes(
            int stateColIndex, int stateRowIndex);
        /// <summary>
        /// Same nullable contract as the method above, but looked up from a uint unique state
        /// position.
        /// </summary>
        Position<int>? GetVirtualPositionByUniqueStatePosition(Position<uint> uidPosition);

        // ReSharper disable once InconsistentNaming
        [NotNull]
        IRasterBarCollection RearBars { get; }
        // ReSharper disable once InconsistentNaming
        [NotNull]
        IRasterBarCollection FrontBars { get; }

        /// <summary>
        /// Takes a proxy such as the one returned by CalculateEchoForRasterImage.
        /// </summary>
        void UpdateEcho([NotNull] IRasterImageEchoProxy raster);
        void ResetEcho();

        /// <summary>
        /// The returned cursor echo's Create method takes this raster image together with the same
        /// drawing attributes and insert mode.
        /// </summary>
        IRasterImageCursorEcho CreateCursorEcho([NotNull] IDictionaryDrawingAttributes drawingAttributes,
            [NotNull] IDrawingAttributeInsertMode insertMode);
    }
}
