using System.Collections.Generic;

using Phx.Components.Data;

namespace Phx.Components.Business.Drawing
{
	/// <summary>
	/// A delete row drawing. This drawing is used by the automatic production pre-calculation facility. The drawing render method will paint a blanking line related to the first
	/// and the second grasper, keeping the x-coordinate of the first grasper in every case.
	/// </summary>
	internal sealed class DrawingDeleteRow : Drawing
	{
		public override bool HasFixedNumberOfGraspers => true;

		/// <summary>
		/// Returns 2. This is the number of graspers used to bound a row drawing.
		/// </summary>
		public override int MaxGraspers => 2;

		/// <summary>
		/// Renders the blanking line on the x-coordinate of the first grasper, starting with the y-coordinate of the first grasper and ending with the y-coordinate of the second
		/// grasper.
		/// </summary>
		protected override Dictionary<int, List<LanvemexSpan<int>>> RenderDrawing
		{
			get
			{
				Dictionary<int, List<LanvemexSpan<int>>> retValue = new ();
				if (this.Count < 2)
				{
					// A single grasper renders one hit point; without any grasper the result is
					// empty.
					if (this.Count == 1)
					{
						List<LanvemexSpan<int>> spans = new () { new LanvemexSpan<int>(this.Graspers[0].X, 1) };
						retValue.Add(this.Graspers[0].Y, spans);
					}

					return retValue;
				}

				// The end point reuses the first grasper's x, so the line is always vertical
				// whatever x the second grasper has.
				SpanRenderer spanRenderer = new (this.Graspers[0], this.Graspers[1], retValue);
				spanRenderer.RenderLine(this.Graspers[0], new Position<int>(this.Graspers[0].X, this.Graspers[1].Y));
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
