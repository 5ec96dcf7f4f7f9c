using Phx.Components.Data;

namespace Phx.Components.Technic
{
	/// <summary>
	/// Variables necessary to track a color over different rows due to different color/system counts
	/// </summary>
	public class MultiSystemColorInfo
	{
		/// <summary>
		/// Start values act as "not set yet" markers. With FirstRowIndex at int.MaxValue and
		/// LastRowIndex at int.MinValue, the first row compared with min or max replaces both.
		/// </summary>
		public MultiSystemColorInfo()
		{
			FirstRowIndex = int.MaxValue;
			LastRowIndex = int.MinValue;
			IsEndDefinedByKnitOut = false;
			// ushort.MaxValue means no color item has been worked yet, since it is never a real
			// index for a small item array.
			LastSingleColorItemWorked = ushort.MaxValue;
			RemainingRowCnt = 0;
			DockingAmount = 0;
			IsLastStopInsideShape = false;
			IsRhythm = false;
			ColorItems = null;
			// A start of -1 with a count of 0 marks that no pattern span has been worked yet.
			LastPatternSpanWorked = new PhxSpan<int>(-1, 0);
		}

		/// <summary>
		/// Row index of first occurrence of (multi)color starting
		/// </summary>
		public int FirstRowIndex { get; set; }

		/// <summary>
		/// Last row index we are currently processing
		/// </summary>
		public int LastRowIndex { get; set; }

		/// <summary>
		/// TRUE if color end has been encoutered
		/// </summary>
		public bool IsEndDefinedByKnitOut { get; set; }

		/// <summary>
		/// Last worked ItemInMultiSystemColor index for the case of multi-system colors
		/// </summary>
		public ushort LastSingleColorItemWorked { get; set; }

		/// <summary>
		/// Number of rows in which ItemInMultiSystemColor[LastSingleColorItemWorked] appears
		/// </summary>
		public ushort RemainingRowCnt { get; set; }

		/// <summary>
		/// Docking amount for the last single colot - color item worked (ItemInMultiSystemColor[lastSingleColorItemWorked]) (mm)
		/// </summary>
		public double DockingAmount { get; set; }

		/// <summary>
		/// TRUE if last stop could not be at the rhythm right side frontier (i.e. inside a shape)
		/// </summary>
		public bool IsLastStopInsideShape { get; set; }

		public bool IsRhythm { get; set; }

		/// <summary>
		/// Used to make a transition among color definitions, indicate independent color definition for multi-system colors
		/// </summary>
		public ItemInMultiSystemColor[] ColorItems { get; set; }

		/// <summary>
		/// Last check for spans
		/// </summary>
		public PhxSpan<int> LastPatternSpanWorked { get; set; }

	}
}
