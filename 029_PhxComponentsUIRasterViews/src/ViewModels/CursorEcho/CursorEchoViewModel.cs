/*
 * Keeps a cursor echo that follows the mouse over the Nd, Cd, NdBar and NdSearch areas of a
 * drawing view, and exposes it for binding as change-notifying rectangles, brushes, visibility
 * flags and bitmaps. The constructor subscribes to global status events. Each drawing-attribute,
 * insert-mode or repetition-factor change runs UpdateGlobalStatusDrawingDependentElements, which
 * recomputes brushes, asks the raster image for fresh echo bitmaps, picks the drawing-element size
 * in rows and columns, and from that recalculates the rects, the visibility and the per-column
 * echo models. Rect positions start from the hovered cell rect of the area under the mouse,
 * shifted by the hotspot offset and the element size, with the Nd cell size turning rows and
 * columns into pixels. Cleanup detaches the handlers, and the preview/changed event pair moves the
 * DrawingPropertyChanged subscription from one active drawing to the next.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.Common;
using Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools;
using Phx.Components.UI.RasterViews.Common.Resources;
using Phx.Components.UI.RasterViews.ViewModels.DrawingToolsControllers;
using Phx.Components.UI.RasterViews.ViewModels.Models;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.ViewModels.CursorEcho;
public class CursorEchoViewModel : ViewModelBase
{
    private WriteableBitmap cdAreaBackgroundImageSource;
    private WriteableBitmap cdAreaSymbolsImageSource;
    private Rect cursorEchoDrawingElementViewport;
    private Brush cursorEchoFillBrushCdArea;
    private Brush cursorEchoFillBrushNdArea;
    private Rect cursorEchoRectCdArea;
    private Brush cursorEchoRectFillBrushNdBarArea;
    private Rect cursorEchoRectNdArea;
    private Rect cursorEchoRectNdBarArea;
    private bool isCursorEchoFillImageVisibleNdArea;
    private bool isCursorEchoVisibleCdArea;
    private bool isCursorEchoVisibleCdAreaBoundingColumn;
    private bool isCursorEchoVisibleCdAreaCellRect;
    private bool isCursorEchoVisibleNdArea;
    private bool isCursorEchoVisibleNdBarArea;
    private bool isDrawingAttributeInGlobalStatus;
    private WriteableBitmap ndAreaBackgroundImageSource;
    private WriteableBitmap ndAreaRasterFormOutsideImageSource;
    private WriteableBitmap ndAreaRasterFormSymbolsImageSource;
    private WriteableBitmap ndAreaSelectionImageSource;
    private WriteableBitmap ndAreaShapeSymbolsImageSource;
    private WriteableBitmap ndAreaSymbolsImageSource;
    private WriteableBitmap ndAreaSystemModificationImageSource;
    private WriteableBitmap ndBarAreaBackgroundImageSource;
    private WriteableBitmap ndBarAreaSymbolsImageSource;
    private Size sizeOfDrawingElement;
    /// <summary>
    /// Element size in needles (width) and rows (height); its setter derives the pixel size
    /// SizeOfDrawingElement and repositions the Nd and Cd echoes.
    /// </summary>
    private Dimension<int> sizeOfDrawingElementInRowColumn;
    /// <summary>
    /// Starts as an empty sequence rather than null, so a binding can enumerate it before the first
    /// global status update replaces it.
    /// </summary>
    private IEnumerable<RasterImageControlDataKindEchoModel> rasterImageControlDataKindGlobalStatusEchoModels = Enumerable.Empty<RasterImageControlDataKindEchoModel>();

    /// <summary>
    /// Wires the echo to the global status and to the owning drawing view, whose mouse state, cell
    /// size and tools controller every recalculation reads.
    /// </summary>
    public CursorEchoViewModel(DrawingViewViewModelBase drawingViewViewModelBase)
    {
        this.DrawingViewViewModelBase = drawingViewViewModelBase;

        // Each subscription here has a matching unsubscribe in Cleanup; without that call this
        // instance stays reachable from the global status.
        this.GlobalStatus.DrawingAttributes.Changed += this.OnGlobalStatusDrawingAttributesChanged;
        this.GlobalStatus.DrawingAttributes.RepetitionElementFactorChanged += this.OnGlobalStatusDrawingAttributeRepetitionElementFactorChanged;
        this.GlobalStatus.DrawingAttributeInsertMode.Changed += this.OnGlobalStatusDrawingAttributeInsertModeChanged;
        this.GlobalStatus.PreviewCurrentDrawingNdAreaViewModelChanged += this.GlobalStatus_PreviewCurrentDrawingNdAreaViewModelChanged;
        this.GlobalStatus.CurrentDrawingNdAreaViewModelChanged += this.GlobalStatus_CurrentDrawingNdAreaViewModelChanged;

        // At construction there may be no active drawing yet; in that case the subscription is
        // made later by GlobalStatus_CurrentDrawingNdAreaViewModelChanged.
        if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is not null)
        {
            this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.DrawingPropertyChanged += this.OnGlobalStatus_DrawingPropertyOfCurrentActiveDrawingChanged;
        }

        // Gives the Cd and NdBar echoes their default fill before any update has run; later
        // updates switch the Cd brush between transparent and the selection fill.
        this.CursorEchoFillBrushCdArea = ColorResources.CursorEchoBoundingAreaFillDefault;
        this.CursorEchoRectFillBrushNdBarArea = ColorResources.CursorEchoBoundingAreaFillDefault;
    }

    public WriteableBitmap CdAreaBackgroundImageSource
    {
        get => this.cdAreaBackgroundImageSource;
        set
        {
            // Reference equality means only a new bitmap instance raises the change notification;
            // pixels written into the same WriteableBitmap raise nothing here.
            if (ReferenceEquals(this.cdAreaBackgroundImageSource, value))
            {
                return;
            }

            this.cdAreaBackgroundImageSource = value;
            this.OnAutoPropertyChanged();
        }
    }

    public WriteableBitmap CdAreaSymbolsImageSource
    {
        get => this.cdAreaSymbolsImageSource;
        set
        {
            if (ReferenceEquals(this.cdAreaSymbolsImageSource, value))
            {
                return;
            }

            this.cdAreaSymbolsImageSource = value;
            this.OnAutoPropertyChanged();
        }
    }

    public Rect CursorEchoDrawingElementViewport
    {
        get => this.cursorEchoDrawingElementViewport;
        set
        {
            // Rect is a value type, so this compares position and size and skips the notification
            // when the recalculated rect is unchanged.
            if (this.cursorEchoDrawingElementViewport == value)
            {
                return;
            }

            this.cursorEchoDrawingElementViewport = value;
            this.OnAutoPropertyChanged();
        }
    }

    public Brush CursorEchoFillBrushCdArea
    {
        get => this.cursorEchoFillBrushCdArea;
        set
        {
            if (ReferenceEquals(this.cursorEchoFillBrushCdArea, value))
            {
                return;
            }

            this.cursorEchoFillBrushCdArea = value;
            this.OnAutoPropertyChanged();
        }
    }

    public Brush CursorEchoFillBrushNdArea
    {
        get => this.cursorEchoFillBrushNdArea;
        set
        {
            if (ReferenceEquals(this.cursorEchoFillBrushNdArea, value))
            {
                return;
            }

            this.cursorEchoFillBrushNdArea = value;
            this.OnAutoPropertyChanged();
        }
    }

    public Rect CursorEchoRectCdArea
    {
        get => this.cursorEchoRectCdArea;
        set
        {
            if (this.cursorEchoRectCdArea == value)
            {
                return;
            }

            this.cursorEchoRectCdArea = value;
            this.OnAutoPropertyChanged();
        }
    }

    public Brush CursorEchoRectFillBrushNdBarArea
    {
        get => this.cursorEchoRectFillBrushNdBarArea;
        set
        {
            if (ReferenceEquals(this.cursorEchoRectFillBrushNdBarArea, value))
            {
                return;
            }

            this.cursorEchoRectFillBrushNdBarArea = value;
            this.OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Fixed value exposed for binding; it never changes, so it needs no notification.
    /// </summary>
    public double CursorEchoRectNdBarMinHeight => 44;

    public Rect CursorEchoRectNdArea
    {
        get => this.cursorEchoRectNdArea;
        set
        {
            if (this.cursorEchoRectNdArea == value)
            {
                return;
            }

            this.cursorEchoRectNdArea = value;
            this.OnAutoPropertyChanged();
        }
    }

    public Rect CursorEchoRectNdBarArea
    {
        get => this.cursorEchoRectNdBarArea;
        set
        {
            if (this.cursorEchoRectNdBarArea == value)
            {
                return;
            }

            this.cursorEchoRectNdBarArea = value;
            this.OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Plain property without notification; it is the source of mouse-over flags, hover cell rects,
    /// cell size, panel sizes and the tools controller used by the calculations below.
    /// </summary>
    public DrawingViewViewModelBase DrawingViewViewModelBase { get; set; }

    public bool IsCursorEchoFillImageVisibleNdArea
    {
        get => this.isCursorEchoFillImageVisibleNdArea;
        set
        {
            if (this.isCursorEchoFillImageVisibleNdArea == value)
            {
                return;
            }

            this.isCursorEchoFillImageVisibleNdArea = value;
            this.OnAutoPropertyChanged();
        }
    }

    public bool IsCursorEchoVisibleCdArea
    {
        get => this.isCursorEchoVisibleCdArea;
        set
        {
            if (this.isCursorEchoVisibleCdArea == value)
            {
                return;
            }

            this.isCursorEchoVisibleCdArea = value;
            this.OnAutoPropertyChanged();
        }
    }

    public bool IsCursorEchoVisibleCdAreaBoundingColumn
    {
        get => this.isCursorEchoVisibleCdAreaBoundingColumn;
        set
        {
            if (this.isCursorEchoVisibleCdAreaBoundingColumn == value)
            {
                return;
            }

            this.isCursorEchoVisibleCdAreaBoundingColumn = value;
            this.OnAutoPropertyChanged();
        }
    }

    public bool IsCursorEchoVisibleCdAreaCellRect
    {
        get => this.isCursorEchoVisibleCdAreaCellRect;
        set
        {
            if (this.isCursorEchoVisibleCdAreaCellRect == value)
            {
                return;
            }

            this.isCursorEchoVisibleCdAreaCellRect = value;
            this.OnAutoPropertyChanged();
        }
    }

    public bool IsCursorEchoVisibleNdArea
    {
        get => this.isCursorEchoVisibleNdArea;
        set
        {
            if (this.isCursorEchoVisibleNdArea == value)
            {
                return;
            }

            this.isCursorEchoVisibleNdArea = value;
            this.OnAutoPropertyChanged();
        }
    }

    public bool IsCursorEchoVisibleNdBarArea
    {
        get => this.isCursorEchoVisibleNdBarArea;
        set
        {
            if (this.isCursorEchoVisibleNdBarArea == value)
            {
                return;
            }

            this.isCursorEchoVisibleNdBarArea = value;
            this.OnAutoPropertyChanged();
        }
    }

    public bool IsDrawingAttributeInGlobalStatus
    {
        get => this.isDrawingAttributeInGlobalStatus;
        set
        {
            if (this.isDrawingAttributeInGlobalStatus == value)
            {
                return;
            }

            this.isDrawingAttributeInGlobalStatus = value;
            this.OnAutoPropertyChanged();
        }
    }

    public WriteableBitmap NdAreaBackgroundImageSource
    {
        get => this.ndAreaBackgroundImageSource;
        set
        {
            if (ReferenceEquals(this.ndAreaBackgroundImageSource, value))
            {
                return;
            }

            this.ndAreaBackgroundImageSource = value;
            this.OnAutoPropertyChanged();
        }
    }

    public WriteableBitmap NdBarAreaBackgroundImageSource
    {
        get => this.ndBarAreaBackgroundImageSource;
        set
        {
            if (ReferenceEquals(this.ndBarAreaBackgroundImageSource, value))
            {
                return;
            }

            this.ndBarAreaBackgroundImageSource = value;
            this.OnAutoPropertyChanged();
        }
    }

    public WriteableBitmap NdBarAreaSymbolsImageSource
    {
        get => this.ndBarAreaSymbolsImageSource;
        set
        {
            if (ReferenceEquals(this.ndBarAreaSymbolsImageSource, value))
            {
                return;
            }

            this.ndBarAreaSymbolsImageSource = value;
            this.OnAutoPropertyChanged();
        }
    }

    public WriteableBitmap NdAreaRasterFormOutsideImageSource
    {
        get => this.ndAreaRasterFormOutsideImageSource;
        set
        {
            if (ReferenceEquals(this.ndAreaRasterFormOutsideImageSource, value))
            {
                return;
            }

            this.ndAreaRasterFormOutsideImageSource = value;
            this.OnAutoPropertyChanged();
        }
    }

    public WriteableBitmap NdAreaRasterFormSymbolsImageSource
    {
        get => this.ndAreaRasterFormSymbolsImageSource;
        set
        {
            if (ReferenceEquals(this.ndAreaRasterFormSymbolsImageSource, value))
            {
                return;
            }

            this.ndAreaRasterFormSymbolsImageSource = value;
            this.OnAutoPropertyChanged();
        }
    }

    public WriteableBitmap NdAreaShapeSymbolsImageSource
    {
        get => this.ndAreaShapeSymbolsImageSource;
        set
        {
            if (ReferenceEquals(this.ndAreaShapeSymbolsImageSource, value))
            {
                return;
            }

            this.ndAreaShapeSymbolsImageSource = value;
            this.OnAutoPropertyChanged();
        }
    }

    public WriteableBitmap NdAreaSymbolsImageSource
    {
        get => this.ndAreaSymbolsImageSource;
        set
        {
            if (ReferenceEquals(this.ndAreaSymbolsImageSource, value))
            {
                return;
            }

            this.ndAreaSymbolsImageSource = value;
            this.OnAutoPropertyChanged();
        }
    }

    public WriteableBitmap NdAreaSystemModificationImageSource
    {
        get => this.ndAreaSystemModificationImageSource;
        set
        {
            if (ReferenceEquals(this.ndAreaSystemModificationImageSource, value))
            {
                return;
            }

            this.ndAreaSystemModificationImageSource = value;
            this.OnAutoPropertyChanged();
        }
    }

    public WriteableBitmap NdAreaSelectionImageSource
    {
        get => this.ndAreaSelectionImageSource;
        set
        {
            if (ReferenceEquals(this.ndAreaSelectionImageSource, value))
            {
                return;
            }

            this.ndAreaSelectionImageSource = value;
            this.OnAutoPropertyChanged();
        }
    }

    public IEnumerable<RasterImageControlDataKindEchoModel> RasterImageControlDataKindGlobalStatusEchoModels
    {
        get => this.rasterImageControlDataKindGlobalStatusEchoModels;
        set
        {
            // List<T> does not override Equals, so this is a reference check; each call to
            // UpdateRasterImageControlDataKindGlobalStatusEchoModels builds a new list and so
            // always raises the notification.
            if (Equals(this.rasterImageControlDataKindGlobalStatusEchoModels, value))
            {
                return;
            }

            this.rasterImageControlDataKindGlobalStatusEchoModels = value;
            this.OnAutoPropertyChanged();
        }
    }

    public Size SizeOfDrawingElement
    {
        get => this.sizeOfDrawingElement;
        set
        {
            // Unlike the other setters there is no equality check, so every assignment raises a
            // notification even when the size is the same.
            this.sizeOfDrawingElement = value;
            this.OnAutoPropertyChanged();
        }
    }

    public Dimension<int> SizeOfDrawingElementInRowColumn
    {
        get => this.sizeOfDrawingElementInRowColumn;
        set
        {
            if (this.sizeOfDrawingElementInRowColumn == value)
            {
                return;
            }

            this.sizeOfDrawingElementInRowColumn = value;

            // Converts rows and columns to pixels with the current Nd cell size, e.g. 4 needles by
            // 3 rows with 10 by 12 pixel cells gives 40 by 36. This must happen before the
            // recalculations, which read SizeOfDrawingElement.
            this.SizeOfDrawingElement = new Size(this.SizeOfDrawingElementInRowColumn.Width * this.DrawingViewViewModelBase.NdAreaCellSize.Width,
                                                 this.SizeOfDrawingElementInRowColumn.Height * this.DrawingViewViewModelBase.NdAreaCellSize.Height);

            // Only the Nd and Cd echoes are repositioned here; the NdBar echo waits for
            // RecalculateAllCursorEchoRects or its own recalculation.
            this.RecalculateCursorEchoRectNdArea();
            this.RecalculateCursorEchoRectCdArea();
        }
    }

    /// <summary>
    /// Resolved from the dependency injection factory on each access, not cached in a field.
    /// </summary>
    internal IGlobalStatus GlobalStatus => DependencyInjectionFactory.GetInstance<IGlobalStatus>();
    /// <summary>
    /// Position of the Nd echo when repetition element sizing began; default (all zero) means that
    /// no start position has been captured yet.
    /// </summary>
    private Rect CursorEchoRectNdAreaRepetitionModeStartPos { get; set; }

    /// <summary>
    /// Detaches every handler added by the constructor before the base cleanup runs.
    /// </summary>
    public override void Cleanup()
    {
        this.GlobalStatus.DrawingAttributes.Changed -= this.OnGlobalStatusDrawingAttributesChanged;
        this.GlobalStatus.DrawingAttributes.RepetitionElementFactorChanged -= this.OnGlobalStatusDrawingAttributeRepetitionElementFactorChanged;
        this.GlobalStatus.DrawingAttributeInsertMode.Changed -= this.OnGlobalStatusDrawingAttributeInsertModeChanged;
        this.GlobalStatus.PreviewCurrentDrawingNdAreaViewModelChanged -= this.GlobalStatus_PreviewCurrentDrawingNdAreaViewModelChanged;
        this.GlobalStatus.CurrentDrawingNdAreaViewModelChanged -= this.GlobalStatus_CurrentDrawingNdAreaViewModelChanged;

        // Only the drawing that is active now is detached; the handler-swapping pair below keeps
        // the subscription on that drawing.
        if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is not null)
        {
            this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.DrawingPropertyChanged -= this.OnGlobalStatus_DrawingPropertyOfCurrentActiveDrawingChanged;
        }

        base.Cleanup();
    }

    /// <summary>
    /// Repositions all three echoes with the hotspot offset that the drawing tools controller
    /// currently holds.
    /// </summary>
    public void RecalculateAllCursorEchoRects()
    {
        this.RecalculateCursorEchoRectCdArea();
        this.RecalculateCursorEchoRectNdArea();
        this.RecalculateCursorEchoRectNdBarArea();
    }

    /// <summary>
    /// Overridable entry points that pass the controller's current hotspot offset to the protected
    /// calculations below.
    /// </summary>
    public virtual void RecalculateCursorEchoRectCdArea()
    {
        this.RecalculateCursorEchoRectCdAreaWithConsideringHotspot(this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.HotspotOffsetInRowColumnIndex);
    }

    public virtual void RecalculateCursorEchoRectNdArea()
    {
        this.RecalculateCursorEchoRectNdAreaWithConsideringHotspot(this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.HotspotOffsetInRowColumnIndex);
    }

    public virtual void RecalculateCursorEchoRectNdBarArea()
    {
        this.RecalculateCursorEchoRectNdBarAreaWithConsideringHotSpot(this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.HotspotOffsetInRowColumnIndex);
    }

    /// <summary>
    /// The column-dependent fill is the Nd echo fill, so this delegates to UpdateNdAreaFillBrush.
    /// </summary>
    public void UpdateColumnDataKindDependentCursorEchosFillBrush()
    {
        this.UpdateNdAreaFillBrush();
    }

    /// <summary>
    /// With global drawing attributes both echoes become transparent. Without them, the Cd fill
    /// depends on whether a control data kind is under the mouse, and the Nd fill on whether that
    /// kind is selectable.
    /// </summary>
    public void UpdateControlDataKindDependentCursorEchosFillBrush()
    {
        if (this.IsDrawingAttributeInGlobalStatus)
        {
            this.CursorEchoFillBrushCdArea = Brushes.Transparent;
            this.CursorEchoFillBrushNdArea = Brushes.Transparent;
        }
        else
        {
            // No control data kind under the mouse: only the Cd fill is cleared, and the Nd fill
            // keeps whatever it had before.
            if (!this.DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse.HasValue)
            {
                this.CursorEchoFillBrushCdArea = Brushes.Transparent;
            }
            else
            {
                this.CursorEchoFillBrushCdArea = ColorResources.CursorEchoFillWithSelection;

                // A selectable kind gets a transparent Nd fill; any other kind gets the selection
                // fill in both areas.
                if (ControlDataKindHelper.IsControlDataTypeSelectable(this.DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse))
                {
                    this.CursorEchoFillBrushNdArea = Brushes.Transparent;
                }
                else
                {
                    this.CursorEchoFillBrushNdArea = ColorResources.CursorEchoFillWithSelection;
                }
            }
        }
    }

    /// <summary>
    /// Each getter dereferences CurrentActiveDrawingNdAreaViewModel of the global status, so an
    /// active drawing is required when this runs.
    /// </summary>
    public virtual void UpdateCursorEchosVisibility()
    {
        this.IsCursorEchoVisibleCdArea = this.GetIsCursorEchoVisibleCdArea();
        this.IsCursorEchoVisibleNdArea = this.GetIsCursorEchoVisibleNdArea();
        this.IsCursorEchoVisibleNdBarArea = this.GetIsCursorEchoVisibleNdBarArea();
    }

    /// <summary>
    /// Full refresh after a global status change. Brushes come first, then the echo bitmaps, then
    /// the element size (which repositions the Nd and Cd rects), then visibility and finally the
    /// column echo models.
    /// </summary>
    public virtual void UpdateGlobalStatusDrawingDependentElements()
    {
        // A null or empty attribute dictionary means nothing is being drawn, so the Cd echo shows
        // the selection fill; otherwise it is transparent so the echo bitmap shows through.
        if ((this.GlobalStatus.DrawingAttributes is null) || (this.GlobalStatus.DrawingAttributes.Any() == false))
        {
            this.IsDrawingAttributeInGlobalStatus = false;
            this.CursorEchoFillBrushCdArea = ColorResources.CursorEchoFillWithSelection;
        }
        else
        {
            this.IsDrawingAttributeInGlobalStatus = true;
            this.CursorEchoFillBrushCdArea = Brushes.Transparent;
        }

        // These brush updates read IsDrawingAttributeInGlobalStatus, so they must run after the
        // flag is set above.
        this.UpdateNdAreaFillBrush();
        this.UpdateNdSearchAreaFillBrush();
        // The bitmaps are refreshed before the size is assigned because the Nd rect recalculation
        // reads NdAreaBackgroundImageSource to build the drawing-element viewport.
        this.UpdateRasterImageCursorEcho();

        // The size comes from the first match: rotated, scaled, suspend-insert, a non-empty layer
        // filter size, or the drawing's own size. Assigning it recalculates the Nd and Cd rects
        // only when the value differs from the stored one.
        if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaRotateViewModel drawingNdAreaRotateViewModel)
        {
            this.SizeOfDrawingElementInRowColumn = drawingNdAreaRotateViewModel.SizeOfRotatedDrawingElement;
        }
        else if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaScaleViewModel drawingNdAreaScaleViewModel)
        {
            this.SizeOfDrawingElementInRowColumn = drawingNdAreaScaleViewModel.SizeOfScaledDrawingElement;
        }
        else if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaSuspendInsertViewModel drawingNdAreaSuspendInsertViewModel)
        {
            this.SizeOfDrawingElementInRowColumn = drawingNdAreaSuspendInsertViewModel.SizeOfDrawingElementWithSuspend;
        }
        else if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.KwLayerFilterSizeOfDrawingElement != Dimension<int>.Empty)
        {
            this.SizeOfDrawingElementInRowColumn = this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.KwLayerFilterSizeOfDrawingElement;
        }
        else
        {
            this.SizeOfDrawingElementInRowColumn = this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.SizeOfDrawingElement;
        }

        // Visibility is decided after positions so that all three flags describe the state just
        // computed.
        this.UpdateCursorEchosVisibility();

        this.UpdateRasterImageControlDataKindGlobalStatusEchoModels();
    }

    /// <summary>
    /// With no global drawing attributes, the Nd echo gets the selection fill while the mouse is
    /// over the Nd or NdBar area and is transparent elsewhere. With attributes it is transparent.
    /// </summary>
    public virtual void UpdateNdAreaFillBrush()
    {
        if (this.IsDrawingAttributeInGlobalStatus is false)
        {
            if (this.DrawingViewViewModelBase.IsMouseOverNdBarArea || this.DrawingViewViewModelBase.IsMouseOverNdArea)
            {
                this.CursorEchoFillBrushNdArea = ColorResources.CursorEchoFillWithSelection;
            }
            else
            {
                this.CursorEchoFillBrushNdArea = Brushes.Transparent;
            }
        }
        else
        {
            this.CursorEchoFillBrushNdArea = Brushes.Transparent;
        }
        // Each call sets the fill image visible, whichever brush was chosen.
        this.IsCursorEchoFillImageVisibleNdArea = true;
    }

    /// <summary>
    /// Hook for derived view models that have a search area fill; the base class leaves it empty.
    /// </summary>
    public virtual void UpdateNdSearchAreaFillBrush()
    {
        // nothing done
    }

    /// <summary>
    /// Replaces the column echo models with a freshly built list, which raises a notification every
    /// time.
    /// </summary>
    public void UpdateRasterImageControlDataKindGlobalStatusEchoModels()
    {
        this.RasterImageControlDataKindGlobalStatusEchoModels = this.CreateRasterImageControlDataKindGlobalStatusEchoModels();
    }

    /// <summary>
    /// Asks the raster image for a cursor echo bitmap set and publishes each bitmap; without a
    /// raster image, or outside the common situation, the previous bitmaps stay in place.
    /// </summary>
    public void UpdateRasterImageCursorEcho()
    {
        IRasterImage rasterImage = this.DrawingViewViewModelBase.RasterImage;

        if (rasterImage is null)
        {
            return;
        }

        if (rasterImage.CurrentSituation is not RasterSituation.CommonState)
        {
            return;
        }

        IDrawingAttributeInsertMode drawingAttributeInsertMode = this.GetDrawingAttributeInsertMode();

        IRasterImageCursorEcho echo = null;

        // text/logo placeholder drawing > use the preview placeholder
        if (this.DrawingViewViewModelBase.ExternalDrawingComponentsManagementViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea is DrawingToolText drawingToolText &&
            drawingToolText.DrawingBusinessTextViewModel.PreviewPatternElement is not null &&
            drawingToolText.DrawingBusinessTextViewModel.IsPreviewMode &&
            this.DrawingViewViewModelBase.IsMouseOverNdArea)
        {
            // A new dictionary holding only the preview element, so the echo shows the text or
            // logo placeholder instead of the tool's normal attributes.
            IDrawingAttributePatternElement placeholderDrawingAttribute = DependencyInjectionFactory.GetInstance<IDrawingAttributePatternElement>();
            placeholderDrawingAttribute.SourcePatternElementData = drawingToolText.DrawingBusinessTextViewModel.PreviewPatternElement;

            IDictionaryDrawingAttributes drawingAttributes = DependencyInjectionFactory.GetInstance<IDictionaryDrawingAttributes>();
            drawingAttributes.Add(DrawingAttributeKind.PatternElement, placeholderDrawingAttribute);

            echo = rasterImage.CreateCursorEcho(drawingAttributes, drawingAttributeInsertMode);
        }

        // all other drawings > use the standard echo
        if (echo is null)
        {
            // Reached when the text preview branch did not apply, using the attributes of the Nd
            // echo business object.
            echo = rasterImage.CreateCursorEcho(this.DrawingViewViewModelBase.ExternalDrawingComponentsManagementViewModel.RasterImageEchoBusinessNdArea.DrawingAttributes, drawingAttributeInsertMode);
        }

        // Each setter raises a notification only when the echo returned a different bitmap
        // instance than the one already held.
        this.NdAreaBackgroundImageSource = echo.NdAreaBackgroundBitmap;
        this.NdAreaShapeSymbolsImageSource = echo.NdAreaFormSymbolsBitmap;
        this.NdAreaSystemModificationImageSource = echo.NdAreaSystemModificationBitmap;
        this.NdAreaSymbolsImageSource = echo.NdAreaSymbolsBitmap;
        this.NdAreaRasterFormSymbolsImageSource = echo.NdAreaRasterFormSymbolsBitmap;
        this.NdAreaRasterFormOutsideImageSource = echo.NdAreaFormOutsideBitmap;
        this.NdAreaSelectionImageSource = echo.NdAreaSelectionBitmap;

        this.CdAreaBackgroundImageSource = echo.CdAreaBackgroundBitmap;
        this.CdAreaSymbolsImageSource = echo.CdAreaSymbolsBitmap;

        this.NdBarAreaBackgroundImageSource = echo.NdBarAreaBackgroundBitmap;
        this.NdBarAreaSymbolsImageSource = echo.NdBarAreaSymbolsBitmap;
    }

    /// <summary>
    /// Recomputes the pixel size even when the row and column size is unchanged, so a new cell size
    /// (for example after zooming) reaches all three echo rects and the column models.
    /// </summary>
    public void UpdateSizeOfDrawingElementAndRecalculate()
    {
        this.SizeOfDrawingElement = new Size(this.SizeOfDrawingElementInRowColumn.Width * this.DrawingViewViewModelBase.NdAreaCellSize.Width,
                                             this.SizeOfDrawingElementInRowColumn.Height * this.DrawingViewViewModelBase.NdAreaCellSize.Height);

        this.RecalculateAllCursorEchoRects();
        this.UpdateRasterImageControlDataKindGlobalStatusEchoModels();
    }

    /// <summary>
    /// The column echo models depend on the visible Cd columns, so they are rebuilt when the
    /// virtual panel size changes.
    /// </summary>
    public virtual void VirtualPanelSizeHasChanged()
    {
        this.UpdateRasterImageControlDataKindGlobalStatusEchoModels();
    }

    /// <summary>
    /// Scaling changes only the pixel size, so the row and column size is kept and the pixel size
    /// and rects are recomputed from the current cell size.
    /// </summary>
    public virtual void ZoomValueHasChanged(double zoom)
    {
        this.UpdateSizeOfDrawingElementAndRecalculate();
    }

    /// <summary>
    /// Overridable so derived view models can pass the raster image a different insert mode than
    /// the global one.
    /// </summary>
    protected virtual IDrawingAttributeInsertMode GetDrawingAttributeInsertMode()
    {
        return this.GlobalStatus.DrawingAttributeInsertMode;
    }

    /// <summary>
    /// The Cd echo is hidden for selection and segment filter tools and whenever any of the three
    /// active drawings is finalized. Otherwise it shows only while the mouse is over the Nd or Cd
    /// area.
    /// </summary>
    protected virtual bool GetIsCursorEchoVisibleCdArea()
    {
        DrawingToolKind toolKind = this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.ToolKind;

        if (toolKind is DrawingToolKind.Select or DrawingToolKind.SelectShape or DrawingToolKind.SelectSystemModification or DrawingToolKind.FilterSegments)
        {
            return false;
        }

        if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.WorkingMode is WorkingModeKind.Finalized)
        {
            return false;
        }

        if (this.GlobalStatus.CurrentActiveDrawingCdAreaViewModel.WorkingMode is WorkingModeKind.Finalized)
        {
            return false;
        }

        if (this.GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.WorkingMode is WorkingModeKind.Finalized)
        {
            return false;
        }

        if (this.DrawingViewViewModelBase.IsMouseOverNdArea)
        {
            return true;
        }

        if (this.DrawingViewViewModelBase.IsMouseOverCdArea)
        {
            return true;
        }

        if (this.DrawingViewViewModelBase.IsMouseOverNdBarArea)
        {
            return false;
        }

        if (this.DrawingViewViewModelBase.IsMouseOverNdSearchArea)
        {
            return false;
        }

        return false;
    }

    /// <summary>
    /// Places the Cd echo as a full-width band covering the rows of the drawing element, or as the
    /// single hovered cell for a selectable control data kind. When the mouse is over neither area
    /// the previous rect is kept.
    /// </summary>
    protected void RecalculateCursorEchoRectCdAreaWithConsideringHotspot(Position<int> hotspotOffsetInRowColumnIndex)
    {
        Size drawingElementInPixels = this.SizeOfDrawingElement;
        Dimension<int> drawingElementInRowColumn = this.SizeOfDrawingElementInRowColumn;

        // During a text preview over the Nd area, the preview element's needle and row counts
        // replace the stored element size for this calculation only.
        if (this.DrawingViewViewModelBase.IsMouseOverNdArea)
        {
            if (this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea is DrawingToolText drawingToolText)
            {
                if (drawingToolText.DrawingBusinessTextViewModel.IsPreviewMode && drawingToolText.DrawingBusinessTextViewModel.PreviewPatternElement is not null)
                {
                    int numNeedles = drawingToolText.DrawingBusinessTextViewModel.PreviewPatternElement.StateData.NrOfNeedles;
                    int numRows = drawingToolText.DrawingBusinessTextViewModel.PreviewPatternElement.StateData.NrOfRows;

                    drawingElementInPixels = new Size(numNeedles * this.DrawingViewViewModelBase.NdAreaCellSize.Width,
                                                      numRows * this.DrawingViewViewModelBase.NdAreaCellSize.Height);

                    drawingElementInRowColumn = new Dimension<int>(numNeedles, numRows);
                }
            }
        }

        // Over the Cd area, hovering a selectable kind without global attributes echoes just that
        // cell; otherwise the band's bottom row is the hovered row.
        if (this.DrawingViewViewModelBase.IsMouseOverCdArea)
        {
            if ((this.IsDrawingAttributeInGlobalStatus is false) &&
                ControlDataKindHelper.IsControlDataTypeSelectable(this.DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse))
            {
                this.CursorEchoRectCdArea = this.DrawingViewViewModelBase.MouseHoverCellRectCdArea;
            }
            else
            {
                double x = 0;
                // The band ends at the hovered row: with a 3-row element, 10-pixel cells and
                // hovered Y = 100, y = 100 − 2·10 = 80, so the band runs from 80 to 110.
                double y = this.DrawingViewViewModelBase.MouseHoverCellRectCdArea.Y - ((drawingElementInRowColumn.Height - 1) * this.DrawingViewViewModelBase.NdAreaCellSize.Height);

                Point point = new(x, y);

                this.CursorEchoRectCdArea = new Rect(point, new Size(this.DrawingViewViewModelBase.VirtualPanelSizeOfCdExecutionArea.Width,
                                                                     drawingElementInPixels.Height));
            }
        }
        else if (this.DrawingViewViewModelBase.IsMouseOverNdArea && this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.IsHotspotOffsetDefinitionActive is false)
        {
            double x = 0;
            // Applies the vertical hotspot: with hotspot Y = 0, 3 rows, 10-pixel cells and hovered
            // Y = 100, y = 80; with hotspot Y = 2, y = 100, so the band starts at the hovered row.
            double y = this.DrawingViewViewModelBase.MouseHoverCellRectNdArea.Y + ((hotspotOffsetInRowColumnIndex.Y - drawingElementInRowColumn.Height + 1) * this.DrawingViewViewModelBase.NdAreaCellSize.Height);

            Point point = new Point(x, y);

            this.CursorEchoRectCdArea = new Rect(point, new Size(this.DrawingViewViewModelBase.VirtualPanelSizeOfCdExecutionArea.Width,
                                                                 drawingElementInPixels.Height));
        }
    }

    /// <summary>
    /// Positions the Nd echo from the area under the mouse. When repetition element sizing is
    /// active it is anchored to the captured start position instead. It also computes the viewport
    /// through which the element bitmap is shown.
    /// </summary>
    protected void RecalculateCursorEchoRectNdAreaWithConsideringHotspot(Position<int> hotspotOffsetInRowColumnIndex)
    {
        // Raises the debug output indent for this calculation; it is lowered again at the end of
        // the method.
        Debug.IndentLevel++;

        // Stays default unless the Cd or NdBar branch sets it; a default value is replaced at the
        // end by a viewport at the origin with the element's size.
        var cursorEchoDrawingElementViewport = new Rect();

        // save the starting position of cursor echo, when repetition modi is active
        if (this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.RepetitionModeControllerViewModel.IsRepetitionElementSizingModeActive)
        {
            // The start position is captured once, when sizing starts, and cleared when sizing
            // ends, so the next sizing session captures a new one.
            if (this.CursorEchoRectNdAreaRepetitionModeStartPos == default)
            {
                this.CursorEchoRectNdAreaRepetitionModeStartPos = this.CursorEchoRectNdArea;
            }
        }
        else
        {
            this.CursorEchoRectNdAreaRepetitionModeStartPos = default;
        }

        var repetitionModeControllerViewModel = this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.RepetitionModeControllerViewModel;
        if (repetitionModeControllerViewModel.IsRepetitionElementSizingModeActive)
        {
            // XY mode
            if (repetitionModeControllerViewModel.CurrentActiveRepetitionElement.IsRepetitionX &&
                repetitionModeControllerViewModel.CurrentActiveRepetitionElement.IsRepetitionY)
            {
                // Mouse at or left of the start: the echo keeps the start's right edge and extends
                // leftward. For example, right edge 90 and element width 120 give x = −30.
                if (this.DrawingViewViewModelBase.MouseHoverCellRectNdArea.X <= this.CursorEchoRectNdAreaRepetitionModeStartPos.X)
                {
                    // The comparison on Bottom chooses between keeping the start's top edge and
                    // growing down, or keeping its bottom edge and growing up.
                    if (this.DrawingViewViewModelBase.MouseHoverCellRectNdArea.Bottom > this.CursorEchoRectNdAreaRepetitionModeStartPos.Bottom)
                    {
                        Point topRight = this.CursorEchoRectNdAreaRepetitionModeStartPos.TopRight.SubtractX(this.SizeOfDrawingElement.Width);
                        this.CursorEchoRectNdArea = new Rect(topRight, this.SizeOfDrawingElement);
                    }
                    else
                    {
                        // Subtracting the full size from BottomRight yields the top-left corner of
                        // a rect whose bottom-right corner is the start's bottom-right.
                        Point topRight = this.CursorEchoRectNdAreaRepetitionModeStartPos.BottomRight;
                        topRight = topRight.Subtract(this.SizeOfDrawingElement);
                        this.CursorEchoRectNdArea = new Rect(topRight, this.SizeOfDrawingElement);
                    }
                }
                else
                {
                    // Mouse right of the start: the left edge stays fixed and only the vertical
                    // anchoring depends on the mouse.
                    if (this.DrawingViewViewModelBase.MouseHoverCellRectNdArea.Bottom > this.CursorEchoRectNdAreaRepetitionModeStartPos.Bottom)
                    {
                        this.CursorEchoRectNdArea = new Rect(this.CursorEchoRectNdAreaRepetitionModeStartPos.TopLeft, this.SizeOfDrawingElement);
                    }
                    else
                    {
                        Point topLeft = this.CursorEchoRectNdAreaRepetitionModeStartPos.BottomLeft;
                        topLeft = topLeft.SubtractY(this.SizeOfDrawingElement.Height);
                        this.CursorEchoRectNdArea = new Rect(topLeft, this.SizeOfDrawingElement);
                    }
                }
            }

            // X mode
            else if (repetitionModeControllerViewModel.CurrentActiveRepetitionElement.IsRepetitionX)
            {
                // Horizontal repetition only: the echo grows left from the start's right edge or
                // right from its left edge, and keeps the start's top.
                if (this.DrawingViewViewModelBase.MouseHoverCellRectNdArea.X <= this.CursorEchoRectNdAreaRepetitionModeStartPos.X)
                {
                    Point topRight = this.CursorEchoRectNdAreaRepetitionModeStartPos.TopRight.SubtractX(this.SizeOfDrawingElement.Width);
                    this.CursorEchoRectNdArea = new Rect(topRight, this.SizeOfDrawingElement);
                }
                else
                {
                    Point topLeft = this.CursorEchoRectNdAreaRepetitionModeStartPos.TopLeft;
                    this.CursorEchoRectNdArea = new Rect(topLeft, this.SizeOfDrawingElement);
                }
            }

            // Y mode
            else if (repetitionModeControllerViewModel.CurrentActiveRepetitionElement.IsRepetitionY)
            {
                // Vertical repetition only: at or below the start's bottom the echo keeps the
                // start's top edge.
                if (this.DrawingViewViewModelBase.MouseHoverCellRectNdArea.Bottom >= this.CursorEchoRectNdAreaRepetitionModeStartPos.Bottom)
                {
                    Point topLeft = this.CursorEchoRectNdAreaRepetitionModeStartPos.TopLeft;
                    this.CursorEchoRectNdArea = new Rect(topLeft, this.SizeOfDrawingElement);
                }
                else
                {
                    // Otherwise it keeps the bottom edge of the current echo rect and grows upward
                    // by the element height.
                    Point topLeft = this.CursorEchoRectNdArea.BottomLeft;
                    topLeft = topLeft.SubtractY(this.SizeOfDrawingElement.Height);
                    this.CursorEchoRectNdArea = new Rect(topLeft, this.SizeOfDrawingElement);
                }
            }
        }
        else if (this.DrawingViewViewModelBase.IsMouseOverNdArea)
        {
            // Rotation uses standard method (without hotspot) So this is to prevent rotation changing the position of the cursor.
            if (this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea is DrawingToolRotate or DrawingToolRotateSelection &&
                this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.WorkingMode == WorkingModeKind.Finalized)
            {
                // A zero-sized rect at the origin, which shows no echo.
                this.CursorEchoRectNdArea = new Rect();
            }
            else if (this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea is DrawingToolText drawingToolText &&
                     drawingToolText.DrawingBusinessTextViewModel.IsPreviewMode && (drawingToolText.DrawingBusinessTextViewModel.PreviewPatternElement is not null))
            {
                int numNeedles = drawingToolText.DrawingBusinessTextViewModel.PreviewPatternElement.StateData.NrOfNeedles;
                int numRows = drawingToolText.DrawingBusinessTextViewModel.PreviewPatternElement.StateData.NrOfRows;

                var size = new Size(numNeedles * this.DrawingViewViewModelBase.NdAreaCellSize.Width, numRows * this.DrawingViewViewModelBase.NdAreaCellSize.Height);

                // X axis goes right.
                var x = this.DrawingViewViewModelBase.MouseHoverCellRectNdArea.X - (hotspotOffsetInRowColumnIndex.X * this.DrawingViewViewModelBase.NdAreaCellSize.Width);

                // Y axis is inverted. So we want it to go from Y to Y + Height.
                var y = this.DrawingViewViewModelBase.MouseHoverCellRectNdArea.Y +
                        ((hotspotOffsetInRowColumnIndex.Y - numRows + 1) * this.DrawingViewViewModelBase.NdAreaCellSize.Height);

                var point = new Point(x, y);
                this.CursorEchoRectNdArea = new Rect(point, size);
            }
            else if (this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.IsHotspotOffsetDefinitionActive is false)
            {
                // X axis goes right.
                var x = this.DrawingViewViewModelBase.MouseHoverCellRectNdArea.X - (hotspotOffsetInRowColumnIndex.X * this.DrawingViewViewModelBase.NdAreaCellSize.Width);

                // Y axis is inverted. So we want it to go from Y to Y + Height.
                var y = this.DrawingViewViewModelBase.MouseHoverCellRectNdArea.Y + ((hotspotOffsetInRowColumnIndex.Y - this.SizeOfDrawingElementInRowColumn.Height + 1) * this.DrawingViewViewModelBase.NdAreaCellSize.Height);

                var point = new Point(x, y);
                this.CursorEchoRectNdArea = new Rect(point, this.SizeOfDrawingElement);
            }
        }
        else if (this.DrawingViewViewModelBase.IsMouseOverCdArea)
        {
            // A default hovered Cd rect means no cell is hovered, so the echo is cleared.
            if (this.DrawingViewViewModelBase.MouseHoverCellRectCdArea == default)
            {
                this.CursorEchoRectNdArea = default;
            }
            else
            {
                this.CursorEchoRectNdArea = new Rect(
                    new Point(this.DrawingViewViewModelBase.SmoothScrollingOffsetForRasterImageInNdArea.Left,
                              this.DrawingViewViewModelBase.MouseHoverCellRectCdArea.Y - ((this.SizeOfDrawingElementInRowColumn.Height - 1) * this.DrawingViewViewModelBase.NdAreaCellSize.Height)),
                    new Size(this.DrawingViewViewModelBase.VirtualPanelSizeOfNdExecutionArea.Width,
                             this.SizeOfDrawingElementInRowColumn.Height * this.DrawingViewViewModelBase.NdAreaCellSize.Height));

                double horizontalOffset = 0;

                if (this.DrawingViewViewModelBase.HorizontalOffsetNdArea > 0)
                {
                    // Moves the viewport left by the scroll distance plus the smooth-scroll
                    // offset: HorizontalOffsetNdArea 200 and smooth left 5 give −205.
                    horizontalOffset = (-this.DrawingViewViewModelBase.HorizontalOffsetNdArea) + 0 - this.DrawingViewViewModelBase.SmoothScrollingOffsetForRasterImageInNdArea.Left;
                }

                if (this.NdAreaBackgroundImageSource is not null)
                {
                    var y = 0.0;

                    // A bitmap shorter than the element is shifted down by the difference so their
                    // bottoms line up: element 30 and bitmap 20 give y = 10.
                    if (this.NdAreaBackgroundImageSource.Height < this.SizeOfDrawingElement.Height)
                    {
                        y = this.SizeOfDrawingElement.Height - this.NdAreaBackgroundImageSource.Height;
                    }

                    cursorEchoDrawingElementViewport = new Rect(horizontalOffset, y, this.NdAreaBackgroundImageSource.Width, this.NdAreaBackgroundImageSource.Height);
                }
            }
        }
        else if (this.DrawingViewViewModelBase.IsMouseOverNdBarArea)
        {
            this.CursorEchoRectNdArea = new Rect(new Point(this.DrawingViewViewModelBase.MouseHoverCellRectNdBarArea.X, 0),
                                                 new Size(this.SizeOfDrawingElementInRowColumn.Width * this.DrawingViewViewModelBase.NdAreaCellSize.Width, this.DrawingViewViewModelBase.VirtualPanelSizeOfNdExecutionArea.Height));

            if (this.NdAreaBackgroundImageSource is not null)
            {
                // The viewport's vertical position is the band height minus the current vertical
                // scroll offset of the Nd area.
                var y = this.CursorEchoRectNdArea.Height - this.DrawingViewViewModelBase.VerticalOffsetNdArea;
                var x = 0.0;

                if (this.NdAreaBackgroundImageSource.Width < this.SizeOfDrawingElement.Width)
                {
                    x = 0.0;
                }

                cursorEchoDrawingElementViewport = new Rect(x, y, this.NdAreaBackgroundImageSource.Width, this.NdAreaBackgroundImageSource.Height);
            }
        }
        else if (this.DrawingViewViewModelBase.IsMouseOverNdSearchArea)
        {
            // Over the search area the band is shifted left by the hotspot column. Here the offset
            // is read from the controller, not from the parameter.
            double x = this.DrawingViewViewModelBase.MouseHoverCellRectNdSearchArea.X - (this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.HotspotOffsetInRowColumnIndex.X * this.DrawingViewViewModelBase.NdAreaCellSize.Width);

            this.CursorEchoRectNdArea = new Rect(new Point(x, 0),
                                                 new Size(this.SizeOfDrawingElementInRowColumn.Width * this.DrawingViewViewModelBase.NdAreaCellSize.Width, this.DrawingViewViewModelBase.VirtualPanelSizeOfNdExecutionArea.Height));
        }

        // Falls back to a viewport at the origin with the element's pixel size when no branch
        // produced one.
        this.CursorEchoDrawingElementViewport = cursorEchoDrawingElementViewport == default ? new Rect(default, this.SizeOfDrawingElement) : cursorEchoDrawingElementViewport;

        Debug.IndentLevel--;
    }

    /// <summary>
    /// Places the NdBar echo as a full-height bar column as wide as the element. It follows the
    /// hovered bar cell or the Nd or search area hover column, and is cleared over the Cd area; in
    /// any other case it keeps its previous value.
    /// </summary>
    protected void RecalculateCursorEchoRectNdBarAreaWithConsideringHotSpot(Position<int> hotspotOffsetInRowColumnIndex)
    {
        Size drawingElementInPixels = this.SizeOfDrawingElement;

        // The text preview size replaces the stored pixel size here just as in the Cd calculation,
        // so the bar echo and the Nd echo have the same width.
        if (this.DrawingViewViewModelBase.IsMouseOverNdArea)
        {
            if (this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea is DrawingToolText drawingToolText)
            {
                if (drawingToolText.DrawingBusinessTextViewModel.IsPreviewMode && drawingToolText.DrawingBusinessTextViewModel.PreviewPatternElement is not null)
                {
                    int numNeedles = drawingToolText.DrawingBusinessTextViewModel.PreviewPatternElement.StateData.NrOfNeedles;
                    int numRows = drawingToolText.DrawingBusinessTextViewModel.PreviewPatternElement.StateData.NrOfRows;

                    drawingElementInPixels = new Size(numNeedles * this.DrawingViewViewModelBase.NdAreaCellSize.Width,
                                                      numRows * this.DrawingViewViewModelBase.NdAreaCellSize.Height);
                }
            }
        }

        if (this.DrawingViewViewModelBase.IsMouseOverNdBarArea)
        {
            this.CursorEchoRectNdBarArea = new Rect(new Point(this.DrawingViewViewModelBase.MouseHoverCellRectNdBarArea.X, 0),
                                                    new Size(drawingElementInPixels.Width, this.DrawingViewViewModelBase.VirtualPanelSizeOfNdBarArea.Height));
        }
        else if (this.DrawingViewViewModelBase.IsMouseOverCdArea)
        {
            this.CursorEchoRectNdBarArea = default;
        }
        else if (this.DrawingViewViewModelBase.IsMouseOverNdArea)
        {
            // Uses the same hotspot shift as the Nd echo, so the bar echo lines up with the Nd
            // echo's columns.
            double x = this.DrawingViewViewModelBase.MouseHoverCellRectNdArea.X - (hotspotOffsetInRowColumnIndex.X * this.DrawingViewViewModelBase.NdAreaCellSize.Width);

            this.CursorEchoRectNdBarArea = new Rect(new Point(x, 0),
                                                    new Size(drawingElementInPixels.Width, this.DrawingViewViewModelBase.VirtualPanelSizeOfNdBarArea.Height));
        }
        else if (this.DrawingViewViewModelBase.IsMouseOverNdSearchArea)
        {
            double x = this.DrawingViewViewModelBase.MouseHoverCellRectNdSearchArea.X - (this.DrawingViewViewModelBase.DrawingToolsControllerViewModel.HotspotOffsetInRowColumnIndex.X * this.DrawingViewViewModelBase.NdAreaCellSize.Width);

            this.CursorEchoRectNdBarArea = new Rect(new Point(x, 0),
                                                    new Size(drawingElementInPixels.Width, this.DrawingViewViewModelBase.VirtualPanelSizeOfNdBarArea.Height));
        }
    }

    /// <summary>
    /// Builds one model for each visible Cd column whose control data kind matches the kind of a
    /// global drawing attribute. Two attribute kinds that map to the same control data kind add
    /// that column twice.
    /// </summary>
    private IList<RasterImageControlDataKindEchoModel> CreateRasterImageControlDataKindGlobalStatusEchoModels()
    {
        var models = new List<RasterImageControlDataKindEchoModel>();

        (RasterImageControlDataKind, int, int)[] colummVisibleInformation = this.DrawingViewViewModelBase.RasterImage?.GetCdAreaVisibleInformation();

        // The outer loop runs over attribute kinds, the inner over visible column entries given as
        // kind, column index and visible range.
        foreach (DrawingAttributeKind drawingAttributeKind in this.GlobalStatus.DrawingAttributes.Keys)
        {
            ControlDataKind controlDataKind = this.GlobalStatus.DrawingAttributes.GetControlDataKind(drawingAttributeKind);

            if ((controlDataKind != (ControlDataKind)0 /* ControlDataKind.None (other version; 0 is "no control data kind" here) */) && (colummVisibleInformation is not null))
            {
                foreach ((RasterImageControlDataKind controlDataKind, int coloumnIndex, int visibleRange) item in colummVisibleInformation)
                {
                    RasterImageControlDataKind rasterImageControlDataKind = item.controlDataKind;
                    int columnIndex = item.coloumnIndex;
                    int visibleRange = item.visibleRange;

                    if (rasterImageControlDataKind.ToControlDataKind() == controlDataKind)
                    {
                        models.Add(new RasterImageControlDataKindEchoModel(rasterImageControlDataKind,
                                                                           columnIndex,
                                                                           visibleRange));
                    }
                }
            }
        }

        return models;
    }

    /// <summary>
    /// Nd echo visibility: selection tools, the mouse over any visual, executing move-type tools
    /// and finalized drawings all hide it. Otherwise it shows over the Nd, Cd, NdBar or search
    /// area, except with the magic wand over the Nd area.
    /// </summary>
    private bool GetIsCursorEchoVisibleNdArea()
    {
        DrawingToolKind toolKind = this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.ToolKind;

        if (toolKind is DrawingToolKind.Select or DrawingToolKind.SelectShape or DrawingToolKind.SelectSystemModification or DrawingToolKind.FilterSegments)
        {
            return false;
        }

        // Hovering any visual in the view hides the Nd echo before any tool or area check.
        if (this.DrawingViewViewModelBase.IsMouseOverAnyVisual)
        {
            return false;
        }

        // Move, uncovering-area and transform-move tools hide the echo only while executing; in
        // other working modes the checks continue.
        if ((toolKind == DrawingToolKind.Move) &&
            (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.WorkingMode == WorkingModeKind.Execute))
        {
            return false;
        }

        if ((toolKind == DrawingToolKind.UncoveringArea) &&
            (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.WorkingMode == WorkingModeKind.Execute))
        {
            return false;
        }

        if ((toolKind == DrawingToolKind.TransformMoveArea) &&
            (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.WorkingMode == WorkingModeKind.Execute))
        {
            return false;
        }

        if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.WorkingMode is WorkingModeKind.Finalized)
        {
            return false;
        }

        if (this.GlobalStatus.CurrentActiveDrawingCdAreaViewModel.WorkingMode is WorkingModeKind.Finalized)
        {
            return false;
        }

        if (this.GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.WorkingMode is WorkingModeKind.Finalized)
        {
            return false;
        }

        if (this.DrawingViewViewModelBase.IsMouseOverNdArea)
        {
            // The shape magic wand hides the echo over the Nd area but not over the other areas.
            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.ToolKind == DrawingToolKind.ShapeMagicWand)
            {
                return false;
            }

            return true;
        }

        if (this.DrawingViewViewModelBase.IsMouseOverCdArea)
        {
            return true;
        }

        if (this.DrawingViewViewModelBase.IsMouseOverNdBarArea)
        {
            return true;
        }

        if (this.DrawingViewViewModelBase.IsMouseOverNdSearchArea)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The NdBar echo ignores working modes: apart from selection tools, it shows whenever the
    /// mouse is over the Nd, NdBar or search area.
    /// </summary>
    private bool GetIsCursorEchoVisibleNdBarArea()
    {
        DrawingToolKind toolKind = this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.ToolKind;

        if (toolKind is DrawingToolKind.Select or DrawingToolKind.SelectShape or DrawingToolKind.SelectSystemModification or DrawingToolKind.FilterSegments)
        {
            return false;
        }

        if (this.DrawingViewViewModelBase.IsMouseOverNdArea || this.DrawingViewViewModelBase.IsMouseOverNdBarArea || this.DrawingViewViewModelBase.IsMouseOverNdSearchArea)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Attaches the property handler to the newly active drawing; together with the preview handler
    /// below, the subscription moves from the outgoing drawing to the incoming one.
    /// </summary>
    private void GlobalStatus_CurrentDrawingNdAreaViewModelChanged(object sender, EventArgs<IDrawingNdAreaBaseViewModel> e)
    {
        if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is not null)
        {
            this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.DrawingPropertyChanged += this.OnGlobalStatus_DrawingPropertyOfCurrentActiveDrawingChanged;
        }
    }

    /// <summary>
    /// Detaches from the drawing that is still active before the switch, so the outgoing drawing no
    /// longer triggers echo updates.
    /// </summary>
    private void GlobalStatus_PreviewCurrentDrawingNdAreaViewModelChanged(object sender, EventArgs<IDrawingNdAreaBaseViewModel> e)
    {
        if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is not null)
        {
            this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.DrawingPropertyChanged -= this.OnGlobalStatus_DrawingPropertyOfCurrentActiveDrawingChanged;
        }
    }

    /// <summary>
    /// Pattern element changes need the full refresh, including size and rects; a drawing element
    /// change needs only new echo bitmaps, and other property kinds are ignored.
    /// </summary>
    private void OnGlobalStatus_DrawingPropertyOfCurrentActiveDrawingChanged(object sender, EventArgs<Drawing2PropertyKind> e)
    {
        switch (e.Argument)
        {
            case Drawing2PropertyKind.PatternElements:
            case Drawing2PropertyKind.PatternElementsFromSelection:
            case Drawing2PropertyKind.PatternElementsOriginIndex:
                {
                    this.UpdateGlobalStatusDrawingDependentElements();
                    break;
                }

            case Drawing2PropertyKind.DrawingElement:
                {
                    this.UpdateRasterImageCursorEcho();
                    break;
                }
        }
    }

    /// <summary>
    /// Insert mode, repetition factor and attribute changes all run the same full refresh.
    /// </summary>
    private void OnGlobalStatusDrawingAttributeInsertModeChanged(object sender, EventArgs<GlobalStatusInsertMode> e)
    {
        this.UpdateGlobalStatusDrawingDependentElements();
    }

    private void OnGlobalStatusDrawingAttributeRepetitionElementFactorChanged(object sender, EventArgs e)
    {
        this.UpdateGlobalStatusDrawingDependentElements();
    }

    private void OnGlobalStatusDrawingAttributesChanged(object sender, EventArgs<DrawingAttributeKind> e)
    {
        this.UpdateGlobalStatusDrawingDependentElements();
    }
}
