using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using Phx.Components.Business;
using Phx.Components.Infrastructure.Win32Helper;
namespace Phx.Components.UI.BasicControls.Helpers.DragDrop
{
    /// <summary>
    /// This component enables drag and drop functionality. Handled
    /// drag effects are move, copy and link. This is handled by
    /// adding the following code to the UI element implementing
    /// you Drag and Droping.
    /// <code>
    /// void OnPreviewMouseMove(object sender, MouseEventArgs e)
    /// {
    ///     _dragDrop.HandlePreviewMouseMove(sender, e);
    /// }
    /// </code>
    /// </summary>
    public sealed class DragAndDrop
    {
        /// <summary>
        /// The element that DoDragDrop runs on and that QueryContinueDrag is subscribed to; the
        /// previewed element is passed per drag.
        /// </summary>
        private readonly UIElement sourceElement;
        private Window dragdropWindow;
        private object dragAndDropData;
        private IDataObject dataObject;
        private string dragAndDropDataFormat = string.Empty;

        public DragAndDrop(UIElement sourceElement)
        {
            this.sourceElement = sourceElement;
        }

        /// <summary>
        /// The caller must set this on mouse down in the same space that GetPosition(null) returns
        /// here, relative to the window root.
        /// </summary>
        public Point StartPoint { get; set; }

        /// <summary>
        /// The possibility to set more complex dataobjects. The data format from an arbitrary type object is lost, when GetData is called. Dropeffect is not ensured
        /// The abilitys of IPhxDataObject must be used instead
        /// </summary>
        public IDataObject ExtendedAccess
        {
            get => dataObject;
        }
        /// <summary>
        /// Sets the drag and drop data identified with the given format.
        /// </summary>
        /// <param name="format">Format of the drag and drop data.</param>
        /// <param name="value">Data object, reffering to a drag and drop operation.</param>
        public void DragAndDropData(string format, object value)
        {
            this.dragAndDropDataFormat = format;
            this.dragAndDropData = value;
        }
        /// <summary>
        /// Sets the drag and drop data identified with the given format.
        /// </summary>
        /// <param name="phxDataObject">object to implement dragdrop between Phoenix Apps</param>
        public void DragAndDropData(IPhxDataObject phxDataObject)
        {
            // Set data lives until the end of the next drag, because DestroyDragDropWindow clears
            // it afterward.
            this.dataObject = new DataObject(phxDataObject);
        }
        /// <summary>
        /// Handles PreviewMouseMove event.
        /// NOTE: Should be attached to ListView.PreviewMouseMove event.
        /// </summary>
        public void HandlePreviewMouseMove(object sender, MouseEventArgs e, DragDropEffects effect = DragDropEffects.Move | DragDropEffects.Copy | DragDropEffects.Link)
        {
            if (sender is FrameworkElement dragElement && e.LeftButton == MouseButtonState.Pressed)
            {
                var currentPoint = e.GetPosition(null);
                // A drag starts only past the system thresholds on either axis; with thresholds of
                // 4, moving from (10,10) to (13,15) starts it because 5 exceeds 4.
                if (Math.Abs(currentPoint.X - StartPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(currentPoint.Y - StartPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // A data object set through the IPhxDataObject overload takes precedence over
                    // a format and value pair.
                    if (dataObject != null)
                    {
                        StartDrag(dragElement, dataObject, effect);
                    }
                    else if (!string.IsNullOrEmpty(dragAndDropDataFormat) && dragAndDropData != null)
                    {
                        var data = new DataObject(dragAndDropDataFormat, dragAndDropData);
                        StartDrag(dragElement, data, effect);
                    }
                }
            }
        }

        /// <summary>
        /// Create window for drag preview
        /// </summary>
        private void CreateDragDropWindow(FrameworkElement dragElement)
        {
            // The preview is borderless, 60 percent opaque, topmost, kept out of the taskbar and
            // not activated, so focus stays with the source window.
            dragdropWindow = new Window
            {
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                AllowDrop = false,
                Background = null,
                IsHitTestVisible = false,
                SizeToContent = SizeToContent.WidthAndHeight,
                Topmost = true,
                Opacity = 0.6,
                ShowInTaskbar = false,
                ShowActivated = false
            };
            //Drag'n'drop window purpose is to show to user element which he drags.
            //A default window will steal clicks,
            //so we modify window to look like drag drop preview.
            dragdropWindow.SourceInitialized += SourceInitialized_Called;

            //with a visual brush
            var border = new Border();
            dragdropWindow.Content = border;
            border.BorderBrush = new SolidColorBrush(Colors.Black);
            border.BorderThickness = new Thickness(2);
            border.Background = new SolidColorBrush(Colors.DarkGray);
            border.CornerRadius = new CornerRadius(5);
            var image = new Rectangle();
            border.Child = image;
            // The preview uses the element's size at drag start, and the VisualBrush paints its
            // current look.
            image.Width = dragElement.ActualWidth;
            image.Height = dragElement.ActualHeight;
            image.Fill = new VisualBrush(dragElement);
            // The window is positioned before Show so that it first appears at the cursor.
            UpdateWindowLocation();
        }

        private void SourceInitialized_Called(object sender, EventArgs e)
        {
            // Change the window attribute so that it will be transparent to mouse events
            var hwnd = (HwndSource)PresentationSource.FromVisual(dragdropWindow);
            if (hwnd != null)
            {
                var hWnd = hwnd.Handle;
                var extendedStyle = Win32User32.GetWindowLong(hWnd, Win32User32.WindowLongStyle.GWL_EXSTYLE);
                // WS_EX_TRANSPARENT together with WS_EX_LAYERED lets mouse hit tests pass through
                // the preview to the drop targets underneath.
                Win32User32.SetWindowLong(hWnd, Win32User32.WindowLongStyle.GWL_EXSTYLE, extendedStyle | (int)Win32User32.ExtendedWindowStyles.WS_EX_TRANSPARENT | (int)Win32User32.ExtendedWindowStyles.WS_EX_LAYERED);
            }
        }

        /// <summary>
        /// Starts the drag and drop opperation.
        /// </summary>
        private void StartDrag(FrameworkElement preview, IDataObject data, DragDropEffects effect)
        {
            QueryContinueDragEventHandler queryContinueDrag = OnQueryContinueDrag;
            // The handler must be attached before DoDragDrop, because QueryContinueDrag is only
            // raised while the drag loop runs.
            sourceElement.QueryContinueDrag += queryContinueDrag;
            CreateDragDropWindow(preview);
            dragdropWindow.Show();
            // DoDragDrop blocks until the drop completes or is cancelled; only after that are the
            // preview and handler removed.
            System.Windows.DragDrop.DoDragDrop(sourceElement, data, effect);
            DestroyDragDropWindow();
            sourceElement.QueryContinueDrag -= queryContinueDrag;
        }
        /// <summary>
        /// Called when drag status query is required.
        /// </summary>
        private void OnQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // QueryContinueDrag fires repeatedly during the drag, which keeps the preview
            // following the cursor.
            UpdateWindowLocation();
        }

        /// <summary>
        /// Destroys drag drop window.
        /// </summary>
        private void DestroyDragDropWindow()
        {
            if (dragdropWindow != null)
            {
                dragdropWindow.Close();
                dragdropWindow = null;
                // Data is cleared only when a preview window existed.
                dataObject = null;
                dragAndDropDataFormat = string.Empty;
                dragAndDropData = null;
            }
        }

        private void UpdateWindowLocation()
        {
            if (dragdropWindow != null)
            {
                var presentationSource = PresentationSource.FromVisual(sourceElement);
                // If the cursor position cannot be read or the source element has no presentation
                // source, the preview stays where it is.
                if (!Win32User32.GetCursorPos(out var cursor) || presentationSource == null)
                {
                    return;
                }

                //Transform cursor device position to Logical position
                dragdropWindow.Left = cursor.X / presentationSource.CompositionTarget.TransformToDevice.M11;
                dragdropWindow.Top = cursor.Y / presentationSource.CompositionTarget.TransformToDevice.M22;
            }
        }
    }
}
