/*
 * Holds one fade-out jacquard message kind, equal to ActionMessage.FOJ_BaseId itself.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

public enum FadeOutJacquardMessageKind
{
    FOJ_CannotInsertFadeOutJacquardModule = ActionMessage.FOJ_BaseId + 0,
}
