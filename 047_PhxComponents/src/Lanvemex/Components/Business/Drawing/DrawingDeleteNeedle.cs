using System;
using System.Collections.Generic;

using Phx.Components.Data;

namespace Phx.Components.Business.Drawing
{
	/// <summary>
	/// Drawing for delete mode.
	/// </summary>
	internal sealed class DrawingDeleteNeedle : Drawing
	{
		public DrawingDeleteNeedle()
		{
			// Fixed settings: auto thickness, centred stroke and no parity, because delete lines
			// offer no user settings.
			this.ThicknessMode = ThicknessMode.Auto;
			this.ThicknessAdjustment = Phx.Components.Native.Drawing.Adjustment.Centered;
			this.ParityModeX = Parity.Undefined;
			this.ParityModeY = Parity.Undefined;
		}

		/// <summary>
		/// The display of the delete line drawing doesn't change in any case during its declaration.
		/// So there is no sense in letting it change the number of hit points, which is used while ploting on the raster field.
		/// </summary>
		public override bool HasFixedNumberOfGraspers => true;

		public override int MaxGraspers => 2;

		protected override Dictionary<int, List<LanvemexSpan<int>>> RenderDrawing
		{
			get
			{
				Dictionary<int, List<LanvemexSpan<int>>> retValue = new ();
				if (this.Count < 2)
				{
					// A single grasper renders one hit point so the start is visible before the
					// second grasper exists.
					if (this.Count == 1)
					{
						List<LanvemexSpan<int>> spans = new () { new LanvemexSpan<int>(this.Graspers[0].X, 1) };
						retValue.Add(this.Graspers[0].Y, spans);
					}

					return retValue;
				}

				SpanRenderer spanRenderer = new (this.Graspers[0], this.Graspers[1], retValue);
				// Only the first grasper's row is used: the line runs horizontally from the first
				// grasper to the x of the second.
				spanRenderer.RenderLine(this.Graspers[0], new Position<int>(this.Graspers[1].X, this.Graspers[0].Y));
				return retValue;
			}
		}

		/// <summary>
		/// Returns always false, because this drawing supports no settings at all.
		/// </summary>
		public override bool CanResetSettings()
		{
			return false;
		}

		/// <summary>
		/// As each drawing type provides its own type of settings, there is a defined numbers of settings to load from and save to the configuration Registry.
		/// </summary>
		// ReSharper disable once EmptyMethod
		internal override void LoadDefaultSettings()
		{
		}
	}
}
