namespace Phx.Components.Technic
{
	/// <summary>
	/// Identifies the kind of workflow instance.
	/// </summary>
	public enum InstanceIdentification
	{
		/// <summary>
		/// Values are explicit, so adding a member never renumbers the existing ones.
		/// </summary>
		Standard       = 0,
		AutoExpand     = 1,
		PartialExpand  = 2,
		ProcessControl = 3,
	}
}
