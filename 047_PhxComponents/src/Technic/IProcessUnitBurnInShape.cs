/*
 * Declares an expand-type process unit that adds one settable switch, IsWithRemoveRows.
 */
using System.Runtime.InteropServices;



namespace Phx.Components.Technic
{
  [Guid("7304BD12-5B96-4E7D-8289-CB7DCB8BDB85")]
  public interface IProcessUnitBurnInShape : IProcessUnitExpandBase, IProcessUnitBase
  {
    bool IsWithRemoveRows { get; set; }
  }
}
