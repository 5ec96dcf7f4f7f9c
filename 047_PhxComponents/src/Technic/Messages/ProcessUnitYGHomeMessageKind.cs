/*
 * Message kinds for the YGHome step, prefixed YGH_ and numbered 100 to 108 without gaps. The
 * explicit values keep each number fixed if members move.
 */
namespace Phx.Components.Technic.Messages;

#region Process Unit YGHome Message Kind
public enum ProcessUnitYGHomeMessageKind
{
    YGH_KeNotInDb = 100, 
    YGH_KeVariantError1x1 = 101, 
    YGH_KeVariantErrorAllNeedles = 102, 
    YGH_UnsupportedM1Module = 103, 
    YGH_NoPlatingColorForWeftYarnFound = 104, 
    YGH_KeVariantAllNeedlsInstead1x1 = 105, 
    YGH_WrongModuleTypeForStandard = 106, 
    YGH_WrongModuleTypeForVNeck = 107, 
    YGH_IvalidKnittingElement = 108,
}
#endregion
