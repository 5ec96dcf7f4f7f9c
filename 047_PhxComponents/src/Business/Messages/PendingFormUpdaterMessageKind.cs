/*
 * Lists pending form updater message kinds; the REZ_ members take their values from
 * ActionMessage.PHR_BaseId plus offsets 0 to 4.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;
public enum PendingFormUpdaterMessageKind
{
    REZ_KeMissing = ActionMessage.PHR_BaseId + 0,

    REZ_KeWrongType = ActionMessage.PHR_BaseId + 1,

    REZ_KeWrongVariant = ActionMessage.PHR_BaseId + 2,

    REZ_KeWrongSize = ActionMessage.PHR_BaseId + 3,

    REZ_CannotMoveAllFairIsleFormModules = ActionMessage.PHR_BaseId + 4
}
