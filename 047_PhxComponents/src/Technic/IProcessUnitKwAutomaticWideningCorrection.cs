/*
 * Declares the automatic widening-correction expand unit, which returns a border helper for a
 * given state.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.State;



namespace Phx.Components.Technic
{
  [Guid("052EFF31-7B71-4BFB-8229-A22370301150")]
  public interface IProcessUnitKwAutomaticWideningCorrection : IProcessUnitExpandBase, IProcessUnitBase
  {
    IBorderHelper GetIBorderHelper(IStateDataBase state);
  }
}
