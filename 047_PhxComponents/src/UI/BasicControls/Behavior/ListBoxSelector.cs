/*
 * Adds rubber-band (drag rectangle) selection to a WPF ListBox through the attached Enabled
 * property, keeping one ListBoxSelector per enabled list box in a static dictionary. Once the list
 * box's ScrollContentPresenter is found, a left press in empty space (or on an item when
 * StartOnItemEnabled is set) is remembered, and the first following mouse move captures the mouse
 * and starts the band at the press point. Each captured move updates the end point, lets
 * AutoScroller scroll when the pointer leaves the content, redraws SelectionAdorner and asks
 * ItemsControlSelector to select the containers the rectangle touches. Scrolling during a drag
 * comes back through OffsetChanged, so the band's start point and the last covered area stay
 * pinned to the content. Releasing the button drops capture and hides the band.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.BasicControls.Behavior
{
    /// <summary>
    /// Instances are created only by IsEnabledChangedCallback, because the constructor is private,
    /// and each one stays referenced from attachedControls until Enabled is set back to false.
    /// </summary>
    public sealed class ListBoxSelector
    {
        /// <summary>
        /// Identifies the Enabled attached property.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.RegisterAttached("Enabled", typeof(bool), typeof(ListBoxSelector),
                new UIPropertyMetadata(false, IsEnabledChangedCallback));

        /// <summary>
        /// Identifies the NoItemScrolling attached property.
        /// </summary>
        public static readonly DependencyProperty NoItemScrollingProperty =
            DependencyProperty.RegisterAttached("NoItemScrolling", typeof(bool), typeof(ListBoxSelector),
                new PropertyMetadata(false));

        /// <summary>
        /// When true, a press that lands on a ListBoxItem may also start a band; when false, the
        /// default, presses on items are left to the list box's own click handling. It is read from
        /// the nearest ListBox ancestor of the hit element.
        /// </summary>
        public static readonly DependencyProperty StartOnItemEnabledProperty =
            DependencyProperty.RegisterAttached("StartOnItemEnabled", typeof(bool), typeof(ListBoxSelector),
                new PropertyMetadata(false));

        /// <summary>
        /// Lets the disable path find the selector to unregister; Enabled only calls back when its
        /// value actually changes, so a list box is normally added once.
        /// </summary>
        private static readonly Dictionary<ListBox, ListBoxSelector> attachedControls = new Dictionary<ListBox, ListBoxSelector>();

        private readonly ListBox listBox;

        private AutoScroller autoScroller;
        /// <summary>
        /// Current pointer position in scroll-content coordinates, refreshed on every captured
        /// move.
        /// </summary>
        private Point end;
        /// <summary>
        /// The press that may begin a band, kept until the next mouse move or button release; null
        /// means no band is pending.
        /// </summary>
        private MouseButtonEventArgs leftButtonDownEventArgs;
        /// <summary>
        /// True from a successful capture in OnMouseMove until the button is released; it gates
        /// every band update.
        /// </summary>
        private bool isMouseCaptured;
        private ScrollContentPresenter scrollContent;
        private SelectionAdorner selectionRect;
        private ItemsControlSelector selector;
        /// <summary>
        /// Band origin in scroll-content coordinates at the moment the drag began;
        /// AutoScroller.TranslatePoint shifts it by the distance scrolled since then before it is
        /// used.
        /// </summary>
        private Point start;

        /// <summary>
        /// The ScrollContentPresenter only exists once the template is applied, so registration
        /// happens now if the list box is loaded, otherwise on Loaded.
        /// </summary>
        private ListBoxSelector(ListBox listBox)
        {
            this.listBox = listBox;
            if (this.listBox.IsLoaded)
            {
                this.Register();
            }
            else
            {
                this.listBox.Loaded += this.OnListBoxLoaded;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the drag-select logic is enabled on the given list box.
        /// </summary>
        /// <param name="obj">The list box to check.</param>
        /// <returns><c>True</c> if the drag-select logic is enabled.</returns>
        public static bool GetEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnabledProperty);
        }

        /// <summary>
        /// When true, AutoScroller uses the raw ScrollChanged deltas instead of converting
        /// item-based offsets into pixels.
        /// </summary>
        public static bool GetNoItemScrolling(UIElement element)
        {
            return (bool)element.GetValue(NoItemScrollingProperty);
        }


        public static bool GetStartOnItemEnabled(UIElement element)
        {
            return (bool)element.GetValue(StartOnItemEnabledProperty);
        }

        /// <summary>
        /// Sets a value indicating whether the drag-select logic is enabled.
        /// </summary>
        /// <param name="obj">The list box to modify.</param>
        /// <param name="value">The new value.</param>
        public static void SetEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(EnabledProperty, value);
        }

        public static void SetNoItemScrolling(UIElement element, bool value)
        {
            element.SetValue(NoItemScrollingProperty, value);
        }

        public static void SetStartOnItemEnabled(UIElement element, bool value)
        {
            element.SetValue(StartOnItemEnabledProperty, value);
        }

        /// <summary>
        /// Callback that is called when Enabled is changed on a list box.
        /// </summary>
        /// <param name="d">The list box.</param>
        /// <param name="e">The event data.</param>
        private static void IsEnabledChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only ListBox targets are acted on; on any other element the value is stored and
            // nothing else happens.
            if (d is ListBox listBox)
            {
                if ((bool)e.NewValue)
                {
                    // Automatically set SelectionMode to 'Extended'.
                    if (listBox.SelectionMode == SelectionMode.Single)
                    {
                        // In Single mode selecting one item deselects the previous one, so a band
                        // could never keep several items selected; Multiple and Extended are left
                        // as they are.
                        listBox.SelectionMode = SelectionMode.Extended;
                    }

                    attachedControls.Add(listBox, new ListBoxSelector(listBox));
                }
                else
                {
                    ListBoxSelector rubberBandedListBox;
                    // Disabling a list box that has no entry is ignored.
                    if (attachedControls.TryGetValue(listBox, out rubberBandedListBox))
                    {
                        attachedControls.Remove(listBox);
                        rubberBandedListBox.UnRegister();
                    }
                }
            }
        }

        private void OnListBoxLoaded(object sender, EventArgs e)
        {
            if (this.Register())
            {
                // The handler is removed only after the presenter was found; if the template had
                // not produced one yet, it stays and retries on the next Loaded.
                this.listBox.Loaded -= this.OnListBoxLoaded;
            }
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.isMouseCaptured)
            {
                this.isMouseCaptured = false;
                this.scrollContent.ReleaseMouseCapture();
                this.StopSelection();
            }

            // Clearing the pending press here also cancels a band when the button is released
            // without any move in between, so a plain click never starts one.
            this.leftButtonDownEventArgs = null;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // The first move after a qualifying press decides whether a band starts; the stored
            // args are cleared first so this runs once per press.
            if (this.leftButtonDownEventArgs != null)
            {
                var args = this.leftButtonDownEventArgs;
                this.leftButtonDownEventArgs = null;

                // Try to capture mouse for rubber band selection. If
                // mouse capture succeeded, we can safely start the selection.
                // That's the case if the list box does not use VirtualizingPanel, or
                // the mouse is down above a list box item.
                this.isMouseCaptured = this.TryCaptureMouse(args);
                // The band starts at the press point rather than at this move's position, so the
                // distance already dragged is included.
                var start = args.GetPosition(this.scrollContent);
                if (this.isMouseCaptured)
                {
                    this.StartSelection(start);
                }
            }

            // Also runs on the move that just started the band, so the rectangle immediately spans
            // from the press to the current point.
            if (this.isMouseCaptured)
            {
                this.end = e.GetPosition(this.scrollContent);
                // AutoScroller scrolls one line at once if the pointer is outside the content and
                // keeps repeating on its timer.
                this.autoScroller.Update(this.end);
                this.UpdateSelection();
            }
        }

        private void OnOffsetChanged(object sender, OffsetChangedEventArgs e)
        {
            // Moves the previously covered area with the content, then recomputes the band with
            // the translated start point.
            this.selector.Scroll(e.HorizontalChange, e.VerticalChange);
            this.UpdateSelection();
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any earlier pending press is dropped, so only this press can start a band.
            this.leftButtonDownEventArgs = null;

            // Test if the mouse is down inside the scroll content.
            var point = e.GetPosition(this.scrollContent);
            // The upper bounds are exclusive: a press with X equal to ActualWidth counts as
            // outside and prepares nothing.
            if (point.X >= 0 && point.X < this.scrollContent.ActualWidth &&
                point.Y >= 0 && point.Y < this.scrollContent.ActualHeight)
            {
                // Test if a list box item is hit.
                var element = e.OriginalSource as UIElement;
                // OriginalSource may be a content element that is not a UIElement, such as a Run,
                // and then no band is prepared.
                if (element != null)
                {
                    var itemContainer = VisualHelperClass.FindAncestor<ListBoxItem>(element);
                    var startOnItemEnabled = false;

                    var item = VisualHelperClass.FindAncestor<ListBox>(element);
                    if (item != null)
                    {
                        startOnItemEnabled = (bool)item.GetValue(StartOnItemEnabledProperty);
                    }
                    
                    // Empty space always qualifies; an item qualifies only when its ListBox has
                    // StartOnItemEnabled set.
                    if (itemContainer == null || startOnItemEnabled)
                    {
                        this.leftButtonDownEventArgs = e;
                    }
                }
            }
        }

        private bool Register()
        {
            // Registration succeeds only when VisualHelperClass finds a ScrollContentPresenter;
            // everything below depends on it.
            this.scrollContent = VisualHelperClass.FindNearestChild<ScrollContentPresenter>(listBox);

            if (this.scrollContent != null)
            {
                this.autoScroller = new AutoScroller(this.listBox);
                this.autoScroller.OffsetChanged += this.OnOffsetChanged;

                this.selectionRect = new SelectionAdorner(this.scrollContent);
                // The adorner sits over the presenter, so SelectionArea is given in presenter
                // coordinates.
                this.scrollContent.AdornerLayer.Add(this.selectionRect);

                this.selector = new ItemsControlSelector(this.listBox);

                // PreviewMouseLeftButtonDown because want to test, if we hit a list box item.
                this.listBox.PreviewMouseLeftButtonDown += this.OnPreviewMouseLeftButtonDown;
                this.listBox.MouseLeftButtonUp += this.OnMouseLeftButtonUp;
                this.listBox.MouseMove += this.OnMouseMove;
            }

            return this.scrollContent != null;
        }

        private void StartSelection(Point location)
        {
            this.listBox.Focus();
            this.start = location;
            this.end = location;

            // Without Ctrl or Shift a new band replaces the selection; with either held, items
            // selected outside the band stay selected, because ItemsControlSelector only deselects
            // items it covered earlier.
            if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) == 0 &&
                (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Shift) == 0)
            {
                this.listBox.SelectedItems.Clear();
            }

            // Reset must come before the first UpdateSelection so the previous drag's area cannot
            // deselect anything in this one.
            this.selector.Reset();
            this.UpdateSelection();

            // Switching AutoScroller on also zeroes its accumulated offset, so the start point's
            // translation begins fresh for this drag.
            this.selectionRect.IsEnabled = true;
            this.autoScroller.IsEnabled = true;
        }

        private void StopSelection()
        {
            // Disabling the adorner makes its next render draw nothing, and disabling AutoScroller
            // stops its repeat timer.
            this.selectionRect.IsEnabled = false;
            this.autoScroller.IsEnabled = false;
        }

        private bool TryCaptureMouse(MouseButtonEventArgs e)
        {
            // Here's the basic idea:
            // We press the mouse down in an empty area of our ItemsControl
            // and drag. We then capture the mouse and do our own stuff.
            var point = e.GetPosition(this.scrollContent);
            // InputHitTest yields null when nothing hit-testable is under the point; then the
            // mouse is captured directly at the end.
            var hitTest = this.scrollContent.InputHitTest(point) as UIElement;

            // When the clicked area is in an item, the situation is a
            // little more complex. Many ItemsControl's don't have their own
            // Mouse-processing, instead they gather this information by
            // subscribing to all the Item's MouseDown events. Therefore we
            // have to fire a fake MouseDown event to let the ItemsControl's
            // Items do their thing. Then we check if the ItemsControl has
            // captured the mouse because one of the Items has done some
            // processing (e.g. selection or drag-n-drop). If an item has
            // captured the mouse, we release it again and decide how we
            // should proceed.
            if (hitTest != null)
            {
                var fakeArgs = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left, e.StylusDevice)
                {
                    RoutedEvent = Mouse.MouseDownEvent,
                    Source = e.Source
                };

                // RaiseEvent runs the handlers of the hit element and its ancestors synchronously,
                // so their capture is visible to the check below.
                hitTest.RaiseEvent(fakeArgs);

                var startOnItemEnabled = false;
                var item = VisualHelperClass.FindAncestor<ListBox>(hitTest);
                if (item != null)
                {
                    startOnItemEnabled = (bool)item.GetValue(StartOnItemEnabledProperty);
                }

                // A band continues only if the list box itself holds capture after the fake press;
                // any other owner, or none, returns false.
                if (Mouse.Captured != this.listBox)
                {
                    return false;
                }

                // This can be the case if the user has clicked on an item, but missed
                // exactly on the item.
                var itemContainer = VisualHelperClass.FindAncestor<ListBoxItem>(hitTest);
                if (itemContainer != null && !startOnItemEnabled)
                {
                    return false;
                }
            }

            // The presenter lies inside the list box, so captured moves and the release still
            // bubble to the handlers attached to listBox, even when the pointer is outside it.
            return this.scrollContent.CaptureMouse();
        }

        private void UnRegister()
        {
            // The Loaded handler is removed even if Register never succeeded, which ends any
            // retries.
            this.listBox.Loaded -= this.OnListBoxLoaded;
            if (this.scrollContent == null)
            {
                return;
            }

            // Ends a band in progress before its mouse handlers are removed.
            this.StopSelection();

            this.listBox.PreviewMouseLeftButtonDown -= this.OnPreviewMouseLeftButtonDown;
            this.listBox.MouseLeftButtonUp          -= this.OnMouseLeftButtonUp;
            this.listBox.MouseMove                  -= this.OnMouseMove;

            this.autoScroller.UnRegister();
        }

        private void UpdateSelection()
        {
            // Subtracting the scrolled distance keeps the start on the same content spot: start
            // (20, 150) after scrolling 60 pixels down becomes (20, 90).
            var startRelativeToContent = this.autoScroller.TranslatePoint(this.start);
            // Min and Max normalise the corners so dragging up or left still gives a valid
            // rectangle: start (20, 90) and end (5, 200) give top-left (5, 90) and bottom-right
            // (20, 200).
            var rectTopLeft = new Point(Math.Min(startRelativeToContent.X, this.end.X), Math.Min(startRelativeToContent.Y, this.end.Y));
            var rectBottomRight = new Point(Math.Max(startRelativeToContent.X, this.end.X), Math.Max(startRelativeToContent.Y, this.end.Y));
            var elementRect = new Rect(rectTopLeft, rectBottomRight);
            this.selectionRect.SelectionArea = elementRect;

            // ItemsControlSelector measures item bounds relative to the list box, so the area is
            // converted from presenter to list box coordinates.
            var viewTopLeft = this.scrollContent.TranslatePoint(rectTopLeft, this.listBox);
            var viewBottomRight = this.scrollContent.TranslatePoint(rectBottomRight, this.listBox);
            var viewRect = new Rect(viewTopLeft, viewBottomRight);
            this.selector.UpdateSelection(viewRect);
        }
        
        
        
        // This control encapsulates the rendering of our selection rect.
        // Since it's a Adorner, it is part of the AdornerLayer, that is
        // always render above whatever ScrollContentPresenter is displaying.
        private sealed class SelectionAdorner : Adorner
        {
            private Rect selectionRect;

            public SelectionAdorner(UIElement parent)
                : base(parent)
            {
                // Excluded from hit testing so the band never intercepts the presses and moves it
                // depends on.
                this.IsHitTestVisible = false;

                
                // Visibility is decided in OnRender from IsEnabled, so each change of IsEnabled
                // must trigger a redraw.
                this.IsEnabledChanged += (s, e) => this.InvalidateVisual();

            }

            public Rect SelectionArea
            {
                set
                {
                    this.selectionRect = value;
                    this.InvalidateVisual();
                }

                get
                {
                    return this.selectionRect;
                }
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                base.OnRender(drawingContext);

                // Nothing is drawn while disabled, which is how the band disappears after release.
                if (this.IsEnabled)
                {
                    // The guideline that moves the edges of the rect to the nearest pixel border.
                    // This does not prevent antialiasing from blurring a border, but enough to make it a
                    // little more pleasing to the eyes. I don't know, what MS changed in Windows Vista that
                    // broke this rect drawing, but the changes caused it to be much more unreliable
                    // (in the sense for looking very different on every system it was running on with
                    // every change in window size or location).
                    var guidelineX = new[] { this.SelectionArea.Left + 0.5, this.SelectionArea.Right + 0.5 };
                    var guidelineY = new[] { this.SelectionArea.Top + 0.5, this.SelectionArea.Bottom + 0.5 };
                    drawingContext.PushGuidelineSet(new GuidelineSet(guidelineX, guidelineY));

                    var baseColor = Color.FromRgb(53 , 120 , 148);
                    var brush = new SolidColorBrush(baseColor);
                    brush.Opacity = 0.4;
                    // A new frozen brush is built on each render and serves both the fill and the
                    // 1-unit outline at 40% opacity.
                    brush.Freeze();

                    drawingContext.DrawRectangle(brush, new Pen(brush, 1), this.SelectionArea);
                }
            }
        }

        /// <summary>
        /// Scrolls the ScrollViewer one line at a time while the pointer is outside the content,
        /// repeating on a timer, and totals the pixel distance scrolled while enabled so points
        /// recorded earlier can be shifted.
        /// </summary>
        private sealed class AutoScroller
        {
            private readonly ItemsControl itemsControl;
            private readonly ScrollContentPresenter scrollContent;
            private readonly ScrollViewer scrollViewer;
            /// <summary>
            /// Repeat timer; it keeps running only while the last PerformScroll actually scrolled.
            /// </summary>
            private readonly System.Windows.Threading.DispatcherTimer autoScroll = new System.Windows.Threading.DispatcherTimer();

            private bool isEnabled;
            private Point mouse;
            /// <summary>
            /// Horizontal and vertical scroll in pixels since IsEnabled last changed.
            /// </summary>
            private Point offset;

            /// <summary>
            /// With a null argument nothing is wired up and the viewer, presenter and timer handler
            /// stay unset.
            /// </summary>
            public AutoScroller(ItemsControl? itemsControl)
            {
                if (itemsControl != null)
                {
                    this.itemsControl = itemsControl;
                    this.scrollViewer = VisualHelperClass.FindNearestChild<ScrollViewer>(this.itemsControl);
                    this.scrollViewer.ScrollChanged += this.OnScrollChanged;
                    this.scrollContent = VisualHelperClass.FindNearestChild<ScrollContentPresenter>(this.scrollViewer);

                    this.autoScroll.Tick += (s, e) => this.PerformScroll();
                    // The repeat interval follows the system keyboard repeat speed.
                    this.autoScroll.Interval = TimeSpan.FromMilliseconds(GetRepeatRate());
                }
            }

            public event EventHandler<OffsetChangedEventArgs> OffsetChanged;

            public bool IsEnabled
            {
                get { return this.isEnabled; }
                set
                {
                    if (this.isEnabled != value)
                    {
                        this.isEnabled = value;
                        // Any change of state, on or off, stops the timer and clears the
                        // accumulated offset.
                        this.autoScroll.IsEnabled = false;
                        this.offset = default(Point);
                    }
                }
            }

            /// <summary>
            /// Maps a point recorded before scrolling to where that content spot is now: (x -
            /// offset.X, y - offset.Y).
            /// </summary>
            public Point TranslatePoint(Point point)
            {
                return new Point(point.X - this.offset.X, point.Y - this.offset.Y);
            }

            public void UnRegister()
            {
                this.scrollViewer.ScrollChanged -= this.OnScrollChanged;
            }

            public void Update(Point mouse)
            {
                this.mouse = mouse;
                // While the timer runs, its ticks do the scrolling and this call only stores the
                // position; otherwise one line is scrolled straight away.
                if (!this.autoScroll.IsEnabled)
                {
                    this.PerformScroll();
                }
            }

            private static int GetRepeatRate()
            {
                // SystemParameters.KeyboardSpeed runs from 0 to 31 and maps linearly from 400 ms
                // down to 33 ms: 0 gives 400, 31 gives 400 - 367 = 33, 15 gives 400 - (int)177.6 =
                // 223 ms.
                return 400 - (int)(SystemParameters.KeyboardSpeed * ((400 - 33) / 31.0));
            }

            /// <summary>
            /// Sums height plus vertical margins of the containers with indices from startIndex up
            /// to but not including endIndex; containers that are not generated add nothing. The
            /// loop uses !=, so both callers pass the smaller index first.
            /// </summary>
            private double CalculateOffset(int startIndex, int endIndex)
            {
                double offset = 0;
                for (int i = startIndex; i != endIndex; i++)
                {
                    var container = this.itemsControl.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                    if (container != null)
                    {
                        offset += container.ActualHeight;
                        offset += container.Margin.Top + container.Margin.Bottom;
                    }
                }

                return offset;
            }

            private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
            {
                // Scroll changes outside a drag are ignored, so the offset stays zero between
                // drags.
                if (this.IsEnabled)
                {
                    var horizontal = e.HorizontalChange;
                    var vertical = e.VerticalChange;

                    var noItemScrolling = false;
                    var listBox = VisualHelperClass.FindAncestor<ListBox>((FrameworkElement)sender);
                    if (listBox != null)
                    {
                        noItemScrolling = (bool)listBox.GetValue(ListBoxSelector.NoItemScrollingProperty);
                    }

                    // Scrolling an item only sets VeticalChange == 0, so fake a corrected offset.
                    if (this.scrollViewer.CanContentScroll && !noItemScrolling)
                    {
                        // Scrolling up.
                        if (e.VerticalChange < 0)
                        {
                            // With item-based scrolling the offsets count items, not pixels;
                            // scrolling up from item 5 to item 2 (change -3) sums the heights of
                            // items 2, 3 and 4 and negates the total.
                            var endIndex = (int)e.VerticalOffset;
                            var startIndex = (int)(e.VerticalOffset - e.VerticalChange);
                            vertical = -this.CalculateOffset(endIndex, startIndex);
                        }
                        else
                        {
                            // Scrolling down from item 2 to item 5 (change 3) sums the heights of
                            // items 2, 3 and 4; horizontal changes stay in pixels.
                            var startIndex = (int)(e.VerticalOffset - e.VerticalChange);
                            var endIndex = (int)e.VerticalOffset;
                            vertical = this.CalculateOffset(startIndex, endIndex);
                        }
                    }

                    this.offset.X += horizontal;
                    this.offset.Y += vertical;

                    var offsetChanged = this.OffsetChanged;
                    if (offsetChanged != null)
                    {
                        offsetChanged(this, new OffsetChangedEventArgs(horizontal, vertical));
                    }
                }
            }

            private void PerformScroll()
            {
                var scrolling = false;
                // Each axis is checked on its own, so a pointer beyond a corner scrolls one line
                // on both axes per call.
                if (this.mouse.X > this.scrollContent.ActualWidth)
                {
                    this.scrollViewer.LineRight();
                    scrolling = true;
                }
                else if (this.mouse.X < 0)
                {
                    this.scrollViewer.LineLeft();
                    scrolling = true;
                }

                if (this.mouse.Y > this.scrollContent.ActualHeight)
                {
                    this.scrollViewer.LineDown();
                    scrolling = true;
                }
                else if (this.mouse.Y < 0)
                {
                    this.scrollViewer.LineUp();
                    scrolling = true;
                }

                // The timer runs only while the pointer stays outside; the first tick with the
                // pointer back inside stops it.
                this.autoScroll.IsEnabled = scrolling;
            }
        }

        /// <summary>
        /// Selects the item containers whose bounds intersect the band and deselects those it had
        /// covered before but no longer does, leaving items outside both areas untouched.
        /// </summary>
        private sealed class ItemsControlSelector
        {
            private readonly ItemsControl itemsControl;

            /// <summary>
            /// Band area from the last update, in list box coordinates.
            /// </summary>
            private Rect previousArea;

            public ItemsControlSelector(ItemsControl itemsControl)
            {
                if (itemsControl == null)
                {
                    throw new ArgumentNullException("itemsControl");
                }

                this.itemsControl = itemsControl;
            }

            public void Reset()
            {
                // Sets the remembered area back to a zero-size rectangle at the origin.
                this.previousArea = default(Rect);
            }

            public void Scroll(double x, double y)
            {
                // Content scrolled by (x, y) moves items by (-x, -y) in list box coordinates, so
                // the old area moves with them.
                this.previousArea.Offset(-x, -y);
            }

            public void UpdateSelection(Rect area)
            {
                // Containers that are not generated, such as virtualised items, come back null and
                // are skipped.
                for (var i = this.itemsControl.Items.Count; i >= 0; i--)
                {
                    var element = this.itemsControl.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                    if (element != null)
                    {
                        // Item bounds in list box coordinates, matching the converted band area.
                        var point = element.TranslatePoint(default, this.itemsControl);
                        var bounds = new Rect(point.X, point.Y, element.ActualWidth, element.ActualHeight);
                        if (bounds.IntersectsWith(area))
                        {
                            if (!Selector.GetIsSelected(element))
                            {
                                Selector.SetIsSelected(element, true);
                            }
                        }
                        else if (bounds.IntersectsWith(this.previousArea))
                        {
                            // Only items covered by the previous area are deselected; items never
                            // covered keep their state, which preserves a Ctrl or Shift selection.
                            Selector.SetIsSelected(element, false);
                        }
                    }
                }

                this.previousArea = area;
            }
        }

        /// <summary>
        /// Immutable pair of pixel deltas from one ScrollChanged, with the vertical part already
        /// converted from items to pixels where that applies.
        /// </summary>
        private sealed class OffsetChangedEventArgs : EventArgs
        {
            private readonly double horizontal;

            private readonly double vertical;

            public OffsetChangedEventArgs(double horizontal, double vertical)
            {
                this.horizontal = horizontal;
                this.vertical = vertical;
            }

            public double HorizontalChange
            {
                get
                {
                    return this.horizontal;
                }
            }

            public double VerticalChange
            {
                get
                {
                    return this.vertical;
                }
            }
        }
    }
}
