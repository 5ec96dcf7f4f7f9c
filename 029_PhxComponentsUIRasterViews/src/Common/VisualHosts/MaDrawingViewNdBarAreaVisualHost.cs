/*
 * Adds the insert-module-in-Ma cursor echo to the bar area host. When the active drawing changes
 * to an insert-module drawing, a CursorEchoVisualInsertModuleInMa is created and registered in
 * RenderedVisualCollection. The CurrentActionedRowColumnIndexPosition callback finds it there and
 * passes it the previous position on every change.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Extensions;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;
using IPosition = Phx.Components.Data.Position<int>;

namespace Phx.Components.UI.RasterViews.Common.VisualHosts
{
    public class MaDrawingViewNdBarAreaVisualHost : DrawingViewNdBarAreaVisualHost
    {
        #region Properties

        /// <summary>
        /// Declared here as well, since this class derives from DrawingViewNdBarAreaVisualHost and
        /// not from MaDrawingViewNdAreaVisualHostBase, which has its own property of the same name.
        /// </summary>
        public static readonly DependencyProperty CurrentActionedRowColumnIndexPositionProperty =
            DependencyProperty.Register("CurrentActionedRowColumnIndexPosition", typeof(IPosition), typeof(MaDrawingViewNdBarAreaVisualHost),
                new FrameworkPropertyMetadata(default(IPosition), CurrentActionedRowColumnIndexPositionPropertyChangedCallback));

        public IPosition CurrentActionedRowColumnIndexPosition
        {
            get { return (IPosition)GetValue(CurrentActionedRowColumnIndexPositionProperty); }
            set { SetValue(CurrentActionedRowColumnIndexPositionProperty, value); }
        }

        #endregion

        #region Events

        /// <summary>
        /// The callback reaches only echoes in RenderedVisualCollection, so an echo not added there
        /// gets no position updates.
        /// </summary>
        private static void CurrentActionedRowColumnIndexPositionPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            (d as VisualHostBase)?.RenderedVisualCollection
                                 .OfType<CursorEchoVisualInsertModuleInMa>()
                                 .ForEach(_ => _.UpdateValuesForRowColumnIndexPosition(e.OldValue as IPosition?));

        #endregion

        protected override void UpdateCurrentActiveDrawingNdAreaDependentVisuals(IDrawingNdAreaBaseViewModel oldDrawing, IDrawingNdAreaBaseViewModel newDrawing)
        {
            base.UpdateCurrentActiveDrawingNdAreaDependentVisuals(oldDrawing, newDrawing);

            // For any other drawing type, nothing is added beyond the visuals the base creates.
            if (newDrawing is IDrawingNdAreaInsertModuleInMaViewModel drawing)
            {
                var visual = new CursorEchoVisualInsertModuleInMa(this, ZoomValue, drawing.Drawing);
                // Adding the echo to RenderedVisualCollection is what lets the position callback
                // find it; showing it is left to ShowMouseCursorVisualWhileMouseOverArea.
                RenderedVisualCollection.Add(visual);
                ShowMouseCursorVisualWhileMouseOverArea(visual);
            }
        }       
    }
}
