/*
 * Paints a soft shadow around the element as nine tiles: four corners, four edges and a centre,
 * each with its own brush. Because this is a Decorator, the child renders above this drawing.
 * OnRender enlarges the render size by BlurRadius and shifts it by ShadowDepth along a direction
 * taken from Direction, then lays the tiles over the result. The brushes depend only on colour,
 * corner radius, blur and opacity, so ConfigExists takes them from a static cache that all
 * instances share and calls CreateBrushes only for a new combination. Change callbacks keep depth
 * and blur non-negative and opacity within 0 to 2.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Phx.Components.UI.BasicControls.Controls;

public partial class FastShadow : Decorator
{
    /// <summary>
    /// Whole-pixel corner radius. OnRender and CreateBrushes both add a fifth of BlurRadius to it,
    /// so the drawn corner grows with the blur even when this is 0.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty =
        DependencyProperty.Register(
            "CornerRadius",
            typeof(int),
            typeof(FastShadow),
            new FrameworkPropertyMetadata(
                0,
                FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Only the brush's Color value is read, for the cache key and the tile brushes. The default is
    /// black at alpha 113.
    /// </summary>
    public static readonly DependencyProperty ColorProperty =
        DependencyProperty.Register(
            "Color",
            typeof(SolidColorBrush),
            typeof(FastShadow),
            new FrameworkPropertyMetadata(
                new SolidColorBrush(System.Windows.Media.Color.FromArgb(113, 0, 0, 0)),
                FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Factor on the shadow colour's alpha, clamped to 0..2 by OnOpacityChange. It is used only as
    /// part of the cache key and in CreateBrushes.
    /// </summary>
    public static readonly DependencyProperty OpacityProperty =
        DependencyProperty.Register(
            "Opacity",
            typeof(double),
            typeof(FastShadow),
            new FrameworkPropertyMetadata(
                1.0,
                FrameworkPropertyMetadataOptions.AffectsRender,
                OnOpacityChange));

    /// <summary>
    /// Offset distance of the shadow, with negatives reset to 0. It only moves the tiles, so it is
    /// not part of the brush cache key.
    /// </summary>
    public static readonly DependencyProperty ShadowDepthProperty =
        DependencyProperty.Register(
            "ShadowDepth",
            typeof(double),
            typeof(FastShadow),
            new FrameworkPropertyMetadata(
                0.0,
                FrameworkPropertyMetadataOptions.AffectsRender,
                OnShadowDepthChange));

    /// <summary>
    /// Width of the fading band. OnRender grows the shadow by this much on every side.
    /// </summary>
    public static readonly DependencyProperty BlurRadiusProperty =
        DependencyProperty.Register(
            "BlurRadius",
            typeof(double),
            typeof(FastShadow),
            new FrameworkPropertyMetadata(
                10.0,
                FrameworkPropertyMetadataOptions.AffectsRender,
                OnBlurRadiusChange));

    /// <summary>
    /// Offset rotation in degrees. There is no callback, so any int is accepted, and like
    /// ShadowDepth it changes only geometry.
    /// </summary>
    public static readonly DependencyProperty DirectionProperty =
        DependencyProperty.Register(
            "Direction",
            typeof(int),
            typeof(FastShadow),
            new FrameworkPropertyMetadata(
                0,
                FrameworkPropertyMetadataOptions.AffectsRender,
                null));

    /// <summary>
    /// Brush cache shared by every FastShadow and searched linearly by Properties equality. This
    /// class adds an entry on each miss and never removes one.
    /// </summary>
    private static readonly Collection<Properties> UsedConfigs = new();

    public int CornerRadius
    {
        get => (int) GetValue(CornerRadiusProperty);

        set => SetValue(CornerRadiusProperty, value);
    }

    public SolidColorBrush Color
    {
        get => (SolidColorBrush) GetValue(ColorProperty);

        set => SetValue(ColorProperty, value);
    }

    public double Opacity
    {
        get => (double) GetValue(OpacityProperty);

        set => SetValue(OpacityProperty, value);
    }

    public double ShadowDepth
    {
        get => (double) GetValue(ShadowDepthProperty);

        set => SetValue(ShadowDepthProperty, value);
    }

    public double BlurRadius
    {
        get => (double) GetValue(BlurRadiusProperty);

        set => SetValue(BlurRadiusProperty, value);
    }

    public int Direction
    {
        get => (int) GetValue(DirectionProperty);

        set => SetValue(DirectionProperty, value);
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        // The returned brushes are indexed in the same order as the rects array built below.
        var config = ConfigExists();

        // These are the same formulas CreateBrushes uses, so tile sizes and the brushes' solid
        // fraction agree. With CornerRadius 0 and BlurRadius 10, corner is 2 and outerRadius is
        // 12.
        var corner = CornerRadius + (BlurRadius * 0.2);
        var outerRadius = BlurRadius + corner;
        // The vector (ShadowDepth, ShadowDepth) is rotated by Direction plus 45 degrees. With
        // depth 10 and Direction 0 the angle is 45°, so xt2 = 0 and yt2 ≈ 14.14, a shift straight
        // down. Direction -45 gives an angle of 0 and a shift of (10, 10).
        var angle = Direction + 45;

        var contentRect = new Rect(new Point(0, 0), new Size(RenderSize.Width, RenderSize.Height));
        // A 100×50 element with blur 10 becomes the box (-10, -10, 120, 70).
        contentRect.Inflate(BlurRadius, BlurRadius);

        var rad = angle * Math.PI / 180;
        var xt = ShadowDepth;
        var yt = ShadowDepth;
        var xt2 = (xt * Math.Cos(rad)) - (yt * Math.Sin(rad));
        var yt2 = (yt * Math.Cos(rad)) + (xt * Math.Sin(rad));

        var shadowRect = new TranslateTransform(xt2, yt2).TransformBounds(contentRect);

        // Tiles run clockwise from the top-left corner, with the centre last. Each Math.Max keeps
        // a size at 0 when the box is smaller than two outer radii, because a negative Size
        // throws; the corner tiles then overlap. For the 120×70 box with outerRadius 12, the edges
        // are 96 and 46 long.
        var rects = new Rect[9];

        rects[0] = new Rect
        {
            Location = new Point(shadowRect.X, shadowRect.Y),
            Size = new Size(outerRadius, outerRadius)
        };
        rects[1] = new Rect
        {
            Location = new Point(shadowRect.X + outerRadius, shadowRect.Y),
            Size = new Size(Math.Max(shadowRect.Width - (outerRadius * 2), 0), outerRadius)
        };
        rects[2] = new Rect
        {
            Location = new Point(shadowRect.Right - outerRadius, shadowRect.Y),
            Size = new Size(outerRadius, outerRadius)
        };
        rects[3] = new Rect
        {
            Location = new Point(shadowRect.Right - outerRadius, shadowRect.Y + outerRadius),
            Size = new Size(outerRadius, Math.Max(shadowRect.Height - (outerRadius * 2), 0))
        };
        rects[4] = new Rect
        {
            Location = new Point(shadowRect.Right - outerRadius, shadowRect.Bottom - outerRadius),
            Size = new Size(outerRadius, outerRadius)
        };
        rects[5] = new Rect
        {
            Location = new Point(shadowRect.X + outerRadius, shadowRect.Bottom - outerRadius),
            Size = new Size(Math.Max(shadowRect.Width - (outerRadius * 2), 0), outerRadius)
        };
        rects[6] = new Rect
        {
            Location = new Point(shadowRect.X, shadowRect.Bottom - outerRadius),
            Size = new Size(outerRadius, outerRadius)
        };
        rects[7] = new Rect
        {
            Location = new Point(shadowRect.X, shadowRect.Y + outerRadius),
            Size = new Size(outerRadius, Math.Max(shadowRect.Height - (outerRadius * 2), 0))
        };

        // Render rectangle
        rects[8] = new Rect
        {
            Location = new Point(shadowRect.X + outerRadius, shadowRect.Y + outerRadius),
            Size = new Size(
                Math.Max(shadowRect.Width - (outerRadius * 2), 0),
                Math.Max(shadowRect.Height - (outerRadius * 2), 0))
        };

        var brushesSave = config.Brushes;

        // These are the box edges and lines BlurRadius inside them. While the set is pushed, WPF
        // snaps drawing at these coordinates to device pixels.
        double[] vertical =
        {
            shadowRect.X,
            shadowRect.X + BlurRadius,
            shadowRect.Right - BlurRadius,
            shadowRect.Right
        };

        double[] horizontal =
        {
            shadowRect.Y,
            shadowRect.Y + BlurRadius,
            shadowRect.Bottom - BlurRadius,
            shadowRect.Bottom
        };

        // The Pop after the loop balances this push, so all nine tiles are drawn with the
        // guidelines.
        drawingContext.PushGuidelineSet(new GuidelineSet(vertical, horizontal));

        for (var i = 0; i < rects.Length; i++)
        {
            drawingContext.DrawRectangle(brushesSave[i], null, rects[i]);
        }

        drawingContext.Pop();
    }

    /// <summary>
    /// Setting the property here re-enters the callback with 0, which passes the check, so the
    /// reset stops after one step.
    /// </summary>
    private static void OnShadowDepthChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is FastShadow fs && (double) e.NewValue < 0)
        {
            fs.ShadowDepth = 0.0;
        }
    }

    private static void OnBlurRadiusChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is FastShadow fs && (double) e.NewValue < 0)
        {
            fs.BlurRadius = 0.0;
        }
    }

    /// <summary>
    /// Values outside 0..2 are pulled to the nearest limit: 1.5 stays, -0.3 becomes 0 and 3 becomes
    /// 2.
    /// </summary>
    private static void OnOpacityChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is FastShadow fs)
        {
            switch ((double) e.NewValue)
            {
                case < 0:
                    fs.Opacity = 0.0;
                    break;

                case > 2:
                    fs.Opacity = 2;
                    break;
            }
        }
    }

    /// <summary>
    /// Returns the cached entry equal to the current colour, corner, blur and opacity, or stores a
    /// new one. Two shadows with the same four settings share one brush array, whatever their depth
    /// or direction.
    /// </summary>
    private Properties ConfigExists()
    {
        var currentConf = new Properties(Color.Color, CornerRadius, BlurRadius, Opacity);
        var existingConf = UsedConfigs.FirstOrDefault(config => config.Equals(currentConf));
        if (existingConf != null)
        {
            currentConf = existingConf;
        }
        else
        {
            // Brushes are attached before the entry is added, so cached entries always carry them.
            currentConf.Brushes = CreateBrushes();
            UsedConfigs.Add(currentConf);
        }

        return currentConf;
    }

    /// <summary>
    /// The nine shadow brushes in the order of the tiles OnRender draws: top-left, top, top-right,
    /// right, bottom-right, bottom, bottom-left, left corner and edge tiles, then the centre. Each
    /// tile is outerRadius (BlurRadius plus the grown corner) thick; its inner part, as wide as the
    /// corner, is the full shadow colour, and its outer BlurRadius fades out. Opacity scales the
    /// colour's alpha (up to 2, doubled). The brushes are frozen, as the cache shares them.
    /// </summary>
    private Brush[] CreateBrushes()
    {
        var corner = CornerRadius + (BlurRadius * 0.2);
        var outerRadius = BlurRadius + corner;
        // This is the fraction of each tile painted at full colour. Corner 2 over outerRadius 12
        // gives about 0.167. When blur and corner radius are both 0, 1.0 is used instead of
        // dividing by zero.
        var solidRatio = outerRadius > 0 ? corner / outerRadius : 1.0;

        var full = Color.Color;
        // Alpha 113 stays 113 at opacity 1 and becomes 226 at opacity 2; results are held within
        // 0..255. Color is a struct, so this edits a copy and not the brush.
        full.A = (byte)Math.Min(255.0, Math.Max(0.0, full.A * Opacity));
        var clear = full;
        // The colour keeps the same RGB at zero alpha, so the fade ends fully transparent without
        // a shift in hue.
        clear.A = 0;

        GradientStopCollection Stops() => new()
        {
            new GradientStop(full, 0.0),
            new GradientStop(full, solidRatio),
            new GradientStop(clear, 1.0)
        };

        // The inner corner of each corner tile is the centre of its fade.
        Brush Corner(double x, double y) => new RadialGradientBrush(Stops())
        {
            Center = new Point(x, y),
            GradientOrigin = new Point(x, y),
            RadiusX = 1.0,
            RadiusY = 1.0
        };

        // Each edge fades from its inner side (start) to its outer side (end).
        Brush Edge(double x1, double y1, double x2, double y2) => new LinearGradientBrush(Stops(), new Point(x1, y1), new Point(x2, y2));

        // Coordinates are fractions of each tile under the default relative mapping, so a radius
        // of 1.0 from a corner reaches the tile's far sides. For example, Edge(0, 1, 0, 0) on the
        // top tile runs bottom to top.
        var brushes = new[]
        {
            Corner(1, 1),
            Edge(0, 1, 0, 0),
            Corner(0, 1),
            Edge(0, 0, 1, 0),
            Corner(0, 0),
            Edge(0, 0, 0, 1),
            Corner(1, 0),
            Edge(1, 0, 0, 0),
            new SolidColorBrush(full)
        };

        foreach (var brush in brushes)
        {
            // Frozen brushes are read-only, which lets one cached array serve every instance.
            brush.Freeze();
        }

        return brushes;
    }

    /// <summary>
    /// Cache key. Brushes is excluded from Equals and GetHashCode, so a freshly built key can match
    /// a stored one.
    /// </summary>
    private class Properties
    {
        private readonly double opacity;
        private readonly double blurRadius;
        private readonly int cornerRadius;
        private readonly Color shadowColor;

        public Brush[] Brushes { get; set; }

        public Properties(Color color, int corner, double blur, double opa)
        {
            this.shadowColor = color;
            this.cornerRadius = corner;
            this.blurRadius = blur;
            this.opacity = opa;
        }

        /// <summary>
        /// Only objects of exactly this type can be equal; subclasses never match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != typeof(Properties))
            {
                return false;
            }

            return this.Equals((Properties) obj);
        }

        public override int GetHashCode() =>
            unchecked(((((((this.opacity.GetHashCode() * 397) ^
                           this.blurRadius.GetHashCode()) * 397) ^
                         this.cornerRadius) * 397) ^
                      this.shadowColor.GetHashCode()));

        public bool Equals(Properties other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Doubles compare with Equals, so two NaN values count as equal here, unlike with ==.
            return other.opacity.Equals(this.opacity) &&
                   other.blurRadius.Equals(this.blurRadius) &&
                   other.cornerRadius == this.cornerRadius &&
                   other.shadowColor.Equals(this.shadowColor);
        }
    }
}
