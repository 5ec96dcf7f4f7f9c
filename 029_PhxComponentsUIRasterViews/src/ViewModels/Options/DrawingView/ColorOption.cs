using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.RasterViews.ViewModels.Options.DrawingView;

/// <summary>
///   DataColor for Viewmodels
/// </summary>
/// <seealso cref="Phx.Components.UI.BasicControls.BaseClasses.BindingBase" />
public class ColorOption : BindingBase
{
    /// <summary>
    ///   The weak color chang event
    /// </summary>
    private readonly UiWeakEvent weakColorChangEvent = new("ColorOption - Color Change");

    /// <summary>
    ///   The DataColor as property
    /// </summary>
    private DataColor dataColor = new();

    /// <summary>
    ///   The initial color
    /// </summary>
    private Color initialColor = Colors.DarkRed;

    /// <summary>
    ///   Initializes a new instance of the <see cref="ColorOption" /> class.
    /// </summary>
    /// <param name="color">The color.</param>
    public ColorOption(Color color)
    {
        // DataColor is set first so the colour, the swatch and the notifications are in place
        // before InitialColor. No ColorChanged handler can be attached yet, so nothing outside
        // sees this first value.
        DataColor = new DataColor(color);
        InitialColor = color;
    }

    /// <summary>
    ///   Initializes a new instance of the <see cref="ColorOption" /> class.
    /// </summary>
    public ColorOption(DataColor dataColor)
    {
        // The given instance is stored as is, not copied, and InitialColor starts from its colour.
        DataColor = dataColor;
        InitialColor = dataColor.Color;
    }

    /// <summary>
    ///   Initializes a new instance of the <see cref="ColorOption" /> class.
    /// </summary>
    public ColorOption()
    {
        DataColor = new DataColor(Colors.Black);
        InitialColor = Colors.DarkRed;
    }

    /// <summary>
    ///   Gets or sets the color.
    /// </summary>
    /// <value>The color.</value>
    public Color Color
    {
        get { return dataColor.Color; }
        set
        {
            // A new DataColor is built only when the colour really differs, so setting the same
            // colour raises no notifications and no ColorChanged.
            if (dataColor.Color != value)
            {
                DataColor = new DataColor(value);
            }
        }
    }

    /// <summary>
    ///   Gets or sets the color.
    /// </summary>
    /// <value>The color.</value>
    public DataColor DataColor
    {
        get => dataColor;
        set
        {
            // Equal values are ignored, so re-assigning the current DataColor neither notifies
            // bindings nor fires ColorChanged.
            if (dataColor != value)
            {
                dataColor = value;
                OnAutoPropertyChanged();
                // Color and ColorImage are both derived from dataColor, so their bindings must be
                // told as well. ColorChanged fires last, after every binding has been notified.
                OnPropertyChanged(() => Color);
                OnPropertyChanged(() => InitialColor);
                OnPropertyChanged(() => ColorImage);
                weakColorChangEvent.FireEvent(this, value);
            }
        }
    }

    /// <summary>
    ///   Occurs when [color changed].
    /// </summary>
    public event EventHandler<DataColor> ColorChanged
    {
        add => weakColorChangEvent.Add(value);
        remove => weakColorChangEvent.Remove(value);
    }

    /// <summary>Gets the color image.</summary>
    /// <value>The color image.</value>
    public ImageSource ColorImage => RenderBitmap(DataColor.Color);

    /// <summary>
    ///   Gets or sets the initial color.
    /// </summary>
    /// <value>The initial color.</value>
    public Color InitialColor
    {
        get => initialColor;
        set
        {
            if (initialColor != value)
            {
                initialColor = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    ///   Colors the popup opened.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
    public void ColorPopupOpened(object sender, RoutedEventArgs e)
    {
        // This takes a snapshot when the popup opens, so InitialColor holds the colour as it was
        // before this edit began.
        InitialColor = DataColor.Color;
    }

    /// <summary>
    ///   Builds a bitmap with the color as a rectange.
    /// </summary>
    /// <param name="col">The color.</param>
    /// <returns>ImageSource.</returns>
    internal static ImageSource RenderBitmap(Color col)
    {
        // The swatch is a 16 x 16 square rendered at the screen's raw DPI. A new bitmap is built
        // on every call, so each read of ColorImage renders again.
        const int size = 16;
        var bmp = new RenderTargetBitmap(size, size, ScreenInformation.RawDpiX, ScreenInformation.RawDpiY,
                                         PixelFormats.Pbgra32);
        var drawingVisual = new DrawingVisual();
        var rectangle = new Rect { Width = size, Height = size };
        using (var dc = drawingVisual.RenderOpen())
        {
            // A null pen draws the fill with no outline.
            dc.DrawRectangle(new SolidColorBrush(col), null, rectangle);
        }

        bmp.Render(drawingVisual);
        return bmp;
    }
}
