/*
 * Holds a single message kind, IYC_ColorNotValid, fixed at 102; no member has the value 0.
 */
namespace Phx.Components.Technic.Messages;

#region Process Unit Insert Yarn Carrier Message Kind
public enum ProcessUnitInsertYarnCarrierMessageKind
{
    IYC_ColorNotValid = 102, 
}
#endregion
