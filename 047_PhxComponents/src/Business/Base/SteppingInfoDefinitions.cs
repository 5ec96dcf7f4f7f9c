using System.Windows;

namespace Phx.Components.Business.Base;

/// <summary>
/// Represents definitions related with stepping info calculation.
/// </summary>
public static class SteppingInfoDefinitions
{
	#region defines (const)

	/// <summary>
	/// Gets the symbol for the v-neck symbol in the text.
	/// </summary>
	public static char VNeckSymbol
	{
		get
		{
			// This returns a fixed character code that marks the v-neck symbol inside stepping
			// text.
			return '\x0509';
		}
	}

	#endregion
}
