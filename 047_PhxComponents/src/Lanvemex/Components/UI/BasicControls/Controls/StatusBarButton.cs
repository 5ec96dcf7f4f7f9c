using Phx.Components.Infrastructure;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using ActiproSoftware.Windows.Themes;
using System.Windows.Media.Imaging;
using ActiproSoftware.Windows.Media;

namespace Phx.Components.UI.BasicControls.Controls
{
	public class StatusBarButton : ToggleButton, ICleanup
	{
		public StatusBarButton()
		{
			// Static event: the button stays referenced by ThemeManager until Cleanup is called.
			ThemeManager.CurrentThemeChanged += OnCurrentThemeChanged;
			Focusable = false;
			RefreshIcon();
		}

		public static readonly DependencyProperty IconBrushProperty =
			DependencyProperty.Register(
				"IconBrush", typeof(Brush), typeof(StatusBarButton), new PropertyMetadata(null, IconBrushPropertyChangedCallback));

		public static readonly DependencyProperty IconHeightProperty =
			DependencyProperty.Register(
				"IconHeight", typeof(double), typeof(StatusBarButton), new PropertyMetadata(16.0));

		public static readonly DependencyProperty IconWidthProperty =
			DependencyProperty.Register(
				"IconWidth", typeof(double), typeof(StatusBarButton), new PropertyMetadata(16.0));

		public static readonly DependencyProperty InverseIconBrushProperty =
			DependencyProperty.Register(
				"InverseIconBrush", typeof(Brush), typeof(StatusBarButton), new PropertyMetadata(null, IconBrushPropertyChangedCallback));

		public static readonly DependencyPropertyKey IconBrushToDisplayProperty =
			DependencyProperty.RegisterReadOnly(
				"IconBrushToDisplay", typeof(Brush), typeof(StatusBarButton), new PropertyMetadata(null));

		public static readonly DependencyProperty IsToggleButtonWorkingAsButtonProperty =
			DependencyProperty.Register(
				"IsToggleButtonWorkingAsButton", typeof(bool), typeof(StatusBarButton), new PropertyMetadata(false));

		public static readonly DependencyProperty IconStrokeBrushProperty =
			DependencyProperty.Register(
				"IconStrokeBrush", typeof(Brush), typeof(StatusBarButton), new PropertyMetadata(null));

		public static readonly DependencyProperty IconStrokeThicknessProperty =
			DependencyProperty.Register(
				"IconStrokeThickness", typeof(double), typeof(StatusBarButton), new PropertyMetadata(0.0));
				
		/// <summary>
		/// Gets or sets the stroke <see cref="Brush"/> to appear for the icon of the <see cref="StatusBarButton"/>.
		/// </summary>
		/// <value>
		/// A <see cref="Brush"/> that determines the stroke to paint the icon of the 
		/// <see cref="StatusBarButton"/>. The default value is <c>null</c>.
		/// </value>
		public Brush IconStrokeBrush
		{
			get => (Brush)GetValue(IconStrokeBrushProperty);
			set => SetValue(IconStrokeBrushProperty, value);
		}

		/// <summary>
		/// Gets or sets the stroke thickness for the icon of the <see cref="StatusBarButton"/>.
		/// </summary>
		/// <value>
		/// A <see cref="double"/> that determines the thickness of the stroke for the icon of the
		/// <see cref="StatusBarButton"/>. The default value is 0.
		/// </value>
		public double IconStrokeThickness
		{
			get => (double)GetValue(IconStrokeThicknessProperty);
			set => SetValue(IconStrokeThicknessProperty, value);
		}

		/// <summary>
		/// Gets or sets the <see cref="Brush"/> to appear for the icon of the <see cref="StatusBarButton"/>.
		/// </summary>
		/// <value>
		/// A <see cref="Brush"/> that determines the fill to paint the icon of the 
		/// <see cref="StatusBarButton"/>. The default value is <c>null</c>.
		/// </value>
		public Brush IconBrush
		{
			get => (Brush)GetValue(IconBrushProperty);
			set => SetValue(IconBrushProperty, value);
		}

		/// <summary>
		/// Gets or sets the height of the icon of the <see cref="StatusBarButton"/>.
		/// </summary>
		/// <value>
		/// A <see cref="double"/> that specifies the height of the icon of the 
		/// <see cref="StatusBarButton"/>. The default value is 16.
		/// </value>
		public double IconHeight
		{
			get => (double)GetValue(IconHeightProperty);
			set => SetValue(IconHeightProperty, value);
		}

		/// <summary>
		/// Gets or sets the width of the icon of the <see cref="StatusBarButton"/>.
		/// </summary>
		/// <value>
		/// A <see cref="double"/> that specifies the width of the icon of the 
		/// <see cref="StatusBarButton"/>. The default value is 16.
		/// </value>
		public double IconWidth
		{
			get => (double)GetValue(IconWidthProperty);
			set => SetValue(IconWidthProperty, value);
		}

		/// <summary>
		/// Gets or sets the <see cref="Brush"/> to appear to high light the icon of the <see cref="StatusBarButton"/> when checked (inversion).
		/// </summary>
		/// <value>
		/// A <see cref="Brush"/> that determines the fill to paint the icon of the 
		/// <see cref="StatusBarButton"/> when clicked. The default value is <c>null</c>.
		/// </value>
		public Brush InverseIconBrush
		{
			get => (Brush)GetValue(InverseIconBrushProperty);
			set => SetValue(InverseIconBrushProperty, value);
		}

		/// <summary>
		/// This property intend to be set by internal code only.
		/// </summary>
		public Brush IconBrushToDisplay => (Brush)GetValue(IconBrushToDisplayProperty.DependencyProperty);

		/// <summary>
		/// Gets or sets the value indicating whether the <see cref="StatusBarButton"/> is working as a Button.
		/// </summary>
		/// <value>
		/// A <see cref="bool"/> that determines whether the <see cref="StatusBarButton"/> is working as a Button.
		/// Meaning that it can be clicked only if it is not checked.
		/// </value>
		public bool IsToggleButtonWorkingAsButton
		{
			get => (bool)GetValue(IsToggleButtonWorkingAsButtonProperty);
			set => SetValue(IsToggleButtonWorkingAsButtonProperty, value);
		}

		public void Cleanup()
		{
			ThemeManager.CurrentThemeChanged -= OnCurrentThemeChanged;
		}

		/// <summary>
		/// Raises the <see cref="ButtonBase.Click"/> event.
		/// </summary>
		protected override void OnClick()
		{
			if (this.IsToggleButtonWorkingAsButton)
			{
				if (this.IsChecked.HasValue)
				{
					if (this.IsChecked.Value)
					{
						// Working as a button, a checked button swallows clicks, so it cannot be
						// unchecked by the user and raises no Click.
						return; // Do not raise events if checked.
					}
				}
			}

			base.OnClick();
		}

		/// <summary>
		/// Raises the <see cref="ToggleButton.Checked" /> routed event.
		/// </summary>
		protected override void OnChecked(RoutedEventArgs e)
		{
			RefreshIcon();
			base.OnChecked(e);
		}

		/// <summary>
		/// Raises the <see cref="ToggleButton.Unchecked" /> routed event.
		/// </summary>
		/// <param name="e">Provides data about the event.</param>
		protected override void OnUnchecked(RoutedEventArgs e)
		{
			RefreshIcon();
			base.OnUnchecked(e);
		}

		private static void IconBrushPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is StatusBarButton button)
			button.RefreshIcon();
		}

		/// <summary>
		/// Refresh the icon with the required value.
		/// 
		/// For <see cref="ToggleButton"/>, refreshes the icon based on the <b>IsChecked</b> property. If it is checked, then use InverseIconBrush.
		/// Otherwise, use IconBrush for other states (Unchecked and NULL).
		/// </summary>
		private void RefreshIcon()
		{
			// When your control exposes an IsChecked property that is bindable at design time, refreshing should be performed in a property setter, not in the OnChecked or OnUnchecked methods.
			if (this.IsChecked.HasValue)
			{
				// Checked shows InverseIconBrush; unchecked and indeterminate (null) show
				// IconBrush.
				SetValue(IconBrushToDisplayProperty, this.IsChecked.Value ? this.InverseIconBrush : this.IconBrush);
			}
			else
			{
				SetValue(IconBrushToDisplayProperty, this.IconBrush);
			}
		}


		/// <summary>
		/// To get the "new" icons, we need to convert the brach into a bitmap, 
		/// then get an "updated" icon compatible with the current color.
		/// This should be called after every IconBrush or InverseIconBrush changes.
		/// </summary>
		private void OnCurrentThemeChanged(object sender, EventArgs e)
		{
			if (IconBrush != null)
			{
				// If IconBrush cannot be converted, the method returns early, so InverseIconBrush
				// is not refreshed either.
				BitmapSource bitmapSourceFromBrush = BitmapSourceFromBrush(IconBrush); if (bitmapSourceFromBrush == null) return;
				ImageBrush newImageBrush = new ImageBrush(ImageProvider.Default.GetImageSource(bitmapSourceFromBrush, new ImageProviderRequest()));
				// Assigning the new brush raises IconBrushPropertyChangedCallback, which refreshes
				// IconBrushToDisplay.
				IconBrush = newImageBrush;
			}
			if (InverseIconBrush != null)
			{
				BitmapSource bitmapSourceFromBrush = BitmapSourceFromBrush(InverseIconBrush); if (bitmapSourceFromBrush == null) return;
				ImageBrush newInverseImageBrush = new ImageBrush(ImageProvider.Default.GetImageSource(bitmapSourceFromBrush, new ImageProviderRequest()));
				// Each theme change rasterises the previous result again, so the icon is always
				// converted from the last bitmap rather than from the brush first supplied.
				InverseIconBrush = newInverseImageBrush;
			}

		}

		private static BitmapSource BitmapSourceFromBrush(Brush drawingBrush)
		{
			if (drawingBrush == null) return null;

			// Convert drawing brush to bitmap source, and then convert bitmap source to image source.
			const double ICON_SIZE = 16;
			PixelFormat pixelFormat = PixelFormats.Pbgra32;
			// The pixel size is fixed at 16×16 whatever IconWidth and IconHeight say, and it is
			// rendered at the raw screen DPI.
			var bitmap = new RenderTargetBitmap(16, 16, ScreenInformation.RawDpiX, ScreenInformation.RawDpiY, pixelFormat);
			var visual = new DrawingVisual();
			using (DrawingContext context = visual.RenderOpen())
			{
				// The brush fills a rectangle scaled by the DPI, so that it covers exactly the
				// 16×16 pixels of the bitmap.
				context.DrawRectangle(drawingBrush, null, new Rect(0, 0, ICON_SIZE * 96.0 / ScreenInformation.RawDpiX, ICON_SIZE * 96.0 / ScreenInformation.RawDpiY));
			}
			bitmap.Render(visual);
			return bitmap;
		}
	}
}
