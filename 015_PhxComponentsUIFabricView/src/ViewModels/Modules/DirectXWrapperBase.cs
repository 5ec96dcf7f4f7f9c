/*
 * Abstract base that the renderer wrappers of a fabric view derive from. Subclasses supply
 * initialisation, resizing, invalidation, cleanup and the conversion from device-independent units
 * to pixels. The base keeps timing texts for display, together with the view's size and whether it
 * has been initialised. The timing properties raise property-changed notifications so bindings can
 * show them.
 */
using System;
using System.Windows;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.FabricView.ViewModels;
using Phx.Components.UI.FabricView.Common.Behaviors;

namespace Phx.Components.UI.FabricView.ViewModels.Modules
{
    public abstract class DirectXWrapperBase : BindingBase, IDirectXWrapper, ICleanup
    {
         private string renderTimingInfos;
         private string distortionTimingInformation;

         private string startupTimingInfos;


        internal abstract void ResizeDisplay(double actualWidth, double actualHeight);
        internal abstract void InvalidateAll();
        internal abstract void InvalidateCursor();
        /// <summary>
        /// Converts a point in device-independent units to pixels; the development mouse handler
        /// relies on it to query the native view by pixel position.
        /// </summary>
        internal abstract Point TransformDIUToPixels(Point p);
        public abstract void InitView(Func<Point,Point> pointToScreenFunction, double actualWidth, double actualHeight);

        public string RenderTimingInfos
        {
            get => this.renderTimingInfos;
            // The setter compares with the current value first, so assigning the same string
            // raises no notification; the two setters below follow the same rule.
            set
            {
                if (this.RenderTimingInfos != value)
                {
                    this.renderTimingInfos = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public string StartupTimingInfos
        {
            get => this.startupTimingInfos;
            set
            {
                if (this.StartupTimingInfos != value)
                {
                    this.startupTimingInfos = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public string DistortionTimingInformation
        {
            get => this.distortionTimingInformation;
            set
            {
                if (this.DistortionTimingInformation != value)
                {
                    this.distortionTimingInformation = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Subclasses set this once the native engine has been started, and the overview bitmap
        /// wrapper reads it to tell a first start from a later resize.
        /// </summary>
        public bool IsViewInitialized { get; protected set; }


        
        public double ActualViewWidth
        {
            get;
            protected set;
        }


        public double ActualViewHeight
        {
            get;
            protected set;
        }

        public abstract void Cleanup();
    }
}
