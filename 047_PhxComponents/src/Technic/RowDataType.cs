namespace Phx.Components.Technic
{
	/// <summary>
	/// Flags for design and technic rows. There is no zero member, and 3 means both.
	/// </summary>
	[System.FlagsAttribute]
	public enum RowDataType
	{
		DesignRowType  = 1,
		TechnicRowType = 2,
	}
}
