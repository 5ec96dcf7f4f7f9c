/*
 * Holds one import setup message kind, whose value is ActionMessage.ISF_BaseId with no offset.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

public enum ImportSetupMessageKind
{
    ISF_InvalidValue = ActionMessage.ISF_BaseId + 0,
}
