namespace Phx.Components.Technic
{
	/// <summary>
	/// SEN numbers 1 to 4. NumberOfSens shares the value 4 with SEN4.
	/// </summary>
	public enum SMD_Sen : byte
	{
		SEN1         = 1,
		SEN2         = 2,
		SEN3         = 3,
		SEN4         = 4,
		NumberOfSens = 4,
	}
}
