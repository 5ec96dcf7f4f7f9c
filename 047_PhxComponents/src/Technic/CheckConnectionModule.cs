/*
 * Wraps ConnectionModuleData for one regionized module. SetModuleData builds it through
 * CreateConnectionModule with 0 as the first argument, and must be called before Check, which asks
 * it to calculate all solutions.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;
using System.Collections.Generic;

namespace Phx.Components.Technic;

/// <summary>
/// Verifies if a connection module is valid for the required technic operation.
/// </summary>
internal class CheckConnectionModule : ICheckConnectionModule
{
  #region private members

  private ConnectionModuleData md;
  private IEnumerable<EvidenceMessage> messages;
  #endregion

  void ICheckConnectionModule.Check()
  {
    md.CalculateAllSolutions();
  }

  void ICheckConnectionModule.DisplayAllVariants()
  {
  }

  IEnumerable<EvidenceMessage> ICheckConnectionModule.GetMessages()
  {
    return messages;
  }

  void ICheckConnectionModule.SetModuleData(IRegionizedModuleData keData)
  {
    md = ConnectionModuleData.CreateConnectionModule(0, keData);
  }
}
