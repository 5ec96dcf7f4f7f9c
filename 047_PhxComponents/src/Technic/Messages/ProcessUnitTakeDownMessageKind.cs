/*
 * One take-down message kind, TDN_PatternWidthChanged, fixed at the value 100.
 */
namespace Phx.Components.Technic.Messages;

#region Process Unit Take Down Message Kind
public enum ProcessUnitTakeDownMessageKind
{
    TDN_PatternWidthChanged = 100
}
#endregion
