/*
 * How a precondition message is shown. The zero default shows it as an error.
 */
namespace Phx.Components.Technic
{
	public enum PreConditionMessageType
	{
		ShowAsError   = 0,
		ShowAsWarning = 1,
	}
}
