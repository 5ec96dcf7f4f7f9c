/*
 * Declares the pattern-check technic unit. CorrectRackingType works over a row range and gets the
 * error list by ref, so it may add to or replace it.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Infrastructure;



namespace Phx.Components.Technic
{
  [Guid("3AC998B9-7450-47C9-A312-69C8ACE1D23A")]
  public interface IProcessUnitPatternCheck : IProcessUnitTechnicBase, IProcessUnitBase
	{
    void CorrectRackingType(int fromRowIndex, int toRowIndex, ref List<EvidenceMessage> errorList);
  }
}
