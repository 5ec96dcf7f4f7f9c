/*
 * Wraps one editable colour for binding. DataColor holds the current value, Color is a shortcut
 * that swaps in a new DataColor, and InitialColor keeps the colour seen when the picker popup
 * opened. Every change to DataColor raises notifications for the derived properties and then fires
 * ColorChanged, which listeners such as the grid options view model use to react. ColorImage
 * renders a small swatch of the current colour.
 */
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Phx.Components.UI.VmControls.Common.GridOptions
{
    public class ColorOption : BindingBase
    {
        public ColorOption(Color color)
        {
            DataColor = new DataColor(color);
            InitialColor = color;
        }

        public ColorOption(DataColor dataColor)
        {
            DataColor = dataColor;
            InitialColor = dataColor.Color;
        }
        /// <summary>
        /// The parameterless form starts with black as the current colour and dark red as
        /// InitialColor, so the two differ until the popup opens.
        /// </summary>
        public ColorOption()
        {
          DataColor = new DataColor( Colors.Black);
          InitialColor = Colors.DarkRed;
        }

        #region Properties
        public Color Color
        {
            get => dataColor.Color;
            set
            {
                if (dataColor.Color != value)
                {
                    // The DataColor is replaced rather than mutated, so the DataColor setter runs
                    // and raises every notification and ColorChanged.
                    DataColor = new DataColor(value);
                }

            }
        }

        public DataColor DataColor
        {
            get => dataColor;
            set
            {
                if (dataColor != value)
                {
                    dataColor = value;
                    OnAutoPropertyChanged();
                    // Color and ColorImage both read from dataColor, so bindings to them need
                    // these notifications to refresh.
                    OnPropertyChanged(() => Color);
                    OnPropertyChanged(() => InitialColor);
                    OnPropertyChanged(() => ColorImage);

                    // The event fires after the field is assigned, so handlers that read DataColor
                    // back see the new value, the same one passed as the argument.
                    weakColorChangEvent.FireEvent(this, value);
                }
            }
        }

        /// <summary>
        /// Subscriptions are stored in weakColorChangEvent instead of a delegate field; removing a
        /// handler requires the same handler instance.
        /// </summary>
        public event EventHandler<DataColor> ColorChanged
        {
            add
            {
                weakColorChangEvent.Add(value);
            }

            remove
            {
                weakColorChangEvent.Remove(value);
            }
        }


        /// <summary>
        /// A fresh bitmap is rendered on every read; nothing is cached.
        /// </summary>
        public System.Windows.Media.ImageSource ColorImage { get => RenderBitmap(DataColor.Color); }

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


        #endregion

        #region Event Handling

        /// <summary>
        /// Snapshots the current colour into InitialColor each time the popup opens; the signature
        /// matches a routed event handler, so the view can attach it directly.
        /// </summary>
        public void ColorPopupOpened(object sender, System.Windows.RoutedEventArgs e)
        {
            InitialColor = DataColor.Color;
        }

        #endregion

        #region Helpers

        private DataColor dataColor = new DataColor();
        private Color initialColor = Colors.DarkRed;

        private readonly UiWeakEvent weakColorChangEvent = new UiWeakEvent(nameof(ColorOption) + " - " + nameof(Color) + " Change");
        internal static ImageSource RenderBitmap(Color col)
        {
            // Creates a 16 by 16 Pbgra32 bitmap at the raw screen DPI and fills it with a solid
            // brush of the colour, with no outline pen.
            var bmp=new RenderTargetBitmap(16,16,ScreenInformation.RawDpiX,ScreenInformation.RawDpiY,PixelFormats.Pbgra32);
            var dv=new DrawingVisual();
            var r=new System.Windows.Rect();
            r.Width = 16;
            r.Height = 16;

            using (DrawingContext dc = dv.RenderOpen())
            {
                dc.DrawRectangle(new SolidColorBrush(col), null, r);
            }
            bmp.Render(dv);
            return bmp;
        }
        #endregion

    }
}
