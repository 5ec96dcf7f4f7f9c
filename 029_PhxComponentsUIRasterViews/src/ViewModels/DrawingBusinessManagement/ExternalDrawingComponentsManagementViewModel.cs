/*
 * Keeps a drawing view's raster image echo, its grasper markers and its highlighted hit-point
 * rectangles in step with the three active drawings held by the global status: one for the ND
 * area, one for the CD area and one for the ND bar area. Init subscribes to the global status and
 * then, for each area, attaches to the current drawing view model, hands its drawing and the
 * drawing attributes to the matching echo business object, recomputes the echo and recomputes the
 * bounding rectangles. Later change events rerun that path for the area that changed, while the
 * preview events detach handlers from the drawing view model about to be replaced. Rectangles are
 * computed in raster cells and turned into panel pixels by multiplying with the ND cell size and
 * subtracting Y from the panel height, so raster row 0 sits at the bottom of each panel. Cleanup
 * detaches the handlers and disposes the three echo business objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.Common.DrawingTools;
using Phx.Components.UI.RasterViews.Common.DrawingTools.CdAreaDrawingTools;
using Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools;
using Phx.Components.UI.RasterViews.Common.DrawingTools.NdBarAreaDrawingTools;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.DrawingToolsControllers;
using Phx.Components.UI.RasterViews.ViewModels.Models;
using Phx.Components.UI.VmControls.Common.MouseOverStateData;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Extensions.UI;
using Phx.Components.Business.IDrawingAttribute;
using DrawingAreaScopeKind = Phx.Components.UI.VmControls.Common.MouseOverStateData.DrawingAreaScopeKind;

namespace Phx.Components.UI.RasterViews.ViewModels.DrawingBusinessManagement;

/// <summary>
/// Every calculation reads the raster image, state data, cell size and panel sizes of the one
/// DrawingViewViewModelBase passed in, together with the shared global status. Init must be called
/// after construction for any echo, grasper or rectangle to appear, and Cleanup undoes what Init
/// attached.
/// </summary>
public class ExternalDrawingComponentsManagementViewModel : ViewModelBase
{
    /// <summary>
    /// Grasper models of the active ND drawing in panel coordinates; assigned only through
    /// GrasperModelsNdArea so that bindings are notified.
    /// </summary>
    private IReadOnlyCollection<GrasperModel> grasperModelsNdArea;
    /// <summary>
    /// Pixel rectangles around the active drawing's hit points, one per panel. The default value, a
    /// rectangle with all coordinates zero, is used throughout as "nothing to highlight".
    /// </summary>
    private Rect hitPointsBoundingRectCdArea;
    private Rect hitPointsBoundingRectNdArea;
    private Rect hitPointsBoundingRectNdBarArea;

    public ExternalDrawingComponentsManagementViewModel(DrawingViewViewModelBase drawingViewViewModelBase)
    {
        DrawingViewViewModelBase = drawingViewViewModelBase;
    }

    public DrawingToolsControllerViewModel DrawingToolsControllerViewModel => DrawingViewViewModelBase.DrawingToolsControllerViewModel;

    public DrawingViewViewModelBase DrawingViewViewModelBase { get; }

    public IGlobalStatus GlobalStatus => DrawingViewViewModelBase.GlobalStatus;

    public IReadOnlyCollection<GrasperModel> GrasperModelsNdArea
    {
        get => grasperModelsNdArea;
        set
        {
            // Compared by reference: CreateGrasperModels always builds a new list, so each
            // recomputation notifies even when the content is equal, while repeated assignments of
            // Array.Empty reuse the same cached array and raise nothing.
            if (ReferenceEquals(grasperModelsNdArea, value))
            {
                return;
            }

            grasperModelsNdArea = value;
            OnAutoPropertyChanged();
        }
    }

    public Rect HitPointsBoundingRectCdArea
    {
        get => hitPointsBoundingRectCdArea;
        set
        {
            // Rect is a value type compared by its coordinates, so recomputing an unchanged
            // rectangle raises no notification; the same holds for the ND and ND bar rectangles
            // below.
            if (hitPointsBoundingRectCdArea == value)
            {
                return;
            }

            hitPointsBoundingRectCdArea = value;
            OnAutoPropertyChanged();
        }
    }

    public Rect HitPointsBoundingRectNdArea
    {
        get => hitPointsBoundingRectNdArea;
        set
        {
            if (hitPointsBoundingRectNdArea == value)
            {
                return;
            }
            hitPointsBoundingRectNdArea = value;
            OnAutoPropertyChanged();
        }
    }

    public Rect HitPointsBoundingRectNdBarArea
    {
        get => hitPointsBoundingRectNdBarArea;
        set
        {
            if (hitPointsBoundingRectNdBarArea == value)
            {
                return;
            }

            hitPointsBoundingRectNdBarArea = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// The three echo business objects are resolved from the dependency injection factory when this
    /// view model is created. Cleanup disposes all three, so no method here should run after
    /// Cleanup.
    /// </summary>
    public IRasterImageEchoBusinessCdArea RasterImageEchoBusinessCdArea { get; } = DependencyInjectionFactory.GetInstance<IRasterImageEchoBusinessCdArea>();

    public IRasterImageEchoBusinessNdArea RasterImageEchoBusinessNdArea { get; } = DependencyInjectionFactory.GetInstance<IRasterImageEchoBusinessNdArea>();

    public IRasterImageEchoBusinessNdBarArea RasterImageEchoBusinessNdBarArea { get; } = DependencyInjectionFactory.GetInstance<IRasterImageEchoBusinessNdBarArea>();

    [Obsolete]
    public WorkingModeKind WorkingModeKindNdBarArea
    {
        // Reads the mode from the active ND bar drawing view model; when none is active the
        // property reports NoPatternArea.
        get => GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel?.WorkingMode ?? WorkingModeKind.NoPatternArea;
        set
        {
            if (DrawingToolsControllerViewModel is null || // In PatternView can be null within PreaseSplashView
                WorkingModeKindNdBarArea == value)
            {
                return;
            }

            GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.WorkingMode = value;
            // Finalized and Overview tie the ND bar drawing to this view's state data, which the
            // echo and rectangle checks compare against; every other mode clears that tie, so
            // those checks then fail and the rectangles reset.
            if (value is WorkingModeKind.Finalized or WorkingModeKind.Overview)
            {
                GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.CurrentActiveStateData = DrawingViewViewModelBase.StateData;
            }
            else
            {
                GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.CurrentActiveStateData = null;
            }

            OnAutoPropertyChanged();
        }
    }

    public override void Cleanup()
    {
        // Handlers are detached before the business objects are disposed, so a late drawing or
        // attribute event no longer reaches a disposed echo business.
        base.Cleanup();
        CleanupGlobalStatusDrawings();
        RasterImageEchoBusinessNdArea?.Dispose();
        RasterImageEchoBusinessCdArea?.Dispose();
        RasterImageEchoBusinessNdBarArea?.Dispose();
    }

    /// <summary>
    /// Reads the live keyboard state each time it is called, so the echo follows the keys held
    /// while it is recomputed. Control alone gives TriangleExtension; Control together with Alt
    /// gives RhombiExtension; anything else, including Control with Shift, keeps
    /// RectangleExtension.
    /// </summary>
    public static InsertExtensionMode Get3rdPartyInsertExtensionMode()
    {
        var result = InsertExtensionMode.RectangleExtension;
        // Equality with Control means no other modifier may be down; Control plus Shift fails here
        // and also fails the Alt test below, leaving the rectangle extension.
        if (Keyboard.Modifiers == ModifierKeys.Control)
        {
            result = InsertExtensionMode.TriangleExtension;
        }

        // Tested with masks, so whenever both Control and Alt are down this overrides the triangle
        // choice, whatever other modifiers are also held.
        if ((Keyboard.Modifiers & ModifierKeys.Control) != 0 &&
            (Keyboard.Modifiers & ModifierKeys.Alt) != 0)
        {
            result = InsertExtensionMode.RhombiExtension;
        }

        return result;
    }

    /// <summary>
    /// Maps a drawing tool to the echo business of its area by testing the tool's base type in the
    /// order ND, ND bar, CD; a tool of none of these kinds yields null, which callers have to
    /// handle.
    /// </summary>
    public IRasterImageEchoBusinessBase GetDrawingToolDependentRasterImageEchoBusiness(DrawingToolBase drawingToolBusinessRespondingBase)
    {
        IRasterImageEchoBusinessBase rasterImageEchoBusinessBase = null;
        if (drawingToolBusinessRespondingBase is DrawingToolNdAreaBase)
        {
            rasterImageEchoBusinessBase = RasterImageEchoBusinessNdArea;
        }
        else if (drawingToolBusinessRespondingBase is DrawingToolNdBarAreaBase)
        {
            rasterImageEchoBusinessBase = RasterImageEchoBusinessNdBarArea;
        }
        else if (drawingToolBusinessRespondingBase is DrawingToolCdAreaBase)
        {
            rasterImageEchoBusinessBase = RasterImageEchoBusinessCdArea;
        }

        return rasterImageEchoBusinessBase;
    }

    public void Init()
    {
        // Global status events are attached first, then each area in the order ND, CD, ND bar.
        // Each area step attaches to its current drawing view model, initializes its echo
        // business, sets the controller's active tool for that area, computes the echo and
        // computes the rectangles.
        AttachGlobalStatusDrawingEvents();
        AttachEventsAndUpdateNdAreaDrawingComponents();
        AttachEventsAndUpdateCdAreaDrawingComponents();
        AttachEventsAndUpdateNdBarAreaDrawingComponents();
    }

    public void UpdateDrawingAttributesInRasterImageEchoBusiness()
    {
        // Pushes the current attributes and insert mode to all three echo business objects and
        // recomputes every echo without resetting the raster image echo.
        SetDrawingAttributesInRasterImageEchoBusiness();
    }

    public void UpdateIDrawingNdAreaDependentBoundingRectAndGraspers()
    {
        // Both steps read the active ND drawing view model and this view's state data on their
        // own; graspers are refreshed first, then the three rectangles.
        UpdateGraspers();
        UpdateHitPointsBoundingRectsOnNdAreaChanged();
    }

    #region IRasterImage dependent event handler

    /// <summary>
    /// The echo is shown only when the raster image displays what the ND drawing works on: the
    /// drawing must be in a mode other than NoPatternArea, have a non-empty cloud of points, and
    /// hold the very same state data object and filter object as the raster image. The echo
    /// business then computes a proxy from the keyboard extension mode, the insert mode and the
    /// raster image's horizontal state offset. In every other case the echo is reset unless the
    /// caller passes false.
    /// </summary>
    protected internal virtual void CreateNdAreaDrawingHitPointRasterAndUpdateRasterImageDrawingEcho(bool doResetRasterImageEcho = true)
    {
        if (DrawingViewViewModelBase.RasterImage is null)
        {
            // No decision possible yet
            return;
        }

        var rasterImage = DrawingViewViewModelBase.RasterImage;
        if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel.WorkingMode != WorkingModeKind.NoPatternArea)
        {
            var currentActiveNdAreaViewModel = GlobalStatus.CurrentActiveDrawingNdAreaViewModel;
            // State and filter are compared by reference, so an equal but distinct state or filter
            // object does not count as a match.
            if (!currentActiveNdAreaViewModel.CloudOfPoints.IsEmpty &&
                ReferenceEquals(rasterImage.State, currentActiveNdAreaViewModel.CurrentActiveStateData) &&
                (ReferenceEquals(currentActiveNdAreaViewModel.CurrentStateFilter, rasterImage.Filter) ||
                 (currentActiveNdAreaViewModel.CurrentStateFilter is null && false /* rasterImage.Filter?.CurrentFilter == StateFilterKind.FilterUndefined (other version) */)))
            {
                var insertMode = GetDrawingAttributeInsertMode();
                // The using declaration disposes the proxy when the method returns, after the
                // raster image has received it.
                using var rasterImageEchoProxy = RasterImageEchoBusinessNdArea.CalculateEchoForRasterImage(Get3rdPartyInsertExtensionMode(), insertMode, rasterImage.HorizontalStateOffset);
                // No proxy means nothing to draw; the method returns and the current echo stays as
                // it is instead of being reset.
                if (rasterImageEchoProxy is null)
                {
                    return;
                }

                if (!DoSuppressUpdateEcho())
                {
                    rasterImage.UpdateEcho(rasterImageEchoProxy);
                }

                return;
            }
        }

        // Reached whenever no echo applies. SetDrawingAttributesInRasterImageEchoBusiness passes
        // false here, so an attribute change alone leaves the current raster image echo in place.
        if (doResetRasterImageEcho)
        {
            rasterImage.ResetEcho();
        }
    }

    /// <summary>
    /// Same decision as the ND variant, with two differences: the CD drawing view model must be in
    /// Overview mode, and the cloud of points, active state and filter are read from the drawing
    /// held by the CD echo business, which InitCdAreaDrawingHitPointRasterBusiness sets.
    /// </summary>
    protected virtual void CreateCdAreaDrawingHitPointRasterAndUpdateRasterImageDrawingEcho(bool doResetRasterImageEcho = true)
    {
        if (DrawingViewViewModelBase.RasterImage is null)
        {
            // No decision possible yet
            return;
        }

        var rasterImage = DrawingViewViewModelBase.RasterImage;
        var currentActiveCdAreaViewModel = GlobalStatus.CurrentActiveDrawingCdAreaViewModel;
        // The null-conditional makes a missing CD drawing view model fall through to the reset
        // below.
        if (currentActiveCdAreaViewModel?.WorkingMode == WorkingModeKind.Overview)
        {
            var drawingCdArea = RasterImageEchoBusinessCdArea.DrawingCdArea;
            if (drawingCdArea.CloudOfPoints.Count != 0 &&
                ReferenceEquals(rasterImage.State, drawingCdArea.CurrentActiveState) &&
                (ReferenceEquals(drawingCdArea.CurrentFilter, rasterImage.Filter) ||
                 (drawingCdArea.CurrentFilter is null && false /* rasterImage.Filter?.CurrentFilter == StateFilterKind.FilterUndefined (other version) */)))
            {
                var insertMode = GetDrawingAttributeInsertMode();
                // Same keyboard extension mode and insert mode as the ND echo, so all three areas
                // react alike to Control and Alt.
                using var rasterImageEchoProxy = RasterImageEchoBusinessCdArea.CalculateEchoForRasterImage(Get3rdPartyInsertExtensionMode(), insertMode, rasterImage.HorizontalStateOffset);
                if (rasterImageEchoProxy is null)
                {
                    return;
                }

                rasterImage.UpdateEcho(rasterImageEchoProxy);
                return;
            }
        }

        if (doResetRasterImageEcho)
        {
            rasterImage.ResetEcho();
        }
    }

    /// <summary>
    /// Vertical extent comes from the CD drawing's rows: with panel height 400, ND cell height 10,
    /// BoundingBottom 2 and BoundingTop 5 the two points lie at y 380 and y 340, which Rect
    /// normalizes to top 340 and height 40. Horizontally the rectangle spans the whole panel unless
    /// the condition below narrows it to the visible columns of the first and last grasper.
    /// </summary>
    protected Rect CreateCdAreaHitPointsBoundingRectBasedOn_IDrawingCdArea(DrawingViewViewModelBase drawingViewViewModelBase, Size virtualPanelSize)
    {
        var left = 0;
        var right = virtualPanelSize.Width;

        // Narrowing needs at least one grasper, no drawing attributes, and a selectable control
        // data kind on the first grasper's X; otherwise left 0 and right the panel width stay.
        if (GlobalStatus.CurrentActiveDrawingCdAreaViewModel.Graspers.Count >= 1 &&
            GlobalStatus.DrawingAttributes.Count == 0 &&
            ControlDataKindHelper.IsControlDataTypeSelectable(GlobalStatus.CurrentActiveDrawingCdAreaViewModel.Graspers.First().X))
        {
            // Each entry holds a control data kind with the pixel offset and width of its visible
            // column in the CD panel.
            var hitPointOffsetAndWidth = DrawingViewViewModelBase.RasterImage.GetCdAreaVisibleInformation();
            var minOffset_x = 0;
            var minWidth_x = 0;
            var maxOffset_x = 0;
            var maxWidth_x = 0;
            foreach (var cdAreaStatusInfo in hitPointOffsetAndWidth)
            {
                // A kind that matches neither the first nor the last grasper is ignored; if one is
                // never found, its offset and width stay 0.
                var (actualControlDataKind, offset, width) = cdAreaStatusInfo;
                if (actualControlDataKind == GlobalStatus.CurrentActiveDrawingCdAreaViewModel.Graspers.First().X)
                {
                    minOffset_x = offset;
                    minWidth_x = width;
                }

                if (actualControlDataKind == GlobalStatus.CurrentActiveDrawingCdAreaViewModel.Graspers.Last().X)
                {
                    maxOffset_x = offset;
                    maxWidth_x = width;
                }
            }

            // First kind at offset 40 width 10 and last at offset 100 width 20 gives left 40 and
            // right 120. Reversed, first at 100 width 20 and last at 40 width 10 gives left 120
            // and right 40, which Rect normalizes to the same 40 to 120 span.
            if (minOffset_x <= maxOffset_x)
            {
                left = minOffset_x;
                right = maxOffset_x + maxWidth_x;
            }
            else
            {
                left = minOffset_x + minWidth_x;
                right = maxOffset_x;
            }
        }

        // BoundingTop + 1 reaches the upper edge of the topmost row, since rows count upwards from
        // the panel bottom; BoundingBottom alone already marks the lower edge of the lowest row.
        return new Rect(new Point(left, virtualPanelSize.Height - (GlobalStatus.CurrentActiveDrawingCdAreaViewModel.BoundingBottom * drawingViewViewModelBase.NdAreaCellSize.Height)), new Point(right, virtualPanelSize.Height - ((GlobalStatus.CurrentActiveDrawingCdAreaViewModel.BoundingTop + 1) * drawingViewViewModelBase.NdAreaCellSize.Height)));
    }

    /// <summary>
    /// Uses only the rows of the ND drawing's hit-point rectangle, across the whole CD panel width:
    /// Y 2 and Height 3 with cell height 10 on a 400 pixel panel give y 380 and y 350.
    /// </summary>
    protected Rect CreateCdAreaHitPointsBoundingRectBasedOn_IDrawingNdArea(DrawingViewViewModelBase drawingViewViewModelBase, Size virtualPanelSize)
    {
        if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel.WorkingMode == WorkingModeKind.NoPatternArea ||
            GlobalStatus.CurrentActiveDrawingNdAreaViewModel.ToolKind == DrawingToolKind.NdArea_EditDataSeparation)
        {
            //// NOTE: Due to empty HitPointsBoundingRectangle, avoid eventual errors while drawing the following rectangle
            return default;
        }

        var rect = GlobalStatus.CurrentActiveDrawingNdAreaViewModel.HitPointsBoundingRectangle;
        return new Rect(new Point(0, virtualPanelSize.Height - (rect.Y * drawingViewViewModelBase.NdAreaCellSize.Height)), new Point(virtualPanelSize.Width, virtualPanelSize.Height - ((rect.Y + rect.Height) * drawingViewViewModelBase.NdAreaCellSize.Height)));
    }

    /// <summary>
    /// Builds one model per grasper of the active ND drawing, in grasper order, carrying its
    /// running index, its raster point, the pixel position of its cell's bottom-left corner and of
    /// its cell middle, and a corner shape. An empty grasper list yields an empty list.
    /// </summary>
    protected List<GrasperModel> CreateGrasperModels(DrawingViewViewModelBase drawingViewViewModelBase, Size virtualPanelSize )
    {
        var ndAreaModelToVisualize = GlobalStatus.CurrentActiveDrawingNdAreaViewModel; 
        List<GrasperModel> grasperModels = new List<GrasperModel>();
        var grasperIndex = 0;

        // Convert graspers to actual pixel for ui
        var rasterPos = ndAreaModelToVisualize.Graspers.Select(d => d.ToPoint()).ToList();

        // Check grasper boundingbox
        if (rasterPos.Any())
        {
            // The corner tests below compare each grasper with the points returned by MinXY and
            // MaxXY over all grasper positions.
            var leftTop = rasterPos.MinXY();
            var rightBottom = rasterPos.MaxXY();
            foreach (var grasper in rasterPos)
            {
                var currentGrasperShape = GrasperBoundingPosition.Undefined;
                // A corner shape is assigned only for a finalized drawing with exactly two
                // graspers and a maximum of two; in every other case each grasper keeps Undefined.
                // A grasper equal to the MinXY point is BottomLeft, one equal to the MaxXY point
                // is TopRight, and otherwise the X and Y comparisons pick TopLeft or BottomRight,
                // with a larger raster Y meaning higher up.
                if (ndAreaModelToVisualize.Graspers.Count == 2 && ndAreaModelToVisualize.MaxGraspers == 2)
                {
                    if (ndAreaModelToVisualize.WorkingMode.Equals(WorkingModeKind.Finalized))
                    {
                        if (grasper == leftTop)
                        {
                            currentGrasperShape = GrasperBoundingPosition.BottomLeft;
                        }
                        else if (grasper == rightBottom)
                        {
                            currentGrasperShape = GrasperBoundingPosition.TopRight;
                        }
                        else if (grasper.X <= leftTop.X && grasper.Y >= rightBottom.Y)
                        {
                            currentGrasperShape = GrasperBoundingPosition.TopLeft;
                        }
                        else if (grasper.X >= rightBottom.X && grasper.Y <= leftTop.Y)
                        {
                            currentGrasperShape = GrasperBoundingPosition.BottomRight;
                        }
                    }
                }

                // Both pixel positions are converted with the ND cell size against the panel size
                // the caller passes in, which UpdateGraspers sets to the ND execution panel.
                grasperModels.Add(
                    new GrasperModel(
                        grasper,
                        grasperIndex,
                        DrawingToolsHelper.ConvertRasterPosToUiBottomLeftPos(grasper, drawingViewViewModelBase.NdAreaCellSize, virtualPanelSize),
                        DrawingToolsHelper.ConvertRasterPosToUiMidCellPos(grasper, drawingViewViewModelBase.NdAreaCellSize, virtualPanelSize),
                        currentGrasperShape));
                grasperIndex++;
            }
        }

        return grasperModels;
    }

    /// <summary>
    /// Full ND panel width and the CD drawing's rows, with the same row arithmetic as the CD-area
    /// rectangle built from the CD drawing.
    /// </summary>
    protected Rect CreateNdAreaHitPointsBoundingRectBasedOn_IDrawingCdArea(DrawingViewViewModelBase drawingViewViewModelBase, Size virtualPanelSize)
    {
        return new Rect(new Point(0, virtualPanelSize.Height - (((GlobalStatus.CurrentActiveDrawingCdAreaViewModel.BoundingBottom) * drawingViewViewModelBase.NdAreaCellSize.Height))),
                        new Point(virtualPanelSize.Width, virtualPanelSize.Height - (((GlobalStatus.CurrentActiveDrawingCdAreaViewModel.BoundingTop + 1)) * drawingViewViewModelBase.NdAreaCellSize.Height)));
    }

    /// <summary>
    /// Maps the ND hit-point rectangle cell by cell: X 3, Y 2, Width 4 and Height 3 with 10 by 10
    /// cells on a 400 pixel high panel span x 30 to 70 and, after normalization, y 350 to 380.
    /// </summary>
    protected Rect CreateNdAreaHitPointsBoundingRectBasedOn_IDrawingNdArea(DrawingViewViewModelBase drawingViewViewModelBase, Size virtualPanelSize)
    {
        if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel.WorkingMode == WorkingModeKind.NoPatternArea ||
            GlobalStatus.CurrentActiveDrawingNdAreaViewModel.ToolKind == DrawingToolKind.NdArea_EditDataSeparation)
        {
            //// NOTE: Due to empty HitPointsBoundingRectangle, avoid eventual errors while drawing the following rectangle
            return default;
        }

        var rect = GlobalStatus.CurrentActiveDrawingNdAreaViewModel.HitPointsBoundingRectangle;
        return new Rect(new Point(rect.X * drawingViewViewModelBase.NdAreaCellSize.Width, virtualPanelSize.Height - (rect.Y * drawingViewViewModelBase.NdAreaCellSize.Height)),
                        new Point((rect.X + rect.Width) * drawingViewViewModelBase.NdAreaCellSize.Width, virtualPanelSize.Height - ((rect.Y + rect.Height) * drawingViewViewModelBase.NdAreaCellSize.Height)));
    }

    /// <summary>
    /// Full panel height and the ND bar drawing's columns from BoundingLeft to BoundingRight
    /// inclusive: left 3 and right 5 with cell width 10 give x 30 to 60.
    /// </summary>
    protected Rect CreateNdAreaHitPointsBoundingRectBasedOn_IDrawingNdBarArea(DrawingViewViewModelBase drawingViewViewModelBase, Size virtualPanelSize)
    {
        return new Rect(new Point(GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.BoundingLeft * drawingViewViewModelBase.NdAreaCellSize.Width, 0),
                        new Point((GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.BoundingRight + 1) * drawingViewViewModelBase.NdAreaCellSize.Width, virtualPanelSize.Height));
    }

    /// <summary>
    /// Same decision as the CD variant, in Overview mode only, using the cloud of points, active
    /// state and filter of the drawing held by the ND bar echo business.
    /// </summary>
    protected virtual void CreateNdBarAreaDrawingHitPointRasterAndUpdateRasterImageEcho(bool doResetRasterImageEcho = true)
    {
        var rasterImage = DrawingViewViewModelBase.RasterImage;
        if (rasterImage is null)
        {
            // No decision possible yet
            return;
        }

        var currentActiveNdBarAreaViewModel = GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel;
        if (currentActiveNdBarAreaViewModel?.WorkingMode == WorkingModeKind.Overview)
        {
            var drawingNdBarArea = RasterImageEchoBusinessNdBarArea.DrawingNdBarArea;
            if (drawingNdBarArea.CloudOfPoints.Count != 0 && ReferenceEquals(rasterImage.State, drawingNdBarArea.CurrentActiveState) &&
                (ReferenceEquals(drawingNdBarArea.CurrentFilter, rasterImage.Filter) || (drawingNdBarArea.CurrentFilter is null && false /* rasterImage.Filter?.CurrentFilter == StateFilterKind.FilterUndefined (other version) */)))
            {
                var insertMode = GetDrawingAttributeInsertMode();
                using var rasterImageEchoProxy = RasterImageEchoBusinessNdBarArea.CalculateEchoForRasterImage(Get3rdPartyInsertExtensionMode(), insertMode, rasterImage.HorizontalStateOffset);
                if (rasterImageEchoProxy is null)
                {
                    return;
                }

                rasterImage.UpdateEcho(rasterImageEchoProxy);
                return;
            }
        }

        if (doResetRasterImageEcho)
        {
            rasterImage.ResetEcho();
        }
    }

    /// <summary>
    /// Columns of the ND hit-point rectangle over the full ND bar panel height. Only NoPatternArea
    /// yields the zero rectangle here; the data separation tool, which empties the ND and CD
    /// rectangles, still gets a column range.
    /// </summary>
    protected Rect CreateNdBarAreaHitPointsBoundingRectBasedOn_IDrawingNdArea(DrawingViewViewModelBase drawingViewViewModelBase, Size virtualPanelSize)
    {
        if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel.WorkingMode == WorkingModeKind.NoPatternArea)
        {
            return default;
        }

        var rect = GlobalStatus.CurrentActiveDrawingNdAreaViewModel.HitPointsBoundingRectangle;
        return new Rect(new Point(rect.X * drawingViewViewModelBase.NdAreaCellSize.Width, 0),
                        new Point((rect.X + rect.Width) * drawingViewViewModelBase.NdAreaCellSize.Width, virtualPanelSize.Height));
    }

    /// <summary>
    /// The arithmetic matches the ND-area rectangle built from the ND bar drawing; the caller
    /// passes the ND bar panel size, whose height it spans.
    /// </summary>
    protected Rect CreateNdBarAreaHitPointsBoundingRectBasedOn_IDrawingNdBarArea(DrawingViewViewModelBase drawingViewViewModelBase, Size virtualPanelSize)
    {
        return new Rect(new Point(GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.BoundingLeft * drawingViewViewModelBase.NdAreaCellSize.Width, 0),
                        new Point((GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.BoundingRight + 1) * drawingViewViewModelBase.NdAreaCellSize.Width, virtualPanelSize.Height));
    }

    /// <summary>
    /// Overridable source of the insert mode, used both when attributes are pushed to the echo
    /// business objects and when echoes are computed; by default the global status value.
    /// </summary>
    protected virtual IDrawingAttributeInsertMode GetDrawingAttributeInsertMode()
    {
        return GlobalStatus.DrawingAttributeInsertMode;
    }

    /// <summary>
    /// Grasper models are cleared when no ND drawing view model is active or when it has no state
    /// data. They are also cleared when its state data differs from this view's, except in a
    /// DesignViewViewModel whose design filter state is that state data. Otherwise they are built
    /// against the ND execution panel size. Without a DrawingViewViewModelBase nothing changes.
    /// </summary>
    internal virtual void UpdateGraspers()
    {
        var dvvmb = DrawingViewViewModelBase;
        if (dvvmb is not null)
        {
            if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel is null)
            {
                // Array.Empty returns one shared instance, so repeated clearing raises no change
                // notification.
                GrasperModelsNdArea = Array.Empty<GrasperModel>();
                return;
            }

            if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentActiveStateData is null ||
                (GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentActiveStateData != DrawingViewViewModelBase.StateData && (DrawingViewViewModelBase is not DesignViewViewModel designViewViewModel || designViewViewModel.DesignStateData.DesignFilterState != GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentActiveStateData)))
            {
                GrasperModelsNdArea = Array.Empty<GrasperModel>();
                return;
            }

            GrasperModelsNdArea = CreateGrasperModels(dvvmb, dvvmb.VirtualPanelSizeOfNdExecutionArea);
        }
    }

    /// <summary>
    /// All three rectangles are reset when the CD drawing has no graspers, no raster image exists,
    /// or the CD drawing has no state data or other state data than this view. Otherwise the ND and
    /// CD rectangles are derived from the CD drawing, while the ND bar rectangle keeps its current
    /// value.
    /// </summary>
    internal virtual void UpdateHitPointsBoundingRectsOnCdAreaDrawingChanged()
    {
        if (!GlobalStatus.CurrentActiveDrawingCdAreaViewModel.Graspers.Any() ||
            DrawingViewViewModelBase.RasterImage is null ||
            GlobalStatus.CurrentActiveDrawingCdAreaViewModel?.CurrentActiveStateData is null ||
            GlobalStatus.CurrentActiveDrawingCdAreaViewModel.CurrentActiveStateData != DrawingViewViewModelBase.StateData)
        {
            HitPointsBoundingRectNdArea = default;
            HitPointsBoundingRectCdArea = default;
            HitPointsBoundingRectNdBarArea = default;
            return;
        }
        HitPointsBoundingRectNdArea = CreateNdAreaHitPointsBoundingRectBasedOn_IDrawingCdArea(DrawingViewViewModelBase, DrawingViewViewModelBase.VirtualPanelSizeOfNdExecutionArea);
        HitPointsBoundingRectCdArea = CreateCdAreaHitPointsBoundingRectBasedOn_IDrawingCdArea(DrawingViewViewModelBase, DrawingViewViewModelBase.VirtualPanelSizeOfCdExecutionArea);
    }

    /// <summary>
    /// Only matching state data is required here; all three rectangles are then recomputed from the
    /// ND drawing, each against its own panel size.
    /// </summary>
    internal virtual void UpdateHitPointsBoundingRectsOnNdAreaChanged()
    {
        if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel?.CurrentActiveStateData is null ||
            GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentActiveStateData != DrawingViewViewModelBase.StateData)
        {
            HitPointsBoundingRectNdArea = default;
            HitPointsBoundingRectCdArea = default;
            HitPointsBoundingRectNdBarArea = default;
            return;
        }
        HitPointsBoundingRectNdArea = CreateNdAreaHitPointsBoundingRectBasedOn_IDrawingNdArea(DrawingViewViewModelBase, DrawingViewViewModelBase.VirtualPanelSizeOfNdExecutionArea);
        HitPointsBoundingRectNdBarArea = CreateNdBarAreaHitPointsBoundingRectBasedOn_IDrawingNdArea(DrawingViewViewModelBase, DrawingViewViewModelBase.VirtualPanelSizeOfNdBarArea);
        HitPointsBoundingRectCdArea = CreateCdAreaHitPointsBoundingRectBasedOn_IDrawingNdArea(DrawingViewViewModelBase, DrawingViewViewModelBase.VirtualPanelSizeOfCdExecutionArea);
    }

    /// <summary>
    /// Like the CD variant, but state data is compared by reference and the ND and ND bar
    /// rectangles are derived from the ND bar drawing; the CD rectangle keeps its current value.
    /// </summary>
    internal virtual void UpdateHitPointsBoundingRectsOnNdBarAreaDrawingChanged()
    {
        if (!GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.Graspers.Any() ||
            DrawingViewViewModelBase.RasterImage is null ||
            GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel?.CurrentActiveStateData is null ||
            !ReferenceEquals(GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.CurrentActiveStateData, DrawingViewViewModelBase.StateData))
        {
            // Means, no active drawing -> no DrawingDependent -> no IRasterImage dependent actions possible -> HitPOintsRectangles should be reset
            HitPointsBoundingRectNdArea = default;
            HitPointsBoundingRectCdArea = default;
            HitPointsBoundingRectNdBarArea = default;
            return;
        }

        HitPointsBoundingRectNdArea = CreateNdAreaHitPointsBoundingRectBasedOn_IDrawingNdBarArea(DrawingViewViewModelBase, DrawingViewViewModelBase.VirtualPanelSizeOfNdExecutionArea);
        HitPointsBoundingRectNdBarArea = CreateNdBarAreaHitPointsBoundingRectBasedOn_IDrawingNdBarArea(DrawingViewViewModelBase, DrawingViewViewModelBase.VirtualPanelSizeOfNdBarArea);
    }

    #endregion

    #region Private Event Attach Area

    /// <summary>
    /// Runs from Init and again each time the global status reports a new CD drawing view model.
    /// The subscriptions happen only when one exists, while the initialization and refresh steps
    /// below run in either case. The preview handler detaches the cloud handler from the outgoing
    /// view model before this attaches to the new one.
    /// </summary>
    private void AttachEventsAndUpdateCdAreaDrawingComponents()
    {
        if (GlobalStatus.CurrentActiveDrawingCdAreaViewModel is not null)
        {
            GlobalStatus.CurrentActiveDrawingCdAreaViewModel.DrawingPropertyChanged += GlobalStatus_CurrentActiveDrawingCdAreaViewModel_DrawingPropertyChanged;
            GlobalStatus.CurrentActiveDrawingCdAreaViewModel.CloudOfPointsChanged += OnGlobalStatusCurrentActiveCdAreaDrawingCloudOfPoints_Changed;
        }

        // The echo business receives the new drawing and the current attributes before the echo is
        // computed, because the echo computation reads the drawing back from that business object.
        InitCdAreaDrawingHitPointRasterBusiness();
        DrawingToolsControllerViewModel.SetCurrentActiveCdAreaDrawingToolInDrawingToolsController();
        CreateCdAreaDrawingHitPointRasterAndUpdateRasterImageDrawingEcho();
        UpdateHitPointsBoundingRectsOnCdAreaDrawingChanged();
    }

    /// <summary>
    /// ND counterpart of the CD step; it also refreshes the grasper models, which exist only for
    /// the ND area.
    /// </summary>
    private void AttachEventsAndUpdateNdAreaDrawingComponents()
    {
        if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel is not null)
        {
            GlobalStatus.CurrentActiveDrawingNdAreaViewModel.DrawingPropertyChanged += GlobalStatus_CurrentActiveDrawingNdAreaViewModel_DrawingPropertyChanged;
            GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CloudOfPointsChanged += GlobalStatus_CurrentActiveDrawingNdAreaViewModel_CloudOfPointsChanged;
        }

        // Initialized before the echo is computed, as in the CD step; the echo then uses the
        // drawing view model's own cloud and state together with the business object.
        InitNdAreaDrawingHitPointRasterBusiness();
        DrawingToolsControllerViewModel.SetCurrentActiveNdAreaDrawingToolInDrawingToolsController();
        CreateNdAreaDrawingHitPointRasterAndUpdateRasterImageDrawingEcho();
        UpdateIDrawingNdAreaDependentBoundingRectAndGraspers();
    }

    /// <summary>
    /// ND bar counterpart of the CD step, using the ND bar echo business and the ND bar rectangles.
    /// </summary>
    private void AttachEventsAndUpdateNdBarAreaDrawingComponents()
    {
        if (GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel is not null)
        {
            GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.DrawingPropertyChanged += GlobalStatus_CurrentActiveDrawingNdBarAreaViewModel_DrawingPropertyChanged;
            GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.CloudOfPointsChanged += OnGlobalStatusCurrentActiveNdBarAreaDrawingCloudOfPoints_Changed;
        }

        InitNdBarAreaDrawingHitPointRasterBusiness();
        DrawingToolsControllerViewModel.SetCurrentActiveNdBarAreaDrawingToolInDrawingToolsController();
        CreateNdBarAreaDrawingHitPointRasterAndUpdateRasterImageEcho();
        UpdateHitPointsBoundingRectsOnNdBarAreaDrawingChanged();
    }

    /// <summary>
    /// Each subscription made here has a matching removal in CleanupGlobalStatusDrawings; adding an
    /// event here without its removal there keeps this view model attached to the global status
    /// after Cleanup.
    /// </summary>
    private void AttachGlobalStatusDrawingEvents()
    {
        GlobalStatus.CurrentDrawingNdAreaViewModelChanged += GlobalStatusCurrentDrawingNdAreaNdAreaViewModelChanged;
        GlobalStatus.CurrentDrawingCdAreaViewModelChanged += GlobalStatus_CurrentDrawingCdAreaViewModelChanged;
        GlobalStatus.CurrentDrawingNdBarAreaViewModelChanged += GlobalStatus_CurrentDrawingNdBarAreaViewModelChanged;
        // The preview events are raised before a drawing view model is replaced and let the
        // handlers below detach from the outgoing one.
        GlobalStatus.PreviewCurrentDrawingNdAreaViewModelChanged += GlobalStatusPreviewCurrentDrawingNdAreaViewModelChanged;
        GlobalStatus.PreviewCurrentDrawingCdAreaViewModelChanged += GlobalStatus_PreviewCurrentDrawingCdAreaViewModelChanged;
        GlobalStatus.PreviewCurrentDrawingNdBarAreaViewModelChanged += GlobalStatus_PreviewCurrentDrawingNdBarAreaViewModelChanged;
        GlobalStatus.DrawingAttributes.Changed += GlobalStatus_DrawingAttributesChanged;
        GlobalStatus.DrawingAttributes.RepetitionElementFactorChanged += GlobalStatus_DrawingAttributeRepetitionElementFactorChanged;
        GlobalStatus.DrawingAttributeInsertMode.Changed += GlobalStatus_DrawingAttributesInsertModeChanged;
        GlobalStatus.CurrentDrawingToolEchoModeChanged += GlobalStatus_OnCurrentDrawingToolEchoModeChanged;
    }

    #endregion Private Event Attach Area

    #region Private Event Cleanup Area

    /// <summary>
    /// Detaches from whichever drawing view models the global status holds at this moment, which
    /// are the ones attached last as long as the preview and change events kept the subscriptions
    /// in step.
    /// </summary>
    private void CleanupGlobalStatusDrawings()
    {
        if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel is not null)
        {
            GlobalStatus.CurrentActiveDrawingNdAreaViewModel.DrawingPropertyChanged -= GlobalStatus_CurrentActiveDrawingNdAreaViewModel_DrawingPropertyChanged;
            GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CloudOfPointsChanged -= GlobalStatus_CurrentActiveDrawingNdAreaViewModel_CloudOfPointsChanged;
        }

        GlobalStatus.PreviewCurrentDrawingNdAreaViewModelChanged -= GlobalStatusPreviewCurrentDrawingNdAreaViewModelChanged;
        GlobalStatus.CurrentDrawingNdAreaViewModelChanged -= GlobalStatusCurrentDrawingNdAreaNdAreaViewModelChanged;
        GlobalStatus.DrawingAttributes.Changed -= GlobalStatus_DrawingAttributesChanged;
        GlobalStatus.DrawingAttributes.RepetitionElementFactorChanged -= GlobalStatus_DrawingAttributeRepetitionElementFactorChanged;
        GlobalStatus.DrawingAttributeInsertMode.Changed -= GlobalStatus_DrawingAttributesInsertModeChanged;
        GlobalStatus.CurrentDrawingToolEchoModeChanged -= GlobalStatus_OnCurrentDrawingToolEchoModeChanged;

        if (GlobalStatus.CurrentActiveDrawingCdAreaViewModel is not null)
        {
            GlobalStatus.CurrentActiveDrawingCdAreaViewModel.DrawingPropertyChanged -= GlobalStatus_CurrentActiveDrawingCdAreaViewModel_DrawingPropertyChanged;
            GlobalStatus.CurrentActiveDrawingCdAreaViewModel.CloudOfPointsChanged -= OnGlobalStatusCurrentActiveCdAreaDrawingCloudOfPoints_Changed;
        }

        GlobalStatus.CurrentDrawingCdAreaViewModelChanged -= GlobalStatus_CurrentDrawingCdAreaViewModelChanged;
        GlobalStatus.PreviewCurrentDrawingCdAreaViewModelChanged -= GlobalStatus_PreviewCurrentDrawingCdAreaViewModelChanged;
        if (GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel is not null)
        {
            GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.DrawingPropertyChanged -= GlobalStatus_CurrentActiveDrawingNdBarAreaViewModel_DrawingPropertyChanged;
            GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.CloudOfPointsChanged -= OnGlobalStatusCurrentActiveNdBarAreaDrawingCloudOfPoints_Changed;
        }

        GlobalStatus.CurrentDrawingNdBarAreaViewModelChanged -= GlobalStatus_CurrentDrawingNdBarAreaViewModelChanged;
        GlobalStatus.PreviewCurrentDrawingNdBarAreaViewModelChanged -= GlobalStatus_PreviewCurrentDrawingNdBarAreaViewModelChanged;
    }

    #endregion Private Event Cleanup Area
    private bool DoSuppressUpdateEcho()
    {
        return false;
    }

    #region Event Area

    /// <summary>
    /// Only a change of the CD drawing's active state is handled: it can change which cursor echoes
    /// are visible. Any other property is ignored.
    /// </summary>
    private void GlobalStatus_CurrentActiveDrawingCdAreaViewModel_DrawingPropertyChanged(object sender, EventArgs<Drawing2PropertyKind> eventArgs)
    {
        if (eventArgs is not null)
        {
            switch (eventArgs.Argument)
            {
                case Drawing2PropertyKind.DrawingCdArea_CurrentActiveState:
                    DrawingViewViewModelBase.CursorEchoViewModel.UpdateCursorEchosVisibility();
                    break;
            }
        }
    }

    /// <summary>
    /// A cloud change refreshes, in this order, the echo, the graspers and rectangles, the drawing
    /// tools controller and the mouse-over position info.
    /// </summary>
    private void GlobalStatus_CurrentActiveDrawingNdAreaViewModel_CloudOfPointsChanged(object sender, EventArgs eventArgs)
    {
        CreateNdAreaDrawingHitPointRasterAndUpdateRasterImageDrawingEcho();
        UpdateIDrawingNdAreaDependentBoundingRectAndGraspers();
        DrawingViewViewModelBase.DrawingToolsControllerViewModel.GlobalStatus_CurrentActiveDrawingNdAreaViewModel_CloudOfPointsChanged_HasChanged(sender, eventArgs);
        UpdateNdAreaDrawingInfoOfMouseOverStateDataViewModel();
    }

    /// <summary>
    /// The drawing tools controller is told first, for every property. A moving drawing returns
    /// early on destination, cloud-to-move and grasper changes, so nothing else is refreshed for
    /// them. Grasper index, data separation, adjacent state and broken needle echo changes skip
    /// only the echo recomputation. Every other change, and a null argument object, ends with the
    /// grasper, rectangle and cursor echo refresh.
    /// </summary>
    private void GlobalStatus_CurrentActiveDrawingNdAreaViewModel_DrawingPropertyChanged(object sender, EventArgs<Drawing2PropertyKind> eventArgs)
    {
        DrawingViewViewModelBase.DrawingToolsControllerViewModel.OnCurrentActiveDrawingNdAreaDrawingProperty_HasChanged(sender, eventArgs);

        var updateNdAreaHitpoints = true;
        if (eventArgs is not null)
        {
            if (sender is IDrawing2Move)
            {
                switch (eventArgs.Argument)
                {
                    case Drawing2PropertyKind.Move_DestinationPosition:
                        if (DoSuppressUpdateEcho())
                        {
                            // Reset RasterImage Echo, to be sure, there is no animation shown
                            DrawingViewViewModelBase.RasterImage?.ResetEcho();
                        }

                        return;

                    case Drawing2PropertyKind.Move_CloudOfPointsToMove:
                    case Drawing2PropertyKind.Drawing_Graspers:
                        return;
                }
            }

            switch (eventArgs.Argument)
            {
                case Drawing2PropertyKind.GrasperIndex:
                case Drawing2PropertyKind.DataSeparationDrawingViewModel:
                case Drawing2PropertyKind.AdjacentState:
                case Drawing2PropertyKind.HasBrokenNeedleEcho:
                    updateNdAreaHitpoints = false;
                    break;

                // Inactive mode changes also update the view's visualizer before the common
                // refresh below.
                case Drawing2PropertyKind.InactiveMode:
                    DrawingViewViewModelBase.UpdateGlobalStatusVisualizerInactiveMode(false);
                    break;

                // Tool kind, working mode and repetition element data change how the tool relates
                // to the view, so its view-dependent properties are refreshed before the echo is
                // recomputed.
                case Drawing2PropertyKind.Drawing_ToolKind:
                case Drawing2PropertyKind.Drawing_WorkingMode:
                case Drawing2PropertyKind.RepetitionElementData:
                    DrawingViewViewModelBase.UpdateViewDependentPropertiesOfDrawingTool();

                    if (false /* GlobalStatus.DrawingAttributes.ContainsKey(DrawingAttributeKind.RepetitionElementFactor) (other version) */)
                    {
                        SetDrawingAttributesInRasterImageEchoBusiness();
                    }

                    break;
            }
        }

        if (updateNdAreaHitpoints)
        {
            CreateNdAreaDrawingHitPointRasterAndUpdateRasterImageDrawingEcho();
        }

        UpdateIDrawingNdAreaDependentBoundingRectAndGraspers();
        DrawingViewViewModelBase.CursorEchoViewModel.UpdateCursorEchosVisibility();
    }

    /// <summary>
    /// Only ND bar cloud changes affect cursor echo visibility; other properties are ignored here,
    /// and the cloud itself is handled by the cloud-of-points handler.
    /// </summary>
    private void GlobalStatus_CurrentActiveDrawingNdBarAreaViewModel_DrawingPropertyChanged(object sender, EventArgs<Drawing2PropertyKind> eventArgs)
    {
        if (eventArgs is not null)
        {
            switch (eventArgs.Argument)
            {
                case Drawing2PropertyKind.NdBarCloudOfPoints:
                    DrawingViewViewModelBase.CursorEchoViewModel.UpdateCursorEchosVisibility();
                    break;
            }
        }
    }

    /// <summary>
    /// A new CD drawing view model is attached and the CD echo and rectangles are recomputed for
    /// it.
    /// </summary>
    private void GlobalStatus_CurrentDrawingCdAreaViewModelChanged(object sender, EventArgs<IDrawingCdAreaBaseViewModel> eventArgs)
    {
        AttachEventsAndUpdateCdAreaDrawingComponents();
    }

    private void GlobalStatus_CurrentDrawingNdBarAreaViewModelChanged(object sender, EventArgs<IDrawingNdBarAreaBaseViewModel> eventArgs)
    {
        AttachEventsAndUpdateNdBarAreaDrawingComponents();
    }

    /// <summary>
    /// Attribute, repetition factor and insert mode changes all lead to the same refresh of every
    /// area.
    /// </summary>
    private void GlobalStatus_DrawingAttributeRepetitionElementFactorChanged(object sender, EventArgs eventArgs)
    {
        SetDrawingAttributesInRasterImageEchoBusiness();
    }

    private void GlobalStatus_DrawingAttributesChanged(object sender, EventArgs<DrawingAttributeKind> eventArgs)
    {
        SetDrawingAttributesInRasterImageEchoBusiness();
    }

    private void GlobalStatus_DrawingAttributesInsertModeChanged(object sender, EventArgs<GlobalStatusInsertMode> eventArgs)
    {
        SetDrawingAttributesInRasterImageEchoBusiness();
    }

    /// <summary>
    /// Acts only when echo mode is switched off while the active ND tool is finalized; switching it
    /// on leaves the tool unchanged.
    /// </summary>
    private void GlobalStatus_OnCurrentDrawingToolEchoModeChanged(object sender, bool eventArgs)
    {
        // Set no animation at all, because no squares are visible while echomode is off.
        if (DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.WorkingMode == WorkingModeKind.Finalized &&
            !eventArgs)
        {
            DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.Reset();
        }
    }

    /// <summary>
    /// Raised before the CD drawing view model is replaced; removes the cloud handler from the
    /// outgoing one so the following change event can attach to the new one.
    /// </summary>
    private void GlobalStatus_PreviewCurrentDrawingCdAreaViewModelChanged(object sender, EventArgs<IDrawingCdAreaBaseViewModel> eventArgs)
    {
        if (GlobalStatus.CurrentActiveDrawingCdAreaViewModel is not null)
        {
            GlobalStatus.CurrentActiveDrawingCdAreaViewModel.CloudOfPointsChanged -= OnGlobalStatusCurrentActiveCdAreaDrawingCloudOfPoints_Changed;
        }
    }

    /// <summary>
    /// Same as the CD preview handler, for the outgoing ND bar drawing view model.
    /// </summary>
    private void GlobalStatus_PreviewCurrentDrawingNdBarAreaViewModelChanged(object sender, EventArgs<IDrawingNdBarAreaBaseViewModel> eventArgs)
    {
        if (GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel is not null)
        {
            GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.CloudOfPointsChanged -= OnGlobalStatusCurrentActiveNdBarAreaDrawingCloudOfPoints_Changed;
        }
    }

    /// <summary>
    /// After attaching to the new ND drawing view model and recomputing everything, the drawing
    /// view is notified of the new ND drawing.
    /// </summary>
    private void GlobalStatusCurrentDrawingNdAreaNdAreaViewModelChanged(object sender, EventArgs<IDrawingNdAreaBaseViewModel> eventArgs)
    {
        AttachEventsAndUpdateNdAreaDrawingComponents();
        DrawingViewViewModelBase.GlobalStatusNdAreaDrawing_HasChanged();
    }

    /// <summary>
    /// Removes both ND handlers from the outgoing drawing view model, matching the pair attached in
    /// AttachEventsAndUpdateNdAreaDrawingComponents.
    /// </summary>
    private void GlobalStatusPreviewCurrentDrawingNdAreaViewModelChanged(object sender, EventArgs<IDrawingNdAreaBaseViewModel> eventArgs)
    {
        if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel is not null)
        {
            GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CloudOfPointsChanged -= GlobalStatus_CurrentActiveDrawingNdAreaViewModel_CloudOfPointsChanged;
            GlobalStatus.CurrentActiveDrawingNdAreaViewModel.DrawingPropertyChanged -= GlobalStatus_CurrentActiveDrawingNdAreaViewModel_DrawingPropertyChanged;
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Hands the active CD drawing together with the current attributes, insert mode, needle bed
    /// type and this view's state data to the CD echo business.
    /// </summary>
    private void InitCdAreaDrawingHitPointRasterBusiness()
    {
        RasterImageEchoBusinessCdArea.DrawingCdArea = GlobalStatus.CurrentActiveDrawingCdAreaViewModel.Drawing;
        RasterImageEchoBusinessCdArea.SetDrawingAttributes(GlobalStatus.DrawingAttributes, GlobalStatus.DrawingAttributeInsertMode, GlobalStatus.CurrentInsertNeedleBedType, DrawingViewViewModelBase.StateData);
    }

    /// <summary>
    /// ND counterpart; the echo business keeps the drawing for later echo calculations.
    /// </summary>
    private void InitNdAreaDrawingHitPointRasterBusiness()
    {
        RasterImageEchoBusinessNdArea.Drawing = GlobalStatus.CurrentActiveDrawingNdAreaViewModel.Drawing;
        RasterImageEchoBusinessNdArea.SetDrawingAttributes(GlobalStatus.DrawingAttributes, GlobalStatus.DrawingAttributeInsertMode, GlobalStatus.CurrentInsertNeedleBedType, DrawingViewViewModelBase.StateData);
    }

    private void InitNdBarAreaDrawingHitPointRasterBusiness()
    {
        RasterImageEchoBusinessNdBarArea.DrawingNdBarArea = GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.Drawing;
        RasterImageEchoBusinessNdBarArea.SetDrawingAttributes(GlobalStatus.DrawingAttributes, GlobalStatus.DrawingAttributeInsertMode, GlobalStatus.CurrentInsertNeedleBedType, DrawingViewViewModelBase.StateData);
    }

    private void OnGlobalStatusCurrentActiveCdAreaDrawingCloudOfPoints_Changed(object sender, EventArgs e)
    {
        CreateCdAreaDrawingHitPointRasterAndUpdateRasterImageDrawingEcho();
        UpdateHitPointsBoundingRectsOnCdAreaDrawingChanged();
        UpdateCdAreaDrawingInfoOfMouseOverStateDataViewModel();
    }

    private void OnGlobalStatusCurrentActiveNdBarAreaDrawingCloudOfPoints_Changed(object sender, EventArgs e)
    {
        CreateNdBarAreaDrawingHitPointRasterAndUpdateRasterImageEcho();
        UpdateHitPointsBoundingRectsOnNdBarAreaDrawingChanged();
        UpdateNdBarAreaDrawingInfoOfMouseOverStateDataViewModel();
    }

    /// <summary>
    /// Attributes are pushed to all three business objects before any echo is recomputed. The
    /// echoes are recomputed with false, so an area whose conditions do not hold leaves the raster
    /// image echo unchanged instead of resetting it.
    /// </summary>
    private void SetDrawingAttributesInRasterImageEchoBusiness()
    {
        var drawingAttributes = GlobalStatus.DrawingAttributes;
        var insertMode = GetDrawingAttributeInsertMode();

        RasterImageEchoBusinessNdArea.SetDrawingAttributes(drawingAttributes, insertMode, GlobalStatus.CurrentInsertNeedleBedType, DrawingViewViewModelBase.StateData);
        RasterImageEchoBusinessCdArea.SetDrawingAttributes(drawingAttributes, insertMode, GlobalStatus.CurrentInsertNeedleBedType, DrawingViewViewModelBase.StateData);
        RasterImageEchoBusinessNdBarArea.SetDrawingAttributes(drawingAttributes, insertMode, GlobalStatus.CurrentInsertNeedleBedType, DrawingViewViewModelBase.StateData);

        CreateNdAreaDrawingHitPointRasterAndUpdateRasterImageDrawingEcho(false);
        CreateCdAreaDrawingHitPointRasterAndUpdateRasterImageDrawingEcho(false);
        CreateNdBarAreaDrawingHitPointRasterAndUpdateRasterImageEcho(false);
    }

    /// <summary>
    /// Skips a CD drawing with other state data than this view, unless the view is a
    /// DesignViewViewModel whose design filter state matches. With graspers, X is fixed at column 1
    /// and Y comes from the bounding rows made 1-based: BoundingBottom 2 and BoundingTop 5 are
    /// passed as from 3 and to 6, giving StartY 3, EndY 6 and SizeY 4. Without graspers the
    /// mouse-over data stays as it was.
    /// </summary>
    private void UpdateCdAreaDrawingInfoOfMouseOverStateDataViewModel()
    {
        var cdAreaModel = GlobalStatus.CurrentActiveDrawingCdAreaViewModel;
        if (cdAreaModel.CurrentActiveStateData != DrawingViewViewModelBase.StateData &&
            (DrawingViewViewModelBase is not DesignViewViewModel designViewViewModel || designViewViewModel.DesignStateData.DesignFilterState != cdAreaModel.CurrentActiveStateData))
        {
            return;
        }

        var mouseOverStateDataViewModel = DrawingViewViewModelBase.MouseOverStateDataViewModel;
        if (cdAreaModel.Graspers is not null && cdAreaModel.Graspers.Any())
        {
            mouseOverStateDataViewModel.DrawingAreaScopeKind = DrawingAreaScopeKind.CdArea;
            var endY_1Based = cdAreaModel.BoundingBottom + 1;
            var startY_1Based = cdAreaModel.BoundingTop + 1;

            var startX_1Based = 1;
            var endX_1Based = 1;
            UpdateFromToPositionsOfMouseOverStateData(mouseOverStateDataViewModel, startX_1Based, endY_1Based, endX_1Based, startY_1Based);
            return;
        }
    }

    /// <summary>
    /// Only a drawing whose active state is this view's state data is reported. A multi-grasper
    /// drawing reports its first grasper, the second-to-last grasper as last, and the count minus
    /// one: with 4 graspers that is index 0, index 2 and 3. With one grasper those values stay
    /// untouched, but the scope is still set.
    /// </summary>
    protected virtual void UpdateNdAreaDrawingInfoOfMouseOverStateDataViewModel()
    {
        if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel.Drawing.CurrentActiveState != DrawingViewViewModelBase.StateData)
        {
            return;
        }

        var mouseOverStateDataViewModel = DrawingViewViewModelBase.MouseOverStateDataViewModel;
        var ndAreaModel = GlobalStatus.CurrentActiveDrawingNdAreaViewModel;
        if (ndAreaModel?.Drawing is IDrawing2MultiGraspersBase drawingModel)
        {
            if (drawingModel.Graspers.Count > 1)
            {
                mouseOverStateDataViewModel.FirstGrasper = drawingModel.Graspers.FirstOrDefault();
                mouseOverStateDataViewModel.LastGrasper = drawingModel.Graspers.Take(drawingModel.Graspers.Count - 1).LastOrDefault();
                mouseOverStateDataViewModel.Graspers = drawingModel.Graspers.Count - 1;
            }

            mouseOverStateDataViewModel.DrawingAreaScopeKind = DrawingAreaScopeKind.NdAreaWithMultiGrasper;
            return;
        }

        // Other drawings report their hit-point rectangle as 1-based inclusive cells: X 3, Y 2,
        // Width 4, Height 3 give columns 4 to 7 and rows 3 to 5. An empty grasper list changes
        // nothing; only a null list sets the scope to Undefined.
        if (ndAreaModel?.Graspers is not null)
        {
            if (ndAreaModel.Graspers.Any())
            {
                var rect = ndAreaModel.HitPointsBoundingRectangle;

                // Values are separated because rect.Bottom and rect.Right points at the 1 based cell outlie of the image
                var startX_1Based = rect.X + 1;
                var startY_1Based = rect.Y + 1;
                var endX_1Based = startX_1Based + rect.Width - 1;
                var endY_1Based = startY_1Based + rect.Height - 1;

                UpdateFromToPositionsOfMouseOverStateData(mouseOverStateDataViewModel, startX_1Based, startY_1Based, endX_1Based, endY_1Based);
                // The sizes come from the start and end values after clamping, so they match the
                // clamped range.
                mouseOverStateDataViewModel.SizeX = mouseOverStateDataViewModel.EndX_1Based - mouseOverStateDataViewModel.StartX_1Based + 1;
                mouseOverStateDataViewModel.SizeY = mouseOverStateDataViewModel.EndY_1Based - mouseOverStateDataViewModel.StartY_1Based + 1;
                mouseOverStateDataViewModel.DrawingAreaScopeKind = DrawingAreaScopeKind.NdArea;
                return;
            }
        }
        else
        {
            mouseOverStateDataViewModel.DrawingAreaScopeKind = DrawingAreaScopeKind.Undefined;
        }
    }

    /// <summary>
    /// Clamps the range to the pattern and then counts inclusive cells from the clamped values.
    /// With pattern width 100, fromX 0 and toX 120 the result is StartX 1, EndX 100 and SizeX 100.
    /// Starts are not compared with ends, so a start above its end yields a size of zero or less.
    /// </summary>
    protected virtual void UpdateFromToPositionsOfMouseOverStateData(MouseOverStateDataViewModel mouseOverStateDataViewModel, int fromX_1Based, int fromY_1Based, int toX_1Based, int toY_1Based)
    {
        // Set coordinates end
        if (toY_1Based > DrawingViewViewModelBase.PatternSize.Height + 1)
        {
            mouseOverStateDataViewModel.EndY_1Based = (int)DrawingViewViewModelBase.PatternSize.Height + 1;
        }
        else
        {
            mouseOverStateDataViewModel.EndY_1Based = toY_1Based;
        }

        if (toX_1Based > DrawingViewViewModelBase.PatternSize.Width)
        {
            mouseOverStateDataViewModel.EndX_1Based = (int)DrawingViewViewModelBase.PatternSize.Width;
        }
        else
        {
            mouseOverStateDataViewModel.EndX_1Based = toX_1Based;
        }

        // Set coordinates start
        if (fromX_1Based < 1)
        {
            mouseOverStateDataViewModel.StartX_1Based = 1;
        }
        else
        {
            mouseOverStateDataViewModel.StartX_1Based = fromX_1Based;
        }

        if (fromY_1Based < 1)
        {
            mouseOverStateDataViewModel.StartY_1Based = 1;
        }
        else
        {
            mouseOverStateDataViewModel.StartY_1Based = fromY_1Based;
        }

        var sizeX = mouseOverStateDataViewModel.EndX_1Based - mouseOverStateDataViewModel.StartX_1Based + 1;
        var sizeY = mouseOverStateDataViewModel.EndY_1Based - mouseOverStateDataViewModel.StartY_1Based + 1;

        mouseOverStateDataViewModel.SizeX = sizeX;
        mouseOverStateDataViewModel.SizeY = sizeY;
    }

    /// <summary>
    /// Same state data test as the CD variant. With graspers, the columns are BoundingLeft and
    /// BoundingRight made 1-based: 3 and 5 give 4 to 6 and SizeX 3. Both Y values are passed as 0,
    /// which the clamping turns into StartY 1 and EndY 0.
    /// </summary>
    private void UpdateNdBarAreaDrawingInfoOfMouseOverStateDataViewModel()
    {
        var ndBarAreaModel = GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel;
        if (ndBarAreaModel.CurrentActiveStateData != DrawingViewViewModelBase.StateData &&
            (DrawingViewViewModelBase is not DesignViewViewModel designViewViewModel || designViewViewModel.DesignStateData.DesignFilterState != ndBarAreaModel.CurrentActiveStateData))
        {
            return;
        }

        var mouseOverStateDataViewModel = DrawingViewViewModelBase.MouseOverStateDataViewModel;
        if (ndBarAreaModel.Graspers is not null && ndBarAreaModel.Graspers.Any())
        {
            mouseOverStateDataViewModel.DrawingAreaScopeKind = DrawingAreaScopeKind.NdBarArea;
            var startX_1Based = ndBarAreaModel.BoundingLeft + 1;
            var endX_1Based = ndBarAreaModel.BoundingRight + 1;
            var startY_1Based = 0;
            var endY_1Based = 0;
            UpdateFromToPositionsOfMouseOverStateData(mouseOverStateDataViewModel, startX_1Based, startY_1Based, endX_1Based, endY_1Based);
            return;
        }
    }

    #endregion Private Methods
}
