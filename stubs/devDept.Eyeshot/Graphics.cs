// Stand-in for devDept.Graphics: the render context the viewport draws with. Nothing renders here:
// the stand-in keeps the state the callers set and draws nothing.
using System.Drawing;
using devDept.Geometry;

namespace devDept.Graphics
{
    public enum depthStencilStateType
    {
        DepthTestLessEqualWrite,
        DepthTestDisabled,
    }

    public enum blendStateType
    {
        BlendDisabled,
        BlendEnabled,
    }

    public enum rasterizerStateType
    {
        CCW_PolygonFill_CullFaceBack,
        DoubleSidedWireframe,
    }

    public class DrawSceneParams
    {
    }

    public class RenderContextBase
    {
        public Color CurrentWireColor { get; private set; }

        public float CurrentLineSize { get; private set; } = 1;

        /// <summary>
        /// SetState, DrawQuad and DrawLine do nothing in this stub, unlike Eyeshot, where they
        /// change the render state and draw; only the wire colour and line size are kept.
        /// </summary>
        public void SetState(depthStencilStateType state, bool force = false)
        {
        }

        public void SetState(blendStateType state, bool force = false)
        {
        }

        public void SetState(rasterizerStateType state, bool force = false)
        {
        }

        public void SetColorWireframe(Color color, bool force = false) => CurrentWireColor = color;

        public void SetLineSize(float size, bool force = false, bool smooth = false) => CurrentLineSize = size;

        public void DrawQuad(RectangleF rectangle)
        {
        }

        public void DrawLine(Point2D start, Point2D end)
        {
        }

        public void DrawLine(Point3D start, Point3D end)
        {
        }
    }

    public static class RenderContextUtility
    {
        public static System.Drawing.Point ConvertPoint(System.Windows.Point point) => new System.Drawing.Point((int)point.X, (int)point.Y);
    }
}
