/*
 * A small fixed dialog that shows info text and plots a GraphicsPath scaled to fill its panel,
 * with black guide lines and a green line at path x 100 drawn in the same scaled space.
 * SetGraphPath and SetLineLists store their inputs and invalidate the panel, so the drawing
 * happens later in GraphPanel_Paint on the next repaint. The path and line arrays are kept by
 * reference, so later changes to them show up on the next repaint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Phx.Components.UI.Views
{
    public partial class InfoDisplayForm : Form
    {
        private GraphicsPath graphPath;
        private float[] xLinesList;
        private float[] yLinesList;
        private FabricView mainWindow;
        private bool updateActive;

        public InfoDisplayForm(FabricView mainWindow)
        {
            InitializeComponent();
            // Gives the read-only text box four empty lines.
            infoDisplayText.Lines = new string[4];
            this.mainWindow = mainWindow;

            UpdateDialogData();
        }

        public void ClearReferences()
        {
            mainWindow = null;
        }

        public void UpdateDialogData()
        {
            updateActive = true;
            updateActive = false;
        }

        public void GetDialogData()
        {
            if (updateActive)
            { return; }

        }

        public void SetInfoText(string text)
        {
            infoDisplayText.Text = text;
        }

        public void ClearInfoText()
        {
            infoDisplayText.Text = string.Empty;
        }

        public void SetGraphPath(GraphicsPath graphPath)
        {
            this.graphPath = graphPath;
            RedrawGraph();
        }

        public void SetLineLists(float[] xLinesList, float[] yLinesList)
        {
            this.xLinesList = xLinesList;
            this.yLinesList = yLinesList;
            RedrawGraph();
        }

        /// <summary>
        /// Only invalidates; the panel is painted when Windows Forms next processes its paint
        /// message.
        /// </summary>
        public void RedrawGraph()
        {
            graphPanel.Invalidate();
        }

        private void GraphPanel_Paint(object sender, PaintEventArgs e)
        {

            if (graphPath != null)
            {
                // Works on a clone because Transform changes the path in place; transforming the
                // stored path would compound the scale on every repaint.
                GraphicsPath tp = (GraphicsPath)graphPath.Clone();
                RectangleF bounds = tp.GetBounds();

                float panelWidth = graphPanel.Width;
                float panelHeight = graphPanel.Height;
                // Scales from the origin to the path's right and bottom edges, not its width and
                // height, so the origin stays at the panel's top-left corner; e.g. Right 50 on the
                // 323-wide panel gives scaleX 6.46.
                float pathWidth = bounds.Right;
                float pathHeight = bounds.Bottom;

                // Clamps each extent to at least 1 so an empty or point-sized path does not divide
                // by zero or blow up the scale.
                if (pathHeight < 1.0f)
                { pathHeight = 1.0f; }
                if (pathWidth < 1.0f)
                { pathWidth = 1.0f; }
                float scaleX = panelWidth / pathWidth;
                float scaleY = panelHeight / pathHeight;
                Matrix transform = new Matrix(scaleX, 0, 0, scaleY, 0, 0);
                tp.Transform(transform);

                e.Graphics.DrawPath(Pens.Red, tp);

                // Reused two-point buffer; TransformPoints overwrites it in place, so both points
                // are reset before every line.
                PointF[] points = new PointF[2];

                if (xLinesList != null)
                {
                    foreach (float x in xLinesList)
                    {
                        // The vertical guide stands at path x, scaled by the same transform as the
                        // path and the reference line.
                        float vx = x;
                        points[0].X = vx;
                        points[0].Y = 0;
                        points[1].X = vx;
                        points[1].Y = pathHeight;
                        transform.TransformPoints(points);
                        e.Graphics.DrawLine(Pens.Black, points[0], points[1]);
                        points[0].X = 0;
                        points[0].Y = x;
                        points[1].X = pathWidth;
                        points[1].Y = x;
                        transform.TransformPoints(points);
                        e.Graphics.DrawLine(Pens.Black, points[0], points[1]);
                    }
                }
                // Green vertical line at fixed path x 100, drawn whether or not any line list is
                // set; its screen position moves with scaleX.
                points[0].X = 100.0f;
                points[0].Y = 0;
                points[1].X = 100.0f;
                points[1].Y = pathHeight;
                transform.TransformPoints(points);
                e.Graphics.DrawLine(Pens.Green, points[0], points[1]);
                if (yLinesList != null)
                {
                    foreach (float y in yLinesList)
                    {
                        // Mirror of the x case: the horizontal guide stands at path y.
                        float vy = y;
                        points[0].X = 0;
                        points[0].Y = vy;
                        points[1].X = pathWidth;
                        points[1].Y = vy;
                        transform.TransformPoints(points);
                        e.Graphics.DrawLine(Pens.Black, points[0], points[1]);
                    }
                }
            }
        }

        private void Button1_Click(object sender, EventArgs e)
        {

        }
    }
}
