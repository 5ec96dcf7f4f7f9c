namespace Phx.Components.Technic
{
	/// <summary>
	/// Partition that InsertProcessUnit inserts a process unit into. Empty is zero.
	/// </summary>
	public enum WorkflowPartition
	{
		Empty   = 0,
		Expand  = 1,
		Technic = 2,
	}
}
