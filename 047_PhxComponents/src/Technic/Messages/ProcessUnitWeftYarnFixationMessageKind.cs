/*
 * One weft yarn fixation message kind, WYF_KeCheckFailed, with the value 100.
 */
namespace Phx.Components.Technic.Messages;

#region Processs Unit WeftYarn Fixation Message Kind
public enum ProcessUnitWeftYarnFixationMessageKind
{
    WYF_KeCheckFailed = 100, 
}
#endregion
