using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Controls;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Columns
{
	public class DataGridImageColumn : DataGridColumnBase
	{
		static DataGridImageColumn()
		{
			// The column's ElementStyle and EditingElementStyle default to the shared styles below
			// unless a caller sets them, so every instance starts with the same margin and
			// background.
			DataGridBoundColumn.ElementStyleProperty.OverrideMetadata(typeof(DataGridImageColumn), new FrameworkPropertyMetadata(DefaultElementStyle));
			DataGridBoundColumn.EditingElementStyleProperty.OverrideMetadata(typeof(DataGridImageColumn), new FrameworkPropertyMetadata(DefaultEditingElementStyle));
		}

		private static Style defaultEditingElementStyle;
		public static Style DefaultEditingElementStyle
		{
			get
			{
				// Built lazily on first read; the static constructor reads it while registering
				// metadata, so that read creates it.
				if (defaultEditingElementStyle == null)
				{
					var style = new Style(typeof(OverlayImage));
					style.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(6)));

					// An alpha of 0x01 is almost invisible but still non-null, so the picture's
					// transparent areas keep taking mouse hits within the cell.
					var background = new SolidColorBrush(Color.FromArgb(0x01, 0x00, 0x00, 0x00));
					// Freezing lets the single brush be shared by every cell the sealed style is
					// applied to.
					background.Freeze();
					style.Setters.Add(new Setter(Control.BackgroundProperty, background));

					// Sealing makes the style read-only; it is cached once and handed to every
					// column, so later edits would be rejected rather than leak into all grids.
					style.Seal();
					defaultEditingElementStyle = style;
				}
				return defaultEditingElementStyle;
			}
		}

		private static Style defaultElementStyle;
		public static Style DefaultElementStyle
		{
			get
			{
				if (defaultElementStyle == null)
				{
					var style = new Style(typeof(OverlayImage));
					style.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(6)));

					var background = new SolidColorBrush(Color.FromArgb(0x01, 0x00, 0x00, 0x00));
					background.Freeze();
					style.Setters.Add(new Setter(Control.BackgroundProperty, background));

					style.Seal();
					defaultElementStyle = style;
				} 
				return defaultElementStyle;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DataGridImageColumn"/> class.
		/// </summary>
		public DataGridImageColumn() : base()
		{
		}

		private System.Windows.Data.BindingBase overlayBinding;
		public System.Windows.Data.BindingBase OverlayBinding
		{
			get { return this.overlayBinding; }
			set
			{
				// Assigning the same binding again raises no notification, so cells are not
				// rebound needlessly.
				if (this.OverlayBinding != value)
				{
					this.overlayBinding = value;
					this.NotifyPropertyChanged("OverlayBinding");
				}
			}
		}


		/// <summary>
		/// Creates the editing element that is used to edit the cell content.
		/// </summary>
		/// <param name="cell">The cell that will contain the generated element.</param>
		/// <param name="dataItem">The item to be edited.</param>
		/// <returns>A new editing element that is bound to the column's <see cref="DataGridBoundColumn.Binding" />.</returns>
		protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
		{
			return GenerateImage(cell, true);
		}

		/// <summary>
		/// Creates the element used to display the value from the specified cell.
		/// </summary>
		/// <param name="cell">The cell that will contain the generated element.</param>
		/// <param name="dataItem">The item to be edited.</param>
		/// <returns>A new element that is bound to the column's <see cref="DataGridBoundColumn.Binding" />.</returns>
		protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
		{
			return GenerateImage(cell, false);
		}

		protected override void RefreshCellContent(FrameworkElement element, string propertyName)
		{
			var cell = element as DataGridCell;
			if (cell != null)
			{
				// If the cell holds no OverlayImage, image is null and it is passed to
				// ApplyBinding as such.
				var image = cell.Content as OverlayImage;

				if (propertyName == "OverlayBinding")
				{
					ApplyBinding(image, OverlayImage.OverlayBrushProperty, this.OverlayBinding);
				}
				
			}

			base.RefreshCellContent(element, propertyName);
		}

		private OverlayImage GenerateImage(DataGridCell cell, bool isEditing)
		{
			// An existing OverlayImage in the cell is reused instead of replaced when switching
			// between display and editing.
			var image = cell?.Content as OverlayImage ?? new OverlayImage();

			ApplyStyle(isEditing, true, image);
			ApplyBaseBindings(image);

			ApplyBinding(image, OverlayImage.SourceProperty);
			ApplyBinding(image, OverlayImage.OverlayBrushProperty, this.OverlayBinding);
			
			return image;
		}
	}
}
