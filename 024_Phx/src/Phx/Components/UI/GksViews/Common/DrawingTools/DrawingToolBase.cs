using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Phx.Components.Business;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.UserControls.ShapeShared.Helpers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Point = System.Windows.Point;

namespace Phx.Components.UI.GksViews.Common.DrawingTools
{
    /// <summary>
    /// Base for the mouse-driven tools on a single shape host. It hit-tests a small ellipse around
    /// the cursor, picks one visual by priority, and manages highlight and tooltip state on the
    /// host.
    /// </summary>
    internal abstract class DrawingToolBase
    {
        /// <summary>
        /// The hit radius is in screen terms and is divided by ZoomValue, so the area in shape
        /// coordinates shrinks as zoom grows. At ZoomValue 5 the radius is 2 / 5 = 0.4 in each
        /// axis.
        /// </summary>
        private static readonly Size HitTestRange = new (2, 2);

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingToolBase" /> class.
        /// </summary>
        /// <param name="gksViewViewModelBase">The GKS view view model base.</param>
        /// <param name="cursor">The cursor.</param>
        protected DrawingToolBase(GksViewViewModelBase gksViewViewModelBase, Cursor? cursor = null)
        {
            GksViewViewModelBase = gksViewViewModelBase;
            Cursor = cursor ?? Cursors.Arrow;

            // Default value to speed up loading
            ZoomValue = 5;

            // The list is replaced rather than cleared before each hit test, so any reference held
            // to the old list keeps the old results.
            CustomHitTestResultList = new List<DependencyObject>();
        }

        public Cursor Cursor { get; set; }

        public IList<DependencyObject> CustomHitTestResultList { get; set; }

        #region Action States

        public virtual bool IsActive { get; protected set; }

        public bool IsMultiAction { get; set; }

        internal SingleShapeVisualHostBase? CurrentActionedSingleShapeVisualHost { get; set; }

        protected GksViewViewModelBase GksViewViewModelBase { get; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Calculates the width and height of the hit test rectangle (can be rectangle or circle depends on hit test geometry in Use).
        /// Divide the defined HitTest width/height by ZoomValue for actual hit test area.
        /// </summary>
        /// <returns>
        /// Returns the width and height of the hit test rectangle (can be rectangle or circle depends on hit test geometry in Use).
        /// </returns>
        protected Point CalculateHitTestRadiusPoint()
        {
            // ZoomValue must not be zero: dividing by zero gives an infinite radius, and the
            // ellipse would then match everything.
            double x = HitTestRange.Width / ZoomValue;
            double y = HitTestRange.Height / ZoomValue;

            return new Point(x, y);
        }

        /// <summary>
        /// Callback invoked by VisualTreeHelper.HitTest() to collect all hit test results from
        /// Canvas (which has children as Anchor, Line, Height etc...)
        /// </summary>
        /// <param name="result">The result from hit test.</param>
        /// <returns>Continue while results intersect the hit test geometry, otherwise Stop.</returns>
        protected HitTestResultBehavior CustomHitTestResultCallback(HitTestResult result)
        {
            // Processing drawing visuals (Given practical multiple targeting)
            switch (((GeometryHitTestResult)result).IntersectionDetail)
            {
                case IntersectionDetail.FullyContains:
                case IntersectionDetail.FullyInside:
                case IntersectionDetail.Intersects:
                    // Add all the hit test results to the list, instead of using break and return here.
                    CustomHitTestResultList.Add(result.VisualHit);
                    return HitTestResultBehavior.Continue;
                default:
                    // Returning Stop on any other detail, such as Empty, ends the whole hit test,
                    // so later visuals are not collected.
                    return HitTestResultBehavior.Stop;
            }
        }

        /// <summary>
        /// A filter for hit testing that skips all objects not implementing <see cref="IHitTest" />
        /// (i.e. Shading and Image FrameworkElements) while still testing their children.
        /// </summary>
        /// <param name="dependencyObject">The dependency object.</param>
        /// <returns>
        ///   <see cref="HitTestFilterBehavior.ContinueSkipSelf" /> if dependencyObject does not implement <see cref="IHitTest" />
        ///   <see cref="HitTestFilterBehavior.ContinueSkipChildren" /> if dependencyObject is of type <see cref="DrawingVisualBase" />
        ///   <see cref="HitTestFilterBehavior.Continue" /> otherwise.
        /// </returns>
        protected HitTestFilterBehavior MyHitTestFilter(DependencyObject dependencyObject)
        {
            // This check is done because the VisualHit of the CustomHitTestResult must implement
            // the IHitTest interface. The DrawingImage and Shading objects are FrameworkElements
            // and we want to skip them, but not their children.
            if (!(dependencyObject is IHitTest))
                return HitTestFilterBehavior.ContinueSkipSelf;

            // DrawingVisuals are tested themselves, without their children.
            if (dependencyObject is DrawingVisualBase)
                return HitTestFilterBehavior.ContinueSkipChildren;

            return HitTestFilterBehavior.Continue;
        }
        #endregion

        #region Internal Methods
        internal virtual void CreateContextMenu_GKS(ContextMenu contextMenu, DrawingVisualBase drawingVisualBase)
        {
        }

        internal virtual void CreateContextMenu_NLS(ContextMenu contextMenu, DrawingVisualBase drawingVisualBase)
        {
        }

        internal bool IsCurrentActionedSingleShapePanel(SingleShapeVisualHostBase? singleShapeVisualHostBase)
        {
            // True only while a two-step action is in progress and the given host is the one where
            // it started.
            return IsActive && singleShapeVisualHostBase != null && singleShapeVisualHostBase.Equals(CurrentActionedSingleShapeVisualHost);
        }

        protected virtual DependencyObject? GetIndividualHitTestResultObject(DrawingVisualBase? skipDrawingVisualBase)
        {
            // Remove by geometry hit test skip check to add accuracy,
            // because some times marker geometry hit test may cover the shaping line geometry
            // For example, front marker which is up above the line can cover the line geometry.
            CustomHitTestResultList.Remove(skipDrawingVisualBase);

            // Priority of Anchor > OriginMarker > IHitTest items
            return CustomHitTestResultList.OfType<Anchor>().FirstOrDefault() as DependencyObject ??
                   CustomHitTestResultList.OfType<OriginShapeMark>().FirstOrDefault() ??
                   CustomHitTestResultList.FirstOrDefault();
        }

        /// <summary>
        /// If single shape visual host is not provided, null is returned.
        /// </summary>
        /// <param name="singleShapeVisualHostBase">The single shape visual host base.</param>
        /// <param name="currentMousePosition">The current mouse position relative to the GKS visual host.</param>
        /// <param name="skipDrawingVisual">The drawing visual should be skipped during hit test.</param>
        /// <returns>
        /// The drawing visual view model or null.
        /// </returns>
        protected virtual DrawingVisualViewModeled? HitTestAndHighlightingNew(SingleShapeVisualHostBase? singleShapeVisualHostBase,
            Point currentMousePosition,
            DrawingVisualBase? skipDrawingVisual = null)
        {
            if (singleShapeVisualHostBase == null)
                return null;

            // Very important: refresh the CustomHitTestResultList,
            // otherwise since VisualTreeHelper.HitTest is called multiple (cause for multiple result presented)
            // times for the same mouse position, which can cause wrong action.
            CustomHitTestResultList = new List<DependencyObject>();

            // Hittest within 1mm distance from current mouse position
            Point hitTestRadiusPoint = CalculateHitTestRadiusPoint();
            EllipseGeometry ellipseGeometry = UserControls.ShapeShared.Helpers.GeometryHelpers.GetEllipseGeometry(currentMousePosition, hitTestRadiusPoint, true);

            VisualTreeHelper.HitTest(singleShapeVisualHostBase,
                                     MyHitTestFilter,
                                     CustomHitTestResultCallback,
                                     new GeometryHitTestParameters(ellipseGeometry));


            DependencyObject? individualHitTestResultObject = GetIndividualHitTestResultObject(skipDrawingVisual);

            // Nothing suitable was hit, so the stale highlight and tooltip are cleared and null is
            // returned.
            if (individualHitTestResultObject is not IHitTest)
            {
                singleShapeVisualHostBase.ResetHighLightingAndTooltip();
                return null;
            }

            if (individualHitTestResultObject is not DrawingVisualBase drawingVisualBase)
                return null;

            // Only do the following process here when the drawing visual is not null
            // otherwise, when clicking the area out of the shapeline, it will trigger HitTestReset (drawingVisualOutput == null),
            // Then next time when doing hit test by triggering MouseMove on the same shapeline panel,
            // it cannot recognize the drawing visual from base visual, therefore, it doesn't perform highlight, 
            // which causes the action on the highlight has been broken.
            if (singleShapeVisualHostBase.DrawingVisualUnderMouse == drawingVisualBase)
                return drawingVisualBase as DrawingVisualViewModeled;

            singleShapeVisualHostBase.ResetHighLightingAndTooltip();

            // Tooltips are not shown for drawing echoes or for the body contour. For any other
            // visual the tooltip still opens, even when the visual is then rejected as a
            // non-target below.
            if (!drawingVisualBase.DrawingVisualState.IsDrawingEcho && drawingVisualBase is not BodyContour)
            {
                drawingVisualBase.InitScreenTip(singleShapeVisualHostBase.DrawingVisualToolTip);
                singleShapeVisualHostBase.DrawingVisualToolTip.IsOpen = true;
            }

            // Apart from PointerDrawingTool and UrbanDrawingTool, tools only highlight visuals
            // marked as targets. For a non-target, DrawingVisualUnderMouse is not set, so a click
            // on it finds nothing.
            if (this is not PointerDrawingTool && this is not UrbanDrawingTool && !drawingVisualBase.DrawingVisualState.IsTarget)
                return null;

            // Cache the successfully hit drawing visual for the next processing (i.e. Display tooltip)
            singleShapeVisualHostBase.DrawingVisualUnderMouse = drawingVisualBase;

            // We need to refresh the style of IsMouseOver since we start by ignoring
            // IHitTest DrawingVisuals in the hit test process and only consider hit
            // test results that implement IHitTest.
            drawingVisualBase.DrawingVisualState.IsMouseOver = true;

            return drawingVisualBase as DrawingVisualViewModeled;
        }
        #endregion

        #region Virtual Methods
        internal virtual void OnMouseLeftButtonDownFromHost(SingleShapeVisualHostBase singleShapeVisualHost, MouseButtonEventArgs e)
        {
        }

        internal virtual void OnMouseLeftButtonUpFromHost(SingleShapeVisualHostBase singleShapeVisualHostBase, MouseButtonEventArgs e)
        {
        }

        internal virtual void OnMouseMoveFromHost(SingleShapeVisualHostBase singleShapeVisualHostBase, MouseEventArgs e)
        {
            Point mouseCurrentPosition = e.GetPosition(singleShapeVisualHostBase);

            // We need to process isMouseOver in this method because _previousDrawingVisualOnHitTestResult may
            // not hit test returns. For example adding a tag region when the cursor is not hit test on StoneWall then hit test on StoneWall
            // we need to remove isMouseOver from StoneWall.
            HitTestAndHighlightingNew(singleShapeVisualHostBase, mouseCurrentPosition);
            // The move is marked handled so it does not bubble further up the visual tree.
            e.Handled = true;
        }

        internal virtual void OnMouseRightButtonDownFromHost(SingleShapeVisualHostBase singleShapeVisualHostBase, MouseButtonEventArgs e)
        {
        }

        internal virtual void OnMouseRightButtonUpFromHost(SingleShapeVisualHostBase singleShapeVisualHostBase, MouseButtonEventArgs e)
        {
        }

        internal virtual void RefreshDrawingTargets()
        {
            Reset();
        }

        internal virtual void Reset()
        {
            IsActive = false;
            CurrentActionedSingleShapeVisualHost = null;
            GksViewViewModelBase.NotificationHeaderMessage = null;
            GksViewViewModelBase.NotificationDescriptionMessage = null;
        }

        #endregion

        public double ZoomValue { get; set; }
        internal ISelectionService SelectionService => DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService;
    }
}
