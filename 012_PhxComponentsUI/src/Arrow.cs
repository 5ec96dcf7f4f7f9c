/*
 * Draws a line between (X1,Y1) and (X2,Y2) with optional arrowheads at either end, and lets the
 * user reshape it on a Canvas while the outlines panel is in edit mode. The geometry is rebuilt
 * from the dependency properties each time WPF reads it, reusing one set of path figures per
 * arrow. The mouse handlers pick a drag mode on left press, update the coordinates while moving
 * and raise Changed on release. A right-click menu changes the head style, copies the arrow to the
 * default layout or raises Delete. The head style picked last is kept in a static field and seeds
 * every new arrow.
 */
using Phx.Components.Data.PatternData.PrintData;
using Phx.Translation;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ContextMenu = ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextMenu;
using Separator = ActiproSoftware.Windows.Controls.Ribbon.Controls.Separator;
using Button = ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;
using Menu = ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu;

namespace Phx.Components.UI
{
  internal class Arrow : System.Windows.Shapes.Shape
  {
    #region static variables
    public EventHandler ActivityStartHandler { get; set; }
    /// <summary>
    /// Every geometry property is registered with AffectsMeasure, so setting any of them, for
    /// example during a drag, invalidates layout and makes WPF read DefiningGeometry again.
    /// </summary>
    public static readonly DependencyProperty ArrowAngleProperty = DependencyProperty.Register("ArrowAngle", typeof(double), typeof(Arrow), new FrameworkPropertyMetadata(45.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
    public static readonly DependencyProperty ArrowEndsProperty = DependencyProperty.Register("ArrowEnds", typeof(PrintArrowEnds), typeof(Arrow), new FrameworkPropertyMetadata(PrintArrowEnds.Both, FrameworkPropertyMetadataOptions.AffectsMeasure));
    public static readonly DependencyProperty ArrowLengthProperty = DependencyProperty.Register("ArrowLength", typeof(double), typeof(Arrow), new FrameworkPropertyMetadata(6.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
    public static readonly DependencyProperty IsArrowClosedProperty = DependencyProperty.Register("IsArrowClosed", typeof(bool), typeof(Arrow), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsMeasure));
    // ReSharper disable once InconsistentNaming
    public static readonly DependencyProperty X1Property = DependencyProperty.Register("X1", typeof(double), typeof(Arrow), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
    // ReSharper disable once InconsistentNaming
    public static readonly DependencyProperty X2Property = DependencyProperty.Register("X2", typeof(double), typeof(Arrow), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
    // ReSharper disable once InconsistentNaming
    public static readonly DependencyProperty Y1Property = DependencyProperty.Register("Y1", typeof(double), typeof(Arrow), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
    // ReSharper disable once InconsistentNaming
    public static readonly DependencyProperty Y2Property = DependencyProperty.Register("Y2", typeof(double), typeof(Arrow), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
    #endregion
    /// <summary>
    /// Raised after each left-button release in edit mode and after each head-style menu choice; it
    /// carries no details, so listeners read the current properties.
    /// </summary>
    public event EventHandler Changed;
    private readonly Guid id;
    public Guid Id => id;
    public Arrow(Guid id)
    {
      this.id = id;
      Fill = Brushes.Black;
      Stroke = Brushes.Black;
      StrokeThickness = 2;
      // New arrows take the head style last picked from any arrow's context menu, or End before
      // any pick.
      ArrowEnds = currentArrowEnds;
      pathgeo = new PathGeometry();
      pathfigLine = new PathFigure();
      polysegLine = new PolyLineSegment();
      pathfigLine.Segments.Add(polysegLine);
      // Each head figure is built once with a single PolyLineSegment; CalculateArrow finds that
      // segment at index 0 and refills its points.
      pathfigHead1 = new PathFigure();
      PolyLineSegment polysegHead1 = new PolyLineSegment();
      pathfigHead1.Segments.Add(polysegHead1);
      pathfigHead2 = new PathFigure();
      PolyLineSegment polysegHead2 = new PolyLineSegment();
      pathfigHead2.Segments.Add(polysegHead2);
    }
    #region properties
    public double ArrowAngle
    {
      get { return (double) GetValue(ArrowAngleProperty); }
      set { SetValue(ArrowAngleProperty, value); }
    }
    public PrintArrowEnds ArrowEnds
    {
      get { return (PrintArrowEnds) GetValue(ArrowEndsProperty); }
      set { SetValue(ArrowEndsProperty, value); }
    }
    public double ArrowLength
    {
      get { return (double) GetValue(ArrowLengthProperty); }
      set { SetValue(ArrowLengthProperty, value); }
    }
    public bool IsArrowClosed
    {
      get { return (bool) GetValue(IsArrowClosedProperty); }
      set { SetValue(IsArrowClosedProperty, value); }
    }
    // ReSharper disable once InconsistentNaming
    public double X1
    {
      get { return (double) GetValue(X1Property); }
      set { SetValue(X1Property, value); }
    }
    // ReSharper disable once InconsistentNaming
    public double X2
    {
      get { return (double) GetValue(X2Property); }
      set { SetValue(X2Property, value); }
    }
    // ReSharper disable once InconsistentNaming
    public double Y1
    {
      get { return (double) GetValue(Y1Property); }
      set { SetValue(Y1Property, value); }
    }
    // ReSharper disable once InconsistentNaming
    public double Y2
    {
      get { return (double) GetValue(Y2Property); }
      set { SetValue(Y2Property, value); }
    }
    #endregion
    /// <summary>
    /// Rebuilds the shared PathGeometry on each read: it clears the figures, sets the shaft from
    /// start to end, then adds a head figure for each end flag in ArrowEnds. The same figure
    /// objects are reused, so the geometry returned here changes in place on the next read.
    /// </summary>
    protected override Geometry DefiningGeometry
    {
      get
      {
        #region General setup
        pathgeo.Figures.Clear();

        pathfigLine.StartPoint = new Point(X1, Y1);
        polysegLine.Points.Clear();
        polysegLine.Points.Add(new Point(X2, Y2));

        pathgeo.Figures.Add(pathfigLine);

        int pointCount = polysegLine.Points.Count;

        if (pointCount > 0)
        {
          // Each flag is tested on its own, so a value that carries both the Start and End bits
          // draws two heads.
          if ((ArrowEnds & PrintArrowEnds.Start) == PrintArrowEnds.Start)
          {
            Point pt1 = pathfigLine.StartPoint;
            Point pt2 = polysegLine.Points[0];
            // The points are passed in reverse, so the tip lands on the start point and the barbs
            // open back toward the end.
            pathgeo.Figures.Add(CalculateArrow(pathfigHead1, pt2, pt1));
          }
          if ((ArrowEnds & PrintArrowEnds.End) == PrintArrowEnds.End)
          {
            // With one segment point, the tail of the end head is the line's start; with more
            // points it would be the second-to-last one, so the head follows the direction of the
            // final segment.
            Point pt1 = pointCount == 1 ? pathfigLine.StartPoint : polysegLine.Points[pointCount - 2];
            Point pt2 = polysegLine.Points[pointCount - 1];
            pathgeo.Figures.Add(CalculateArrow(pathfigHead2, pt1, pt2));
          }
        }
        #endregion
        return pathgeo;
      }
    }
    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      // A drag only starts in edit mode; Parent must be a Canvas or the cast throws.
      if (OutlinesOrderingPanel.IsEditMode)
      {
        originalPointForMove = e.GetPosition((Canvas)Parent);
        // This is a 40 by 40 box centred on the press, so an end counts as grabbed when it lies
        // within 20 units of the press on each axis.
        var hitArea = new Rect(originalPointForMove.X - 20, originalPointForMove.Y - 20, 40, 40);
        // Ctrl takes priority and moves the whole arrow. Otherwise the start is checked before the
        // end, so when both ends lie inside the box the start is dragged. A press on the shaft
        // away from both ends starts no drag.
        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
        {
          moveMode = MoveMode.All;
          // The endpoints at press time are stored, so each move adds the total offset from the
          // press point to them instead of adding up small steps.
          previousStart = new Point(X1, Y1);
          previousEnd = new Point(X2, Y2);
          isMovingActive = true;
          // Capture keeps move and release events coming to this shape even when the pointer
          // leaves its thin stroke.
          CaptureMouse();
        }
        else if (hitArea.Contains(new Point(X1, Y1)))
        {
          moveMode = MoveMode.Start;
          isMovingActive = true;
          CaptureMouse();
        }
        else if (hitArea.Contains(new Point(X2, Y2)))
        {
          moveMode = MoveMode.End;
          isMovingActive = true;
          CaptureMouse();
        }
      }
      base.OnMouseLeftButtonDown(e);
    }
    protected override void OnMouseMove(MouseEventArgs e)
    {
      if (isMovingActive)
      {
        switch (moveMode)
        {
          case MoveMode.End:
            {
              var parentPoint = e.GetPosition((Canvas)Parent);
              X2 = parentPoint.X;
              Y2 = parentPoint.Y;
              break;
            }
          case MoveMode.Start:
            {
              var parentPoint = e.GetPosition((Canvas)Parent);
              X1 = parentPoint.X;
              Y1 = parentPoint.Y;
              break;
            }

          case MoveMode.All:
            {
              var parentPoint = e.GetPosition((Canvas)Parent);
              // For example, a press at (100,50) on an arrow from (10,10) to (60,10), then a move
              // to (110,45), gives a shift of (10,-5), and the arrow becomes (20,5) to (70,5).
              var shiftX = parentPoint.X - originalPointForMove.X;
              var shiftY = parentPoint.Y - originalPointForMove.Y;
              X1 = previousStart.X + shiftX;
              Y1 = previousStart.Y + shiftY;
              X2 = previousEnd.X + shiftX;
              Y2 = previousEnd.Y + shiftY;
              break;
            }
        }
      }
      base.OnMouseMove(e);
    }
    protected override void OnMouseEnter(MouseEventArgs e)
    {
      // ActiveArrow is a static slot that tracks the arrow under the pointer; leaving clears it,
      // so at most one arrow is active at a time.
      PrintViewModelViewBase.ActiveArrow = this;
      base.OnMouseEnter(e);
    }
    protected override void OnMouseLeave(MouseEventArgs e)
    {
      PrintViewModelViewBase.ActiveArrow = null;
      base.OnMouseLeave(e);
    }
    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
      // Changed is raised on each left release in edit mode, whether or not the press started a
      // drag.
      if (OutlinesOrderingPanel.IsEditMode)
      {
        isMovingActive = false;
        ReleaseMouseCapture();
        Changed?.Invoke(this, EventArgs.Empty);
      }
      base.OnMouseLeftButtonUp(e);
    }
    /// <summary>
    /// This runs in the preview phase, so the menu is in place before the right-click opens it;
    /// outside edit mode the menu is removed and a right-click shows nothing.
    /// </summary>
    protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
    {
      if (OutlinesOrderingPanel.IsEditMode)
      {
        CreateContextMenu();
      }
      else
      {
        this.ContextMenu = null;
      }
      base.OnPreviewMouseRightButtonDown(e);
    }
    /// <summary>
    /// Builds a head with its tip at pt2, pointing away from pt1. The unit vector from pt2 back
    /// toward pt1 is scaled to ArrowLength and rotated by half of ArrowAngle for the first barb. It
    /// is then rotated by minus the full angle for the second barb, because Matrix rotations add
    /// up. With the defaults of 45 and 6, each barb is 6 units long and sits 22.5 degrees to either
    /// side of the shaft. When IsArrowClosed is set, the figure closes into a triangle that Fill
    /// paints.
    /// </summary>
    PathFigure CalculateArrow(PathFigure pathfig, Point pt1, Point pt2)
    {
      Matrix matx = new Matrix();

      Vector vectArrow = pt1 - pt2;
      vectArrow.Normalize();
      vectArrow *= ArrowLength;

      PolyLineSegment polyseg = pathfig.Segments[0] as PolyLineSegment;

      if (polyseg != null)
      {
        polyseg.Points.Clear();
        matx.Rotate(ArrowAngle / 2);
        pathfig.StartPoint = pt2 + (vectArrow * matx);
        polyseg.Points.Add(pt2);

        matx.Rotate(-ArrowAngle);
        polyseg.Points.Add(pt2 + (vectArrow * matx));
        pathfig.IsClosed = IsArrowClosed;
      }
      return pathfig;
    }
    /// <summary>
    /// A new menu is built on each right-click, so the checked state shows the shared style at that
    /// moment; the checks compare against the static currentArrowEnds, not this arrow's own
    /// ArrowEnds.
    /// </summary>
    void CreateContextMenu()
    {
      ContextMenu contextMenu = new ContextMenu();

      Menu setTypeMenu = new Menu();
      contextMenu.Items.Add(setTypeMenu);
      var closedArrowsButton= new Button
      {
        Label = TranslationManager.Translation["Printing_ArrowContextMenu_End"].ToString(),
        IsChecked = currentArrowEnds == PrintArrowEnds.End
      };
      closedArrowsButton.Click += (o, args) =>
      {
        // Setting both the arrow's property and the static field makes this choice the default for
        // arrows created afterwards; the other style buttons follow the same pattern.
        ArrowEnds = currentArrowEnds = PrintArrowEnds.End;
        Changed?.Invoke(this, EventArgs.Empty);
      };
      setTypeMenu.Items.Add(closedArrowsButton);

      var openArrowButton = new Button
      {
        Label = TranslationManager.Translation["Printing_ArrowContextMenu_Start"].ToString(),
        IsChecked = currentArrowEnds == PrintArrowEnds.Start
      };
      openArrowButton.Click += (o, args) =>
      {
        ArrowEnds = currentArrowEnds = PrintArrowEnds.Start;
        Changed?.Invoke(this, EventArgs.Empty);
      };
      setTypeMenu.Items.Add(openArrowButton);
      
      var doubleArrowButton = new Button
      {
        Label = TranslationManager.Translation["Printing_ArrowContextMenu_Both"].ToString(),
        IsChecked = currentArrowEnds == PrintArrowEnds.Both
      };
      doubleArrowButton.Click += (o, args) =>
      {
        ArrowEnds = currentArrowEnds = PrintArrowEnds.Both;
        Changed?.Invoke(this, EventArgs.Empty);
      };
      setTypeMenu.Items.Add(doubleArrowButton);
      
      var simpleArrowButton = new Button
      {
        Label = TranslationManager.Translation["Printing_ArrowContextMenu_None"].ToString(),
        IsChecked = currentArrowEnds == PrintArrowEnds.None
      };
      simpleArrowButton.Click += (o, args) =>
      {
        ArrowEnds = currentArrowEnds = PrintArrowEnds.None;
        Changed?.Invoke(this, EventArgs.Empty);
      };
      setTypeMenu.Items.Add(simpleArrowButton);

      // The copy entry appears only when the bound view model is a MeasurementPrintViewModel, the
      // type that exposes CopyToDefaultLayoutCommand.
      if (DataContext is MeasurementPrintViewModel)
      {
        var copyToDefaultLayout = new Button
        {
          Label = TranslationManager.Translation["Printing_CopyToDefaultLayoutCommand"].ToString()
        };
        copyToDefaultLayout.Click += CopyToDefaultLayoutButtonOnClick;
        setTypeMenu.Items.Add(copyToDefaultLayout);
      }
      setTypeMenu.Items.Add(new Separator());

      var deleteItemMenu = new Button
      {
        Label = TranslationManager.Translation["PrintingDeleteItemCommand"].ToString()
      };
      deleteItemMenu.Click += DeleteButtonOnClick;
      setTypeMenu.Items.Add(deleteItemMenu);
      
      this.ContextMenu = contextMenu;
    }
    /// <summary>
    /// Removing the arrow is left to the handlers of Delete.
    /// </summary>
    void DeleteButtonOnClick(object sender, ExecuteRoutedEventArgs e)
    {
      Delete?.Invoke(this, EventArgs.Empty);
    }
    void CopyToDefaultLayoutButtonOnClick(object sender, ExecuteRoutedEventArgs e)
    {
      // ActiveArrow is set to this arrow only while the command runs and is then put back, so the
      // command runs with this arrow even after leaving the shape for the menu has cleared the
      // slot.
      var original = PrintViewModelViewBase.ActiveArrow;
      PrintViewModelViewBase.ActiveArrow = this;
      (DataContext as MeasurementPrintViewModel)?.CopyToDefaultLayoutCommand.Execute();
      PrintViewModelViewBase.ActiveArrow = original;
    }
    /// <summary>
    /// Shared by all arrows: it holds the last head style picked from any context menu.
    /// </summary>
    private static PrintArrowEnds currentArrowEnds = PrintArrowEnds.End;
    private readonly PathFigure pathfigHead1;
    private readonly PathFigure pathfigHead2;
    private readonly PathFigure pathfigLine;
    private readonly PathGeometry pathgeo;
    private readonly PolyLineSegment polysegLine;
    /// <summary>
    /// Tells which part a drag moves: one end or both.
    /// </summary>
    private enum MoveMode
    {
      Start,
      End,
      All
    }
    private bool isMovingActive;
    private MoveMode moveMode;
    private Point originalPointForMove;
    private Point previousStart;
    private Point previousEnd;
    public event EventHandler Delete;
  }
}
