/*
 * Holds a single message kind, equal to ActionMessage.MCJ_BaseId plus zero.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

public enum McJacquardMessageKind
{
    MCJ_LastJacLineNumberTooGreat = ActionMessage.MCJ_BaseId + 0,
}
