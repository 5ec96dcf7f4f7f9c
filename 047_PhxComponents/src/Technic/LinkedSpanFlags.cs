/*
 * Flags on a linked span for border connections, separations and connection modules. Most of them
 * come as left/right pairs.
 */
namespace Phx.Components.Technic
{
	/// <summary>
	/// No member is zero and bit 1 is unused, so a span with no flags set holds a value that has no
	/// name.
	/// </summary>
	[System.FlagsAttribute]
	public enum LinkedSpanFlags
	{
		canConnectToLeftBorder                  = 2,
		canConnectToRightBorder                 = 4,
		separationLeft                          = 8,
		separationRight                         = 16,
		FirstSpanOfConnectionModule             = 32,
		LastSpanOfConnectionModule              = 64,
		ConnectionSymbolLeft                    = 128,
		ConnectionSymbolRight                   = 256,
		IncomingConnection                      = 512,
		OutgoingConnection                      = 1024,
		MakeBorderConnectionsExpensive          = 2048,
		ConnectionModuleGroupKnittingLeftFound  = 4096,
		ConnectionModuleGroupKnittingRightFound = 8192,
		SecondMSVariant                         = 16384,
		PartSeparationLeft                      = 32768,
		PartSeparationRight                     = 65536,
	}
}
