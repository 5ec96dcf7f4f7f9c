namespace Phx.Components.Technic
{
	/// <summary>
	/// Status a request reports: workflow finished, show technic view, or process unit failed.
	/// </summary>
	public enum StatusRequest
	{
		WorkflowFinished  = 0,
		ShowTechnicView   = 1,
		ProcessUnitFailed = 2,
	}
}
