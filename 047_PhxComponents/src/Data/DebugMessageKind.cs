/*
 * Debug message kinds with explicit codes starting at 100.
 */
namespace Phx.Components.Data;

public enum DebugMessageKind
{
	DBG_FormFlagsCheck = 100,
	DBG_SrcRowSrcNeedleCheck = 101
}
