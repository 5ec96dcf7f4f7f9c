namespace Phx.Components.Technic
{
	/// <summary>
	/// ushort function kind. Values 1 to 6 are contiguous, then FurtherFunctions is at 100 and
	/// M1Plus at 550.
	/// </summary>
	public enum SmdSinFuncType : ushort
	{
		Head                   = 1,
		Comb                   = 2,
		Comb2Parts             = 3,
		FullyFashionTransition = 4,
		Band                   = 5,
		Band2Parts             = 6,
		FurtherFunctions       = 100,
		M1Plus                 = 550,
	}
}
