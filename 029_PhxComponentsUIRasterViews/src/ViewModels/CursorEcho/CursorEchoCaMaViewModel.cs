/*
 * Several cursor-echo view models that place, size and colour the preview of the current drawing
 * element under the mouse in different raster views. The CaMa variant adds a search-area echo with
 * its own rectangle, fill brush, fill-image flag and visibility flag, recomputed on construction,
 * visibility updates and zoom changes; the Ma variant replaces its fill rules. The Kw variants
 * decide whether the drawing tool's hotspot offset shifts the echo, and the Design variants supply
 * the insert mode. All of them read the shared DrawingViewViewModelBase, GlobalStatus and
 * element-size values provided by CursorEchoViewModel.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.Native.Geometry;
using Phx.Components.Native.Resources;
using Phx.Components.UI.Architecture.Common;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Cut.PatternElementViews.PatternElementEchoAdapter;
using Phx.Components.UI.RasterViews.Common.Enums;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.UI.RasterViews.Common.Resources;
using Phx.Components.UI.RasterViews.DrawingTools;
using Phx.Components.UI.RasterViews.ViewModels.DrawingElementItem;
using Phx.Components.UI.RasterViews.ViewModels.KwProperties;
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;

namespace Phx.Components.UI.RasterViews.ViewModels.CursorEcho;

public class CursorEchoCaMaViewModel:CursorEchoViewModel
{
    #region Constructors

    /// <summary>
    /// Expects a CaMa view; the inherited DrawingViewViewModelBase is cast back to it in the
    /// CaMaViewViewModel property.
    /// </summary>
    public CursorEchoCaMaViewModel(CaMaViewViewModel drawingViewViewModelBase):base(drawingViewViewModelBase)
    {
        // Gives the search-area brush and fill-image flag their first values before any mouse
        // movement. As a virtual call from the constructor, it runs the most derived override, so
        // CursorEchoMaViewModel uses its own rules here.
        UpdateNdSearchAreaFillBrush();
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// The setter skips equal values so bindings only get a change notification on a real change;
    /// the same pattern holds for the three properties below.
    /// </summary>
    public Brush CursorEchoFillBrushNdSearchArea
    {
        get
        {
            return cursorEchoFillBrushNdSearchArea;
        }
        set
        {
            if (Equals(cursorEchoFillBrushNdSearchArea, value))
            {
                return;
            }
            cursorEchoFillBrushNdSearchArea = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Position and size of the echo in search-area coordinates; an empty Rect is assigned while
    /// the mouse is over the Cd area.
    /// </summary>
    public Rect CursorEchoRectNdSearchArea
    {
        get { return cursorEchoRectNdSearchArea; }
        set
        {
            if (cursorEchoRectNdSearchArea == value) return;
            cursorEchoRectNdSearchArea = value;
            OnAutoPropertyChanged();
        }
    }

    public bool IsCursorEchoFillImageVisibleNdSearchArea
    {
        get { return isCursorEchoFillImageVisibleNdSearchArea; }
        set
        {
            if (isCursorEchoFillImageVisibleNdSearchArea == value) return;
            isCursorEchoFillImageVisibleNdSearchArea = value;
            OnAutoPropertyChanged();
        }
    }

    public bool IsCursorEchoVisibleNdSearchArea
    {
        get { return isCursorEchoVisibleNdSearchArea; }
        set
        {
            if (isCursorEchoVisibleNdSearchArea == value) return;
            isCursorEchoVisibleNdSearchArea = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Yields null if DrawingViewViewModelBase is not a CaMaViewViewModel.
    /// </summary>
    private CaMaViewViewModel CaMaViewViewModel => DrawingViewViewModelBase as CaMaViewViewModel;

    #endregion Properties

    #region Methods

    /// <summary>
    /// Resets the element viewport to the origin, then chooses the rectangle by hovered area in the
    /// order search area, Cd area, NdBar area, Nd area. If none of these is hovered, the previous
    /// rectangle is kept.
    /// </summary>
    public void RecalculateCursorEchoRectNdSearchArea()
    {
        CursorEchoDrawingElementViewport = new Rect(new Point(),
            SizeOfDrawingElement);

        // calculate CursorEchoRectNdSearchArea
        if (CaMaViewViewModel.IsMouseOverNdSearchArea)
        {
            // Standard cursor
            if (!DrawingViewViewModelBase.DrawingToolsControllerViewModel.IsHotspotOffsetDefinitionActive)
            {
                // The hotspot column moves the echo left and the row term places it vertically.
                // Example: hover cell at (100, 50), hotspot (2, 0), cell 10x8, element 3 rows high
                // gives X = 100 - 20 = 80 and Y = 50 + (0 - 3 + 1) * 8 = 34. The echo then spans Y
                // 34 to 58, so the hovered cell is its bottom row; each hotspot row moves it one
                // cell down.
                Point position = new Point(
                    CaMaViewViewModel.MouseHoverCellRectNdSearchArea.X - DrawingViewViewModelBase.DrawingToolsControllerViewModel.HotspotOffsetInRowColumnIndex.X * DrawingViewViewModelBase.NdAreaCellSize.Width,
                    CaMaViewViewModel.MouseHoverCellRectNdSearchArea.Y + (DrawingViewViewModelBase.DrawingToolsControllerViewModel.HotspotOffsetInRowColumnIndex.Y - SizeOfDrawingElementInRowColumn.Height + 1) * DrawingViewViewModelBase.NdAreaCellSize.Height);
                CursorEchoRectNdSearchArea = new Rect(position, SizeOfDrawingElement);
            }
            // While a hotspot offset is being defined, the rectangle stays where it was, and the
            // later branches are still skipped.
            return;
        }

        if (DrawingViewViewModelBase.IsMouseOverCdArea)
        {
            // An empty rectangle collapses the search-area echo while the pointer is in the Cd
            // area.
            CursorEchoRectNdSearchArea = new Rect();
            return;
        }

        if (DrawingViewViewModelBase.IsMouseOverNdBarArea)
        {
            // A vertical band at the hovered bar column, one element wide and spanning the full
            // search-area height; no hotspot offset is applied here.
            CursorEchoRectNdSearchArea = new Rect(
                new Point(DrawingViewViewModelBase.MouseHoverCellRectNdBarArea.X, 0),
                new Size(SizeOfDrawingElement.Width, CaMaViewViewModel.VirtualPanelSizeOfNdSearchArea.Height));
            return;
        }

        if (DrawingViewViewModelBase.IsMouseOverNdArea)
        {
            // Same full-height band as for the bar area, but shifted left by the hotspot column
            // offset, as in the search-area branch.
            CursorEchoRectNdSearchArea = new Rect(
                new Point(
                    DrawingViewViewModelBase.MouseHoverCellRectNdArea.X -
                    DrawingViewViewModelBase.DrawingToolsControllerViewModel.HotspotOffsetInRowColumnIndex.X *
                    DrawingViewViewModelBase.NdAreaCellSize.Width,
                    0),
                new Size(SizeOfDrawingElement.Width, CaMaViewViewModel.VirtualPanelSizeOfNdSearchArea.Height));
        }
    }

    public override void UpdateCursorEchosVisibility()
    {
        base.UpdateCursorEchosVisibility();
        // The base updates the other areas' flags first; the search-area flag follows the rules in
        // GetIsCursorEchoVisibleNdSearchArea.
        IsCursorEchoVisibleNdSearchArea = GetIsCursorEchoVisibleNdSearchArea();
    }

    public override void UpdateNdAreaFillBrush()
    {
        base.UpdateNdAreaFillBrush();

        // Overrides the base result so the Nd-area fill image is hidden while the pointer is in
        // the search area.
        IsCursorEchoFillImageVisibleNdArea = !DrawingViewViewModelBase.IsMouseOverNdSearchArea;
    }

    public override void UpdateNdSearchAreaFillBrush()
    {
        // The selection fill is used only when the pointer is over the bar or search area and the
        // drawing attribute is not in global status; any other case gets a transparent brush.
        if ((DrawingViewViewModelBase.IsMouseOverNdBarArea ||
             DrawingViewViewModelBase.IsMouseOverNdSearchArea) &&
            !IsDrawingAttributeInGlobalStatus)
        {
            CursorEchoFillBrushNdSearchArea = ColorResources.CursorEchoFillWithSelection;
        }
        else
        {
            CursorEchoFillBrushNdSearchArea = Brushes.Transparent;
        }

        // The search-area fill image is hidden while the pointer is in the Nd area.
        IsCursorEchoFillImageVisibleNdSearchArea = !DrawingViewViewModelBase.IsMouseOverNdArea;
    }

    public override void ZoomValueHasChanged(double zoom)
    {
        base.ZoomValueHasChanged(zoom);

        // The zoom changes cell sizes and the element's pixel size, so the search-area rectangle
        // must be recomputed after the base has updated them.
        RecalculateCursorEchoRectNdSearchArea();
    }

    #endregion Methods

    #region Private Methods

    /// <summary>
    /// The order matters: the tool kinds and the selection modes in any of the three areas hide the
    /// echo before the hovered area is looked at. Nd area and bar area show it, the Cd area hides
    /// it, and no hovered area also returns false.
    /// </summary>
    private bool GetIsCursorEchoVisibleNdSearchArea()
    {
        if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel.ToolKind is DrawingToolKind.CpsCut
            or DrawingToolKind.NecCut
            or DrawingToolKind.NecCpsCut
            or DrawingToolKind.Cligs
            or DrawingToolKind.PasteImage)
        {
            return false;
        }

        if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel.WorkingMode == WorkingModeKind.Selection)
        {
            return false;
        }

        if (GlobalStatus.CurrentActiveDrawingCdAreaViewModel.WorkingMode == WorkingModeKind.Selection)
        {
            return false;
        }

        if (GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.WorkingMode == WorkingModeKind.Selection)
        {
            return false;
        }

        if (DrawingViewViewModelBase.IsMouseOverNdArea)
        {
            return true;
        }

        if (DrawingViewViewModelBase.IsMouseOverCdArea)
        {
            return false;
        }

        if (DrawingViewViewModelBase.IsMouseOverNdBarArea)
        {
            return true;
        }

        if (DrawingViewViewModelBase.IsMouseOverNdSearchArea)
        {
            return true;
        }

        return false;
    }

    #endregion Private Methods

    #region Fields

    /// <summary>
    /// Backing fields of the four search-area properties above; they are changed only through those
    /// setters.
    /// </summary>
    private Brush cursorEchoFillBrushNdSearchArea;
    private Rect cursorEchoRectNdSearchArea;
    private bool isCursorEchoFillImageVisibleNdSearchArea;
    private bool isCursorEchoVisibleNdSearchArea;

    #endregion Fields
}

/// <summary>
/// Passes an empty position to all three recalculations, so the Kw design view never shifts the
/// echo by the hotspot offset.
/// </summary>
public class CursorEchoDesignKwViewModel : CursorEchoDesignViewModel
{
    #region Constructors

    public CursorEchoDesignKwViewModel(DesignKwViewViewModel designKwViewViewModel) : base(designKwViewViewModel)
    {
    }

    #endregion Constructors

    #region Properties

    private DesignKwViewViewModel DesignKwViewViewModel => DrawingViewViewModelBase as DesignKwViewViewModel;

    #endregion Properties

    #region Methods

    /// <summary>
    /// Starts from the global insert mode and sets its Kw layer option from the KwLayerMode of the
    /// Nd area's current drawing tool.
    /// </summary>
    protected override Business.IDrawingAttribute.IDrawingAttributeInsertMode GetDrawingAttributeInsertMode()
    {
        var result = GlobalStatus.DrawingAttributeInsertMode;
        result.KwLayerInsertOption = DesignKwViewViewModel.ExternalDrawingComponentsManagementViewModel
                                                          .DrawingToolsControllerViewModel
                                                          .CurrentActiveDrawingToolNdArea
                                                          .DrawingBusinessNdAreaViewModel.KwLayerMode;
        return result;
    }

    public override void RecalculateCursorEchoRectNdBarArea()
    {
        RecalculateCursorEchoRectNdBarAreaWithConsideringHotSpot(Position<int>.Empty);
    }

    public override void RecalculateCursorEchoRectNdArea()
    {
        RecalculateCursorEchoRectNdAreaWithConsideringHotspot(Position<int>.Empty);
    }

    public override void RecalculateCursorEchoRectCdArea()
    {
        RecalculateCursorEchoRectCdAreaWithConsideringHotspot(Position<int>.Empty);
    }

    #endregion Methods
}

public class CursorEchoDesignViewModel:CursorEchoViewModel
{
    #region Constructors

    /// <summary>
    /// The design view is cast back through the DesignViewViewModel property to reach its layer
    /// switcher.
    /// </summary>
    public CursorEchoDesignViewModel(DesignViewViewModel designViewViewModel) : base(designViewViewModel)
    {
    }

    #endregion Constructors

    #region Properties

    private DesignViewViewModel DesignViewViewModel => DrawingViewViewModelBase as DesignViewViewModel;

    #endregion Properties

    #region Methods

    /// <summary>
    /// With the finishing layer selected, a new insert mode is taken from the DI container, filled
    /// from the global status insert mode and told not to insert control data. The `is true` test
    /// treats a missing layer switcher as not selected, which returns the global insert mode.
    /// </summary>
    protected override Business.IDrawingAttribute.IDrawingAttributeInsertMode GetDrawingAttributeInsertMode()
    {
        IDrawingAttribute.IDrawingAttributeInsertMode result = GlobalStatus.DrawingAttributeInsertMode;

        if (DesignViewViewModel.LayerSwitcherViewModel?.IsFinishingLayerSelected is true)
        {
            result = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeInsertMode>();
            result.SetGlobalStatusInsertMode(GlobalStatus.DrawingAttributeInsertMode.GetGlobalStatusInsertMode(), true);
            result.IsInsertModeControlData = false;
        }

        return result;
    }

    #endregion Methods
}

/// <summary>
/// Each recalculation ignores the hotspot (empty position) when the Kw properties have layer info
/// at the element's first position. Otherwise, and for views that are not Kw views, it uses the
/// tool's current hotspot offset.
/// </summary>
public class CursorEchoKwViewModel : CursorEchoViewModel
{
    #region Constructors

    public CursorEchoKwViewModel(DrawingViewViewModelBase drawingViewViewModelBase) : base(drawingViewViewModelBase)
    {
    }

    #endregion Constructors

    #region Methods

    public override void RecalculateCursorEchoRectNdBarArea()
    {
        if (DrawingViewViewModelBase is IKwViewViewModel kwViewViewModel
            && kwViewViewModel.DrawingKwPropertiesViewModel.HasKwLayerInfoOfFirstPositionOfDrawingElement)
        {
            RecalculateCursorEchoRectNdBarAreaWithConsideringHotSpot(Position<int>.Empty);
        }
        else
        {
            RecalculateCursorEchoRectNdBarAreaWithConsideringHotSpot(DrawingViewViewModelBase.DrawingToolsControllerViewModel.HotspotOffsetInRowColumnIndex);
        }
    }

    public override void RecalculateCursorEchoRectNdArea()
    {
        if (DrawingViewViewModelBase is IKwViewViewModel kwViewViewModel
            && kwViewViewModel.DrawingKwPropertiesViewModel.HasKwLayerInfoOfFirstPositionOfDrawingElement)
        {
            RecalculateCursorEchoRectNdAreaWithConsideringHotspot(Position<int>.Empty);
        }
        else
        {
            RecalculateCursorEchoRectNdAreaWithConsideringHotspot(DrawingViewViewModelBase.DrawingToolsControllerViewModel.HotspotOffsetInRowColumnIndex);
        }
    }

    public override void RecalculateCursorEchoRectCdArea()
    {
        if (DrawingViewViewModelBase is IKwViewViewModel kwViewViewModel
            && kwViewViewModel.DrawingKwPropertiesViewModel.HasKwLayerInfoOfFirstPositionOfDrawingElement)
        {
            RecalculateCursorEchoRectCdAreaWithConsideringHotspot(Position<int>.Empty);
        }
        else
        {
            RecalculateCursorEchoRectCdAreaWithConsideringHotspot(DrawingViewViewModelBase.DrawingToolsControllerViewModel.HotspotOffsetInRowColumnIndex);
        }
    }

    #endregion Methods
}

/// <summary>
/// Ma variant of the CaMa echo, with its own fill rules for the Nd area and the search area.
/// </summary>
public class CursorEchoMaViewModel : CursorEchoCaMaViewModel
{
    #region Constructors

    public CursorEchoMaViewModel(CaMaViewViewModel drawingViewViewModelBase) : base(drawingViewViewModelBase)
    {
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Does not call the base. The selection fill applies over the Nd or bar area when the
    /// attribute is not in global status, and the fill image is shown while the pointer is in any
    /// of the Nd, bar or Cd areas.
    /// </summary>
    public override void UpdateNdAreaFillBrush()
    {
        if ((DrawingViewViewModelBase.IsMouseOverNdBarArea || DrawingViewViewModelBase.IsMouseOverNdArea) &&
            !IsDrawingAttributeInGlobalStatus)
        {
            CursorEchoFillBrushNdArea = ColorResources.CursorEchoFillWithSelection;
        }
        else
        {
            CursorEchoFillBrushNdArea = Brushes.Transparent;
        }

        if (DrawingViewViewModelBase.IsMouseOverNdArea ||
            DrawingViewViewModelBase.IsMouseOverNdBarArea ||
            DrawingViewViewModelBase.IsMouseOverCdArea)
        {
            IsCursorEchoFillImageVisibleNdArea = true;
        }
        else
        {
            IsCursorEchoFillImageVisibleNdArea = false;
        }
    }

    /// <summary>
    /// Only hovering the search area itself selects the selection fill, and the search-area fill
    /// image is switched off in every case.
    /// </summary>
    public override void UpdateNdSearchAreaFillBrush()
    {
        if (DrawingViewViewModelBase.IsMouseOverNdSearchArea && !IsDrawingAttributeInGlobalStatus)
        {
            CursorEchoFillBrushNdSearchArea = ColorResources.CursorEchoFillWithSelection;
        }
        else
        {
            CursorEchoFillBrushNdSearchArea = Brushes.Transparent;
        }

        IsCursorEchoFillImageVisibleNdSearchArea = false;
    }

    #endregion Methods
}
