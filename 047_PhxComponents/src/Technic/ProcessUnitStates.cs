namespace Phx.Components.Technic
{
	/// <summary>
	/// Run state of a process unit. Finished is zero, so a default value reads as finished.
	/// </summary>
	public enum ProcessUnitStates
	{
		Finished = 0,
		Running  = 1,
		Waiting  = 2,
		Canceled = 3,
	}
}
