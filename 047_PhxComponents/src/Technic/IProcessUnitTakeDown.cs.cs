using System.ComponentModel;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic;

/// <summary>
/// Interface for ProcessUnitTakedown class.
/// It implements the functionallity for the Technic file TAKEDOWN.
/// This Technic rule need the intermediate state to run correctly.
/// </summary>
[Guid("AC220975-AADB-40F5-A694-B9B5F9A8C887")]
[Description("Technikregel: TODO")]
public interface IProcessUnitTakeDown : IProcessUnitTechnicBase
{
    /// <summary>
    /// Methode to get min and max number of needl used in Needle allocation from all Intermediate states
    /// </summary>
    /// <param name="technicState">technic State</param>
    /// <param name="min">minimum number of needle used</param>
    /// <param name="max">maximum number of needle used</param>
    void GetMinAndMaxCountOfUsedNeedles(ITechnicStateData technicState, out ushort min, out ushort max);
}
