/*
 * Declares the HL/HR and YD optimizing rule, which reports the first and last row indices it
 * modified.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;



namespace Phx.Components.Technic
{
  [Description("Technikregel: Optimieren von HL/HR und YD")]
  [Guid("8AC7548F-A1BF-4FA6-814B-88999AD2DA0C")]
  public interface IProcessUnitOptimizeYd : IProcessUnitTechnicBase, IProcessUnitBase
	{
    int FirstModifiedRowIndex { get; }
    int LastModifiedRowIndex { get; }
  }
}
