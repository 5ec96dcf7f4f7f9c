// Stand-in for GongSolutions.Wpf.DragDrop: the handler interfaces a view model implements and the
// drag and drop information passed to them.
using System;
using System.Collections;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDragSource
    {
        void StartDrag(IDragInfo dragInfo);
        bool CanStartDrag(IDragInfo dragInfo);
        void Dropped(IDropInfo dropInfo);
        void DragCancelled();
        bool TryCatchOccurredException(Exception exception);
    }

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
    }

    public interface IDragInfo
    {
        object Data { get; set; }
        DragDropEffects Effects { get; set; }
        object SourceItem { get; }
        IEnumerable SourceItems { get; }
        IEnumerable SourceCollection { get; }
        UIElement VisualSource { get; }
    }

    public interface IDropInfo
    {
        object Data { get; }
        IDragInfo DragInfo { get; }
        object TargetItem { get; }
        IEnumerable TargetCollection { get; }
        int InsertIndex { get; }
        UIElement VisualTarget { get; }
        DragDropEffects Effects { get; set; }
        Type DropTargetAdorner { get; set; }
    }

    /// <summary>The adorners a drop target can show over the item under the mouse.</summary>
    public static class DropTargetAdorners
    {
        /// <summary>
        /// Nothing draws these empty classes in this stub. In GongSolutions.Wpf.DragDrop these
        /// adorners draw a highlight or an insertion line over the drop target.
        /// </summary>
        public static Type Highlight => typeof(DropTargetHighlightAdorner);

        public static Type Insert => typeof(DropTargetInsertionAdorner);
    }

    public sealed class DropTargetHighlightAdorner
    {
    }

    public sealed class DropTargetInsertionAdorner
    {
    }

    internal sealed class DragInfo : IDragInfo
    {
        public object Data { get; set; }
        public DragDropEffects Effects { get; set; }
        public object SourceItem { get; set; }
        public IEnumerable SourceItems { get; set; }
        public IEnumerable SourceCollection { get; set; }
        public UIElement VisualSource { get; set; }
    }

    internal sealed class DropInfo : IDropInfo
    {
        public object Data { get; set; }
        public IDragInfo DragInfo { get; set; }
        public object TargetItem { get; set; }
        public IEnumerable TargetCollection { get; set; }
        public int InsertIndex { get; set; }
        public UIElement VisualTarget { get; set; }
        public DragDropEffects Effects { get; set; }
        public Type DropTargetAdorner { get; set; }
    }
}
