/*
 * Lists the assign color arrangement message kinds as ActionMessage.ACA_BaseId plus offsets 0 and
 * 1.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

public enum AssignColorArrangementsMessageKind
{
    ACA_NoCAForRowFound = ActionMessage.ACA_BaseId + 0,

    ACA_NoCaInSource = ActionMessage.ACA_BaseId + 1,
}
