/*
 * Declares the expand unit for moving symbols, with the settable flag HasOnlyMoveBindOffSymbols.
 */
using System.Runtime.InteropServices;



namespace Phx.Components.Technic
{
  [Guid("F4D362F3-A86B-408A-BDA6-60D49DF6A4DE")]
  public interface IProcessUnitMoveSymbols : IProcessUnitExpandBase, IProcessUnitBase
  {
    bool HasOnlyMoveBindOffSymbols { get; set; }
  }
}
