/*
 * Adorner over a panel of mixed items that handles click selection and rubber-band selection. A
 * mouse down on an item selects it, and with Ctrl it adds the item. A left press on empty space
 * starts a rectangle instead. Mouse moves then draw the rectangle and hit-test the panel with it,
 * and every MixedItemBorder the rectangle meets becomes the selection, handed to an
 * InversionSelectionService when Ctrl is held. Left button up releases capture and empties the
 * rectangle. The view model is read once from the adorned element's DataContext in the
 * constructor.
 */
using Phx.Components.Business.Appearance;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.GksViews.Common.Extensions;
using Phx.Components.UI.GksViews.Common.FrameworkElements;
using Phx.Components.UI.GksViews.Common.Selection;
using Phx.Components.UI.GksViews.Common.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Phx.Components.UI.GksViews.Common.Adorners
{
    internal class MixedItemSelectionAdorner : Adorner
    {
        /// <summary>
        /// Translucent highlight fill for the rubber-band rectangle.
        /// </summary>
        private readonly Brush fillBrush;
        /// <summary>
        /// Filled by CustomHitTestResultCallback during a single hit test and cleared before the
        /// next one.
        /// </summary>
        private readonly IList<DependencyObject> customHitTestResultList = new List<DependencyObject>();
        /// <summary>
        /// Corner of the rectangle in adorned-element coordinates. It is reset to (0,0) on release,
        /// together with startPoint.
        /// </summary>
        private Point currentpoint = new Point();
        private GksViewViewModelBase? gksViewViewModelBase;
        /// <summary>
        /// Rebuilt on every mouse down from the current mixed items, and used only for Ctrl
        /// rubber-band drags.
        /// </summary>
        private InversionSelectionService? inversionSelectionService;
        /// <summary>
        /// True only between a left press on empty space and the next left button up. It gates
        /// OnMouseMove.
        /// </summary>
        private bool rubberBandActive;
        private Point startPoint = new Point();

        internal MixedItemSelectionAdorner(UIElement adornedElement, double zoom = 1.0)
            : base(adornedElement)
        {
            this.ZoomValue = zoom;
            // The adorner is not hit-testable, so input goes to the adorned element, whose events
            // this adorner subscribes to.
            this.IsHitTestVisible = false;
            fillBrush =
                new SolidColorBrush(SystemColors.HighlightColor)
                    { Opacity = .2 };
            // If the element is not a FrameworkElement, or its DataContext is not a
            // GksViewViewModelBase, the view model stays null.
            this.GetViewModelFromAdornedElement(adornedElement);
            this.ActivateAdorner();
        }

        internal double ZoomValue { get; set; }

        /// <summary>
        /// Handlers are attached to the adorned element, not to the adorner. DeactivateAdorner
        /// removes the same three handlers.
        /// </summary>
        internal void ActivateAdorner()
        {
            this.AdornedElement.MouseMove += this.OnMouseMove;
            this.AdornedElement.PreviewMouseDown += this.OnPreviewMouseDown;
            this.AdornedElement.PreviewMouseLeftButtonUp += this.OnPreviewMouseLeftButtonUp;
        }

        internal void DeactivateAdorner()
        {
            this.AdornedElement.MouseMove -= this.OnMouseMove;
            this.AdornedElement.PreviewMouseDown -= this.OnPreviewMouseDown;
            this.AdornedElement.PreviewMouseLeftButtonUp -= this.OnPreviewMouseLeftButtonUp;
        }

        /// <summary>
        /// Collects only MixedItemBorder hits whose geometry intersects, contains or lies inside
        /// the rectangle. Other visuals are passed over. A border hit with any other detail stops
        /// the whole hit test.
        /// </summary>
        protected HitTestResultBehavior CustomHitTestResultCallback(HitTestResult result)
        {
            if (result.VisualHit is not MixedItemBorder)
            {
                return HitTestResultBehavior.Continue;
            }

            // The cast holds because OnMouseMove runs the hit test with GeometryHitTestParameters,
            // which produces geometry results.
            var hitResult = (GeometryHitTestResult)result;
            IntersectionDetail intersectionDetail = hitResult.IntersectionDetail;
            switch (intersectionDetail)
            {
                case IntersectionDetail.FullyContains:
                case IntersectionDetail.Intersects:
                case IntersectionDetail.FullyInside:
                    this.customHitTestResultList.Add(result.VisualHit);
                    return HitTestResultBehavior.Continue;

                default:
                    return HitTestResultBehavior.Stop;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Rect built from two points contains both corners, so dragging up or to the left also
            // gives a valid rectangle.
            var rectangle = new Rect(this.startPoint, this.currentpoint);
            drawingContext.DrawGeometry(
                this.fillBrush,
                new Pen(SystemColors.HighlightBrush, .8 / this.ZoomValue),
                new RectangleGeometry(rectangle));
            base.OnRender(drawingContext);
        }

        private void GetViewModelFromAdornedElement(UIElement adornedElement)
        {
            if (adornedElement is not FrameworkElement adorned)
            {
                return;
            }

            this.gksViewViewModelBase = adorned.DataContext as GksViewViewModelBase;
        }

        private void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Runs on every left button up, whether or not a rubber band was active.
            this.DisposeRubberBand();
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // While Space is held, the press is ignored entirely and no selection changes.
            if (Keyboard.IsKeyDown(Key.Space))
            {
                return;
            }

            if (sender is not FrameworkElement frameworkElement)
            {
                return;
            }

            // Rebuilt on every press, before the item check, so a following Ctrl drag starts from
            // the selection as it is now.
            this.inversionSelectionService =
                new InversionSelectionService(
                    this.gksViewViewModelBase!.MixedItemSelectionService,
                    this.gksViewViewModelBase.MixedItems.OfType<ISelectable>());

            // A press on an item only updates the selection, for any mouse button, and never
            // starts a rubber band.
            ISelectable? selectableItem = this.GetSelectableItemUnderMousePosition();
            if (selectableItem is not null)
            {
                this.CheckMultiSelectionMode(selectableItem);
                return;
            }

            if (e.ChangedButton == MouseButton.Left)
            {
                Point mousePos = e.GetPosition(frameworkElement);
                this.startPoint = mousePos;
                this.rubberBandActive = true;

                // Without Ctrl, starting a rubber band clears both the mixed item selection and
                // the single shape part selection.
                if (Keyboard.Modifiers != ModifierKeys.Control)
                {
                    this.gksViewViewModelBase.MixedItemSelectionService.ClearSelection();
                    this.gksViewViewModelBase.ClearSingleShapePartSelection();
                }
            }
        }

        private void CheckMultiSelectionMode(ISelectable? selectableItem)
        {
            if (this.gksViewViewModelBase == null || selectableItem is null)
            {
                return;
            }

            // Only Ctrl alone counts: an unselected item is added, and a selected one is left as
            // it is. Any other modifier state, including Ctrl+Shift, replaces the selection with
            // this item.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (selectableItem.IsSelected == false)
                {
                    this.gksViewViewModelBase.MixedItemSelectionService.AddToSelection(selectableItem);
                }

                return;
            }

            this.gksViewViewModelBase.MixedItemSelectionService.SelectItem(selectableItem);
        }

        private ISelectable? GetSelectableItemUnderMousePosition()
        {
            // The cast requires the adorned element to be a Panel. The first child under the mouse
            // is taken, and its DataContext is returned if it implements ISelectable, otherwise
            // null.
            return ((Panel)this.AdornedElement).GetFrameworkElementChildsWhereMouseIsOver().FirstOrDefault()
                ?.DataContext as ISelectable;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Does nothing unless the left button is held during an active rubber band.
            if (e.LeftButton != MouseButtonState.Pressed || !this.rubberBandActive)
            {
                return;
            }

            // Capture keeps move events arriving after the pointer leaves the element.
            // DisposeRubberBand releases it.
            Mouse.Capture(this.AdornedElement);
            this.currentpoint = Mouse.GetPosition(this.AdornedElement);
            // Capture and currentpoint are updated before this check, but a non-panel element gets
            // no redraw and no selection update.
            if (this.AdornedElement is not Panel panel)
            {
                return;
            }

            this.InvalidateVisual();
            // Hits from the previous move are dropped, so the selection reflects only the current
            // rectangle.
            this.customHitTestResultList.Clear();
            var geometry = new RectangleGeometry(new Rect(this.startPoint, this.currentpoint));
            VisualTreeHelper.HitTest(
                panel,
                this.MyHitTestFilter,
                this.CustomHitTestResultCallback,
                new GeometryHitTestParameters(geometry));

            // Each hit border is mapped to its DataContext, and only ISelectable contexts are
            // kept.
            List<ISelectable> selectedItems =
                this.customHitTestResultList.OfType<MixedItemBorder>().Select(item => item.DataContext)
                    .OfType<ISelectable>().ToList();

            SelectionService selectionService = this.gksViewViewModelBase!.MixedItemSelectionService;

            // With Ctrl, the hits go to the inversion service built on mouse down. Otherwise the
            // selection is replaced with exactly these hits, recomputed on every move.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                this.inversionSelectionService!.SelectItem(selectedItems);
            }
            else
            {
                selectionService.ClearSelection();
                selectionService.AddToSelection(selectedItems);
            }
        }

        private HitTestFilterBehavior MyHitTestFilter(DependencyObject o)
        {
            // Borders are tested themselves but their children are skipped, so each item is found
            // once, through its border. The exact type comparison excludes subclasses of
            // MixedItemBorder.
            if (o.GetType() == typeof(MixedItemBorder))
            {
                return HitTestFilterBehavior.ContinueSkipChildren;
            }

            return HitTestFilterBehavior.Continue;
        }

        private void DisposeRubberBand()
        {
            // Resetting both corners to (0,0) makes OnRender draw an empty rectangle after the
            // redraw.
            this.currentpoint = new Point();
            this.startPoint = new Point();
            if (this.AdornedElement.IsMouseCaptured)
            {
                this.AdornedElement.ReleaseMouseCapture();
            }

            this.InvalidateVisual();
            this.rubberBandActive = false;
        }
    }
}
