/*
 * Checks the carrier track assignment of one single pattern. SetStateData stores the pattern, and
 * Run builds a fresh FDFTrackAssignmentChecker on it, keeps its messages for GetMessages and
 * always returns true.
 */
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using System.Collections.Generic;

namespace Phx.Components.Technic;
public class CheckYarnCarrierTrackAssignment : ICheckYarnCarrierTrackAssignment
{
  private ISinglePatternData pattern;
  private IEnumerable<EvidenceMessage> messages;

  public void SetStateData(ISinglePatternData pattern)
  {
    this.pattern = pattern;
  }

  bool ICheckYarnCarrierTrackAssignment.Run()
  {
    var checker = new FDFTrackAssignmentChecker(pattern);
    messages = checker.Run();
    return true;
  }

  IEnumerable<EvidenceMessage> ICheckYarnCarrierTrackAssignment.GetMessages()
  {
    return messages;
  }
}
