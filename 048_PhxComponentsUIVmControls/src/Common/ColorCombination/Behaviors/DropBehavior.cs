/*
 * Attaches drag-and-drop handling to a framework element and forwards dropped pattern project
 * group data to a bindable DropHandler. OnAttached hooks the drag enter, drag over and drop
 * events, and OnDetaching unhooks them. Drag enter decides once per drag whether the data is
 * acceptable and keeps the result in a field that drag over reads; drag over then sets the effect
 * to Copy or None. With no DropHandler bound, all three handlers return at once and leave the
 * event untouched.
 */
using Phx.Components.UI.VmControls.Common.ColorCombination.Helper;
using Microsoft.Xaml.Behaviors;
using Phx.Components.Business;
using Phx.Components.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Phx.Components.UI.VmControls.Common.ColorCombination.Behaviors
{
    internal class DropBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Repository item types that a single dragged item must have for the drag to be accepted;
        /// both drag enter and drag over check against this list.
        /// </summary>
        readonly List<RepositoryItemType> allowedDropTypes = new List<RepositoryItemType>
        {
            // RepositoryItemType.Jacquard, (other version: the repository holds no jacquards or patterns here)
            // RepositoryItemType.Pattern (other version)
        };

        /// <summary>
        /// Result set in OnDragEnter and read by each OnDragOver of the same drag; it starts false
        /// and is reset on every drag enter.
        /// </summary>
        bool allowDrop;

        /// <summary>
        /// Gets or sets whether the mouse is over the view area.
        /// </summary>
        public bool IsMouseOverViewArea
        {
            get { return (bool)GetValue(IsMouseOverViewAreaProperty); }
            set { SetValue(IsMouseOverViewAreaProperty, value); }
        }        

        /// <summary>
        /// Drop handler dependency property, which is used to settle the drop event callback.
        /// </summary>
        public static readonly DependencyProperty DropHandlerProperty =
           DependencyProperty.Register("DropHandler", typeof(DropHandler), typeof(DropBehavior), new PropertyMetadata(null));

        /// <summary>
        /// Returns or sets the DropHandler object conatinin the drop events to use.
        /// </summary>
        public DropHandler DropHandler
        {
            get { return (DropHandler)GetValue(DropHandlerProperty); }
            set { SetValue(DropHandlerProperty, value); }
        }

        public static readonly DependencyProperty IsMouseOverViewAreaProperty =
           DependencyProperty.Register("IsMouseOverViewArea", typeof(bool), typeof(DropBehavior), new PropertyMetadata(false));

        /// <summary>
        /// Buind the events.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.DragEnter += OnDragEnter;
            AssociatedObject.DragOver += OnDragOver;
            AssociatedObject.Drop += OnDrop;
        }

        /// <summary>
        /// Handles the drag and drop event.
        /// </summary>
        void OnDrop(object sender, DragEventArgs dragEventArgs)
        {
            if (DropHandler == null)
                return;

            // Only the "PatternProjectGroupDescriptor" format is handled, and data in other
            // formats is ignored. The drop passes true to the data reader, while both drag
            // handlers pass false.
            foreach (string format in dragEventArgs.Data.GetFormats())
            {
                if (format == "PatternProjectGroupDescriptor")
                {
                    IPatternProjectGroupDescriptor descriptor = dragEventArgs.Data.GetPatterProjectGroupData(true);
                    DropHandler.HandleDrop(descriptor);
                }
            }
        }

        /// <summary>
        /// Rmove the events.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.DragEnter -= OnDragEnter;
            AssociatedObject.DragOver  -= OnDragOver;
            AssociatedObject.Drop      -= OnDrop;
        }

        /// <summary>
        /// Handles the drag enter event.
        /// </summary>
        void OnDragEnter(object sender, DragEventArgs dragEventArgs)
        {
            if (DropHandler == null)
                return;

            // Effects and the result are reset first, so a drag with no matching format, or with
            // several descriptors, stays refused.
            dragEventArgs.Effects = DragDropEffects.None;
            allowDrop = false;

            foreach (string format in dragEventArgs.Data.GetFormats())
            {
                if (format == "PatternProjectGroupDescriptor")
                {
                    IPatternProjectGroupDescriptor descriptor = dragEventArgs.Data.GetPatterProjectGroupData(false);
                    // Exactly one descriptor is required; a group of two or more items is refused
                    // even if every item has a listed type.
                    if (descriptor.Descriptors.Count() == 1)
                    {
                        foreach (var patternDescriptor in descriptor.Descriptors)
                        {
                            if (allowedDropTypes.Contains(patternDescriptor.RepositoryItemType))
                                allowDrop = true;
                        }
                    }
                }
            }

            // Calling OnDragOver here applies the effect at once on entry and marks the event
            // handled, without waiting for the first drag over event.
            OnDragOver(this, dragEventArgs);
        }

        /// <summary>
        /// Handles the drag over event.
        /// </summary>
        void OnDragOver(object sender, DragEventArgs dragEventArgs)
        {
            if (DropHandler == null)
                return;

            // A refused drag is marked handled with no effect, so the copy effect is never offered
            // for it.
            if(!allowDrop)
            {
                dragEventArgs.Effects = DragDropEffects.None;
                dragEventArgs.Handled = true;
                return;
            }                

            foreach (string format in dragEventArgs.Data.GetFormats())
            {
                if (format == "PatternProjectGroupDescriptor")
                {
                    IPatternProjectGroupDescriptor descriptor = dragEventArgs.Data.GetPatterProjectGroupData(false);
                    foreach (var patternDescriptor in descriptor.Descriptors)
                    {
                        // The single-item and type checks are repeated on each event, so Copy is
                        // set only for one descriptor of a listed type; otherwise Effects is left
                        // unchanged here.
                        if (descriptor.Descriptors.Count() == 1 && allowedDropTypes.Contains(patternDescriptor.RepositoryItemType))
                            dragEventArgs.Effects = DragDropEffects.Copy;
                    }
                }
            }
            
            // Past the handler check, every path marks the event handled, so later handlers on the
            // event route skip it unless they are registered for handled events.
            dragEventArgs.Handled = true;
        }
    }
}
