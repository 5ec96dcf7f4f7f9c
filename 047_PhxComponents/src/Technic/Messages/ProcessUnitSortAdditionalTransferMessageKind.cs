/*
 * Two message kinds for sorting additional transfers, prefixed SAT_ and valued 100 and 101.
 */
namespace Phx.Components.Technic.Messages;

#region Process Unit Insert Jacquard Transition Message Kind
public enum ProcessUnitSortAdditionalTransferMessageKind
{
    SAT_NoCompletionRowFound = 100, 
    SAT_TransferDownWithoutTransferUp = 101, 
}
#endregion
