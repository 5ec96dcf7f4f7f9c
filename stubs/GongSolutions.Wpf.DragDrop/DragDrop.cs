// Stand-in for GongSolutions.Wpf.DragDrop.DragDrop: the attached properties that make an items
// control a drag source or a drop target, and the flag telling listeners that a drop is changing a
// bound collection right now.
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop.Utilities;

namespace GongSolutions.Wpf.DragDrop
{
    public static class DragDrop
    {
        private const string DataFormat = "GongSolutions.Wpf.DragDrop";

        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DragHandlerProperty =
            DependencyProperty.RegisterAttached("DragHandler", typeof(IDragSource), typeof(DragDrop));

        public static readonly DependencyProperty DropHandlerProperty =
            DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDrop));

        private static readonly DependencyProperty DragStartProperty =
            DependencyProperty.RegisterAttached("DragStart", typeof(DragInfo), typeof(DragDrop));

        /// <summary>True while a drop handler changes the bound collection.</summary>
        public static bool IsModifyCollectionWhileDrop { get; set; }

        public static bool GetIsDragSource(UIElement target) => (bool)target.GetValue(IsDragSourceProperty);
        public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);
        public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);
        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);
        public static IDragSource GetDragHandler(UIElement target) => (IDragSource)target.GetValue(DragHandlerProperty);
        public static void SetDragHandler(UIElement target, IDragSource value) => target.SetValue(DragHandlerProperty, value);
        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);
        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is UIElement element)) return;
            element.PreviewMouseLeftButtonDown -= OnSourceMouseDown;
            element.PreviewMouseMove -= OnSourceMouseMove;
            if (!(bool)e.NewValue) return;
            element.PreviewMouseLeftButtonDown += OnSourceMouseDown;
            element.PreviewMouseMove += OnSourceMouseMove;
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is UIElement element)) return;
            element.AllowDrop = (bool)e.NewValue;
            element.DragOver -= OnTargetDragOver;
            element.Drop -= OnTargetDrop;
            if (!(bool)e.NewValue) return;
            element.DragOver += OnTargetDragOver;
            element.Drop += OnTargetDrop;
        }

        private static void OnSourceMouseDown(object sender, MouseButtonEventArgs e)
        {
            var element = (UIElement)sender;
            var itemsControl = element as ItemsControl;
            var item = itemsControl == null ? (element as FrameworkElement)?.DataContext : itemsControl.GetItemAt(e.OriginalSource as DependencyObject, out _);
            var selected = (itemsControl as MultiSelector)?.SelectedItems ?? (itemsControl as ListBox)?.SelectedItems;
            var info = new DragInfo
            {
                SourceItem = item,
                SourceItems = selected != null && item != null && selected.Contains(item) ? selected.Cast<object>().ToList() : new[] { item }.ToList(),
                SourceCollection = itemsControl?.ItemsSource ?? itemsControl?.Items,
                VisualSource = element,
            };
            element.SetValue(DragStartProperty, info);
            startPoint = e.GetPosition(element);
        }

        private static Point startPoint;

        private static void OnSourceMouseMove(object sender, MouseEventArgs e)
        {
            var element = (UIElement)sender;
            if (!(element.GetValue(DragStartProperty) is DragInfo info) || e.LeftButton != MouseButtonState.Pressed) return;
            var delta = e.GetPosition(element) - startPoint;
            if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance) return;
            element.ClearValue(DragStartProperty);
            if (info.SourceItem == null) return;

            var handler = GetDragHandler(element) ?? new DefaultDragHandler();
            try
            {
                if (!handler.CanStartDrag(info)) return;
                handler.StartDrag(info);
                if (info.Effects == DragDropEffects.None || info.Data == null) return;
                var data = new DataObject(DataFormat, info);
                var result = System.Windows.DragDrop.DoDragDrop(element, data, info.Effects);
                if (result == DragDropEffects.None) handler.DragCancelled();
            }
            catch (Exception ex) when (handler.TryCatchOccurredException(ex))
            {
            }
        }

        private static DropInfo MakeDropInfo(object sender, DragEventArgs e)
        {
            var element = (UIElement)sender;
            var dragInfo = e.Data.GetDataPresent(DataFormat) ? (DragInfo)e.Data.GetData(DataFormat) : null;
            var itemsControl = element as ItemsControl;
            var collection = itemsControl?.ItemsSource ?? itemsControl?.Items;
            var index = -1;
            var targetItem = itemsControl == null ? (element as FrameworkElement)?.DataContext : itemsControl.GetItemAt(e.OriginalSource as DependencyObject, out index);
            if (index < 0) index = itemsControl?.Items.Count ?? 0;
            return new DropInfo
            {
                Data = dragInfo != null ? dragInfo.Data : e.Data,
                DragInfo = dragInfo,
                TargetItem = targetItem,
                TargetCollection = collection,
                InsertIndex = index,
                VisualTarget = element,
                Effects = DragDropEffects.None,
            };
        }

        /// <summary>
        /// Only DragOver and Drop are handled in this stub. No drop target adorner is drawn and the
        /// list does not scroll near its edges during a drag, unlike GongSolutions.Wpf.DragDrop,
        /// which does both while dragging over a target.
        /// </summary>
        private static void OnTargetDragOver(object sender, DragEventArgs e)
        {
            var dropInfo = MakeDropInfo(sender, e);
            (GetDropHandler((UIElement)sender) ?? new DefaultDropHandler()).DragOver(dropInfo);
            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        private static void OnTargetDrop(object sender, DragEventArgs e)
        {
            var dropInfo = MakeDropInfo(sender, e);
            var element = (UIElement)sender;
            var handler = GetDropHandler(element) ?? new DefaultDropHandler();
            handler.DragOver(dropInfo);
            if (dropInfo.Effects != DragDropEffects.None)
            {
                handler.Drop(dropInfo);
                var source = dropInfo.DragInfo?.VisualSource;
                if (source != null) (GetDragHandler(source) ?? new DefaultDragHandler()).Dropped(dropInfo);
            }
            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }
    }
}
