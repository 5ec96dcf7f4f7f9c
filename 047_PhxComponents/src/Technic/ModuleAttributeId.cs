namespace Phx.Components.Technic
{
	/// <summary>
	/// The fixed places of a knitting element tile's function rows: the attribute row, the repeat
	/// row and the search row come first, in this order (KeData checks visual rows 0, 1 and 2 for
	/// them); MaxId is their count, where the execute rows begin.
	/// </summary>
	public enum ModuleAttributeId
	{
		Attribut = 0,
		Repeat = 1,
		Search = 2,
		MaxId = 3,
	}
}
