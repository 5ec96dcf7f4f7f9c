/*
 * Pattern data message kinds; the only value is fixed at 100.
 */
namespace Phx.Components.Data.Messages;

public enum PatternDataMessageKind
{
    DAT_InvalidDefaultConstrolData = 100
}
