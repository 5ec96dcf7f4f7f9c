/*
 * Message kinds for protection rows, prefixed PRR_ and numbered 100 to 108 without gaps. The
 * default value 0 matches none of them.
 */
namespace Phx.Components.Technic.Messages;

#region Process Unit Protection Rows Message Kind
public enum ProcessUnitProtectionRowsMessageKind
{
    PRR_KeNotInDb = 100, 
    PRR_KeVariantError1x1 = 101, 
    PRR_KeVariantErrorAllNeedles = 102, 
    PRR_UnsupportedM1Module = 103, 
    PRR_KeCheckFailed = 104, 
    PRR_WrongFabricType = 105, 
    PRR_LocalizeFailed = 106, 
    PRR_KnittingAreasNotMatching = 107, 
    PRR_KnittingActionWithoutColor =108
}
#endregion
