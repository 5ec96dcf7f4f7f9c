/*
 * Adds a text label and a translate transform to cursor echo visuals. Setting Label formats the
 * text at size 12 with the current LabelTextBrush and asks the subclass to rebuild LabelRect. The
 * offset methods move the visual by changing the transform and trigger a redraw.
 */
using System;
using System.Windows;
using System.Windows.Media;

using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.VisualHosts;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos
{
	public abstract class CursorEchoVisualWithTransformAdjustmentBase : CursorEchoVisualForIDrawingBase
	{
		private System.String label;
		protected Rect LabelRect;
		private Int32 labelPositionOffsetX;

		protected abstract void CreateLabelRect();

		protected CursorEchoVisualWithTransformAdjustmentBase(VisualHostBase visualHostBase, Double zoomValue, IDrawing2 drawing2)
			: base(visualHostBase, zoomValue, drawing2)
		{
			this.LabelTextBrush = Brushes.Black;
		}

		#region Properties
		public FormattedText FormattedText { get; set; }

		public SolidColorBrush LabelFillBrush { get; set; }

		public SolidColorBrush LabelTextBrush { get; set; }

		protected String Label
		{
			get
			{
				return this.label;
			}
			set
			{
				this.label = value;

				// The brush is captured here, so LabelTextBrush has to be set before Label; a
				// later brush change shows no effect until Label is assigned again.
				this.FormattedText = DrawingToolsHelper.CreateFormattedStandardText(value, this.LabelTextBrush, 12);
				
				this.CreateLabelRect();
			}
		}

		protected Int32 LabelPositionOffsetX
		{
			get
			{
				return this.labelPositionOffsetX;
			}
			set
			{
				if (this.labelPositionOffsetX == value)
					return;

				this.labelPositionOffsetX = value;
				this.LabelRect.X = this.LabelPositionOffsetX;
			}
		}

		/// <summary>
		/// Not created in this class; it has to be assigned before either offset method runs, since
		/// both read it.
		/// </summary>
		protected TranslateTransform TranslateTransform { get; set; }
		#endregion

		#region Methods
		public virtual void SetHorizontalOffset(Double transformX)
		{
			// A change of 0.1 pixel or less keeps the old X, yet drawing is always restarted. The
			// vertical method below skips both steps, so moving Y from 50 to 50.05 does nothing.
			if (Math.Abs(this.TranslateTransform.X - transformX) > 0.1d)
			{
				this.TranslateTransform.X = transformX;
			}
			
			this.InitiateDrawing();
		}

		public void SetVerticalOffset(Double transformY)
		{
			if (Math.Abs(this.TranslateTransform.Y - transformY) > 0.1d)
			{
				this.TranslateTransform.Y = transformY;
				this.InitiateDrawing();
			}
		}
		#endregion
	}
}
