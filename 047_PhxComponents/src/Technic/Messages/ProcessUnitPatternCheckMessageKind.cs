/*
 * Holds one pattern-check message kind, CHK_SintralCheck, numbered 101 rather than 100.
 */
namespace Phx.Components.Technic.Messages;

#region Project Unit Pattern Check Message Kind
public enum ProcessUnitPatternCheckMessageKind
{
    CHK_SintralCheck = 101, 
}
#endregion
