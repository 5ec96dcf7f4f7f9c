/*
 * Controls drag-and-drop onto the attached element: only a single dragged pattern project item of
 * an allowed repository type is accepted, and the dropped data is passed to the bound DropHandler.
 * OnDragEnter checks the dragged data once and keeps the result in allowDrop. OnDragOver, which
 * OnDragEnter also calls directly, reads that flag and also requires the current knitting element
 * index to be above zero before it offers a Copy effect. OnDrop reads the
 * "PatternProjectGroupDescriptor" data and hands it to DropHandler.HandleDrop. Every handler
 * returns at once when no DropHandler is bound.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Xaml.Behaviors;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.UI.FabricView.ViewModels.Modules;



namespace Phx.Components.UI.FabricView.Common.Behaviors
{
    

    public class DropBehavior : Behavior<FrameworkElement>
    {
        #region Fields

        /// <summary>
        /// Written only in OnDragEnter and read in OnDragOver, so it holds the result for the drag
        /// that entered most recently.
        /// </summary>
        private bool allowDrop              = false;
        /// <summary>
        /// Repository item types that may be dropped; each dragged descriptor is checked against
        /// this list.
        /// </summary>
        private List<RepositoryItemType>    allowedDropTypes = new List<RepositoryItemType>()
                                                               { RepositoryItemType.KnittingElement, RepositoryItemType.YarnType };

        #endregion

        #region Public Fields

        public static readonly DependencyProperty DropHandlerProperty        = DependencyProperty.Register("DropHandler", typeof(DropHandler), typeof(DropBehavior), new PropertyMetadata(null));
        public static readonly DependencyProperty IsMouseOverViewAreaProperty = DependencyProperty.Register("IsMouseOverViewArea", typeof(bool), typeof(DropBehavior), new PropertyMetadata(false));

        #endregion

        #region Public Properties

        public bool IsMouseOverViewArea 
        {
            get => (bool) GetValue(IsMouseOverViewAreaProperty);
            set => SetValue(IsMouseOverViewAreaProperty, value);
        }

        public DropHandler DropHandler 
        {
            get => (DropHandler)GetValue(DropHandlerProperty);
            set => SetValue(DropHandlerProperty, value);
        }

        #endregion
        #region Protected Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DragEnter += OnDragEnter;
            AssociatedObject.DragOver  += OnDragOver;
            AssociatedObject.Drop      += OnDrop;
        }

        /// <summary>
        /// Calls HandleDrop once for each entry in the format list that matches
        /// "PatternProjectGroupDescriptor".
        /// </summary>
        private void OnDrop( object sender, DragEventArgs dragEventArgs )
        {
            if ( DropHandler == null )
            {
                return;
            }

            foreach ( string dataFormat in dragEventArgs.Data.GetFormats())
            {
                if ( dataFormat == "PatternProjectGroupDescriptor" )
                {
                    var dropData = NetDataObjectExtensions.GetPatterProjectGroupData(dragEventArgs.Data, true);
                    
                    DropHandler.HandleDrop(dropData);
                }
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.DragEnter -= OnDragEnter;
            AssociatedObject.DragOver  -= OnDragOver;
            AssociatedObject.Drop      -= OnDrop;
        }

        private void OnDragEnter( object sender, DragEventArgs dragEventArgs )
        {
            if ( DropHandler == null )
            {
                return;
            }

            // Clears both the effect and the flag at the start of every entry, so a result from an
            // earlier drag cannot carry over.
            dragEventArgs.Effects = DragDropEffects.None;
            allowDrop             = false;

            foreach ( string dataFormat in dragEventArgs.Data.GetFormats() )
            {
                if ( dataFormat == "PatternProjectGroupDescriptor" )
                {
                    IPatternProjectGroupDescriptor dropData = NetDataObjectExtensions.GetPatterProjectGroupData(dragEventArgs.Data, false);
                    // Only single-item drags qualify: two dragged knitting elements leave
                    // allowDrop false.
                    if (dropData.Descriptors.Count() == 1)
                    {
                        foreach (IPatternProjectDescriptor d in dropData.Descriptors)
                        {
                            if (allowedDropTypes.Contains(d.RepositoryItemType))
                            {
                                allowDrop = true;
                            }
                        }
                    }
                }
            }

            // Runs the DragOver logic right away, so the effect is already set for the entering
            // event and not only from the first DragOver.
            OnDragOver(this, dragEventArgs);
        }

        private void OnDragOver( object sender, DragEventArgs dragEventArgs )
        {
            if ( DropHandler == null )
            {
                return;
            }

            // A rejected drag is marked handled with no effect, so the cursor shows that dropping
            // is not possible.
            if ( !allowDrop )
            {
                dragEventArgs.Effects = DragDropEffects.None;
                dragEventArgs.Handled = true;
                return;
            }

            dragEventArgs.Effects = DragDropEffects.None;

            // Even allowed data gets no effect while KeIndex is 0 or negative.
            if (DropHandler.FabricViewViewModel.KnittingElementInfo.KeIndex > 0)
            {
                foreach (string dataFormat in dragEventArgs.Data.GetFormats())
                {
                    if (dataFormat == "PatternProjectGroupDescriptor")
                    {
                        IPatternProjectGroupDescriptor dropData = NetDataObjectExtensions.GetPatterProjectGroupData(dragEventArgs.Data, false);

                        foreach (IPatternProjectDescriptor d in dropData.Descriptors)
                        {
                            // With exactly one descriptor the loop runs once, so this sets Copy
                            // only when that single item has an allowed type.
                            if (dropData.Descriptors.Count() == 1 && allowedDropTypes.Contains(d.RepositoryItemType))
                            {
                                dragEventArgs.Effects = DragDropEffects.Copy;
                            }
                        }
                    }
                }
            }

            // Reached on every path after the null check, so the effect chosen above is the one
            // reported.
            dragEventArgs.Handled = true;
            
        }

        #endregion

    }
}
