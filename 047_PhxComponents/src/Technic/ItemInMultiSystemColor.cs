/*
 * Plain data holder with no behavior, bundling two color keys, a list of per-color track
 * positions, a used flag and an optional direction.
 */
namespace Phx.Components.Technic
{
	public class ItemInMultiSystemColor
	{
		public struct SingleColor
		{
			public ushort YcMainColorKey { get; set; }
			public ushort Track { get; set; }
			public ushort PosOnTrack { get; set; }
		}

		public ushort ItemDesignColorKey { get; set; }
		public ushort ItemYcDefinitionColorKey { get; set; }

		/// <summary>
		/// A public field with no initializer, so it stays null until a caller assigns a list.
		/// </summary>
		public System.Collections.Generic.IList<SingleColor> SingleColors;

		public bool IsUsed { get; set; }

		public System.Nullable<Phx.Components.Data.PatternData.State.CarriageDirection> DefinedLastDirection { get; set; }
	}
}
