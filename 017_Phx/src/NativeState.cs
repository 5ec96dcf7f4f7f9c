/*
 * Holds a raw pointer to a CNativeState, taken unchanged by the constructor.
 */
using Phx.Components.Data.PatternData.PatternProject;

internal sealed class NativeState
{
	public unsafe CNativeState* State;

	public unsafe NativeState(CNativeState* nativeState)
	{
		State = nativeState;
	}
}
