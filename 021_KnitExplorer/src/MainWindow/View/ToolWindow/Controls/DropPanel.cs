/*
 * Tracks drag-and-drop state for a content area in bool dependency properties that templates can
 * bind to. The panel's own preview drag events keep IsDragOver current. Public handlers, meant to
 * be wired to a child element and a placeholder element, set their own hover flags and choose the
 * drop effect. On drag enter, a DataContext that implements IDropPanelClient receives the event
 * args. A drop clears every hover flag.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JetBrains.Annotations;

namespace KnitExplorer.MainWindow.View.ToolWindow.Controls
{
    public class DropPanel : ContentControl
    {
        public static readonly DependencyProperty IsDragOverChildProperty =
            DependencyProperty.Register("IsDragOverChild", typeof(bool), typeof(DropPanel),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty IsDragOverPlaceholderProperty =
            DependencyProperty.Register("IsDragOverPlaceholder", typeof(bool), typeof(DropPanel),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty CanDropOnChildProperty =
            DependencyProperty.Register("CanDropOnChild", typeof(bool), typeof(DropPanel), new PropertyMetadata(false));

        public static readonly DependencyProperty CanDropOnPlaceholderProperty =
            DependencyProperty.Register("CanDropOnPlaceholder", typeof(bool), typeof(DropPanel),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty IsDragOverProperty =
            DependencyProperty.Register("IsDragOver", typeof(bool), typeof(DropPanel),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(DropPanel),
                                        new PropertyMetadata(Orientation.Vertical));

        public bool IsDragOverChild
        {
            get { return (bool)GetValue(IsDragOverChildProperty); }
            set { SetValue(IsDragOverChildProperty, value); }
        }

        public bool IsDragOverPlaceholder
        {
            get { return (bool)GetValue(IsDragOverPlaceholderProperty); }
            set { SetValue(IsDragOverPlaceholderProperty, value); }
        }

        public bool CanDropOnChild
        {
            get { return (bool)GetValue(CanDropOnChildProperty); }
            set { SetValue(CanDropOnChildProperty, value); }
        }

        public bool CanDropOnPlaceholder
        {
            get { return (bool)GetValue(CanDropOnPlaceholderProperty); }
            set { SetValue(CanDropOnPlaceholderProperty, value); }
        }

        public bool IsDragOver
        {
            get { return (bool)GetValue(IsDragOverProperty); }
            set { SetValue(IsDragOverProperty, value); }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Sets the child flag before SetDragCursor runs, because SetDragCursor reads
        /// IsDragOverChild to decide whether a drop is allowed. Marking the event handled keeps
        /// later handlers from overriding the chosen effect.
        /// </summary>
        [UsedImplicitly]
        public void OnPreviewDragOverChild(object sender, DragEventArgs dragEventArgs)
        {
            SetValue(IsDragOverChildProperty, true);
            SetDragCursor(dragEventArgs);
            dragEventArgs.Handled = true;
        }

        [UsedImplicitly]
        public void OnPreviewDragLeaveChild(object sender, DragEventArgs dragEventArgs)
        {
            SetValue(IsDragOverChildProperty, false);
            dragEventArgs.Handled = true;
        }

        [UsedImplicitly]
        public void OnPreviewDragOverPlaceholder(object sender, DragEventArgs dragEventArgs)
        {
            SetValue(IsDragOverPlaceholderProperty, true);
            SetDragCursor(dragEventArgs);
            dragEventArgs.Handled = true;
        }

        /// <summary>
        /// Clears only the placeholder flag, so hovering the child can still be tracked on its own.
        /// </summary>
        [UsedImplicitly]
        public void OnPreviewDragLeavePlaceholder(object sender, DragEventArgs dragEventArgs)
        {
            SetValue(IsDragOverPlaceholderProperty, false);
            dragEventArgs.Handled = true;
        }

        /// <summary>
        /// Only a DataContext that implements IDropPanelClient receives the event; with any other
        /// DataContext, or none, only the flag changes.
        /// </summary>
        protected override void OnPreviewDragEnter(DragEventArgs dragEventArgs)
        {
            SetValue(IsDragOverProperty, true);
            (DataContext as IDropPanelClient)?.CheckDrag(dragEventArgs);
        }

        /// <summary>
        /// Set again on every drag-over, so a leave raised while the cursor crosses nested elements
        /// inside the panel is undone by the next move.
        /// </summary>
        protected override void OnPreviewDragOver(DragEventArgs dragEventArgs)
        {
            SetValue(IsDragOverProperty, true);
        }

        protected override void OnPreviewDragLeave(DragEventArgs dragEventArgs)
        {
            SetValue(IsDragOverProperty, false);
        }

        /// <summary>
        /// All three flags are reset here because no drag-leave event follows a drop, and they
        /// would otherwise stay true after it.
        /// </summary>
        protected override void OnPreviewDrop(DragEventArgs dragEventArgs)
        {
            SetValue(IsDragOverProperty, false);
            SetValue(IsDragOverChildProperty, false);
            SetValue(IsDragOverPlaceholderProperty, false);
            dragEventArgs.Handled = true;
        }

        /// <summary>
        /// Picks the effect from the dragged data's formats, the hover flags and the modifier keys
        /// held at that moment.
        /// </summary>
        private void SetDragCursor(DragEventArgs dragEventArgs)
        {
            var formats = dragEventArgs.Data.GetFormats();
            // Starts from None, so unknown formats or a target that rejects drops show the no-drop
            // cursor.
            dragEventArgs.Effects = DragDropEffects.None;

            // Repository formats are tested first, so data that also carries a file list is
            // treated as a repository drag.
            if (formats.Any(d => (d == "RepositoryId" || d == "RepositoryIdCollection")))
            {
                // A drop needs the hovered target's own permission: over the child with
                // CanDropOnChild false, the effect stays None even if CanDropOnPlaceholder is
                // true.
                if ((IsDragOverChild && CanDropOnChild) || (IsDragOverPlaceholder && CanDropOnPlaceholder))
                {
                    // Alt is tested before Ctrl, so Alt+Ctrl gives Link; with neither key held,
                    // the effect is Move.
                    if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                    {
                        dragEventArgs.Effects = DragDropEffects.Link;
                    }
                    else if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        dragEventArgs.Effects = DragDropEffects.Copy;
                    }
                    else
                    {
                        dragEventArgs.Effects = DragDropEffects.Move;
                    }
                }
            }
            else if (formats.Contains(DataFormats.FileDrop))
            {
                if ((IsDragOverChild && CanDropOnChild) || (IsDragOverPlaceholder && CanDropOnPlaceholder))
                {
                    dragEventArgs.Effects = DragDropEffects.Copy;
                }
            }
        }
    }
}
