/*
 * Holds a single order management message kind, equal to ActionMessage.ORD_BaseId plus zero.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

public enum OrderManagementMessageKind
{
    ORD_InvalidKnittingElement = ActionMessage.ORD_BaseId + 0,
}
