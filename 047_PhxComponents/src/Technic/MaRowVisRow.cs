namespace Phx.Components.Technic
{
	/// <summary>
	/// Visual row numbers of the initial rows of a new module arrangement (written: declared nowhere
	/// in the first commit). The function rows get no visual row and the first knitting row is visual
	/// row 1, as KEInsert.UpdateVisualRowNumbers numbers a module (function rows 0, first visible
	/// row 1).
	/// </summary>
	public enum MaRowVisRow : ushort
	{
		FxMarker = 0,
		VmRow = 1,
	}
}
