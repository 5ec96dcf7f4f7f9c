/*
 * Kind of belt action: Wb, Wb relieve or Wb open.
 */
namespace Phx.Components.Data.PatternData.Tables;

[M1PlusImport]
public enum BeltActionType
{
    Wb,
    WbRelieve,
    WbOpen,
}
