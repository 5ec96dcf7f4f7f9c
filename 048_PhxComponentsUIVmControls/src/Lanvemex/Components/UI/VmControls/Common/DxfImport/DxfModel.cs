/*
 * Extends the Eyeshot Design control with two rulers drawn as an overlay, a crosshair that marks
 * the mouse position on them, and a click-to-move mode for selected entities. DrawViewport
 * projects the inner window corners onto the plane chosen by RulerPlaneMode and stores the
 * resulting 2D world bounds and the screen position of the world origin in fields. DrawOverlay
 * then reads those fields to place ticks and labels. OnMouseMove stores the cursor and repaints so
 * the crosshair follows it. When IsMoveShapeMode is set, OnMouseDown translates each entity in
 * SelectedItems onto the clicked point and reports every move through MoveShapeElement.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Phx.Components.Infrastructure;
using System.Collections.ObjectModel;
using devDept.Eyeshot.Translators;
using Point = System.Windows.Point;

namespace Phx.Components.UI.VmControls.Common.DxfImport
{

    public class DxfModel : devDept.Eyeshot.Control.Design
    {
        /// <summary>
        /// Holds the MoveShapeElement subscribers: the event accessors add and remove handlers here
        /// instead of in a delegate field, and OnMoveShapeElement fires it.
        /// </summary>
        private readonly UiWeakEvent moveShapeElementWeakEvent = new ( nameof( MoveShapeElement ) );

        /// <summary>
        /// Entities that a left click moves while IsMoveShapeMode is on; the click handler only
        /// iterates it and never adds or removes items.
        /// </summary>
        public ObservableCollection<Entity> SelectedItems { get; set; } = new ();

        /// <summary>
        /// Raised once per selected entity after a move, with the entity's previous BoxMin, the
        /// clicked point on the ruler plane and the entity itself.
        /// </summary>
        public event EventHandler<EventArgs<Point3D , Point3D , Entity>> MoveShapeElement
        {
            add
            {
                moveShapeElementWeakEvent.Add(value);
            }
            remove
            {
                moveShapeElementWeakEvent.Remove(value);
            }
        }
        /// <summary>
        /// Visible world extent in the ruler plane's 2D coordinates, written by DrawViewport and
        /// read by DrawOverlay; X and Y mean the plane's first and second axis, e.g. X and Z for
        /// ZX.
        /// </summary>
        Point2D lowerLeftWorldCoord , upperRightWorldCoord;
        /// <summary>
        /// Screen position of the world origin, used to place ticks and to count which ticks are
        /// long.
        /// </summary>
        Point2D originScreen;
        /// <summary>
        /// Plane from the latest DrawViewport call; OnMouseDown projects clicks onto it too, so
        /// moves land on the plane the rulers measure.
        /// </summary>
        Plane rulerPlane;
        /// <summary>
        /// Last cursor position from OnMouseMove, in mouse coordinates whose Y runs opposite to the
        /// overlay's Y (see the crosshair code).
        /// </summary>
        System.Drawing.Point mousePos;
        /// <summary>
        /// Thickness in pixels of both ruler bands.
        /// </summary>
        int rulerSize = 35;

        protected override void DrawViewport( DrawSceneParams myParams )
        {
            base.DrawViewport( myParams );

            // A RulerPlaneMode value outside the three members matches no case and leaves the
            // previous plane in place.
            switch ( RulerPlaneMode )
            {
                case RulerPlaneType.XY:
                    rulerPlane = Plane.XY;
                    break;
                case RulerPlaneType.ZX:
                    rulerPlane = Plane.ZX;
                    break;
                case RulerPlaneType.YZ:
                    rulerPlane = Plane.YZ;
                    break;
            }

            // Projects the point at the right edge, rulerSize pixels in from the top, and the
            // point rulerSize pixels right of the left edge at the bottom onto the plane; the
            // returned success flag is ignored.
            _ = ScreenToPlane( new System.Drawing.Point( Size.Width , rulerSize ) , rulerPlane , out Point3D top );
            _ = ScreenToPlane( new System.Drawing.Point( rulerSize , Size.Height ) , rulerPlane , out Point3D bottom );

            originScreen = WorldToScreen(0, 0, 0);

            // Keeps only the two coordinates that span the chosen plane, so the ruler code can
            // treat them as an X/Y pair.
            switch ( RulerPlaneMode )
            {
                case RulerPlaneType.XY:
                    upperRightWorldCoord = new Point2D( top.X , top.Y );
                    lowerLeftWorldCoord = new Point2D( bottom.X , bottom.Y );
                    break;
                case RulerPlaneType.ZX:
                    upperRightWorldCoord = new Point2D( top.X , top.Z );
                    lowerLeftWorldCoord = new Point2D( bottom.X , bottom.Z );
                    break;
                case RulerPlaneType.YZ:
                    upperRightWorldCoord = new Point2D( top.Y , top.Z );
                    lowerLeftWorldCoord = new Point2D( bottom.Y , bottom.Z );
                    break;
            }
        }
        /// <summary>
        /// Draws the rulers in screen space: two translucent bands, ticks with labels along each,
        /// the red cursor marks, and finally the base overlay on top.
        /// </summary>
        protected override void DrawOverlay( DrawSceneParams myParams )
        {
            var winHeight  = Size.Height;
            var winWidth = Size.Width;

            // draws the background part of the ruler
            RenderContext.SetState( depthStencilStateType.DepthTestDisabled , false );
            RenderContext.SetState( blendStateType.BlendDisabled , false );
            RenderContext.SetColorWireframe( System.Drawing.Color.FromArgb( 102, 255 , 255 , 255 ) , false );
            RenderContext.SetState( rasterizerStateType.DoubleSidedWireframe );
            // The left band runs from the bottom up to rulerSize below the top; the second covers
            // the top strip right of it, leaving the corner square uncovered by either.
            RenderContext.DrawQuad( new System.Drawing.RectangleF( 0 , 0 , rulerSize , winHeight - rulerSize ) );
            RenderContext.DrawQuad( new System.Drawing.RectangleF( rulerSize , winHeight - rulerSize , winWidth - rulerSize , rulerSize ) );
            RenderContext.SetState( blendStateType.BlendEnabled , false );

            // draws the rule itself

            const string numberFormat = "{0:0.##}";
            System.Drawing.Font labelFont = UtilityEx.GetFont( FontFamily , FontStyle , FontWeight , FontSize );

            // screen pixels per world unit
            double wb = ( winHeight - rulerSize ) / ( upperRightWorldCoord.Y - lowerLeftWorldCoord.Y );

            // Both steps start at 5 world units; RefineStep rescales them by powers of two until
            // each span holds about 10 to 20 intervals.
            double hStepWorld = 5;
            double vStepWorld = 5;

            double heightWorld = upperRightWorldCoord.Y - lowerLeftWorldCoord.Y;
            double nvlines = heightWorld / vStepWorld;
            // E.g. a span of 300 starts at 60 intervals, then gives 30 at step 10 and 15 at step
            // 20, which is kept.
            RefineStep( nvlines , heightWorld , ref vStepWorld );

            double widthWorld = upperRightWorldCoord.X - lowerLeftWorldCoord.X;
            double nhlines = widthWorld / hStepWorld;
            RefineStep( nhlines , widthWorld , ref hStepWorld );

            // common steps
            double stepWorld = Math.Min(hStepWorld, vStepWorld);

            // distance between lines (in screen pixels)
            double stepScreen = stepWorld * wb;

            // draws lines and labels for the vertical ruler
            double yCoord = stepWorld * Math.Floor(lowerLeftWorldCoord.Y / stepWorld);
            Point2D origin = new ( 0 , originScreen.Y + yCoord * wb );
            double lineY = origin.Y;
            // Short ticks start halfway across the band, 17.5 px with the default rulerSize of 35.
            double lineX = ( origin.X + rulerSize ) / 2;
            // Equals round(yCoord / stepWorld) % 5, so long ticks fall on every fifth multiple of
            // the step from world zero; negative indices keep their sign in C#, and counting up
            // through them still reaches 0 at the origin.
            int vnotches = (int)Math.Round( ( lineY - originScreen.Y ) / stepScreen ) % 5;
            RenderContext.SetLineSize( 1 , true , false );

            // Stops at the first tick at or above the top edge, which is not drawn.
            while ( yCoord < upperRightWorldCoord.Y )
            {
                double barX = vnotches % 5 == 0
                    ? origin.X
                    : lineX;

                RenderContext.SetColorWireframe( System.Drawing.Color.Black , false );
                RenderContext.DrawLine( new Point2D( barX , lineY ) , new Point2D( rulerSize , lineY ) );
                // Every tick is labelled with up to two decimals, e.g. 12.5, or 3 rather than
                // 3.00.
                _ = DrawText( (int)origin.X , (int)lineY , string.Format( numberFormat , yCoord ) , labelFont , System.Drawing.Color.Black , System.Drawing.ContentAlignment.BottomLeft );
                vnotches++;

                yCoord += stepWorld;
                lineY += stepScreen;
            }


            // draws lines and labels for the horizontal ruler
            double xCoord = stepWorld * Math.Ceiling(lowerLeftWorldCoord.X / stepWorld);
            Point2D origin2 = new ( originScreen.X + xCoord * wb , 0 );
            double lineX2 = origin2.X;
            double lineY2 = ( origin2.Y + rulerSize ) / 2;
            // Same counting from world zero as for the vertical ruler.
            int hnotches = (int)Math.Round( ( lineX2 - originScreen.X ) / stepScreen ) % 5;

            while ( xCoord < upperRightWorldCoord.X )
            {
                double barY = hnotches % 5 == 0
                    ? origin2.Y
                    : lineY2;

                RenderContext.SetColorWireframe( System.Drawing.Color.Black , false );
                // Overlay Y counts from the bottom, so ticks hang in the top band: a long tick
                // spans the whole band, a short one only its lower half.
                RenderContext.DrawLine( new Point2D( lineX2 , winHeight - barY ) , new Point2D( lineX2 , winHeight - rulerSize ) );
                _ = DrawText( (int)lineX2 , (int)( winHeight - rulerSize - origin2.Y ) , string.Format( numberFormat , xCoord ) , labelFont , System.Drawing.Color.Black , System.Drawing.ContentAlignment.BottomLeft );
                hnotches++;

                xCoord += stepWorld;
                lineX2 += stepScreen;
            }

            // creates cross
            RenderContext.SetColorWireframe( System.Drawing.Color.Red , false );
            // Marks the cursor height on the left ruler only when the cursor is below the top
            // band; mouse Y counts from the top, hence winHeight - mousePos.Y.
            if ( mousePos.Y > rulerSize )
            {
                RenderContext.DrawLine( new Point3D( 0 , winHeight - mousePos.Y , 0 ) , new Point3D( rulerSize , winHeight - mousePos.Y , 0 ) );
            }

            // Marks the cursor's X on the top ruler only when the cursor is right of the left
            // band.
            if ( mousePos.X > rulerSize )
            {
                RenderContext.DrawLine( new Point3D( mousePos.X , winHeight , 0 ) , new Point3D( mousePos.X , winHeight - rulerSize , 0 ) );
            }

            base.DrawOverlay( myParams );
        }

        /// <summary>
        /// Doubles or halves stepWorld until worldLength / stepWorld lies in 10..20; nlines must be
        /// the count for the incoming step. Halving also stops once the count is not positive, so a
        /// zero or negative span halves once and returns.
        /// </summary>
        private static void RefineStep( double nlines , double worldLength , ref double stepWorld )
        {
            // if there are too many lines, increases the step size, viceversa

            if ( nlines > 20 )
            {
                do
                {
                    stepWorld *= 2;

                    nlines = worldLength / stepWorld;

                } while ( nlines > 20 );
            }
            else if ( nlines < 10 )
            {
                do
                {
                    stepWorld /= 2;

                    nlines = worldLength / stepWorld;

                } while ( nlines < 10 && nlines > 0 );
            }
        }


        #region protected method

        protected override void OnMouseMove( System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove( e );
            // Stores the cursor, then paints and swaps right away so the red crosshair marks
            // follow the mouse.
            mousePos = RenderContextUtility.ConvertPoint( GetMousePosition( e ) );

            PaintBackBuffer();
            SwapBuffers();

        }

        protected override void OnMouseDown( System.Windows.Input.MouseButtonEventArgs e)
        {
            var point = RenderContextUtility.ConvertPoint( GetMousePosition(e));

            // The toolbar hit test uses the position stored by the last OnMouseMove, not point;
            // toolbar clicks go only to the base handler and never move shapes.
            if ( ActiveViewport.ToolBar != null && ActiveViewport.ToolBar.Contains(mousePos) )
            {
                base.OnMouseDown( e );
                return;
            }

            // Moves happen only with no Eyeshot action active, on a left press, with
            // IsMoveShapeMode set.
            if ( ActionMode == actionType.None && e.ChangedButton == System.Windows.Input.MouseButton.Left && IsMoveShapeMode)
            {
                _ = ScreenToPlane( point , rulerPlane , out Point3D middle );
                foreach ( var item in SelectedItems )
                {
                    var oldpoint = item.BoxMin;
                    // Each entity is shifted so its BoxMin lands on the clicked point, e.g. BoxMin
                    // (2,3,0) and click (10,5,0) give delta (8,2,0); each entity gets its own
                    // delta, so all end with their corners on the same point.
                    var delta = new Vector3D(oldpoint, middle);
                    item.Translate( delta );
                    this.OnMoveShapeElement(oldpoint, middle, item);
                }

                // Regenerates once after all translations rather than per entity.
                Entities.Regen();
            }

            base.OnMouseDown( e );
        }


        /// <summary>
        /// ZX is the first member, so an unset RulerPlaneMode field defaults to ZX.
        /// </summary>
        public enum RulerPlaneType
        {
            ZX,
            YZ,
            XY
        }

        /// <summary>
        /// When true, left clicks in the viewport move SelectedItems; false by default.
        /// </summary>
        public bool IsMoveShapeMode;
        public RulerPlaneType RulerPlaneMode;
        #endregion
        /// <summary>
        /// Packs the values in the order received (previous BoxMin, target point, entity) and fires
        /// the weak event with this control as sender.
        /// </summary>
        private void OnMoveShapeElement( Point3D middle , Point3D current , Entity entity )
        {
            EventArgs<Point3D , Point3D , Entity> e = new EventArgs<Point3D , Point3D , Entity>(middle, current, entity);
            this.moveShapeElementWeakEvent.FireEvent( this , e );
        }
    }
}
