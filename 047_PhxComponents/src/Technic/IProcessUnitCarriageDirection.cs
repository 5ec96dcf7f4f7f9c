/*
 * Declares a technic unit that yields a nullable carriage direction and holds the current
 * source/destination row and index.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;



namespace Phx.Components.Technic
{
  [Guid("3F893992-EAB2-4945-B319-702F9DA8A51B")]
  public interface IProcessUnitCarriageDirection : IProcessUnitTechnicBase, IProcessUnitBase
  {
    SrcAndDestDataRow CurrentSrcDataRow { get; set; }
    int CurrentRowIndex { get; set; }
    /// <summary>
    /// State is saved and restored by index, and restoring reports success as a bool.
    /// </summary>
    void SaveCarDirState(int index);
    bool RestoreCarDirState(int index);
    void Initialize(bool doCalculationOfKnitInKnitOut, bool doInitCarriageDirectionStateData);
    CarriageDirection? DoCalculation();
  }
}
