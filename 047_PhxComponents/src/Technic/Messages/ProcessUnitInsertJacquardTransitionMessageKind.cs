/*
 * Message kinds for inserting jacquard transitions, all prefixed IJT_ with explicit values 100 to
 * 110 and no gaps. The numbers stay fixed if members are reordered, and the default 0 names no
 * member.
 */
namespace Phx.Components.Technic.Messages;

#region Process Unit Insert Jacquard Transition Message Kind
public enum ProcessUnitInsertJacquardTransitionMessageKind
{
    IJT_KeNotInDb = 100, 
    IJT_UnsupportedM1Module = 101, 
    IJT_KeVariantError1x1 = 102, 
    IJT_KeVariantErrorAllNeedles = 103, 
    IJT_KeVariantNotFoundError = 104, 
    IJT_KeVariantAllInsteadOf1x1 = 105, 
    IJT_KeVariant1x1InsteadOfAll = 106, 
    IJT_KeFoundInDbButInvalid = 107, 
    IJT_LocalizedKeInvalid = 108, 
    IJT_CannotInsertTransitionWithOverwriteInStart = 109, 
    IJT_CannotInsertTransitionWithOverwriteInJacquard = 110, 
}
#endregion
