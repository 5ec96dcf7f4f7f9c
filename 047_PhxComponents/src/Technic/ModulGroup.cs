namespace Phx.Components.Technic
{
	/// <summary>
	/// Module group index. groupSize, which is 3, equals the count of groups 0 to 2, and
	/// groupIgnore lies below that range.
	/// </summary>
	public enum ModulGroup
	{
		groupIgnore = -1,
		groupLAR    = 0,
		groupG1     = 1,
		groupG2     = 2,
		groupSize   = 3,
	}
}
