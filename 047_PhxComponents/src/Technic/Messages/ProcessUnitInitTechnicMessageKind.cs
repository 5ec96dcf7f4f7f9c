/*
 * Lists the message kinds of the init technic step, each prefixed ITC_ and numbered explicitly
 * from 100 to 107, so the default enum value 0 matches no member.
 */
namespace Phx.Components.Technic.Messages;

#region Process Unit Init Technic Message Kind
public enum ProcessUnitInitTechnicMessageKind
{
    ITC_PatternWidth = 100, 
    ITC_PatternCenter = 101, 
    ITC_RecolorRequired = 102, 
    ITC_NeedleBedMiddlePositionInvalid = 103, 
    ITC_ExpandedStateHasErrors = 104, 
    ITC_InvalidMachineTypeDesignMachine = 105, 
    ITC_CollectionClampCommandsIgnoredAtAutomaticClampProcess = 106,
    ITC_TechicProcessingCanNotStart = 107,
}
#endregion
