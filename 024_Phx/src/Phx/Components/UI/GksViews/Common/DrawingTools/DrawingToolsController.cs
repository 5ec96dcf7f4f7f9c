/*
 * Keeps one tool object per drawing tool kind of a shape view and switches the active kind when
 * ribbon commands run or the dimension toggles are called. Changing the active kind always runs
 * the same sequence. The tool for the new kind is fetched or built, the tool being left is reset,
 * and the new one gets the current zoom, its orientation or symmetry flag and its target search.
 * Its cursor is then copied to the view model and WPF is asked to requery commands. Paired kinds
 * share one cached instance, and each command's CanExecute reports whether its kind is active,
 * which sets the checked state of its ribbon button.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Input;

using Phx.Components.Business;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Views.LineShapeView;
using Phx.Components.UI.IGksViews.DrawingTools;

using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;


namespace Phx.Components.UI.GksViews.Common.DrawingTools
{
    /// <summary>
    /// The view model given to the constructor is handed to every tool this class builds and to
    /// every DrawingTargetsHelper call. Tools are built only when first asked for and stay in the
    /// dictionary for the life of the controller. A tool therefore keeps its state between
    /// activations unless a reset clears it.
    /// </summary>
    public class DrawingToolsController
    {
        #region Member

        /// <summary>
        /// Backing field of CurrentActiveDrawingToolKind and written only by that property's
        /// setter. It starts at the enum's default value. The two toggle methods read it directly
        /// instead of through the property.
        /// </summary>
        private DrawingToolKind currentActiveDrawingToolKind;
        /// <summary>
        /// Ribbon commands for the tool buttons, each built on the first read of its public
        /// property and reused after that. The field names do not always match the property or the
        /// kind: fixPoints fields, for example, back the join points commands.
        /// </summary>
        private ActionRibbonCommand? combineFabricPiecesDrawingToolCommand;
        private ActionRibbonCommand? copyDimensionDrawingToolCommand;
        private ActionRibbonCommand? copyPropertiesDrawingToolCommand;
        private ActionRibbonCommand? eraserDrawingToolCommand;
        private ActionRibbonCommand? fixPointsHorizontalDrawingToolCommand;
        private ActionRibbonCommand? fixPointsVerticalDrawingToolCommand;
        private ActionRibbonCommand? makeAsymmetricalDrawingToolCommand;
        private ActionRibbonCommand? makeSymmetricalDrawingToolCommand;
        private ActionRibbonCommand? mirrorPointsHorizontalOnAnyPointAxisDrawingToolCommand;
        private ActionRibbonCommand? mirrorPointsVerticalOnAnyPointAxisDrawingToolCommand;
        private ActionRibbonCommand? mirrorPointsVerticalOnOriginAxisDrawingToolCommand;
        private ActionRibbonCommand? newAsymmetricalEndPointDrawingToolCommand;
        private ActionRibbonCommand? newAsymmetricalMarkPointDrawingToolCommand;
        private ActionRibbonCommand? newHorizontalControlDimensionDrawingToolCommand;
        private ActionRibbonCommand? newHorizontalDimensionDrawingToolCommand;
        private ActionRibbonCommand? newKnittingAreaDrawingToolCommand;
        private ActionRibbonCommand? newSymmetricalEndPointDrawingToolCommand;
        private ActionRibbonCommand? newSymmetricalMarkPointDrawingToolCommand;
        private ActionRibbonCommand? newVerticalControlDimensionDrawingToolCommand;
        private ActionRibbonCommand? newVerticalDimensionDrawingToolCommand;
        private ActionRibbonCommand? pointerDrawingToolCommand;
        private ActionRibbonCommand? removeJoinOfPointsDrawingToolCommand;
        /// <summary>
        /// Cache of tools by kind. One object can sit under two keys: UseOppositeDrawingTool copies
        /// an existing instance to the opposite orientation or symmetry, so NewHorizontalDimension
        /// and NewVerticalDimension end up holding the same tool. Nothing in this class removes an
        /// entry.
        /// </summary>
        private readonly Dictionary<DrawingToolKind, DrawingToolBase?> drawingTools = [];

        #endregion

        #region Constructor

        /// <summary>
        /// The view model is the only dependency. It supplies the zoom, the unit flag, the shaping
        /// business and the cursor and notification properties that this class writes.
        /// </summary>
        public DrawingToolsController(GksViewViewModelBase gksViewViewModelBase) => GksViewViewModelBase = gksViewViewModelBase;

        #endregion

        #region Properties
        /// <summary>
        /// This property and the two SingleShapeVisualHost properties below are plain storage. No
        /// member of this class reads or assigns them beyond their own accessors.
        /// </summary>
        public Point SingleShapeVisualHostPositionMouseButtonActioned { get; set; }
        /// <summary>
        /// Goes through SetDrawingTool on every read, so the first read for a kind builds and
        /// caches its tool. For a kind that has no case in SetDrawingTool, the read ends in a
        /// KeyNotFoundException from the dictionary indexer.
        /// </summary>
        internal DrawingToolBase CurrentActiveDrawingTool => SetDrawingTool(CurrentActiveDrawingToolKind);

        internal DrawingToolKind CurrentActiveDrawingToolKind
        {
            get => currentActiveDrawingToolKind;
            // Assigning the kind that is already active does nothing, so no reset or target search
            // runs twice. On a real change the field is updated before the change handler runs,
            // because that handler reads CurrentActiveDrawingToolKind and CurrentActiveDrawingTool
            // and must see the new kind.
            set
            {
                if (currentActiveDrawingToolKind != value)
                {
                    var previous = currentActiveDrawingToolKind;
                    currentActiveDrawingToolKind = value;

                    CurrentDrawingToolKindChanged(previous, value);

                    // Makes WPF evaluate CanExecute again for the commands. That is when
                    // CanExecuteHandler moves the checked state of the ribbon buttons to the newly
                    // active kind.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        internal GksViewViewModelBase GksViewViewModelBase { get; }

        /// <summary>
        /// Forwards to the active tool and builds it if it is not cached yet. Paired kinds share
        /// one instance, so a value set while one orientation is active still holds after a switch
        /// to the other.
        /// </summary>
        internal bool IsMultiAction
        {
            get => CurrentActiveDrawingTool.IsMultiAction;
            set
            {
                // Writes only on a real change, so the tool's setter is not called again with the
                // value it already holds.
                if (CurrentActiveDrawingTool.IsMultiAction != value)
                {
                    CurrentActiveDrawingTool.IsMultiAction = value;
                }
            }
        }

        internal SingleShapeVisualHostBase? SingleShapeVisualHostMouseButtonActioned { get; set; }

        internal SingleShapeVisualHostBase? SingleShapeVisualHostUnderMouse { get; set; }

        #endregion

        #region methods

        /// <summary>
        /// Swaps the five paired kinds: line point and mark point symmetry, grading dimension
        /// orientation, and orientation of the GKS and NLS control dimensions. For example,
        /// NewVerticalControlDimension_NLS gives NewHorizontalControlDimension_NLS and back. Every
        /// other kind, including the mirror and join kinds, comes back unchanged. SetDrawingTool
        /// uses this mapping to share instances, and the toggle methods use it to flip orientation.
        /// </summary>
        public DrawingToolKind GetOppositeOrientatedDrawingToolKind(DrawingToolKind originalDrawingToolKind)
        {
            switch (originalDrawingToolKind)
            {
                case DrawingToolKind.NewAsymmetricalShapeLinePoint:
                    return DrawingToolKind.NewSymmetricalShapeLinePoint;
                case DrawingToolKind.NewSymmetricalShapeLinePoint:
                    return DrawingToolKind.NewAsymmetricalShapeLinePoint;

                case DrawingToolKind.NewAsymmetricalShapeMarkPoint:
                    return DrawingToolKind.NewSymmetricalShapeMarkPoint;
                case DrawingToolKind.NewSymmetricalShapeMarkPoint:
                    return DrawingToolKind.NewAsymmetricalShapeMarkPoint;

                case DrawingToolKind.NewHorizontalDimension:
                    return DrawingToolKind.NewVerticalDimension;
                case DrawingToolKind.NewVerticalDimension:
                    return DrawingToolKind.NewHorizontalDimension;

                case DrawingToolKind.NewHorizontalControlDimension_NLS:
                    return DrawingToolKind.NewVerticalControlDimension_NLS;
                case DrawingToolKind.NewVerticalControlDimension_NLS:
                    return DrawingToolKind.NewHorizontalControlDimension_NLS;

                case DrawingToolKind.NewHorizontalControlDimension_GKS:
                    return DrawingToolKind.NewVerticalControlDimension_GKS;
                case DrawingToolKind.NewVerticalControlDimension_GKS:
                    return DrawingToolKind.NewHorizontalControlDimension_GKS;

                default:
                    return originalDrawingToolKind;
            }
        }

        /// <summary>
        /// Works in two steps: first it may switch to a grading dimension tool, then it may flip
        /// the orientation. Trace on a grading view with the pointer idle: the kind becomes
        /// NewHorizontalDimension. If that tool has an actioned host, the second step flips it at
        /// once to NewVerticalDimension. A later call with a host still set flips it back to
        /// horizontal.
        /// </summary>
        internal void ActivateOrToggleDimensionDrawingTool()
        {
            // Only an idle tool is replaced. While IsActive is true the current kind stays, and
            // the switch below can at most flip its orientation.
            if (CurrentActiveDrawingTool.IsActive == false)
            {
                if (currentActiveDrawingToolKind != DrawingToolKind.NewHorizontalDimension
                    && currentActiveDrawingToolKind != DrawingToolKind.NewVerticalDimension)
                {
                    // The switch to a dimension happens only when the view's business object
                    // implements IShapingGrading. Otherwise a non-dimension kind stays, and the
                    // switch below does nothing for it.
                    if (GksViewViewModelBase.ShapingBusiness is IShapingGrading)
                    {
                        CurrentActiveDrawingToolKind = DrawingToolKind.NewHorizontalDimension;
                    }
                }
            }

            // This also matches the control dimension kinds, so calling it while a control
            // dimension is active flips that one. A flip needs an actioned host on the tool; with
            // none the kind stays. Because the pair shares one tool, the flip keeps that host, and
            // no reset or first-step target search runs.
            switch (CurrentActiveDrawingToolKind)
            {
                case DrawingToolKind.NewHorizontalDimension:
                case DrawingToolKind.NewVerticalDimension:
                case DrawingToolKind.NewHorizontalControlDimension_GKS:
                case DrawingToolKind.NewVerticalControlDimension_GKS:
                case DrawingToolKind.NewHorizontalControlDimension_NLS:
                case DrawingToolKind.NewVerticalControlDimension_NLS:
                    if (CurrentActiveDrawingTool.CurrentActionedSingleShapeVisualHost != null)
                    {
                        CurrentActiveDrawingToolKind = GetOppositeOrientatedDrawingToolKind(CurrentActiveDrawingToolKind);
                    }
                    break;
            }
        }

        /// <summary>
        /// Same two steps for control dimensions, but without the business check. An idle tool that
        /// is not a control dimension is replaced by the horizontal control dimension for the
        /// view's unit: NLS when IsViewInStitchUnit is true, otherwise GKS.
        /// </summary>
        internal void ActivateOrToggleControlDimensionDrawingTool()
        {
            if (CurrentActiveDrawingTool.IsActive == false)
            {
                if (currentActiveDrawingToolKind != DrawingToolKind.NewHorizontalControlDimension_GKS
                    && currentActiveDrawingToolKind != DrawingToolKind.NewVerticalControlDimension_GKS
                    && currentActiveDrawingToolKind != DrawingToolKind.NewHorizontalControlDimension_NLS
                    && currentActiveDrawingToolKind != DrawingToolKind.NewVerticalControlDimension_NLS)
                {

                    CurrentActiveDrawingToolKind = GksViewViewModelBase.IsViewInStitchUnit ? DrawingToolKind.NewHorizontalControlDimension_NLS : DrawingToolKind.NewHorizontalControlDimension_GKS;
                }
            }

            // Identical to the switch in ActivateOrToggleDimensionDrawingTool. A grading dimension
            // that has an actioned host is therefore flipped here as well.
            switch (CurrentActiveDrawingToolKind)
            {
                case DrawingToolKind.NewHorizontalDimension:
                case DrawingToolKind.NewVerticalDimension:
                case DrawingToolKind.NewHorizontalControlDimension_GKS:
                case DrawingToolKind.NewVerticalControlDimension_GKS:
                case DrawingToolKind.NewHorizontalControlDimension_NLS:
                case DrawingToolKind.NewVerticalControlDimension_NLS:
                    if (CurrentActiveDrawingTool.CurrentActionedSingleShapeVisualHost != null)
                    {
                        CurrentActiveDrawingToolKind = GetOppositeOrientatedDrawingToolKind(CurrentActiveDrawingToolKind);
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs after the setter has stored the new kind. The order matters: the new tool must be
        /// cached before InitCurrentDrawingTool indexes the dictionary with the new kind. The
        /// previous tool is reset before the new one is prepared. This counts when both kinds share
        /// one instance, as the two line point kinds do, since the reset then runs on the same
        /// object that is prepared next.
        /// </summary>
        internal void CurrentDrawingToolKindChanged(DrawingToolKind previousDrawingToolKind, DrawingToolKind newDrawingToolKind)
        {
            // When called from the setter this checks the same kind as newDrawingToolKind.
            // SetDrawingTool returns a cached tool unchanged, so the check only skips a lookup.
            if (!drawingTools.ContainsKey(CurrentActiveDrawingToolKind))
            {
                SetDrawingTool(newDrawingToolKind);
            }

            // ResetPreviousDrawingTool indexes the dictionary with the previous kind, so that kind
            // must already have a cached tool or the indexer throws KeyNotFoundException.
            ResetPreviousDrawingTool(previousDrawingToolKind, newDrawingToolKind);

            InitCurrentDrawingTool(previousDrawingToolKind, newDrawingToolKind);

            // The cursor is read after the tool has been prepared, so the view takes whatever
            // cursor the tool exposes in its new state.
            GksViewViewModelBase.DrawingToolCursor = CurrentActiveDrawingTool.Cursor;
        }

        /// <summary>
        /// Get-or-create: a cached tool is returned as it is; otherwise the matching tool type is
        /// built with the view model and stored under the kind. Paired kinds first try to reuse the
        /// opposite kind's tool. Example: once NewSymmetricalShapeMarkPoint has built a
        /// NewShapeMarkPointDrawingTool, asking for NewAsymmetricalShapeMarkPoint stores and
        /// returns that same object.
        /// </summary>
        internal DrawingToolBase SetDrawingTool(DrawingToolKind drawingToolKind)
        {
            if (drawingTools.TryGetValue(drawingToolKind, out DrawingToolBase? drawingToolBase))
            {
                return drawingToolBase!;
            }

            // Some tool types serve two kinds with separate instances, such as the
            // mirror-on-any-axis and join points kinds. Nothing stored at construction tells them
            // apart, so InitCurrentDrawingTool sets IsHorizontal on each activation.
            switch (drawingToolKind)
            {
                case DrawingToolKind.Urban:
                    drawingTools[drawingToolKind] = new UrbanDrawingTool(GksViewViewModelBase);
                    break;
                case DrawingToolKind.Pointer:
                    drawingTools[drawingToolKind] = new PointerDrawingTool(GksViewViewModelBase);
                    break;
                case DrawingToolKind.NewAsymmetricalShapeLinePoint:
                case DrawingToolKind.NewSymmetricalShapeLinePoint:
                    // Only the first kind of a pair to be asked for builds a tool. The second gets
                    // the same instance through UseOppositeDrawingTool.
                    if (!UseOppositeDrawingTool(drawingToolKind))
                    {
                        drawingTools[drawingToolKind] = new NewShapeLinePointDrawingTool(GksViewViewModelBase);
                    }
                    break;
                case DrawingToolKind.NewAsymmetricalShapeMarkPoint:
                case DrawingToolKind.NewSymmetricalShapeMarkPoint:
                    if (!UseOppositeDrawingTool(drawingToolKind))
                    {
                        drawingTools[drawingToolKind] = new NewShapeMarkPointDrawingTool(GksViewViewModelBase);
                    }
                    break;
                case DrawingToolKind.NewHorizontalDimension:
                case DrawingToolKind.NewVerticalDimension:
                    if (!UseOppositeDrawingTool(drawingToolKind))
                    {
                        drawingTools[drawingToolKind] = new NewGradingDimensionDrawingTool(GksViewViewModelBase);
                    }
                    break;
                case DrawingToolKind.NewHorizontalControlDimension_GKS:
                case DrawingToolKind.NewVerticalControlDimension_GKS:
                    if (!UseOppositeDrawingTool(drawingToolKind))
                    {
                        drawingTools[drawingToolKind] = new NewControlDimensionDrawingTool_GKS(GksViewViewModelBase);
                    }
                    break;
                case DrawingToolKind.NewHorizontalControlDimension_NLS:
                case DrawingToolKind.NewVerticalControlDimension_NLS:
                    if (!UseOppositeDrawingTool(drawingToolKind))
                    {
                        drawingTools[drawingToolKind] = new NewControlDimensionDrawingTool_NLS(GksViewViewModelBase);
                    }
                    break;
                case DrawingToolKind.NewKnittingRange:
                    drawingTools[drawingToolKind] = new NewKnittingRangeDrawingTool(GksViewViewModelBase);
                    break;
                case DrawingToolKind.MakeSymmetrical:
                    drawingTools[drawingToolKind] = new MakeSymmetricalDrawingTool(GksViewViewModelBase);
                    break;
                case DrawingToolKind.RemoveSymmetry:
                    drawingTools[drawingToolKind] = new RemoveSymmetryDrawingTool(GksViewViewModelBase);
                    break;
                case DrawingToolKind.MirrorPointsVerticalOnOriginPointAxis:
                    drawingTools[drawingToolKind] = new MirrorPointsVerticalOnOriginAxisDrawingTool(GksViewViewModelBase);
                    break;
                case DrawingToolKind.MirrorPointsHorizontalOnAnyPointAxis:
                case DrawingToolKind.MirrorPointsVerticalOnAnyPointAxis:
                    drawingTools[drawingToolKind] = new MirrorPointsOnAnyPointAxisDrawingTool(GksViewViewModelBase);
                    break;
                case DrawingToolKind.JoinPointsHorizontal_GKS:
                case DrawingToolKind.JoinPointsVertical_GKS:
                    drawingTools[drawingToolKind] = new JoinPointsDrawingTool_GKS(GksViewViewModelBase);
                    break;
                case DrawingToolKind.JoinPointsHorizontal_NLS:
                case DrawingToolKind.JoinPointsVertical_NLS:
                    drawingTools[drawingToolKind] = new JoinPointsDrawingTool_NLS(GksViewViewModelBase);
                    break;
                case DrawingToolKind.RemoveJoinOfPoints:
                    drawingTools[drawingToolKind] = new RemoveJoinOfPointsDrawingTool(GksViewViewModelBase);
                    break;
                case DrawingToolKind.CopyDimension:
                    drawingTools[drawingToolKind] = new CopyGradingDimensionDrawingTool(GksViewViewModelBase);
                    break;
                case DrawingToolKind.CopyProperties:
                    drawingTools[drawingToolKind] = new CopyPropertiesDrawingTool(GksViewViewModelBase);
                    break;
                case DrawingToolKind.Eraser:
                    drawingTools[drawingToolKind] = new EraserDrawingTool(GksViewViewModelBase);
                    break;
                case DrawingToolKind.CombineFabricPieces:
                    drawingTools[drawingToolKind] = new CombineFabricPiecesDrawingTool(GksViewViewModelBase);
                    break;
                case DrawingToolKind.MoveAnchorOfBaseShapeElement:
                    drawingTools[drawingToolKind] = new MoveAnchorOfBaseShapeElementPointDrawingTool(GksViewViewModelBase);
                    break;
                case DrawingToolKind.MoveAnchorOfAdditionalShapeElement:
                    drawingTools[drawingToolKind] = new MoveAnchorOfAdditionalShapeElementPointDrawingTool(GksViewViewModelBase);
                    break;
                // A kind without a case stores nothing here, so the indexer in the return
                // statement throws KeyNotFoundException for it.
                default:
                    break;
            }

            // The value can only be one stored by this method or by UseOppositeDrawingTool, which
            // is where the null-forgiving operator rests.
            return drawingTools[drawingToolKind]! /* not null */;
        }

        /// <summary>
        /// Prepares the tool that just became active. It copies the view zoom, sets the flag that a
        /// shared or reused instance needs for this kind, and asks DrawingTargetsHelper to identify
        /// what the tool can act on. Kinds with no case of their own are reset instead.
        /// </summary>
        private void InitCurrentDrawingTool(DrawingToolKind previousDrawingToolKind, DrawingToolKind newDrawingToolKind)
        {
            // CurrentDrawingToolKindChanged caches the new kind before calling this, so the lookup
            // finds an entry.
            DrawingToolBase drawingToolBase = drawingTools[newDrawingToolKind]!;

            // Set on every activation, so a cached tool does not keep the zoom from its last use.
            drawingToolBase.ZoomValue = GksViewViewModelBase.Zoom;

            switch (newDrawingToolKind)
            {
                // Both line point kinds use one instance, so the symmetry flag is set on each
                // activation before the target search, which receives the flag as its second
                // argument.
                case DrawingToolKind.NewSymmetricalShapeLinePoint:
                    if (drawingToolBase is NewShapeLinePointDrawingTool endPointDrawingTool)
                    {
                        endPointDrawingTool.IsSymmetrical = true;
                        DrawingTargetsHelper.IdentifyTargetsForNewEndPoint(GksViewViewModelBase, endPointDrawingTool.IsSymmetrical);
                    }
                    break;
                case DrawingToolKind.NewAsymmetricalShapeLinePoint:
                    if (drawingToolBase is NewShapeLinePointDrawingTool newShapeLinePointDrawingTool)
                    {
                        newShapeLinePointDrawingTool.IsSymmetrical = false;
                        DrawingTargetsHelper.IdentifyTargetsForNewEndPoint(GksViewViewModelBase, newShapeLinePointDrawingTool.IsSymmetrical);
                    }
                    break;
                case DrawingToolKind.NewSymmetricalShapeMarkPoint:
                    if (drawingToolBase is NewShapeMarkPointDrawingTool newShapeMarkPointSymmetricalDrawingTool)
                    {
                        newShapeMarkPointSymmetricalDrawingTool.IsSymmetrical = true;
                    }

                    // The mark point target search takes no symmetry argument and runs even when
                    // the cached tool fails the type test.
                    DrawingTargetsHelper.IdentifyTargetsForNewMarkPoint(GksViewViewModelBase);
                    break;
                case DrawingToolKind.NewAsymmetricalShapeMarkPoint:
                    if (drawingToolBase is NewShapeMarkPointDrawingTool newShapeMarkPointAsymmetricalDrawingTool)
                    {
                        newShapeMarkPointAsymmetricalDrawingTool.IsSymmetrical = false;
                    }

                    DrawingTargetsHelper.IdentifyTargetsForNewMarkPoint(GksViewViewModelBase);
                    break;
                // Grading dimension kinds share one NewGradingDimensionDrawingTool, and
                // IsHorizontal selects the orientation it works in.
                case DrawingToolKind.NewHorizontalDimension:
                    if (drawingToolBase is NewGradingDimensionDrawingTool newgradingDimensionHorizontalDrawingTool)
                    {
                        newgradingDimensionHorizontalDrawingTool.IsHorizontal = true;
                    }

                    // Coming from NewVerticalDimension means the shared tool was not reset (see
                    // ResetPreviousDrawingTool), so the first-step targets are kept rather than
                    // searched again. From any other kind, step one starts over.
                    if (previousDrawingToolKind != DrawingToolKind.NewVerticalDimension)
                    {
                        DrawingTargetsHelper.IdentifyTargetsForNewDimensionStep1(GksViewViewModelBase);
                    }
                    break;
                case DrawingToolKind.NewVerticalDimension:
                    if (drawingToolBase is NewGradingDimensionDrawingTool newControlDimensionVerticalDrawingTool)
                    {
                        newControlDimensionVerticalDrawingTool.IsHorizontal = false;
                    }

                    if (previousDrawingToolKind != DrawingToolKind.NewHorizontalDimension)
                    {
                        DrawingTargetsHelper.IdentifyTargetsForNewDimensionStep1(GksViewViewModelBase);
                    }
                    break;
                // Same rule for GKS control dimensions: a flip within the pair keeps the
                // first-step targets, and any other previous kind starts step one again.
                case DrawingToolKind.NewHorizontalControlDimension_GKS:
                    if (drawingToolBase is NewControlDimensionDrawingTool_GKS newGksControlDimensionHorizontalDrawingTool)
                    {
                        newGksControlDimensionHorizontalDrawingTool.IsHorizontal = true;
                    }
                    if (previousDrawingToolKind != DrawingToolKind.NewVerticalControlDimension_GKS)
                    {
                        DrawingTargetsHelper.IdentifyTargetsForNewControlDimensionStep1(GksViewViewModelBase);
                    }
                    break;
                case DrawingToolKind.NewVerticalControlDimension_GKS:
                    if (drawingToolBase is NewControlDimensionDrawingTool_GKS newGksControlDimensionVerticalDrawingTool)
                    {
                        newGksControlDimensionVerticalDrawingTool.IsHorizontal = false;
                    }
                    if (previousDrawingToolKind != DrawingToolKind.NewHorizontalControlDimension_GKS)
                    {
                        DrawingTargetsHelper.IdentifyTargetsForNewControlDimensionStep1(GksViewViewModelBase);
                    }
                    break;
                case DrawingToolKind.NewHorizontalControlDimension_NLS:
                    if (drawingToolBase is NewControlDimensionDrawingTool_NLS newNLSControlDimensionHorizontalDrawingTool)
                    {
                        newNLSControlDimensionHorizontalDrawingTool.IsHorizontal = true;
                    }
                    if (previousDrawingToolKind != DrawingToolKind.NewVerticalControlDimension_NLS)
                    {
                        // The NLS target search takes the view model as LineShapeViewViewModel.
                        // The as cast yields null when the view model is another type.
                        DrawingTargetsHelper.IdentifyTargetsForNewControlDimensionStep1_NLS(GksViewViewModelBase as LineShapeViewViewModel);
                    }
                    break;
                case DrawingToolKind.NewVerticalControlDimension_NLS:
                    if (drawingToolBase is NewControlDimensionDrawingTool_NLS newNLSControlDimensionVerticalDrawingTool)
                    {
                        newNLSControlDimensionVerticalDrawingTool.IsHorizontal = false;
                    }
                    if (previousDrawingToolKind != DrawingToolKind.NewHorizontalControlDimension_NLS)
                    {
                        DrawingTargetsHelper.IdentifyTargetsForNewControlDimensionStep1_NLS(GksViewViewModelBase as LineShapeViewViewModel);
                    }
                    break;
                case DrawingToolKind.NewKnittingRange:
                    // All knitting ranges are made visible before their targets are identified, so
                    // the ranges the user can pick are shown.
                    // GksViewViewModelBase.ShapeViewOptionViewModel.KnittingRangeShowMode = ViewModelFactory.Option.ViewOption.Shape.KnittingRangeShowMode.All; (other version: KnittingRangeShowMode, written by name, holds no All; the mode stays as set)
                    DrawingTargetsHelper.IdentifyTargetsForNewKnittingRange(GksViewViewModelBase);
                    break;
                // The mirror tool gets its orientation before the target search, and the search is
                // given the same flag as its second argument.
                case DrawingToolKind.MirrorPointsHorizontalOnAnyPointAxis:
                    if (drawingToolBase is MirrorPointsOnAnyPointAxisDrawingTool mirrorPointsHorizontalDrawingTool)
                    {
                        mirrorPointsHorizontalDrawingTool.IsHorizontal = true;
                        DrawingTargetsHelper.IdentifyTargetsForMirrorPointsOnAnyAxisStep1(GksViewViewModelBase, mirrorPointsHorizontalDrawingTool.IsHorizontal);
                    }
                    break;
                case DrawingToolKind.MirrorPointsVerticalOnAnyPointAxis:
                    if (drawingToolBase is MirrorPointsOnAnyPointAxisDrawingTool mirrorPointsVerticalDrawingTool)
                    {
                        mirrorPointsVerticalDrawingTool.IsHorizontal = false;
                        DrawingTargetsHelper.IdentifyTargetsForMirrorPointsOnAnyAxisStep1(GksViewViewModelBase, mirrorPointsVerticalDrawingTool.IsHorizontal);
                    }
                    break;
                // The horizontal and vertical GKS join kinds have separate instances, so each
                // activation sets the flag and then runs the first-step target search with it.
                case DrawingToolKind.JoinPointsHorizontal_GKS:
                    if (drawingToolBase is JoinPointsDrawingTool_GKS joinPointsHorizontalGKSDrawingTool)
                    {
                        joinPointsHorizontalGKSDrawingTool.IsHorizontal = true;
                        DrawingTargetsHelper.IdentifyTargetsForJoinPointsStep1(GksViewViewModelBase, joinPointsHorizontalGKSDrawingTool.IsHorizontal);
                    }
                    break;
                // The NLS join tool only gets its orientation here; no target search runs for it
                // in this method.
                case DrawingToolKind.JoinPointsHorizontal_NLS:
                    if (drawingToolBase is JoinPointsDrawingTool_NLS joinPointsHorziontalNLSDrawingTool)
                    {
                        joinPointsHorziontalNLSDrawingTool.IsHorizontal = true;
                    }
                    break;
                case DrawingToolKind.JoinPointsVertical_GKS:
                    if (drawingToolBase is JoinPointsDrawingTool_GKS joinPointsVerticalGKSDrawingTool)
                    {
                        joinPointsVerticalGKSDrawingTool.IsHorizontal = false;
                        DrawingTargetsHelper.IdentifyTargetsForJoinPointsStep1(GksViewViewModelBase, joinPointsVerticalGKSDrawingTool.IsHorizontal);
                    }
                    break;
                case DrawingToolKind.JoinPointsVertical_NLS:
                    if (drawingToolBase is JoinPointsDrawingTool_NLS joinPointsVerticalNLSDrawingTool)
                    {
                        joinPointsVerticalNLSDrawingTool.IsHorizontal = false;
                    }
                    break;
                // The type test only guards the first-step target search. This tool needs no flag.
                case DrawingToolKind.CopyDimension:
                    if (drawingToolBase is CopyGradingDimensionDrawingTool)
                    {
                        DrawingTargetsHelper.IdentifyTargetsForCopyDimensionStep1(GksViewViewModelBase);
                    }
                    break;
                // Anchor move tools get neither a target search nor a Reset when they are
                // activated.
                case DrawingToolKind.MoveAnchorOfBaseShapeElement:
                case DrawingToolKind.MoveAnchorOfAdditionalShapeElement:
                    break;
                // Covers Urban, Pointer, MakeSymmetrical, RemoveSymmetry,
                // MirrorPointsVerticalOnOriginPointAxis, RemoveJoinOfPoints, CopyProperties,
                // Eraser and CombineFabricPieces. These are reset on every activation, whether or
                // not they were active, unlike ResetDrawingTool, which checks IsActive.
                default:
                    drawingToolBase.Reset();
                    break;
            }
        }

        /// <summary>
        /// Clears the view's notification header and description on every call. It then resets the
        /// tool only when the tool is active, so an idle tool is left as it is.
        /// </summary>
        private void ResetDrawingTool(DrawingToolBase drawingToolBase)
        {
            GksViewViewModelBase.NotificationHeaderMessage = null;
            GksViewViewModelBase.NotificationDescriptionMessage = null;

            if (drawingToolBase != null && drawingToolBase.IsActive)
            {
                drawingToolBase.Reset();
            }
        }

        /// <summary>
        /// Resets the tool being left, except when moving between the two orientations of the same
        /// dimension kind. Those share one instance, so the dimension already started survives the
        /// flip, and the notification messages stay too. For example, NewHorizontalDimension to
        /// NewVerticalDimension skips the reset, while NewHorizontalDimension to Pointer resets.
        /// </summary>
        private void ResetPreviousDrawingTool(DrawingToolKind previousDrawingToolKind, DrawingToolKind newDrawingToolKind)
        {
            switch (previousDrawingToolKind)
            {
                case DrawingToolKind.NewHorizontalDimension:
                    if (newDrawingToolKind != DrawingToolKind.NewVerticalDimension)
                    {
                        ResetDrawingTool(drawingTools[previousDrawingToolKind]!);
                    }
                    break;
                case DrawingToolKind.NewVerticalDimension:
                    if (newDrawingToolKind != DrawingToolKind.NewHorizontalDimension)
                    {
                        ResetDrawingTool(drawingTools[previousDrawingToolKind]!);
                    }
                    break;
                case DrawingToolKind.NewHorizontalControlDimension_GKS:
                    if (newDrawingToolKind != DrawingToolKind.NewVerticalControlDimension_GKS)
                    {
                        ResetDrawingTool(drawingTools[previousDrawingToolKind]!);
                    }
                    break;
                case DrawingToolKind.NewVerticalControlDimension_GKS:
                    if (newDrawingToolKind != DrawingToolKind.NewHorizontalControlDimension_GKS)
                    {
                        ResetDrawingTool(drawingTools[previousDrawingToolKind]!);
                    }
                    break;
                case DrawingToolKind.NewHorizontalControlDimension_NLS:
                    if (newDrawingToolKind != DrawingToolKind.NewVerticalControlDimension_NLS)
                    {
                        ResetDrawingTool(drawingTools[previousDrawingToolKind]!);
                    }
                    break;
                case DrawingToolKind.NewVerticalControlDimension_NLS:
                    if (newDrawingToolKind != DrawingToolKind.NewHorizontalControlDimension_NLS)
                    {
                        ResetDrawingTool(drawingTools[previousDrawingToolKind]!);
                    }
                    break;
                // The symmetrical and asymmetrical point kinds also share an instance but end up
                // here, so switching between them resets the tool if it is active.
                default:
                    ResetDrawingTool(drawingTools[previousDrawingToolKind]!);
                    break;
            }
        }

        /// <summary>
        /// Looks up the opposite kind. If it has a tool, that same object is stored under this kind
        /// and true is returned, so SetDrawingTool builds nothing. False means the opposite has no
        /// tool yet and the caller builds one. For an unpaired kind the opposite is the kind
        /// itself.
        /// </summary>
        private bool UseOppositeDrawingTool(DrawingToolKind drawingToolKind)
        {
            if (drawingTools.TryGetValue(GetOppositeOrientatedDrawingToolKind(drawingToolKind), out DrawingToolBase? drawingToolBase))
            {
                drawingTools[drawingToolKind] = drawingToolBase;
                return true;
            }

            return false;
        }

        #endregion

        #region command

        /// <summary>
        /// The command properties all follow the same pattern. The command is built on first read
        /// with its Executed and CanExecute handlers, given to ActionRibbonCommandInitializer once,
        /// and cached. This one selects CombineFabricPieces.
        /// </summary>
        public ActionRibbonCommand CombineFabricPiecesDrawingToolCommand
        {
            get
            {
                if (combineFabricPiecesDrawingToolCommand == null)
                {
                    combineFabricPiecesDrawingToolCommand = new ActionRibbonCommand(CombineFabricPiecesDrawingToolCommand_Executed, CombineFabricPiecesDrawingToolCommand_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsCombineFabricPiecesDrawingToolCommand(combineFabricPiecesDrawingToolCommand);
                }
                return combineFabricPiecesDrawingToolCommand;
            }
        }

        /// <summary>
        /// Selects CopyDimension. On activation that tool runs the first-step copy target search.
        /// </summary>
        public ActionRibbonCommand CopyDimensionDrawingToolCommand
        {
            get
            {
                if (copyDimensionDrawingToolCommand == null)
                {
                    copyDimensionDrawingToolCommand = new ActionRibbonCommand(CopyDimensionDrawingToolCommand_Executed, CopyDimensionDrawingToolCommand_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsCopyDimensionCommand(copyDimensionDrawingToolCommand);
                }
                return copyDimensionDrawingToolCommand;
            }
        }

        /// <summary>
        /// Selects CopyProperties, which has no target search and is reset on each activation.
        /// </summary>
        public ActionRibbonCommand CopyPropertiesDrawingToolCommand
        {
            get
            {
                if (copyPropertiesDrawingToolCommand == null)
                {
                    copyPropertiesDrawingToolCommand = new ActionRibbonCommand(CopyPropertiesDrawingToolCommand_Executed, CopyPropertiesDrawingToolCommand_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsCopyPropertiesCommand(copyPropertiesDrawingToolCommand);
                }
                return copyPropertiesDrawingToolCommand;
            }
        }

        /// <summary>
        /// Selects Eraser, which is reset on activation like the other kinds without a target
        /// search.
        /// </summary>
        public ActionRibbonCommand EraserDrawingToolCommand
        {
            get
            {
                if (eraserDrawingToolCommand == null)
                {
                    eraserDrawingToolCommand = new ActionRibbonCommand(EraserDrawingToolCommand_Executed, EraserDrawingToolCommand_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsEraserCommand(eraserDrawingToolCommand);
                }
                return eraserDrawingToolCommand;
            }
        }

        /// <summary>
        /// Selects JoinPointsHorizontal_GKS through the fixPoints field and the FixPoints handlers.
        /// No command property in this class selects an NLS join kind.
        /// </summary>
        public ActionRibbonCommand JoinPointsHorizontalDrawingToolCommand
        {
            get
            {
                if (fixPointsHorizontalDrawingToolCommand == null)
                {
                    fixPointsHorizontalDrawingToolCommand = new ActionRibbonCommand(FixPointsHorizontalDrawingToolCommand_Executed, FixPointsHorizontalDrawingToolCommand_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsJoinPointsHorizontalCommand(fixPointsHorizontalDrawingToolCommand);
                }
                return fixPointsHorizontalDrawingToolCommand;
            }
        }

        /// <summary>
        /// Selects JoinPointsVertical_GKS, which has its own tool instance, separate from the
        /// horizontal join tool.
        /// </summary>
        public ActionRibbonCommand JoinPointsVerticalDrawingToolCommand
        {
            get
            {
                if (fixPointsVerticalDrawingToolCommand == null)
                {
                    fixPointsVerticalDrawingToolCommand = new ActionRibbonCommand(FixPointsVerticalDrawingToolCommand_Executed, FixPointsVerticalDrawingToolCommand_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsJoinPointsVerticalCommand(fixPointsVerticalDrawingToolCommand);
                }
                return fixPointsVerticalDrawingToolCommand;
            }
        }

        /// <summary>
        /// Selects RemoveSymmetry and is set up as the remove symmetry command.
        /// </summary>
        public ActionRibbonCommand MakeAsymmetricalDrawingToolCommand
        {
            get
            {
                if (makeAsymmetricalDrawingToolCommand == null)
                {
                    makeAsymmetricalDrawingToolCommand = new ActionRibbonCommand(MakeAsymmetricalDrawingToolCommand_Executed, MakeAsymmetricalDrawingToolCommand_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsRemoveSymmetryCommand(makeAsymmetricalDrawingToolCommand);
                }
                return makeAsymmetricalDrawingToolCommand;
            }
        }

        /// <summary>
        /// Selects MakeSymmetrical, which is reset on activation.
        /// </summary>
        public ActionRibbonCommand MakeSymmetricalDrawingToolCommand
        {
            get
            {
                if (makeSymmetricalDrawingToolCommand == null)
                {
                    makeSymmetricalDrawingToolCommand = new ActionRibbonCommand(MakeSymmetricalDrawingToolCommand_Executed, MakeSymmetricalDrawingToolCommand_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsMakeSymmetricalCommand(makeSymmetricalDrawingToolCommand);
                }
                return makeSymmetricalDrawingToolCommand;
            }
        }

        /// <summary>
        /// Selects MirrorPointsHorizontalOnAnyPointAxis through the MakeTwoPoints handlers.
        /// </summary>
        public ActionRibbonCommand MirrorPointsHorizontalOnAnyPointAxisDrawingToolCommand
        {
            get
            {
                if (mirrorPointsHorizontalOnAnyPointAxisDrawingToolCommand == null)
                {
                    mirrorPointsHorizontalOnAnyPointAxisDrawingToolCommand = new ActionRibbonCommand(MakeTwoPointsHorizontalSymmytricalOnPointAxis_Executed, MakeTwoPointsHorizontalSymmytricalOnPointAxis_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsMakeTwoPointsHorizontalSymmytricalOnPointAxis(mirrorPointsHorizontalOnAnyPointAxisDrawingToolCommand);
                }
                return mirrorPointsHorizontalOnAnyPointAxisDrawingToolCommand;
            }
        }

        /// <summary>
        /// Selects MirrorPointsVerticalOnAnyPointAxis, which has its own instance, separate from
        /// the horizontal mirror tool.
        /// </summary>
        public ActionRibbonCommand MirrorPointsVerticalOnAnyPointAxisDrawingToolCommand
        {
            get
            {
                if (mirrorPointsVerticalOnAnyPointAxisDrawingToolCommand == null)
                {
                    mirrorPointsVerticalOnAnyPointAxisDrawingToolCommand = new ActionRibbonCommand(MakeTwoPointsVerticalSymmytricalOnPointAxis_Executed, MakeTwoPointsVerticalSymmytricalOnPointAxis_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsMakeTwoPointsVerticalSymmytricalOnPointAxis(mirrorPointsVerticalOnAnyPointAxisDrawingToolCommand);
                }
                return mirrorPointsVerticalOnAnyPointAxisDrawingToolCommand;
            }
        }

        /// <summary>
        /// Selects MirrorPointsVerticalOnOriginPointAxis through the MakeZwoPoints handlers. That
        /// tool has no target search and is reset on activation.
        /// </summary>
        public ActionRibbonCommand MirrorPointsVerticalOnOriginAxisDrawingToolCommand
        {
            get
            {
                if (mirrorPointsVerticalOnOriginAxisDrawingToolCommand == null)
                {
                    mirrorPointsVerticalOnOriginAxisDrawingToolCommand = new ActionRibbonCommand(MakeZwoPointsSymmetricalDrawingToolCommand_Executed, MakeZwoPointsSymmetricalDrawingToolCommand_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsMakeTwoGradingPointsSymmetricalCommand(mirrorPointsVerticalOnOriginAxisDrawingToolCommand);
                }
                return mirrorPointsVerticalOnOriginAxisDrawingToolCommand;
            }
        }

        /// <summary>
        /// Selects NewAsymmetricalShapeLinePoint, whose tool object is shared with the symmetrical
        /// line point command.
        /// </summary>
        public ActionRibbonCommand NewAsymmetricalEndPointDrawingToolCommand
        {
            get
            {
                if (newAsymmetricalEndPointDrawingToolCommand == null)
                {
                    newAsymmetricalEndPointDrawingToolCommand = new ActionRibbonCommand(NewAsymmetricalEndPointDrawingToolCommand_Executed, NewAsymmetricalEndPointDrawingToolCommand_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsNewEndPointAsymmetricalCommand(newAsymmetricalEndPointDrawingToolCommand);
                }
                return newAsymmetricalEndPointDrawingToolCommand;
            }
        }

        /// <summary>
        /// Selects NewAsymmetricalShapeMarkPoint, whose tool object is shared with the symmetrical
        /// mark point command.
        /// </summary>
        public ActionRibbonCommand NewAsymmetricalMarkPointDrawingToolCommand
        {
            get
            {
                if (newAsymmetricalMarkPointDrawingToolCommand == null)
                {
                    newAsymmetricalMarkPointDrawingToolCommand = new ActionRibbonCommand(NewAsymmetricalMarkPointDrawingToolCommand_Executed, NewAsymmetricalMarkPointDrawingToolCommand_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsNewAsymmetricalShapeMarkPointCommand(newAsymmetricalMarkPointDrawingToolCommand);
                }
                return newAsymmetricalMarkPointDrawingToolCommand;
            }
        }

        /// <summary>
        /// Always selects the GKS control dimension, whatever the view's unit. The NLS kinds are
        /// reached through ActivateOrToggleControlDimensionDrawingTool.
        /// </summary>
        public ActionRibbonCommand NewHorizontalControlDimensionDrawingToolCommand
        {
            get
            {
                if (newHorizontalControlDimensionDrawingToolCommand == null)
                {
                    newHorizontalControlDimensionDrawingToolCommand = new ActionRibbonCommand(NewHorizontalControlDimensionDrawingToolCommand_Executed, NewHorizontalControlDimensionDrawingToolCommand_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsNewHorizontalControlDimensioningCommand(newHorizontalControlDimensionDrawingToolCommand);
                }
                return newHorizontalControlDimensionDrawingToolCommand;
            }
        }

        /// <summary>
        /// Selects NewHorizontalDimension. It needs no IShapingGrading check, unlike the toggle
        /// method.
        /// </summary>
        public ActionRibbonCommand NewHorizontalDimensionDrawingToolCommand
        {
            get
            {
                if (newHorizontalDimensionDrawingToolCommand == null)
                {
                    newHorizontalDimensionDrawingToolCommand = new ActionRibbonCommand(NewHorizontalDimensionDrawingToolCommand_Executed, NewHorizontalDimensionDrawingToolCommand_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsNewHorizontalDimensioningCommand(newHorizontalDimensionDrawingToolCommand);
                }
                return newHorizontalDimensionDrawingToolCommand;
            }
        }

        /// <summary>
        /// Selects NewKnittingRange.
        /// </summary>
        public ActionRibbonCommand NewKnittingAreaDrawingToolCommand
        {
            get
            {
                if (newKnittingAreaDrawingToolCommand == null)
                {
                    newKnittingAreaDrawingToolCommand = new ActionRibbonCommand(NewKnittingAreaDrawingToolCommand_Executed, NewKnittingAreaDrawingToolCommand_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsNewKnittingRangeCommand(newKnittingAreaDrawingToolCommand);
                }
                return newKnittingAreaDrawingToolCommand;
            }
        }

        public ActionRibbonCommand NewSymmetricalEndPointDrawingToolCommand
        {
            get
            {
                if (newSymmetricalEndPointDrawingToolCommand == null)
                {
                    newSymmetricalEndPointDrawingToolCommand = new ActionRibbonCommand(NewSymmetricalEndPointDrawingToolCommand_Executed, NewSymmetricalEndPointDrawingToolCommand_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsNewSymmetricalEndPointCommand(newSymmetricalEndPointDrawingToolCommand);
                }
                return newSymmetricalEndPointDrawingToolCommand;
            }
        }

        public ActionRibbonCommand NewSymmetricalMarkPointDrawingToolCommand
        {
            get
            {
                if (newSymmetricalMarkPointDrawingToolCommand == null)
                {
                    newSymmetricalMarkPointDrawingToolCommand = new ActionRibbonCommand(NewSymmetricalMarkPointDrawingToolCommand_Executed, NewSymmetricalMarkPointDrawingToolCommand_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsNewSymmetricalShapeMarkPointCommand(newSymmetricalMarkPointDrawingToolCommand);
                }
                return newSymmetricalMarkPointDrawingToolCommand;
            }
        }

        /// <summary>
        /// Like its horizontal counterpart, this selects only the GKS kind.
        /// </summary>
        public ActionRibbonCommand NewVerticalControlDimensionDrawingToolCommand
        {
            get
            {
                if (newVerticalControlDimensionDrawingToolCommand == null)
                {
                    newVerticalControlDimensionDrawingToolCommand = new ActionRibbonCommand(NewVerticalControlDimensionDrawingToolCommand_Executed, NewVerticalControlDimensionDrawingToolCommand_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsNewVerticalControlDimensioningCommand(newVerticalControlDimensionDrawingToolCommand);
                }
                return newVerticalControlDimensionDrawingToolCommand;
            }
        }

        public ActionRibbonCommand NewVerticalDimensionDrawingToolCommand
        {
            get
            {
                if (newVerticalDimensionDrawingToolCommand == null)
                {
                    newVerticalDimensionDrawingToolCommand = new ActionRibbonCommand(NewVerticalDimensionDrawingToolCommand_Executed, NewVerticalDimensionDrawingToolCommand_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsNewVerticalDimensioningCommand(newVerticalDimensionDrawingToolCommand);
                }
                return newVerticalDimensionDrawingToolCommand;
            }
        }

        /// <summary>
        /// Set up inline instead of through ActionRibbonCommandInitializer. The small and large
        /// images use one resource key, and the header and label use one translation key.
        /// </summary>
        public ActionRibbonCommand PointerDrawingToolCommand
        {
            get
            {
                pointerDrawingToolCommand ??= new ActionRibbonCommand(PointerDrawingTool_Executed, PointerDrawingToolPointer_CanExecute, true)
                {
                    ImageSourceSmallKey = "DrawingToolSelection16",
                    ImageSourceLargeKey = "DrawingToolSelection16",
                    ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolSelection_ToolTip",
                    ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolSelection_Label",
                    LabelTranslationKey = "ShapeGradingViewModel_DrawingToolSelection_Label"
                };
                return pointerDrawingToolCommand;
            }
        }

        /// <summary>
        /// Selects RemoveJoinOfPoints.
        /// </summary>
        public ActionRibbonCommand RemoveJoinOfPointsDrawingToolCommand
        {
            get
            {
                if (removeJoinOfPointsDrawingToolCommand == null)
                {
                    removeJoinOfPointsDrawingToolCommand = new ActionRibbonCommand(RemoveJoinOfPointsDrawingToolCommand_Executed, RemoveJoinOfPointsDrawingToolCommand_CanExecute, true);
                    ActionRibbonCommandInitializer.InitAsRemoveJoinOfPointsDrawingToolCommand(removeJoinOfPointsDrawingToolCommand);
                }
                return removeJoinOfPointsDrawingToolCommand;
            }
        }

        /// <summary>
        /// Shared CanExecute for every command. It always returns true, so no tool button is
        /// disabled here. A checkable parameter gets IsChecked true only for the command of the
        /// active kind and is marked handled. After each switch, the setter's requery request makes
        /// WPF call this again.
        /// </summary>
        private bool CanExecuteHandler(object commandParameter, DrawingToolKind drawingToolKind)
        {
            if (commandParameter is ICheckableCommandParameter checkableCommandParameter)
            {
                checkableCommandParameter.IsChecked = CurrentActiveDrawingToolKind == drawingToolKind;
                checkableCommandParameter.Handled = true;
            }

            return true;
        }

        private bool CombineFabricPiecesDrawingToolCommand_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.CombineFabricPieces);

        /// <summary>
        /// Each Executed handler switches the kind first and then sets IsMultiAction. IsMultiAction
        /// goes through CurrentActiveDrawingTool, so the value lands on the newly active tool.
        /// Running a handler for the kind already active skips the switch but still sets the flag.
        /// </summary>
        private void CombineFabricPiecesDrawingToolCommand_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.CombineFabricPieces;
            IsMultiAction = true;
        }

        private bool CopyDimensionDrawingToolCommand_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.CopyDimension);

        private void CopyDimensionDrawingToolCommand_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.CopyDimension;
            IsMultiAction = true;
        }

        private bool CopyPropertiesDrawingToolCommand_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.CopyProperties);

        private void CopyPropertiesDrawingToolCommand_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.CopyProperties;
            IsMultiAction = true;
        }

        private bool EraserDrawingToolCommand_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.Eraser);

        private void EraserDrawingToolCommand_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.Eraser;
            IsMultiAction = true;
        }

        /// <summary>
        /// Checked only while JoinPointsHorizontal_GKS is active, the kind the handler below sets.
        /// </summary>
        private bool FixPointsHorizontalDrawingToolCommand_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.JoinPointsHorizontal_GKS);

        private void FixPointsHorizontalDrawingToolCommand_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.JoinPointsHorizontal_GKS;
            IsMultiAction = true;
        }

        private bool FixPointsVerticalDrawingToolCommand_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.JoinPointsVertical_GKS);

        private void FixPointsVerticalDrawingToolCommand_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.JoinPointsVertical_GKS;
            IsMultiAction = true;
        }

        /// <summary>
        /// RemoveSymmetry is the kind behind the make asymmetrical command, both for its checked
        /// state and for the switch.
        /// </summary>
        private bool MakeAsymmetricalDrawingToolCommand_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.RemoveSymmetry);

        private void MakeAsymmetricalDrawingToolCommand_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.RemoveSymmetry;
            IsMultiAction = true;
        }

        private bool MakeSymmetricalDrawingToolCommand_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.MakeSymmetrical);

        private void MakeSymmetricalDrawingToolCommand_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.MakeSymmetrical;
            IsMultiAction = true;
        }

        /// <summary>
        /// Checked only while MirrorPointsHorizontalOnAnyPointAxis is active; the vertical mirror
        /// kind leaves this button unchecked.
        /// </summary>
        private bool MakeTwoPointsHorizontalSymmytricalOnPointAxis_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.MirrorPointsHorizontalOnAnyPointAxis);

        private void MakeTwoPointsHorizontalSymmytricalOnPointAxis_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.MirrorPointsHorizontalOnAnyPointAxis;
            IsMultiAction = true;
        }

        private bool MakeTwoPointsVerticalSymmytricalOnPointAxis_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.MirrorPointsVerticalOnAnyPointAxis);

        private void MakeTwoPointsVerticalSymmytricalOnPointAxis_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.MirrorPointsVerticalOnAnyPointAxis;
            IsMultiAction = true;
        }

        /// <summary>
        /// Tracks MirrorPointsVerticalOnOriginPointAxis, the kind the handler below selects.
        /// </summary>
        private bool MakeZwoPointsSymmetricalDrawingToolCommand_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.MirrorPointsVerticalOnOriginPointAxis);

        private void MakeZwoPointsSymmetricalDrawingToolCommand_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.MirrorPointsVerticalOnOriginPointAxis;
            IsMultiAction = true;
        }

        private bool NewAsymmetricalEndPointDrawingToolCommand_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.NewAsymmetricalShapeLinePoint);

        /// <summary>
        /// The line point pair shares one tool, so IsMultiAction set here still applies after a
        /// later switch to the symmetrical kind.
        /// </summary>
        private void NewAsymmetricalEndPointDrawingToolCommand_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.NewAsymmetricalShapeLinePoint;
            IsMultiAction = true;
        }

        private bool NewAsymmetricalMarkPointDrawingToolCommand_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.NewAsymmetricalShapeMarkPoint);

        private void NewAsymmetricalMarkPointDrawingToolCommand_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.NewAsymmetricalShapeMarkPoint;
            IsMultiAction = true;
        }

        /// <summary>
        /// Only the GKS kind counts as checked, so this button stays unchecked while an NLS control
        /// dimension is active.
        /// </summary>
        private bool NewHorizontalControlDimensionDrawingToolCommand_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.NewHorizontalControlDimension_GKS);

        private void NewHorizontalControlDimensionDrawingToolCommand_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.NewHorizontalControlDimension_GKS;
            IsMultiAction = true;
        }

        private bool NewHorizontalDimensionDrawingToolCommand_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.NewHorizontalDimension);

        /// <summary>
        /// Horizontal and vertical dimensions share one tool, so the flag set here carries over
        /// when a toggle flips the kind to vertical.
        /// </summary>
        private void NewHorizontalDimensionDrawingToolCommand_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.NewHorizontalDimension;
            IsMultiAction = true;
        }

        private bool NewKnittingAreaDrawingToolCommand_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.NewKnittingRange);

        private void NewKnittingAreaDrawingToolCommand_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.NewKnittingRange;
            IsMultiAction = true;
        }

        private bool NewSymmetricalEndPointDrawingToolCommand_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.NewSymmetricalShapeLinePoint);

        private void NewSymmetricalEndPointDrawingToolCommand_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.NewSymmetricalShapeLinePoint;
            IsMultiAction = true;
        }

        private bool NewSymmetricalMarkPointDrawingToolCommand_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.NewSymmetricalShapeMarkPoint);

        private void NewSymmetricalMarkPointDrawingToolCommand_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.NewSymmetricalShapeMarkPoint;
            IsMultiAction = true;
        }

        /// <summary>
        /// As for horizontal, an active NLS vertical control dimension leaves this button
        /// unchecked.
        /// </summary>
        private bool NewVerticalControlDimensionDrawingToolCommand_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.NewVerticalControlDimension_GKS);

        private void NewVerticalControlDimensionDrawingToolCommand_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.NewVerticalControlDimension_GKS;
            IsMultiAction = true;
        }

        private bool NewVerticalDimensionDrawingToolCommand_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.NewVerticalDimension);

        private void NewVerticalDimensionDrawingToolCommand_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.NewVerticalDimension;
            IsMultiAction = true;
        }

        /// <summary>
        /// Going back to the pointer resets the tool being left if it is active, and resets the
        /// pointer tool through the default branch of InitCurrentDrawingTool.
        /// </summary>
        private void PointerDrawingTool_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.Pointer;
            IsMultiAction = true;
        }

        private bool PointerDrawingToolPointer_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.Pointer);

        private bool RemoveJoinOfPointsDrawingToolCommand_CanExecute(object obj) => CanExecuteHandler(obj, DrawingToolKind.RemoveJoinOfPoints);

        /// <summary>
        /// RemoveJoinOfPoints has no target search, so activating it resets the tool.
        /// </summary>
        private void RemoveJoinOfPointsDrawingToolCommand_Executed()
        {
            CurrentActiveDrawingToolKind = DrawingToolKind.RemoveJoinOfPoints;
            IsMultiAction = true;
        }

        #endregion
    }
}
