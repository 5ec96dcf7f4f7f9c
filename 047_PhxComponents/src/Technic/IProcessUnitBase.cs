/*
 * Declares the common contract of a process unit: Init takes a non-null single-pattern state of
 * the type State exposes, Start runs it, and Messages reports its findings.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;



namespace Phx.Components.Technic
{
  public interface IProcessUnitBase
  {
    void Init([NotNull] ISinglePatternStateDataBase state);
    ISinglePatternStateDataBase State { get; }
    void Cleanup();
    [NotNull]
    IProcessUnitBase ReCreate();

    [NotNull]
    string UnitAbbreviation { get; }

    [NotNull]
    string Name { get; }

    bool IsAutoTest { get; }

    [NotNull]
    IReadOnlyList<EvidenceMessage> Messages { get; }

    void Start();
  }
}
