using System;

namespace Phx.Components.Data.PatternData.Shape
{
	/// <summary>
	/// Fixed anchor ids so the automatic left and right safety distances can be told apart from
	/// user anchors.
	/// </summary>
	public static class AnchorIds
	{
		/// <summary>
		/// This Id is used for the default safety distance anchor on the left side.
		/// It is set automatically by calculating bounding box minima.
		/// This id will be displayed in tooltips, so we can explain what this distance is used for.
		/// </summary>
		public static readonly Guid AutomaticEndLineLeft = new Guid("{FE248ED1-1BDC-4318-B827-262B4C87D6A1}");

		/// <summary>
		/// This Id is used for the default safety distance anchor on the right side.
		/// It is set automatically by calculating bounding box minima.
		/// This id will be displayed in tooltips, so we can explain what this distance is used for.
		/// </summary>
		public static readonly Guid AutomaticEndLineRight = new Guid("{059DE755-CB55-4C32-BE38-3CF1D46328B4}");
	}
}
