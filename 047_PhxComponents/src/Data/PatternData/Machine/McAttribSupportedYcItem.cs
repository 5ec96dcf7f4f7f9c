/*
 * Describes one yarn carrier type with its widths, offsets, swivel area, required drive and
 * allowed rails. The values come from the machine database table, are filled by
 * McAttribSupportedYc, and CopyTo duplicates them into another item.
 */
namespace Phx.Components.Data.PatternData.Machine
{
	internal class McAttribSupportedYcItem : IMcAttribSupportedYcItem
	{
#pragma warning disable CS0618 // Type or member is obsolete
		/// <summary>
		/// Marked obsolete. Neither the constructor nor CopyTo sets it, so it keeps its default.
		/// </summary>
		[System.Obsolete("YcTypeId: Not supported")]
		public int YcTypeId { get; set; }
#pragma warning restore CS0618 // Type or member is obsolete
		public YcType YcType { get; set; }
		public double Width { get; set; }
		public double? MinWidth { get; set; }
		public double? MaxWidth { get; set; }
		public double? OverRunPathStraight { get; set; }
		public double? OverRunPathSwivel { get; set; }
		public double? WidthOffset { get; set; }
		public double? WidthOffsetNegativ { get; set; }
		public double? WidthOffsetLR { get; set; }
		public int? EngagingWidth { get; set; }
		public int? EngagingWidthMin { get; set; }
		public int? EngagingWidthMax { get; set; }
		public int? BoltDropWidth { get; set; }
		public int? RequiredYcDrive { get; set; }
		public string Comment { get; set; }
		public bool? AutarkicMovementsPossible { get; set; }
		public double? SwivelArea { get; set; }
		public double? SwivelAreaOffsetKnit { get; set; }
		public double? SwivelAreaOffsetSplit { get; set; }
		/// <summary>
		/// In items built from the database, this is a list of its own, not the table's list.
		/// </summary>
		public System.Collections.Generic.List<int> AvailableOnRails { get; set; }

		/// <summary>
		/// A null destination is ignored. The destination must be a McAttribSupportedYcItem, or the
		/// cast throws.
		/// </summary>
		public void CopyTo(IMcAttribSupportedYcItem destination)
		{
			if (destination == null)
				return;

			var item = (McAttribSupportedYcItem)destination;
			item.YcType = this.YcType;
			item.Width = this.Width;
			item.MinWidth = this.MinWidth;
			item.MaxWidth = this.MaxWidth;
			item.OverRunPathStraight = this.OverRunPathStraight;
			item.OverRunPathSwivel = this.OverRunPathSwivel;
			item.WidthOffset = this.WidthOffset;
			item.WidthOffsetNegativ = this.WidthOffsetNegativ;
			item.WidthOffsetLR = this.WidthOffsetLR;
			item.EngagingWidth = this.EngagingWidth;
			item.EngagingWidthMin = this.EngagingWidthMin;
			item.EngagingWidthMax = this.EngagingWidthMax;
			item.BoltDropWidth = this.BoltDropWidth;
			item.RequiredYcDrive = this.RequiredYcDrive;
			item.Comment = this.Comment;
			item.AutarkicMovementsPossible = this.AutarkicMovementsPossible;
			item.SwivelArea = this.SwivelArea;
			item.SwivelAreaOffsetKnit = this.SwivelAreaOffsetKnit;
			item.SwivelAreaOffsetSplit = this.SwivelAreaOffsetSplit;
			// A null AvailableOnRails is copied as null. Copying YcTypeId is skipped because it is
			// obsolete.
			item.AvailableOnRails = this.AvailableOnRails == null ? null : new System.Collections.Generic.List<int>(this.AvailableOnRails);
		}
	}
}
