/*
 * Declares the jacquard expand unit, which adds a row-range Start and a settable colors-as-ranges
 * flag.
 */
using System.Runtime.InteropServices;



namespace Phx.Components.Technic
{
  [Guid("D302FE03-E3C1-4A7B-A08C-64B671D3ECD3")]
  public interface IProcessUnitExpandJacquard : IProcessUnitExpandBase, IProcessUnitBase
  {
    bool HandleOnlyAsRangesOfColors { get; set; }
    void Start(int fromRowIndex, int toRowIndex);
  }
}
