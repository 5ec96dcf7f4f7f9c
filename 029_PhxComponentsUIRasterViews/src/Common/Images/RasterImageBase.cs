using System.Windows;

namespace Phx.Components.UI.RasterViews.Common.Images
{
	/// <summary>
	/// Base class for a ctrl which should display a raster image. Provides a smooth scroll capability, otherwise the image is jittering by 
	/// moving it because intern the image is given as a per ctrl (vertically and horizontally) pixel amount and not rounded to zoom value. 
	/// </summary>
	/// <seealso cref="System.Windows.Controls.Image" />
	public class RasterImageBase : System.Windows.Controls.Image
	{
		#region Constructors

		public RasterImageBase()
		{
			// Aliased edges keep the raster cells' pixel borders sharp instead of blended.
			VisualEdgeMode = System.Windows.Media.EdgeMode.Aliased;
		}

		#endregion

		#region DependencyPropertys

		public double HorizontalOffset
		{
			get { return (double)GetValue(HorizontalOffsetProperty); }
			set { SetValue(HorizontalOffsetProperty, value); }
		}

		public Size NdAreaCellSize
		{
			get { return (Size)GetValue(NdAreaCellSizeProperty); }
			set { SetValue(NdAreaCellSizeProperty, value); }
		}

		public double VerticalOffset
		{
			get { return (double)GetValue(VerticalOffsetProperty); }
			set { SetValue(VerticalOffsetProperty, value); }
		}

		public double ZoomValue
		{
			get { return (double)GetValue(ZoomValueProperty); }
			set { SetValue(ZoomValueProperty, value); }
		}

		public static readonly DependencyProperty ZoomValueProperty =
			DependencyProperty.Register("ZoomValue", typeof(double), typeof(RasterImageBase),
				new FrameworkPropertyMetadata(1.0, ZoomValuePropertyChangedCallback));

		public static readonly DependencyProperty HorizontalOffsetProperty =
			DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(RasterImageBase),
				new FrameworkPropertyMetadata(0.0, HorizontalOffsetPropertyChangedCallback));

		public static readonly DependencyProperty VerticalOffsetProperty =
			DependencyProperty.Register("VerticalOffset", typeof(double), typeof(RasterImageBase),
				new FrameworkPropertyMetadata(0.0, VerticalOffsetPropertyChangedCallback));

		/// <summary>
		/// Defaults to a 0 x 0 size, which makes the offset divisions below divide by zero until a
		/// cell size is set.
		/// </summary>
		public static readonly DependencyProperty NdAreaCellSizeProperty =
			DependencyProperty.Register("NdAreaCellSize", typeof(Size), typeof(RasterImageBase),
				new PropertyMetadata(default(Size)));

		#endregion

		#region Private Methods

		/// <summary>
		/// Moves the image left by the part of the horizontal offset inside the current cell.
		/// </summary>
		static void AdjustHorizontalOffsetForSmoothScrolling(RasterImageBase rasterImageBase)
		{
			var remainder = rasterImageBase.HorizontalOffset - (int)(rasterImageBase.HorizontalOffset / rasterImageBase.NdAreaCellSize.Width) *
							rasterImageBase.NdAreaCellSize.Width;

			var margin = rasterImageBase.Margin;
			margin.Left = -remainder;
			rasterImageBase.Margin = margin;
		}

		/// <summary>
		/// Moves the image up by the part of the offset inside the current cell. For example, an
		/// offset of 25 with cell height 10 keeps 20 for whole cells and sets the top margin to -5.
		/// </summary>
		static void AdjustVerticalOffsetForSmoothScrolling(RasterImageBase rasterImageBase)
		{
			// The int cast truncates toward zero, so negative offsets keep a negative remainder.
			var remainder = rasterImageBase.VerticalOffset - (int)(rasterImageBase.VerticalOffset / rasterImageBase.NdAreaCellSize.Height) *
							rasterImageBase.NdAreaCellSize.Height;

			var margin = rasterImageBase.Margin;
			margin.Top = -remainder;
			rasterImageBase.Margin = margin;
		}

		static void HorizontalOffsetPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is RasterImageBase rasterImage)
			{
				AdjustHorizontalOffsetForSmoothScrolling(rasterImage);
			}
		}

		static void VerticalOffsetPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is RasterImageBase rasterImage)
			{
				AdjustVerticalOffsetForSmoothScrolling(rasterImage);
			}
		}

		/// <summary>
		/// Both margins are recomputed on a zoom change.
		/// </summary>
		static void ZoomValuePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is RasterImageBase rasterImage)
			{
				AdjustHorizontalOffsetForSmoothScrolling(rasterImage);
				AdjustVerticalOffsetForSmoothScrolling(rasterImage);
			}
		}

		#endregion
	}
}
