/*
 * Base for the raster-view shapes drawn on a WPF DrawingVisual. Each instance keeps a state object
 * whose change events trigger a redraw, and each redraw first restyles the current pen and fill
 * from that state and then renders through the virtual Draw. Refresh runs CreateGeometry before
 * drawing, so subclasses build their shapes there from sizes on the shared VisualHostBase, and a
 * zoom change of 0.01 or more also goes through Refresh. Two static helpers return brightened or
 * inverted copies of a 32-bit bitmap, and one static animation drives the moving dash offset of
 * highlighted pens.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Phx.Components.Business;
using Phx.Components.UI.RasterViews.Common.Resources;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Controls = Phx.Components.UI.BasicControls.Controls;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals;

public class DrawingVisualBase : DrawingVisual, IDrawingVisualBase
{
  /// <summary>
  /// Shared by all instances and by subclasses, so every dash pattern it animates moves in step.
  /// </summary>
  protected static readonly DoubleAnimation Animation;
  /// <summary>
  /// Written back by RestyleVisualStateBasedFillBrush through ref, so it keeps the last restyled
  /// fill until the state turns standard again.
  /// </summary>
  private Brush currentFillBrush;
  private DrawingVisualState drawingVisualState;

  private Brush standardFillBrush;

  // ReSharper disable once InconsistentNaming
  private Pen standardPen;
  private Brush standardPenBrush;
  private double zoomValue;

  public DrawingVisualBase(VisualHostBase visualHostBase, double zoomValue)
  {
    this.PenDefaultThickness = 1.0;
    this.PenMouseOverOrSelectedThickness = 3.0;
    // Set before CurrentPen exists, which is why the StandardPenBrush setter checks CurrentPen for
    // null.
    this.StandardPenBrush = Brushes.White;
    this.CurrentPen = new Pen() { Brush = this.StandardPenBrush };
    this.VisualHostBase = visualHostBase;
    this.zoomValue = zoomValue;

    this.drawingVisualState = new DrawingVisualState();
    // Without this subscription a change of state would not redraw the visual.
    this.DrawingVisualState.DrawingStateChanged += this.DrawingVisualStateOnDrawingStateChanged;
  }

  internal Pen CurrentPen { get; set; }

  public DrawingVisualState DrawingVisualState
  {
    get { return this.drawingVisualState; }
    set
    {
      // Reference equality, so a new state object always triggers a redraw. The handler moves to
      // the replacing object, so its later changes redraw too.
      if (this.drawingVisualState.Equals(value))
        return;

      this.drawingVisualState.DrawingStateChanged -= this.DrawingVisualStateOnDrawingStateChanged;
      this.drawingVisualState = value;
      this.drawingVisualState.DrawingStateChanged += this.DrawingVisualStateOnDrawingStateChanged;
      this.InitiateDrawing();
    }
  }

  public Geometry? Geometry { get; set; }

  public Brush StandardFillBrush
  {
    get { return this.standardFillBrush; }
    set
    {
      if (Equals(this.standardFillBrush, value))
        return;

      this.standardFillBrush = value;
      this.currentFillBrush = value;
    }
  }

  public Pen StandardPen
  {
    get { return this.standardPen; }
    set
    {
      if (Equals(this.standardPen, value))
        return;

      this.standardPen = value;
      // Stored as a clone, so restyling CurrentPen in place never alters the pen a subclass handed
      // in.
      this.CurrentPen = this.standardPen.Clone();
    }
  }

  public Brush StandardPenBrush
  {
    get { return this.standardPenBrush; }
    set
    {
      if (Equals(this.standardPenBrush, value))
        return;

      this.standardPenBrush = value;
      if (CurrentPen != null)
        this.CurrentPen.Brush = this.standardPenBrush;
    }
  }

  public VisualHostBase VisualHostBase { get; set; }

  public double ZoomValue
  {
    get { return this.zoomValue; }
    set
    {
      // Changes under 0.01 are ignored: going from 1.0 to 1.005 neither stores the value nor
      // redraws.
      if (Math.Abs(this.zoomValue - value) < 0.01)
        return;

      this.zoomValue = value;
      ZoomChanged();
    }
  }

  internal double PenDefaultThickness { get; set; }
  internal double PenMouseOverOrSelectedThickness { get; set; }

  public virtual void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
  {
    // A subclass that never sets Geometry gets an empty drawing unless it overrides Draw.
    if (this.Geometry == null)
      return;

    drawingContext.DrawGeometry(fillBrush, pen, this.Geometry);
  }

  public virtual void DrawingVisualStateOnDrawingStateChanged(object sender, DrawingVisualStateKind e)
  {
    InitiateDrawing();
  }

  /// <summary>
  /// Adds 100 to the blue, green and red bytes of every pixel whose alpha byte is not zero, capped
  /// at 255: a channel of 50 becomes 150 and 200 becomes 255. Fully transparent pixels and all
  /// alpha bytes stay as they were.
  /// </summary>
  public static unsafe WriteableBitmap? HighlightBitmap(BitmapImage? biSource)
  {
    if (biSource == null)
      return null;

    WriteableBitmap btkrBitmap = new(biSource);
    btkrBitmap.Lock();

    int stride = btkrBitmap.BackBufferStride;
    int* backBuffer = (int*)btkrBitmap.BackBuffer.ToPointer();
    byte* pBitmap = (byte*)backBuffer;

    // Stride can exceed the width times 4 bytes, and these padding bytes are skipped at the end of
    // each row so the pointer lands on the first pixel of the next row.
    int remainingPitch = stride - btkrBitmap.PixelWidth * 4;
    int bytesPerScan = btkrBitmap.PixelWidth * 4;
    for (int y = 0; y < btkrBitmap.PixelHeight; y++)
    {
      for (int x = 0; x < bytesPerScan; x += 4)
      {
        if (pBitmap[3] != 0)
        {
          const int factor = 100;
          //***blue
          var val = *pBitmap + factor;
          if (val <0)
            val =0;
          if (val>255)
            val =255;

          *pBitmap = (byte)(val);
          
          //***green
          val = pBitmap[1] + factor;
          if (val <0)
            val =0;
          if (val>255)
            val =255;

          pBitmap[1] = (byte)val;
          //***red
          val = pBitmap[2] + factor;
          if (val <0)
            val =0;
          if (val>255)
            val =255;

          pBitmap[2] = (byte)val;
        }

        pBitmap += 4;
      }

      pBitmap += remainingPitch;
    }

    // The dirty rect and Unlock are needed for WPF to pick up pixel changes written through the
    // back buffer.
    btkrBitmap.AddDirtyRect(new Int32Rect(0, 0, btkrBitmap.PixelWidth, btkrBitmap.PixelHeight));
    btkrBitmap.Unlock();

    return btkrBitmap;
  }

  public virtual void InitiateDrawing()
  {
    // Restyling comes first so Draw receives the pen and fill of the current state, and RenderOpen
    // replaces whatever the visual drew before.
    RestyleVisualStateBasedPen(this.CurrentPen);
    RestyleVisualStateBasedFillBrush(ref this.currentFillBrush);

    using (DrawingContext drawingContext = RenderOpen())
    {
      Draw(drawingContext, this.currentFillBrush, this.CurrentPen);
    }
  }

  public virtual void InitScreenTip(BasicControls.Controls.ScreenTipWithErrorState screenTip)
  {
    screenTip.Header = null;
    screenTip.Description = null;
  }

  public virtual void InitToolTip(ToolTip toolTip)
  {
    toolTip.IsOpen = true;
  }

  /// <summary>
  /// Replaces each colour byte of every pixel with non-zero alpha by 255 minus its value, so 30
  /// becomes 225. Alpha is not touched.
  /// </summary>
  public static unsafe WriteableBitmap? InvertBitmap(BitmapImage? biSource)
  {
    if (biSource == null)
      return null;

    WriteableBitmap wb = new(biSource);
    wb.Lock();

    int stride = wb.BackBufferStride;
    int* backBuffer = (int*)wb.BackBuffer.ToPointer();
    byte* pBitmap = (byte*)backBuffer;

    int remainingPitch = stride - wb.PixelWidth * 4;
    int bytesPerScan = wb.PixelWidth * 4;
    for (int y = 0; y < wb.PixelHeight; y++)
    {
      for (int x = 0; x < bytesPerScan; x += 4)
      {
        if (pBitmap[3] != 0)
        {
          *pBitmap = (byte)(255 - *pBitmap);
          pBitmap[1] = (byte)(255 - pBitmap[1]);
          pBitmap[2] = (byte)(255 - pBitmap[2]);
        }

        pBitmap += 4;
      }

      pBitmap += remainingPitch;
    }

    wb.AddDirtyRect(new Int32Rect(0, 0, wb.PixelWidth, wb.PixelHeight));
    wb.Unlock();

    return wb;
  }

  public virtual void Refresh()
  {
    // Geometry is built first, since Draw renders whatever geometry is current.
    CreateGeometry();
    InitiateDrawing();
  }

  public virtual void UpdateToolTip(ToolTip toolTip)
  {
  }

  public virtual void ZoomChanged()
  {
    Refresh();
  }

  internal virtual void CreateGeometry()
  {
  }

  /// <summary>
  /// Checks run in priority order and stop at the first match: mouse-over with selection gives
  /// white, and mouse-over alone gives the standard mouse-over fill. Echo, target and related keep
  /// the current fill, selection alone gives white, and standard restores StandardFillBrush. A null
  /// fill stays null.
  /// </summary>
  internal virtual void RestyleVisualStateBasedFillBrush(ref Brush? fillBrush)
  {
    if (fillBrush == null)
      return;

    if (this.DrawingVisualState.IsMouseOver && this.drawingVisualState.IsSelected)
    {
      fillBrush = Brushes.White;
      return;
    }


    if (this.DrawingVisualState.IsMouseOver)
    {
      fillBrush = ColorResources.StandardMouseOverFill;
      return;
    }

    if (this.DrawingVisualState.IsDrawingEcho)
      return;

    if (this.DrawingVisualState.IsTarget)
      return;

    if (this.DrawingVisualState.IsSelected)
    {
      fillBrush = Brushes.White;
      return;
    }

    if (this.DrawingVisualState.IsRelated)
      return;

    if (this.DrawingVisualState.IsStandard)
      fillBrush = this.StandardFillBrush ?? ColorResources.Transparent;
  }

  internal virtual void RestyleVisualStateBasedPen(Pen pen)
  {
    // Thickness is reset on every call so that a thicker highlight from an earlier state does not
    // stick.
    pen.Thickness = PenDefaultThickness;
    if (this.DrawingVisualState.IsMouseOver && this.DrawingVisualState.IsSelected)
    {
      pen.Brush = Brushes.MediumVioletRed;
      pen.Thickness = 3.0;
      pen.DashStyle = new DashStyle(new[] { 2.0 }, 2.0);
      // Each highlight builds a new dash style and animates its offset with the shared animation,
      // which makes the dashes march.
      pen.DashStyle.BeginAnimation(DashStyle.OffsetProperty, Animation);

      return;
    }

    if (this.DrawingVisualState.IsMouseOver)
    {
      pen.Brush = Brushes.Orange;
      pen.Thickness = 2.0;
      pen.DashStyle = new DashStyle(new[] { 2.0 }, 1.0);
      pen.DashStyle.BeginAnimation(DashStyle.OffsetProperty, Animation);

      return;
    }

    if (this.DrawingVisualState.IsSelected)
    {
      pen.Brush = Brushes.MediumVioletRed;
      pen.Thickness = 2.0;
      pen.DashStyle = new DashStyle(new[] { 2.0 }, 1.0);
      pen.DashStyle.BeginAnimation(DashStyle.OffsetProperty, Animation);

      return;
    }

    // Target widens the pen to PenMouseOverOrSelectedThickness unless the visual is a drawing
    // echo, and leaves the brush as it was.
    if (!this.DrawingVisualState.IsDrawingEcho)
    {
      if (this.DrawingVisualState.IsTarget)
        pen.Thickness = PenMouseOverOrSelectedThickness;
    }

    // Only the standard state restores the brush and removes the dash, stopping its animation
    // first. Without standard, the pen keeps the last highlight brush and dashes.
    if (this.DrawingVisualState.IsStandard)
    {
      pen.Brush = this.StandardPenBrush ?? ColorResources.Transparent;

      if (pen.DashStyle != null)
      {
        if (pen.DashStyle.HasAnimatedProperties)
        {
          pen.DashStyle.BeginAnimation(DashStyle.OffsetProperty, null);
        }

        pen.DashStyle = null;
      }
    }
  }

  static DrawingVisualBase()
  {
    // The constructor sets To to 2, so with From at 10 the offset runs from 10 to 2 in one second
    // and repeats forever. By is ignored because From and To are both set.
    Animation = new DoubleAnimation(2, new Duration(TimeSpan.FromSeconds(1)));
    Animation.RepeatBehavior = RepeatBehavior.Forever;
    Animation.From = 10;
    Animation.By = 2;
  }
}
