// Stand-in for GongSolutions.Wpf.DragDrop DefaultDragHandler and DefaultDropHandler: the drag
// carries the dragged item (or the list of them); the drop moves them to the insert position of the
// target list, or adds them there when they come from another list.
using System;
using System.Collections;
using System.Linq;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    public class DefaultDragHandler : IDragSource
    {
        public virtual void StartDrag(IDragInfo dragInfo)
        {
            var items = dragInfo.SourceItems?.Cast<object>().ToList();
            dragInfo.Data = items == null || items.Count == 0 ? dragInfo.SourceItem : items.Count == 1 ? items[0] : items;
            dragInfo.Effects = dragInfo.Data != null ? DragDropEffects.Copy | DragDropEffects.Move : DragDropEffects.None;
        }

        public virtual bool CanStartDrag(IDragInfo dragInfo) => true;

        public virtual void Dropped(IDropInfo dropInfo)
        {
        }

        public virtual void DragCancelled()
        {
        }

        public virtual bool TryCatchOccurredException(Exception exception) => false;
    }

    public class DefaultDropHandler : IDropTarget
    {
        public virtual void DragOver(IDropInfo dropInfo)
        {
            if (dropInfo.DragInfo == null || !(dropInfo.TargetCollection is IList list) || list.IsReadOnly || list.IsFixedSize)
                return;
            // Dragging between two lists always gives Copy here, and Drop only inserts, so the
            // items stay in their source list. GongSolutions.Wpf.DragDrop by default moves them
            // and removes them from the source unless Ctrl, its copy key, is held.
            dropInfo.Effects = ReferenceEquals(dropInfo.DragInfo.SourceCollection, dropInfo.TargetCollection) ? DragDropEffects.Move : DragDropEffects.Copy;
            dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
        }

        public virtual void Drop(IDropInfo dropInfo)
        {
            if (dropInfo.DragInfo == null || !(dropInfo.TargetCollection is IList target)) return;
            var items = dropInfo.Data is IList many && !(dropInfo.Data is string) && dropInfo.DragInfo.SourceItems != null
                ? many.Cast<object>().ToList()
                : new[] { dropInfo.Data }.ToList();
            var insertIndex = Math.Min(Math.Max(dropInfo.InsertIndex, 0), target.Count);

            DragDrop.IsModifyCollectionWhileDrop = true;
            try
            {
                if (ReferenceEquals(dropInfo.DragInfo.SourceCollection, target))
                {
                    foreach (var item in items)
                    {
                        var index = target.IndexOf(item);
                        if (index < 0) continue;
                        if (index < insertIndex) insertIndex--;
                        target.RemoveAt(index);
                    }
                }
                foreach (var item in items) target.Insert(insertIndex++, item);
            }
            finally
            {
                DragDrop.IsModifyCollectionWhileDrop = false;
            }
        }
    }
}
