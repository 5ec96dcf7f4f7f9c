namespace Phx.Components.Technic
{
	/// <summary>
	/// Mode how process units are executed.
	/// </summary>
	public enum ProcessingWorkingMode
	{
		/// <summary>
		/// Standard is 0 and is therefore the default working mode.
		/// </summary>
		Standard    = 0,
		Assistent   = 1,
		SequenceAll = 2,
	}
}
