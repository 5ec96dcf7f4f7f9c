// Stand-in for devDept.Eyeshot.Control.Design: the model control holding the entities, blocks and
// layers of a drawing and running work units (file reading and writing) in the background. It is a
// plain WPF control: its viewport keeps the settings the callers make and renders nothing.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    public enum actionType
    {
        None,
        SelectByPick,
        SelectByBox,
        Zoom,
        Pan,
        Rotate,
    }

    public enum viewType
    {
        Top,
        Bottom,
        Front,
        Rear,
        Left,
        Right,
        Isometric,
    }

    public enum projectionType
    {
        Perspective,
        Orthographic,
    }

    public enum displayType
    {
        Wireframe,
        Shaded,
        Rendered,
        Flat,
    }

    public enum rendererType
    {
        OpenGL,
    }

    public class Camera
    {
        public projectionType ProjectionMode { get; set; }
    }

    public class RotateSettings
    {
        public bool Enabled { get; set; } = true;
    }

    public class Viewport
    {
        public bool ShowVertices { get; set; }

        public int VertexSize { get; set; } = 4;

        public displayType DisplayMode { get; set; }

        public Camera Camera { get; } = new Camera();

        public RotateSettings Rotate { get; } = new RotateSettings();

        public viewType View { get; set; }

        public ObservableCollection<ToolBar> ToolBars { get; } = new ObservableCollection<ToolBar>();

        /// <summary>The default toolbar, else the first.</summary>
        public ViewportToolBar ToolBar => ToolBars.Count == 0 ? null : new ViewportToolBar(ToolBars.FirstOrDefault(t => t.IsDefault) ?? ToolBars[0]);
    }

    /// <summary>A toolbar as shown in a viewport; the stand-in shows none, so no point is on it.</summary>
    public class ViewportToolBar
    {
        internal ViewportToolBar(ToolBar toolBar)
        {
            ToolBarItem = toolBar;
        }

        public ToolBar ToolBarItem { get; }

        public Brush BackgroundColor { get; set; }

        public bool Contains(System.Drawing.Point point) => false;
    }

    /// <summary>The drawing data of a model (written out by the translators).</summary>
    public class Document
    {
        internal Document(Control.Design design)
        {
            Design = design;
        }

        internal Control.Design Design { get; }

        public BlockKeyedCollection Blocks => Design.Blocks;

        public LayerKeyedCollection Layers => Design.Layers;
    }

    public class RootBlockKeyedCollection : BlockKeyedCollection
    {
        public string RootBlockName { get; set; } = "RootBlock";
    }
}

namespace devDept.Eyeshot.Control
{
    public class Design : System.Windows.Controls.Control
    {
        private int busy;

        public Design()
        {
            Blocks.Add(new Block(Blocks.RootBlockName));
            Layers.Add(new Layer("0"));
            Document = new Document(this);
        }

        public RootBlockKeyedCollection Blocks { get; } = new RootBlockKeyedCollection();

        public LayerKeyedCollection Layers { get; } = new LayerKeyedCollection();

        public Block RootBlock => Blocks[Blocks.RootBlockName];

        public EntityList Entities => RootBlock.Entities;

        public Document Document { get; }

        public Viewport ActiveViewport { get; } = new Viewport();

        public actionType ActionMode { get; set; }

        /// <summary>The graphics the viewport would draw with; the stand-in draws nothing with any.</summary>
        public rendererType Renderer { get; set; }

        public bool IsBusy => busy > 0;

        /// <summary>The size of the drawing area in pixels.</summary>
        public System.Drawing.Size Size => new System.Drawing.Size((int)ActualWidth, (int)ActualHeight);

        public RenderContextBase RenderContext { get; } = new RenderContextBase();

        public event EventHandler<WorkCompletedEventArgs> WorkCompleted;

        public event EventHandler<WorkFailedEventArgs> WorkFailed;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        /// <summary>Runs the work unit in the background, then raises WorkCompleted or WorkFailed on this control's thread.</summary>
        public async void StartWork(WorkUnit workUnit)
        {
            busy++;
            try
            {
                await workUnit.RunAsync();
            }
            finally
            {
                busy--;
            }
            if (workUnit.Status == workUnitStatus.Completed) WorkCompleted?.Invoke(this, new WorkCompletedEventArgs(workUnit));
            else WorkFailed?.Invoke(this, new WorkFailedEventArgs(workUnit, workUnit.Failure));
        }

        protected void OnSelectionChanged(SelectionChangedEventArgs e) => SelectionChanged?.Invoke(this, e);

        public void Invalidate() => InvalidateVisual();

        public void ZoomFit()
        {
        }

        public void SetView(viewType view, bool withAnimation = false, bool isRotated = false) => ActiveViewport.View = view;

        public void InitializeViewports()
        {
        }

        public void CreateControl()
        {
        }

        public void PaintBackBuffer()
        {
        }

        public void SwapBuffers()
        {
        }

        protected virtual void DrawViewport(DrawSceneParams myParams)
        {
        }

        protected virtual void DrawOverlay(DrawSceneParams myParams)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            var scene = new DrawSceneParams();
            DrawViewport(scene);
            DrawOverlay(scene);
        }

        public System.Windows.Point GetMousePosition(MouseEventArgs e) => e.GetPosition(this);

        /// <summary>The point of the plane under a screen point (top view: screen pixels are world units, y upwards).</summary>
        public bool ScreenToPlane(System.Drawing.Point screenPoint, Plane plane, out Point3D point)
        {
            point = new Point3D(screenPoint.X, Size.Height - screenPoint.Y, 0);
            return true;
        }

        public Point2D WorldToScreen(double x, double y, double z) => new Point2D(x, y);

        /// <summary>Draws a text at a screen point; nothing renders in the stand-in.</summary>
        public bool DrawText(int x, int y, string text, System.Drawing.Font font, System.Drawing.Color color, System.Drawing.ContentAlignment alignment) => !string.IsNullOrEmpty(text);
    }

    public static class UtilityEx
    {
        public static System.Drawing.Font GetFont(FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, double fontSize)
        {
            var style = System.Drawing.FontStyle.Regular;
            if (fontStyle == FontStyles.Italic || fontStyle == FontStyles.Oblique) style |= System.Drawing.FontStyle.Italic;
            if (fontWeight.ToOpenTypeWeight() >= FontWeights.Bold.ToOpenTypeWeight()) style |= System.Drawing.FontStyle.Bold;
            return new System.Drawing.Font(fontFamily?.Source ?? "Segoe UI", (float)fontSize, style, System.Drawing.GraphicsUnit.Pixel);
        }
    }
}
