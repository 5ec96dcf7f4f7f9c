/*
 * Attaches drag handlers to a framework element and, while a DropHandler is bound, answers each
 * drag entering or moving over it with no allowed drop effect and marks the event handled.
 * DragEnter resets its local flag and then runs the same logic as DragOver, so both events take
 * one path. With no DropHandler bound, the events pass on untouched. Handlers are added in
 * OnAttached and removed in OnDetaching, so no subscription outlives the attachment.
 */
using Microsoft.Xaml.Behaviors;

using Phx.Components.UI.YcView.ViewModels;

using System.Windows;

namespace Phx.Components.UI.YcView.Common.Behaviors
{
    internal class DropBehavior : Behavior<FrameworkElement>
    {


        #region Custom dependency properties

        public bool IsMouseOverViewArea
        {
            get => (bool)GetValue(IsMouseOverViewAreaProperty);
            set => SetValue(IsMouseOverViewAreaProperty, value);
        }

        public DropHandler DropHandler
        {
            get => (DropHandler)GetValue(DropHandlerProperty);
            set => SetValue(DropHandlerProperty, value);
        }

        #endregion


        /// <summary>
        /// Defaults to null, which leaves the drag handlers below inactive until a handler is
        /// bound.
        /// </summary>
        public static readonly DependencyProperty DropHandlerProperty =
            DependencyProperty.Register("DropHandler", typeof(DropHandler), typeof(DropBehavior),
                new PropertyMetadata(null));

        public static readonly DependencyProperty IsMouseOverViewAreaProperty =
            DependencyProperty.Register("IsMouseOverViewArea", typeof(bool), typeof(DropBehavior),
                new PropertyMetadata(false));


        private bool allowDrop;


        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DragEnter += OnDragEnter;
            AssociatedObject.DragOver += OnDragOver;
            AssociatedObject.Drop += OnDrop;
        }

        private void OnDrop(object sender, DragEventArgs dragEventArgs)
        {
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.DragEnter -= OnDragEnter;
            AssociatedObject.DragOver -= OnDragOver;
            AssociatedObject.Drop -= OnDrop;
        }


        private void OnDragEnter(object sender, DragEventArgs dragEventArgs)
        {
            if (DropHandler == null)
            {
                return;
            }

            dragEventArgs.Effects = DragDropEffects.None;
            allowDrop = false;

            // Delegates to OnDragOver so the effect and Handled settings for both events are
            // decided in one place.
            OnDragOver(this, dragEventArgs);
        }

        private void OnDragOver(object sender, DragEventArgs dragEventArgs)
        {
            if (DropHandler == null)
            {
                return;
            }

            dragEventArgs.Effects = DragDropEffects.None;
            // Marking the args handled stops the routed event, whether it arrived as DragEnter or
            // DragOver, from reaching handlers further along its route.
            dragEventArgs.Handled = true;
        }
    }
}
