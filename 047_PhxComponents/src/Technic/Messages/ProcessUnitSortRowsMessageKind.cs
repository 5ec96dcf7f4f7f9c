/*
 * Three row-sorting message kinds, prefixed SOR_ and numbered 102 to 104, so 100 and 101 are
 * unnamed.
 */
namespace Phx.Components.Technic.Messages;

#region Process Unit Sort Rows Message Kind
public enum ProcessUnitSortRowsMessageKind
{
    SOR_BeautifyRowsError = 102, 
    SOR_CarriageDirectionInVNeck = 103, 
    SOR_WeftRowProblem =104
}
#endregion
