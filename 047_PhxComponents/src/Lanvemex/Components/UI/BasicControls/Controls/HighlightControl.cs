/*
 * Draws four L-shaped corner brackets in BorderBrush around the panel's area. A change to any of
 * four bool state properties runs one callback that picks the highlight by priority: focus, then
 * selection, then open, then mouse-over. Each state counts only when its FocusHighlightSettings
 * flag is on. Apart from focus, each brush has a light and a dark variant chosen by ThemeManager's
 * current theme. The callback sets BorderBrush and shows the control, or collapses it with a
 * transparent brush when nothing applies; a new control starts collapsed.
 */
using ActiproSoftware.Windows.Themes;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace Phx.Components.UI.BasicControls.Controls;

public class HighlightControl : Panel
{
    /// <summary>
    /// All four state properties share one callback, so the highlight is recomputed from all four
    /// whenever any of them changes.
    /// </summary>
    public static readonly DependencyProperty HasDocumentOpenProperty
        = DependencyProperty.Register(nameof(HasDocumentOpen), typeof(bool), typeof(HighlightControl),
            new PropertyMetadata(false, OnDocumentInformationChangedCallback));

    public static readonly DependencyProperty HasHighlightMouseOverProperty
        = DependencyProperty.Register(nameof(HasHighlightMouseOver), typeof(bool), typeof(HighlightControl),
            new PropertyMetadata(false, OnDocumentInformationChangedCallback));

    public static readonly DependencyProperty HasDocumentSelectionProperty
        = DependencyProperty.Register(nameof(HasDocumentSelection), typeof(bool), typeof(HighlightControl),
            new PropertyMetadata(false, OnDocumentInformationChangedCallback));

    public static readonly DependencyProperty HasDocumentFocusProperty
        = DependencyProperty.Register(nameof(HasDocumentFocus), typeof(bool), typeof(HighlightControl),
            new PropertyMetadata(false, OnDocumentInformationChangedCallback));

    /// <summary>
    /// Thickness of each bracket arm; BorderWidth (default 12) is its length. With the defaults,
    /// each corner gets a 2×12 and a 12×2 rectangle.
    /// </summary>
    public static readonly DependencyProperty BorderThicknessProperty =
        DependencyProperty.Register(
            nameof(BorderThickness),
            typeof(int),
            typeof(HighlightControl),
            new PropertyMetadata(2));

    /// <summary>
    /// The callback sets this, and AffectsRender makes a new brush repaint the brackets.
    /// </summary>
    public static readonly DependencyProperty BorderBrushProperty =
        DependencyProperty.Register(
            nameof(BorderBrush),
            typeof(Brush),
            typeof(HighlightControl),
            new FrameworkPropertyMetadata(TransparentBrush, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty BorderWidthProperty =
        DependencyProperty.Register(
            nameof(BorderWidth),
            typeof(int),
            typeof(HighlightControl),
            new PropertyMetadata(12));

    private static readonly SolidColorBrush TransparentBrush = new(Colors.Transparent);

    /// <summary>
    /// Focus uses one brush in both themes, while the other states each have a light and a
    /// dark-theme variant.
    /// </summary>
    private static readonly SolidColorBrush HighlightFocusBrush = new(Color.FromRgb(26, 142, 222));

    private static readonly SolidColorBrush HighlightVisibleBrush = new(Colors.Gray);

    private static readonly SolidColorBrush HighlightVisibleDarkThemeBrush = new(Colors.WhiteSmoke);

    private static readonly SolidColorBrush HighlightOpenBrush = new(Colors.Black);

    private static readonly SolidColorBrush HighlightOpenDarkThemeBrush = new(Colors.White);

    private static readonly SolidColorBrush HighlightMouseOverBrush = new(Colors.Black);

    private static readonly SolidColorBrush HighlightMouseOverDarkThemeBrush = new(Colors.White);

    /// <summary>
    /// Static field initializers run before this body, so every brush exists here. Frozen brushes
    /// are read-only and can be shared by all instances and across threads.
    /// </summary>
    static HighlightControl()
    {
        TransparentBrush.Freeze();
        HighlightFocusBrush.Freeze();
        HighlightVisibleBrush.Freeze();
        HighlightVisibleDarkThemeBrush.Freeze();
        HighlightOpenBrush.Freeze();
        HighlightOpenDarkThemeBrush.Freeze();
        HighlightMouseOverBrush.Freeze();
        HighlightMouseOverDarkThemeBrush.Freeze();
    }

    /// <summary>
    /// The control stays hidden until a state change makes a highlight apply.
    /// </summary>
    public HighlightControl()
    {
        Visibility = Visibility.Collapsed;
    }

    public bool HasHighlightMouseOver
    {
        get => (bool) GetValue(HasHighlightMouseOverProperty);

        set => SetValue(HasHighlightMouseOverProperty, value);
    }

    public bool HasDocumentOpen
    {
        get => (bool) GetValue(HasDocumentOpenProperty);

        set => SetValue(HasDocumentOpenProperty, value);
    }

    public bool HasDocumentSelection
    {
        get => (bool) GetValue(HasDocumentSelectionProperty);

        set => SetValue(HasDocumentSelectionProperty, value);
    }

    public bool HasDocumentFocus
    {
        get => (bool) GetValue(HasDocumentFocusProperty);

        set => SetValue(HasDocumentFocusProperty, value);
    }

    public Brush BorderBrush
    {
        get => (Brush) GetValue(BorderBrushProperty);

        set => SetValue(BorderBrushProperty, value);
    }

    public int BorderThickness
    {
        get => (int) GetValue(BorderThicknessProperty);

        set => SetValue(BorderThicknessProperty, value);
    }

    public int BorderWidth
    {
        get => (int) GetValue(BorderWidthProperty);

        set => SetValue(BorderWidthProperty, value);
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        // Nothing is drawn while the control is hidden or collapsed, but the base render below
        // still runs.
        if (IsVisible)
        {
            // hSize is a vertical arm (BorderThickness wide, BorderWidth tall) and vSize a
            // horizontal one. At 200×100 with defaults, the top-right arms sit at x 198 and x 188,
            // and the bottom arms at y 88 and y 98.
            var hSize = new Size(BorderThickness, BorderWidth);
            var vSize = new Size(BorderWidth, BorderThickness);

            var topLeft = new Rect(new Point(0, 0), hSize);
            var topLeftVert = new Rect(new Point(0, 0), vSize);
            var topRight = new Rect(new Point(ActualWidth - hSize.Width, 0), hSize);
            var topRightVert = new Rect(new Point(ActualWidth - vSize.Width, 0), vSize);

            var bottomLeft = new Rect(new Point(0, ActualHeight - hSize.Height), hSize);
            var bottomLeftVert = new Rect(new Point(0, ActualHeight - vSize.Height), vSize);
            var bottomRight = new Rect(new Point(ActualWidth - hSize.Width, ActualHeight - hSize.Height), hSize);
            var bottomRightVert = new Rect(new Point(ActualWidth - vSize.Width, ActualHeight - vSize.Height), vSize);

            drawingContext.DrawRectangle(BorderBrush, null, topLeft);
            drawingContext.DrawRectangle(BorderBrush, null, topLeftVert);

            drawingContext.DrawRectangle(BorderBrush, null, topRight);
            drawingContext.DrawRectangle(BorderBrush, null, topRightVert);

            drawingContext.DrawRectangle(BorderBrush, null, bottomLeft);
            drawingContext.DrawRectangle(BorderBrush, null, bottomLeftVert);

            drawingContext.DrawRectangle(BorderBrush, null, bottomRight);
            drawingContext.DrawRectangle(BorderBrush, null, bottomRightVert);
        }

        // Panel's own render runs whether or not the brackets were drawn.
        base.OnRender(drawingContext);
    }

    private static void OnDocumentInformationChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not HighlightControl highlight)
        {
            return;
        }

        // visible also marks that a brush is already chosen. Each later check requires !visible,
        // so the first matching state wins.
        var visible = false;
        var brushColor = TransparentBrush;
        if (FocusHighlightSettings.HighlightFocus && highlight.HasDocumentFocus)
        {
            brushColor = HighlightFocusBrush;
            visible = true;
        }

        // Selection applies only when there is no focus highlight.
        if (FocusHighlightSettings.HighlightVisible && highlight.HasDocumentSelection && !visible)
        {
            // The theme is read only when a state property changes, so a theme switch shows after
            // the next change.
            brushColor = ThemeManager.IsDarkTheme(ThemeManager.CurrentTheme)
                ? HighlightVisibleDarkThemeBrush
                : HighlightVisibleBrush;
            visible = true;
        }

        if (FocusHighlightSettings.HighlightOpen && highlight.HasDocumentOpen && !visible)
        {
            brushColor = ThemeManager.IsDarkTheme(ThemeManager.CurrentTheme)
                ? HighlightOpenDarkThemeBrush
                : HighlightOpenBrush;
            visible = true;
        }

        // Mouse-over has the lowest priority.
        if (FocusHighlightSettings.HighlightMouseOver && highlight.HasHighlightMouseOver && !visible)
        {
            brushColor = ThemeManager.IsDarkTheme(ThemeManager.CurrentTheme)
                ? HighlightMouseOverDarkThemeBrush
                : HighlightMouseOverBrush;
            visible = true;
        }

        // With no match, the brush is reset as well as collapsed, so an old colour is not carried
        // over.
        if (visible)
        {
            highlight.BorderBrush = brushColor;
            highlight.Visibility = Visibility.Visible;
        }
        else
        {
            highlight.BorderBrush = TransparentBrush;
            highlight.Visibility = Visibility.Collapsed;
        }
    }
}
